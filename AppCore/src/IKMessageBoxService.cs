/*
 * Contract for showing a modal message and returning the clicked button. It is implemented by a
 * KMessageBox-based service, a WPF MessageBox-based service and a fixed-result debug service.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
    public interface IKMessageBoxService
    {
        MessageBoxResult ShowDialogue(string message);
        MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons);
        MessageBoxResult ShowDialogue(string message, string subMessage);
        MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = false, string subMessage = null);
    }
}
