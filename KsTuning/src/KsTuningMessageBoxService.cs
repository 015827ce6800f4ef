/*
 * Shows KMessageBox dialogs for IKMessageBoxService and picks an owner on every call: the window
 * returned by DefaultKMessageBoxService.GetActiveWindow when it is not null, otherwise
 * Locator.MainWindow. Each overload forwards its arguments unchanged to the matching
 * KMessageBox.Show.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows;

namespace KsTuning {
    public class KsTuningMessageBoxService : IKMessageBoxService {

        public MessageBoxResult ShowDialogue(string message)
            => HasWpfWindow
                ? KMessageBox.Show(DefaultKMessageBoxService.GetActiveWindow, message)
                : KMessageBox.Show(Locator.MainWindow, message);

        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons)
            => HasWpfWindow
                ? KMessageBox.Show(DefaultKMessageBoxService.GetActiveWindow, message, buttons)
                : KMessageBox.Show(Locator.MainWindow, message, buttons);

        /// <summary>
        /// This overload always uses an OK button and passes true ahead of the sub-message.
        /// </summary>
        public MessageBoxResult ShowDialogue(string message, string subMessage)
            => HasWpfWindow
                ? KMessageBox.Show(DefaultKMessageBoxService.GetActiveWindow, message, MessageBoxButton.OK, true, subMessage)
                : KMessageBox.Show(Locator.MainWindow, message, MessageBoxButton.OK, true, subMessage);

        /// <summary>
        /// The optional arguments default to no forced focus on the positive button and no
        /// sub-message.
        /// </summary>
        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc,
            string cancelDesc, bool focusPositiveButton = false, string subMessage = null)
            => HasWpfWindow
                ? KMessageBox.Show(DefaultKMessageBoxService.GetActiveWindow, message, buttons, yesDesc, noDesc, cancelDesc, focusPositiveButton, subMessage)
                : KMessageBox.Show(Locator.MainWindow, message, buttons, yesDesc, noDesc, cancelDesc, focusPositiveButton, subMessage);

        /// <summary>
        /// This is evaluated afresh on each call, so the owner follows whichever window is active
        /// when the dialog opens.
        /// </summary>
        public bool HasWpfWindow => DefaultKMessageBoxService.GetActiveWindow != null;
    }
}
