/*
 * Implements IKMessageBoxService by showing KMessageBox dialogs owned by the application's main
 * window. Every overload first makes sure that window exists and is brought forward, so a dialog
 * always has a shown owner, even when no main window was open.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public class KMessageBoxService : IKMessageBoxService
    {
        public MessageBoxResult ShowDialogue(string message)
        {
            activateMainWindow();
            return KMessageBox.Show(getMainWindow(), message);
        }

        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons)
        {
            activateMainWindow();
            return KMessageBox.Show(getMainWindow(), message, buttons);
        }

        public MessageBoxResult ShowDialogue(string message, string subMessage)
        {
            activateMainWindow();
            return KMessageBox.Show(getMainWindow(), message, MessageBoxButton.OK, true, subMessage);
        }

        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = false, string subMessage = null)
        {
            activateMainWindow();
            return KMessageBox.Show(getMainWindow(), message, buttons, yesDesc, noDesc, cancelDesc, focusPositiveButton, subMessage);
        }

        /// <summary>
        /// If the main window is null, a new one is created and shown; otherwise
        /// LaunchManager.BringToFront is used to surface the existing one.
        /// </summary>
        private static void activateMainWindow()
        {
            if (Application.Current.MainWindow == null)
            {
                Application.Current.MainWindow = new MainWindow();
                Application.Current.MainWindow.Show();
            }
            else
            {
                LaunchManager.BringToFront();
            }
        }

        private static Window getMainWindow()
        {
            return Application.Current.MainWindow;
        }

    }
}
