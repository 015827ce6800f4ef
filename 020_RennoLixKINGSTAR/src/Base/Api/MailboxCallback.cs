// Moved from 013's src/API/MailboxCallback.cs into the Base library, where callers name it.
namespace RennoLix.KINGSTAR.Base.Api
{
    /// <summary>
    /// Called with the id of the slave that sent the message.
    /// </summary>
    public delegate void MailboxCallback(int SlaveId, IMailboxMessage Message);
}
