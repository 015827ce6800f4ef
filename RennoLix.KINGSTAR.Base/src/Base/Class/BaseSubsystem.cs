/*
 * Mirrors the state of an EtherCAT runtime subsystem and turns its calls into exceptions and
 * command objects. A derived class supplies the runtime client (aPI, motion), the connection test,
 * the mailbox read, the project-file reader and the log call, and ends its constructor with
 * FinalizeCreator. From then on a tick refreshes, under tickLock, the state, the slave, axis and
 * I/O lists, the groups and the commands in progress, and raises PropertyChanged. Start first
 * pushes every setting to the runtime; each start, stop or state request returns a KsCommand that
 * later ticks update until it asks to be removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// What the local, remote and K4 subsystems share: the settings handed to the runtime at a
    /// start, the commands in progress and the tick that refreshes them, the subsystem state and
    /// its slaves, axes, IO modules, groups, cam tables and triggers, the shared memory and the
    /// user variables. A derived class creates aPI and motion and reads its project file.
    /// </summary>
    public abstract class BaseSubsystem : ISubsystem
    {
        /// <summary>
        /// Must be assigned before FinalizeCreator, since the first tick runs inside it and calls
        /// GetStatus through this client.
        /// </summary>
        internal IApi aPI;
        /// <summary>
        /// Used by Tick only, to fetch the status of all axes in one call.
        /// </summary>
        internal IMotion motion;
        /// <summary>
        /// Guards the command, slave, axis, I/O, group, table and trigger lists; Tick, AddCommand,
        /// RemoveCommand, UpdateConfiguration, AddGroup and MbCallback all take it.
        /// </summary>
        internal readonly object tickLock = new object();
        /// <summary>
        /// Commands still being polled; Tick drops one when its UpdateProperties sets the remove
        /// flag.
        /// </summary>
        private readonly List<KsCommand> commands = new List<KsCommand>();
        /// <summary>
        /// These lists are wrapped read-only in the constructor, so the public collections are
        /// views that show each change Tick makes.
        /// </summary>
        private readonly List<ISlave> slaves = new List<ISlave>();
        internal readonly List<IAxis> axes = new List<IAxis>();
        internal readonly List<IIoModule> ioModules = new List<IIoModule>();
        private readonly List<IGroup> groups = new List<IGroup>();
        private readonly List<ICamTable> tables = new List<ICamTable>();
        private readonly List<ITrigger> triggers = new List<ITrigger>();
        /// <summary>
        /// Set only through the explicit ISubsystem.Log, so a call to the public Log on the class
        /// itself leaves Logging unaffected.
        /// </summary>
        private ILogCommand lastLog;
        /// <summary>
        /// Cached so each heartbeat setter can resend the other value unchanged.
        /// </summary>
        private bool _heartbeat;
        private double _heartbeatTimeout;

        protected bool _initialized;
        protected bool _initializing = true;
        protected int _instance;
        protected int _idealProcessor;
        protected int _updateInterval;
        protected int MailboxReadIndex;
        /// <summary>
        /// True from StartTickActionLoop until the loop leaves after cancellation.
        /// </summary>
        protected bool isRunningTickActionLoop;
        /// <summary>
        /// Cancelled by Destroy, which ends the tick loop.
        /// </summary>
        protected CancellationTokenSource cancelTickAction = new CancellationTokenSource();

        /// <summary>
        /// Only wraps the lists; the tick does not run until the derived class calls
        /// FinalizeCreator.
        /// </summary>
        protected BaseSubsystem(string configurationFile, int idealProcessor, int instance, int updateInterval)
        {
            _idealProcessor = idealProcessor;
            _instance = instance;
            _updateInterval = updateInterval;
            ConfigurationFile = configurationFile;
            Axes = new ReadOnlyCollection<IAxis>(axes);
            IoModules = new ReadOnlyCollection<IIoModule>(ioModules);
            Slaves = new ReadOnlyCollection<ISlave>(slaves);
            Groups = new ReadOnlyCollection<IGroup>(groups);
            Tables = new ReadOnlyCollection<ICamTable>(tables);
            Triggers = new ReadOnlyCollection<ITrigger>(triggers);
            UserVariableRepository = new VariableRepository(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName lets the setters call this with no argument and still name their own
        /// property.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Settings applied to the runtime before a start
        /// <summary>
        /// Sent to the runtime through SetCycleTime on each Start.
        /// </summary>
        public double Cycle { get; set; } = 0.001;
        public bool ServerLog { get; set; }
        public bool AutoRestart { get; set; }
        public bool AutoRepair { get; set; }
        public bool Dc { get; set; }
        public bool DcCheck { get; set; }
        public bool DcMasterShift { get; set; }
        public int DcReference { get; set; }
        public bool Redundancy { get; set; }
        public bool HotConnect { get; set; }
        public KsAccessMode Access { get; set; }
        public bool AxisInput { get; set; }
        public bool AxisOutput { get; set; }
        public bool SecondEncoder { get; set; }
        public bool ActualVelocity { get; set; }
        public bool ActualTorque { get; set; }
        public bool ActualCurrent { get; set; }
        public bool FollowingError { get; set; }
        public bool TorqueOffset { get; set; }
        public bool SynchronizedControlMode { get; set; }
        public bool TouchProbe { get; set; }
        public bool ProfilePosition { get; set; }
        public bool MaxTorque { get; set; }
        public bool MaxCurrent { get; set; }
        public bool AutoConfig { get; set; }
        public bool AutoUpdate { get; set; }
        public bool ShutdownHandler { get; set; }
        /// <summary>
        /// Empty by default, so a start without a project sends no axis, I/O or module
        /// configuration.
        /// </summary>
        public IList<AxisConfiguration> ConfiguredAxes { get; set; } = new List<AxisConfiguration>();
        public IList<IoConfiguration> ConfiguredIoModules { get; set; } = new List<IoConfiguration>();
        public IList<ModuleConfiguration> ConfiguredModules { get; set; } = new List<ModuleConfiguration>();
        public string ConfigurationFile { get; protected set; }
        #endregion

        public int CustomerId { get; protected set; }
        public bool Initialized => _initialized;
        /// <summary>
        /// Changed only by Tick, from the runtime's status.
        /// </summary>
        public EthercatState State { get; private set; } = EthercatState.ecatOffline;
        /// <summary>
        /// Any state other than offline and unknown counts as started.
        /// </summary>
        public bool Started => State != EthercatState.ecatOffline && State != EthercatState.ecatUnknown;
        public ReadOnlyCollection<IAxis> Axes { get; }
        public ReadOnlyCollection<IIoModule> IoModules { get; }
        public ReadOnlyCollection<ISlave> Slaves { get; }
        public ReadOnlyCollection<IGroup> Groups { get; }
        public ReadOnlyCollection<ICamTable> Tables { get; }
        public ReadOnlyCollection<ITrigger> Triggers { get; }
        public IVariableRepository UserVariableRepository { get; }
        /// <summary>
        /// Asks the runtime on each get, for the current DC cycle.
        /// </summary>
        public UInt64 DcSystemTime => aPI.GetDCSystemTime(DcCycle.dcCurrent).Value;

        /// <summary>A log started through ISubsystem.Log is waiting for its trigger or recording.</summary>
        public bool Logging => lastLog != null && (lastLog.Status == LogStatus.WaitingForTrigger || lastLog.Status == LogStatus.Logging);

        /// <summary>Set when a pulse is sent; both values go to the runtime's heartbeat monitor when set.</summary>
        public bool Heartbeat
        {
            get => _heartbeat;
            set
            {
                // The runtime is told first; if it refuses, Check throws and the cached flag keeps
                // its old value.
                Check("SetHeartbeat", aPI.SetHeartbeat(value, _heartbeatTimeout));
                _heartbeat = value;
                OnPropertyChanged();
            }
        }

        public double HeartbeatTimeout
        {
            get => _heartbeatTimeout;
            set
            {
                // Resends the current heartbeat flag with the new timeout; a refusal leaves the
                // cached timeout unchanged.
                Check("SetHeartbeat", aPI.SetHeartbeat(_heartbeat, value));
                _heartbeatTimeout = value;
                OnPropertyChanged();
            }
        }

        public bool Alias
        {
            // Not cached: each get asks the runtime.
            get => aPI.GetAliasesStatus().Value;
            set => Check("EnableAliases", aPI.EnableAliases(value));
        }

        /// <summary>
        /// Gates every tick; while it returns false, nothing is polled and the state stays as last
        /// read.
        /// </summary>
        internal abstract bool IsConnected();

        /// <summary>
        /// Called at the end of each tick, outside tickLock.
        /// </summary>
        protected abstract void CheckMailbox();

        protected abstract void LoadConfiguration(string configurationFile);

        public abstract ILogCommand Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration);

        ILogCommand ISubsystem.Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration)
        {
            // Keeps the returned log so that Logging can follow its status.
            return lastLog = Log(Channels, TriggerChannel, TriggerValue, TriggerType, Duration);
        }

        public void StopAllLogs()
        {
            // lastLog is not cleared here; Logging goes on following that log's own status.
            KsCommandStatus<int> status = aPI.StopLog();
            if (status.Error)
                throw new KsException("StopLog", status.ErrorId);
        }

        /// <summary>
        /// Turns any error other than errNoError into a KsException that carries the command's
        /// name.
        /// </summary>
        private static void Check(string command, KsError error)
        {
            if (error != KsError.errNoError)
                throw new KsException(command, error);
        }

        /// <summary>Reads the project file, when one is given, into the settings a start hands to the runtime.</summary>
        protected void LoadAndSetConfiguration(string configurationFile)
        {
            // With no file, the settings keep their defaults or whatever the caller set on them.
            if (configurationFile != null)
                LoadConfiguration(configurationFile);
        }

        /// <summary>The end of a derived constructor: the project file, then the tick.</summary>
        protected void FinalizeCreator(string configurationFile)
        {
            // The project is read before the first tick, so that tick runs with the settings
            // already loaded.
            LoadAndSetConfiguration(configurationFile);
            StartTickActionLoop();
        }

        /// <summary>
        /// Sends the settings in a fixed order; the first refusal throws, so the later settings are
        /// not sent and Start issues no start.
        /// </summary>
        private void ApplyConfiguration()
        {
            Check("SetCycleTime", aPI.SetCycleTime(Cycle));
            Check("EnableServerLog", aPI.EnableServerLog(ServerLog));
            Check("EnableAutoRestart", aPI.EnableAutoRestart(AutoRestart));
            Check("EnableAutoRepair", aPI.EnableAutoRepair(AutoRepair));
            Check("ConfigureDc", aPI.ConfigureDc(Dc, DcCheck, DcMasterShift, DcReference));
            Check("EnableRedundancy", aPI.EnableRedundancy(Redundancy));
            Check("EnableHotConnect", aPI.EnableHotConnect(HotConnect));
            Check("SetAxisAccessMode", aPI.SetAxisAccessMode(Access));
            Check("EnableAxisInput", aPI.EnableAxisInput(AxisInput));
            Check("EnableAxisOutput", aPI.EnableAxisOutput(AxisOutput));
            Check("EnableSecondEncoder", aPI.EnableSecondEncoder(SecondEncoder));
            Check("EnableActualVelocity", aPI.EnableActualVelocity(ActualVelocity));
            Check("EnableActualTorque", aPI.EnableActualTorque(ActualTorque));
            Check("EnableActualCurrent", aPI.EnableActualCurrent(ActualCurrent));
            Check("EnableFollowingError", aPI.EnableFollowingError(FollowingError));
            Check("EnableTorqueOffset", aPI.EnableTorqueOffset(TorqueOffset));
            Check("EnableSynchronizedControlMode", aPI.EnableSynchronizedControlMode(SynchronizedControlMode));
            Check("EnableTouchProbe", aPI.EnableTouchProbe(TouchProbe));
            Check("EnableProfilePosition", aPI.EnableProfilePosition(ProfilePosition));
            Check("EnableMaxTorque", aPI.EnableMaxTorque(MaxTorque));
            Check("EnableMaxCurrent", aPI.EnableMaxCurrent(MaxCurrent));
            Check("EnableAutoConfig", aPI.EnableAutoConfig(AutoConfig));
            Check("EnableShutdownHandler", aPI.EnableShutdownHandler(ShutdownHandler));
            // The axes and I/O modules go to the runtime only when a project configured them; without
            // one the runtime keeps what it found on the bus.
            if (ConfiguredAxes.Count > 0)
                Check("SetConfiguredAxesCount", aPI.SetConfiguredAxesCount(ConfiguredAxes.Count));
            // Axis i of the list is configured at runtime index i; only Resolution and the
            // identity fields are set, the AxisDetails flags stay false. Two axes give
            // SetConfiguredAxesCount(2), then ConfigureAxis(0) and ConfigureAxis(1).
            for (int i = 0; i < ConfiguredAxes.Count; i++)
            {
                AxisConfiguration axis = ConfiguredAxes[i];
                AxisDetails details = new AxisDetails { Resolution = axis.Resolution };
                details.Status.Name = axis.Name;
                details.Status.VendorId = axis.VendorId;
                details.Status.ProductCode = axis.ProductCode;
                details.Status.RevisionNumber = axis.RevisionNumber;
                Check("ConfigureAxis", aPI.ConfigureAxis(i, details));
            }
            if (ConfiguredIoModules.Count > 0)
                Check("SetConfiguredIoCount", aPI.SetConfiguredIoCount(ConfiguredIoModules.Count));
            // Each module is configured at its list index with its identity and its input and
            // output lengths.
            for (int i = 0; i < ConfiguredIoModules.Count; i++)
            {
                IoConfiguration io = ConfiguredIoModules[i];
                Check("ConfigureIo", aPI.ConfigureIo(i, new SlaveStatus
                {
                    Name = io.Name,
                    VendorId = io.VendorId,
                    ProductCode = io.ProductCode,
                    RevisionNumber = io.RevisionNumber,
                    InputLength = io.InputLength,
                    OutputLength = io.OutputLength
                }));
            }
            // The modules replace those the runtime holds, as the axes do.
            if (ConfiguredModules.Count > 0)
                for (int i = aPI.GetConfiguredModuleCount().Value - 1; i >= 0; i--)
                    Check("RemoveModuleConfiguration", aPI.RemoveModuleConfiguration(i));
            // The runtime's modules were removed from the last index down, so each index stays
            // valid as the count shrinks (three held: 2, 1, 0); the new ones are then added in
            // list order.
            foreach (ModuleConfiguration module in ConfiguredModules)
                Check("AddModuleConfiguration", AddModuleConfiguration(module));
        }

        private KsError AddModuleConfiguration(ModuleConfiguration module)
        {
            // Chooses the runtime overload by the module's type; any other subtype yields
            // errWrongParameter, which the caller turns into an exception.
            switch (module)
            {
                case CanOpenSetting canOpen: return aPI.AddModuleConfiguration(canOpen);
                case EcatMdpSetting ecatMdp: return aPI.AddModuleConfiguration(ecatMdp);
                case IoLinkSetting ioLink: return aPI.AddModuleConfiguration(ioLink);
                case El6695Setting el6695: return aPI.AddModuleConfiguration(el6695);
                case EsiSetting esi: return aPI.AddModuleConfiguration(esi);
                case SafetySetting safety: return aPI.AddModuleConfiguration(safety);
                default: return KsError.errWrongParameter;
            }
        }

        public IKsCommand Start()
        {
            // Settings are pushed on every start; a refused setting throws before aPI.Start is
            // called.
            ApplyConfiguration();
            return Issue("Start", aPI.Start());
        }

        public IKsCommand Stop()
        {
            return Issue("Stop", aPI.Stop());
        }

        public IKsCommand Restart()
        {
            return Issue("Restart", aPI.Restart());
        }

        public IKsCommand RequestState(EthercatState state)
        {
            return Issue("RequestState", aPI.RequestState(state));
        }

        /// <summary>Ends the runtime; the subsystem is then no longer initialized and its tick stops.</summary>
        public async Task Destroy()
        {
            // With ConfigureAwait(false) the rest may run on a thread-pool thread, so
            // PropertyChanged may be raised off the caller's thread. A failure throws before the
            // tick is cancelled, leaving Initialized set.
            KsError error = await aPI.DestroyAsync().ConfigureAwait(false);
            if (error != KsError.errNoError)
                throw new KsException("Destroy", error);
            // Cancellation wakes the loop's Task.Delay; the loop then ends without another tick.
            cancelTickAction.Cancel();
            _initialized = false;
            OnPropertyChanged(nameof(Initialized));
        }

        public void PulseHeartbeat()
        {
            // Only the local flag is set afterwards; SetHeartbeat is not sent again, so the
            // timeout stays as last sent.
            Check("PulseHeartbeat", aPI.PulseHeartbeat());
            if (!_heartbeat)
            {
                _heartbeat = true;
                OnPropertyChanged(nameof(Heartbeat));
            }
        }

        /// <summary>Reads again what the runtime holds for the slaves, the axes, the groups, the cam tables and the triggers.</summary>
        public void UpdateConfiguration()
        {
            // Held so the tick cannot grow or shrink the lists while they are walked.
            lock (tickLock)
            {
                foreach (ISlave slave in slaves)
                    slave.UpdateConfiguration();
                // OfType skips any IAxis that is not an Axis.
                foreach (Axis axis in axes.OfType<Axis>())
                    axis.UpdateConfiguration();
                LoadGroups();
            }
        }

        /// <summary>
        /// Groups are loaded from the runtime when the bus comes up; this loads them again and returns
        /// the first one, or null when the runtime holds none.
        /// </summary>
        public IGroup AddGroup()
        {
            // The group list is read after the lock is released, so a tick may replace it in
            // between.
            lock (tickLock)
                LoadGroups();
            return groups.FirstOrDefault();
        }

        /// <summary>
        /// Makes one Group per group and one CamTable per cam table that the runtime reports, and one
        /// Trigger per trigger it lists; a runtime that reports none leaves the lists empty.
        /// </summary>
        private void LoadGroups()
        {
            // Cleared first, so a failed status read leaves all three lists empty.
            groups.Clear();
            tables.Clear();
            triggers.Clear();
            SubsystemStatusEx status = new SubsystemStatusEx();
            if (aPI.GetStatusEx(status, new SubsystemDiagnostics()) == KsError.errNoError)
            {
                for (int i = 0; i < status.GroupCount; i++)
                    groups.Add(new Group(this, i));
                for (int i = 0; i < status.CamCount; i++)
                    tables.Add(new CamTable(this, i));
            }
            // A client that does not implement IApiInternal gives null, which stops the loop at
            // once and leaves no triggers; so does a failed read.
            KsReturn<IList<McTriggerSource>> sources = (aPI as IApiInternal)?.GetTriggers();
            for (int i = 0; sources?.ErrorId == KsError.errNoError && i < sources.Value.Count; i++)
                triggers.Add(new Trigger(this, i, sources.Value[i]));
            // Raised for Groups only, though tables and triggers change with it.
            OnPropertyChanged(nameof(Groups));
        }

        private IKsCommand Issue(string command, KsCommandStatus status)
        {
            // A refused command throws; no command object is made for it.
            if (status.Error)
                throw new KsException(command, status.ErrorId);
            // A command the runtime has already done completes at once: the state it brought about is read first,
            // as the tick reads it before it publishes a busy command's end.
            if (!status.Busy && IsConnected())
                Tick();
            return new KsCommand(this, status);
        }

        #region The memory shared with the runtime, and its message log
        /// <summary>
        /// Returns the value only when the runtime reports no error; otherwise Check throws.
        /// </summary>
        private static T Read<T>(string command, KsReturn<T> result)
        {
            Check(command, result.ErrorId);
            return result.Value;
        }

        public void WriteMemory(int byteOffset, int bitOffset, bool value) => Check("WriteMemoryBit", aPI.WriteMemoryBit(byteOffset, bitOffset, value));
        public void WriteMemory(int byteOffset, byte value) => Check("WriteMemoryByte", aPI.WriteMemoryByte(byteOffset, value));
        public void WriteMemory(int byteOffset, char value) => Check("WriteMemoryWord", aPI.WriteMemoryWord(byteOffset, value));
        public void WriteMemory(int byteOffset, ushort value) => Check("WriteMemoryWord", aPI.WriteMemoryWord(byteOffset, value));
        /// <summary>
        /// The cast keeps the bits: a short of -1 is written as word 0xFFFF.
        /// </summary>
        public void WriteMemory(int byteOffset, short value) => Check("WriteMemoryWord", aPI.WriteMemoryWord(byteOffset, (ushort)value));
        public void WriteMemory(int byteOffset, uint value) => Check("WriteMemoryDWord", aPI.WriteMemoryDWord(byteOffset, value));
        public void WriteMemory(int byteOffset, int value) => Check("WriteMemoryDWord", aPI.WriteMemoryDWord(byteOffset, (uint)value));
        /// <summary>
        /// The float's four bytes are written as one double word, so 1.0f goes out as 0x3F800000.
        /// </summary>
        public void WriteMemory(int byteOffset, float value) => Check("WriteMemoryDWord", aPI.WriteMemoryDWord(byteOffset, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0)));
        public void WriteMemory(int byteOffset, ulong value) => Check("WriteMemoryLWord", aPI.WriteMemoryLWord(byteOffset, value));
        public void WriteMemory(int byteOffset, long value) => Check("WriteMemoryLWord", aPI.WriteMemoryLWord(byteOffset, (ulong)value));
        /// <summary>
        /// The double's 64 bits are written unchanged, as one long word.
        /// </summary>
        public void WriteMemory(int byteOffset, double value) => Check("WriteMemoryLWord", aPI.WriteMemoryLWord(byteOffset, (ulong)BitConverter.DoubleToInt64Bits(value)));

        public bool ReadMemoryBool(int byteOffset, int bitOffset) => Read("ReadMemoryBit", aPI.ReadMemoryBit(byteOffset, bitOffset));
        public byte ReadMemoryByte(int byteOffset) => Read("ReadMemoryByte", aPI.ReadMemoryByte(byteOffset));
        /// <summary>
        /// The byte is widened, not sign-extended: a stored 200 reads as char 200.
        /// </summary>
        public char ReadMemorySByte(int byteOffset) => (char)Read("ReadMemoryByte", aPI.ReadMemoryByte(byteOffset));
        public ushort ReadMemoryUInt16(int byteOffset) => Read("ReadMemoryWord", aPI.ReadMemoryWord(byteOffset));
        /// <summary>
        /// Reinterprets the word: 0xFFFF reads as -1, matching the short write above.
        /// </summary>
        public short ReadMemoryInt16(int byteOffset) => (short)Read("ReadMemoryWord", aPI.ReadMemoryWord(byteOffset));
        public uint ReadMemoryUInt32(int byteOffset) => Read("ReadMemoryDWord", aPI.ReadMemoryDWord(byteOffset));
        public int ReadMemoryInt32(int byteOffset) => (int)Read("ReadMemoryDWord", aPI.ReadMemoryDWord(byteOffset));
        /// <summary>
        /// Rebuilds the float from the double word's bytes, the reverse of the float write.
        /// </summary>
        public float ReadMemorySingle(int byteOffset) => BitConverter.ToSingle(BitConverter.GetBytes(Read("ReadMemoryDWord", aPI.ReadMemoryDWord(byteOffset))), 0);
        public ulong ReadMemoryUInt64(int byteOffset) => Read("ReadMemoryLWord", aPI.ReadMemoryLWord(byteOffset));
        public long ReadMemoryInt64(int byteOffset) => (long)Read("ReadMemoryLWord", aPI.ReadMemoryLWord(byteOffset));
        /// <summary>
        /// Rebuilds the double from the long word's bits, the reverse of the double write.
        /// </summary>
        public double ReadMemoryDouble(int byteOffset) => BitConverter.Int64BitsToDouble((long)Read("ReadMemoryLWord", aPI.ReadMemoryLWord(byteOffset)));

        public void DebugMessage(int Category, KsLogSeverity Severity, string Message) => Check("DebugMessage", aPI.DebugMessage(Category, Severity, Message, false));
        public void SetCategoryName(int Category, string Name) => Check("SetCategoryName", aPI.SetCategoryName(Category, Name));
        public string GetCategoryName(int Category) => Read("GetCategoryName", aPI.GetCategoryName(Category));
        #endregion

        internal void AddCommand(KsCommand command)
        {
            // Locked because Tick copies and edits this list.
            lock (tickLock)
                commands.Add(command);
        }

        internal void RemoveCommand(KsCommand command)
        {
            lock (tickLock)
                commands.Remove(command);
        }

        /// <summary>Hands a mailbox message to the slave it came from.</summary>
        protected void MbCallback(int slaveId, IMailboxMessage message)
        {
            // Only the lookup holds the lock; the message is handed over after it, so the slave's
            // handling runs without tickLock.
            Slave slave;
            lock (tickLock)
                slave = slaves.OfType<Slave>().FirstOrDefault(s => s.Index == slaveId);
            // A message from an index with no slave is dropped.
            slave?.SendMailboxMessage(message);
        }

        /// <summary>
        /// Every update interval: refresh the state, the slaves and the commands in progress, and
        /// read the mailbox, until cancelTickAction is cancelled. The first tick runs before the
        /// constructor returns, so Started, Slaves, Axes and IoModules already show a bus that is up.
        /// </summary>
        protected void StartTickActionLoop()
        {
            isRunningTickActionLoop = true;
            // A process that ended while a tick waits for the runtime's answer would leave that answer to the next
            // client's command: at its end the tick in progress finishes (within a second), and no other starts.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Monitor.TryEnter(tickLock, 1000);
            // This first tick runs on the caller's thread, before the constructor returns.
            if (IsConnected())
                Tick();
            CancellationToken token = cancelTickAction.Token;
            // The loop runs on the thread pool; its first pass ticks again straight after the tick
            // above.
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    if (IsConnected())
                        Tick();
                    try
                    {
                        // Waits the update interval in milliseconds; cancellation throws here, is
                        // swallowed, and the while test then ends the loop.
                        await Task.Delay(_updateInterval, token).ConfigureAwait(false);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
                isRunningTickActionLoop = false;
            });
        }

        private void Tick()
        {
            lock (tickLock)
            {
                // The commands' statuses are read before the state and published after it, so that a command
                // seen done finds the state it brought about.
                KsCommand[] polled = commands.ToArray();
                foreach (KsCommand command in polled)
                    command._status = aPI.GetCommandStatus(command._status);
                SubsystemStatus status = new SubsystemStatus();
                // If the status read fails, the state and the lists stay as they were, but the
                // commands are still updated below and the mailbox still read.
                if (aPI.GetStatus(status, new SubsystemDiagnostics()) == KsError.errNoError)
                {
                    bool wasStarted = Started;
                    State = status.State;
                    // Slaves are matched by index and keep their objects: with 3 held and 5
                    // reported, Slave 3 and 4 are added; with 2 reported, index 2 is removed.
                    for (int i = slaves.Count; i < status.SlaveCount; i++)
                        slaves.Add(new Slave(this, i));
                    if (slaves.Count > status.SlaveCount)
                        slaves.RemoveRange(status.SlaveCount, slaves.Count - status.SlaveCount);
                    // Statuses are applied up to the smaller of the slave count and the length of
                    // the state array.
                    for (int i = 0; i < status.SlaveCount && status.SlaveStates != null && i < status.SlaveStates.Length; i++)
                        ((Slave)slaves[i]).UpdateStatus(status.SlaveStates[i]);
                    // The axes and I/O modules the runtime reports are made while the bus is up and
                    // dropped when it goes offline; each axis takes its status every tick.
                    int axesCount = Started ? status.AxesCount : 0, ioCount = Started ? status.IOCount : 0;
                    // When the bus goes offline both counts are 0, so every axis and I/O module is
                    // removed; on the next start they are made anew.
                    for (int i = axes.Count; i < axesCount; i++)
                        axes.Add(new Axis(this, i));
                    if (axes.Count > axesCount)
                        axes.RemoveRange(axesCount, axes.Count - axesCount);
                    for (int i = ioModules.Count; i < ioCount; i++)
                        ioModules.Add(new IoModule(this, i));
                    if (ioModules.Count > ioCount)
                        ioModules.RemoveRange(ioCount, ioModules.Count - ioCount);
                    // One call for all axes, addressed by IndexAlias; with no axes nothing is
                    // asked.
                    KsReturn<AxisStatus[]> axesStatus = axes.Count > 0 ? motion.GetAxesStatus(axes.Select(a => a.IndexAlias).ToArray()) : null;
                    // A failed call leaves every axis with its previous status.
                    for (int i = 0; axesStatus?.ErrorId == KsError.errNoError && i < axes.Count; i++)
                        ((Axis)axes[i]).UpdateStatus(axesStatus.Value[i]);
                    // Groups, tables and triggers are loaded on the tick that sees the bus come up
                    // and cleared on the one that sees it go offline.
                    if (Started && !wasStarted)
                        LoadGroups();
                    else if (!Started && groups.Count + tables.Count + triggers.Count > 0)
                    {
                        groups.Clear();
                        tables.Clear();
                        triggers.Clear();
                        OnPropertyChanged(nameof(Groups));
                    }
                    // Raised only on a change; State itself raises no event.
                    if (wasStarted != Started)
                        OnPropertyChanged(nameof(Started));
                }
                foreach (KsCommand command in polled)
                {
                    bool remove = false;
                    // Each command publishes its newly read status only now, after the state and
                    // the lists have been refreshed.
                    command.UpdateProperties(ref remove);
                    if (remove)
                        commands.Remove(command);
                }
            }
            // Runs outside tickLock, after each tick, even when the status read failed.
            CheckMailbox();
        }
    }
}
