/*
 * Object model for a single axis, wrapping the index-based axis calls as properties and methods,
 * and implementing IModule and INotifyPropertyChanged. Live values come from ControlStatus,
 * IoStatus, State and read-only flags, while configuration such as scaling, switches, profile,
 * PID, modulo and soft limits is read and written as properties. Motion methods take the same
 * arguments as the IMotion calls, minus the index, and return typed command objects that expose
 * IKsCommand's wait and abort members. Coupling methods take the master as an IAxis, and a cam is
 * given as an ICamTable instead of an index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IAxis : IModule, INotifyPropertyChanged
    {
        /// <summary>
        /// Position, velocity, torque and following error are read here, in a separate object that
        /// has its own change notification.
        /// </summary>
        IControlStatus ControlStatus
        {
            get;
        }

        IIoStatus IoStatus
        {
            get;
        }

        AxisState State
        {
            get;
        }

        McControlMode ControlMode
        {
            get;
        }

        /// <summary>
        /// Only the modes listed here are valid to pass to SetControlMode, which returns a command
        /// rather than setting a property.
        /// </summary>
        ReadOnlyCollection<McControlMode> AvailableControlModes
        {
            get;
        }

        /// <summary>
        /// Override is a single McOverride value, while IMotion sets the same factors as three
        /// separate doubles.
        /// </summary>
        McOverride Override
        {
            get;
            set;
        }

        double TorqueOffset
        {
            get; set;
        }

        /// <summary>
        /// Torque and current limits are short integers, unlike the double torque values elsewhere.
        /// </summary>
        short MaxTorque
        {
            get; set;
        }

        short MaxCurrent
        {
            get; set;
        }
        
        McDirection Direction
        {
            get;
        }

        McMotionState MotionState
        {
            get;
        }

        /// <summary>
        /// Home and limit switch states are read-only flags; where each switch sits is described by
        /// HomeSwitch, PositiveLimit and NegativeLimit.
        /// </summary>
        bool HomeAbsSwitch
        {
            get;
        }

        bool LimitSwitchPositive
        {
            get;
        }

        bool LimitSwitchNegative
        {
            get;
        }

        bool CommunicationReady
        {
            get;
        }

        bool ReadyForPowerOn
        {
            get;
        }

        bool PowerOn
        {
            get;
        }

        bool IsHomed
        {
            get;
        }

        bool Warning
        {
            get;
        }

        /// <summary>
        /// Error is a ushort code, the same type returned by IMotion.GetAxisError, with Warning as
        /// a separate flag.
        /// </summary>
        ushort Error
        {
            get;
        }

        bool PowerOnPositive
        {
            get;
        }

        bool PowerOnNegative
        {
            get;
        }

        /// <summary>
        /// Unit and SecondEncoder hold the scaling for the main and second encoder, while the bool
        /// UnitConversion turns conversion on or off.
        /// </summary>
        UnitConversion Unit
        {
            get;
            set;
        }

        UnitConversion SecondEncoder
        {
            get;
            set;
        }

        bool UnitConversion
        {
            get;
            set;
        }

        McPolarity TorqueReverse
        {
            get;
            set;
        }

        McEncoder Encoder
        {
            get;
            set;
        }

        /// <summary>
        /// Resolution is read-only, unlike the Encoder setting next to it.
        /// </summary>
        uint Resolution
        {
            get;
        }

        /// <summary>
        /// Switch positions are get-only here; they are configured through the IMotion switch
        /// calls, which take module, bit, invert and enable arguments.
        /// </summary>
        Switch HomeSwitch
        {
            get;
        }

        Switch PositiveLimit
        {
            get;
        }

        Switch NegativeLimit
        {
            get;
        }

        double FeedbackDelay
        {
            get;
            set;
        }

        McProfileSettings MotionProfile
        {
            get;
            set;
        }

        McPidSettings VelocityPid
        {
            get;
            set;
        }

        McPidSettings TorquePid
        {
            get;
            set;
        }

        double Interpolation
        {
            get;
            set;
        }

        double PosToVelRatio
        {
            get;
            set;
        }

        /// <summary>
        /// While EnableModulo is set, the axis position wraps at ModuloValue.
        /// </summary>
        bool EnableModulo
        {
            get;
            set;
        }

        double ModuloValue
        {
            get;
            set;
        }

        /// <summary>
        /// The slave homing values are read-only here and are changed through SetSlaveHomingMode
        /// and SetSlaveHomeOffset, each of which returns a command.
        /// </summary>
        double SlaveHomeOffset
        {
            get;
        }

        int SlaveHomingMode
        {
            get;
        }

        bool SlaveControlLimit
        {
            get;
            set;
        }

        bool EnablePositionLagMonitoring
        {
            get;
            set;
        }

        /// <summary>
        /// Each soft limit has a value and its own enable flag, so either side can be turned off
        /// without losing its value.
        /// </summary>
        double PositiveSoftLimit
        {
            get;
            set;
        }

        double NegativeSoftLimit
        {
            get;
            set;
        }

        bool EnablePositiveSoftLimit
        {
            get;
            set;
        }

        bool EnableNegativeSoftLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Power and Reset return commands to await, while SetPositionOffset and CancelHome return
        /// void and leave nothing to wait on.
        /// </summary>
        IKsCommand Power(bool enable, bool enablePositive, bool enableNegative);

        IKsCommand Reset();

        void SetPositionOffset(double position, bool relative);

        void CancelHome();

        IKsCommand SetControlMode(McControlMode mode);

        IKsCommand SetSlaveHomingMode(int slaveHomingMode);

        IKsCommand SetSlaveHomeOffset(double slaveHomeOffset);

        /// <summary>
        /// The custom inputs and outputs are read and written as whole uint words, and digital I/O
        /// one bit at a time by offset.
        /// </summary>
        uint ReadCustomInput1();

        uint ReadCustomInput2();

        void WriteCustomOutput1(uint value);

        void WriteCustomOutput2(uint value);

        bool ReadDigitalInput(int offset);

        void WriteDigitalOutput(int offset, bool value);

        /// <summary>
        /// Sets the value of a digital input by offset from code instead of reading it.
        /// </summary>
        void ForceDigitalInput(int offset, bool value);

        /// <summary>
        /// Takes lists in place of the arrays IMotion uses and returns void; CancelDigitalCamSwitch
        /// removes the cam switching that this call sets up.
        /// </summary>
        void DigitalCamSwitch(IList<McCamSwitch> switches, IList<McOutput> outputs, IList<McTrack> tracks, uint enableMask, McSource valueSource);

        void CancelDigitalCamSwitch();

        IKsCommand CyclicSwitch(McOutput output, double startPosition, McCamSwitch cyclicSwitch, McLengthType intervalType, double interval,
            McLengthType durationType, double duration, McSource valueSource);

        /// <summary>
        /// Home and the move methods return command types specific to each motion, so their
        /// writable profile values can be changed after the call.
        /// </summary>
        IHomeCommand Home(double position, double velocity, double endVelocity, double acceleration, double deceleration, double jerk, McDirection direction,
            McHomingMode homingMode);

        /// <summary>
        /// Halt takes a buffer mode and Stop does not, the same split as in IMotion.
        /// </summary>
        IHaltCommand Halt(double deceleration, double jerk, McBufferMode bufferMode);

        IStopCommand Stop(double deceleration, double jerk);

        IMoveAbsoluteCommand MoveAbsolute(double position, double velocity, double acceleration, double deceleration, double jerk, McDirection direction,
            McBufferMode bufferMode);

        IMoveRelativeCommand MoveRelative(double distance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode);

        IMoveAdditiveCommand MoveAdditive(double distance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode);

        IMoveVelocityCommand MoveVelocity(double velocity, double acceleration, double deceleration, double jerk, McDirection direction, McBufferMode bufferMode);

        /// <summary>
        /// Jog and Inch take no buffer mode; Inch adds a Distance.
        /// </summary>
        IJogCommand Jog(double velocity, double acceleration, double deceleration, double jerk, McDirection direction);

        IInchCommand Inch(double distance, double velocity, double acceleration, double deceleration, double jerk, McDirection direction);

        ITestCommand Test(double amplitude);

        IMoveContinuousAbsoluteCommand MoveContinuousAbsolute(double position, double velocity, double endVelocity, double acceleration, double deceleration, double jerk,
            McDirection direction, McBufferMode bufferMode);

        IMoveContinuousRelativeCommand MoveContinuousRelative(double distance, double velocity, double endVelocity, double acceleration,
            double deceleration, double jerk, McBufferMode bufferMode);

        /// <summary>
        /// Master is passed as an IAxis and the cam as an ICamTable, which carries its own Index.
        /// </summary>
        ICamCommand Cam(IAxis master, ICamTable table, bool permanent, double masterOffset, double slaveOffset, double masterScaling, double slaveScaling, McCamStartMode startMode,
            double startParameter, McSource masterValueSource, McBufferMode bufferMode);

        IGearCommand Gear(IAxis master, bool permanent, double ratio, McSource masterValueSource, double acceleration,
            double deceleration, double jerk, McBufferMode bufferMode);

        IGearInPosCommand GearInPos(IAxis master, bool permanent, double ratio, McSource masterValueSource, double masterSyncPosition,
            double slaveSyncPosition, McSyncMode syncMode, double masterStartDistance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode);

        /// <summary>
        /// The command carries a double result, matching IMotion.SetAxisTouchProbe's
        /// KsCommandStatus&lt;double&gt;.
        /// </summary>
        IKsCommand<double> TouchProbe(McProbeTrigger triggerInput, bool windowOnly, double firstPosition, double lastPosition);

        IKsCommand WaitForTrigger(int index, McBufferMode bufferMode);

        /// <summary>
        /// Takes a VirtualAxis object, where IMotion.SetVirtualAxis takes an McVirtualAxis.
        /// </summary>
        void SetVirtualAxis(VirtualAxis virtualAxis);
    }
}
