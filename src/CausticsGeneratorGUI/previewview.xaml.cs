/*
 * Shows one bitmap from an animation frame in a WPF user control and drives preview playback with
 * a timer. Assigning Frame copies the given frame into the control's own instance, loads the first
 * .bmp among its file names, and raises change notifications for bindings, since DataContext is
 * the control itself. The timer never advances frames on its own; each tick raises FrameIncrement
 * so a listener can assign the next Frame. PreviewSerializer moves the tiling, auto-render and
 * frame-rate settings to and from an XML-serializable object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CausticsGeneratorGUI.CausticsGenerator;
using System.IO;

namespace CausticsGeneratorGUI
{
	/// <summary>
	/// Interaktionslogik für PreviewView.xaml
	/// </summary>
	public partial class PreviewView : UserControl, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		public delegate void FrameIncrementHandler();
		public event FrameIncrementHandler FrameIncrement;
		private void OnFrameIncrement()
		{
			if (FrameIncrement != null) FrameIncrement();
		}

		private AnimationFrame frame = new AnimationFrame();
		public AnimationFrame Frame
		{
			get
			{
				return frame;
			}
			set
			{
				if (value != null)
				{
					// Copies into the owned frame instead of keeping the caller's reference, so
					// the field is never swapped for the caller's object here.
					frame.Copy(value);
					if (frame.IsValid)
					{
						// Only the first .bmp is decoded; if none is found, Bitmap keeps its
						// previous image.
						foreach (String fileName in frame.FileNames)
						{
							if (Path.GetExtension(fileName) == ".bmp")
							{
								Uri uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
								// IgnoreImageCache with OnLoad reads the whole file now and skips
								// WPF's URI cache, so a file rewritten under the same name shows
								// its new pixels.
								BmpBitmapDecoder bitmapDecoder = new BmpBitmapDecoder(uri, 
									BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache,
									BitmapCacheOption.OnLoad);

								Bitmap = bitmapDecoder.Frames[0];
								break;
							}
						}
					}
					else
					{
						Bitmap = null;
					}
				}
				else
				{
					frame = new AnimationFrame();
					Bitmap = null;
				}
				// Only FrameNr is raised here; the Bitmap setter raises its own notifications.
				NotifyPropertyChanged("FrameNr");
			}
		}

		public int FrameNr
		{
			get
			{
				return frame.FrameNr;
			}
		}

		private BitmapSource bitmap;
		public BitmapSource Bitmap
		{
			get
			{
				return bitmap;
			}
			set
			{
				bitmap = value;
				NotifyPropertyChanged("Bitmap");
				NotifyPropertyChanged("BitmapRect");
			}
		}

		public Rect BitmapRect
		{
			get
			{
				if (bitmap != null)
				{
					return new Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
				}
				// With no bitmap a 1x1 rectangle is returned, so bindings always get a non-empty
				// size.
				return new Rect(0, 0, 1, 1);
			}
		}

		private bool showAsTiled = false;
		public bool ShowAsImage
		{
			get
			{
				return !showAsTiled;
			}
		}
		public bool ShowAsTiled
		{
			get
			{
				return showAsTiled;
			}
			set
			{
				showAsTiled = value;
				NotifyPropertyChanged("ShowAsImage");
				NotifyPropertyChanged("ShowAsTiled");
			}
		}

		private bool autoRender = false;
		public bool AutoRender
		{
			get
			{
				return autoRender;
			}
			set
			{
				autoRender = value;
				NotifyPropertyChanged("AutoRender");
			}
		}

		DispatcherTimer previewAnimationTimer = new DispatcherTimer();
		public bool IsPlaying
		{
			get
			{
				return previewAnimationTimer.IsEnabled;
			}
		}
		public bool IsStopped
		{
			get
			{
				return !previewAnimationTimer.IsEnabled;
			}
		}
    int framesPerSecond = 25;
		public int FramesPerSecond
		{
			get
			{
        return framesPerSecond;
			}
			set
			{
        framesPerSecond = value;
        if (framesPerSecond > 0)
        {
          // Integer milliseconds, e.g. 25 fps gives 40 ms and 30 fps gives 33 ms; zero or negative
          // values skip this to avoid dividing by zero but are still stored.
          previewAnimationTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000 / framesPerSecond);
        }
				NotifyPropertyChanged("FramesPerSecond");
			}
		}

		public PreviewView()
		{
			InitializeComponent();
			
			// Stays at 16 ms until FramesPerSecond is assigned, for example by
			// PreviewSerializer.SetData.
			previewAnimationTimer.Interval = new TimeSpan(0, 0, 0, 0, 16);
			previewAnimationTimer.Tick += new EventHandler(PreviewAnimationTimer_Tick);

			this.DataContext = this;
		}

		void PreviewAnimationTimer_Tick(object sender, EventArgs e)
		{
			OnFrameIncrement();
		}

		public void StartPlaying()
		{
			previewAnimationTimer.Start();
			// IsPlaying and IsStopped are computed from the timer, so their changes must be
			// announced by hand.
			NotifyPropertyChanged("IsPlaying");
			NotifyPropertyChanged("IsStopped");
		}
		public void StopPlaying()
		{
			previewAnimationTimer.Stop();
			NotifyPropertyChanged("IsPlaying");
			NotifyPropertyChanged("IsStopped");
		}

		[XmlRoot("Preview")]
		[Serializable]
		public class PreviewSerializer
		{
			public bool ShowAsTiled;
			public bool AutoRender;
      /// <summary>
      /// Initialized to 25 so that XML without this element still restores a usable rate.
      /// </summary>
      public int FramesPerSecond = 25;
			public void GetData(PreviewView previewView)
			{
				ShowAsTiled = previewView.ShowAsTiled;
				AutoRender = previewView.AutoRender;
				FramesPerSecond = previewView.FramesPerSecond;
			}
			public void SetData(PreviewView previewView)
			{
				previewView.ShowAsTiled = ShowAsTiled;
				previewView.AutoRender = AutoRender;
				previewView.FramesPerSecond = FramesPerSecond;
			}
		}
	}
}
