/*
 * Common record for every EtherCAT-style module, used as the base of both axis and I/O data.
 * Scalar identity and state values are marked as XML attributes, while the variable and SDO
 * command lists have no attribute marking. CopyModuleComparisonInfo lets one module take over
 * another's identifying fields through the IModuleComparisonInfo interface.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModuleData: IModuleComparisonInfo
    {
        /// <summary>
        /// The three lists stay null until assigned; DataGenerator assigns all three, each possibly
        /// empty.
        /// </summary>
        public List<InputOutputVarData> InputVariables { get; set; }
        public List<InputOutputVarData> OutputVariables { get; set; }
        public List<SdoInitCommandData> SdoInitCommands { get; set; }
        [XmlAttribute]
        public int Index { get;   set; }
        [XmlAttribute]
        public string CustomName { get;   set; }
        [XmlAttribute]
        public bool IsIncludedForExport { get;   set; }
        [XmlAttribute]
        public int Alias { get;   set; }
        [XmlAttribute]
        public string Name { get;   set; }
        [XmlAttribute]
        public uint ProductCode { get;   set; }
        [XmlAttribute]
        public uint RevisionNumber { get;   set; }
        [XmlAttribute]
        public uint SerialNumber { get;   set; }
        [XmlAttribute]
        public uint VendorId { get;   set; }
        [XmlAttribute]
        public int SlaveId { get;   set; }
        [XmlAttribute]
        public int SlotId { get;   set; }
        [XmlAttribute]
        public ushort AliasAddress { get;   set; }
        [XmlAttribute]
        public ushort ExplicitId { get;   set; }
        [XmlAttribute]
        public ushort PhysAddress { get;   set; }
        [XmlAttribute]
        public bool Simulation { get;   set; }
        [XmlAttribute]
        public bool Prohibited { get;   set; }
        [XmlAttribute]
        public bool DictionaryFromSdoInfo { get;   set; }

        /// <summary>
        /// Copies only Index, VendorId, ProductCode, AliasAddress and ExplicitId. Name,
        /// SerialNumber, SlaveId, the variable lists and every other member keep their current
        /// values.
        /// </summary>
        public void CopyModuleComparisonInfo(IModuleComparisonInfo source)
        {
            Index = source.Index;
            VendorId = source.VendorId;
            ProductCode = source.ProductCode;
            AliasAddress = source.AliasAddress;
            ExplicitId = source.ExplicitId;
        }
    }
}
