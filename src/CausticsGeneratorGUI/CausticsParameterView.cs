/*
 * Handles the buttons of the parameter panel. Each handler writes a new value into a bound text
 * box and pushes it to the binding source. It then reads the source back so the box shows the
 * value as the source stored it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Microsoft.Win32;


namespace CausticsGeneratorGUI
{
    /// <summary>
    /// Interaction logic for CausticsParameterView.xaml
    /// </summary>
    public partial class CausticsParameterView : UserControl
    {
        public CausticsParameterView()
        {
            InitializeComponent();
        }

        private void SelectOutputButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // ShowDialog returns a nullable bool, so only an explicit OK proceeds; cancelling
            // changes nothing.
            if (saveFileDialog.ShowDialog() == true)
            {
                outputTextBox.Text = saveFileDialog.FileName;
                BindingExpression be = outputTextBox.GetBindingExpression(TextBox.TextProperty);
                // UpdateSource pushes the path into the bound property. UpdateTarget then shows
                // whatever form the source kept.
                be.UpdateSource();
                be.UpdateTarget();

            }
        }

        private void IncreaseBackgroundIntensityButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NumberFormatInfo numberFormat = new NumberFormatInfo();
                numberFormat.CurrencyDecimalSeparator = ".";
                // A new NumberFormatInfo has invariant settings, so '.' is the decimal separator
                // whatever the user's culture. Text that cannot be parsed falls into the catch,
                // and nothing changes.
                float newValueFloat = float.Parse(backgroundIntensity.Text, numberFormat);

                newValueFloat += 0.1f;

                backgroundIntensity.Text = newValueFloat.ToString(CultureInfo.InvariantCulture);
                BindingExpression be = backgroundIntensity.GetBindingExpression(TextBox.TextProperty);
                be.UpdateSource();
                be.UpdateTarget();
            }

            catch (Exception)
            {
            }
        }

        private void DecreaseBackgroundIntensityButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NumberFormatInfo numberFormat = new NumberFormatInfo();
                numberFormat.CurrencyDecimalSeparator = ".";
                float newValueFloat = float.Parse(backgroundIntensity.Text, numberFormat);

                // Clamped at zero, so 0.05 steps down to 0 and not to -0.05.
                newValueFloat = Math.Max(0.0f, newValueFloat - 0.1f);

                backgroundIntensity.Text = newValueFloat.ToString(CultureInfo.InvariantCulture);
                BindingExpression be = backgroundIntensity.GetBindingExpression(TextBox.TextProperty);
                be.UpdateSource();
                be.UpdateTarget();
            }

            catch (Exception)
            {
            }
        }

        // Bugfix for event propagation of checkbox collide with textboxes above
        private void SaveHeightMapCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            // Any click leaves the box unchecked, and marking the routed event handled keeps it
            // from reaching parent elements.
            checkbox.IsChecked = false;
            e.Handled = true;
        }
    }
}
