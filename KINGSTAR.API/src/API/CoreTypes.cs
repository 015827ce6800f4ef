using System;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// This class contains subsystem state information.
    /// </summary>
    public class SubsystemStatusEx
    {
        /// <summary>
        /// Current state
        /// </summary>
        public EthercatState State;
        /// <summary>
        /// State requested using KsSetState
        /// </summary>
        public EthercatState RequestedState;

        /// <summary>
        /// Number of ethercat slaves
        /// </summary>
        public int SlaveCount;
        /// <summary>
        /// Number of KsIO objects
        /// </summary>
        public int IOCount;
        /// <summary>
        /// Number of KsHoming and KsMotionProfile objects
        /// </summary>
        public int AxesCount;
        /// <summary>
        /// Not used
        /// </summary>
        public int GroupCount;
        /// <summary>
        /// Not used
        /// </summary>
        public int CamCount;

        /// <summary>
        /// Subsystem Timestamp
        /// </summary>
        public ulong SubsystemConfigurationStamp;

        /// <summary>
        /// Ethercat states for each KsSlave object
        /// </summary>
        public EthercatState[] SlaveStates;
        /// <summary>
        /// Ethercat states for each KsIO object
        /// </summary>
        public EthercatState[] IOStates;
        /// <summary>
        /// Axis states for each KsHoming and KsMotionProfile object
        /// </summary>
        public AxisState[] AxesStates;
        /// <summary>
        /// Group states for each group (not used)
        /// </summary>
        public GroupState[] GroupStates;
        /// <summary>
        /// Cam states for each Cam (not used)
        /// </summary>
        public bool[] CamStates;
        /// <summary>
        /// Per-object configuration stamps. The arrays are kept as separate fields, and nothing in
        /// this class ties their lengths to the matching count fields.
        /// </summary>
        public ulong[] SlaveConfigurationStamps;
        public ulong[] IOConfigurationStamps;
        public ulong[] AxesConfigurationStamps;
        public ulong[] GroupConfigurationStamps;
        public ulong[] CamConfigurationStamps;
    }

    /// <summary>
    /// This class is used to describe a user variable.
    /// </summary>
    public class UserVariable
    {
        //Note: while Index was 1 less before it was incremented and decremented 
        //in the KSAPI constructor of UserVariable. We have eliminated the need 
        //to increment and decrement this.
        /// <summary>
        /// The Id (index) of the variable.
        /// </summary>
        public ulong Id { get; set; }
        /// <summary>
        /// The Id (index) as an int.  This interfrace 
        /// is designed to primarily support 32 bit integers,
        /// but due to naming collision with pre-SKAPI MC_Dword it 
        /// now supports 64 bit integers.
        /// </summary>
        public int Index { get { return (int)Id; } }

        //Note: Name is a required field that is not verified
        //by the constructor at this time. We know that it
        //should not be null.
        /// <summary>
        /// The name used to address the variable.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The data type of the variable.
        /// </summary>
        public KsLogDataType Type { get; set; }

        /// <summary>
        /// Set by KINGSTAR based on where the variable is defined in RTSS memory.
        /// </summary>
        internal int Offset { get; set; } // Offset in memory
    }


    #region McAxisInfo
    /// <summary>
    /// Whether an axis is homed or not.
    /// </summary>
    public class McAxisInfo
    {
        //Purpose: To implement an interface used to pass
        //status information indicating whether an axis
        //has been homed or not.

        /// <summary>
        /// Value is set to 1 if a cleared limit deceleration phase is active. 
        /// Value is set to 0 if the limit has not been reached.
        /// </summary> 
        public bool HomeAbsSwitch { get; internal set; }
        /// <summary>
        /// Value is set to 1 if a cleared limit deceleration phase in positive direction is active. 
        /// Value is set to 0 if the limit has not been reached.
        /// </summary>
        public bool LimitSwitchPos { get; internal set; }
        /// <summary>
        /// Value is set to 1 if a cleared limit deceleration phase in negative direction is active. 
        /// Value is set to 0 if the limit has not been reached.
        /// </summary>
        public bool LimitSwitchNeg { get; internal set; }
        /// <summary>
        /// Value is set to 1 if axis is in simulation mode. 
        /// Value is set to 0 if axis is in normal mode.
        /// </summary>
        public bool Simulation { get; internal set; }
        /// <summary>
        /// Value is set to 1 if the power stage can not be switched on because of a problem in the communication 
        /// with the hardware. 
        /// Value is set to 0 if no problem in communication with hardware identified.
        /// </summary>
        public bool CommunicationReady { get; internal set; }
        /// <summary>
        /// Value is set to 1 if the power stage can be switched on for control.
        /// Value is set to 0 if the power stage can NOT be switched on at this point in time.
        /// </summary>
        public bool ReadyForPowerOn { get; internal set; }
        /// <summary>
        /// Value is set to 1 if the power stage is already switched on and it is possible to command movements.
        /// Value is set to 0 if the power stage is switched of and no movements can be commanded.
        /// </summary>
        public bool PowerOn { get; internal set; }
        /// <summary>
        /// Value is set to 1 if the axis has been homed.
        /// Value is set to 0 if the axis has not been homed.
        /// </summary>
        public bool IsHomed { get; internal set; }
        /// <summary>
        /// Value is set to 1 if the axis is in warning.
        /// Value is set to 0 if the axis is NOT in warning.
        /// Note: The warning is also set as a result of a detected error.
        /// If the PLC_InfoList target function is used to read out the warning the bit will be set independant of an error.
        /// If the PLC_ErrInfoList function is used to read out the warning then a detected error will have higher priority and the returned information will correspond to the the error.
        /// </summary>
        public bool AxisWarning { get; internal set; }
    }
    #endregion


    #region McStateDirection

    /// <summary>
    /// This class represents the state and direction of an axis.
    /// </summary>
    public class McStateDirection
    {
        /// <summary>
        /// State and Direction are only set inside this library.
        /// </summary>
        public McMotionState State { get; internal set; }
        public McDirection Direction { get; internal set; }
    }
    #endregion

    #region KsCommandStatus
    /// <summary>
    /// This class is used to return status about
    /// the exeuction of a KSAPI Command including 
    /// the return value and error code.
    /// </summary>

    public class KsCommandStatus
    {
        /// <summary>
        /// Identifier of the command this status belongs to. It is 0 after SetError and in the
        /// parameterless constructor.
        /// </summary>
        public ulong Handle { get; internal set; }
        /// <summary>
        /// Length of the command's return value as reported in the status record. It is 0 in every
        /// status built locally.
        /// </summary>
        public int ValueLength { get; internal set; }
        /// <summary>
        /// Raw int from the In Sync slot. InSync is derived from it and is true only when this
        /// value equals 1.
        /// </summary>
        public int InSyncLatch { get; internal set; }
        public bool Done { get; internal set; }
        public bool InSync { get; internal set; }
        public bool InVelocity { get; internal set; }
        public bool Busy { get; internal set; }
        public bool Active { get; internal set; }
        public bool CommandAborted { get; internal set; }
        public bool Error { get; internal set; }
        public KsError ErrorId { get; internal set; }
        internal KsCommandStatus(Stream Memory, int Offset)
        {
            // Reads a fixed-layout status record that starts at Offset. Handle is the 8 bytes at
            // Offset+0; ValueLength sits at Offset+16, past a second 8-byte field this class does
            // not read. The flags follow as 4-byte ints from Offset+20 to Offset+48.
            byte[] Arr = new byte[sizeof(ulong)];
            //Command Id
            Memory.Seek(Offset, SeekOrigin.Begin);
            // The return value of Read is ignored. A short read leaves stale bytes from the
            // previous field in Arr, and they are decoded as if current.
            Memory.Read(Arr, 0, sizeof(ulong));
            Handle = BitConverter.ToUInt64(Arr, 0);
            //Value Size
            Memory.Seek(Offset + 2 * sizeof(ulong), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            ValueLength = BitConverter.ToInt32(Arr, 0);
            //Done
            Memory.Seek(Offset + 5 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            // Only an int equal to exactly 1 reads as true. Any other nonzero value, such as 2 or
            // -1, reads as false.
            Done = BitConverter.ToInt32(Arr, 0) == 1;
            //In Sync
            Memory.Seek(Offset + 6 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            // The raw int is kept in InSyncLatch, and InSync is true only when that raw value is
            // 1.
            InSyncLatch = BitConverter.ToInt32(Arr, 0);
            InSync = BitConverter.ToInt32(Arr, 0) == 1;
            //In Velocity
            Memory.Seek(Offset + 7 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            InVelocity = BitConverter.ToInt32(Arr, 0) == 1;
            //Busy
            Memory.Seek(Offset + 8 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            Busy = BitConverter.ToInt32(Arr, 0) == 1;
            //Active
            Memory.Seek(Offset + 9 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            Active = BitConverter.ToInt32(Arr, 0) == 1;
            //CommandAborted
            Memory.Seek(Offset + 10 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            CommandAborted = BitConverter.ToInt32(Arr, 0) == 1;
            //Error
            Memory.Seek(Offset + 11 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            Error = BitConverter.ToInt32(Arr, 0) == 1;
            //Error Id
            Memory.Seek(Offset + 12 * sizeof(int), SeekOrigin.Begin);
            Memory.Read(Arr, 0, sizeof(int));
            ErrorId = (KsError)BitConverter.ToInt32(Arr, 0);
        }
        internal KsCommandStatus(byte[] Data)
        {
            // Decodes the same layout as the Stream constructor, with offsets relative to the
            // start of Data: Handle at 0, ValueLength at 16, Done at 20, and so on up to ErrorId
            // at 48. Data must hold at least 52 bytes, or BitConverter throws.
            Handle = BitConverter.ToUInt64(Data, 0);
            ValueLength = BitConverter.ToInt32(Data, 2 * sizeof(ulong));
            Done = BitConverter.ToInt32(Data, 5 * sizeof(int)) == 1;
            InSyncLatch = BitConverter.ToInt32(Data, 6 * sizeof(int));
            InSync = InSyncLatch == 1;
            InVelocity = BitConverter.ToInt32(Data, 7 * sizeof(int)) == 1;
            Busy = BitConverter.ToInt32(Data, 8 * sizeof(int)) == 1;
            Active = BitConverter.ToInt32(Data, 9 * sizeof(int)) == 1;
            CommandAborted = BitConverter.ToInt32(Data, 10 * sizeof(int)) == 1;
            Error = BitConverter.ToInt32(Data, 11 * sizeof(int)) == 1;
            // The int is cast straight to KsError. Values with no matching member pass through
            // unchanged rather than failing.
            ErrorId = (KsError)BitConverter.ToInt32(Data, 12 * sizeof(int));
        }
        /// <summary>
        /// Status that reports a result immediately. See SetError for how the code maps onto Done
        /// and Error.
        /// </summary>
        internal KsCommandStatus(KsError error)
        {
            SetError(error);
        }
        /// <summary>
        /// Marks the status as failed but keeps Handle, so the caller can still match the result to
        /// its command. Returns this so the call can be chained. CommandAborted is left as it was.
        /// </summary>
        internal KsCommandStatus Failed(KsError error)
        {
            ValueLength = 0;
            Done = false;
            InSync = false;
            InVelocity = false;
            InSyncLatch = 0;
            Busy = false;
            Active = false;
            Error = true;
            ErrorId = error;
            return this;
        }
        /// <summary>
        /// Status for a command that has just been issued under the given handle: Busy is true and
        /// every completion flag is false.
        /// </summary>
        internal KsCommandStatus(ulong handle)
        {
            Handle = handle;
            ValueLength = 0;
            Done = false;
            InSync = false;
            InSyncLatch = 0;
            InVelocity = false;
            Busy = true;
            Active = false;
            Error = false;
            ErrorId = KsError.errNoError;
        }
        /// <summary>
        /// Neutral status with handle 0 and no flag set. Unlike SetError(errNoError), this does not
        /// mark Done.
        /// </summary>
        internal KsCommandStatus()
        {
            Handle = 0;
            ValueLength = 0;
            Done = false;
            InSync = false;
            InSyncLatch = 0;
            InVelocity = false;
            Busy = false;
            Active = false;
            Error = false;
            ErrorId = KsError.errNoError;
        }
        /// <summary>
        /// Sets every field exactly as given. No consistency between the flags is enforced, so for
        /// example Done and Busy may both be true.
        /// </summary>
        public KsCommandStatus(ulong handle, int valueLength, int inSyncLatch, bool done, bool inSync, bool inVelocity, bool busy, bool active, bool commandAborted, bool error, KsError errorId)
        {
            this.Handle = handle;
            this.ValueLength = valueLength;
            this.InSyncLatch = inSyncLatch;
            this.Done = done;
            this.InSync = inSync;
            this.InVelocity = inVelocity;
            this.Busy = busy;
            this.Active = active;
            this.CommandAborted = commandAborted;
            this.Error = error;
            this.ErrorId = errorId;
        }
        /// <summary>
        /// Resets every field, Handle included, and then marks the status as finished. errNoError
        /// gives Done=true and Error=false, while any other code gives Done=false and Error=true.
        /// CommandAborted is not reset here.
        /// </summary>
        internal void SetError(KsError error)
        {
            Handle = 0;
            ValueLength = 0;
            Done = false;
            InSync = false;
            InSyncLatch = 0;
            InVelocity = false;
            Busy = false;
            Active = false;
            Error = false;
            if (error == KsError.errNoError)
                Done = true;
            else
                Error = true;
            ErrorId = error;
        }
    }
    /// <summary>
    /// This class combines the attributes of the KsCommandStatus class (same ones outlined at KSAPI) with a generic value 
    /// returned by methods that have a return value. Use the Value to hold the return value of the method.
    /// The Value generic defines the type that is being returned. The Done, Error, and Busy are helper output parameters
    /// that help the user understand what happens with the method once it is process, since KSAPI commands take time to process the command.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class KsCommandStatus<T> : KsCommandStatus
    {
        /// <summary>
        /// Holds the command's return value. It stays default(T) when the status is decoded from
        /// memory or built from an error code.
        /// </summary>
        public T Value { get; internal set; }

        internal KsCommandStatus(Stream Memory, int Offset) : base(Memory, Offset) { }
        internal KsCommandStatus(byte[] Data) : base(Data) { }
        internal KsCommandStatus(KsError error) : base(error) { }
        /// <summary>
        /// Copies every base field except Value, which keeps the default of T until it is assigned.
        /// </summary>
        internal KsCommandStatus(KsCommandStatus status)
        {
            this.Handle = status.Handle;
            this.ValueLength = status.ValueLength;
            this.Done = status.Done;
            this.InSync = status.InSync;
            this.InSyncLatch = status.InSyncLatch;
            this.InVelocity = status.InVelocity;
            this.Busy = status.Busy;
            this.Active = status.Active;
            this.CommandAborted = status.CommandAborted;
            this.Error = status.Error;
            this.ErrorId = status.ErrorId;
        }

        public KsCommandStatus(ulong handle, int valueLength, int inSyncLatch, bool done, bool inSync, bool inVelocity, bool busy, bool active, bool commandAborted, bool error, KsError errorId, T value) : base(handle, valueLength, inSyncLatch, done, inSync, inVelocity, busy, active, commandAborted, error, errorId)
        {
            this.Value = value;
        }
    }

    #endregion KsCommandStatus

    #region KsReturn
    /// <summary>
    /// Pairs an error code with a return value, without the progress flags of KsCommandStatus.
    /// </summary>
    public class KsReturn<T>
    {
        public KsError ErrorId { get; }
        public T Value { get; }

        /// <summary>
        /// Value is left as default(T). Callers should check ErrorId before using it.
        /// </summary>
        internal KsReturn(KsError error)
        {
            ErrorId = error;
        }
        internal KsReturn(KsError error, T value)
        {
            ErrorId = error;
            Value = value;
        }
    }

    #endregion KsReturn

    #region McCamTable

    /// <summary>
    /// Cam description. The three position arrays are not checked against one another here, and
    /// they are null until assigned.
    /// </summary>
    public class McCamTable
    {
        public bool MasterAbsolute { get; set; }
        public bool SlaveAbsolute { get; set; }
        public bool Periodic { get; set; }
        public McCamInterpolationType InterpolationType { get; set; }
        /// <summary>
        /// Master and slave positions are separate arrays with no length check between them.
        /// </summary>
        public double[] MasterPositions { get; set; }
        public double[] SlavePositions { get; set; }
        public double[] PointParameters { get; set; }
    }

    #endregion

    #region McGroupValue

    /// <summary>
    /// Values of a group: one path value plus one value per axis, set only inside this library.
    /// </summary>
    public class McGroupValue
    {
        public double PathValue { get; internal set; }
        public double[] AxesValues { get; internal set; }
    }

    #endregion McGroupValue

    #region McVirtualAxis

    /// <summary>
    /// Maps each signal of a virtual axis to a module number and an offset, with an invert flag for
    /// the bit signals. The encoder and target signals also take a length.
    /// </summary>
    public class McVirtualAxis
    {
        public int PowerStatusModule { get; set; }
        public int PowerStatusOffset { get; set; }
        public bool PowerStatusInvert { get; set; }
        public int AlarmModule { get; set; }
        public int AlarmOffset { get; set; }
        public bool AlarmInvert { get; set; }
        public int PowerControlModule { get; set; }
        public int PowerControlOffset { get; set; }
        public bool PowerControlInvert { get; set; }
        public int ResetModule { get; set; }
        public int ResetOffset { get; set; }
        public bool ResetInvert { get; set; }
        public int EncoderModule { get; set; }
        public int EncoderOffset { get; set; }
        public int EncoderLength { get; set; }
        public int TargetPositionModule { get; set; }
        public int TargetPositionOffset { get; set; }
        public int TargetPositionLength { get; set; }
        public int TargetVelocityModule { get; set; }
        public int TargetVelocityOffset { get; set; }
        public int TargetVelocityLength { get; set; }
        public int TargetTorqueModule { get; set; }
        public int TargetTorqueOffset { get; set; }
        public int TargetTorqueLength { get; set; }
    }

    #endregion McVirtualAxis
}
