/*
 * Turns the frame list's selection changes into a SelectionChanged event that carries the chosen
 * AnimationFrame.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CausticsGeneratorGUI.CausticsGenerator;

namespace CausticsGeneratorGUI
{
    /// <summary>
    /// Interaction logic for FramesView.xaml
    /// </summary>
    public partial class FramesView : UserControl
    {
        public delegate void SelectionChangedHandler(AnimationFrame frame);
        public event SelectionChangedHandler SelectionChanged;
        private void OnSelectionChanged(AnimationFrame frame)
        {
            // With no subscribers the event field is null, so the check skips raising it.
            if ( SelectionChanged != null)
                SelectionChanged(frame);
        }

        public FramesView()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listbox = sender as ListBox;

            // Send event that frame was selected.
            AnimationFrame frame = listbox.SelectedItem as AnimationFrame;
            // The "as" cast gives null when nothing is selected or the item is not an
            // AnimationFrame, and subscribers receive that null.
            OnSelectionChanged(frame);
        }
        
    }
}
