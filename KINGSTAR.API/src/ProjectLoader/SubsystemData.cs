/*
 * Object model that XmlSerializer fills from a project file. SubsystemData holds settings for the
 * whole subsystem, the axis and I/O module lists, and the cam tables. AxisData and IoModuleData
 * share ModuleData's identity fields and process-variable layout, and AxisData nests switch,
 * motion-profile and PID blocks. Properties marked XmlAttribute are read from attributes and all
 * others from child elements. CamTableData's position arrays are left out of the XML and are
 * filled from binary files by the loader.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    public class SubsystemData
    {
        /// <summary>
        /// XmlSerializer replaces this default when the file has a Version element. The loader's
        /// major-version check reads that element directly, not this property.
        /// </summary>
        public string Version { get; set; } = @"4.5.5.5326";

        public string ToolVersion { get; set; } = @"4.5.5.5326";

        /// <summary>
        /// The loader forces this to 30 for files older than 4.1, whatever the XML holds.
        /// </summary>
        public int ConnectionTimeoutSecond { get; set; }

        public double Cycle { get; set; }

        public bool AutoRepair { get; set; }

        public bool AutoRestart { get; set; }

        public bool Dc { get; set; }

        public bool DcMasterShift { get; set; }

        public bool DcCheck { get; set; }

        public bool HotConnect { get; set; }

        public bool Redundancy { get; set; }

        public bool ServerLog { get; set; }

        public KsAccessMode Access { get; set; }

        public bool SynchronizedControlMode { get; set; }


        public bool AxisInput { get; set; }

        public bool AxisOutput { get; set; }

        public bool SecondEncoder { get; set; }

        public bool TouchProbe { get; set; }

        public bool ActualVelocity { get; set; }

        public bool ActualTorque { get; set; }

        public bool ActualCurrent { get; set; }

        public bool FollowingError { get; set; }

        public bool TorqueOffset { get; set; }

        public int RequestedAxisCount { get; set; }

        public int RequestedIoCount { get; set; }

        public List<AxisData> Axes { get; set; }

        /// <summary>
        /// Read from an element named GalvoDor, since no XmlElement attribute renames it.
        /// </summary>
        public List<IoModuleData> GalvoDor { get; set; }

        /// <summary>
        /// The loader matches each binary position file to exactly one entry here by Index. A
        /// missing or duplicated Index makes Single throw, and the loader reports that as
        /// errIncorrectFormat.
        /// </summary>
        public List<CamTableData> CamTables { get; set; }
    }

    /// <summary>
    /// Common part of AxisData and IoModuleData. Its lists are child elements, while Index through
    /// ExplicitId are attributes whose text must parse as the property's type, or deserialization
    /// fails.
    /// </summary>
    public class ModuleData
    {
        public List<InputOutputVarData> InputVariables { get; set; }

        public List<InputOutputVarData> OutputVariables { get; set; }

        public List<SdoInitCommandData> SdoInitCommands { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int Index { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string CustomName { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IsIncludedForExport { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public int Alias { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public uint ProductCode { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public uint RevisionNumber { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public uint SerialNumber { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public uint VendorId { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int SlaveId { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public int SlotId { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public ushort AliasAddress { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public ushort ExplicitId { get; set; }
    }

    /// <summary>
    /// Adds unsigned input and output lengths, read as child elements because they lack
    /// XmlAttribute.
    /// </summary>
    public class IoModuleData : ModuleData
    {
        public uint InputLength { get; set; }
        public uint OutputLength { get; set; }
    }

    /// <summary>
    /// Per-axis settings. NegativeLimit, PositiveLimit and HomeSwitch share the SwitchData shape,
    /// and TorquePid and VelocityPid share PidData.
    /// </summary>
    public class AxisData : ModuleData
    {
        public McControlMode InitialControlMode { get; set; }

        public uint Resolution { get; set; }

        public Class.UnitConversion Unit { get; set; }

        public Class.UnitConversion SecondEncoder { get; set; }

        public bool UnitConversion { get; set; }

        public double PosToVelRatio { get; set; }

        public bool TorqueReverse { get; set; }

        public bool EnableNegativeSoftLimit { get; set; }

        public bool EnablePositiveSoftLimit { get; set; }

        public SwitchData NegativeLimit { get; set; }

        public double NegativeSoftLimit { get; set; }

        public SwitchData PositiveLimit { get; set; }

        public double PositiveSoftLimit { get; set; }

        public SwitchData HomeSwitch { get; set; }

        public MotionProfileData MotionProfile { get; set; }

        public double FeedbackDelay { get; set; }

        public PidData TorquePid { get; set; }

        public PidData VelocityPid { get; set; }

        public int SlaveHomingMode { get; set; }

        public double SlaveHomeOffset { get; set; }
    }

    /// <summary>
    /// A switch input found by BitOffset inside the module that Module names by index and type,
    /// with enable and invert flags.
    /// </summary>
    public class SwitchData
    {
        public int BitOffset { get; set; }

        public bool Enabled { get; set; }

        public bool Invert { get; set; }

        public SwitchModuleData Module { get; set; }
    }

    /// <summary>
    /// Module reference stored as two XML attributes.
    /// </summary>
    public class SwitchModuleData
    {
        [System.Xml.Serialization.XmlAttribute]
        public int Index { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public ModuleType ModuleType { get; set; }
    }

    public class MotionProfileData
    {
        public double Acceleration { get; set; }

        public double Deceleration { get; set; }

        public double Jerk { get; set; }

        public double Jolt { get; set; }

        public double MaximumVelocity { get; set; }

        public McProfileType ProfileType { get; set; }

        public double MinimumFollowingError { get; set; }

        public double MaximumFollowingError { get; set; }
    }

    /// <summary>
    /// Serializable counterpart of McPidSettings with the same gain and limit names. These are
    /// plain properties with no change notification and no Sender forwarding.
    /// </summary>
    public class PidData
    {
        public double KAA { get; set; }

        public double KAD { get; set; }

        public double KD { get; set; }

        public bool KDUseSecondEncoder { get; set; }

        public double KILimitPercent { get; set; }

        public double KI { get; set; }

        public bool KIStoppedOnly { get; set; }

        public double KJ { get; set; }

        public double MaximumOutput { get; set; }

        public double MinimumOutput { get; set; }

        public double KP { get; set; }

        public double ReducedGainsDelay { get; set; }

        public double RgFactor { get; set; }

        public double KV { get; set; }
    }

    public class InputOutputVarData
    {
        public string Name { get; set; }

        public IoDataType Type { get; set; }

        public int Offset { get; set; }

        public NumberFormat Format { get; set; }
    }

    /// <summary>
    /// One SDO init command. InitialValue is kept as text next to the Type, Format and Encoding
    /// enums.
    /// </summary>
    public class SdoInitCommandData
    {
        public string Title { get; set; }

        public SdoDataType Type { get; set; }

        public ushort ObjectIndex { get; set; }

        public byte SubIndex { get; set; }

        public SdoDataFormat Format { get; set; }

        public SdoStringEncoding Encoding { get; set; }

        public string InitialValue { get; set; }
    }

    /// <summary>
    /// Cam table metadata from XML. XValues and YValues are public fields marked XmlIgnore, so the
    /// XML never carries them, and they stay null until the loader reads the table's binary file.
    /// </summary>
    public class CamTableData
    {
        public string Name { get; set; }

        public int Index { get; set; }

        public bool MasterAbsolute { get; set; }

        public bool SlaveAbsolute { get; set; }

        public bool Periodic { get; set; }

        public int Length { get; set; }

        /// <summary>
        /// Linear unless the XML supplies another value.
        /// </summary>
        public McCamInterpolationType InterpolationType { get; set; } = McCamInterpolationType.camLinear;

        [System.Xml.Serialization.XmlIgnore]
        public double[] XValues; // master position

        [System.Xml.Serialization.XmlIgnore]
        public double[] YValues; // slave position
    }
}
