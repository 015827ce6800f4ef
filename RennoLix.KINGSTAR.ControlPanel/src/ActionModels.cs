/*
 * Supplies the tray icon's commands: show the main window (creating one when none is set,
 * otherwise bringing the existing one forward), close it, and exit the app. Each property read
 * builds a new DelegateCommand from two delegates. WPF re-queries whether each command is enabled
 * through CommandManager. Exit broadcasts the app-closing message first so subscribers such as the
 * polling loops can stop, then releases the single-instance mutex and shuts the application down.
 */
using log4net;
using System;
using System.Reflection;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public class NotifyIconViewModel
    {
        private static readonly log4net.ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //show the window when the icon is clicked
        public ICommand ShowWindowCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CanExecuteFunc = () => true,
                    CommandAction = () =>
                    {
                        // A null MainWindow means there is no window to bring forward, so a new
                        // one is created, assigned and shown.
                        if (System.Windows.Application.Current.MainWindow == null)
                        {
                            System.Windows.Application.Current.MainWindow = new MainWindow();
                            System.Windows.Application.Current.MainWindow.Show();
                        }
                        else
                        {
                            LaunchManager.BringToFront();
                        }
                    }
                };
            }
        }

        public ICommand HideWindowCommand
        {
            get
            {
                // Disabled while no main window is set, so a binding that honors CanExecute never
                // calls Close on null.
                return new DelegateCommand
                {
                    CommandAction = () => System.Windows.Application.Current.MainWindow.Close(),
                    CanExecuteFunc = () => System.Windows.Application.Current.MainWindow != null
                };
            }
        }

        public ICommand ExitApplicationCommand
        {
            get
            {
                // No CanExecuteFunc is set, so CanExecute always returns true. The order matters:
                // subscribers receive the closing message before the mutex is released and the
                // application shuts down.
                return new DelegateCommand
                {
                    CommandAction = () =>
                    {
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new RennoLix.KINGSTAR.AppCore.OnAppClosingMessage());
                        LaunchManager.SingleInstanceMutex.ReleaseMutex();
                        System.Windows.Application.Current.Shutdown();
                    }
                };
            }
        }
    }

    /// <summary>
    /// A command built from two delegates. Execute ignores its parameter, and a null CanExecuteFunc
    /// counts as always enabled.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public Action CommandAction { get; set; }
        public Func<bool> CanExecuteFunc { get; set; }

        public void Execute(object parameter)
        {
            // CommandAction must be set before the command runs; a null action throws here.
            CommandAction();
        }

        public bool CanExecute(object parameter)
        {
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        /// <summary>
        /// Subscriptions are forwarded to CommandManager.RequerySuggested, so WPF re-evaluates
        /// CanExecute on its own requery triggers and the command never raises this event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
