/*
 * Holds a CoE emergency mailbox message's error code, error register and extra data, and tags
 * itself with the emergency mailbox type for IMailboxMessage consumers.
 */
namespace RennoLix.KINGSTAR.Base
{
    class CoeEmergencyMessage : IMailboxMessage
    {
        public MailboxType Type { get; private set; }
        public ushort ErrorCode { get; private set; }
        public byte ErrorRegister { get; private set; }
        public byte[] Data { get; private set; }

        internal CoeEmergencyMessage(ushort errorCode, byte errorRegister, byte[] data)
        {
            Type = MailboxType.mbCoeEmergency;
            ErrorCode = errorCode;
            ErrorRegister =errorRegister;
            // The caller's array reference is stored as given, with no copy.
            Data = data;
        }
    }
}
