/*
 * Wraps KMessageBox.Show behind IKMessageBoxService so callers can show a message box without
 * naming a window. Every overload passes Locator.MainWindow as the owner and returns the box's
 * result unchanged.
 */
using System;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public class KMessageBoxService : IKMessageBoxService
    {
        public MessageBoxResult ShowDialogue(String message)
        {
            MessageBoxResult result = KMessageBox.Show(Locator.MainWindow, message);

            return result;
        }

        /// <summary>
        /// Uses the same call shape as the sub-message overload, but with caller-chosen buttons and
        /// a null sub-message.
        /// </summary>
        public MessageBoxResult ShowDialogue(String message, MessageBoxButton buttons)
        {
            MessageBoxResult result = KMessageBox.Show(Locator.MainWindow, message, buttons, true, null);

            return result;
        }

        /// <summary>
        /// Buttons are fixed to OK, so the returned result comes from an OK-only box.
        /// </summary>
        public MessageBoxResult ShowDialogue(String message, String subMessage)
        {
            MessageBoxResult result = KMessageBox.Show(Locator.MainWindow, message, MessageBoxButton.OK, true, subMessage);

            return result;
        }

        public MessageBoxResult ShowDialogue(string message,
            MessageBoxButton buttons,
            string yesDesc,
            string noDesc,
            string cancelDesc,
            bool focusPositiveButton = false,
            string subMessage = null)
        {
            // Forwards the yes, no and cancel texts in that order. When the optional arguments are
            // omitted, focusPositiveButton goes through as false and subMessage as null.
            MessageBoxResult result = KMessageBox.Show(Locator.MainWindow,
                message,
                buttons,
                yesDesc,
                noDesc,
                cancelDesc,
                focusPositiveButton,
                subMessage);

            return result;
        }
    }
}
