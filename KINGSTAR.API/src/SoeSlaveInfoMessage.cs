/*
 * Immutable mailbox message carrying SoE slave info. The constructor fixes Type to mbSoeSlaveInfo
 * and takes elementFlags as a byte, widening it into the 16-bit ElementFlags, so its upper byte is
 * always zero.
 */
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR
{
    internal class SoeSlaveInfoMessage : IMailboxMessage
    {
        public MailboxType Type { get; private set; }

        public byte DriveNo { get; private set; }

        public UInt16 ElementFlags { get; private set; }

        public UInt16 Idn { get; private set; }

        public byte[] Data { get; private set; }

        internal SoeSlaveInfoMessage(byte driveNo, byte elementFlags, UInt16 idn, byte[] data)
        {
            Type = MailboxType.mbSoeSlaveInfo;
            DriveNo = driveNo;
            Idn = idn;
            ElementFlags = elementFlags;
            Data = data;
        }
    }
}
