namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Setters are internal, so only this library fills the diagnostics; callers only read them.
    /// </summary>
    public class SubsystemDiagnostics
    {
        public uint VendorId { get; internal set; }       ///< EtherCAT Vendor Id
        public uint ProductCode { get; internal set; }    ///< EtherCAT Product Code
        public uint RevisionNo { get; internal set; }     ///< EtherCAT Revision Number
        public uint SerialNo { get; internal set; }       ///< EtherCAT Serial Number
        public uint CyclicPacketLost { get; internal set; } ///< EtherCAT Cyclic Packet Lost
        public uint AcyclicPacketLost { get; internal set; } ///< EtherCAT Acyclic Packet Lost
        public SlaveDiagnostics[] Slaves { get; internal set; }   ///< EtherCAT Slave state diagnostic
    }
}
