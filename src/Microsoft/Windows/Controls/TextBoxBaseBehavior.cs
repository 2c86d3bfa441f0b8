using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// A behavior for the types deriving from TextBoxBase
    /// </summary>
    public class TextBoxBaseBehavior : ControlBehavior
    {
        #region Overrides
        /// <summary>
        /// Override this to indicate the target type the ControlBehavior will attach to.
        /// </summary>
        protected internal override System.Type TargetType { get { return typeof(System.Windows.Controls.Primitives.TextBoxBase); } }


        /// <summary>
        /// Called when the control attached to the model.
        /// Override this to subscribe to any events.
        /// </summary>
        /// <param name="control"></param>
        protected override void OnAttach(Control control)
        {
            // Re-evaluates the visual state whenever the mouse-over, enabled or read-only state
            // changes.
            base.OnAttach(control);
            TextBoxBase textBoxBase = (TextBoxBase)control;
            var targetType = typeof(System.Windows.Controls.Primitives.TextBoxBase);
            VisualStateBehavior.AddValueChanged(UIElement.IsMouseOverProperty, targetType, textBoxBase, UpdateStateHandler);
            VisualStateBehavior.AddValueChanged(UIElement.IsEnabledProperty, targetType, textBoxBase, UpdateStateHandler);
            VisualStateBehavior.AddValueChanged(TextBoxBase.IsReadOnlyProperty, targetType, textBoxBase, UpdateStateHandler);
        }

        /// <summary>
        /// Called when the control detaches from the model.
        /// Override this to unsubscribe to any events.
        /// </summary>
        /// <param name="control"></param>
        protected override void OnDetach(Control control)
        {
            // Unsubscribes the same three properties as OnAttach, so the control does not keep
            // calling back after detach.
            base.OnDetach(control);
            TextBoxBase textBoxBase = (TextBoxBase)control;
            var targetType = typeof(TextBoxBase);
            VisualStateBehavior.RemoveValueChanged(UIElement.IsMouseOverProperty, targetType, textBoxBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(UIElement.IsEnabledProperty, targetType, textBoxBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(TextBoxBase.IsReadOnlyProperty, targetType, textBoxBase, UpdateStateHandler);
        }

        /// <summary>
        /// Determines each control behavior's visual state transition logic.
        /// Override this to transition the controls various visual states.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="useTransitions"></param>
        protected override void UpdateState(Control control, bool useTransitions)
        {
            // States are checked in priority order: Disabled overrides ReadOnly, which overrides
            // MouseOver, which overrides Normal. Only the first one that matches is applied.
            TextBoxBase textBoxBase = (TextBoxBase)control;
            if (!textBoxBase.IsEnabled)
            {
                VisualStateManager.GoToState(textBoxBase, "Disabled", useTransitions);
            }
            else if (textBoxBase.IsReadOnly)
            {
                VisualStateManager.GoToState(textBoxBase, "ReadOnly", useTransitions);
            }
            else if (textBoxBase.IsMouseOver)
            {
                VisualStateManager.GoToState(textBoxBase, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(textBoxBase, "Normal", useTransitions);
            }

            // The base call runs after the common state has been set, so it can apply its own
            // states on top.
            base.UpdateState(control, useTransitions);
        }
        #endregion Overrides
    }
}
