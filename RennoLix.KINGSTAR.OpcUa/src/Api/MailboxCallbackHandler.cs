/*
 * Declares MailboxCallbackHandler, a public class that has no members.
 */
namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public class MailboxCallbackHandler
    {
    }
}
