/*
 * Keeps a ButtonBase's visual state in step with its enabled, pressed and mouse-over properties.
 * OnAttach registers UpdateStateHandler for changes to those three properties and OnDetach removes
 * the same three registrations, so the two lists must match. UpdateState then chooses one state by
 * priority and hands on to the base behavior.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls
{
    public class ButtonBaseBehavior : ControlBehavior
    {
        protected override void OnAttach(Control control)
        {
            base.OnAttach(control);

            // The cast throws if this behavior is attached to a control that is not a ButtonBase,
            // the type TargetType declares.
            ButtonBase buttonBase = (ButtonBase)control;

            Type targetType = typeof(ButtonBase);
            VisualStateBehavior.AddValueChanged(UIElement.IsMouseOverProperty, targetType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.AddValueChanged(UIElement.IsEnabledProperty, targetType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.AddValueChanged(ButtonBase.IsPressedProperty, targetType, buttonBase, UpdateStateHandler);
        }

        protected override void OnDetach(Control control)
        {
            base.OnDetach(control);

            ButtonBase buttonBase = (ButtonBase)control;

            Type targetType = typeof(ButtonBase);
            VisualStateBehavior.RemoveValueChanged(UIElement.IsMouseOverProperty, targetType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(UIElement.IsEnabledProperty, targetType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(ButtonBase.IsPressedProperty, targetType, buttonBase, UpdateStateHandler);
        }

        protected override void UpdateState(Control control, bool useTransitions)
        {
            ButtonBase buttonBase = (ButtonBase)control;

            // Checked in priority order: a disabled button under the mouse goes to Disabled, and a
            // pressed, hovered button goes to Pressed.
            if (!buttonBase.IsEnabled)
            {
                VisualStateManager.GoToState(buttonBase, "Disabled", useTransitions);
            }
            else if (buttonBase.IsPressed)
            {
                VisualStateManager.GoToState(buttonBase, "Pressed", useTransitions);
            }
            else if (buttonBase.IsMouseOver)
            {
                VisualStateManager.GoToState(buttonBase, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(buttonBase, "Normal", useTransitions);
            }

            // Runs after the common state is chosen, so the base behavior can apply its own states
            // as well.
            base.UpdateState(control, useTransitions);
        }

        protected internal override Type TargetType
        {
            get
            {
                return typeof(ButtonBase);
            }
        }
    }
}
