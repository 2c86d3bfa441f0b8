using System;

namespace System.Windows
{
    /// <summary>
    /// Specifies that a control supports a particular visual state and the
    /// name of the group that the visual state is defined in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the name of the visual state.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the visual state group that the visual state is defined in.
        /// </summary>
        public string GroupName { get; set; }
    }
}
