using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser43
{
    /// <summary>
    /// Letters combine the modes in order, and All is seven, past every combination.
    /// </summary>
    public enum AccessAssignType
    {
        P = 0,
        V = 1,
        T = 2,
        PV = 3,
        VP = 4,
        PVT = 5,
        VPT = 6,
        All = 7
    }

    /// <summary>
    /// Inputs and Outputs take the values zero and one here, the reverse of FmmuType, so the two
    /// cannot be cast into each other.
    /// </summary>
    public enum SmType
    {
        Inputs = 0,
        Outputs = 1,
        MBoxOut = 2,
        MBoxIn = 3
    }
    public interface IBasicEsiDeviceInfo : INotifyPropertyChanged
    {
        string Name { get; }
        uint RevisionNo { get; }
    }

    // Idea about defining of protocol
    public enum MotionProtocol
    {
        None = 0,
        /// <summary>
        /// Digit separators keep the values readable, and the values run from one upward with None
        /// as zero.
        /// </summary>
        CANopenDS402 = 0x0000_0001,
        MDP741 = 0x0000_0002,
        SercosOverEtherCAT = 0x0000_0003,
        BeckhoffKBus = 0x0000_0004
    }

    /// <summary>
    /// A well-defined list of supported by FenbeVel lib entries of ESC mixed with and general known entries
    /// </summary>
    [Serializable]
    public enum KSSupportedEntry
    {
        /// <summary>This is an output entry supported by FenbeVel, undef by ESC</summary>
        [EntryInfo(hasDefIndex: false, defIndex: 0xFFFFFFF2u, defSubIndex: 0)]
        O_NotSupported = -2,

        /// <summary>This is an unknown input entry, supported by FenbeVel, undef by ESC</summary>
        [EntryInfo(hasDefIndex: true, defIndex: 0xFFFFFFF1u, defSubIndex: 0)]
        I_NotSupported = -1,

        /// <summary>
        /// Input entries begin at zero, and each attribute records the default dictionary index and
        /// subindex of its drive object.
        /// </summary>
        [EntryInfo(hasDefIndex: true, defIndex: 0x6078u, defSubIndex: 0)]
        I_ActualCurrent = 0,

        [EntryInfo(hasDefIndex: true, defIndex: 0x6064u, defSubIndex: 0)]
        I_ActualPosition,

        [EntryInfo(hasDefIndex: true, defIndex: 0x6077u, defSubIndex: 0)]
        I_ActualTorque,

        [EntryInfo(hasDefIndex: true, defIndex: 0x606Cu, defSubIndex: 0)]
        I_ActualVelocity,

        [EntryInfo(hasDefIndex: true, defIndex: 0x6061u, defSubIndex: 0)]
        I_MopDisplay,

        [EntryInfo(hasDefIndex: true, defIndex: 0x60BAu, defSubIndex: 0)]
        I_ProbePositiveEdge,

        [EntryInfo(hasDefIndex: true, defIndex: 0x60BBu, defSubIndex: 0)]
        I_ProbeNegativeEdge,

        [EntryInfo(hasDefIndex: true, defIndex: 0x60FDu, defSubIndex: 0)]
        I_DriveDigitalInputs,

        [EntryInfo(hasDefIndex: true, defIndex: 0x6063u, defSubIndex: 0)]
        I_SecondEncode,

        [EntryInfo(hasDefIndex: true, defIndex: 0x6041u, defSubIndex: 0)]
        I_StatusWord,

        [EntryInfo(hasDefIndex: true, defIndex: 0x60B9u, defSubIndex: 0)]
        I_TouchProbe,

        [EntryInfo(hasDefIndex: true, defIndex: 0x60F4u, defSubIndex: 0)]
        I_FollowingError,
        
        /// <summary>
        /// Output entries are marked hasDefIndex false, unlike the inputs, even though they still
        /// carry a default index.
        /// </summary>
        [EntryInfo(hasDefIndex: false, defIndex: 0x607Au, defSubIndex: 0)]
        O_TargetPosition,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6071u, defSubIndex: 0)]
        O_TargetTorque,

        [EntryInfo(hasDefIndex: false, defIndex: 0x60FFu, defSubIndex: 0)]
        O_TargetVelocity,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6060u, defSubIndex: 0)]
        O_Mop,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6040u, defSubIndex: 0)]
        O_ControlWord,

        /// <summary>
        /// The only entry with a nonzero subindex and an explicit extra value of 32, presumably its
        /// bit length.
        /// </summary>
        [EntryInfo(hasDefIndex: false, defIndex: 0x60FEu, defSubIndex: 0x1, 32)]
        O_DriveDigitalOutputs,

        [EntryInfo(hasDefIndex: false, defIndex: 0x60B8u, defSubIndex: 0)]
        O_TouchProbe,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6072u, defSubIndex: 0)]
        O_MaxTorque,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6081u, defSubIndex: 0)]
        O_ProfileVelocity,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6083u, defSubIndex: 0)]
        O_ProfileAcceleration,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6084u, defSubIndex: 0)]
        O_ProfileDeceleration,

        [EntryInfo(hasDefIndex: false, defIndex: 0x60B2u, defSubIndex: 0)]
        O_TorqueOffset,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6073u, defSubIndex: 0)]
        O_MaxCurrent,

        [EntryInfo(hasDefIndex: false, defIndex: 0x6098u, defSubIndex: 0)]
        O_HomingMethod,

        /// <summary>
        /// Custom entries use indexes such as 0xFFFF1, which lie outside the 16-bit dictionary
        /// range, so they cannot collide with a real object.
        /// </summary>
        [EntryInfo(hasDefIndex: true, defIndex: 0xFFFF1u, defSubIndex: 0)]
        I_CustomInput1,

        [EntryInfo(hasDefIndex: true, defIndex: 0xFFFF2u, defSubIndex: 0)]
        I_CustomInput2,

        [EntryInfo(hasDefIndex: false, defIndex: 0xFFFF3u, defSubIndex: 0)]
        O_CustomOutput1,

        [EntryInfo(hasDefIndex: false, defIndex: 0xFFFF4u, defSubIndex: 0)]
        O_CustomOutput2
    }

    
    /// <summary>
    /// This enumeration is similar to the one that is defined in FENBEVEL library.
    /// These enumerations are needed to configure which data should be exchanged between a master and a slave.
    /// </summary>
    public enum PdoConfigType
    {
        /// <summary>
        /// If this value is selected, ESI Configurator tool should adapt and choose an appropriate type of communication automatically.
        /// </summary>
        Default = 0,

        /// <summary>
        /// This value means that a user wants to customize which part of the data is exchanged by himself.
        /// </summary>
        Manual = 1,

        /// <summary>
        /// API mode means that the data will be transferred manually to a slave directly by programmer using API commands.
        /// </summary>
        API = 2,

        /// <summary>
        /// Sometimes there are cases when a device supports several operation modes. Using AccessMode allows you
        /// to chose which mode will be used.
        /// Most of the time this is one of the widest known and used NoM operation mode.
        /// See for more info - http://www.servotronix.com/Eng/Products/Documents/OpModes_and_OrigValues_Eng.pdf
        /// </summary>
        AccessMode = 3
    }

    /// <summary>
    /// Outputs are zero and Inputs are one, mirroring the FMMU type values rather than SmType.
    /// </summary>
    public enum FmmuType
    {
        Outputs = 0,
        Inputs = 1,
        MBoxState = 2
    }
}
