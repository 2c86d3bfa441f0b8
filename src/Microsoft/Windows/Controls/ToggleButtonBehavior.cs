using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Behavior for a ToggleButton
    /// </summary>
    /// <QualityBand>Experimental</QualityBand>
    public class ToggleButtonBehavior : ButtonBaseBehavior
    {
        /// <summary>
        /// Type this behavior targets
        /// </summary>
        protected internal override Type TargetType
        {
            get { return typeof(ToggleButton); }
        }

        /// <summary>
        /// Called after the behavior is attached
        /// </summary>
        /// <param name="control">The object the behavior is attached to</param>
        protected override void OnAttach(Control control)
        {
            base.OnAttach(control);
            // The cast throws if the control is not a ToggleButton; TargetType names the only type
            // this behavior expects.
            ToggleButton toggleButton = (ToggleButton) control;

            // Every IsChecked change recomputes the visual state. OnDetach must pass the same
            // property, type, control and handler, or the handler is not removed.
            VisualStateBehavior.AddValueChanged(ToggleButton.IsCheckedProperty, typeof(ToggleButton), toggleButton, UpdateStateHandler);
        }

        /// <summary>
        /// Called when the behavior is being detached
        /// </summary>
        /// <param name="control">The object the behavior is attached to</param>
        protected override void OnDetach(Control control)
        {
            base.OnDetach(control);
            ToggleButton toggleButton = (ToggleButton) control;

            VisualStateBehavior.RemoveValueChanged(ToggleButton.IsCheckedProperty, typeof(ToggleButton), toggleButton, UpdateStateHandler);
        }

        /// <summary>
        /// Change to the correct visual state for the ToggleButton.
        /// </summary>
        /// <param name="control">
        /// The ToggleButton.
        /// </param>
        /// <param name="useTransitions">
        /// True to use transitions when updating the visual state, false to
        /// snap directly to the new visual state.
        /// </param>
        protected override void UpdateState(Control control, bool useTransitions)
        {
            ToggleButton toggleButton = (ToggleButton) control;

            // IsChecked is a nullable bool. Null, from a three-state button, maps to
            // Indeterminate (or Unchecked where the template has no Indeterminate state), true to
            // Checked and false to Unchecked.
            if (toggleButton.IsChecked == null)
            {
                if (!VisualStateManager.GoToState(toggleButton, "Indeterminate", useTransitions))
                    VisualStateManager.GoToState(toggleButton, "Unchecked", useTransitions);
            }
            else if (toggleButton.IsChecked.Value)
            {
                VisualStateManager.GoToState(toggleButton, "Checked", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(toggleButton, "Unchecked", useTransitions);
            }

            // The base call runs last, so the states from ButtonBaseBehavior are applied after the
            // check state.
            base.UpdateState(control, useTransitions);
        }
    }
}
