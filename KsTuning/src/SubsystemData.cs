/*
 * An XML-serializable snapshot of a subsystem configuration: cycle and runtime flags, requested
 * counts, and per-module data for axes and I/O modules. SubsystemData is the root; Save and
 * ToString write it with XmlSerializer and Load reads it back, which is why every nested type is a
 * plain class with public read-write properties and an implicit parameterless constructor. Module
 * identity values are written as XML attributes, everything else as child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using System.Xml.Serialization;
using System.IO;
using RennoLix.KINGSTAR.Base.Class;


namespace KsTuning
{
    public class SubsystemData
    {
        /// <summary>
        /// Written into every saved document; Load overwrites it with the file's value and keeps
        /// this default only when the element is absent.
        /// </summary>
        public string Version { get; set; } = "3.8.2.5114";

        public CycleTime Cycle { get; set; }
        public bool AutoRepair { get; set; }
        public bool AutoRestart { get; set; }
        public bool DcMasterShift { get; set; }
        public bool DcCheck { get; set; }
        public AccessMode Access { get; set; }
        public bool SynchronizedControlMode { get; set; }
        public bool Torque { get; set; }
        public bool ServoInput { get; set; }
        public bool ServoOutput { get; set; }
        public bool InternalPosition { get; set; }
        public bool Verbosity { get; set; }

        /// <summary>
        /// Nothing here ties these counts to the lengths of Axes or GalvoDor; they are stored
        /// exactly as given.
        /// </summary>
        public int RequestedAxisCount { get; set; }
        public int RequestedIoCount { get; set; }

        public List<AxisData> Axes { get; set; }
        public List<IoModuleData> GalvoDor { get; set; }

        public void Save(string fileName)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The writer is not disposed; Flush pushes its buffered text into the
                // MemoryStream, and without it ToArray would return the document truncated or
                // empty.
                StreamWriter sw = new StreamWriter(ms);
                // GetType() makes a derived instance serialize under its own root element name,
                // which Load, bound to SubsystemData, does not read back.
                XmlSerializer x = new XmlSerializer(this.GetType());

                x.Serialize(sw, this);
                sw.Flush();

                // The whole document is built in memory first, so a serialization exception leaves
                // any existing file untouched; the file is created or overwritten only after that
                // succeeds.
                File.WriteAllBytes(fileName, ms.ToArray());
            }
        }

        /// <summary>
        /// Returns the same XML text that Save writes to disk.
        /// </summary>
        public override string ToString()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                StreamWriter sw = new StreamWriter(ms);
                XmlSerializer x = new XmlSerializer(this.GetType());

                x.Serialize(sw, this);
                sw.Flush();

                // StreamWriter's default encoding is UTF-8 without a byte order mark, so decoding
                // as UTF-8 gives text that starts directly with the XML declaration.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Malformed XML or a different root element makes Deserialize throw
        /// InvalidOperationException. Elements missing from the file leave their properties at the
        /// default, so lists such as Axes or GalvoDor can come back null.
        /// </summary>
        public static SubsystemData Load(String fileName)
        {
            // A missing file makes File.OpenRead throw before any parsing; the using block closes
            // the stream whether deserialization returns or throws.
            using (var stream = File.OpenRead(fileName))
            {
                XmlSerializer x = new XmlSerializer(typeof(SubsystemData));

                return x.Deserialize(stream) as SubsystemData;
            }
        }
    }

    /// <summary>
    /// Data shared by axes and I/O modules. The properties marked XmlAttribute identify the module
    /// and are written as attributes of its element, while the three lists become child elements
    /// and are left null after Load when their elements are absent.
    /// </summary>
    public class ModuleData : IModuleComparisonInfo
    {        
        public List<InputOutputVarData> InputVariables { get; set; }
        public List<InputOutputVarData> OutputVariables { get; set; }
        public List<SdoInitCommandData> SdoInitCommands { get; set; }

        // IModuleComparisonInfo
        [XmlAttribute]
        public Int32 Index { get; set; }
        [XmlAttribute]
        public string CustomName { get; set; }
        [XmlAttribute]
        public Boolean IsIncludedForExport { get; set; }
        [XmlAttribute]
        public UInt32 ProductCode { get; set; }
        [XmlAttribute]
        public UInt32 RevisionNumber { get; set; }
        [XmlAttribute]
        public UInt32 SerialNumber { get; set; }
        [XmlAttribute]
        public UInt32 VendorId { get; set; }
        [XmlAttribute]
        public int Alias { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public UInt32 SlaveId { get; set; }
        [XmlAttribute]
        public UInt16 EthercatAlias { get; set; }
    }

    /// <summary>
    /// InputLength and OutputLength are read-only mirrors of the expected values; XmlSerializer
    /// skips get-only properties, so only ExpectedInputLength and ExpectedOutputLength are stored
    /// in the file.
    /// </summary>
    public class IoModuleData : ModuleData, IIoModuleComparisonInfo
    {
        // IIoModuleComparisonInfo
        public UInt32 ExpectedInputLength { get; set; }
        public UInt32 ExpectedOutputLength { get; set; }

        public UInt32 InputLength
        {
            get
            {
                return ExpectedInputLength;
            }
        }

        public UInt32 OutputLength
        {
            get
            {
                return ExpectedOutputLength;
            }
        }
    }

    /// <summary>
    /// Per-axis settings; the sensor, motion profile and PID values are nested classes serialized
    /// as child elements, with separate PID sets for torque and velocity.
    /// </summary>
    public class AxisData : ModuleData
    {
        public UInt32 Resolution { get; set; }
        public UnitConversion Unit { get; set; }
        public UnitConversion InternalUnit { get; set; }
        public Double PosToVelRatio { get; set; }

        public Boolean TorqueReverse { get; set; }

        public Boolean EnableNegativeSoftLimit { get; set; }
        public Boolean EnablePositiveSoftLimit { get; set; }

        public SensorData NegativeLimit { get; set; }
        public Double NegativeSoftLimit { get; set; }

        public SensorData PositiveLimit { get; set; }
        public Double PositiveSoftLimit { get; set; }

        public SensorData HomingSwitch { get; set; }
        public MotionProfileData MotionProfile { get; set; }

        public PidData TorquePid { get; set; }
        public PidData VelocityPid { get; set; }

        public HomingMode HomingMode { get; set; }
        public Int32 SlaveHomingMode { get; set; }
        public MC_Direction HomingDirection { get; set; }
    }

    /// <summary>
    /// Locates a sensor as a bit offset inside a referenced module, with an invert flag;
    /// ExpectedModule is null after Load when its element is missing.
    /// </summary>
    public class SensorData
    {
        public Int32 ExpectedBitOffset { get; set; }

        public Boolean ExpectedEnabled { get; set; }
        public Boolean Invert { get; set; }

        public SensorModuleData ExpectedModule { get; set; }
    }

    /// <summary>
    /// Both values are attributes, so a module reference serializes as a single element with no
    /// child content.
    /// </summary>
    public class SensorModuleData
    {
        [XmlAttribute]
        public Int32 Index { get; set; }
        [XmlAttribute]
        public SlaveType SlaveType { get; set; }
    }

    public class MotionProfileData
    {
        public Double Acceleration { get; set; }
        public Double Deceleration { get; set; }
        public Double HomingAcceleration { get; set; }
        public Double HomingDeceleration { get; set; }
        public Double HomingMaximumVelocity { get; set; }
        public Double HomingMinimumVelocity { get; set; }
        public Double Jerk { get; set; }
        public Double Jolt { get; set; }
        public Double MaximumVelocity { get; set; }
        public Double MinimumVelocity { get; set; }

        public MotionProfileType Type { get; set; }
    }

    public class PidData
    {
        public Double AccelerationFeedforwardGain { get; set; }
        public Double DecelerationFeedforwardGain { get; set; }
        public Double DerivativeGain { get; set; }
        public Boolean DerivativeUseInternalPosition { get; set; }
        public Double FeedbackDelay { get; set; }
        public Double InTargetErrorLimit { get; set; }
        public Double IntegralErrorLimit { get; set; }
        public Double IntegralGain { get; set; }
        public Boolean IntegralGainReducedOnly { get; set; }
        public Double JerkFeedforwardGain { get; set; }
        public Double MaximumOutput { get; set; }
        public Double PositionLagErrorLimit { get; set; }
        public Double ProportionalGain { get; set; }
        public Double ReducedGainDelay { get; set; }
        public Double ReducedGainFactor { get; set; }
        public Double VelocityFeedforwardGain { get; set; }
    }

    public class InputOutputVarData
    {
        public string Name { get; set; }
        public IoDataType Type { get; set; }
        public int Offset { get; set; }
        public NumberFormat Format { get; set; }
    }

    /// <summary>
    /// The property types bound the addresses: ObjectIndex runs from 0 to 65535 and SubIndex from 0
    /// to 255, while the initial value is kept as text whatever its data type.
    /// </summary>
    public class SdoInitCommandData
    {
        public string Title { get; set; }
        public SdoDataType Type { get; set; }
        public UInt16 ObjectIndex { get; set; }
        public byte SubIndex { get; set; }
        public SdoDataFormat Format { get; set; }
        public SdoStringEncoding Encoding { get; set; }
        public string InitialValue { get; set; }
    }
}
