/*
 * Shows errors to the user in message boxes owned by BoundWindow and titled WindowTitle, turning
 * exceptions into readable text first. GetExtendedExceptionMessage adds a group-membership hint
 * for access-denied failures and otherwise defers to the RTX64 library's formatter. Each display
 * method checks the window's dispatcher. When called from another thread, it runs the message box
 * synchronously on the window's thread.
 */
using System;
using System.Text;
using System.Windows;
using static Rtx64ControlPanel.RoutedCommands;

namespace Rtx64ControlPanel
{
    public static class Error
    {
        public static string GetExtendedExceptionMessage(Exception exception)
        {
            var str = new StringBuilder();

            var baseException = exception.GetBaseException();
            // Lowercasing makes the matching case-insensitive; for example "Access to the path 'x'
            // is denied." matches the third test.
            var baseMessage = baseException.Message.ToLower();

            if (baseMessage.Contains("access is denied") ||
                baseMessage.Contains("access is not allowed") ||
                (baseMessage.StartsWith("access to ") && baseMessage.EndsWith("is denied.")))
            {
                str.AppendLine(baseException.Message);
                str.AppendLine();
                str.AppendLine("Please check your RTX64 group membership.");
                return str.ToString();
            }

            // The full exception, not only its base exception, is passed to the library formatter
            // here.
            str.AppendLine(RennoLix.RTX64.RTX64Exception.GetExtendedExceptionMessage(exception));
            return str.ToString();
        }
        public static void DisplayException(string message, Exception exception)
        {
            // A null BoundWindow is allowed here: the box is then shown without an owner on the
            // calling thread.
            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                if ( BoundWindow != null)
                {
                    System.Windows.MessageBox.Show(
                        BoundWindow,
                        message + "\n\n" + GetExtendedExceptionMessage(exception),
                        WindowTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                else
                {
                    System.Windows.MessageBox.Show(
                        message + "\n\n" + GetExtendedExceptionMessage(exception),
                        WindowTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }

            }
            else
            {
                BoundWindow.Dispatcher.Invoke(new Action(() =>System.Windows.MessageBox.Show(
                    BoundWindow,
                    message + "\n\n" + GetExtendedExceptionMessage(exception),
                    WindowTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error)));
            }
        }

        public static MessageBoxResult DisplayDialog(string message, MessageBoxButton button, MessageBoxImage icon)
        {
            // Invoke blocks until the lambda has run, so the result assigned inside it is the one
            // returned.
            var result = MessageBoxResult.No;
            // Unlike DisplayException, this method and DisplayError dereference BoundWindow
            // directly, so it must be set before they are called.
            if (BoundWindow.Dispatcher.CheckAccess())
            {
                result = System.Windows.MessageBox.Show(BoundWindow, message, WindowTitle, button, icon);
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(new System.Action(() => result = System.Windows.MessageBox.Show(BoundWindow, message, WindowTitle, button, icon)));
            }
            return result;
        }
        public static void DisplayError(string message)
        {
            if (BoundWindow.Dispatcher.CheckAccess())
            {
                System.Windows.MessageBox.Show(BoundWindow, message, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(new System.Action(() => System.Windows.MessageBox.Show(BoundWindow, message, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }

        /// <summary>
        /// The \r\n pairs put a blank line between the two sentences of the message.
        /// </summary>
        public static void DisplayParseError(string parameterName, object value)
        {
            DisplayError(string.Format("Invalid value specified for {0}!\r\n\r\nUnable to parse '{1}'!", parameterName, value));
        }

        /// <summary>
        /// The units text is appended straight after the maximum; for example ("Timer", 1, 100,
        /// "ms") gives "must be between 1 and 100ms (inclusive)."
        /// </summary>
        public static void DisplayRangeError(string parameterName, uint minVal, uint maxVal, string unints = "")
        {
            DisplayError(string.Format("Invalid value assigned to {0}: must be between {1} and {2}{3} (inclusive).", parameterName, minVal, maxVal, unints));
        }

        public static void DisplaySetException(string parameterName, Exception exception)
        {
            DisplayException("Error setting " + parameterName + "!", exception);
        }
    }
}
