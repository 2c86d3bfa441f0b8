/*
 * Wraps DependencyPropertyDescriptor so each behavior can subscribe to, and later unsubscribe
 * from, changes of one dependency property on one component, which then arrives as the handler's
 * sender.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Registers and removes the property change handlers of the control behaviors.
    /// </summary>
    public static class VisualStateBehavior
    {
        public static void AddValueChanged(DependencyProperty property, Type targetType, object component, EventHandler handler)
        {
            DependencyPropertyDescriptor.FromProperty(property, targetType).AddValueChanged(component, handler);
        }

        /// <summary>
        /// Removes only a handler equal to the added one, so detaching must pass the same method
        /// and target used when attaching.
        /// </summary>
        public static void RemoveValueChanged(DependencyProperty property, Type targetType, object component, EventHandler handler)
        {
            DependencyPropertyDescriptor.FromProperty(property, targetType).RemoveValueChanged(component, handler);
        }
    }
}
