/*
 * Shows and hides one shared progress dialog, a Connecting window, for the whole application.
 * ProgressWindow hands out ProgressWindowTrigger handles. Constructing one calls
 * ShowProgressDialog, which turns off hit testing on every open window and posts creation of the
 * dialog to the UI thread; disposing it closes the dialog and turns hit testing back on.
 * SafeExecute does the thread switch, and a lock guards the static field holding the dialog.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Class used to for displaying progress window.
    /// </summary>
    public static class Progress
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType ?? typeof(Progress));

        private static readonly object ProgressLockObject = new object();

        /// <summary>
        /// Null means no dialog is open; IsOpen reads only this field.
        /// </summary>
        private static Connecting _connectingDialog;

        private static bool IsOpen
        {
            get { return _connectingDialog != null; }
        }

        #region Private members

        /// <summary>
        /// Method used to show progress window.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="startupLocation"></param>
        /// <param name="ownerWindow"></param>
        private static void ShowProgressWindow(string message, WindowStartupLocation startupLocation, IWindow ownerWindow)
        {
            // On the UI thread this runs inline. From any other thread it is queued, so the dialog
            // may not exist yet when this method returns, and SetMessage or SetPercentage called
            // in that gap do nothing.
            SafeExecute.SafeExcuteActionASync(() =>
            {
                lock (ProgressLockObject)
                {
                    if (IsOpen)
                    {
                        // A second show while one is open keeps the existing dialog and its
                        // message and only warns.
                        MessageBox.Show("Progress Window already opened");
                        return;
                    }

                    _connectingDialog = new Connecting
                    {
                        MessageLabel =
                        {
                            Content = message
                        },
                        WindowStartupLocation = startupLocation
                    };
                
                    // When OwnWindow reports false, the dialog is made Topmost so it still stays
                    // above the other windows.
                    if (!ownerWindow.OwnWindow(_connectingDialog))
                    {
                        _connectingDialog.Topmost = true;
                    }
                    
                    _connectingDialog.Show();
                }
            });
        }

        /// <summary>
        /// Method used to close progress window.
        /// </summary>
        private static void CloseProgressWindow()
        {
            SafeExecute.SafeExcuteActionASync(() =>
            {
                lock (ProgressLockObject)
                {
                    if (IsOpen)
                    {
                        _connectingDialog.Close();
                    }
                        

                    // Cleared even when nothing was open, leaving the field ready for the next
                    // show.
                    _connectingDialog = null;
                }
            });
        }
        #endregion

        internal static void ShowProgressDialog(string message, WindowStartupLocation startupLocation, IWindow ownerWindow)
        {
            // Blocks clicks on every current window; the dialog is created afterwards, so it stays
            // clickable for dragging.
            Application.Current.Windows.OfType<Window>().ForEach(w => { w.IsHitTestVisible = false;});

            // Both close and show go through the same dispatcher path, so the old dialog is closed
            // before the new one is created.
            if (IsOpen)
            {
                CloseProgressWindow();
            }

            ShowProgressWindow(message, startupLocation, ownerWindow);
        }

        internal static void HideProgressDialog()
        {
            CloseProgressWindow();

            Application.Current.Windows.OfType<Window>().ForEach(w => { w.IsHitTestVisible = true; });
        }

        /// <summary>
        /// These touch the window directly, without the lock or the dispatcher, so they must be
        /// called on the UI thread.
        /// </summary>
        internal static void SetMessage(string message)
        {
            if (IsOpen) _connectingDialog.MessageLabel.Content = message;

        }

        internal static void SetPercentage(int percentage)
        {
            if (IsOpen)
            {
                // Leaving indeterminate mode makes the bar show the given value; the number is
                // passed on as is.
                _connectingDialog.ProgressBar.IsIndeterminate = false;
                _connectingDialog.ProgressBar.Value = percentage;
            }
        }
    }

    /// <summary>
    /// Shows the dialog when constructed and hides it on Dispose, so a using block keeps it up for
    /// exactly that scope.
    /// </summary>
    internal sealed class ProgressWindowTrigger : IProgressWindowInstance
    {
        private readonly IWindow _ownerWindow;
        /// <summary>
        /// Defaults the position to CenterOwner.
        /// </summary>
        public ProgressWindowTrigger(string message, IWindow ownerWindow) : this(message, WindowStartupLocation.CenterOwner, ownerWindow)
        {

        }

        public ProgressWindowTrigger(string message, WindowStartupLocation startupLocation, IWindow ownerWindow)
        {
            _ownerWindow = ownerWindow;
            
            Progress.ShowProgressDialog(message, startupLocation, _ownerWindow);
        }

        public void Dispose()
        {
            Progress.HideProgressDialog();
        }

        public void SetMessage(string message)
        {
            Progress.SetMessage(message);
        }

        public void SetPercentage(int percentage)
        {
            Progress.SetPercentage(percentage);
        }
    }

    /// <summary>
    /// Class implements IProgressWindow interface.
    /// </summary>
    public class ProgressWindow : IProgressWindow
    {
        /// <summary>
        /// Owner used by the Show overloads that take no window.
        /// </summary>
        private readonly IWindow _window;
        public ProgressWindow(IWindow window)
        {
            _window = window;
        }

        public IProgressWindowInstance Show(string message)
        {
            return new ProgressWindowTrigger(message, _window);
        }

        public IProgressWindowInstance Show(string message, WindowStartupLocation startupLocation)
        {
            return new ProgressWindowTrigger(message, startupLocation, _window);
        }

        public IProgressWindowInstance Show(string message, IWindow window)
        {
            return new ProgressWindowTrigger(message, window);
        }

        public IProgressWindowInstance Show(string message, WindowStartupLocation startupLocation, IWindow window )
        {
            return new ProgressWindowTrigger(message, startupLocation, window);
        }
    }

    public class SafeExecute
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Async void, so the caller gets nothing to await; an exception is logged and goes no
        /// further.
        /// </summary>
        public static async void SafeExcuteActionASync(Action action)
        {
            try
            {
                // CheckAccess tells whether the caller is on the dispatcher's thread. Otherwise
                // InvokeAsync queues the action, and the await rethrows its exception here so the
                // catch logs it.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    await Application.Current.Dispatcher.InvokeAsync(action);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
            }
        }
    }
}
