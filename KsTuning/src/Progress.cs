/*
 * Shows and hides one progress window while the main window ignores mouse input. When
 * AppConfig.IsAxelOffline is set, it also disables and re-enables the LogicLab window.
 * ShowProgressDialog and HideProgressDialog are the entry points and call ShowProgressWindow and
 * CloseProgressWindow. Those two run their work through SafeExecute on the dispatcher thread under
 * a shared lock. The static _connectingDialog field is the only record of an open window, and a
 * show with no matching hide leaves the main window unresponsive.
 */
using System;
using System.Reflection;
using System.Windows;
using KsTuning.RennoTo;
using log4net;

namespace KsTuning
{
    public static class Progress
    {
        /// <summary>
        /// Instance of the progress dialog.
        /// </summary>
        private static Connecting _connectingDialog;

        /// <summary>
        /// LoggerObject
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); // Logger

        /// <summary>
        /// Serializes show and close, so a check of IsOpen and the following change to
        /// _connectingDialog happen together.
        /// </summary>
        private static readonly object ProgressLockObject = new object();

        /// <summary>
        /// Flag to Hide or Display Progress
        /// </summary>
        public static bool IsOpen
        {
            get { return _connectingDialog != null; }
        }

        /// <summary>
        /// Shows Progress Bar Window.
        /// </summary>
        public static void ShowProgressWindow(string message, WindowStartupLocation startupLocation)
        {
            // Runs inline when already on the dispatcher thread and is queued otherwise, so this
            // method can return before the window appears; SafeExecute logs any exception instead
            // of passing it on.
            SafeExecute.SafeExcuteActionASync(() =>
            {
                lock (ProgressLockObject)
                {
                    // Only one window is kept; a second request shows a message box and leaves the
                    // existing window in place.
                    if (IsOpen)
                    {
                        MessageBox.Show("Progress Window already opened");
                        return;
                    }
                    _connectingDialog = new Connecting
                    {
                        MessageLabel = { Content = message },
                        WindowStartupLocation = startupLocation
                    };
                    // If the main window does not take ownership, Topmost keeps the dialog above
                    // other windows.
                    if (Locator.MainWindow.OwnWindow(_connectingDialog) == false)
                        _connectingDialog.Topmost = true;
                    _connectingDialog.Show();
                }
            });
        }

        /// <summary>
        /// It used to Close the Progress Bar Window.
        /// </summary>
        public static void CloseProgressWindow()
        {
            SafeExecute.SafeExcuteActionASync(() =>
            {
                lock (ProgressLockObject)
                {
                    if (IsOpen)
                        _connectingDialog.Close();
                    // Cleared even when nothing was open, so IsOpen reads false afterwards.
                    _connectingDialog = null;
                }
            });
        }


        /// <summary>
        /// Displays Progress Window with message and style.
        /// </summary>
        public static void ShowProgressDialog(string message, WindowStartupLocation startupLocation)
        {
            Locator.MainWindow.IsHitTestVisible = false;
            // A failure to disable the LogicLab window is logged, and the progress window still
            // opens.
            if (AppConfig.IsAxelOffline)
            {
                try
                {
                    RennoLix.KINGSTAR.AppCore.NativeMethods.EnableWindow2(
                        LogicLabMainWindow.LogicLabWindowHandle,
                        false);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                }
            }
            // The close is requested before the show, so the new message replaces the old window
            // instead of reaching the already-opened message box.
            if (IsOpen)
                CloseProgressWindow();
            ShowProgressWindow(message, startupLocation);
        }

        /// <summary>
        /// Closes the Progress Window.
        /// </summary>
        public static void HideProgressDialog()
        {
            // Safe to call with no window open, because CloseProgressWindow only closes when
            // IsOpen is true.
            CloseProgressWindow();
            Locator.MainWindow.IsHitTestVisible =true;

            if (AppConfig.IsAxelOffline)
            {
                try
                {
                    RennoLix.KINGSTAR.AppCore.NativeMethods.EnableWindow2(
                        LogicLabMainWindow.LogicLabWindowHandle,
                        true);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                }
            }
        }
    }
}
