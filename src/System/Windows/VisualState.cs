using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows
{
    /// <summary>
    /// Represents a VisualState in the VisualStateGroup
    /// </summary>
    [ContentProperty("Storyboard")]
    [RuntimeNameProperty("Name")]
    public class VisualState : DependencyObject
    {
        /// <summary>
        /// DependencyProperty of the Storyboard property
        /// </summary>
        private static readonly DependencyProperty StoryboardProperty =
            DependencyProperty.Register("Storyboard", typeof(Storyboard), typeof(VisualState));

        /// <summary>
        /// Set/Get the name of the VisualState
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Get the storyboard used as a visual representation for the state.
        /// </summary>
        public Storyboard Storyboard
        {
            // The Storyboard is stored as a dependency property. ContentProperty lets XAML nest it
            // directly inside VisualState, and RuntimeNameProperty makes x:Name set Name.
            get { return (Storyboard)GetValue(StoryboardProperty); }
            set { SetValue(StoryboardProperty, value); }
        }
    }
}
