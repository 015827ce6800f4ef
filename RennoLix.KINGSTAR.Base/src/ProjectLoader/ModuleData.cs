using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents a module
    /// </summary>
    public class ModuleData : IModuleComparisonInfo
    {
        /// <summary>
        /// Index of a module. It is defined by hardware
        /// </summary>
        [XmlAttribute]
        public int Index { get; set; }

        /// <summary>
        /// Custom name that is set by user
        /// </summary>
        [XmlAttribute]
        public string CustomName { get; set; }
        
        /// <summary>
        /// Indicates that this module should be created by the subsystem
        /// </summary>
        [XmlAttribute]
        public bool IsIncludedForExport { get; set; }

        /// <summary>
        /// Alias address in ESI file
        /// </summary>
        [XmlAttribute]
        public int Alias { get; set; }

        /// <summary>
        /// Module name in ESI file
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Vendor specific module number, EoE attribute
        /// </summary>
        [XmlAttribute]        
        public uint ProductCode { get; set; }

        /// <summary>
        /// Vendor specific module version number
        /// </summary>
        [XmlAttribute]
        public uint RevisionNumber { get; set; }

        /// <summary>
        /// Module serial number
        /// </summary>
        [XmlAttribute]
        public uint SerialNumber { get; set; }

        /// <summary>
        /// Vendor ID, EoE attribute
        /// </summary>
        [XmlAttribute]
        public uint VendorId { get; set; }

        /// <summary>
        /// Module number on EtherCAT network ring
        /// </summary>
        [XmlAttribute]
        public int SlaveId { get; set; }

        /// <summary>
        /// EtherCAT network slot number to which slave module is connected
        /// </summary>
        [XmlAttribute]
        public int SlotId { get; set; }

        /// <summary>
        ///  Slot address assign to slave when EtherCAT network is initialized (for intime os)
        /// </summary>
        [XmlAttribute]
        public ushort AliasAddress { get; set; }

        /// <summary>
        /// Slave node address (not in use)
        /// </summary>
        [XmlAttribute]
        public ushort ExplicitId { get; set; }

        /// <summary>
        /// Slave node address (not in use)
        /// </summary>
        [XmlAttribute]
        public ushort PhysAddress { get; set; }

        /// <summary>
        /// Specify to simulation mode
        /// </summary>
        [XmlAttribute]
        public bool Simulation { get; set; }

        /// <summary>
        /// Specify whether module communication disable or not (v4.1)
        /// </summary>
        [XmlAttribute]
        public bool Prohibited { get; set; }

        /// <summary>
        /// The module's object dictionary was read from the slave's SDO information
        /// </summary>
        [XmlAttribute]
        public bool DictionaryFromSdoInfo { get; set; }

        /// <summary>
        /// This module's input PDO-variables
        /// </summary>
        public List<InputOutputVarData> InputVariables { get; set; }

        /// <summary>
        /// This module's output PDO-variables
        /// </summary>
        public List<InputOutputVarData> OutputVariables { get; set; }

        /// <summary>
        /// Initial SDO commands
        /// </summary>
        public List<SdoInitCommandData> SdoInitCommands { get; set; }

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
