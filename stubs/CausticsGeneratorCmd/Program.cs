// Stand-in for the outside command-line renderer that the GUI launches once per frame
// (Renderer.BeginRenderFrame). It is not that renderer and draws no caustics: it asks for a serial,
// refuses it, and goes on as an unregistered renderer that writes blank placeholder images of the
// requested size in the background colour, printing the progress and saved-file lines that the GUI
// parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace CausticsGeneratorCmd
{
    class Program
    {
        static int Main(string[] args)
        {
            // Options with a value; the flags (--bmp, --hdr, --heightmap, --verbose) take none.
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                bool isFlag = args[i] == "--bmp" || args[i] == "--hdr" || args[i] == "--heightmap" || args[i] == "--verbose";
                options[args[i]] = (!isFlag && i + 1 < args.Length) ? args[++i] : "";
            }

            Console.WriteLine("Enter serial: ");
            Console.ReadLine();
            Console.WriteLine("Invalid serial");

            int length = Number(options, "--length", 1);
            int width = Number(options, "--width", 128);
            int height = Number(options, "--height", width);
            int start = Number(options, "--start", 1);
            int end = Number(options, "--end", start);
            float[] background = { Value(options, "--bg_red"), Value(options, "--bg_green"), Value(options, "--bg_blue") };
            string pattern = options.ContainsKey("-o") ? options["-o"] : "CausticsRender_%03d";

            for (int frame = start; frame <= end; frame++)
            {
                // The image is filled row by row with the background colour; progress is
                // reported for each tenth of the rows.
                float[] image = new float[width * height * 3];
                int lastPercent = -1;
                for (int y = 0; y < height; y++)
                {
                    for (int i = y * width * 3; i < (y + 1) * width * 3; i++)
                        image[i] = background[i % 3];

                    int percent = (y + 1) * 10 / height * 10;
                    if (percent != lastPercent)
                        Console.WriteLine("Frame: " + frame + "/" + length + " Progress:" + percent + "%");
                    lastPercent = percent;
                }

                string name = Path.GetFullPath(Regex.Replace(pattern, "%(0?)(\\d*)d", match =>
                    frame.ToString(match.Groups[1].Value == "0" ? "D" + match.Groups[2].Value : "D")));

                if (options.ContainsKey("--bmp"))
                {
                    WriteBmp(name + ".bmp", width, height, image);
                    Console.WriteLine("Saving: '" + name + ".bmp'");
                }
                if (options.ContainsKey("--hdr"))
                {
                    WriteHdr(name + ".hdr", width, height, image);
                    Console.WriteLine("Saving: '" + name + ".hdr'");
                }
            }

            return 0;
        }

        static int Number(Dictionary<string, string> options, string name, int defaultValue)
        {
            int value;
            return options.ContainsKey(name) && int.TryParse(options[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        static float Value(Dictionary<string, string> options, string name)
        {
            float value;
            return options.ContainsKey(name) && float.TryParse(options[name], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0f;
        }

        /// <summary>
        /// 24-bit BMP, rows bottom-up in blue, green, red order, each padded to four bytes.
        /// </summary>
        static void WriteBmp(string fileName, int width, int height, float[] image)
        {
            int rowSize = (width * 3 + 3) / 4 * 4;

            using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
            {
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(54 + rowSize * height);
                writer.Write(0);
                writer.Write(54);
                writer.Write(40);
                writer.Write(width);
                writer.Write(height);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(0);
                writer.Write(rowSize * height);
                writer.Write(2835);
                writer.Write(2835);
                writer.Write(0);
                writer.Write(0);

                for (int y = height - 1; y >= 0; y--)
                {
                    byte[] row = new byte[rowSize];
                    for (int x = 0; x < width * 3; x++)
                        row[x] = (byte)Math.Max(0, Math.Min(255, Math.Round(image[y * width * 3 + x / 3 * 3 + 2 - x % 3] * 255)));
                    writer.Write(row);
                }
            }
        }

        /// <summary>
        /// Radiance HDR, top row first, with flat (not run-length encoded) RGBE pixels.
        /// </summary>
        static void WriteHdr(string fileName, int width, int height, float[] image)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
            {
                writer.Write(Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y " + height + " +X " + width + "\n"));

                for (int i = 0; i < width * height * 3; i += 3)
                {
                    byte[] pixel = new byte[4];
                    float maximum = Math.Max(image[i], Math.Max(image[i + 1], image[i + 2]));
                    if (maximum > 1e-32f)
                    {
                        // The shared exponent puts the largest channel's mantissa in 128..255.
                        int exponent = (int)Math.Floor(Math.Log(maximum, 2)) + 1;
                        double scale = 256.0 / Math.Pow(2, exponent);
                        for (int channel = 0; channel < 3; channel++)
                            pixel[channel] = (byte)Math.Min(255, Math.Max(0, image[i + channel]) * scale);
                        pixel[3] = (byte)(exponent + 128);
                    }
                    writer.Write(pixel);
                }
            }
        }
    }
}
