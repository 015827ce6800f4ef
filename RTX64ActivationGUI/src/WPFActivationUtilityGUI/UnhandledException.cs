using System.Windows;

namespace WPFActivationUtilityGUI
{
    internal static class UnhandledException
    {
        /// <summary>
        /// Shows an exception that reaches the UI thread and keeps the program running.
        /// </summary>
        public static void AttachUnhandledExceptions()
        {
            Application.Current.DispatcherUnhandledException += (sender, args) =>
            {
                Error.DisplayException("An unexpected error has occurred.", args.Exception);
                args.Handled = true;
            };
        }
    }
}
