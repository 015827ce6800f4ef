/*
 * Message sent through the messenger to show a toast, holding the text and how long to show it;
 * both are set only in the constructor.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ToastMessage
    {
        public ToastMessage(string message, MessageDuration time)
        {
            Message = message;
            MessageDuration = time;
        }

        public string Message { get; private set; }

        public MessageDuration MessageDuration { get; private set; }
    }
}
