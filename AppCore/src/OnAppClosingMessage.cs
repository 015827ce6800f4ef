/*
 * Empty marker class with no members, used only as a message type.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public class OnAppClosingMessage
    {
    }
}
