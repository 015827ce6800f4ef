/*
 * An IAxis implementation that keeps every axis setting and status value as a change-notifying
 * property and simulates motion instead of commanding a drive. Each property setter compares the
 * new value with the stored one and calls RaisePropertyChanged only when they differ. Power, Reset
 * and SetControlMode update state synchronously. Halt, Stop, Home, Jog, MoveAbsolute and
 * MoveRelative each start a Task.Run job that waits or steps InnerControlStatus.ActualPosition,
 * then sets State to axisStandStill and completes a TaskCompletionSource carried by the returned
 * command. Most fieldbus, SDO, cam, gear and raw process-image operations throw
 * NotSupportedException, while a few I/O reads return fixed values.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;

namespace KsTuning
{
    /// <summary>
    /// Inherits RaisePropertyChanged from ValidatableViewModel, and every setter below calls it
    /// with nameof of its own property, so renaming a property keeps the notified name in step.
    /// </summary>
    public class TestAxis : ValidatableViewModel, IAxis
    {
        /// <summary>
        /// Exposed as the concrete TestMotionStatus so the background motion jobs can write
        /// ActualPosition directly. It is created once with the object and never replaced, so a
        /// reference taken through ControlStatus keeps pointing at the live instance.
        /// </summary>
        public TestMotionStatus InnerControlStatus { get; } = new TestMotionStatus();

        /// <summary>
        /// A single TestIoStatus lives for the life of the axis, and IoStatus hands out this same
        /// object through the interface type.
        /// </summary>
        public TestIoStatus InnerIoStatus { get; } = new TestIoStatus();

        /// <summary>
        /// Returns the InnerControlStatus instance itself. Positions written by Home, Jog,
        /// MoveAbsolute and MoveRelative are therefore what readers of this property see.
        /// </summary>
        public IControlStatus ControlStatus => InnerControlStatus;

        public IIoStatus IoStatus => InnerIoStatus;

        /// <summary>
        /// Starts disabled, matching PowerOn's default of false.
        /// </summary>
        private AxisState _state = AxisState.axisDisabled;

        /// <summary>
        /// Power writes this on the caller's thread. The Halt, Stop, Home, Jog, MoveAbsolute and
        /// MoveRelative jobs write it on thread-pool threads, so State notifications can arrive on
        /// either.
        /// </summary>
        public AxisState State
        {
            get { return _state; }
            set
            {
                // Unchanged values return early with no notification. For example, when a Halt job
                // ends on an axis already at axisStandStill, it stores nothing and raises nothing.
                if (_state == value)
                {
                    return;
                }

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Defaults to direct velocity mode.
        /// </summary>
        private McControlMode _controlMode = McControlMode.modeDirectVel;

        /// <summary>
        /// SetControlMode writes this, and the setter stores any McControlMode value as given.
        /// </summary>
        public McControlMode ControlMode
        {
            get { return _controlMode; }
            set
            {
                if (_controlMode == value)
                {
                    return;
                }

                _controlMode = value;
                RaisePropertyChanged(nameof(ControlMode));
            }
        }

        /// <summary>
        /// Eight modes in a fixed order, wrapped in a ReadOnlyCollection so consumers cannot add or
        /// remove entries. The inner Collection is reachable only through this wrapper.
        /// </summary>
        private ReadOnlyCollection<McControlMode> _availableControlModes = new ReadOnlyCollection<McControlMode>(new Collection<McControlMode>
        {
            McControlMode.modeDirectPos,
            McControlMode.modeMasterIntPos,
            McControlMode.modeDirectVel,
            McControlMode.modeSlaveInt,
            McControlMode.modeDirectTor,
            McControlMode.modeMasterIntVel,
            McControlMode.modePidVel,
            McControlMode.modePidTor
        });

        public ReadOnlyCollection<McControlMode> AvailableControlModes
        {
            get { return _availableControlModes; }
            
            private set
            {
                // ReadOnlyCollection does not override Equals, so this is a reference check. A new
                // wrapper holding the same eight modes still counts as a change and raises the
                // notification.
                if (Equals(_availableControlModes, value))
                {
                    return;
                }

                _availableControlModes = value;
                RaisePropertyChanged(nameof(AvailableControlModes));
            }
        }

        private bool _unitConversion;

        public bool UnitConversion
        {
            get { return _unitConversion; }
            set
            {
                if (_unitConversion == value)
                {
                    return;
                }

                _unitConversion = value;
                RaisePropertyChanged(nameof(UnitConversion));
            }
        }

        private McOverride _override;

        /// <summary>
        /// Compared with object.Equals, so the McOverride type's own equality decides what counts
        /// as a change. Two nulls count as equal and raise nothing.
        /// </summary>
        public McOverride Override
        {
            get { return _override; }
            set
            {
                if (Equals(_override, value))
                {
                    return;
                }

                _override = value;
                RaisePropertyChanged(nameof(Override));
            }
        }

        private double _torqueOffset;

        public double TorqueOffset
        {
            get { return _torqueOffset; }
            set
            {
                // This is a double comparison with ==. Setting NaN raises a notification every
                // time, because NaN never equals itself. Switching between 0.0 and -0.0 raises
                // nothing, because they compare equal.
                if (_torqueOffset == value)
                {
                    return;
                }

                _torqueOffset = value;
                RaisePropertyChanged(nameof(TorqueOffset));
            }
        }

        private short _maxTorque;

        /// <summary>
        /// A short holds -32768 to 32767, so callers with wider values must narrow them before they
        /// reach this setter.
        /// </summary>
        public short MaxTorque
        {
            get { return _maxTorque; }
            set
            {
                if (_maxTorque == value)
                {
                    return;
                }

                _maxTorque = value;
                RaisePropertyChanged(nameof(MaxTorque));
            }
        }

        private short _maxCurrent;

        public short MaxCurrent
        {
            get { return _maxCurrent; }
            set
            {
                if (_maxCurrent == value)
                {
                    return;
                }

                _maxCurrent = value;
                RaisePropertyChanged(nameof(MaxCurrent));
            }
        }

        private McDirection _direction;

        /// <summary>
        /// Enums are compared with ==, so any numeric value cast to McDirection is stored and
        /// notified, whether or not it is a named member.
        /// </summary>
        public McDirection Direction
        {
            get { return _direction; }
            set
            {
                if (_direction == value)
                {
                    return;
                }

                _direction = value;
                RaisePropertyChanged(nameof(Direction));
            }
        }

        private McMotionState _motionState;

        public McMotionState MotionState
        {
            get { return _motionState; }
            set
            {
                if (_motionState == value)
                {
                    return;
                }

                _motionState = value;
                RaisePropertyChanged(nameof(MotionState));
            }
        }

        private bool _homeAbsSwitch;

        public bool HomeAbsSwitch
        {
            get { return _homeAbsSwitch; }
            set
            {
                if (_homeAbsSwitch == value)
                {
                    return;
                }

                _homeAbsSwitch = value;
                RaisePropertyChanged(nameof(HomeAbsSwitch));
            }
        }

        private bool _limitSwitchPositive;

        public bool LimitSwitchPositive
        {
            get { return _limitSwitchPositive; }
            set
            {
                if (_limitSwitchPositive == value)
                {
                    return;
                }

                _limitSwitchPositive = value;
                RaisePropertyChanged(nameof(LimitSwitchPositive));
            }
        }

        private bool _limitSwitchNegative;

        public bool LimitSwitchNegative
        {
            get { return _limitSwitchNegative; }
            set
            {
                if (_limitSwitchNegative == value)
                {
                    return;
                }

                _limitSwitchNegative = value;
                RaisePropertyChanged(nameof(LimitSwitchNegative));
            }
        }

        private bool _simulation;

        public bool Simulation
        {
            get { return _simulation; }
            set
            {
                if (_simulation == value)
                {
                    return;
                }

                _simulation = value;
                RaisePropertyChanged(nameof(Simulation));
            }
        }

        private bool _communicationReady;

        public bool CommunicationReady
        {
            get { return _communicationReady; }
            set
            {
                if (_communicationReady == value)
                {
                    return;
                }

                _communicationReady = value;
                RaisePropertyChanged(nameof(CommunicationReady));
            }
        }

        private bool _readyForPowerOn;

        public bool ReadyForPowerOn
        {
            get { return _readyForPowerOn; }
            set
            {
                if (_readyForPowerOn == value)
                {
                    return;
                }

                _readyForPowerOn = value;
                RaisePropertyChanged(nameof(ReadyForPowerOn));
            }
        }

        /// <summary>
        /// Within the class only Power writes this. It does so before State, so at the moment
        /// PowerOn changes, State still holds its old value.
        /// </summary>
        private bool _powerOn;

        public bool PowerOn
        {
            get { return _powerOn; }
            set
            {
                if (_powerOn == value)
                {
                    return;
                }

                _powerOn = value;
                RaisePropertyChanged(nameof(PowerOn));
            }
        }

        private bool _isHomed;

        public bool IsHomed
        {
            get { return _isHomed; }
            set
            {
                if (_isHomed == value)
                {
                    return;
                }

                _isHomed = value;
                RaisePropertyChanged(nameof(IsHomed));
            }
        }

        /// <summary>
        /// Reset sets this back to false. Any other value arrives through the public setter.
        /// </summary>
        private bool _warning;

        public bool Warning
        {
            get { return _warning; }
            set
            {
                if (_warning == value)
                {
                    return;
                }

                _warning = value;
                RaisePropertyChanged(nameof(Warning));
            }
        }

        /// <summary>
        /// Reset does not clear this; it changes only through its own setter.
        /// </summary>
        private ushort _error;

        public ushort Error
        {
            get { return _error; }
            set
            {
                if (_error == value)
                {
                    return;
                }

                _error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }

        private bool _powerOnPositive;

        public bool PowerOnPositive
        {
            get { return _powerOnPositive; }
            set
            {
                if (_powerOnPositive == value)
                {
                    return;
                }

                _powerOnPositive = value;
                RaisePropertyChanged(nameof(PowerOnPositive));
            }
        }

        private bool _powerOnNegative;

        public bool PowerOnNegative
        {
            get { return _powerOnNegative; }
            set
            {
                if (_powerOnNegative == value)
                {
                    return;
                }

                _powerOnNegative = value;
                RaisePropertyChanged(nameof(PowerOnNegative));
            }
        }

        /// <summary>
        /// Each axis starts with its own UnitConversion instance rather than null, so Unit can be
        /// read right after construction.
        /// </summary>
        private UnitConversion _unit = new UnitConversion();

        public UnitConversion Unit
        {
            get { return _unit; }
            set
            {
                // If the new object is considered equal to the current one, the setter returns
                // early. The old instance is kept and nothing is raised, even though the reference
                // differs.
                if (Equals(_unit, value))
                {
                    return;
                }

                _unit = value;
                RaisePropertyChanged(nameof(Unit));
            }
        }

        /// <summary>
        /// This instance is separate from the one in Unit, so changes made through one are not seen
        /// through the other.
        /// </summary>
        private UnitConversion _secondEncoder = new UnitConversion();

        public UnitConversion SecondEncoder
        {
            get { return _secondEncoder; }
            set
            {
                if (Equals(_secondEncoder, value))
                {
                    return;
                }

                _secondEncoder = value;
                RaisePropertyChanged(nameof(SecondEncoder));
            }
        }

        private McPolarity _torqueReverse;

        public McPolarity TorqueReverse
        {
            get { return _torqueReverse; }
            set
            {
                if (_torqueReverse == value)
                {
                    return;
                }

                _torqueReverse = value;
                RaisePropertyChanged(nameof(TorqueReverse));
            }
        }

        private McEncoder _encoder;

        public McEncoder Encoder
        {
            get { return _encoder; }
            set
            {
                if (_encoder == value)
                {
                    return;
                }

                _encoder = value;
                RaisePropertyChanged(nameof(Encoder));
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the three defaults built in
        /// TestAxis() all see 131072. Setting Resolution later does not rebuild MotionProfile,
        /// VelocityPid or TorquePid.
        /// </summary>
        private uint _resolution = 131072;

        public uint Resolution
        {
            get { return _resolution; }
            set
            {
                if (_resolution == value)
                {
                    return;
                }

                _resolution = value;
                RaisePropertyChanged(nameof(Resolution));
            }
        }

        /// <summary>
        /// The home switch and the positive and negative limit switches each start as a fresh
        /// Switch instance, so none is null and none is shared with another.
        /// </summary>
        private Switch _homeSwitch = new Switch();

        public Switch HomeSwitch
        {
            get { return _homeSwitch; }
            set
            {
                if (Equals(_homeSwitch, value))
                {
                    return;
                }

                _homeSwitch = value;
                RaisePropertyChanged(nameof(HomeSwitch));
            }
        }

        private Switch _positiveLimit = new Switch();

        public Switch PositiveLimit
        {
            get { return _positiveLimit; }
            set
            {
                if (Equals(_positiveLimit, value))
                {
                    return;
                }

                _positiveLimit = value;
                RaisePropertyChanged(nameof(PositiveLimit));
            }
        }

        private Switch _negativeLimit = new Switch();

        public Switch NegativeLimit
        {
            get { return _negativeLimit; }
            set
            {
                if (Equals(_negativeLimit, value))
                {
                    return;
                }

                _negativeLimit = value;
                RaisePropertyChanged(nameof(NegativeLimit));
            }
        }

        /// <summary>
        /// Null from the field default until the constructor assigns McProfileSettings.Default
        /// built from the initial Resolution.
        /// </summary>
        private McProfileSettings _motionProfile;

        public McProfileSettings MotionProfile
        {
            get { return _motionProfile; }
            set
            {
                if (Equals(_motionProfile, value))
                {
                    return;
                }

                _motionProfile = value;
                RaisePropertyChanged(nameof(MotionProfile));
            }
        }

        private double _feedbackDelay;

        public double FeedbackDelay
        {
            get { return _feedbackDelay; }
            set
            {
                if (_feedbackDelay == value)
                {
                    return;
                }

                _feedbackDelay = value;
                RaisePropertyChanged(nameof(FeedbackDelay));
            }
        }

        /// <summary>
        /// Assigned in the constructor from DefaultVelocityPid, using the same Resolution as the
        /// motion profile.
        /// </summary>
        private McPidSettings _velocityPid;

        public McPidSettings VelocityPid
        {
            get { return _velocityPid; }
            set
            {
                if (Equals(_velocityPid, value))
                {
                    return;
                }

                _velocityPid = value;
                RaisePropertyChanged(nameof(VelocityPid));
            }
        }

        /// <summary>
        /// Assigned in the constructor from DefaultTorquePid, after VelocityPid.
        /// </summary>
        private McPidSettings _torquePid;
        public McPidSettings TorquePid
        {
            get { return _torquePid; }
            set
            {
                if (Equals(_torquePid, value))
                {
                    return;
                }

                _torquePid = value;
                RaisePropertyChanged(nameof(TorquePid));
            }
        }

        private double _interpolation;

        public double Interpolation
        {
            get { return _interpolation; }
            set
            {
                if (_interpolation == value)
                {
                    return;
                }

                _interpolation = value;
                RaisePropertyChanged(nameof(Interpolation));
            }
        }

        private double _posToVelRatio;
        public double PosToVelRatio
        {
            get { return _posToVelRatio; }
            set
            {
                if (_posToVelRatio == value)
                {
                    return;
                }

                _posToVelRatio = value;
                RaisePropertyChanged(nameof(PosToVelRatio));
            }
        }

        /// <summary>
        /// The setter is private, so outside code changes this only through SetSlaveHomeOffset,
        /// which goes through the same change check and notification.
        /// </summary>
        private double _slaveHomeOffset;
        public double SlaveHomeOffset
        {
            get { return _slaveHomeOffset; }
            private set
            {
                if (_slaveHomeOffset == value)
                {
                    return;
                }

                _slaveHomeOffset = value;
                RaisePropertyChanged(nameof(SlaveHomeOffset));
            }
        }

        /// <summary>
        /// The setter is private, so outside code changes this only through SetSlaveHomingMode.
        /// </summary>
        private int _slaveHomingMode;
        public int SlaveHomingMode
        {
            get { return _slaveHomingMode; }
            private set
            {
                if (_slaveHomingMode == value)
                {
                    return;
                }

                _slaveHomingMode = value;
                RaisePropertyChanged(nameof(SlaveHomingMode));
            }
        }

        private bool _slaveControlLimit;
        public bool SlaveControlLimit
        {
            get { return _slaveControlLimit; }
            set
            {
                if (_slaveControlLimit == value)
                {
                    return;
                }

                _slaveControlLimit = value;
                RaisePropertyChanged(nameof(SlaveControlLimit));
            }
        }

        private bool _enablePositionLagMonitoring;
        public bool EnablePositionLagMonitoring
        {
            get { return _enablePositionLagMonitoring; }
            set
            {
                if (_enablePositionLagMonitoring == value)
                {
                    return;
                }

                _enablePositionLagMonitoring = value;
                RaisePropertyChanged(nameof(EnablePositionLagMonitoring));
            }
        }

        /// <summary>
        /// Each soft limit is stored independently of its enable flag, and changing one raises only
        /// its own name.
        /// </summary>
        private double _positiveSoftLimit;
        public double PositiveSoftLimit
        {
            get { return _positiveSoftLimit; }
            set
            {
                if (_positiveSoftLimit == value)
                {
                    return;
                }

                _positiveSoftLimit = value;
                RaisePropertyChanged(nameof(PositiveSoftLimit));
            }
        }

        private double _negativeSoftLimit;
        public double NegativeSoftLimit
        {
            get { return _negativeSoftLimit; }
            set
            {
                if (_negativeSoftLimit == value)
                {
                    return;
                }

                _negativeSoftLimit = value;
                RaisePropertyChanged(nameof(NegativeSoftLimit));
            }
        }

        private bool _enablePositiveSoftLimit;
        public bool EnablePositiveSoftLimit
        {
            get { return _enablePositiveSoftLimit; }
            set
            {
                if (_enablePositiveSoftLimit == value)
                {
                    return;
                }

                _enablePositiveSoftLimit = value;
                RaisePropertyChanged(nameof(EnablePositiveSoftLimit));
            }
        }

        private bool _enableNegativeSoftLimit;
        public bool EnableNegativeSoftLimit
        {
            get { return _enableNegativeSoftLimit; }
            set
            {
                if (_enableNegativeSoftLimit == value)
                {
                    return;
                }

                _enableNegativeSoftLimit = value;
                RaisePropertyChanged(nameof(EnableNegativeSoftLimit));
            }
        }
        
        /// <summary>
        /// Computed from InternalSlave and has no field of its own. The InternalSlave setter raises
        /// this name as well, so bindings to either property refresh.
        /// </summary>
        public ISlave Slave => InternalSlave;

        /// <summary>
        /// A TestSlave exists from construction, so Slave is non-null unless InternalSlave is later
        /// set to null.
        /// </summary>
        private TestSlave _slave = new TestSlave();

        public TestSlave InternalSlave
        {
            get { return _slave; }

            set
            {
                if (Equals(_slave, value))
                {
                    return;
                }

                // Slave has no setter of its own, so its notification has to be raised here. Both
                // names are raised, Slave first.
                _slave = value;
                RaisePropertyChanged(nameof(Slave));
                RaisePropertyChanged(nameof(InternalSlave));
            }
        }
        
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                // The comparison is ordinal, so case matters. "Axis" to "axis" raises a change,
                // null to null does not, and null to an empty string does.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        private int _alias;

        public int Alias
        {
            get { return _alias; }
            set
            {
                if (_alias == value)
                {
                    return;
                }

                _alias = value;
                RaisePropertyChanged(nameof(Alias));
            }
        }

        /// <summary>
        /// VendorId, ProductCode, RevisionNumber and SerialNumber start at 0 and change only
        /// through their own setters. None is derived from another.
        /// </summary>
        private uint _vendorId;

        public uint VendorId
        {
            get { return _vendorId; }
            set
            {
                if (_vendorId == value)
                {
                    return;
                }

                _vendorId = value;
                RaisePropertyChanged(nameof(VendorId));
            }
        }

        private uint _productCode;

        public uint ProductCode
        {
            get { return _productCode; }
            set
            {
                if (_productCode == value)
                {
                    return;
                }

                _productCode = value;
                RaisePropertyChanged(nameof(ProductCode));
            }
        }

        private uint _revisionNumber;

        public uint RevisionNumber
        {
            get { return _revisionNumber; }
            set
            {
                if (_revisionNumber == value)
                {
                    return;
                }

                _revisionNumber = value;
                RaisePropertyChanged(nameof(RevisionNumber));
            }
        }

        private uint _serialNumber;

        public uint SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber == value)
                {
                    return;
                }

                _serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }

        private int _slotId;

        public int SlotId
        {
            get { return _slotId; }
            set
            {
                if (_slotId == value)
                {
                    return;
                }

                _slotId = value;
                RaisePropertyChanged(nameof(SlotId));
            }
        }

        /// <summary>
        /// PhysAddress, AliasAddress and ExplicitId are ushort values, each changed and notified
        /// independently.
        /// </summary>
        private ushort _physAddress;

        public ushort PhysAddress
        {
            get { return _physAddress; }
            set
            {
                if (_physAddress == value)
                {
                    return;
                }

                _physAddress = value;
                RaisePropertyChanged(nameof(PhysAddress));
            }
        }

        private ushort _aliasAddress;

        public ushort AliasAddress
        {
            get { return _aliasAddress; }
            set
            {
                if (_aliasAddress == value)
                {
                    return;
                }

                _aliasAddress = value;
                RaisePropertyChanged(nameof(AliasAddress));
            }
        }

        private ushort _explicitId;

        public ushort ExplicitId
        {
            get { return _explicitId; }
            set
            {
                if (_explicitId == value)
                {
                    return;
                }

                _explicitId = value;
                RaisePropertyChanged(nameof(ExplicitId));
            }
        }

        private int _index;

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value)
                {
                    return;
                }

                _index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        private int _indexAlias;

        public int IndexAlias
        {
            get { return _indexAlias; }
            set
            {
                if (_indexAlias == value)
                {
                    return;
                }

                _indexAlias = value;
                RaisePropertyChanged(nameof(IndexAlias));
            }
        }

        /// <summary>
        /// EnableModulo and ModuloValue are independent properties. Turning modulo off leaves
        /// ModuloValue as it was.
        /// </summary>
        private bool _enableModulo;

        public bool EnableModulo
        {
            get { return _enableModulo; }
            set
            {
                if (_enableModulo == value)
                {
                    return;
                }

                _enableModulo = value;
                RaisePropertyChanged(nameof(EnableModulo));
            }
        }

        private double _moduloValue;

        public double ModuloValue
        {
            get { return _moduloValue; }
            set
            {
                if (_moduloValue == value)
                {
                    return;
                }

                _moduloValue = value;
                RaisePropertyChanged(nameof(ModuloValue));
            }
        }

        private ModuleType _type;

        public ModuleType Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                {
                    return;
                }

                _type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// All three defaults are built from the same Resolution value. Each assignment goes
        /// through the public setter and its change check.
        /// </summary>
        public TestAxis()
        {
            MotionProfile = McProfileSettings.Default(Resolution);
            VelocityPid = McPidSettings.DefaultVelocityPid(Resolution);
            TorquePid = McPidSettings.DefaultTorquePid(Resolution);
        }

        /// <summary>
        /// Works synchronously and returns a new TestKsCommand on every call.
        /// </summary>
        public IKsCommand Power(bool enable, bool enablePositive, bool enableNegative)
        {
            // PowerOn is written first, so State still holds its previous value when PowerOn's
            // notification is raised.
            PowerOn = enable;
            // Power on always lands in StandStill and power off in Disabled. No readiness or error
            // checks are made.
            State = enable ? AxisState.axisStandStill : AxisState.axisDisabled;

            return new TestKsCommand();
        }

        /// <summary>
        /// Clears Warning only. State and Error stay as they are, so an axis in axisDisabled is
        /// still disabled after Reset.
        /// </summary>
        public IKsCommand Reset()
        {
            Warning = false;

            return new TestKsCommand();
        }

        /// <summary>
        /// Synchronous: ControlMode holds the new mode before the command is returned. Passing the
        /// current mode raises nothing.
        /// </summary>
        public IKsCommand SetControlMode(McControlMode mode)
        {
            ControlMode = mode;

            return new TestKsCommand();
        }

        /// <summary>
        /// Stores the value through the private setter and returns null, not a command object.
        /// </summary>
        public IKsCommand SetSlaveHomingMode(int slaveHomingMode)
        {
            SlaveHomingMode = slaveHomingMode;
            return null;
        }

        /// <summary>
        /// Like SetSlaveHomingMode, this goes through a private setter and returns null.
        /// </summary>
        public IKsCommand SetSlaveHomeOffset(double slaveHomeOffset)
        {
            SlaveHomeOffset = slaveHomeOffset;
            return null;
        }

        /// <summary>
        /// Returns at once. About 500 ms later a thread-pool job sets State to axisStandStill and
        /// completes the command's TaskCompletionSource.
        /// </summary>
        public IHaltCommand Halt(double deceleration, double jerk, McBufferMode bufferMode)
        {
            // Created without RunContinuationsAsynchronously, so continuations on its Task may run
            // inline inside SetResult on the pool thread.
            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            // The Task returned by Task.Run is not kept, so taskCompletionSource is the only
            // handle on the job's end.
            Task.Run(async () =>
                {
                    await Task.Delay(500);
                    State = AxisState.axisStandStill;
                    // Completion comes after the State change, so code resuming from the command's
                    // task already sees axisStandStill.
                    taskCompletionSource.SetResult(true);
                });

            // The object initializer assigns the source before the command leaves the method, so
            // the caller never sees a command without it.
            return new TestHaltCommand()
            {
                TaskCompletionSource = taskCompletionSource
            };
        }

        /// <summary>
        /// Same timing as Halt: about 500 ms, then axisStandStill, then completion. Two Stop calls
        /// in a row start two independent jobs, and each sets State and completes its own source.
        /// </summary>
        public IStopCommand Stop(double deceleration, double jerk)
        {
            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            Task.Run(async () =>
                {
                    await Task.Delay(500);
                    State = AxisState.axisStandStill;
                    taskCompletionSource.SetResult(true);
                });

            return new TestStopCommand()
            {
                TaskCompletionSource = taskCompletionSource
            };
        }

        /// <summary>
        /// The job reports axisHoming, then writes ActualPosition 50, 49, ... 0 with a 10 ms wait
        /// after each write. That is 51 writes, so completion comes after at least about 510 ms and
        /// the position ends at 0.
        /// </summary>
        public IHomeCommand Home(double position, double velocity, double endVelocity, double acceleration, double deceleration, double jerk, McDirection direction, McHomingMode homingMode)
        {
            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            Task.Run(async () =>
                {
                    State = AxisState.axisHoming;
                    // Counts down including zero. Because i is an int, every written position is a
                    // whole number.
                    for(int i = 50; i >= 0; i--)
                    {
                        InnerControlStatus.ActualPosition = i;
                        await Task.Delay(10);
                    }
                    State = AxisState.axisStandStill;
                    // Completion follows the switch to axisStandStill, so awaiting the command
                    // sees the final position 0 and the stand-still state together.
                    taskCompletionSource.SetResult(true);
                });

            return new TestHomeCommand()
            {
                TaskCompletionSource = taskCompletionSource
            };
        }

        /// <summary>
        /// The job reports axisDiscreteMotion, then steps ActualPosition through 0 to 49. That is
        /// 50 writes with 10 ms waits, ending at 49.
        /// </summary>
        public IJogCommand Jog(double velocity, double acceleration, double deceleration, double jerk, McDirection direction)
        {
            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            Task.Run(async () =>
            {
                State = AxisState.axisDiscreteMotion;
                // Starts from 0 rather than the current position. A jog after MoveAbsolute(100,
                // ...) makes the reading jump from 100 back to 0 first.
                for (int i = 0; i < 50; i++)
                {
                    InnerControlStatus.ActualPosition = i;
                    await Task.Delay(10);
                }
                State = AxisState.axisStandStill;
                taskCompletionSource.SetResult(true);
            });

            return new TestJogCommand
            {
                TaskCompletionSource = taskCompletionSource
            };
        }

        /// <summary>
        /// The job reports axisHoming while stepping ActualPosition from position + 50 down to
        /// position. For position 100 the readings are 150, 149, ... 100: 51 writes with 10 ms
        /// waits, ending exactly on the target.
        /// </summary>
        public IMoveAbsoluteCommand MoveAbsolute(double position, double velocity, double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            Task.Run(async () =>
            {
                State = AxisState.axisHoming;
                for (int i = 50; i >= 0; i--)
                {
                    // The first write is 50 units past the target whatever the current position
                    // was, so the reading jumps first and then approaches the target from above.
                    InnerControlStatus.ActualPosition = position + i;
                    await Task.Delay(10);
                }
                State = AxisState.axisStandStill;
                taskCompletionSource.SetResult(true);
            });

            return new TestMoveAbsoluteCommand()
            {
                TaskCompletionSource = taskCompletionSource
            };
        }

        /// <summary>
        /// Moves one whole unit per 10 ms step, starting from the current ActualPosition rather
        /// than from a fixed origin.
        /// </summary>
        public IMoveRelativeCommand MoveRelative(double distance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            Task.Run(async () =>
            {
                State = AxisState.axisHoming;
                double absDistance = Math.Abs(distance);
                // Comparing the int i with a double makes the loop run ceil(|distance|) times. A
                // distance of 2.5 gives i = 0, 1, 2, three unit steps and a net move of 3. A
                // distance of -3 gives three steps down. A distance of 0 gives no steps, only the
                // two State changes.
                for (int i = 0; i < absDistance; i++)
                {
                    // distance keeps its sign for the whole loop, so every step goes the same way.
                    if (distance > 0)
                    {
                        InnerControlStatus.ActualPosition += 1.0;
                    }
                    else
                    {
                        InnerControlStatus.ActualPosition -= 1.0;
                    }

                    await Task.Delay(10);
                }
                // Set before SetResult, so the awaiting side sees axisStandStill together with the
                // final position.
                State = AxisState.axisStandStill;
                taskCompletionSource.SetResult(true);
            });

            return new TestMoveRelativeCommand()
            {
                TaskCompletionSource = taskCompletionSource
            };
        }

        /// <summary>
        /// Returns a new TestTestCommand without changing any property or starting a job.
        /// </summary>
        public ITestCommand Test(double amplitude)
        {
            return new TestTestCommand();
        }

        /// <summary>
        /// Throws NotSupportedException before any argument is read, so even a null master or table
        /// gives NotSupportedException rather than ArgumentNullException.
        /// </summary>
        public ICamCommand Cam(IAxis master, ICamTable table, bool permanent, double masterOffset, double slaveOffset, double masterScaling, double slaveScaling, McCamStartMode startMode, double startParameter, McSource masterValueSource, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws on every call; the switch, output and track lists are never touched.
        /// </summary>
        public void DigitalCamSwitch(System.Collections.Generic.IList<McCamSwitch> switches, System.Collections.Generic.IList<McOutput> outputs, System.Collections.Generic.IList<McTrack> tracks, uint enableMask, McSource valueSource)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws on every call, so it cannot be used to undo a DigitalCamSwitch.
        /// </summary>
        public void CancelDigitalCamSwitch()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gearing to another axis throws on every call; GearInPos below does the same.
        /// </summary>
        public IGearCommand Gear(IAxis master, bool permanent, double ratio, McSource masterValueSource, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IGearInPosCommand GearInPos(IAxis master, bool permanent, double ratio, McSource masterValueSource, double masterSyncPosition, double slaveSyncPosition, McSyncMode syncMode, double masterStartDistance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws on every call. A Home job that is already running has no cancellation path and
        /// runs all 51 steps to the end.
        /// </summary>
        public void CancelHome()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Inch and the additive and continuous moves below all throw NotSupportedException on
        /// every call.
        /// </summary>
        public IInchCommand Inch(double distance, double velocity, double acceleration, double deceleration, double jerk, McDirection direction)
        {
            throw new NotSupportedException();
        }

        public IMoveAdditiveCommand MoveAdditive(double distance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IMoveContinuousAbsoluteCommand MoveContinuousAbsolute(double position, double velocity, double endVelocity, double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IMoveContinuousRelativeCommand MoveContinuousRelative(double distance, double velocity, double endVelocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws on every call. Within this class, only the Jog and Move jobs and Home change the
        /// position.
        /// </summary>
        public IMoveVelocityCommand MoveVelocity(double velocity, double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws on every call, so within this class the position cannot be shifted by an offset.
        /// </summary>
        public void SetPositionOffset(double position, bool relative)
        {
            throw new NotSupportedException();
        }

        public void SetVirtualAxis(VirtualAxis virtualAxis)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws on every call; no probe result is ever produced.
        /// </summary>
        public IKsCommand<double> TouchProbe(McProbeTrigger triggerInput, bool windowOnly, double firstPosition, double lastPosition)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns without reading or changing any property, so calling it after edits leaves the
        /// stored settings as they are.
        /// </summary>
        public void UpdateConfiguration()
        {
        }

        /// <summary>
        /// Both custom input reads and both custom output writes throw on every call.
        /// </summary>
        public uint ReadCustomInput1()
        {
            throw new NotSupportedException();
        }

        public uint ReadCustomInput2()
        {
            throw new NotSupportedException();
        }

        public void WriteCustomOutput1(uint value)
        {
            throw new NotSupportedException();
        }

        public void WriteCustomOutput2(uint value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every ReadSdo overload throws before index, subIndex, completeAccess or length is used.
        /// </summary>
        public IKsCommand<byte[]> ReadSdoBuffer(ushort index, byte subIndex, bool completeAccess, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte> ReadSdoByte(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<double> ReadSdoDouble(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<short> ReadSdoInt16(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<int> ReadSdoInt32(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<long> ReadSdoInt64(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<sbyte> ReadSdoSByte(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<float> ReadSdoSingle(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<string> ReadSdoString(ushort index, byte subIndex, bool completeAccess, Encoding encoding, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<ushort> ReadSdoUInt16(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<uint> ReadSdoUInt32(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<ulong> ReadSdoUInt64(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// All twelve WriteSdoObject overloads throw NotSupportedException, whatever the value
        /// type, the string-with-encoding form included.
        /// </summary>
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, sbyte value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ushort value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, short value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, uint value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, int value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, float value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ulong value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, long value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, double value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, string value, Encoding encoding)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns true for even offsets and false for odd ones. C# % keeps the sign, so -2 gives 0
        /// and true, while -3 gives -1 and false.
        /// </summary>
        public bool ReadDigitalInput(int offset)
        {
            return (offset % 2 == 0);
        }

        /// <summary>
        /// Returns without storing anything, so a later ReadDigitalInput on the same offset still
        /// follows the even/odd pattern.
        /// </summary>
        public void WriteDigitalOutput(int offset, bool value)
        {
        }

        /// <summary>
        /// Also returns without storing anything, so a forced value never shows up in
        /// ReadDigitalInput.
        /// </summary>
        public void ForceDigitalInput(int offset, bool value)
        {
        }

        /// <summary>
        /// Throws on every call, as does WaitForTrigger below.
        /// </summary>
        public IKsCommand CyclicSwitch(McOutput output, double startPosition, McCamSwitch cyclicSwitch, McLengthType intervalType, double interval, McLengthType durationType, double duration, McSource valueSource)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WaitForTrigger(int index, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// All eleven ForceInput overloads throw on every call. ForceDigitalInput, by contrast,
        /// returns quietly.
        /// </summary>
        public void ForceInput(int bitOffset, bool value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, ushort value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, byte value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, sbyte value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, short value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, uint value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, int value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, long value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, double value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns true for every offset, unlike ReadDigitalInput, which alternates by parity.
        /// </summary>
        public bool ReadInputBool(int bitOffset)
        {
            return true;
        }

        /// <summary>
        /// The Byte, SByte, Int16, UInt16 and Double input reads throw. The Bool, Int32, Int64,
        /// UInt32, UInt64 and Single reads return fixed values.
        /// </summary>
        public byte ReadInputByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public double ReadInputDouble(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public short ReadInputInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns -32 for every offset. The 32-bit and 64-bit reads pair as -32/32 and -64/64
        /// between the signed and unsigned types.
        /// </summary>
        public int ReadInputInt32(int byteOffset)
        {
            return -32;
        }

        public long ReadInputInt64(int byteOffset)
        {
            return -64;
        }

        public sbyte ReadInputSByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 55.5 is exact in binary floating point, so this value compares equal to 55.5 after
        /// widening to double.
        /// </summary>
        public float ReadInputSingle(int byteOffset)
        {
            return 55.5f;
        }

        public ushort ReadInputUInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns 32 for every offset, the unsigned counterpart of ReadInputInt32's -32.
        /// </summary>
        public uint ReadInputUInt32(int byteOffset)
        {
            return 32;
        }

        public ulong ReadInputUInt64(int byteOffset)
        {
            return 64;
        }

        /// <summary>
        /// Returns true for every offset, matching ReadInputBool.
        /// </summary>
        public bool ReadOutputBool(int bitOffset)
        {
            return true;
        }

        /// <summary>
        /// On the output side, Double returns a value while Byte, SByte, Int16 and UInt16 throw.
        /// </summary>
        public byte ReadOutputByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns 55.55 for every offset. The matching input read, ReadInputDouble, throws
        /// instead.
        /// </summary>
        public double ReadOutputDouble(int byteOffset)
        {
            return 55.55;
        }

        public short ReadOutputInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public int ReadOutputInt32(int byteOffset)
        {
            return -32;
        }

        public long ReadOutputInt64(int byteOffset)
        {
            return -64;
        }

        public sbyte ReadOutputSByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the same 55.5f as ReadInputSingle, so input and output reads of this type cannot
        /// be told apart.
        /// </summary>
        public float ReadOutputSingle(int byteOffset)
        {
            return 55.5f;
        }

        public ushort ReadOutputUInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public uint ReadOutputUInt32(int byteOffset)
        {
            return 32;
        }

        public ulong ReadOutputUInt64(int byteOffset)
        {
            return 64;
        }

        /// <summary>
        /// All eleven WriteOutput overloads throw, so the values returned by the ReadOutput methods
        /// never change through this class.
        /// </summary>
        public void WriteOutput(int bitOffset, bool value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, byte value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, sbyte value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, ushort value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, short value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, uint value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, int value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The double overload throws like the rest, even though ReadOutputDouble returns 55.55.
        /// </summary>
        public void WriteOutput(int byteOffset, double value)
        {
            throw new NotSupportedException();
        }
    }
}
