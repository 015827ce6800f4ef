// Stands in for DotNetKit.Wpf.AutoCompleteComboBox (a WPF control library, not served here): a plain
// editable combo box carrying the XAML-settable properties the callers set (ItemsSource, SelectedItem,
// Text), without the library's suggestion filtering.
using System.Windows.Controls;

namespace DotNetKit.Windows.Controls
{
    public class AutoCompleteComboBox : ComboBox
    {
        public AutoCompleteComboBox()
        {
            IsEditable = true;
        }
    }
}
