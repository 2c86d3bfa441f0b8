using System;
using System.Reflection;
using System.Windows;

namespace CausticsGeneratorGUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gets the product's name from the assembly.
        /// </summary>
        public static string ProductName
        {
            get
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                // GetExecutingAssembly is this assembly, so all three properties read attributes
                // from this project.
                if (assem != null)
                {
                    // Get all Product attributes on this assembly
                    object[] attributes = assem.GetCustomAttributes(typeof(AssemblyProductAttribute), false);

                    // If there aren't any Product attributes, return an empty string
                    if (attributes.Length > 0)
                    {
                        // GetCustomAttributes was filtered by type, so the cast succeeds on the
                        // first element.
                        AssemblyProductAttribute productAttribute = attributes[0] as AssemblyProductAttribute;
                        // If found, return the Product attribute's name
                        return productAttribute.Product;
                    }
                }
                // An empty string is returned when no product attribute is present.
                return "";
            }
        }

        /// <summary>
        /// Gets the product's copyright from the assembly.
        /// </summary>
        public static string ProductCopyright
        {
            get
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                if (assem != null)
                {
                    // Get all Copyright attributes on this assembly
                    object[] attributes = assem.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

                    // If there aren't any Copyright attributes, return an empty string
                    if (attributes.Length > 0)
                    {
                        AssemblyCopyrightAttribute copyrightAttribute = attributes[0] as AssemblyCopyrightAttribute;
                        // If found, return the Copyright attribute's name
                        return copyrightAttribute.Copyright;
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// Gets the product's version from the assembly.
        /// </summary>
        public static string ProductVersion
        {
            get
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                if (assem != null)
                {
                    // Get all FileVersion attributes on this assembly
                    object[] attributes = assem.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);

                    // If there aren't any FileVersion attributes, return an empty string
                    if (attributes.Length > 0)
                    {
                        // This reads the file version, not the assembly version.
                        AssemblyFileVersionAttribute versionAttribute = attributes[0] as AssemblyFileVersionAttribute;
                        // If found, return the FileVersion attribute's version
                        return versionAttribute.Version;
                    }
                }

                return "";
            }
        }
    }
}
