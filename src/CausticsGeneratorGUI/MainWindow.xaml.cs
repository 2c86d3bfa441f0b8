using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Xml;
using CausticsGeneratorGUI.CausticsGenerator;
using System.Diagnostics;
using System.Windows.Controls;

namespace CausticsGeneratorGUI
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Path of the last project opened or saved; it starts empty, meaning no project file yet.
        /// </summary>
        private string currentProjectFile = "";

        private Renderer causticsRenderer = new Renderer();

        private int selectedFrameNumber = 1;
        public int SelectedFrameNumber
        {
            get { return selectedFrameNumber; }
            set { selectedFrameNumber = value; }
        }

        private FrameStorage frameStorage = new FrameStorage();
        public FrameStorage FrameStorage
        {
            get { return frameStorage; }
        }

        /// <summary>
        /// Frame numbers waiting for a free renderer process, started in first-in first-out order.
        /// BeginBatchRender takes frames from it and StopRenderingButton_Click empties it.
        /// </summary>
        private Queue<int> batchRenderFrames = new Queue<int>();

        // Variable storing the maximum number of concurrent renderer processes. Set to the number of processors of the machine running the program.
        private int MaxRenderProcesses = 4;

        private string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                serialNumber = value;
                // The serial TextBox binds with UpdateSourceTrigger=PropertyChanged, so this
                // setter runs on every keystroke.
                NotifyPropertyChanged("SerialNumber");
            }
        }

        private void Play_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowNotInDemoMessage();
        }

        private void Play_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Play is enabled only while the preview is stopped, and Stop only while it is
            // playing. WPF re-queries both, so the buttons follow the preview state.
            e.CanExecute = previewView.IsStopped;
        }

        private void StopPlay_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            previewView.StopPlaying();                        
        }

        private void StopPlay_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = previewView.IsPlaying;
        }

        private void ShowNotInDemoMessage()
        {
            MessageBox.Show("This feature is not available in the demo version of this program.\n\nVisit http://www.causticsvendor.example/caustics to buy the full version."                , "Caustics Generator Pro Demo", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        // Data container that is serializeable to save and load projects.
        [System.SerializableAttribute()]
        [System.Xml.Serialization.XmlRootAttribute("CausticsGenerator")]
        public class ProjectSerializer
        {
            /// <summary>
            /// XmlSerializer writes these public fields as elements named Caustics, Output and
            /// Preview. Renaming one changes the project file format, and files saved under the old
            /// name no longer load that part.
            /// </summary>
            public CausticsParameters.CausticsParameterSerializer Caustics = new CausticsParameters.CausticsParameterSerializer();
            public CausticsParameters.OutputParameterSerializer Output = new CausticsParameters.OutputParameterSerializer();
            public PreviewView.PreviewSerializer Preview= new PreviewView.PreviewSerializer();

            /// <summary>
            /// GetData and SetData must cover the same fields, or a saved value will not load back.
            /// </summary>
            public void GetData(MainWindow mainWindow)
            {
                // Fill this project data container instance with data from main program.
                Caustics.GetData(mainWindow.causticsRenderer.Parameters);
                Output.GetData(mainWindow.causticsRenderer.Parameters);
                Preview.GetData(mainWindow.previewView);
            }

            public void SetData(MainWindow mainWindow)
            {
                // Fill the main program data with the data from this project data container instance.
                Caustics.SetData(mainWindow.causticsRenderer.Parameters);
                Output.SetData(mainWindow.causticsRenderer.Parameters);
                Preview.SetData(mainWindow.previewView);
            }
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clean up before closing.
            causticsRenderer.Dispose();
        }

        public MainWindow()
        {
            InitializeComponent();

            // The XAML leaves the about overlay visible by default, so it is collapsed here at
            // startup.
            demoText.Visibility = System.Windows.Visibility.Visible;
            this.aboutDialog.Visibility = System.Windows.Visibility.Collapsed;

            // Handle closing event.
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            // Update frame storage number of frames based on parameters frame count.
            CausticsParameters_FrameCountChanged(causticsRenderer.Parameters);

            // Register parameters events.            
            causticsRenderer.Parameters.FrameCountChanged += new CausticsParameters.FrameCountChangedHandler(CausticsParameters_FrameCountChanged);
            causticsRenderer.Parameters.ParameterChanged += new CausticsParameters.ParameterChangedHandler(CausticsParameters_ParameterChanged);

            // Register renderer events.
            causticsRenderer.RenderBegun += new Renderer.RenderBegunHandler(causticsRenderer_RenderBegun);
            causticsRenderer.RenderCompleted += new Renderer.RenderCompletedHandler(CausticsRenderer_RenderCompleted);
            causticsRenderer.RenderProgress += new Renderer.RenderProgressHandler(CausticsRenderer_RenderProgress);
            causticsRenderer.AskForSerial += new Renderer.AskForSerialHandler(causticsRenderer_AskForSerial);
            causticsRenderer.InvalidSerial += new Renderer.InvalidSerialHandler(causticsRenderer_InvalidSerial);
            
            // Register FramesView events.
            this.framesView.SelectionChanged += new FramesView.SelectionChangedHandler(FramesView_SelectionChanged);
                
            // Set DataContexts.
            this.contentGrid.DataContext = this;
            // The serial dialog binds SerialNumber on this window, which is why the setter raises
            // PropertyChanged.
            this.enterSerialDialog.DataContext = this;
            
            // Force automatically binding of parameters to the current rendererer parameter object instance
            // because this particular binding is not automatically made when loading a new project.
            parameterView.DataContext = causticsRenderer.Parameters;

            framesView.DataContext = this;
            // The frame-count call above must run first so that the storage is sized before it is
            // read here. SelectedFrameNumber counts from 1 and the storage from 0, so frame 1 is
            // at index 0.
            previewView.Frame = frameStorage[selectedFrameNumber - 1];

            previewView.FrameIncrement += new PreviewView.FrameIncrementHandler(previewView_FrameIncrement);

            // This replaces the starting value of 4. ProcessorCount is at least 1, so at least one
            // renderer process can always run.
            MaxRenderProcesses = System.Environment.ProcessorCount;
        }

        #region EventHandlers

        private void RenderFrameButton_Click(object sender, RoutedEventArgs e)
        {
            // Begin rendering of specified frame.
            causticsRenderer.BeginRenderFrame(SelectedFrameNumber);
        }

        private void RenderAnimationButton_Click(object sender, RoutedEventArgs e)
        {
            ShowNotInDemoMessage();
            return;
        }

        /// <summary>
        /// The queue is cleared before cancelling, so a BeginBatchRender that runs afterwards finds
        /// nothing left to start.
        /// </summary>
        private void StopRenderingButton_Click(object sender, RoutedEventArgs e)
        {
            // Clear frames in waiting queue for rendering.
            batchRenderFrames.Clear();

            // Kill all active renderer processes.
            for (int index = 0; index < frameStorage.Count; index++)
            {
                // Every frame in storage gets a cancel request by frame number, not only the
                // frames that are rendering.
                causticsRenderer.CancelRendering(frameStorage[index].FrameNr);
            }
        }

        /// <summary>
        /// This fills only the free slots, counting frameStorage.RenderCount as slots already
        /// taken. With 8 processors and a RenderCount of 3, up to 5 frames are dequeued. At or
        /// above the limit, nothing starts.
        /// </summary>
        private void BeginBatchRender()
        {
            // Start as many new renderer processes that is allowed on this machine.
            for (int i = frameStorage.RenderCount; i < this.MaxRenderProcesses; i++)
            {
                // With an empty queue, the remaining iterations start nothing.
                if (batchRenderFrames.Count > 0)
                {
                    // Start rendering of the first frame in waiting queue.
                    int number = batchRenderFrames.Dequeue();
                    causticsRenderer.BeginRenderFrame(number);
                }
            }
        }
        
        private void CausticsParameters_FrameCountChanged(CausticsParameters sender)
        {
            // Update number of frames to render based on parameter setting
            this.FrameStorage.SetFrameCount(sender.FrameCount);

            // Update UI, force frames view to update it's list content based on new frame storage.
            framesView.DataContext = null;
            // Assigning the same object again would not count as a change, so DataContext is set
            // to null first.
            framesView.DataContext = this;
        }

        private void CausticsParameters_ParameterChanged(CausticsParameters sender)
        {
            // Both handlers ignore their sender and arguments, so passing null is enough. Every
            // parameter change with AutoRender on cancels all frames and the pending queue.
            if (previewView.AutoRender == true)
            {
                // Stop rendering all frames when preview is automatic updated.
                StopRenderingButton_Click(this, null);
                // Start rendering only selected frame. The purpose with this is that the update will be shown quickly in preview panel.
                // Rendering of frames wont begin until the renderer starting rendering this frame, so the operation is not time consuming.
                RenderFrameButton_Click(this, null);
            }

            // This runs on every parameter change, so the demo message appears again for each
            // change while SaveHeightMapOutput stays true.
            if (causticsRenderer.Parameters.SaveHeightMapOutput == true)
            {
                ShowNotInDemoMessage();
            }
        }

        private void causticsRenderer_RenderBegun(AnimationFrame frame)
        {
            // Update frame status in frame storage.
            this.FrameStorage.SetFrame(frame);
        }

        /// <summary>
        /// Each completion frees a renderer slot, and the BeginBatchRender call at the end starts
        /// the next queued frame. This chain keeps a batch going.
        /// </summary>
        private void CausticsRenderer_RenderCompleted(AnimationFrame frame)
        {
            // Update frame status in frame storage.
            this.FrameStorage.SetFrame(frame);

            if (SelectedFrameNumber == frame.FrameNr)
            {
                // Update preview with this frame because it is the currently selected frame.
                previewView.Frame = frame;
            }

            // Start up the next frame in the queue.
            BeginBatchRender();
        }

        private void CausticsRenderer_RenderProgress(AnimationFrame frame, float percent)
        {
            // Update frame status in frame storage.
            this.FrameStorage.SetFrame(frame);
        }
        
        private void FramesView_SelectionChanged(AnimationFrame frame)
        {
            // Update preview content to show newly selected frame.
            previewView.Frame = frame;
            // The number is read back from the preview so that the preview and SelectedFrameNumber
            // agree.
            SelectedFrameNumber = previewView.Frame.FrameNr;            
        }

        /// <summary>
        /// Playback wraps around: with 10 frames, frame 10 is followed by frame 1.
        /// </summary>
        private void previewView_FrameIncrement()
        {
            // Move to the next frame in the frame storage when selecting frames automatically.
            if (SelectedFrameNumber + 1 > frameStorage.Count)
            {
                SelectedFrameNumber = 1;
            }
            else
            {
                SelectedFrameNumber = SelectedFrameNumber + 1;
            }
            previewView.Frame = frameStorage[selectedFrameNumber - 1];
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            ShowNotInDemoMessage();
        }

        private void OpenProject(string filename)
        {
            // Load parameters from project file and set it to the main program.

            // Open project file as a stream.
            System.IO.FileStream file;            
            // Open the file.
            try
            {
                file = new System.IO.FileStream(filename, System.IO.FileMode.Open);
            }
            catch (Exception)
            {
                MessageBox.Show("The file '" + filename + "' cannot be opened.", "Zalvalix Editor", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Set file type to load.
            XmlSerializer serializer = new XmlSerializer(typeof(ProjectSerializer));

            // If file can be deserialized to the project class, set it to the main program.
            XmlTextReader xr = new XmlTextReader(file);
            // A DOCTYPE in a project file is skipped instead of processed, so it neither expands
            // entities nor fails the load.
            xr.DtdProcessing = DtdProcessing.Ignore;
            // CanDeserialize checks the root element against the XmlRoot name, so only files whose
            // root is CausticsGenerator are loaded.
            try
            {
                if (serializer.CanDeserialize(xr) == true)
                {
                    ProjectSerializer project = (ProjectSerializer)serializer.Deserialize(xr);
                    // The values are copied into the existing Parameters object, which parameterView
                    // is already bound to.
                    project.SetData(this);

                    // Set project filename.
                    currentProjectFile = filename;
                }
                else
                {
                    MessageBox.Show("The file '" + filename + "' is not a valid Caustics Generator.", "Caustics Generator", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                file.Close();
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ShowNotInDemoMessage();
        }

        private void SaveProject(string filename)
        {
            // Save current program data to project file.                       
            
            // Store parameters in project.
            ProjectSerializer project = new ProjectSerializer();
            project.GetData(this);
            
            // Initialize serializer of this project data.
            XmlSerializer serializer = new XmlSerializer(typeof(ProjectSerializer));

            // Open project file.
            System.IO.StreamWriter file;            
            // This creates the file, or overwrites it if it already exists.
            file = new System.IO.StreamWriter(filename);
            
            // Write serialized project data to file.
            serializer.Serialize(file, project);
            file.Close();

            // Update current filename.
            currentProjectFile = filename;
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            // Show about dialog
            aboutDialog.Visibility = System.Windows.Visibility.Visible;
        }

        private void AboutCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close dialog
            aboutDialog.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void WebLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Open up a browser window with the sales webpage.
            Process web = new Process();
            web.StartInfo.UseShellExecute = true;
            web.StartInfo.FileName = "http://www.causticsvendor.example";
            web.Start();
        }

        /// <summary>
        /// Only the most recent requesting process is kept. A second request before OK is pressed
        /// replaces the first one.
        /// </summary>
        private Process askForSerialProcess;

        /// <summary>
        /// Renderer events can arrive off the UI thread. In that case the method calls itself again
        /// through the Dispatcher.
        /// </summary>
        private void causticsRenderer_AskForSerial(object sender, Process process)
        {
            // Show the enter serial dialog when renderer indicates it needs serial number.

            // If this is UI thread.
            if (this.Dispatcher.CheckAccess() == true)
            {
                // Show the enter serial dialog box.
                this.enterSerialDialog.Visibility = Visibility.Visible;

                // Set focus to serial textbox.
                serialTextBox.Focus();

                // store sender process.
                askForSerialProcess = process;

                return;
            }

            // Call this same method in a dispatcher if this method is not called from UI thread.
            System.Action<object, Process> a = causticsRenderer_AskForSerial;
            // Invoke blocks the renderer's thread until the dialog has been shown, not until the
            // serial has been entered.
            this.Dispatcher.Invoke(a, new object[] { this, process });
        }

        private void EnterSerialButton_Click(object sender, RoutedEventArgs e)
        {
            // Send the serial number, plus other necessary info, to the renderer process.
            causticsRenderer.SendSerialNumber(askForSerialProcess, SerialNumber);

            // .. and hide dialog box.
            enterSerialDialog.Visibility = Visibility.Collapsed;
        }

        private void causticsRenderer_InvalidSerial(object sender)
        {
            MessageBox.Show("The entered serial number is not valid!\n\nTry again and verify that you have entered the serial number correctly.", App.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion
        
        #region IPropertyChanged
        
        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized locks this instance around each add and remove.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { propertyChangedHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { propertyChangedHandler -= value; }
        }

        private void NotifyPropertyChanged(string info)
        {
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
