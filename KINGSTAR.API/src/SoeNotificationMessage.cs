/*
 * Immutable mailbox message for an SoE notification. The assembly-internal constructor fixes Type
 * to mbSoeNotification and stores the drive number, Idn and data status.
 */
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR
{
    public class SoeNotificationMessage : IMailboxMessage
    {
        public MailboxType Type { get; private set; }

        public byte DriveNo { get; private set; }

        public ushort Idn { get; private set; }

        public ushort DataStatus { get; private set; }

        internal SoeNotificationMessage(byte driveNo, ushort idn, ushort dataStatus)
        {
            Type = MailboxType.mbSoeNotification;
            DriveNo = driveNo;
            Idn = idn;
            DataStatus = dataStatus;
        }
    }
}
