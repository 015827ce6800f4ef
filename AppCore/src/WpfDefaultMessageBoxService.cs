/*
 * Implements the message service with the standard WPF MessageBox, owned by the active window when
 * there is one. Button descriptions and the focus preference are ignored, and a sub-message is
 * appended to the message on a new line.
 */
using System;
using System.Linq;
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
   public class WPFDefaultMessageBoxService : IKMessageBoxService
   {
      const string DEFAULT_CAPTION = "KINGSTAR";
      public MessageBoxResult ShowDialogue(string message)
      {
         // This overload passes an empty caption, while the others use "KINGSTAR".
         return ShowOwned(message, string.Empty, MessageBoxButton.OK);
      }
      public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons)
      {
         return ShowOwned(message, DEFAULT_CAPTION, buttons);
      }
      public MessageBoxResult ShowDialogue(string message, string subMessage)
      {
         return ShowOwned(message + Environment.NewLine + subMessage, DEFAULT_CAPTION, MessageBoxButton.OK);
      }
      public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = false, string subMessage = null)
      {
         // A null subMessage concatenates as empty text, so the message then ends with a bare
         // newline.
         return ShowOwned(message + Environment.NewLine + subMessage, DEFAULT_CAPTION, buttons);
      }

      private static MessageBoxResult ShowOwned(string text, string caption, MessageBoxButton buttons)
      {
         Window owner = GetActiveWindow;
         // When no window is active, the box is shown without an owner.
         return owner != null
            ? MessageBox.Show(owner, text, caption, buttons)
            : MessageBox.Show(text, caption, buttons);
      }

      public static Window GetActiveWindow
      {
         get
         {
            return Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
         }
      }
   }
}
