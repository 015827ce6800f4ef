using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Plain data holder for one EtherCAT device; fields are public and filled by the caller.
    /// </summary>
    public class SlaveStatus
    {
        public string Name;         ///< EtherCAT Device name
        public uint VendorId;       ///< EtherCAT Vendor Id
        public uint ProductCode;    ///< EtherCAT Product Code
        public uint RevisionNumber; ///< EtherCAT Revision Number
        public uint SerialNumber;   ///< EtherCAT Serial Number
        public int SlaveId;         ///< EtherCAT Order Id
        public int SlotId;          ///< EtherCAT Slot Id
        public ushort PhysAddress;  ///< EtherCAT Physical Address
        public ushort AliasAddress; ///< EtherCAT Alias Address
        public ushort ExplicitId;   ///< EtherCAT Explicit Id
        public EthercatState State; ///< EtherCAT Current State
        public EthercatState RequestedState; ///< EtherCAT Requested State
        /// <summary>
        /// InputLength and OutputLength are in bits, not bytes.
        /// </summary>
        public uint InputLength;    ///< EtherCAT Length of the inputs going from slave to master (in bits)
        public uint OutputLength;   ///< EtherCAT Length of the outputs going from master to slave (in bits)
        public uint CycleTime;      ///< EtherCAT device cyle time
        public ushort VariableIndexOffset; ///< Variable index offset used for the current device

        /// <summary>
        /// Class initializer.
        /// </summary>
        public SlaveStatus()
        {
            // Name starts empty rather than null so it can be used before it is filled in.
            Name = "";
        }
    };
}
