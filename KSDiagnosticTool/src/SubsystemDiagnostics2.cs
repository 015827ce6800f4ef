/*
 * Holds the subsystem-level diagnostic snapshot in an XML-serializable shape: the identity values,
 * packet-loss counters, the array of per-slave SlaveDiagnostics2 entries and the master's EtherCAT
 * state. Create builds it from the API SubsystemDiagnostics plus a separately supplied master
 * state.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

using System.Linq;
using System.Xml.Serialization;

namespace DiagnosticTool
{
    public class SubsystemDiagnostics2
    {
        public uint VendorId { get; set; }

        public uint ProductCode { get; set; }

        public uint RevisionNo { get; set; }

        public uint SerialNo { get; set; }

        public uint CyclicPacketLost { get; set; }

        public uint AcyclicPacketLost { get; set; }

        /// <summary>
        /// Representation of the SlaveDiagnostics object. To comply with serialization, 
        /// the instance is initialized to an empty array.
        /// </summary>
        public SlaveDiagnostics2[] Slaves { get; set; } = new SlaveDiagnostics2[0];

        public EthercatState SubsystemState { get; set; }
        
        public static SubsystemDiagnostics2 Create(SubsystemDiagnostics subsystemDiag, EthercatState masterState)
        {
            return new SubsystemDiagnostics2
            {
                RevisionNo = subsystemDiag.RevisionNo,
                CyclicPacketLost = subsystemDiag.CyclicPacketLost,
                VendorId= subsystemDiag.VendorId,
                ProductCode = subsystemDiag.ProductCode,
                SerialNo = subsystemDiag.SerialNo,
                AcyclicPacketLost = subsystemDiag.AcyclicPacketLost,
                Slaves = subsystemDiag.Slaves?.Select((slave, index) => SlaveDiagnostics2.Create(slave, index)).ToArray(),
                SubsystemState = masterState
            };
        }
    }
}
