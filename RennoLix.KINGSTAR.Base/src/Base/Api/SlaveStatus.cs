namespace RennoLix.KINGSTAR.Base.Api
{
    /// <summary>
    /// IO status
    /// </summary>
    public class SlaveStatus
    {
        /// <summary>
        /// Slave name
        /// </summary>
        public string Name;
        /// <summary>
        /// Vendor identification
        /// </summary>
        public uint VendorId;
        /// <summary>
        /// Product identification
        /// </summary>
        public uint ProductCode;
        /// <summary>
        /// Slave revision
        /// </summary>
        public uint RevisionNumber;
        /// <summary>
        /// Serial number
        /// </summary>
        public uint SerialNumber;
        /// <summary>
        /// Slave identifier
        /// </summary>
        public int SlaveId;
        /// <summary>
        /// CoE slot identifier
        /// </summary>
        public int SlotId;
        /// <summary>
        /// Slave node address
        /// </summary>
        public ushort PhysAddress;
        /// <summary>
        /// Slave alias address
        /// </summary>
        public ushort AliasAddress;
        /// <summary>
        /// Slave explicit alias address
        /// </summary>
        public ushort ExplicitId;
        /// <summary>
        /// Slave state
        /// </summary>
        public EthercatState State;
        /// <summary>
        /// Requested slave state
        /// </summary>
        public EthercatState RequestedState;
        /// <summary>
        /// Data input length (in bytes)
        /// </summary>
        public uint InputLength;
        /// <summary>
        /// Data output length (in bytes)
        /// </summary>
        public uint OutputLength;
        /// <summary>
        /// Cycle time in integer ns
        /// </summary>
        public uint CycleTime;
        /// <summary>
        /// Variable index
        /// </summary>
        public ushort VariableIndexOffset;

        /// <summary>
        /// Constructor implementation
        /// </summary>
        public SlaveStatus()
        {
            // Name starts as an empty string rather than null; the other fields keep their zero
            // defaults.
            Name = "";
        }
    }
}
