using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Base of the behaviors that drive a control's visual states from its properties. It applies
    /// the focus states common to every control after the states of the derived behavior.
    /// </summary>
    public abstract class ControlBehavior
    {
        /// <summary>
        /// Type this behavior targets
        /// </summary>
        protected internal abstract Type TargetType { get; }

        /// <summary>
        /// Called after the behavior is attached
        /// </summary>
        /// <param name="control">The element the behavior is attached to</param>
        protected virtual void OnAttach(Control control)
        {
            VisualStateBehavior.AddValueChanged(UIElement.IsKeyboardFocusWithinProperty, typeof(UIElement), control, UpdateStateHandler);
        }

        /// <summary>
        /// Called when the behavior is being detached
        /// </summary>
        /// <param name="control">The element the behavior is attached to</param>
        protected virtual void OnDetach(Control control)
        {
            VisualStateBehavior.RemoveValueChanged(UIElement.IsKeyboardFocusWithinProperty, typeof(UIElement), control, UpdateStateHandler);
        }

        /// <summary>
        /// Change to the focus state of the control
        /// </summary>
        /// <param name="control">the element to change states on</param>
        /// <param name="useTransitions">if transitions should be used</param>
        protected virtual void UpdateState(Control control, bool useTransitions)
        {
            VisualStateManager.GoToState(control, control.IsKeyboardFocusWithin ? "Focused" : "Unfocused", useTransitions);
        }

        /// <summary>
        /// Registered for property changes: updates the state of the control that changed.
        /// </summary>
        protected void UpdateStateHandler(object sender, EventArgs e)
        {
            UpdateState((Control)sender, true);
        }
    }
}
