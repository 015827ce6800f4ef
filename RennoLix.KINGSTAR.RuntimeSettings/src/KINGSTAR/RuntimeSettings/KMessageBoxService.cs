/*
 * Routes dialogue requests to KMessageBox.Show, passing the main window given at construction as
 * the owner in every overload, so callers of IKMessageBoxService need no window reference.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class KMessageBoxService : IKMessageBoxService
    {
        private readonly AppCore.IWindow _mainWindow;

        public KMessageBoxService(AppCore.IWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }

        public MessageBoxResult ShowDialogue(string message)
        {
            return KMessageBox.Show(_mainWindow, message);
        }

        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons)
        {
            // Passes true and a null sub-message; the message-plus-sub-message overload below
            // passes the same flag with OK buttons and its own sub-message.
            return KMessageBox.Show(_mainWindow, message, buttons, true, null);
        }

        public MessageBoxResult ShowDialogue(string message, string subMessage)
        {
            return KMessageBox.Show(_mainWindow, message, MessageBoxButton.OK, true, subMessage);
        }

        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = false, string subMessage = null)
        {
            return KMessageBox.Show(_mainWindow, message, buttons, yesDesc, noDesc, cancelDesc, focusPositiveButton, subMessage);
        }
    }
}
