/*
 * Declares the contracts for axis and axis-group motion commands, access to bus slaves by object
 * index or by AoE, and direct per-axis servo control, plus enums for module, startup and parameter
 * states. The interfaces hold no bodies, so callers depend only on these signatures. IPLCopen
 * methods are void and report through caller-owned ref flags. ISdoObject and IServoAmplifier
 * methods return a ReturnCode and hand data back through ref parameters. Queued commands hand out
 * a QueueIndex through a ref int, and the abort methods take that same int by value.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Every method here returns void and reports through ref variables such as Done, Busy, Active,
    /// CommandAborted, Error and ErrorID. Because these are ref parameters, the caller owns the
    /// variables, passes them in on each call and reads them afterwards; nothing is returned.
    /// </summary>
    public interface IPLCopen
    {
        // Methods
        void AbortCommand(int Index, int QueueIndex, ref bool Done, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// TriggerInput has the same MC_ProbeTrigger type that TouchProbe takes, so the value used
        /// to arm a probe can also be passed here.
        /// </summary>
        void AbortTrigger(int Index, MC_ProbeTrigger TriggerInput, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// IdentInGroup names the slot that AxisIndex takes in group Index. RemoveAxisFromGroup and
        /// GroupReadConfiguration take the same IDENT_IN_GROUP type, so this value is how the axis
        /// is found again later.
        /// </summary>
        void AddAxisToGroup(int Index, int AxisIndex, IDENT_IN_GROUP IdentInGroup, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Master and Slave are axis indexes, not a single Index. Offsets and scalings come in
        /// separate master and slave doubles. InSync and EndOfProfile are outputs on top of the
        /// usual Busy, Active and error flags.
        /// </summary>
        void CamIn(int Master, int Slave, ref int QueueIndex, bool ContinuousUpdate, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling, MC_CamStartMode StartMode, double StartParameter, MC_Source MasterValueSource, int Cam, MC_BufferMode BufferMode, ref bool InSync, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID, ref bool EndOfProfile);
        void CamOut(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// MasterPositions and SlavePositions are two independent lists. Nothing in the signature
        /// ties their counts together.
        /// </summary>
        void CamTableSelect(int Index, MC_CamTable Table, System.Collections.Generic.IList<double> MasterPositions, System.Collections.Generic.IList<double> SlavePositions, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void CommandTest(int Index, ref int QueueIndex, double Amplitude, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Switches, Outputs and Tracks are three separate lists, and EnableMask is a 32-bit uint
        /// alongside them. The call takes no QueueIndex and reports InOperation where other calls
        /// report Done.
        /// </summary>
        void DigitalCamSwitch(int Index, bool Enable, System.Collections.Generic.IList<MC_CamSwitch> Switches, System.Collections.Generic.IList<MC_Output> Outputs, System.Collections.Generic.IList<MC_Track> Tracks, uint EnableMask, MC_Source ValueSource, ref bool InOperation, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// All EC_ parameter methods share one shape: a bool Axis before Index, a ushort
        /// ObjectIndex and a byte SubIndex (a 16-bit index and an 8-bit subindex), then the common
        /// flags. On reads, a ref Value comes last, sized by the method as byte, ushort, uint or
        /// string.
        /// </summary>
        void EC_ReadByteParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID, ref byte Value);
        void EC_ReadDWordParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID, ref uint Value);
        /// <summary>
        /// EC_ReadFile and EC_WriteFile have identical parameter lists, so only the method chosen
        /// sets the direction. Unlike the parameter methods, they take Execute and no QueueIndex.
        /// </summary>
        void EC_ReadFile(bool Axis, int Index, bool Execute, bool Bootstrap, string LocalPath, string FileName, uint Password, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// This is the only EC_ read that takes a Length, because byte, ushort and uint values have
        /// a fixed size while a string's size must be stated. EC_WriteStringParameter has no Length
        /// parameter.
        /// </summary>
        void EC_ReadStringParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, int Length, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID, ref string Value);
        void EC_ReadWordParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID, ref ushort Value);
        void EC_WriteByteParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, byte Value, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void EC_WriteDWordParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, uint Value, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void EC_WriteFile(bool Axis, int Index, bool Execute, bool Bootstrap, string LocalPath, string FileName, uint Password, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void EC_WriteStringParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, string Value, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void EC_WriteWordParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, ushort Value, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// RatioNumerator is a signed int and RatioDenominator an unsigned uint, so only the
        /// numerator can carry a sign. For example, a ratio of -1/2 is passed as RatioNumerator -1
        /// and RatioDenominator 2.
        /// </summary>
        void GearIn(int Master, int Slave, ref int QueueIndex, bool ContinuousUpdate, int RatioNumerator, uint RatioDenominator, MC_Source MasterValueSource, double Acceleration, double Deceleration, double jerk, MC_BufferMode BufferMode, ref bool InGear, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// On top of GearIn's ratio inputs, this adds master and slave sync positions, a SyncMode
        /// and a MasterStartPosition. It reports StartSync in addition to InSync, and it takes no
        /// ContinuousUpdate.
        /// </summary>
        void GearInPos(int Master, int Slave, ref int QueueIndex, int RatioNumerator, uint RatioDenominator, MC_Source MasterValueSource, double MasterSyncPosition, double SlaveSyncPosition, MC_SyncMode SyncMode, double MasterStartPosition, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool StartSync, ref bool InSync, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// GearOut, like CamOut, takes only an axis Index and the common flags, with no QueueIndex
        /// or BufferMode.
        /// </summary>
        void GearOut(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// This is the group form of AbortCommand. QueueIndex is again taken by value, matching the
        /// ref QueueIndex that group motion calls hand back.
        /// </summary>
        void GroupAbortCommand(int Index, int QueueIndex, ref bool Done, ref bool Error, ref ushort ErrorID);
        void GroupDisable(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void GroupEnable(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void GroupHalt(int Index, ref int QueueIndex, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Length is passed beside the Distance and Velocity arrays. The signature does not bind it
        /// to either array's actual size.
        /// </summary>
        void GroupInch(int Index, ref int QueueIndex, bool InchForward, bool InchBackward, int Length, double[] Distance, double[] Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void GroupJog(int Index, ref int QueueIndex, bool JogForward, bool JogBackward, int Length, double[] Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Acceleration is a ref double[], so the callee may replace the array object instead of
        /// filling the one passed in. Read the array variable after the call rather than a
        /// reference saved before it.
        /// </summary>
        void GroupReadActualAcceleration(int Index, bool Enable, MC_CoordSystem CoordSystem, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, int Length, ref double[] Acceleration, ref double PathAcceleration);
        void GroupReadActualPosition(int Index, bool Enable, MC_CoordSystem CoordSystem, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, int Length, ref double[] Position);
        void GroupReadActualVelocity(int Index, bool Enable, MC_CoordSystem CoordSystem, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, int Length, ref double[] Velocity, ref double PathVelocity);
        /// <summary>
        /// This takes an IdentInGroup and returns an AxisIndex through ref, which is the reverse of
        /// the pair of values given to AddAxisToGroup.
        /// </summary>
        void GroupReadConfiguration(int Index, bool Enable, IDENT_IN_GROUP IdentInGroup, MC_CoordSystem CoordSystem, ref int AxisIndex, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// There are two error codes: ErrorID comes with the call's own Error flag, while
        /// GroupErrorID is the value being read.
        /// </summary>
        void GroupReadError(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref ushort GroupErrorID);
        void GroupReadStatus(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool GroupMoving, ref bool GroupHoming, ref bool GroupErrorStop, ref bool GroupStandby, ref bool GroupStopping, ref bool GroupDisabled);
        void GroupReset(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// The three factors are separate doubles for velocity, acceleration and jerk. Enabled is
        /// reported where other calls report Done.
        /// </summary>
        void GroupSetOverride(int Index, bool Enable, double VelFactor, double AccFactor, double JerkFactor, ref bool Enabled, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// A single method covers both absolute and relative setting, chosen by the Relative flag.
        /// ExecutionMode is passed alongside it.
        /// </summary>
        void GroupSetPosition(int Index, ref int QueueIndex, int Length, double[] Position, bool Relative, MC_CoordSystem CoordSystem, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// GroupStop takes Execute, but GroupHalt does not. GroupStop also has no BufferMode and no
        /// Active output.
        /// </summary>
        void GroupStop(int Index, ref int QueueIndex, bool Execute, double Deceleration, double Jerk, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Halt carries a BufferMode and reports Active, which Stop does not.
        /// </summary>
        void Halt(int Index, ref int QueueIndex, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Home takes a Position and a BufferMode, and reports completion through Done rather than
        /// a homed flag.
        /// </summary>
        void Home(int Index, ref int QueueIndex, double Position, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Inch differs from Jog by its Distance input. Both report InVelocity as well as Done.
        /// </summary>
        void Inch(int Index, ref int QueueIndex, bool InchForward, bool InchBackward, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void Jog(int Index, ref int QueueIndex, bool JogForward, bool JogBackward, double Velocity, double Acceleration, double Deceleration, double Jerk, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Log takes no axis Index, so it is not tied to one axis. length accompanies the channels
        /// array, and triggerChannel is an int picking the trigger source among the channels.
        /// </summary>
        void Log(bool execute, int length, MC_LogChannel[] channels, int triggerChannel, double triggerValue, MC_LogTriggerType triggerType, double duration, ref bool done, ref bool busy, ref bool active, ref bool error, ref ushort errorID);
        /// <summary>
        /// MoveAbsolute takes an MC_Direction, while MoveRelative and MoveAdditive do not.
        /// </summary>
        void MoveAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// AuxPoint and EndPoint share one Length. TransitionParameter is a third array that has no
        /// count of its own.
        /// </summary>
        void MoveCircularAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveCircularAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveCircularRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// The continuous moves report InEndVelocity in place of Done, and they take an EndVelocity
        /// alongside Velocity.
        /// </summary>
        void MoveContinuousAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, double Position, double EndVelocity, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool InEndVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveContinuousRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double EndVelocity, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool InEndVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// MoveLinearAbsolute and MoveLinearAbsoluteEx differ only in the Ex form's
        /// ContinuousUpdate parameter. MoveLinearRelative and MoveLinearRelativeEx differ in the
        /// same way.
        /// </summary>
        void MoveLinearAbsolute(int Index, ref int QueueIndex, int Length, double[] Position, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveLinearAbsoluteEx(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Position, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// MoveLinearAdditive takes ContinuousUpdate and has no form without it.
        /// </summary>
        void MoveLinearAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveLinearRelative(int Index, ref int QueueIndex, int Length, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveLinearRelativeEx(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        void MoveRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// MoveVelocity reports InVelocity in place of Done, because it has no end position.
        /// </summary>
        void MoveVelocity(int Index, ref int QueueIndex, bool ContinuousUpdate, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool InVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// Power reports Status and Valid but has no Busy flag. It is also the only call with
        /// separate positive and negative enables.
        /// </summary>
        void Power(int Index, bool Enable, bool EnablePositive, bool EnableNegative, ref bool Status, ref bool Valid, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// The Read methods follow one pattern: an Enable input, a Valid output, the common error
        /// flags, and the value read placed last.
        /// </summary>
        void ReadActualPosition(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref double Position);
        void ReadActualTorque(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref double Torque);
        void ReadActualVelocity(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref double Velocity);
        void ReadAxisError(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref ushort AxisErrorID);
        /// <summary>
        /// Each axis condition is returned in its own ref bool instead of a packed status word.
        /// </summary>
        void ReadAxisInfo(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool HomeAbsSwitch, ref bool LimitSwitchPos, ref bool LimitSwitchNeg, ref bool Simulation, ref bool CommunicationReady, ref bool ReadyForPowerOn, ref bool PowerOn, ref bool IsHomed, ref bool AxisWarning);
        void ReadBoolParameter(int Index, bool Enable, MC_AxisParameter ParameterNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool Value);
        /// <summary>
        /// InputNumber is a plain int, as is OutputNumber in ReadDigitalOutput and
        /// WriteDigitalOutput.
        /// </summary>
        void ReadDigitalInput(int Index, bool Enable, int InputNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool Value);
        void ReadDigitalOutput(int Index, bool Enable, int OutputNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool Value);
        /// <summary>
        /// Source selects which MC_Source the motion state is read from. The five state flags are
        /// separate ref bools.
        /// </summary>
        void ReadMotionState(int Index, bool Enable, MC_Source Source, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool ConstantVelocity, ref bool Accelerating, ref bool Decelerating, ref bool DirectionPositive, ref bool DirectionNegative);
        /// <summary>
        /// ReadParameter and ReadBoolParameter share the MC_AxisParameter type. The method chosen
        /// decides whether the value comes back as a double or a bool.
        /// </summary>
        void ReadParameter(int Index, bool Enable, MC_AxisParameter ParameterNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref double Value);
        /// <summary>
        /// This status read returns eight separate ref bool state flags.
        /// </summary>
        void ReadStatus(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool ErrorStop, ref bool Disabled, ref bool Stopping, ref bool Homing, ref bool StandStill, ref bool DiscreteMotion, ref bool ContinuousMotion, ref bool SynchronizedMotion);
        void RemoveAxisFromGroup(int Index, IDENT_IN_GROUP IdentInGroup, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void Reset(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void SetOverride(int Index, bool Enable, double VelFactor, double AccFactor, double JerkFactor, ref bool Enabled, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// SetPosition takes a QueueIndex by ref and an ExecutionMode, so unlike ReadParameter it
        /// is a queued write.
        /// </summary>
        void SetPosition(int Index, ref int QueueIndex, double Position, bool Relative, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void Stop(int Index, ref int QueueIndex, bool Execute, double Deceleration, double Jerk, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// FirstPosition and LastPosition bound a window that applies when WindowOnly is set. The
        /// captured value comes back in RecordedPosition.
        /// </summary>
        void TouchProbe(int Index, bool Execute, MC_ProbeTrigger TriggerInput, bool WindowOnly, double FirstPosition, double LastPosition, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID, ref double RecordedPosition);
        void UngroupAllAxes(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        /// <summary>
        /// The three writes share one shape: a ref QueueIndex, a value and an MC_ExecutionMode.
        /// They differ only in whether the target is a bool parameter, a digital output or a double
        /// parameter.
        /// </summary>
        void WriteBoolParameter(int Index, ref int QueueIndex, MC_AxisParameter ParameterNumber, bool Value, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void WriteDigitalOutput(int Index, ref int QueueIndex, int OutputNumber, bool Value, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
        void WriteParameter(int Index, ref int QueueIndex, MC_AxisParameter ParameterNumber, double Value, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID);
    }

    /// <summary>
    /// Raw access to slaves: every method returns a ReturnCode, and data moves as byte arrays.
    /// Reads pass the array by ref so the callee can supply it.
    /// </summary>
    public interface ISdoObject
    {
        // Methods
        ReturnCode AoeRead(int SlaveID, int Port, uint IndexGroup, uint IndexOffset, int Length, ref byte[] Value);
        /// <summary>
        /// Watch the parameter order: the read buffer comes before ReadLength, but the write buffer
        /// comes before WriteLength, and the read pair precedes the write pair.
        /// </summary>
        ReturnCode AoeReadWrite(int SlaveID, int Port, uint IndexGroup, uint IndexOffset, ref byte[] ReadValue, int ReadLength, byte[] WriteValue, int WriteLength);
        /// <summary>
        /// ObIndex and ObSubIndex are ints here, while the EC_ methods use ushort and byte. Values
        /// outside 0–65535 or 0–255 are therefore not excluded by the type.
        /// </summary>
        ReturnCode AoeSdoRead(int SlaveID, int Port, int ObIndex, int ObSubIndex, int Length, ref byte[] Value);
        ReturnCode AoeSdoWrite(int SlaveID, int Port, int ObIndex, int ObSubIndex, byte[] Value, int Length);
        ReturnCode AoeWrite(int SlaveID, int Port, uint IndexGroup, uint IndexOffset, byte[] Value, int Length);
        /// <summary>
        /// AoeState and DeviceState are two ushort values sent together with the byte payload.
        /// </summary>
        ReturnCode AoeWriteControl(int SlaveID, int Port, ushort AoeState, ushort DeviceState, byte[] Value, int Length);
        /// <summary>
        /// Read and Write have no Port parameter, unlike the Aoe methods.
        /// </summary>
        ReturnCode Read(int SlaveID, int ObIndex, int ObSubIndex, int Length, ref byte[] Value);
        /// <summary>
        /// Entry is passed by ref, so the caller's value goes in and the callee's result comes back
        /// in the same variable.
        /// </summary>
        ReturnCode ReadEntryDescription(int SlaveID, ref SdoEntryDescription Entry);
        ReturnCode ReadObjectDescription(int SlaveID, ref SdoObjectDescription Object);
        /// <summary>
        /// ListType is an int. Data is a ref ushort[], matching the 16-bit width of an object
        /// index.
        /// </summary>
        ReturnCode ReadODList(int SlaveID, int ListType, ref ushort[] Data);
        /// <summary>
        /// The MAC, IP, subnet, gateway and DNS addresses are each passed as ulong, and dnsName as
        /// a string.
        /// </summary>
        ReturnCode SetEoEIp(int SlaveID, ulong mac, ulong ip, ulong subnet, ulong gateway, ulong dns, string dnsName);
        /// <summary>
        /// Length is passed separately from Value, so the byte count sent is stated explicitly
        /// instead of taken from the array.
        /// </summary>
        ReturnCode Write(int SlaveID, int ObIndex, int ObSubIndex, byte[] Value, int Length);
    }

    /// <summary>
    /// Direct servo control: every method returns a ReturnCode, and most address one axis by int
    /// Index. ConfigParam, ReadParam, Move and ConfigureCount take a list or a count instead.
    /// </summary>
    public interface IServoAmplifier
    {
        // Methods
        ReturnCode AbortHoming(int Index);
        /// <summary>
        /// The four values line up by name with KSParam's HomeAcc, HomeDec, HomingMinVelocity and
        /// HomingMaxVelocity.
        /// </summary>
        ReturnCode ConfigHoming(int Index, double Acc, double Dec, double MinVel, double MaxVel);
        ReturnCode ConfigMotion(int Index, ProfileSettings Settings);
        /// <summary>
        /// One KSParam applies to every axis in Indexes. The signature does not bind the Indexes
        /// and Values counts together.
        /// </summary>
        ReturnCode ConfigParam(KSParam Param, System.Collections.Generic.IList<int> Indexes, System.Collections.Generic.IList<double> Values);
        /// <summary>
        /// Kp, Ki and Kd match KSParam members of the same names.
        /// </summary>
        ReturnCode ConfigPid(int Index, double Kp, double Ki, double Kd, double RgDelay, double RgFactor);
        ReturnCode ConfigTorquePid(int Index, PidSettings Settings);
        /// <summary>
        /// Configure and GetDetails share the Subsystem.SlaveStatus type, one passed in and one
        /// returned through ref.
        /// </summary>
        ReturnCode Configure(int Index, Subsystem.SlaveStatus Details);
        /// <summary>
        /// ConfigureCount takes a Count and no Index.
        /// </summary>
        ReturnCode ConfigureCount(int Count);
        ReturnCode ConfigVelocityPid(int Index, PidSettings Settings);
        ReturnCode DefineAbsolute(int Index, double Target);
        ReturnCode DefineRelative(int Index, double Distance);
        ReturnCode ForceDI(int Index, uint Value);
        /// <summary>
        /// ControlModes is a ref IList, so the callee may hand back a different list instead of
        /// filling the caller's.
        /// </summary>
        ReturnCode GetAvailableControlModes(int Index, ref System.Collections.Generic.IList<ControlMode> ControlModes);
        ReturnCode GetControlMode(int Index, ref ControlMode ControlMode);
        ReturnCode GetCustomInput1(int Index, ref int Value);
        ReturnCode GetCustomInput2(int Index, ref int Value);
        ReturnCode GetDetails(int Index, ref Subsystem.SlaveStatus Details);
        ReturnCode GetHomingStatus(int Index, ref HomingStatus Status);
        ReturnCode GetInternalPosition(int Index, ref double Position);
        ReturnCode GetInterpolation(int Index, ref int Cycle);
        ReturnCode GetMotionStatus(int Index, ref MotionStatus Status);
        ReturnCode GetPosition(int Index, ref double Position);
        ReturnCode GetPositionError(int Index, ref double Error);
        ReturnCode GetSetPosition(int Index, ref double Position);
        ReturnCode GetStatus(int Index, ref ServoStatus Status);
        ReturnCode GetTargetTorque(int Index, ref double Torque);
        ReturnCode GetTargetVelocity(int Index, ref double Velocity);
        ReturnCode GetTorque(int Index, ref double Torque);
        ReturnCode GetTorqueOffset(int Index, ref double Torque);
        ReturnCode GetVelocity(int Index, ref double Velocity);
        /// <summary>
        /// Move takes only a list of axis indexes and carries no target values of its own.
        /// </summary>
        ReturnCode Move(System.Collections.Generic.IList<int> Indexes);
        ReturnCode MoveAbsolute(int Index, double Target);
        ReturnCode MoveJog(int Index, double Velocity);
        ReturnCode MoveRelative(int Index, double Distance);
        ReturnCode QuickStop(int Index);
        /// <summary>
        /// ReadDI and ReadDO return a 32-bit uint. WriteDO and ForceDI take a uint of the same
        /// width.
        /// </summary>
        ReturnCode ReadDI(int Index, ref uint Value);
        ReturnCode ReadDO(int Index, ref uint Value);
        /// <summary>
        /// Values is a ref IList and may be replaced by the callee. One KSParam covers every index
        /// in Indexes.
        /// </summary>
        ReturnCode ReadParam(KSParam Param, System.Collections.Generic.IList<int> Indexes, ref System.Collections.Generic.IList<double> Values);
        ReturnCode RemoveAsSlave(int Index);
        ReturnCode ResetAlarm(int Index);
        ReturnCode Reverse(int Index, bool Active);
        ReturnCode ReverseTorquePolarity(int Index, bool Reverse);
        ReturnCode ServoOff(int Index);
        ReturnCode ServoOn(int Index);
        ReturnCode SetAlias(int Index, int Alias);
        ReturnCode SetAsEcamSlave(int Index, int TableIndex);
        ReturnCode SetControlMode(int Index, ControlMode ControlMode);
        /// <summary>
        /// SetCountsPerUnit and SetInternalCountsPerUnit have the same signature, with a double
        /// numerator and denominator and a Reverse flag.
        /// </summary>
        ReturnCode SetCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse);
        ReturnCode SetCustomOutput1(int Index, int Value);
        ReturnCode SetCustomOutput2(int Index, int Value);
        ReturnCode SetEncoderResolution(int Index, double Resolution);
        /// <summary>
        /// The home, min and max sensor setters address an input by ModuleIndex and BitOffset, with
        /// a ServoSensor flag. The min and max setters add an Invert flag.
        /// </summary>
        ReturnCode SetHomeInput(int Index, bool ServoSensor, int ModuleIndex, int BitOffset);
        ReturnCode SetHomingMode(int Index, HomingMode HomingMode);
        ReturnCode SetInternalCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse);
        ReturnCode SetInternalPos(int Index, double Position);
        ReturnCode SetInterpolation(int Index, int Cycle);
        ReturnCode SetMaxSensor(int Index, bool ServoSensor, int ModuleIndex, int BitOffset, bool Invert);
        ReturnCode SetMinSensor(int Index, bool ServoSensor, int ModuleIndex, int BitOffset, bool Invert);
        ReturnCode SetMotionProfileType(int Index, MotionProfileType Type);
        ReturnCode SetPitch(int Index, double Pitch);
        ReturnCode SetPitchRatio(int Index, double Ratio);
        ReturnCode SetPosition(int Index, double Position);
        ReturnCode SetRealUnits(int Index, bool Active);
        ReturnCode SetStepperFullStep(int Index, StepperFullStep FullStep);
        ReturnCode SetTargetPosition(int Index, double Position);
        ReturnCode SetTorque(int Index, double Torque);
        ReturnCode SetTorqueOffset(int Index, double Torque);
        ReturnCode SetVelocity(int Index, double Velocity);
        ReturnCode SetVirtualAxis(int Index, McVirtualAxis Axis);
        /// <summary>
        /// SimulateAbsolute and SimulateRelative return AccTime, DecTime and Duration through ref
        /// doubles, for a target or a distance respectively.
        /// </summary>
        ReturnCode SimulateAbsolute(int Index, double Target, ref double AccTime, ref double DecTime, ref double Duration);
        ReturnCode SimulateRelative(int Index, double Distance, ref double AccTime, ref double DecTime, ref double Duration);
        /// <summary>
        /// StartHoming takes a Directon value. AbortHoming and GetHomingStatus cover the rest of
        /// the homing cycle.
        /// </summary>
        ReturnCode StartHoming(int Index, Directon Direction);
        ReturnCode Stop(int Index);
        ReturnCode UseInternalPosition(int Index, bool Active);
        ReturnCode WriteDO(int Index, uint Value);
    }

    // Enums
    public enum IoModuleState
    {
        /// <summary>
        /// stateEthercatError is numbered 1, between offline (0) and online (2). A numeric test
        /// such as state &gt; stateOffline is therefore true for both the error and online states;
        /// compare with == stateOnline to mean online only.
        /// </summary>
        stateOffline    = 0,
        stateEthercatError = 1,
        stateOnline     = 2
    }

    /// <summary>
    /// The values run 0 to 18 without gaps in declaration order, so numeric comparisons follow that
    /// order.
    /// </summary>
    public enum KSM_State
    {
        /// <summary>
        /// ksmDisposed is 0 and so is default(KSM_State): an unassigned field reads as disposed.
        /// </summary>
        ksmDisposed     = 0,
        ksmInitialized  = 1,
        ksmCreated      = 2,
        ksmWaitNic      = 3,
        ksmScanBus      = 4,
        ksmLoadTemplate = 5,
        ksmAutoConfig   = 6,
        ksmLoadEni      = 7,
        ksmToInit       = 8,
        ksmToPreOp      = 9,
        ksmScanMdp      = 10,
        ksmInitMemory   = 11,
        ksmStartDc      = 12,
        ksmToSafeOp     = 13,
        ksmSyncDc       = 14,
        ksmToOp         = 15,
        ksmWaitData     = 16,
        /// <summary>
        /// ksmStopping (18) is numbered above ksmStarted (17), so a test such as state &gt;=
        /// ksmStarted also counts the stopping state.
        /// </summary>
        ksmStarted      = 17,
        ksmStopping     = 18
    }

    /// <summary>
    /// There are 43 members numbered 0 through 42 without gaps. ConfigParam and ReadParam take one
    /// of them for a whole list of axes.
    /// </summary>
    public enum KSParam
    {
        /// <summary>
        /// Position is 0, so default(KSParam) is Position.
        /// </summary>
        Position        = 0,
        InternalPosition = 1,
        Velocity        = 2,
        Torque          = 3,
        PositionError   = 4,
        TargetPosition  = 5,
        TargetVelocity  = 6,
        TorqueOffset    = 7,
        Status          = 8,
        ControlMode     = 9,
        MotionMode      = 10,
        AccJerk         = 11,
        Acceleration    = 12,
        DecJerk         = 13,
        Deceleration    = 14,
        MinVelocity     = 15,
        MaxVelocity     = 16,
        VelocityRatio   = 17,
        EllipseScale    = 18,
        /// <summary>
        /// Kp, Ki and Kd share their names with the gains ConfigPid takes.
        /// </summary>
        Kp              = 19,
        Ki              = 20,
        Kd              = 21,
        Kff             = 22,
        LowTrigger      = 23,
        LowKp           = 24,
        MinError        = 25,
        MaxError        = 26,
        MaxIntegralError = 27,
        MinLimit        = 28,
        MaxLimit        = 29,
        /// <summary>
        /// These four homing entries match ConfigHoming's Acc, Dec, MinVel and MaxVel by name.
        /// </summary>
        HomeAcc         = 30,
        HomeDec         = 31,
        HomingMinVelocity = 32,
        HomingMaxVelocity = 33,
        JogVelocity     = 34,
        IOCtrlVelocity  = 35,
        EcamTable       = 36,
        GantryMaster    = 37,
        AutoTuneMinPos  = 38,
        AutoTuneMaxPos  = 39,
        Kgantry         = 40,
        GantryOffset    = 41,
        /// <summary>
        /// Delay is the highest value at 42. Casting an int outside 0–42 to KSParam still compiles
        /// and yields an unnamed value.
        /// </summary>
        Delay           = 42
    }
}
