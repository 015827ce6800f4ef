using RennoLix.KINGSTAR.Base;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents PLC digital io switch
    /// </summary>
    public class SwitchData
    {
        /// <summary>
        /// Index of field in digital IO register
        /// </summary>
        public int BitOffset { get; set; }

        /// <summary>
        /// Enable to use switch
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Specify to invert switch bit
        /// </summary>
        public bool Invert { get; set; }

        /// <summary>
        /// Module definition
        /// </summary>
        public SwitchModuleData Module { get; set; }
    }

    /// <summary>
    /// Represents PLC digital io switch module 
    /// </summary>
    public class SwitchModuleData
    {
        /// <summary>
        /// Index of a module in configuration file
        /// </summary>
        [XmlAttribute]
        public int Index { get; set; }
        
        /// <summary>
        /// Type of this module. It is either a CAN or EtherCAT module
        /// </summary>
        [XmlAttribute]
        public ModuleType ModuleType { get; set; }
    }
}
