/*
 * Holds a colour as hue, saturation and lightness, each meant to run from 0 to 1, and converts to
 * and from WPF RGB colours. Setting any of the three properties raises PropertyChanged even when
 * the value is unchanged, which lets callers force a refresh. The constructors set the fields
 * directly and raise nothing. The static converters work on fractions, turning hue into degrees
 * for the sector arithmetic and back.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;

namespace CausticsGeneratorGUI
{
    /// <summary>
    /// Helper class to convert an color from ARGB/RGB to HSL and back
    /// </summary>
    public class HslColor
    {

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public static Color ConvertFromHsl(HslColor hslColor)
        {
            // The overload takes lightness before saturation, unlike the constructor.
            return ConvertFromHsl(hslColor.Hue, hslColor.Lightness, hslColor.Saturation);

        }
        public static Color ConvertFromHsl(double h, double l, double s)
        {
            // Hue becomes degrees so that QqhToRgb can split it into 60-degree sectors.
            h = h * 360;
            double q;
            // q is the channel maximum and p the minimum: hue 0, saturation 1 and lightness 0.5
            // give q = 1 and p = 0, and the three lookups below return 1, 0, 0, which is 255, 0,
            // 0.
            if (l <= 0.5) q = l * (1 + s); else q = l + s - l * s;
            double p = 2 * l - q;
            double r, b, g;

            // With zero saturation every channel equals the lightness, which gives a grey.
            if (s == 0)
            {
                r = l;
                g = l;
                b = l;
            }
            else
            {
                r = QqhToRgb(p, q, h + 120);
                g = QqhToRgb(p, q, h);
                b = QqhToRgb(p, q, h - 120);
            }

            r = r * 255;
            g = g * 255;
            b = b * 255;

            // The byte casts truncate, so 0.5 × 255 = 127.5 becomes 127.
            return Color.FromRgb((byte)r, (byte)g, (byte)b);
        }
        public static double QqhToRgb(double q1, double q2, double hue)
        {
            // Wraps once, which covers inputs from -120 to 480 degrees; exactly 360 is left as is
            // and yields q1, the same as 0.
            if (hue > 360) hue -= 360;
            else if (hue < 0) hue += 360;
            // Rises from q1 to q2 over 0–60 degrees, holds q2 up to 180, falls back over 180–240
            // and stays at q1 beyond that.
            if (hue < 60)
                return q1 + (q2 - q1) * hue / 60;
            if (hue < 180)
                return q2;
            if (hue < 240)
                return q1 + (q2 - q1) * (240 - hue) / 60;
            return q1;
        }
        public static HslColor ConvertToHsl(Color color)
        {
            var r = color.R / 255.0;
            var g = color.G / 255.0;
            var b = color.B / 255.0;
            var max = r;
            if (max < g) max = g;
            if (max < b) max = b;
            var min = r;
            if (min > g) min = g;
            if (min > b) min = b;

            var delta = max - min;
            double h;
            var l = (max + min) / 2;
            double s;

            // Near-grey inputs skip the division by delta and get hue and saturation 0.
            if (Math.Abs(delta) < 0.00001)
            {
                s = 0;
                h = 0;
                return new HslColor(h, s, l);
            }

            if (l <= 0.5) s = delta / (max + min);
            else s = delta / (2 - max - min);

            var redDelta = (max - r) / delta;
            var greenDelta = (max - g) / delta;
            var blueDelta = (max - b) / delta;
            // The hue sector follows the largest channel, with offset 0, 2 or 4 sixths: for cyan
            // (0, 255, 255) green is the maximum, so h = 2 + 1 - 0 = 3, which is 180 degrees,
            // stored as 0.5.
            if (r == max) h = blueDelta - greenDelta;
            else if (g == max) h = 2 + redDelta - blueDelta;
            else h = 4 + greenDelta - redDelta;

            h = h * 60;
            // Red-max colours with more blue than green come out negative and are wrapped into
            // 0..360 before being scaled to 0..1.
            if (h < 0) h = h + 360;
            h /= 360;

            // The arguments are in the constructor's hue, saturation, lightness order.
            return new HslColor(h, s, l);


        }

        private double hue;
        public double Hue
        {
            get { return hue; }
            set
            {
                hue = value;
                OnPropertyChanged("Hue");
            }
        }
        private double saturation;
        public double Saturation
        {
            get { return saturation; }
            set
            {
                saturation = value;
                OnPropertyChanged("Saturation");
            }
        }
        private double lightness;
        public double Lightness
        {
            get { return lightness; }
            set
            {
                lightness = value;
                OnPropertyChanged("Lightness");
            }
        }
        /// <summary>
        /// Initializes an instance of the HslColor class.
        /// </summary>
        /// <param name="h">hue ranging from 0 to 1</param>
        /// <param name="s">saturation ranging from 0 to 1</param>
        /// <param name="l">lightness ranging from 0 to 1</param>
        public HslColor(double h, double s, double l)
        {
            hue = h;
            saturation = s;
            lightness = l;
        }

        /// <summary>
        /// Initializes an instance of the HslColor class.
        /// </summary>
        /// <param name="hslColor">Existing instance of HslColor to copy hsl values</param>
        public HslColor(HslColor hslColor)
        {
            // Copies the values only; handlers attached to the source are not carried over.
            this.hue = hslColor.hue;
            this.saturation = hslColor.saturation;
            this.lightness = hslColor.lightness;
        }

        /// <summary>
        /// For debugging purposes
        /// </summary>
        public override string ToString()
        {
            // Shows two decimals per component.
            return string.Format("H: {0:0.00} S: {1:0.00} L: {2:0.00}", Hue, Saturation, Lightness);
        }
    }
}
