/*
 * Immutable mailbox message for a CoE emergency. The assembly-internal constructor fixes Type to
 * mbCoeEmergency and stores the error code, the register byte and the data array reference as
 * given.
 */
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR
{
    internal class CoeEmergencyMessage : IMailboxMessage
    {
        public MailboxType Type { get; private set; }

        public UInt16 ErrorCode { get; private set; }

        public byte ErrorRegister { get; private set; }

        public byte[] Data { get; private set; }

        internal CoeEmergencyMessage(UInt16 errorCode, byte errorRegister, byte[] data)
        {
            Type = MailboxType.mbCoeEmergency;
            ErrorCode = errorCode;
            ErrorRegister = errorRegister;
            Data = data;
        }
    }
}
