/*
 * Index-based motion functions for single axes, cam tables and axis groups, where each call names
 * its target by an int index rather than by an object. Configuration calls that take effect at
 * once return a KsError, queries return a KsReturn of the requested type, and calls that start or
 * schedule work return a KsCommandStatus. A command can be followed up by handing its
 * KsCommandStatus back in, as UpdateCommand and SetGroupPathCamSwitch do. Cam and gear coupling
 * link two axes by their Master and Slave indexes. Group calls take arrays for positions and
 * distances, read in the McCoordSystem that is passed with them.
 */
namespace RennoLix.KINGSTAR.Base.Api
{
    public interface IMotion
    {
        /// <summary>
        /// GetAxisAvailableControlModes lists the modes the axis offers, and SetAxisControlMode
        /// chooses one of them; the chosen mode is returned as a KsCommandStatus instead of an
        /// immediate KsError.
        /// </summary>
        KsReturn<McControlMode[]> GetAxisAvailableControlModes(int Index);

        KsCommandStatus SetAxisControlMode(int Index, McControlMode ControlMode);

        /// <summary>
        /// Makes the axis at Index virtual using the given McVirtualAxis description, and gives
        /// back a KsError at once.
        /// </summary>
        KsError SetVirtualAxis(int Index, McVirtualAxis Axis);

        KsCommandStatus SetAxisInterpolation(int Index, double Cycle);

        /// <summary>
        /// The scaling is given as a Numerator and Denominator pair plus a Reverse flag; the
        /// second-encoder variant takes the same form, and EnableAxisUnitConversion turns the
        /// conversion on or off.
        /// </summary>
        KsError SetAxisCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse);

        KsError SetAxisSecondEncoderCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse);

        KsError SetAxisTorquePolarity(int Index, McPolarity Polarity);

        KsError SetAxisDirection(int Index, McPolarity Direction);

        KsError SetAxisEncoder(int Index, McEncoder Encoder);

        KsError EnableAxisUnitConversion(int Index, bool Active);

        /// <summary>
        /// Each switch is located by ModuleIndex and BitOffset unless AxisSwitch is set, and Invert
        /// flips its level; the two limit switches also take an Enable flag, which the home switch
        /// does not have.
        /// </summary>
        KsError SetAxisHomeSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert);

        KsError SetAxisPositiveLimitSwitch(int Index, bool AxisSwitch, int  ModuleIndex, int BitOffset, bool Invert, bool Enable);

        KsError SetAxisNegativeLimitSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert, bool Enable);

        KsError SetAxisMotionProfile(int Index, McProfileSettings Settings);

        /// <summary>
        /// The velocity, acceleration and jerk factors are passed separately, so each part of the
        /// motion profile can be scaled on its own.
        /// </summary>
        KsError SetAxisMotionProfileOverride(int Index, double VelocityFactor, double AccelerationFactor, double JerkFactor);

        KsError SetAxisVelocityPid(int Index, McPidSettings Settings);

        KsError SetAxisTorquePid(int Index, McPidSettings Settings);

        /// <summary>
        /// Relative chooses whether Position shifts the current position or replaces it, and
        /// ExecutionMode controls when the change applies, so the call returns a command status
        /// rather than a bare error.
        /// </summary>
        KsCommandStatus SetAxisPositionOffset(int Index, double Position, bool Relative, McExecutionMode ExecutionMode);

        /// <summary>
        /// Reading a parameter returns its value at once, while writing one takes an
        /// McExecutionMode and returns a command status, so a write may still be pending after the
        /// call returns.
        /// </summary>
        KsReturn<double> GetAxisParameter(int Index, McAxisParameter ParameterNumber);

        KsCommandStatus SetAxisParameter(int Index, McAxisParameter ParameterNumber, double Value, McExecutionMode ExecutionMode);

        /// <summary>
        /// Getters take an McSource that chooses which value is read, but the matching setters take
        /// a single value and report only a KsError.
        /// </summary>
        KsReturn<double> GetAxisPosition(int Index, McSource Source);

        KsError SetAxisPosition(int Index, double Position);

        KsReturn<double> GetAxisVelocity(int Index, McSource Source);

        KsError SetAxisVelocity(int Index, double Velocity);

        KsReturn<double> GetAxisTorque(int Index, McSource Source);

        KsError SetAxisTorque(int Index, double Torque);

        KsReturn<double> GetAxisTorqueOffset(int Index);

        KsError SetAxisTorqueOffset(int Index, double Torque);

        /// <summary>
        /// The following error is read from the chosen McSource and has no setter.
        /// </summary>
        KsReturn<double> GetAxisFollowingError(int Index, McSource Source);

        /// <summary>
        /// Inputs and outputs are addressed by number on the axis; writing an output takes an
        /// McExecutionMode and returns a command status.
        /// </summary>
        KsReturn<bool> GetAxisDigitalInput(int Index, int InputNumber);

        KsReturn<bool> GetAxisDigitalOutput(int Index, int OutputNumber);

        KsCommandStatus SetAxisDigitalOutput(int Index, int OutputNumber, bool Value, McExecutionMode ExecutionMode);

        KsReturn<AxisState> GetAxisState(int Index);

        /// <summary>
        /// Reads several axes at once: the int array lists the indexes, and the result is an array
        /// of AxisStatus.
        /// </summary>
        KsReturn<AxisStatus[]> GetAxesStatus(int[] Indexes);

        KsReturn<McStateDirection> GetAxisMotionState(int Index);

        KsReturn<McAxisInfo> GetAxisInfo(int Index);

        /// <summary>
        /// Axis errors come back as a ushort, the same type as IAxis.Error, while GetGroupError
        /// wraps a KsError.
        /// </summary>
        KsReturn<ushort> GetAxisError(int Index);

        KsCommandStatus ResetAxis(int Index);

        /// <summary>
        /// Enable switches power, and the two direction flags allow or block motion in the positive
        /// and negative direction on their own.
        /// </summary>
        KsCommandStatus PowerAxis(int Index, bool Enable, bool EnablePositiveDirection, bool EnableNegativeDirection);

        /// <summary>
        /// The generic KsCommandStatus&lt;double&gt; carries a double result; WindowOnly limits the
        /// probe to the span from firstPosition to lastPosition.
        /// </summary>
        KsCommandStatus<double> SetAxisTouchProbe(int Index, McProbeTrigger TriggerInput, bool WindowOnly, double firstPosition, double lastPosition);

        /// <summary>
        /// Switches, outputs and tracks are passed as parallel arrays, EnableMask is a uint bit
        /// mask, and ValueSource chooses which axis value drives the switching.
        /// </summary>
        KsCommandStatus SetAxisCamSwitch(int Index, McCamSwitch[] Switches, McOutput[] Outputs, McTrack[] Tracks, uint EnableMask, McSource ValueSource);

        /// <summary>
        /// Interval and Duration are each read through their own McLengthType, so each can use a
        /// different kind of length from StartPosition onward.
        /// </summary>
        KsCommandStatus SetAxisCyclicSwitch(int Index, McOutput Output, double StartPosition, McCamSwitch CyclicSwitch, McLengthType IntervalType, double Interval, McLengthType DurationType, double Duration, McSource ValueSource);

        KsError ReleaseAxis(int Index);

        /// <summary>
        /// Takes no axis index: the target command is given by the KsCommandStatus from the call
        /// that started it, and its new position and profile values replace the old ones.
        /// </summary>
        KsCommandStatus UpdateCommand(double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, KsCommandStatus Status);

        /// <summary>
        /// Homing takes a target Position and a full profile including EndVelocity, together with a
        /// direction and an McHomingMode.
        /// </summary>
        KsCommandStatus HomeAxis(int Index, double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McHomingMode HomingMode);

        /// <summary>
        /// StopAxis takes no buffer mode, while HaltAxis takes an McBufferMode, so only a halt can
        /// be queued behind other motion.
        /// </summary>
        KsCommandStatus StopAxis(int Index, double Deceleration, double Jerk);

        KsCommandStatus HaltAxis(int Index, double Deceleration, double Jerk, McBufferMode BufferMode);

        /// <summary>
        /// Absolute moves take a target Position and an McDirection, while the relative and
        /// additive forms take a Distance and no direction; each of these four moves takes a buffer
        /// mode.
        /// </summary>
        KsCommandStatus MoveAxisAbsolute(int Index, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McDirection Direction, McBufferMode BufferMode);

        KsCommandStatus MoveAxisRelative(int Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McBufferMode BufferMode);

        KsCommandStatus MoveAxisAdditive(int Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McBufferMode BufferMode);

        KsCommandStatus MoveAxisVelocity(int Index, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McDirection Direction, McBufferMode BufferMode);

        /// <summary>
        /// Jog and inch take no buffer mode; inch adds a Distance to the jog parameters.
        /// </summary>
        KsCommandStatus JogAxis(int Index, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction);

        KsCommandStatus InchAxis(int Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction);

        /// <summary>
        /// Starts a test on the axis with the given Amplitude and returns a command status.
        /// </summary>
        KsCommandStatus TestAxis(int Index, double Amplitude);

        /// <summary>
        /// Waits for the trigger at TriggerIndex, with the buffer mode controlling how the wait
        /// lines up with other commands.
        /// </summary>
        KsCommandStatus AxisWaitForTrigger(int Index, int TriggerIndex, McBufferMode BufferMode);

        /// <summary>
        /// The simulate calls take the same arguments as the matching moves, without a buffer mode,
        /// and return an McMoveDuration instead of starting motion.
        /// </summary>
        KsReturn<McMoveDuration> SimulateAxisAbsolute(int Index, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McDirection Direction);

        KsReturn<McMoveDuration> SimulateAxisRelative(int Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk);

        /// <summary>
        /// Continuous moves add an EndVelocity, the speed the axis keeps at the end of the move
        /// instead of stopping.
        /// </summary>
        KsCommandStatus MoveAxisContinuousAbsolute(int Index, double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk,
            McDirection Direction, McBufferMode BufferMode);

        KsCommandStatus MoveAxisContinuousRelative(int Index, double Distance, double Velocity, double EndVelocity, double Acceleration,
            double Deceleration, double Jerk, McBufferMode BufferMode);

        /// <summary>
        /// Cam tables are stored by index, and SetAxisCam selects one through its Cam argument.
        /// </summary>
        KsReturn<McCamTable> GetCamTable(int Index);

        KsCommandStatus SetCamTable(int Index, McCamTable Table);

        /// <summary>
        /// Couples the Slave axis to the Master through the cam table numbered Cam, with offsets
        /// and scaling for each side; StartMode and StartParameter decide when the coupling begins.
        /// </summary>
        KsCommandStatus SetAxisCam(int Master, int Slave, bool Permanent, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling, McCamStartMode StartMode,
            double StartParameter, McSource MasterValueSource, int Cam, McBufferMode BufferMode);

        KsReturn<McCamInfo> GetAxisCamInfo(int Index);

        KsReturn<McCamInfo> SimulateAxisCam(int Index, double MasterPosition, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling);

        /// <summary>
        /// Gearing couples Slave to Master by Ratio, and acceleration, deceleration and jerk shape
        /// how the slave reaches that ratio.
        /// </summary>
        KsCommandStatus SetAxisGear(int Master, int Slave, bool Permanent, double Ratio, McSource MasterValueSource, double Acceleration,
            double Deceleration, double Jerk, McBufferMode BufferMode);

        /// <summary>
        /// The in-position form adds sync positions for both axes, an McSyncMode, and the master
        /// distance over which synchronization starts.
        /// </summary>
        KsCommandStatus SetAxisGearInPos(int Master, int Slave, bool Permanent, double Ratio, McSource MasterValueSource, double MasterSyncPosition,
            double SlaveSyncPosition, McSyncMode SyncMode, double MasterStartDistance, double Velocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode);

        /// <summary>
        /// Index is the group, AxisIndex the axis, and IndexInGroup the slot it takes; removal goes
        /// by slot, not by axis index.
        /// </summary>
        KsError AddAxisToGroup(int Index, int AxisIndex, int IndexInGroup);

        KsError RemoveAxisFromGroup(int Index, int IndexInGroup);

        KsError UngroupAllAxes(int Index);

        /// <summary>
        /// Returns an int for the slot IndexInGroup, read in the given coordinate system.
        /// </summary>
        KsReturn<int> GetGroupConfiguration(int Index, int IndexInGroup, McCoordSystem  CoordSystem);

        /// <summary>
        /// Position comes back as a plain array, while velocity and acceleration come back as
        /// McGroupValue.
        /// </summary>
        KsReturn<double[]> GetGroupPosition(int Index, McCoordSystem CoordSystem, McSource Source);

        KsReturn<McGroupValue> GetGroupVelocity(int Index, McCoordSystem CoordSystem, McSource Source);

        KsReturn<McGroupValue> GetGroupAcceleration(int Index, McCoordSystem CoordSystem, McSource Source);

        /// <summary>
        /// Setting a kinematic transform takes an ExecutionMode and returns a command status, while
        /// reading it back is an immediate query.
        /// </summary>
        KsCommandStatus SetKinTransform(int Index, McKinRef KinTransform, McExecutionMode ExecutionMode);

        KsReturn<McKinRef> GetKinTransform(int Index);

        /// <summary>
        /// Takes three translations and three rotation angles, applied according to ExecutionMode.
        /// </summary>
        KsCommandStatus SetCartesianTransform(int Index, double TransX, double TransY, double TransZ, double RotAngle1, double RotAngle2, double RotAngle3,
            McExecutionMode ExecutionMode);

        KsReturn<McCartTransParams> GetCartesianTransform(int Index);

        /// <summary>
        /// Group parameters follow the same pattern as axis parameters: an immediate read, and a
        /// write that returns a command status.
        /// </summary>
        KsReturn<double> GetGroupParameter(int Index, McGroupParameter ParameterNumber);

        KsCommandStatus SetGroupParameter(int Index, McGroupParameter ParameterNumber, double Value, McExecutionMode ExecutionMode);

        /// <summary>
        /// Enabling and disabling a group each return a KsError at once.
        /// </summary>
        KsError EnableGroup(int Index);

        KsError DisableGroup(int Index);

        /// <summary>
        /// Position is one value per coordinate in CoordSystem, and Relative chooses whether it
        /// shifts the current position or replaces it.
        /// </summary>
        KsCommandStatus SetGroupPositionOffset(int Index, double[] Position, bool Relative, McCoordSystem CoordSystem, McExecutionMode ExecutionMode);

        KsError SetGroupMotionProfileOverride(int Index, double VelocityFactor, double AccelerationFactor, double JerkFactor);

        /// <summary>
        /// Resetting a group returns a command status, and GetGroupsStatus reads several groups at
        /// once from an index array.
        /// </summary>
        KsCommandStatus ResetGroup(int Index);

        KsReturn<GroupStatus[]> GetGroupsStatus(int[] Indexes);

        KsReturn<GroupState> GetGroupState(int Index);

        KsReturn<KsError> GetGroupError(int Index);

        /// <summary>
        /// As with axes, only the group halt takes a buffer mode.
        /// </summary>
        KsCommandStatus StopGroup(int Index, double Deceleration, double Jerk);

        KsCommandStatus HaltGroup(int Index, double Deceleration, double Jerk, McBufferMode BufferMode);


        /// <summary>
        /// Group jog takes a velocity array with scalar acceleration, deceleration and jerk; inch
        /// adds a distance array and also takes velocity as an array.
        /// </summary>
        KsCommandStatus JogGroup(int Index, double[] Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem);

        KsCommandStatus InchGroup(int Index, double[] Distance, double[] Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem);

        /// <summary>
        /// Direct moves scale motion by ratios instead of absolute values; like the linear,
        /// circular and helical moves, they end with a buffer mode, a transition mode and its
        /// parameter array.
        /// </summary>
        KsCommandStatus MoveDirectAbsolute(int Index, double[] Position, double VelRatio, double AccRatio, double DecRatio, double JerkRatio,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter);

        KsCommandStatus MoveDirectRelative(int Index, double[] Distance, double VelRatio, double AccRation, double DecRatio, double JerkRatio,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter);

        /// <summary>
        /// Linear moves take an absolute position or a relative or additive distance, and a single
        /// path velocity with its profile.
        /// </summary>
        KsCommandStatus MoveLinearAbsolute(int Index, double[] Position, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter);

        KsCommandStatus MoveLinearRelative(int Index, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter);

        KsCommandStatus MoveLinearAdditive(int Index, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter);


        /// <summary>
        /// CircMode says how AuxPoint is read, EndPoint ends the arc, and PathChoice picks between
        /// the possible arcs.
        /// </summary>
        KsCommandStatus MoveCircularAbsolute(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice,
             double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode,
             McTransitionMode TransitionMode, double[] TransitionParameter);

        KsCommandStatus MoveCircularRelative(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice,
            double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode,
            McTransitionMode TransitionMode, double[] TransitionParameter);

        KsCommandStatus MoveCircularAdditive(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice,
            double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode,
            McTransitionMode TransitionMode, double[] TransitionParameter);

        /// <summary>
        /// Helical moves take the circular arguments plus Depth and Pitch.
        /// </summary>
        KsCommandStatus MoveHelicalAbsolute(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice,
            double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode,
            McTransitionMode TransitionMode, double[] TransitionParameter);

        KsCommandStatus MoveHelicalRelative(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, 
            double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem,
            McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter);

        KsCommandStatus MoveHelicalAdditive(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice,
            double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, 
            McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter);


        /// <summary>
        /// The switches apply along the path of the command given by MotionCommand; SwitchLength
        /// and TrackLength give the counts used with the Switches and the Outputs and Tracks
        /// arrays.
        /// </summary>
        KsCommandStatus SetGroupPathCamSwitch(int Index, KsCommandStatus MotionCommand, int SwitchLength, McCamSwitch[] Switches,
            int TrackLength, McOutput[] Outputs, McTrack[] Tracks, uint EnableMask);

        /// <summary>
        /// The group form of the axis trigger wait; it takes a trigger index and a buffer mode.
        /// </summary>
        KsCommandStatus GroupWaitForTrigger(int Index, int TriggerIndex, McBufferMode BufferMode);
    }
}
