/*
 * Holds the observable state of one rendered animation frame: its frame number, render progress,
 * whether it is rendering, whether output exists, and the files it has written. Every setter
 * raises PropertyChanged, so bound views follow the frame as another component updates it.
 * IsUnavailable and FileNamesText are derived from the stored values and are announced when the
 * values they depend on change.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace CausticsGeneratorGUI.CausticsGenerator
{
    public class AnimationFrame : INotifyPropertyChanged
    {
        // Members -------------------------------------

        int frameNr = 1;
        float renderProgress = -10.0f;
        List<String> fileNames = new List<String>();

        bool isRendering = false;
        bool isValid = false;


        // Events ---------------------------------------

        public event PropertyChangedEventHandler PropertyChanged = null;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }


        // Methods -------------------------------------
        
        public int FrameNr
        {
            get
            {
                return frameNr;
            }
            set
            {
                frameNr = value;
                NotifyPropertyChanged("FrameNr");
            }
        }

        public float RenderProgress
        {
            get
            {
                return renderProgress;
            }
            set
            {
                renderProgress = value;
                NotifyPropertyChanged("RenderProgress");
            }
        }

        public bool IsRendering
        {
            get
            {
                return isRendering;
            }
            set
            {
                isRendering = value;
                NotifyPropertyChanged("IsRendering");
                // IsUnavailable depends on this flag, so its change is announced here as well.
                NotifyPropertyChanged("IsUnavailable");
            }
        }

        public List<String> FileNames
        {
            get
            {
                return fileNames;
            }
            set
            {
                fileNames = value;
                // Only FileNamesText is announced, and only when the list is replaced. Adding to
                // or clearing the existing list in place raises no notification.
                NotifyPropertyChanged("FileNamesText");
            }
        }

        public String FileNamesText
        {
            get
            {
                // Each entry is reduced to its file name and the entries are joined by newlines,
                // with no trailing newline. For example, ["C:\out\w_001.bmp", "C:\out\w_001.hdr"]
                // gives "w_001.bmp\nw_001.hdr". An empty list gives "".
                String text = "";

                foreach (String fileName in FileNames)
                {
                    if (text.Length != 0)
                        text += "\n";
                    text += Path.GetFileName(fileName);
                }

                return text;
            }
        }

        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
                NotifyPropertyChanged("IsValid");
                // IsUnavailable also reads this flag, so it is re-announced.
                NotifyPropertyChanged("IsUnavailable");
            }
        }

        public bool IsUnavailable
        {
            get
            {
                // True only when the frame has no valid output and is not being rendered.
                return !IsValid & !IsRendering;
            }
        }

        public void Copy(AnimationFrame otherFrame)
        {
            // Each value goes through its setter, so all notifications fire. FileNames copies only
            // the reference, so both frames then share one list.
            FrameNr = otherFrame.FrameNr;
            RenderProgress = otherFrame.RenderProgress;
            IsRendering = otherFrame.IsRendering;
            FileNames = otherFrame.FileNames;
            IsValid = otherFrame.IsValid;
        }
    }
}
