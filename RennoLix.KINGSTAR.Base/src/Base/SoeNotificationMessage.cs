/*
 * Read-only mailbox message carrying a drive number, IDN and data status, tagged mbSoeNotification
 * so code holding an IMailboxMessage can tell its kind from Type.
 */
namespace RennoLix.KINGSTAR.Base
{
    public class SoeNotificationMessage : IMailboxMessage
    {
        //IMailboxMessage interface start
        public MailboxType Type { get; private set; }
        private byte driveNo;
        private ushort idn;
        private ushort dataStatus;
        //IMailboxMessage interface end

        public byte DriveNo { get { return driveNo; } }
        public ushort Idn { get { return idn; } }
        public ushort DataStatus { get { return dataStatus; } }

        internal SoeNotificationMessage(byte driveNo, ushort idn, ushort dataStatus)
        {
            // Type has a private setter and is set only here, so it stays fixed for the object's
            // life.
            Type = MailboxType.mbSoeNotification;
            this.driveNo = driveNo;
            this.idn = idn;
            this.dataStatus = dataStatus;
        }

    }
}
