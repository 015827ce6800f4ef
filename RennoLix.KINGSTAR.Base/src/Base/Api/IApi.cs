/*
 * Declares, as two interfaces, the contract through which managed code drives an EtherCAT
 * subsystem. IApiBase holds settings, configuration building and lifecycle calls. IApi extends it
 * with logging, heartbeat, slave, I/O, axis, mailbox, memory, debug, user-variable and trigger
 * calls. Results come back in one of three shapes: a bare KsError, a KsReturn<T> that wraps a
 * value, or a KsCommandStatus (optionally typed by payload). The command functions can later wait
 * on, poll or abort that status. Only signatures appear here, so any behaviour, call order or
 * range check lives in the implementing classes.
 */
namespace RennoLix.KINGSTAR.Base.Api
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Threading.Tasks;

    /// <summary>
    /// The part of the API that every client (local or remote) shares: subsystem management,
    /// configuration before start and the subsystem lifecycle.
    /// </summary>
    public interface IApiBase
    {
        #region Subsystem Management Functions

        /// <summary>
        /// The running flag comes back inside a KsReturn wrapper rather than as a bare bool.
        /// </summary>
        KsReturn<bool> SubsystemIsRunning();

        KsError SetCycleTime(double Cycle);

        /// <summary>
        /// Each of these setters takes one Active flag and reports only a KsError; none returns the
        /// previous setting, so code that must restore a value has to track it itself.
        /// </summary>
        KsError EnableServerLog(bool Active);

        KsError EnableAutoRestart(bool Active);

        KsError EnableAutoRepair(bool Active);

        KsError EnableAutoConfig(bool Active);

        /// <summary>
        /// ConfigureDc is the one setter here that takes several values at once: the Active flag
        /// plus CheckStatus, MasterShift and a ReferenceIndex, all in a single call.
        /// </summary>
        KsError ConfigureDc(bool Active, bool CheckStatus, bool MasterShift, int ReferenceIndex);

        KsError EnableRedundancy(bool Active);

        KsError EnableHotConnect(bool Active);

        KsError EnableShutdownHandler(bool Active);

        /// <summary>
        /// The status of a KsFeature comes back as a double inside a KsReturn, not as a bool.
        /// </summary>
        KsReturn<double> GetFeatureStatus(KsFeature Feature);

        /// <summary>
        /// Unlike the surrounding setters, the axis access mode is chosen from the KsAccessMode
        /// enumeration instead of a flag.
        /// </summary>
        KsError SetAxisAccessMode(KsAccessMode Mode);

        /// <summary>
        /// The Enable* calls from here to EnableProfilePosition share the single-flag shape; their
        /// names match axis read and write calls further down in IApi, such as actual velocity,
        /// torque, current, second encoder, following error, touch probe, max torque and max
        /// current.
        /// </summary>
        KsError EnableAxisInput(bool Active);

        KsError EnableAxisOutput(bool Active);

        KsError EnableActualVelocity(bool Active);

        KsError EnableActualTorque(bool Active);

        KsError EnableActualCurrent(bool Active);

        KsError EnableSecondEncoder(bool Active);

        KsError EnableTorqueOffset(bool Active);

        KsError EnableSynchronizedControlMode(bool Active);

        KsError EnableFollowingError(bool Active);

        KsError EnableTouchProbe(bool Active);

        KsError EnableMaxTorque(bool Active);

        KsError EnableMaxCurrent(bool Active);

        KsError EnableProfilePosition(bool Active);

        #endregion

        #region Configuration File Generation Functions

        /// <summary>
        /// Module configurations are reached by index. GetConfiguredModuleCount gives how many
        /// there are, and GetModuleConfiguration and RemoveModuleConfiguration address one entry by
        /// ConfigurationIndex.
        /// </summary>
        KsReturn<int> GetConfiguredModuleCount();

        /// <summary>
        /// The AddModuleConfiguration overload is picked at compile time from the static type of
        /// the argument, with one overload each for CanOpenSetting, EcatMdpSetting, IoLinkSetting,
        /// El6695Setting, EsiSetting and SafetySetting.
        /// </summary>
        KsError AddModuleConfiguration(CanOpenSetting Configuration);

        KsError AddModuleConfiguration(EcatMdpSetting Configuration);

        KsError AddModuleConfiguration(IoLinkSetting Configuration);

        KsError AddModuleConfiguration(El6695Setting Configuration);

        KsError AddModuleConfiguration(EsiSetting Configuration);

        KsError AddModuleConfiguration(SafetySetting Configuration);

        KsReturn<ModuleConfiguration> GetModuleConfiguration(int ConfigurationIndex);

        KsError RemoveModuleConfiguration(int ConfigurationIndex);

        /// <summary>
        /// I/O and axis configuration follow the same pattern: a count getter and setter, then a
        /// Configure call that sets one entry by Index, with a SlaveStatus for I/O or an
        /// AxisDetails for an axis.
        /// </summary>
        KsReturn<int> GetConfiguredIoCount();

        KsError SetConfiguredIoCount(int Count);

        KsError ConfigureIo(int Index, SlaveStatus Details);

        KsReturn<int> GetConfiguredAxesCount();

        KsError SetConfiguredAxesCount(int Count);

        KsError ConfigureAxis(int Index, AxisDetails Details);

        #endregion

        #region Subsystem Control Functions

        /// <summary>
        /// CreateAsync takes the same Instance and IdealProcessor and wraps the KsError in a Task,
        /// so awaiting it yields the same kind of result as Create.
        /// </summary>
        KsError Create(int Instance, int IdealProcessor);

        Task<KsError> CreateAsync(int Instance, int IdealProcessor);

        /// <summary>
        /// Destroy and DestroyAsync mirror each other as Create and CreateAsync do; Unlink is a
        /// separate call with no parameters and no async form.
        /// </summary>
        KsError Destroy();

        KsError Unlink();

        Task<KsError> DestroyAsync();

        /// <summary>
        /// Start, StartFromConfiguration, Stop, Restart and RequestState return a KsCommandStatus
        /// instead of a KsError, so their result has the type the untyped WaitForCommand,
        /// GetCommandStatus and AbortCommand overloads accept.
        /// </summary>
        KsCommandStatus Start();

        KsCommandStatus StartFromConfiguration(string Configuration);

        KsCommandStatus Stop();

        KsCommandStatus Restart();

        KsCommandStatus RequestState(EthercatState State);

        /// <summary>
        /// GetStatus and GetStatusEx differ only in the status type they take, SubsystemStatus or
        /// SubsystemStatusEx; both also take a SubsystemDiagnostics and return just a KsError.
        /// </summary>
        KsError GetStatus(SubsystemStatus Status, SubsystemDiagnostics Diagnostics);

        KsError GetStatusEx(SubsystemStatusEx Status, SubsystemDiagnostics Diagnostics);

        /// <summary>
        /// Takes no delegate, unlike RegisterMailboxCallback in IApi, which is handed a
        /// MailboxCallback.
        /// </summary>
        KsError RegisterCallback();

        KsError EnableAliases(bool Active);

        KsReturn<bool> GetAliasesStatus();

        /// <summary>
        /// The DC system time for the given DcCycle comes back as a ulong inside a KsReturn.
        /// </summary>
        KsReturn<ulong> GetDCSystemTime(DcCycle Cycle);

        #endregion
    }

    /// <summary>
    /// KINGSTAR Application Programmable Interface (.NET) as interface.
    /// </summary>
    /// <remarks>
    /// <para>These functions allow managed applications to manage and use the EtherCAT.
    /// Most of these functions are synchronous. Asynchronous calls are used only where it makes sense.</para>
    /// <para>In case of error, the returned value is always guaranteed to be a member of the enumeration <see cref="KsError"/>.
    /// A value of <see cref="KsError.errNoError"/> is a non-errored status.
    /// </para>
    /// </remarks>
    public interface IApi : IApiBase
    {

        #region Logging

        /// <summary>
        /// Besides the channel array, Log takes a TriggerChannel number, a TriggerValue, a
        /// TriggerType and a Duration. Both Log and StopLog return KsCommandStatus&lt;int&gt;,
        /// which the int overloads of the command functions accept.
        /// </summary>
        KsCommandStatus<int> Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration);

        KsCommandStatus<int> StopLog();

        #endregion

        #region Heartbeat Functions

        /// <summary>
        /// The on/off flag and the Timeout are set together in one call, while PulseHeartbeat takes
        /// no arguments at all.
        /// </summary>
        KsError SetHeartbeat(bool Enable, double Timeout);

        KsError PulseHeartbeat();

        #endregion

        #region Slave Functions

        /// <summary>
        /// Slave functions name a slave by SlaveId, while the I/O and axis functions below take an
        /// Index, the same parameter name used by ConfigureIo and ConfigureAxis.
        /// </summary>
        KsCommandStatus RestartSlave(int SlaveId);

        KsCommandStatus RequestSlaveState(int SlaveId, EthercatState State);

        KsReturn<SlaveStatus> GetSlaveById(int Index);

        /// <summary>
        /// Register reads take an Offset and a Length and return the bytes in a
        /// KsCommandStatus&lt;byte[]&gt;; the write takes only an Offset and a byte array, so the
        /// array's length is the only size given.
        /// </summary>
        KsCommandStatus<byte[]> ReadSlaveRegister(int SlaveId, int Offset, int Length);

        KsCommandStatus WriteSlaveRegister(int SlaveId, int Offset, byte[] Data);

        /// <summary>
        /// EEprom access moves one uint per call at an Offset, in both directions;
        /// ReadAllSlaveEEprom and WriteAllSlaveEEprom take a File path instead.
        /// </summary>
        KsCommandStatus<uint> ReadSlaveEEprom(int SlaveId, int Offset);

        KsCommandStatus WriteSlaveEEprom(int SlaveId, int Offset, uint Data);

        KsCommandStatus<ushort> ReadSlaveAlias(int SlaveId);

        KsCommandStatus WriteSlaveAlias(int SlaveId, ushort Alias);

        KsCommandStatus ResetSlaveEsc(int SlaveId);

        KsCommandStatus ReloadSlaveEEprom(int SlaveId);

        KsCommandStatus ReadAllSlaveEEprom(int SlaveId, string File);

        KsCommandStatus WriteAllSlaveEEprom(int SlaveId, string File);

        /// <summary>
        /// Returns a plain KsError rather than a KsCommandStatus, so its result cannot be handed to
        /// WaitForCommand or AbortCommand.
        /// </summary>
        KsError OverrideSlavePdoConfiguration(int SlaveId, int InputLength, int OutputLength);

        #endregion

        #region I/O Functions

        /// <summary>
        /// I/O aliases are ints addressed by I/O Index, whereas ReadSlaveAlias and WriteSlaveAlias
        /// above work with a ushort per SlaveId.
        /// </summary>
        KsReturn<SlaveStatus> GetIOByIndex(int Index);

        KsReturn<int> ReadIOAlias(int Index);

        KsError WriteIOAlias(int Index, int Alias);

        KsError GetIOBuffers(int Index);

        /// <summary>
        /// Output access comes in four widths. Bit takes a BitOffset and a bool, while Byte, Word
        /// and DWord take a ByteOffset with byte, ushort and uint values. Each WriteOutput* has a
        /// ReadOutput* with the same Index and offset parameters.
        /// </summary>
        KsError WriteOutputBit(int Index, int BitOffset, bool Value);

        KsError WriteOutputByte(int Index, int ByteOffset, byte Value);

        KsError WriteOutputWord(int Index, int ByteOffset, ushort Value);

        KsError WriteOutputDWord(int Index, int ByteOffset, uint Value);

        KsReturn<bool> ReadOutputBit(int Index, int BitOffset);

        KsReturn<byte> ReadOutputByte(int Index, int ByteOffset);

        KsReturn<ushort> ReadOutputWord(int Index, int ByteOffset);

        KsReturn<uint> ReadOutputDWord(int Index, int ByteOffset);

        /// <summary>
        /// ForceInput* mirrors WriteOutput* in parameters and widths but works on the input side;
        /// ReadInput* reads the same widths back.
        /// </summary>
        KsError ForceInputBit(int Index, int BitOffset, bool Value);

        KsError ForceInputByte(int Index, int ByteOffset, byte Value);

        KsError ForceInputWord(int Index, int ByteOffset, ushort Value);

        KsError ForceInputDWord(int Index, int ByteOffset, uint Value);

        KsReturn<bool> ReadInputBit(int Index, int BitOffset);

        KsReturn<byte> ReadInputByte(int Index, int ByteOffset);

        KsReturn<ushort> ReadInputWord(int Index, int ByteOffset);

        KsReturn<uint> ReadInputDWord(int Index, int ByteOffset);

        #endregion

        #region Axis Functions

        /// <summary>
        /// Axis reads return fixed types. StatusWord and TouchProbeStatus are ushort; actual
        /// position, velocity, second encoder and following error are int; torque and current are
        /// short; the Mop display is byte; the input and custom words are uint.
        /// </summary>
        KsReturn<AxisDetails> GetAxisByIndex(int Index);

        KsReturn<int> ReadAxisAlias(int Index);

        KsError WriteAxisAlias(int Index, int Alias);

        KsReturn<ushort> ReadAxisStatusWord(int Index);

        KsReturn<int> ReadAxisActualPosition(int Index);

        KsReturn<int> ReadAxisActualVelocity(int Index);

        KsReturn<short> ReadAxisActualTorque(int Index);

        KsReturn<short> ReadAxisActualCurrent(int Index);

        KsReturn<int> ReadAxisSecondEncoder(int Index);

        KsReturn<int> ReadAxisFollowingError(int Index);

        KsReturn<ushort> ReadAxisTouchProbeStatus(int Index);

        KsReturn<byte> ReadAxisMopDisplay(int Index);

        KsReturn<uint> ReadAxisInputs(int Index);

        KsError ForceAxisInputs(int Index, uint Value);

        KsReturn<uint> ReadAxisCustomInput1(int Index);

        KsReturn<uint> ReadAxisCustomInput2(int Index);

        /// <summary>
        /// Axis writes use the same widths as the related reads: ControlWord and TouchProbeControl
        /// are ushort, target position and velocity int, torque-related and max current values
        /// short, Mop byte, outputs and custom outputs uint, and the profile velocity, acceleration
        /// and deceleration int.
        /// </summary>
        KsError WriteAxisControlWord(int Index, ushort Value);

        KsError WriteAxisTargetPosition(int Index, int Value);

        KsError WriteAxisTargetVelocity(int Index, int Value);

        KsError WriteAxisTargetTorque(int Index, short Value);

        KsError WriteAxisTorqueOffset(int Index, short Value);

        KsError WriteAxisMaxTorque(int Index, short Value);

        KsError WriteAxisMaxCurrent(int Index, short Value);

        KsError WriteAxisTouchProbeControl(int Index, ushort Value);

        KsError WriteAxisMop(int Index, byte Value);

        KsReturn<uint> ReadAxisOutputs(int Index);

        KsError WriteAxisOutputs(int Index, uint Value);

        KsError WriteAxisProfileVelocity(int Index, int Value);

        KsError WriteAxisProfileAcceleration(int Index, int Value);

        KsError WriteAxisProfileDeceleration(int Index, int Value);

        KsError WriteAxisCustomOutput1(int Index, uint Value);

        KsError WriteAxisCustomOutput2(int Index, uint Value);

        /// <summary>
        /// From GetAxisBuffers on, the axis set repeats the I/O raw-access pattern per axis Index:
        /// WriteAxisOutput*, ReadAxisOutput*, ForceAxisInput* and ReadAxisInput* in Bit, Byte, Word
        /// and DWord widths.
        /// </summary>
        KsError GetAxisBuffers(int Index);

        KsError WriteAxisOutputBit(int Index, int BitOffset, bool Value);

        KsError WriteAxisOutputByte(int Index, int ByteOffset, byte Value);

        KsError WriteAxisOutputWord(int Index, int ByteOffset, ushort Value);

        KsError WriteAxisOutputDWord(int Index, int ByteOffset, uint Value);

        KsReturn<bool> ReadAxisOutputBit(int Index, int BitOffset);

        KsReturn<byte> ReadAxisOutputByte(int Index, int ByteOffset);

        KsReturn<ushort> ReadAxisOutputWord(int Index, int ByteOffset);

        KsReturn<uint> ReadAxisOutputDWord(int Index, int ByteOffset);

        KsError ForceAxisInputBit(int Index, int BitOffset, bool Value);

        KsError ForceAxisInputByte(int Index, int ByteOffset, byte Value);

        KsError ForceAxisInputWord(int Index, int ByteOffset, ushort Value);

        KsError ForceAxisInputDWord(int Index, int ByteOffset, uint Value);

        KsReturn<bool> ReadAxisInputBit(int Index, int BitOffset);

        KsReturn<byte> ReadAxisInputByte(int Index, int ByteOffset);

        KsReturn<ushort> ReadAxisInputWord(int Index, int ByteOffset);

        KsReturn<uint> ReadAxisInputDWord(int Index, int ByteOffset);

        #endregion

        #region Mailbox Functions

        #region Command Functions

        /// <summary>
        /// There are 13 overloads, one per payload: untyped, byte, ushort, short, uint, int, ulong,
        /// long, double, byte[], ushort[], SdoObjectDescription and SdoEntryDescription. Each
        /// returns a Task of the same status type it is given, after a Timeout with an
        /// AbortOnTimeout flag.
        /// </summary>
        Task<KsCommandStatus> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus Status);
        Task<KsCommandStatus<byte>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte> Status);
        Task<KsCommandStatus<ushort>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort> Status);
        Task<KsCommandStatus<short>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<short> Status);
        Task<KsCommandStatus<uint>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<uint> Status);
        Task<KsCommandStatus<int>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<int> Status);
        Task<KsCommandStatus<ulong>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ulong> Status);
        Task<KsCommandStatus<long>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<long> Status);
        Task<KsCommandStatus<double>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<double> Status);
        Task<KsCommandStatus<byte[]>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte[]> Status);
        Task<KsCommandStatus<ushort[]>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort[]> Status);
        Task<KsCommandStatus<SdoObjectDescription>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoObjectDescription> Status);
        Task<KsCommandStatus<SdoEntryDescription>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoEntryDescription> Status);

        /// <summary>
        /// The synchronous WaitForCommand set, like GetCommandStatus and AbortCommand, covers the
        /// same 13 payload types. Every KsCommandStatus or KsCommandStatus&lt;T&gt; returned by a
        /// method of this interface therefore has a matching overload in each set.
        /// </summary>
        KsCommandStatus WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus Status);
        KsCommandStatus<byte> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte> Status);
        KsCommandStatus<ushort> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort> Status);
        KsCommandStatus<short> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<short> Status);
        KsCommandStatus<uint> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<uint> Status);
        KsCommandStatus<int> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<int> Status);
        KsCommandStatus<ulong> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<ulong> Status);
        KsCommandStatus<long> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<long> Status);
        KsCommandStatus<double> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<double> Status);
        KsCommandStatus<byte[]> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte[]> Status);
        KsCommandStatus<ushort[]> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort[]> Status);
        KsCommandStatus<SdoObjectDescription> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoObjectDescription> Status);
        KsCommandStatus<SdoEntryDescription> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoEntryDescription> Status);

        /// <summary>
        /// Unlike WaitForCommand, GetCommandStatus takes no Timeout and hands back a status of the
        /// same type as the one passed in.
        /// </summary>
        KsCommandStatus GetCommandStatus(KsCommandStatus Status);
        KsCommandStatus<byte> GetCommandStatus(KsCommandStatus<byte> Status);
        KsCommandStatus<ushort> GetCommandStatus(KsCommandStatus<ushort> Status);
        KsCommandStatus<short> GetCommandStatus(KsCommandStatus<short> Status);
        KsCommandStatus<uint> GetCommandStatus(KsCommandStatus<uint> Status);
        KsCommandStatus<int> GetCommandStatus(KsCommandStatus<int> Status);
        KsCommandStatus<ulong> GetCommandStatus(KsCommandStatus<ulong> Status);
        KsCommandStatus<long> GetCommandStatus(KsCommandStatus<long> Status);
        KsCommandStatus<double> GetCommandStatus(KsCommandStatus<double> Status);
        KsCommandStatus<byte[]> GetCommandStatus(KsCommandStatus<byte[]> Status);
        KsCommandStatus<ushort[]> GetCommandStatus(KsCommandStatus<ushort[]> Status);
        KsCommandStatus<SdoObjectDescription> GetCommandStatus(KsCommandStatus<SdoObjectDescription> Status);
        KsCommandStatus<SdoEntryDescription> GetCommandStatus(KsCommandStatus<SdoEntryDescription> Status);

        /// <summary>
        /// This is the only batch form: it takes an array of KsCommandStatus&lt;byte[]&gt; and
        /// returns an array of that type inside a KsReturn, and it exists only for the byte[]
        /// payload.
        /// </summary>
        KsReturn<KsCommandStatus<byte[]>[]> GetCommandsStatus(KsCommandStatus<byte[]>[] Statuses);

        KsCommandStatus AbortCommand(KsCommandStatus Status);
        KsCommandStatus<byte> AbortCommand(KsCommandStatus<byte> Status);
        KsCommandStatus<ushort> AbortCommand(KsCommandStatus<ushort> Status);
        KsCommandStatus<short> AbortCommand(KsCommandStatus<short> Status);
        KsCommandStatus<uint> AbortCommand(KsCommandStatus<uint> Status);
        KsCommandStatus<int> AbortCommand(KsCommandStatus<int> Status);
        KsCommandStatus<ulong> AbortCommand(KsCommandStatus<ulong> Status);
        KsCommandStatus<long> AbortCommand(KsCommandStatus<long> Status);
        KsCommandStatus<double> AbortCommand(KsCommandStatus<double> Status);
        KsCommandStatus<byte[]> AbortCommand(KsCommandStatus<byte[]> Status);
        KsCommandStatus<ushort[]> AbortCommand(KsCommandStatus<ushort[]> Status);
        KsCommandStatus<SdoObjectDescription> AbortCommand(KsCommandStatus<SdoObjectDescription> Status);
        KsCommandStatus<SdoEntryDescription> AbortCommand(KsCommandStatus<SdoEntryDescription> Status);

        #endregion

        KsError RegisterMailboxCallback(MailboxCallback Callback);

        /// <summary>
        /// AoE calls carry a Port besides the SlaveId. Reads give a Length and return
        /// KsCommandStatus&lt;byte[]&gt;, writes pass a byte array and return an untyped status,
        /// and AoeReadWriteCommand does both in one command with ReadLength and WriteValue.
        /// </summary>
        KsCommandStatus<byte[]> AoeReadSdoObject(int SlaveId, int Port, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length);

        KsCommandStatus AoeWriteSdoObject(int SlaveId, int Port, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value);

        KsCommandStatus<byte[]> AoeReadCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, int Length);

        KsCommandStatus AoeWriteCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, byte[] Value);

        KsCommandStatus AoeWriteControlCommand(int SlaveId, int Port, ushort AoeState, ushort DeviceState, byte[] Value);

        KsCommandStatus<byte[]> AoeReadWriteCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, int ReadLength, byte[] WriteValue);

        /// <summary>
        /// CoE SDO access uses ObIndex, ObSubIndex and a CompleteAccess flag, with the same read
        /// and write shape as the AoE SDO calls minus the Port.
        /// </summary>
        KsCommandStatus<byte[]> CoeReadSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length);

        KsCommandStatus CoeWriteSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value);

        /// <summary>
        /// The description calls return typed statuses: ushort[] for the list selected by ListType,
        /// SdoObjectDescription per ObIndex and SdoEntryDescription per ObIndex and ObSubIndex.
        /// </summary>
        KsCommandStatus<ushort[]> CoeReadSdoODList(int SlaveId, int ListType);

        KsCommandStatus<SdoObjectDescription> CoeReadSdoObjectDescription(int SlaveId, int ObIndex);

        KsCommandStatus<SdoEntryDescription> CoeReadSdoEntryDescription(int SlaveId, int ObIndex, int ObSubIndex);

        /// <summary>
        /// Each address is passed as a byte array and the DNS name as a string, all in one command.
        /// </summary>
        KsCommandStatus EoeSetSlaveEoeIp(int SlaveId, byte[] Mac, byte[] Ip, byte[] Subnet, byte[] Gateway, byte[] Dns, string DnsName);

        /// <summary>
        /// FoE has four forms, read or write crossed with buffer or file. Each passes a Name, a
        /// BootState flag and a uint Password, and the file forms add a File path.
        /// </summary>
        KsCommandStatus FoeReadFileToBuffer(int SlaveId, bool BootState, string Name, uint Password);

        KsCommandStatus FoeReadFileToFile(int SlaveId, bool BootState, string Name, uint Password, string File);

        KsCommandStatus FoeWriteFileFromBuffer(int SlaveId, bool BootState, string Name, uint Password, byte[] Buffer);

        KsCommandStatus FoeWriteFileFromFile(int SlaveId, bool BootState, string Name, uint Password, string File);

        /// <summary>
        /// SoE calls address data by DriveNo, ElementFlags and an Idn, with a Length for reads and
        /// a byte array for writes.
        /// </summary>
        KsCommandStatus<byte[]> SoeReadSsc(int SlaveId, byte DriveNo, byte ElementFlags, ushort Idn, int Length);

        KsCommandStatus SoeWriteSsc(int SlaveId, byte DriveNo, byte ElementFlags, ushort Idn, byte[] Value);

        KsCommandStatus VoeWrite(int SlaveId, uint VendorId, ushort VendorType, byte[] Data);

        /// <summary>
        /// The I/O and axis SDO calls take the same arguments as CoeReadSdoObject and
        /// CoeWriteSdoObject but name the device by I/O or axis Index instead of SlaveId.
        /// </summary>
        KsCommandStatus<byte[]> ReadIOSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length);

        KsCommandStatus WriteIOSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value);

        KsCommandStatus<byte[]> ReadAxisSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length);

        KsCommandStatus WriteAxisSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value);

        #endregion

        #region Stream Functions

        /// <summary>
        /// GetMemoryPointer returns a Stream inside a KsReturn. The Memory* calls that follow take
        /// an Offset alone, with no device index; Bit adds a BitOffset, and the widths run Byte,
        /// Word, DWord and LWord as byte, ushort, uint and ulong.
        /// </summary>
        KsReturn<Stream> GetMemoryPointer();

        KsError WriteMemoryBit(int Offset, int BitOffset, bool Value);

        KsError WriteMemoryByte(int Offset, byte Value);

        KsError WriteMemoryWord(int Offset, ushort Value);

        KsError WriteMemoryDWord(int Offset, uint Value);

        KsError WriteMemoryLWord(int Offset, ulong Value);

        KsReturn<bool> ReadMemoryBit(int Offset, int BitOffset);

        KsReturn<byte> ReadMemoryByte(int Offset);

        KsReturn<ushort> ReadMemoryWord(int Offset);

        KsReturn<uint> ReadMemoryDWord(int Offset);

        KsReturn<ulong> ReadMemoryLWord(int Offset);

        #endregion

        #region Debug Functions

        /// <summary>
        /// The defaults for Value0 to Value3 are bound at the call site from the static type used.
        /// A call made through IApi passes these zeros even if an implementing class declares other
        /// defaults. Value0 and Value1 are long, while Value2 and Value3 are double.
        /// </summary>
        KsError DebugMessage(int Category, KsLogSeverity Severity, string Message, bool AppendValues, long Value0 = 0, long Value1 = 0, double Value2 = 0, double Value3 = 0);

        /// <summary>
        /// Category names are keyed by the same kind of int Category that DebugMessage takes;
        /// GetCategoryName returns the name inside a KsReturn&lt;string&gt;.
        /// </summary>
        KsError SetCategoryName(int Category, string Name);

        KsReturn<string> GetCategoryName(int Category);

        #endregion

        #region User Variables

        /// <summary>
        /// Variables are named under an optional Parent. Omitting Parent passes null, and
        /// AddVariable's FolderSize defaults to 0; GetVariables lists the variables under the
        /// Parent it is given.
        /// </summary>
        KsReturn<UserVariable> AddVariable(string Name, KsLogDataType Type, UserVariable Parent = null, long FolderSize = 0);

        KsReturn<UserVariable> GetVariable(string Name, UserVariable Parent = null);

        KsError RemoveVariable(UserVariable Variable);

        KsReturn<UserVariable[]> GetVariables(UserVariable Parent = null);

        /// <summary>
        /// ReadRawVariable gives the bytes, and the typed readers map names to types as SInt sbyte,
        /// Int short, DInt int, LInt long, Word ushort, DWord uint, LWord ulong, Float float and
        /// Double double.
        /// </summary>
        KsReturn<byte[]> ReadRawVariable(UserVariable Variable);

        KsReturn<bool> ReadBoolVariable(UserVariable Variable);

        KsReturn<byte> ReadByteVariable(UserVariable Variable);

        KsReturn<sbyte> ReadSIntVariable(UserVariable Variable);

        KsReturn<ushort> ReadWordVariable(UserVariable Variable);

        KsReturn<short> ReadIntVariable(UserVariable Variable);

        KsReturn<uint> ReadDWordVariable(UserVariable Variable);

        KsReturn<int> ReadDIntVariable(UserVariable Variable);

        KsReturn<float> ReadFloatVariable(UserVariable Variable);

        KsReturn<ulong> ReadLWordVariable(UserVariable Variable);

        KsReturn<long> ReadLIntVariable(UserVariable Variable);

        KsReturn<double> ReadDoubleVariable(UserVariable Variable);

        /// <summary>
        /// WriteVariable has 12 overloads chosen at compile time by the value's static type. For
        /// example, WriteVariable(v, 5) goes to the int overload, so writing a 16-bit value needs a
        /// cast such as (ushort)5.
        /// </summary>
        KsError WriteVariable(UserVariable Variable, byte[] Value);

        KsError WriteVariable(UserVariable Variable, bool Value);

        KsError WriteVariable(UserVariable Variable, byte Value);

        KsError WriteVariable(UserVariable Variable, sbyte Value);

        KsError WriteVariable(UserVariable Variable, ushort Value);

        KsError WriteVariable(UserVariable Variable, short Value);

        KsError WriteVariable(UserVariable Variable, uint Value);

        KsError WriteVariable(UserVariable Variable, int Value);

        KsError WriteVariable(UserVariable Variable, float Value);

        KsError WriteVariable(UserVariable Variable, ulong Value);

        KsError WriteVariable(UserVariable Variable, long Value);

        KsError WriteVariable(UserVariable Variable, double Value);

        #endregion

        #region Motion Functions

        /// <summary>
        /// SetTrigger and GetTrigger form a pair keyed by Index with a McTriggerSource value, which
        /// GetTrigger returns inside a KsReturn.
        /// </summary>
        KsError SetTrigger(int Index, McTriggerSource Source);

        KsReturn<McTriggerSource> GetTrigger(int Index);

        #endregion
    }
}
