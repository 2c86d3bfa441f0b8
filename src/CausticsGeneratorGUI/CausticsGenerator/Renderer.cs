/*
 * Renders animation frames by starting one external CausticsGeneratorCmd.exe process per frame,
 * with the current CausticsParameters turned into command-line options. Each process is tracked in
 * a locked list together with a fresh AnimationFrame. The asynchronous stdout handler finds that
 * entry, parses progress, saved-file and serial-prompt lines, and raises the matching events. When
 * the output stream ends, the frame is marked finished, RenderCompleted is raised and the entry is
 * removed. Cancellation and Dispose kill tracked processes, and SendSerialNumber answers a serial
 * prompt through the process's stdin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;

namespace CausticsGeneratorGUI.CausticsGenerator
{
    class Renderer
    {
        // Events ------------------------------------------------------------
        public delegate void RenderBegunHandler(AnimationFrame frame);
        public delegate void RenderProgressHandler(AnimationFrame frame,
                                                   float percent);
        public delegate void RenderCompletedHandler(AnimationFrame frame);
        /// <summary>
        /// The process is passed along so the handler can answer it with SendSerialNumber.
        /// </summary>
        public delegate void AskForSerialHandler(object sender, Process process);
        public delegate void InvalidSerialHandler(object sender);

        public event RenderBegunHandler RenderBegun = null;
        private void OnRenderBegun(AnimationFrame frame)
        {
            if (RenderBegun != null)
                RenderBegun(frame);
        }

        public event RenderCompletedHandler RenderCompleted = null;
        private void OnRenderComplete(AnimationFrame frame)
        {
            if (RenderCompleted != null)
                RenderCompleted(frame);
        }

        public event RenderProgressHandler RenderProgress = null;
        private void OnRenderProgress(AnimationFrame frame, float percent)
        {
            if (RenderProgress != null)
                RenderProgress(frame, percent);
        }

        public event AskForSerialHandler AskForSerial = null;
        private void OnAskForSerial(Process process)
        {
            if (AskForSerial != null)
                AskForSerial(this, process);
        }

        public event InvalidSerialHandler InvalidSerial = null;
        private void OnInvalidSerial()
        {
            if (InvalidSerial != null)
                InvalidSerial(this);
        }


        // Methods -----------------------------------------------------------

        public CausticsParameters Parameters
        {
            get
            {
                return parameters;
            }
        }

        /// <summary>
        /// Runs once the process ends, because EnableRaisingEvents is set. The frame bookkeeping
        /// itself is done in the output handler.
        /// </summary>
        private void RenderProcess_Exited(object sender, EventArgs e)
        {
            Process process = sender as Process;
            RenderProcess renderProcess = null;
            
            // Look for the associated RenderProcess
            lock (renderProcesses)
                foreach (RenderProcess rp in renderProcesses)
                    if (rp.Process == process)
                    {
                        renderProcess = rp;
                        break;
                    }

            // Clean up once the end of output has been handled, as Close stops the reading.
            process.WaitForExit();
            process.Close();
            process.Dispose();
        }

        /// <summary>
        /// Called on a thread-pool thread for each stdout line, so the events raised here, and the
        /// frame's PropertyChanged, reach subscribers off the UI thread. The list lookup is locked
        /// because the UI thread adds and removes entries.
        /// </summary>
        private void RenderProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            RenderProcess renderProcess = null;

            lock (renderProcesses)
            {
                Process process = sender as Process;

                // Search for the associated RenderProcess
                foreach (RenderProcess rp in renderProcesses)
                    if (rp.Process == process)
                    {
                        renderProcess = rp;
                        break;
                    }
            }

            // Return when renderProcess was not found
            if (renderProcess == null)
                return;

            // Detect saving of intermediate rendering frame:
            // if so, refresh output
            if (e != null && e.Data != null)
            {
                // Format: 'Frame: x/y Progress:z% Saving: <filename>'
                if (e.Data.Contains("Progress:"))
                {
                    // For "Frame: 3/16 Progress:42.5% Saving: ..." the text between "Progress:"
                    // and the first '%' is "42.5".
                    int startIndex = e.Data.IndexOf("Progress:") + "Progress:".Length;
                    int endIndex = e.Data.IndexOf("%");
                    string percentString = e.Data.Substring(startIndex, endIndex - startIndex);
                    float percent = 0.0f;
                    NumberFormatInfo numberFormat = new NumberFormatInfo();
                    numberFormat.CurrencyDecimalSeparator = ".";
                    // NumberStyles.Number allows surrounding spaces and a '.' decimal. If parsing
                    // fails, percent is set to 0 and that is what gets reported.
                    float.TryParse(percentString, NumberStyles.Number, numberFormat, out percent);
                    renderProcess.Frame.RenderProgress = percent;
                    OnRenderProgress(renderProcess.Frame, percent);
                }


                // The checks are independent, so one line can report progress, a saved file and a
                // prompt at the same time.
                if (e.Data.Contains("Saving: "))
                {
                    // The file name is taken between the first and the last single quote, so
                    // "Saving: 'w_003.bmp'" yields "w_003.bmp". The frame counts as valid from its
                    // first saved file on.
                    int startIndex = e.Data.IndexOf('\'') + 1;
                    int endIndex = e.Data.LastIndexOf('\'');
                    string fileName = e.Data.Substring(startIndex, endIndex - startIndex); 
                    renderProcess.Frame.FileNames.Add(fileName);
                    renderProcess.Frame.IsValid = true;
                }

                if (e.Data.Contains("Enter serial: "))
                {
                    OnAskForSerial(renderProcess.Process);
                }

                if (e.Data.Contains("Invalid serial"))
                {
                    OnInvalidSerial();
                }
                      
            }

            // Detect end of rendering.
            // No valid data is send to signal end of output stream.
            else
            {
                // A null Data marks the end of the redirected stream. The frame is finished,
                // announced and dropped from tracking, including after a kill.
                renderProcess.Frame.IsRendering = false;
                OnRenderComplete(renderProcess.Frame);
 
                lock (renderProcesses)
                    renderProcesses.Remove(renderProcess);
            }
        }

        /// <summary>
        /// Starts rendering a single frame and returns without waiting. The outcome arrives through
        /// the events.
        /// </summary>
        public void BeginRenderFrame(int frameNumber)
        {
            // Built from the current parameters with --start and --end both set to frameNumber.
            // Each background channel is byte/255 times the intensity, so R=128 with intensity 2.0
            // gives about 1.0039. Floats use InvariantCulture for a '.' decimal, and quotes are
            // removed from the file name so it stays one quoted argument.
            String options;
            RenderProcess renderProcess = null;

            // Setup options
            options = (parameters.SaveAsBmpOutput ? "--bmp " : "") +
                       (parameters.SaveAsHdrOutput ? "--hdr " : "") +
                       (parameters.SaveHeightMapOutput ? "--heightmap " : "") +
                       "--length " + parameters.FrameCount + " " +
                       "--width " + parameters.Width + " " +
                       "--height " + parameters.Height + " " +
                       "--resolution " + parameters.Resolution + " " +
                       "--bg_red " + ((parameters.BackgroundColor.R / 255.0f) * parameters.BackgroundIntensity).ToString(CultureInfo.InvariantCulture) + " " +
                       "--bg_green " + ((parameters.BackgroundColor.G / 255.0f) * parameters.BackgroundIntensity).ToString(CultureInfo.InvariantCulture) + " " +
                       "--bg_blue " + ((parameters.BackgroundColor.B / 255.0f) * parameters.BackgroundIntensity).ToString(CultureInfo.InvariantCulture) + " " +
                       "--start " + frameNumber + " " +
                       "--end " + frameNumber + " " +
                       "--depth " + parameters.Depth.ToString(CultureInfo.InvariantCulture) + " " +
                       "--intensity " + parameters.Intensity.ToString(CultureInfo.InvariantCulture) + " " +
                       "--amp_filter " + parameters.AmplitudeFilter.ToString(CultureInfo.InvariantCulture) + " " +
                       "--freq_filter " + parameters.FrequencyFilter.ToString(CultureInfo.InvariantCulture) + " " +
                       "--time_filter " + parameters.TimeFilter.ToString(CultureInfo.InvariantCulture) + " " +
                       "--antialias " + parameters.Antialiasing + " " +
                       "--blur " + parameters.MotionBlur + " " +
                       "-o \"" + (parameters.OutputFileName ?? "").Replace("\"", "") + "\" " +
                       "--verbose";

             try
            {
                // Prepare process
                Process process = new Process();
                // A relative name, started without the shell from the current working directory.
                process.StartInfo.FileName = "CausticsGeneratorCmd.exe";
                process.StartInfo.Arguments = options;
                process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                // Standard input is redirected so SendSerialNumber can write to the process.
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.ErrorDialog = false;
                // Required for the Exited event to fire.
                process.EnableRaisingEvents = true;
                process.OutputDataReceived += RenderProcess_OutputDataReceived;
                process.Exited += RenderProcess_Exited;

                renderProcess = new RenderProcess();
                renderProcess.Frame.FrameNr = frameNumber;
                renderProcess.Frame.IsRendering = true;
                renderProcess.Frame.IsValid = false;
                renderProcess.Process = process;

                // RenderBegun fires before the process starts, with IsRendering already true.
                OnRenderBegun(renderProcess.Frame);

                // Add to list
                lock (renderProcesses)
                    renderProcesses.Add(renderProcess);

                // The entry is added before Start, so the very first output line finds its
                // RenderProcess. Reading starts only after Start.
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            catch (Exception exception)
            {
                // If Start fails, the already registered frame is ended the same way a finished
                // one is, so subscribers still receive RenderCompleted.
                MessageBox.Show("Failed to launch external renderer CausticsGeneratorCmd.exe\n\n" + exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                // The frame never started, so it ends here as it would at the end of its output.
                if (renderProcess != null)
                {
                    renderProcess.Frame.IsRendering = false;
                    OnRenderComplete(renderProcess.Frame);

                    lock (renderProcesses)
                        renderProcesses.Remove(renderProcess);
                }
            }
        }

        /// <summary>
        /// Every tracked process for that frame number is killed, and its frame is reset to not
        /// rendering, not valid and without files. RenderCompleted and removal follow later, when
        /// the killed process's output ends. Kill errors are ignored.
        /// </summary>
        public void CancelRendering(int frameNumber)
        {
            lock (renderProcesses)
                foreach (RenderProcess renderProcess in renderProcesses)
                    if (renderProcess.Frame.FrameNr == frameNumber && renderProcess.Process != null)
                    {
                        renderProcess.Frame.IsRendering = false;
                        renderProcess.Frame.IsValid = false;
                        renderProcess.Frame.FileNames.Clear();

                        try { renderProcess.Process.Kill(); }
                        catch (Exception) { }
                    }
        }

        /// <summary>
        /// Kills every tracked process and ignores errors. Entries are not removed here.
        /// </summary>
        public void Dispose()
        {
            lock (renderProcesses)
                foreach (RenderProcess renderProcess in renderProcesses)
                {
                    try { renderProcess.Process.Kill(); }
                    catch (Exception) { }
                }
        }

        /// <summary>
        /// Writes the serial as one line to the process's redirected stdin.
        /// </summary>
        public void SendSerialNumber(Process process, string SerialNumber)
        {
            // Send the serial to the process
            process.StandardInput.WriteLine(SerialNumber);
        }

        // Members -----------------------------------------------------------

        CausticsParameters parameters = new CausticsParameters();
        /// <summary>
        /// Shared between the UI thread and the output callbacks. Every access is under lock on the
        /// list itself.
        /// </summary>
        List<RenderProcess> renderProcesses = new List<RenderProcess>();

        class RenderProcess
        {
            public Process Process;
            /// <summary>
            /// Each launch gets its own new AnimationFrame, which is the object passed to every
            /// event.
            /// </summary>
            public AnimationFrame Frame = new AnimationFrame();
        }
    }
}
