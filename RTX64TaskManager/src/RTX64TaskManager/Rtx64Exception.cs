/*
 * Handles how errors reach the user. One routine hooks the WPF dispatcher's unhandled exceptions
 * and shows a dialog that lets the user quit or carry on. The display routines log an exception,
 * flatten it and its inner exceptions into text, and show that text in a message box on the UI
 * thread, whatever thread the caller is on.
 */
namespace RTX64TaskManager
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using Logging;

    internal class Rtx64Exception
    {
        public static void AttachUnhandledExceptions()
        {
            Application.Current.DispatcherUnhandledException += delegate(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
            {
                var mainWindow = MainWindow.This;
                mainWindow.Dispatcher.Invoke(() =>
                {
                    string additionalText =
                        "It is recommended that you close and reopen the RTX64 4.5 Task Manager." + "\n" + "\n" +
                        "Click Yes to close or No to continue.";
                    
                    bool? exitNow = new ExceptionDialog
                        {
                            Owner = mainWindow,
                            DialogTitleText = mainWindow.Title,
                            Message = "An unexpected error has occurred.",
                            ErrorType = MessageBoxImage.Warning,
                            AdditionalText = additionalText,
                            ExceptionToDisplay = args.Exception
                        }
                        .ShowDialog();

                    // Marking the exception handled keeps the application running; it shuts down
                    // only when the dialog returns true, and a false or null result carries on.
                    args.Handled = true;

                    if (exitNow != null && (bool)exitNow) Application.Current.Shutdown();
                });
            };
        }

        public static MessageBoxResult DisplayException(
            Exception exception,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage image = MessageBoxImage.Hand)
        {
            // The exception is logged before it is shown, so it is recorded even when no window
            // can display it.
            Log.Instance.Write(exception, "Exception", Log.Severity.Exception, 10);

            return DisplayException(GetExtendedExceptionMessage(exception), buttons, image);

        }

        public static MessageBoxResult DisplayException(
            string exceptionString,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage image = MessageBoxImage.Hand)
        {
            var messageBoxResult = MessageBoxResult.None;

            // Invoke runs the message box on the application's UI thread and waits for it, so a
            // caller on any thread gets the user's choice back.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Make sure we have at least one window to use as owner
                var dispatchOwner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive) ??
                                    Application.Current.MainWindow;

                if (dispatchOwner != null)
                    messageBoxResult = MessageBox.Show(dispatchOwner, exceptionString, dispatchOwner.Title,
                        buttons, image);

                // else we have no GUI threads left to display exception
            });

            return messageBoxResult;
        }

        public static string GetExtendedExceptionMessage(Exception exception)
        {
            var exceptionDetails = new StringBuilder();

            // Walks the inner-exception chain from outermost to innermost and follows each message
            // with a blank line; a Win32Exception whose native code is a custom RTX64 error gets
            // its custom text instead. For example, an outer message "A" wrapping an inner "B"
            // yields "A", a blank line, "B", then a blank line.
            while (exception != null)
            {
                var win = exception as Win32Exception;
                if (win != null && RennoLix.RTX64.RTX64Exception.IsCustomError(win.NativeErrorCode))
                {
                    string customMessage = RennoLix.RTX64.RTX64Exception.GetCustomErrorMessage(win.NativeErrorCode);
                    exceptionDetails.AppendLine(customMessage);
                    exceptionDetails.AppendLine();
                }
                else
                {
                    exceptionDetails.AppendLine(exception.Message);
                    exceptionDetails.AppendLine();
                }

                exception = exception.InnerException;
            }

            return exceptionDetails.ToString();
        }
    }
}
