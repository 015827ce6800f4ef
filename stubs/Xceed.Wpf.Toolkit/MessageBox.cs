// Stands in for the Xceed WPF Toolkit's MessageBox (a renderer library that is not served here):
// the one call the Control Panel makes, shown with the framework's own message box.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public class MessageBox
    {
        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }
    }
}
