namespace RennoLix.KINGSTAR.Base.Api
{
    /// <summary>
    /// Called with the id of the slave that sent the message.
    /// </summary>
    public delegate void MailboxCallback(int SlaveId, IMailboxMessage Message);
}
