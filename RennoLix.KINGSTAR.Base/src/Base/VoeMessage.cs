/*
 * Read-only mailbox message carrying a vendor ID, vendor type and a raw payload, tagged mbVoe
 * through the IMailboxMessage Type property.
 */
namespace RennoLix.KINGSTAR.Base
{
    public class VoeMessage : IMailboxMessage
    {
        //IMailboxMessage interface start
        public MailboxType Type { get; private set; }
        private uint vendorId;
        private ushort vendorType;
        private byte[] data;
        //IMailboxMessage interface end

        public uint VendorId { get { return vendorId; } }
        public ushort VendorType { get { return vendorType; } }
        public byte[] Data { get { return data; } }

        internal VoeMessage(uint vendorId, ushort vendorType, byte[] data)
        {
            Type = MailboxType.mbVoe;
            this.vendorId = vendorId;
            this.vendorType = vendorType;
            // The payload array is kept by reference, not copied, so Data returns the same array
            // the caller passed in.
            this.data = data;
        }

    }

}
