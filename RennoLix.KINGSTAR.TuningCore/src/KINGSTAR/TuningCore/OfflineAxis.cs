/*
 * Gives an axis with no live controller the full IAxisFull surface, so views and tuning code can
 * bind to it like a connected axis. The constructor copies the identity values into the inherited
 * OfflineModule members and fills every settings object. Writable settings then keep their values
 * through the base Set helper, while status values stay at their defaults. Only SetControlMode,
 * SetSlaveHomingMode and SetSlaveHomeOffset accept a call, and they only store a value; every
 * other command method throws NotSupportedException. No call order is needed beyond construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public sealed class OfflineAxis : OfflineModule, IAxisFull
    {
        /// <summary>
        /// These are offline status objects whose values stay at their defaults, so bindings to
        /// them get numbers instead of nulls.
        /// </summary>
        public IControlStatus ControlStatus { get; } = new OfflineControlStatus();
        /// <summary>
        /// Like ControlStatus, this object is made once per axis and cannot be replaced, since the
        /// property has no setter.
        /// </summary>
        public IIoStatus IoStatus { get; } = new OfflineIoStatus();

        /// <summary>
        /// This flag is independent of the Unit and SecondEncoder objects; changing it touches
        /// neither of them.
        /// </summary>
        private bool _unitConversion;
        public bool UnitConversion { get => _unitConversion; set => Set(ref _unitConversion, value); }

        /// <summary>
        /// The power flags and actual values below have private setters that are never assigned
        /// here, so they always read false or zero.
        /// </summary>
        public bool PowerOnPositive { get; private set; }
        public bool PowerOnNegative { get; private set; }

        public double ActualPosition { get; private set; }
        public double ActualTorque { get; private set; }
        public double ActualVelocity { get; private set; }
        public double FollowingError { get; private set; }

        /// <summary>
        /// These are the modes offered offline. SetControlMode does not check against this list, so
        /// any mode it is given is stored.
        /// </summary>
        private readonly List<McControlMode> _availableControlModeList = new List<McControlMode>
        {
            McControlMode.modeManual, McControlMode.modeDirectPos, McControlMode.modeDirectVel, McControlMode.modeDirectTor
        };

        /// <summary>
        /// This wraps the private list each time it is read, so callers cannot add or remove modes.
        /// </summary>
        public ReadOnlyCollection<McControlMode> AvailableControlModes => _availableControlModeList.AsReadOnly();

        /// <summary>
        /// An offline axis always reports OFFLINE and never communication-ready, so code that waits
        /// for readiness will not try to send commands.
        /// </summary>
        public AxisState State { get; } = AxisState.axisOffline;
        
        /// <summary>
        /// State is fixed at axisOffline, which is not in the IsMoving list, so the IsMoving
        /// extension always reports this axis as not moving.
        /// </summary>
        public bool CommunicationReady { get; } = false;

        /// <summary>
        /// The field starts as CYCLIC_POSITION, and the constructor sets it again. Both must be
        /// changed together for a different default.
        /// </summary>
        private McControlMode _controlMode = McControlMode.modeDirectPos;
        /// <summary>
        /// The setter is private, so outside code can change the mode only through SetControlMode,
        /// and every change still goes through Set.
        /// </summary>
        public McControlMode ControlMode { get => _controlMode; private set => Set(ref _controlMode, value); }

        /// <summary>
        /// Direction is assigned once in the constructor and cannot change after that.
        /// </summary>
        public McDirection Direction { get; }

        /// <summary>
        /// The soft limit flags and values are separate fields; nothing here checks that a flag is
        /// set before its value, or that the negative limit lies below the positive one.
        /// </summary>
        private bool _enableNegativeSoftLimit;
        public bool EnableNegativeSoftLimit { get => _enableNegativeSoftLimit; set => Set(ref _enableNegativeSoftLimit, value); }

        private bool _enablePositiveSoftLimit;
        public bool EnablePositiveSoftLimit { get => _enablePositiveSoftLimit; set => Set(ref _enablePositiveSoftLimit, value); }

        /// <summary>
        /// Error is never assigned, so it always reads 0.
        /// </summary>
        public ushort Error { get; }

        /// <summary>
        /// Fixed at false, so an offline axis never shows its home switch as active.
        /// </summary>
        public bool HomeAbsSwitch { get; } = false;

        private UnitConversion _secondEncoder;
        public UnitConversion SecondEncoder { get => _secondEncoder; set => Set(ref _secondEncoder, value); }

        /// <summary>
        /// IsHomed is never assigned, so an offline axis always reads as not homed.
        /// </summary>
        public bool IsHomed { get; }

        /// <summary>
        /// Both limit switch flags are never assigned and always read false.
        /// </summary>
        public bool LimitSwitchNegative { get; }

        public bool LimitSwitchPositive { get; }

        private McProfileSettings _motionProfile;
        public McProfileSettings MotionProfile { get => _motionProfile; set => Set(ref _motionProfile, value); }

        /// <summary>
        /// MotionState is never assigned and keeps the enum's zero value.
        /// </summary>
        public McMotionState MotionState { get; }

        private double _negativeSoftLimit;
        public double NegativeSoftLimit { get => _negativeSoftLimit; set => Set(ref _negativeSoftLimit, value); }

        private McOverride _override;
        public McOverride Override { get => _override; set => Set(ref _override, value); }

        private double _positiveSoftLimit;
        public double PositiveSoftLimit { get => _positiveSoftLimit; set => Set(ref _positiveSoftLimit, value); }

        /// <summary>
        /// Any ratio is stored as given, including zero or a negative value; the constructor starts
        /// it at 1.
        /// </summary>
        private double _posToVelRatio;
        public double PosToVelRatio { get => _posToVelRatio; set => Set(ref _posToVelRatio, value); }
        
        private bool _powerOn;
        public bool PowerOn { get => _powerOn; set => Set(ref _powerOn, value); }

        /// <summary>
        /// ReadyForPowerOn is never set, so it always reads false and the axis never looks ready to
        /// be powered.
        /// </summary>
        public bool ReadyForPowerOn { get; private set; }

        /// <summary>
        /// Resolution is set only in the constructor, from the resolution argument or its fallback.
        /// </summary>
        public uint Resolution { get; }

        private bool _slaveControlLimit;
        public bool SlaveControlLimit { get => _slaveControlLimit; set => Set(ref _slaveControlLimit, value); }

        private double _slaveHomeOffset;
        /// <summary>
        /// The slave homing values can only be changed through SetSlaveHomeOffset and
        /// SetSlaveHomingMode, not by setting the property directly.
        /// </summary>
        public double SlaveHomeOffset { get => _slaveHomeOffset; private set => Set(ref _slaveHomeOffset, value); }

        /// <summary>
        /// Like SlaveHomeOffset, this has a private setter and is changed only through
        /// SetSlaveHomingMode.
        /// </summary>
        private int _slaveHomingMode;
        public int SlaveHomingMode { get => _slaveHomingMode; private set => Set(ref _slaveHomingMode, value); }

        /// <summary>
        /// The target values are only stored; with no controller attached, nothing here acts on
        /// them.
        /// </summary>
        private double _targetPosition;
        public double TargetPosition { get => _targetPosition; set => Set(ref _targetPosition, value); }

        private double _targetTorque;
        public double TargetTorque { get => _targetTorque; set => Set(ref _targetTorque, value); }

        private double _targetVelocity;
        public double TargetVelocity { get => _targetVelocity; set => Set(ref _targetVelocity, value); }

        private double _torqueOffset;
        public double TorqueOffset { get => _torqueOffset; set => Set(ref _torqueOffset, value); }

        private McPidSettings _torquePid;
        public McPidSettings TorquePid { get => _torquePid; set => Set(ref _torquePid, value); }

        private UnitConversion _unit;
        public UnitConversion Unit { get => _unit; set => Set(ref _unit, value); }

        private double _feedbackDelay;
        public double FeedbackDelay { get => _feedbackDelay; set => Set(ref _feedbackDelay, value); }

        private McPidSettings _velocityPid;
        public McPidSettings VelocityPid { get => _velocityPid; set => Set(ref _velocityPid, value); }

        /// <summary>
        /// Warning is never assigned, so it always reads false.
        /// </summary>
        public bool Warning { get; }

        private Switch _homeSwitch;
        public Switch HomeSwitch { get => _homeSwitch; set => Set(ref _homeSwitch, value); }

        private Switch _negativeLimit;
        public Switch NegativeLimit { get => _negativeLimit; set => Set(ref _negativeLimit, value); }

        private Switch _positiveLimit;
        public Switch PositiveLimit { get => _positiveLimit; set => Set(ref _positiveLimit, value); }

        /// <summary>
        /// MaxTorque and MaxCurrent are shorts, so only values from -32768 to 32767 can be held.
        /// </summary>
        private short _maxTorque;
        public short MaxTorque { get => _maxTorque; set => Set(ref _maxTorque, value); }

        private short _maxCurrent;
        public short MaxCurrent { get => _maxCurrent; set => Set(ref _maxCurrent, value); }

        private McPolarity _torqueReverse;
        public McPolarity TorqueReverse { get => _torqueReverse; set => Set(ref _torqueReverse, value); }

        private McEncoder _encoder;
        public McEncoder Encoder { get => _encoder; set => Set(ref _encoder, value); }

        private double _interpolation;
        public double Interpolation { get => _interpolation; set => Set(ref _interpolation, value); }
        
        private bool _enablePositionLagMonitoring;
        public bool EnablePositionLagMonitoring { get => _enablePositionLagMonitoring; set => Set(ref _enablePositionLagMonitoring, value); }

        private bool _enableModulo;
        public bool EnableModulo { get => _enableModulo; set => Set(ref _enableModulo, value); }
        
        /// <summary>
        /// ModuloValue is kept even while EnableModulo is false; the two fields are independent.
        /// </summary>
        private double _moduloValue;
        public double ModuloValue { get => _moduloValue; set => Set(ref _moduloValue, value); }

        /// <summary>
        /// Copies the module identity and fills every configuration object, so bindings never see
        /// null for Unit, profiles, PIDs or switches.
        /// </summary>
        public OfflineAxis(uint vendorId, uint productCode, uint revision, uint serialNumber,
            int etherCatIndex, int alias, string name, uint? resolution, bool simulation)
        {
            // These identity values land on members inherited from OfflineModule, which this class
            // reads but does not declare.
            Name = name;
            Index = etherCatIndex;
            Alias = alias;
            VendorId = vendorId;
            ProductCode = productCode;
            RevisionNumber = revision;
            SerialNumber = serialNumber;
            // A null resolution falls back to 131072. The profile and PID defaults below always
            // use 131072, even when a different resolution is passed.
            Resolution = (uint)(resolution ?? Constants.DEFAULT_OFFLINE_AXIS_RESOLUTION);
            // The simulation flag is stored as passed; nothing in this class reads it.
            Simulation = simulation;

            // A ratio of 1 leaves positions and velocities unscaled until it is configured.
            PosToVelRatio = 1;
            // Unit and SecondEncoder get separate default UnitConversion objects, so changing one
            // never changes the other.
            Unit = new UnitConversion();
            // Setting the mode through the property makes it go through Set, even though the field
            // already holds the same value.
            ControlMode = McControlMode.modeDirectPos;
            // Direction can be assigned only here, because the property is getter-only.
            Direction = McDirection.mcPositiveDirection;
            SecondEncoder = new UnitConversion();
            MotionProfile = McProfileSettings.Default(131072);
            Override = new McOverride();

            TorquePid = McPidSettings.DefaultTorquePid(131072);
            VelocityPid = McPidSettings.DefaultVelocityPid(131072);
            // Each switch gets its own instance, so editing the negative limit switch leaves the
            // positive limit and home switch unchanged.
            NegativeLimit = new Switch();
            PositiveLimit = new Switch();
            HomeSwitch = new Switch();
            // The module type marks this as a motion module, in contrast to the Dio type set by
            // OfflineIO.
            Type = ModuleType.Axis;
        }

        /// <summary>
        /// Motion commands need a connected controller, so they throw instead of returning a
        /// command object.
        /// </summary>
        public IKsCommand Power(bool enable, bool enablePositive, bool enableNegative)
        {
            // Callers must either avoid powering or resetting an axis whose State is axisOffline,
            // or catch NotSupportedException.
            throw new NotSupportedException();
        }

        public IKsCommand Reset()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This throws like the command methods, even though it returns no command object.
        /// </summary>
        public void SetPositionOffset(double position, bool relative)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This is the one command accepted offline. It stores the mode, which raises a change
        /// notification, and returns an empty command so callers that expect a command object keep
        /// working.
        /// </summary>
        public IKsCommand SetControlMode(McControlMode mode)
        {
            ControlMode = mode;
            return new EmptyKsCommand();
        }

        /// <summary>
        /// Stores the value and returns null instead of a command, so callers must handle a null
        /// result.
        /// </summary>
        public IKsCommand SetSlaveHomingMode(int slaveHomingMode)
        {
            // The setter is private, so this method is the only way to change the homing mode
            // offline; it returns null rather than a command.
            SlaveHomingMode = slaveHomingMode;
            return null;
        }

        /// <summary>
        /// Stores the value and returns null, like SetSlaveHomingMode.
        /// </summary>
        public IKsCommand SetSlaveHomeOffset(double slaveHomeOffset)
        {
            // The offset goes through the private setter, so it is stored only by this call.
            SlaveHomeOffset = slaveHomeOffset;
            return null;
        }

        /// <summary>
        /// This throws even though Home can never have started on an offline axis.
        /// </summary>
        public void CancelHome()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The custom inputs and outputs throw rather than read as zero, unlike the status
        /// properties, which return defaults.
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
        /// Cam switch setup needs a live controller, so both setting and cancelling it throw.
        /// </summary>
        public void DigitalCamSwitch(IList<McCamSwitch> switches, IList<McOutput> outputs, IList<McTrack> tracks, uint enableMask,
            McSource valueSource)
        {
            throw new NotSupportedException();
        }

        public void CancelDigitalCamSwitch()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Because every motion command here throws, an offline axis never returns a command for
        /// WaitUntilDoneErrorOrAborted to poll, and the failure surfaces at the call itself.
        /// </summary>
        public IHomeCommand Home(double position, double velocity, double endVelocity, double acceleration,
            double deceleration, double jerk, McDirection direction, McHomingMode homingMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Halt and Stop throw too, so stop logic must not rely on them for an offline axis.
        /// </summary>
        public IHaltCommand Halt(double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IStopCommand Stop(double deceleration, double jerk)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The absolute, relative, additive and velocity moves all throw, whatever buffer mode is
        /// passed.
        /// </summary>
        public IMoveAbsoluteCommand MoveAbsolute(double position, double velocity, double acceleration,
            double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IMoveRelativeCommand MoveRelative(double distance, double velocity, double acceleration, double deceleration,
            double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IMoveAdditiveCommand MoveAdditive(double distance, double velocity, double acceleration, double deceleration,
            double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IMoveVelocityCommand MoveVelocity(double velocity, double acceleration, double deceleration, double jerk,
            McDirection direction, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Jog and Inch throw, so manual motion is not available offline.
        /// </summary>
        public IJogCommand Jog(double velocity, double acceleration, double deceleration, double jerk, McDirection direction)
        {
            throw new NotSupportedException();
        }

        public IInchCommand Inch(double distance, double velocity, double acceleration, double deceleration, double jerk,
            McDirection direction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Test throws for any amplitude.
        /// </summary>
        public ITestCommand Test(double amplitude)
        {
            throw new NotSupportedException();
        }

        public IMoveContinuousAbsoluteCommand MoveContinuousAbsolute(double position, double velocity, double endVelocity,
            double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IMoveContinuousRelativeCommand MoveContinuousRelative(double distance, double velocity, double endVelocity,
            double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cam and the gear commands throw whatever master axis is given, even when that master is
        /// online.
        /// </summary>
        public ICamCommand Cam(IAxis master, ICamTable table, bool permanent, double masterOffset, double slaveOffset,
            double masterScaling, double slaveScaling, McCamStartMode startMode, double startParameter,
            McSource masterValueSource, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IGearCommand Gear(IAxis master, bool permanent, double ratio, McSource masterValueSource, double acceleration,
            double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        public IGearInPosCommand GearInPos(IAxis master, bool permanent, double ratio, McSource masterValueSource,
            double masterSyncPosition, double slaveSyncPosition, McSyncMode syncMode, double masterStartDistance, double velocity,
            double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// TouchProbe throws before any trigger or window is set up.
        /// </summary>
        public IKsCommand<double> TouchProbe(McProbeTrigger triggerInput, bool windowOnly, double firstPosition,
            double lastPosition)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A virtual axis cannot be attached to an offline axis.
        /// </summary>
        public void SetVirtualAxis(VirtualAxis virtualAxis)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The digital IO reads, writes and forces on the axis all throw, whatever offset is given.
        /// </summary>
        public bool ReadDigitalInput(int offset)
        {
            throw new NotSupportedException();
        }

        public void WriteDigitalOutput(int offset, bool value)
        {
            throw new NotSupportedException();
        }

        public void ForceDigitalInput(int offset, bool value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CyclicSwitch throws for every argument set.
        /// </summary>
        public IKsCommand CyclicSwitch(McOutput output, double startPosition, McCamSwitch cyclicSwitch,
            McLengthType intervalType, double interval, McLengthType durationType, double duration, McSource valueSource)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// WaitForTrigger throws, so a buffered sequence that waits on a trigger cannot be built on
        /// an offline axis.
        /// </summary>
        public IKsCommand WaitForTrigger(int index, McBufferMode bufferMode)
        {
            throw new NotSupportedException();
        }
    }
}
