/*
 * Read-only mailbox message carrying a drive number, element flags, IDN and a data payload, tagged
 * mbSoeSlaveInfo through the IMailboxMessage Type property.
 */
namespace RennoLix.KINGSTAR.Base
{
    public class SoeSlaveInfoMessage : IMailboxMessage
    {
        //IMailboxMessage interface start
        public MailboxType Type { get; private set; }
        private byte driveNo;
        private ushort elementFlags;
        private ushort idn;
        private byte[] data;
        //IMailboxMessage interface end

        public byte DriveNo { get { return driveNo; } }
        public ushort ElementFlags { get { return elementFlags; } }
        public ushort Idn { get { return idn; } }
        public byte[] Data { get { return data; } }

        internal SoeSlaveInfoMessage(byte driveNo, byte elementFlags,
                                     ushort idn, byte[] data)
        {
            Type = MailboxType.mbSoeSlaveInfo;
            this.driveNo = driveNo;
            this.idn = idn;
            // The byte argument is widened into the ushort field, so ElementFlags never has its
            // high byte set.
            this.elementFlags = elementFlags;
            // The array is stored and exposed by reference, so later changes to it show through
            // Data.
            this.data = data;
        }

    }
}
