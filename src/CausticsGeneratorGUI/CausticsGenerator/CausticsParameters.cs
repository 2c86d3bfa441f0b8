/*
 * Stores the render and output settings that drive the external renderer. Setters clamp or round
 * their input and then raise PropertyChanged for binding. Most of them also raise
 * ParameterChanged, and FrameCount additionally raises FrameCountChanged. Two nested serializer
 * classes split the settings into a "Caustics" group and an "Output" group. Each copies values out
 * with GetData and back with SetData; SetData goes through the same setters, so clamping and
 * events also apply on load. The output file name is kept with a "_%03d" number pattern appended,
 * and OutputFileNameStripped converts between that form and a plain path.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Media;

namespace CausticsGeneratorGUI.CausticsGenerator
{
    public class CausticsParameters : INotifyPropertyChanged
    {
        // Events -------------------------------------------------------------

        public delegate void ParameterChangedHandler(CausticsParameters sender);
        /// <summary>
        /// Raised by every setter except SaveAsBmpOutput, SaveAsHdrOutput, OutputFileName and
        /// OutputFileNameStripped.
        /// </summary>
        public event ParameterChangedHandler ParameterChanged = null;
        private void OnParameterChanged()
        {
            if (ParameterChanged != null)
                ParameterChanged(this);
        }

        public delegate void FrameCountChangedHandler(CausticsParameters sender);
        /// <summary>
        /// Raised only by the FrameCount setter, before its PropertyChanged and ParameterChanged.
        /// </summary>
        public event FrameCountChangedHandler FrameCountChanged = null;
        private void OnFrameCountChanged()
        {
            if (FrameCountChanged != null)
                FrameCountChanged(this);
        }

        public event PropertyChangedEventHandler PropertyChanged = null;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        // Methods ------------------------------------------------------------

        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                // Values below 16 are raised to 16, so 10 becomes 16. Height mirrors Width, so
                // both are announced.
                width = Math.Max(16, value);
                NotifyPropertyChanged("Width");
                NotifyPropertyChanged("Height");
                OnParameterChanged();
            }
        }

        public int Height
        {
            get
            {
                // Returns the width, so the output is always square.
                return width;
            }
        }

        public int FrameCount
        {
            get
            {
                return frameCount;
            }
            set
            {
                // Values below 1 become 1.
                frameCount = Math.Max(1, value);
                OnFrameCountChanged();
                NotifyPropertyChanged("FrameCount");
                OnParameterChanged();
            }
        }

        public int Resolution
        {
            get
            {
                return resolution;
            }
            set
            {
                // Values below 8 become 8.
                resolution = Math.Max(8, value);
                NotifyPropertyChanged("Resolution");
                OnParameterChanged();
            }
        }

        public System.Windows.Media.Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
                NotifyPropertyChanged("BackgroundColor");
                OnParameterChanged();
            }
        }

        public float BackgroundIntensity
        {
            get
            {
                return backgroundIntensity;
            }
            set
            {
                // Rounded to one decimal place, so 0.74 is stored as 0.7.
                backgroundIntensity = (float)Math.Round(value, 1);
                NotifyPropertyChanged("BackgroundIntensity");
                OnParameterChanged();
            }
        }


        public bool SaveAsBmpOutput
        {
            get
            {
                return saveAsBmpOutput;
            }

            set
            {
                saveAsBmpOutput = value;
                NotifyPropertyChanged("SaveAsBmpOutput");
                NotifyPropertyChanged("IsBmpOutputChangeable");
            }
        }

        public bool IsBmpOutputChangeable
        {
            get
            {
                // False only when BMP is on and HDR is off, so BMP is the sole selected format.
                return !saveAsBmpOutput || saveAsHdrOutput;
            }
        }

        public bool SaveAsHdrOutput
        {
            get
            {
                return saveAsHdrOutput;
            }

            set
            {
                // Clearing HDR while BMP is already off forces BMP back on, so at least one image
                // format stays selected. Both flags are then announced.
                if (!saveAsBmpOutput && !value)
                {
                    saveAsHdrOutput = false;
                    SaveAsBmpOutput = true;
                }
                else
                    saveAsHdrOutput = value;

                NotifyPropertyChanged("SaveAsHdrOutput");
                NotifyPropertyChanged("IsBmpOutputChangeable");
            }
        }

        public bool SaveHeightMapOutput
        {
            get
            {
                return saveHeightMapOutput;
            }

            set
            {
                saveHeightMapOutput = value;
                OnParameterChanged();
                NotifyPropertyChanged("SaveHeightMapOutput");
            }
        }

        public string OutputFileName
        {
            get
            {
                return outputFileName;
            }
            set
            {
                outputFileName = value;
                NotifyPropertyChanged("OutputFileNameStripped");
            }
        }

        public string OutputFileNameStripped
        {
            get
            {
                // Removes the trailing NumberFormat from the stored name, so "CausticsRender_%03d"
                // gives "CausticsRender". This assumes the stored name ends with that suffix, as
                // it does after the stripped setter or the default.
                return outputFileName.Substring(0, outputFileName.Length - NumberFormat.Length);
            }
            set
            {
                // The directory and the name without its extension are used; the extension is
                // dropped.
                String path = Path.GetDirectoryName(value);
                String name = Path.GetFileNameWithoutExtension(value);

                // Strip '_###' from name if applicable
                String temp = name;
                // Every digit is replaced by '#' in a copy of the name, so that a three-digit
                // frame suffix can be recognised. For example, "water_012" becomes "water_###",
                // which ends with "_###", so the name is cut at its last underscore to "water".
                for (int i = 0; i <= 9; ++i)
                    temp = temp.Replace(i.ToString(), "#");

                // Only a suffix of exactly an underscore and three digits matches. "water_1234"
                // maps to "water_####", whose last four characters are "####", so it is left as
                // is.
                if (temp.EndsWith("_###"))
                    name = name.Substring(0, name.LastIndexOf("_"));

                name += NumberFormat;

                // Setting OutputFileName announces OutputFileNameStripped once, and the line after
                // announces it again. "C:\out\water_012.bmp" ends up stored as
                // "C:\out\water_%03d".
                OutputFileName = Path.Combine(path, name);
                NotifyPropertyChanged("OutputFileNameStripped");
            }
        }


        public int Antialiasing
        {
            get
            {
                return antialiasing;
            }
            set
            {
                antialiasing = value;
                OnParameterChanged();
                NotifyPropertyChanged("Antialiasing");
            }
        }

        public int MotionBlur
        {
            get
            {
                return motionBlur;
            }
            set
            {
                motionBlur = value;
                OnParameterChanged();
                NotifyPropertyChanged("MotionBlur");
            }
        }

        public float Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
                OnParameterChanged();
                NotifyPropertyChanged("Depth");
            }
        }

        public float Intensity
        {
            get
            {
                return intensity;
            }
            set
            {
                intensity = value;
                OnParameterChanged();
                NotifyPropertyChanged("Intensity");
            }
        }

        public float AmplitudeFilter
        {
            get
            {
                return amplitudeFilter;
            }
            set
            {
                amplitudeFilter = value;
                OnParameterChanged();
                NotifyPropertyChanged("AmplitudeFilter");
            }
        }

        public float FrequencyFilter
        {
            get
            {
                return frequencyFilter;
            }
            set
            {
                frequencyFilter = value;
                OnParameterChanged();
                NotifyPropertyChanged("FrequencyFilter");
            }
        }

        public float TimeFilter
        {
            get
            {
                return timeFilter;
            }
            set
            {
                timeFilter = value;
                OnParameterChanged();
                NotifyPropertyChanged("TimeFilter");
            }
        }


        // *******************
        // Instance Variables
        // *******************

        int width = 128;
        int frameCount = 16;
        int resolution = 128;

        System.Windows.Media.Color backgroundColor = default(System.Windows.Media.Color);

        float backgroundIntensity = 1.0f;
        bool saveAsBmpOutput = true;
        bool saveAsHdrOutput = false;
        bool saveHeightMapOutput = false;

        /// <summary>
        /// A printf-style three-digit frame number pattern. It is appended to every stored output
        /// name and passed on with the name to the renderer.
        /// </summary>
        static String NumberFormat = "_%03d";
        string outputFileName = "CausticsRender" + NumberFormat;

        int antialiasing = 1;
        int motionBlur = 1;

        float depth = 1.5f;
        float intensity = 0.05f;
        float amplitudeFilter = 30.0f;
        float frequencyFilter = 1.5f;
        float timeFilter = 32.0f;


        // *************************
        // Serialization Data class
        // *************************

        [Serializable]
        [XmlRoot("Caustics")]
        public class CausticsParameterSerializer
        {
            /// <summary>
            /// Field defaults match the owner's initial values, so a document that lacks an element
            /// falls back to the same settings as a new CausticsParameters.
            /// </summary>
            public int FrameCount = 16;
            public int Resolution = 128;
            public float Depth = 1.5f;
            public float Intensity = 0.05f;
            public float AmplitudeFilter = 30.0f;
            public float FrequencyFilter = 1.5f;
            public float TimeFilter = 32.0f;
            public System.Windows.Media.Color BackgroundColor = default(System.Windows.Media.Color);
            public float BackgroundIntensity = 1.0f;

            public void GetData(CausticsParameters causticsParameters)
            {
                FrameCount = causticsParameters.FrameCount;
                Resolution = causticsParameters.Resolution;
                Depth = causticsParameters.Depth;
                Intensity = causticsParameters.Intensity;
                AmplitudeFilter = causticsParameters.AmplitudeFilter;
                FrequencyFilter = causticsParameters.FrequencyFilter;
                TimeFilter = causticsParameters.TimeFilter;
                BackgroundColor = causticsParameters.BackgroundColor;
                BackgroundIntensity = causticsParameters.BackgroundIntensity;
            }

            /// <summary>
            /// Values pass through the target's setters, so FrameCount and Resolution are clamped
            /// and BackgroundIntensity is rounded. Each assignment raises the matching events.
            /// </summary>
            public void SetData(CausticsParameters causticsParameters)
            {
                causticsParameters.FrameCount = FrameCount;
                causticsParameters.Resolution = Resolution;
                causticsParameters.Depth = Depth;
                causticsParameters.Intensity = Intensity;
                causticsParameters.AmplitudeFilter = AmplitudeFilter;
                causticsParameters.FrequencyFilter = FrequencyFilter;
                causticsParameters.TimeFilter = TimeFilter;
                causticsParameters.BackgroundColor = BackgroundColor;
                causticsParameters.BackgroundIntensity = BackgroundIntensity;
            }
        }

        [Serializable]
        [XmlRoot("Output")]
        public class OutputParameterSerializer
        {
            /// <summary>
            /// Holds the Width; Height is not stored because it always equals Width.
            /// </summary>
            public int Size = 128;
            public bool SaveAsBmp = true;
            public bool SaveAsHdr = false;
            public bool SaveHeightMap = false;
            public string OutputFileName = "CausticsRender_%03d";
            public int Antialiasing = 1;
            public int MotionBlur = 1;

            public void GetData(CausticsParameters causticsParameters)
            {
                Size = causticsParameters.Width;
                SaveAsBmp = causticsParameters.SaveAsBmpOutput;
                SaveAsHdr = causticsParameters.SaveAsHdrOutput;
                SaveHeightMap = causticsParameters.SaveHeightMapOutput;
                OutputFileName = causticsParameters.OutputFileName;
                Antialiasing = causticsParameters.Antialiasing;
                MotionBlur = causticsParameters.MotionBlur;
            }

            /// <summary>
            /// Order matters: BMP is set before HDR. Loading SaveAsBmp=false and SaveAsHdr=false
            /// first clears BMP, and then the HDR setter turns BMP back on. OutputFileName is
            /// stored as given, pattern included.
            /// </summary>
            public void SetData(CausticsParameters causticsParameters)
            {
                causticsParameters.Width = Size;
                causticsParameters.SaveAsBmpOutput = SaveAsBmp;
                causticsParameters.SaveAsHdrOutput = SaveAsHdr;
                causticsParameters.SaveHeightMapOutput = SaveHeightMap;
                causticsParameters.OutputFileName = OutputFileName;
                causticsParameters.Antialiasing = Antialiasing;
                causticsParameters.MotionBlur = MotionBlur;
            }

        }

        // *************
        // Validation
        // *************

        class SaveAsBmpOutputValidationRule : System.Windows.Controls.ValidationRule
        {
            public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
            {
                bool isBmp = (bool)value;
                return System.Windows.Controls.ValidationResult.ValidResult;
            }
        }
    }
}
