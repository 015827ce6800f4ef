/*
 * Handles text box focus loss for a shared resource dictionary: if the element's view model is
 * both validatable and revertable and currently has errors, the first error is shown and its text
 * inputs are reverted. Also supplies a one-way converter that shows uint values as UI hex text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public partial class MainSkin : ResourceDictionary
    {
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            RevertTextInput(sender);
        }

        public static void RevertTextInput(object lostFocusSender)
        {
            // The sender is cast directly, so a sender that is not a FrameworkElement throws
            // InvalidCastException.
            RevertTextInputInVM(((FrameworkElement)lostFocusSender).DataContext);
        }

        public static void RevertTextInputInVM(object dataContext)
        {
            // Both checks must pass; a data context that lacks either base class or interface
            // leaves the input as typed.
            var viewModel = dataContext as ValidatableViewModelBase;
            if (viewModel == null)
            {
                return;
            }
            var revertableUI = viewModel as IRevertableUI;
            if (revertableUI == null)
            {
                return;
            }

            if (viewModel?.HasErrors == true)
            {
                // Only the first error is shown, but RevertTextInputs is called once for the whole
                // view model.
                MessageBox.Show(viewModel.GetErrors().First());
                revertableUI.RevertTextInputs();
            }
        }
    }

    public class UIntToUiHexText : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-uint value, including null, yields UnsetValue, so the binding falls back to
            // its fallback or default value.
            if (value is uint)
            {
                uint uintValue = (uint)value;
                return uintValue.ToUiHexText();
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Returning null means edits in the target never turn back into a uint.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
