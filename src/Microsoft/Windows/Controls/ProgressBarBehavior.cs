using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Windows.Controls
{
    //
    // Visual states for ProgressBar
    //
    // Determinate: (default)
    // Indeterminate
    //

    /// <summary>
    /// Behavior for a ProgressBar
    /// </summary>
    public class ProgressBarBehavior : ControlBehavior
    {
        /// <summary>
        /// Type this behavior targets
        /// </summary>
        protected internal override Type TargetType
        {
            get { return typeof(ProgressBar); }
        }

        /// <summary>
        /// Called after the behavior is attached
        /// </summary>
        /// <param name="control">The element the behavior is attached to</param>
        protected override void OnAttach(Control control)
        {
            base.OnAttach(control);
            // The cast throws if the control is not a ProgressBar.
            ProgressBar progressBar = (ProgressBar) control;

            // Only IsIndeterminate changes trigger an update. Value changes leave the visual state
            // alone, since they do not select a different state.
            VisualStateBehavior.AddValueChanged(ProgressBar.IsIndeterminateProperty, typeof(ProgressBar), progressBar, UpdateStateHandler);
        }

        /// <summary>
        /// Called when the behavior is being detached
        /// </summary>
        /// <param name="control">The element the behavior is attached to</param>
        protected override void OnDetach(Control control)
        {
            base.OnDetach(control);
            ProgressBar progressBar = (ProgressBar) control;

            VisualStateBehavior.RemoveValueChanged(ProgressBar.IsIndeterminateProperty, typeof(ProgressBar), progressBar, UpdateStateHandler);
        }

        /// <summary>
        /// Change to the correct visual state for the ProgressBar
        /// </summary>
        /// <param name="control">the element to change states on</param>
        /// <param name="useTransitions">if transitions should be used</param>
        protected override void UpdateState(Control control, bool useTransitions)
        {
            ProgressBar progressBar = (ProgressBar) control;

            // Determinate is the default state, used whenever IsIndeterminate is false.
            if (!progressBar.IsIndeterminate)
            {
                VisualStateManager.GoToState(progressBar, "Determinate", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(progressBar, "Indeterminate", useTransitions);
            }

            // The base call runs after the progress state is set, so the states from
            // ControlBehavior are applied too.
            base.UpdateState(control, useTransitions);
        }
    }
}
