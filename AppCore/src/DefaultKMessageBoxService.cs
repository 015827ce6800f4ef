/*
 * Implements the message service by forwarding each overload to KMessageBox.Show, using whichever
 * application window is currently active as the owner.
 */
using System.Linq;
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
   public class DefaultKMessageBoxService : IKMessageBoxService
   {
      public MessageBoxResult ShowDialogue(string message)
      {
         return KMessageBox.Show(GetActiveWindow, message);
      }
      public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons)
      {
         return KMessageBox.Show(GetActiveWindow, message, buttons);
      }
      public MessageBoxResult ShowDialogue(string message, string subMessage)
      {
         // The OK button is fixed here, and focusPositiveButton keeps KMessageBox's default of
         // true.
         return KMessageBox.Show(GetActiveWindow, message, MessageBoxButton.OK, subMessage: subMessage);
      }
      public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = false, string subMessage = null)
      {
         return KMessageBox.Show(GetActiveWindow, message, buttons, yesDesc, noDesc, cancelDesc, focusPositiveButton, subMessage);
      }

      public static Window GetActiveWindow
      {
         get
         {
            // Returns null when no window is active, so the dialog gets no owner;
            // Application.Current must exist.
            return Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
         }
      }
   }
}
