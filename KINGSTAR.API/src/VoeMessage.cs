/*
 * Immutable mailbox message for a VoE payload. The assembly-internal constructor fixes Type to
 * mbVoe and stores the vendor id, vendor type and data array as given.
 */
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR
{
    public class VoeMessage : IMailboxMessage
    {
        public MailboxType Type { get; private set; }

        public UInt32 VendorId { get; private set; }

        public UInt16 VendorType { get; private set; }

        public byte[] Data { get; private set; }

        internal VoeMessage(UInt32 vendorId, UInt16 vendorType, byte[] data)
        {
            Type = MailboxType.mbVoe;
            VendorId = vendorId;
            VendorType = vendorType;
            Data = data;
        }
    }
}
