using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Will always return a pre-set return value on a message box. This is a hepler that
    /// can be used for debugging and testing.
    /// </summary>
    public class DebugMessageBoxService : IKMessageBoxService
    {
        private readonly MessageBoxResult _result;
        public DebugMessageBoxService(MessageBoxResult result)
        {
            _result = result;
        }

        public MessageBoxResult ShowDialogue(string message)
        {
            return _result;
        }

        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons)
        {
            return _result;
        }

        public MessageBoxResult ShowDialogue(string message, string subMessage)
        {
            return _result;
        }

        public MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = false, string subMessage = null)
        {
            return _result;
        }
    }
}
