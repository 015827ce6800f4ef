using System;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Summary of an Ec-Slave object
    /// </summary>
    public class SlaveDiagnostics
    {
        ///<summary>
        /// Slave Fixed Address
        ///</summary>
        public ushort FixedAddress { get; internal set; }

        ///<summary>
        /// Slave Type
        ///</summary>
        public string Type { get; internal set; }

        ///<summary>
        /// Slave Name
        ///</summary>
        public string Name { get; internal set; }

        ///<summary>
        /// KsSlave DeviceType
        ///</summary>
        public uint DeviceType { get; internal set; }

        ///<summary>
        /// KsSlave Vendor ID
        ///</summary>
        public uint VendorId { get; internal set; }

        ///<summary>
        /// KsSlave ProductCode
        ///</summary>
        public uint ProductCode { get; internal set; }

        ///<summary>
        /// KsSlave Revision number
        ///</summary>
        public uint RevisionNo { get; internal set; }

        ///<summary>
        /// KsSlave Unique Serial Number
        ///</summary>
        public uint SerialNo { get; internal set; }

        ///<summary>
        /// KsSlave Receive Mailbox offset
        ///</summary>
        public ushort MailboxIn { get; internal set; }

        ///<summary>
        /// KsSlave Transmit Mailbox offset
        ///</summary>
        public ushort MailboxOut { get; internal set; }

        ///<summary>
        /// KsSlave Link status
        ///</summary>
        public byte LinkStatus { get; internal set; }

        ///<summary>
        /// KsSlave Link match offset (SOII)
        ///</summary>
        public byte LinkPreset { get; internal set; }

        ///<summary>
        /// fHot Connect and fJunction Port configuration (FSOE)
        ///</summary>
        public byte Flags { get; internal set; }

        ///<summary>
        /// Slave Station Address
        ///</summary>
        public ushort StationAddress { get; internal set; }

        ///<summary>
        /// KsSlave DL status (read-only)
        ///</summary>
        public ushort DlStatus { get; internal set; }

        ///<summary>
        /// Slave AL status (read-only)
        ///</summary>
        public ushort AlStatus { get; internal set; }

        ///<summary>
        /// AL control Register (KSAPI internal value)
        ///</summary>
        public ushort AlControl { get; internal set; }

        ///<summary>
        /// KsSlave Code (set by FSOE master) (KSAPI internal value)
        ///</summary>
        public ushort AlStatusCode { get; internal set; }

        ///<summary>
        /// LLint Status bitmap (KSAPI internal value)
        ///</summary>
        public byte LinkConnStatus { get; internal set; }

        ///<summary>
        /// LLint Control bitmap (KSAPI internal value)
        ///</summary>
        public byte LinkConnControl { get; internal set; }

        ///<summary>
        /// KsSlave port addresses (Array of the values of each port)
        ///</summary>
        public ushort[] PortAddress { get; internal set; }

        ///<summary>
        /// Summary value of the Ec-Slave frame packet errors (total count)
        ///</summary>
        public byte[] FrameCrc { get; internal set; }

        ///<summary>
        /// Summary of the Ec-Slave physical layer errors (total count)
        ///</summary>
        public byte[] PhyCrc { get; internal set; }

        ///<summary>
        /// LostLink counters (Array of the values live of each port)
        ///</summary>
        public byte[] LostLink { get; internal set; }

        ///<summary>
        /// Cyclic working counter value of the Ec-Slave
        ///</summary>
        public uint CyclicWc { get; internal set; }

        ///<summary>
        /// Bitmask indicating if slave is not physically present on the bus according the master perspective
        ///</summary>
        public uint NotPresent { get; internal set; }

        ///<summary>
        /// Bitmask indicating if slave is an abnormal state according the master perspective
        ///</summary>
        public uint AbnormalState { get; internal set; }

        /// <summary>
        /// Constructor 
        /// </summary>
        public SlaveDiagnostics()
        {
        }
    }
}
