/*
 * Wraps whichever subsystem the runtime container holds at the moment. It passes settings, device
 * lists, state, commands and process-memory reads and writes straight to that subsystem, and
 * re-raises the subsystem's change notifications under the same names. Each member reads the
 * container's Subsystem when it is called, so a replaced subsystem is used at once. Follow moves
 * the event handler to the new subsystem. Start, stop, restart and destroy each set a flag while
 * their command runs, so listeners of Started can tell this program's own changes from changes
 * made elsewhere. The derived states are re-raised when State, Started or the connection's
 * IsConnected changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    /// <summary>
    /// The runtime's subsystem as the Tuning Console sees it: the subsystem of the runtime
    /// container (replaced when another runtime instance is connected), its settings, state and
    /// process memory, and the commands the console starts, stops and destroys it with.
    /// </summary>
    public class SubsystemModel : PropertyChangedBase, ISubsystemModel
    {
        /// <summary>
        /// The source of the current subsystem; it is read on every access and not cached.
        /// </summary>
        private readonly IRuntimeSubsystemContainer _container;
        private readonly IOpcUaConnection _opcUaConnection;
        /// <summary>
        /// The subsystem whose PropertyChanged is hooked, kept only so Follow can unhook it after a
        /// swap; values are never read through it.
        /// </summary>
        private ISubsystem _subsystem;
        /// <summary>
        /// Held here and not in the subsystem, so it keeps its value when the container replaces
        /// the subsystem.
        /// </summary>
        private bool _isAllowedToCreateSimulatedDevices = true;

        public SubsystemModel(IRuntimeSubsystemContainer container, IOpcUaConnection opcUaConnection)
        {
            _container = container;
            _opcUaConnection = opcUaConnection;

            // The first subsystem is hooked before the container is watched, so its changes are
            // forwarded from the start.
            Follow(_container.Subsystem);
            _container.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IRuntimeSubsystemContainer.Subsystem))
                {
                    Follow(_container.Subsystem);
                    // An empty property name is the WPF way of saying that every property may have
                    // changed, since each forwarded value now comes from another subsystem.
                    RaisePropertyChanged(string.Empty);
                }
            };
            _opcUaConnection.PropertyChanged += (s, e) =>
            {
                // IsEcatConnectionExists also depends on the connection, not only on Started.
                if (e.PropertyName == nameof(IOpcUaConnection.IsConnected))
                    RaisePropertyChanged(nameof(IsEcatConnectionExists));
            };
        }

        private ISubsystem Subsystem => _container.Subsystem;

        /// <summary>
        /// The subsystem's changes are passed on under their own names, with the states derived
        /// from them.
        /// </summary>
        private void Follow(ISubsystem subsystem)
        {
            // The old subsystem is unhooked first; otherwise its events would still be re-raised
            // here, and its handler list would keep this model referenced. The null checks allow a
            // container with no subsystem.
            if (_subsystem != null)
                _subsystem.PropertyChanged -= Subsystem_PropertyChanged;
            _subsystem = subsystem;
            if (_subsystem != null)
                _subsystem.PropertyChanged += Subsystem_PropertyChanged;
        }

        private void Subsystem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            // These names match the subsystem's own because the properties below forward
            // same-named members; for example, a State change to ecatOP raises State, then IsOp,
            // IsNotOfflineOrOp and IsEcatConnectionExists.
            if (e.PropertyName == nameof(State) || e.PropertyName == nameof(Started))
            {
                RaisePropertyChanged(nameof(IsOp));
                RaisePropertyChanged(nameof(IsNotOfflineOrOp));
                RaisePropertyChanged(nameof(IsEcatConnectionExists));
            }
        }

        /// <summary>
        /// The lists are replaced in the subsystem itself. The counts are computed, so they are
        /// raised here; after this call both read 0.
        /// </summary>
        public void SetToDefaultValues()
        {
            ConfiguredAxes = new List<AxisConfiguration>();
            ConfiguredIoModules = new List<IoConfiguration>();
            ConfiguredModules = new List<ModuleConfiguration>();
            RaisePropertyChanged(nameof(RequestedAxisCount));
            RaisePropertyChanged(nameof(RequestedIoCount));
        }

        public bool IsAllowedToCreateSimulatedDevices
        {
            get => _isAllowedToCreateSimulatedDevices;
            set => Set(ref _isAllowedToCreateSimulatedDevices, value);
        }

        /// <summary>
        /// Set only while this model's own command runs; listeners of Started read them to decide
        /// whether a change came from elsewhere.
        /// </summary>
        public bool IsStoppingByCurrentApp { get; set; }
        public bool IsStartingByCurrentApp { get; set; }
        public bool IsDisposingByCurrentApp { get; set; }

        /// <summary>
        /// Applies the settings, starts EtherCAT and waits up to the timeout for the start to
        /// finish; a timeout aborts the start. A refused or failed start throws its KsException.
        /// </summary>
        public async Task StartAsync(int connectionTimeoutSecond)
        {
            // Set before the command is issued, so a Started change that arrives during the wait
            // is seen as this program's own.
            IsStartingByCurrentApp = true;
            try
            {
                await WaitDone("Start", Subsystem.Start(), connectionTimeoutSecond);
            }
            finally
            {
                // Cleared in finally, so a timeout or a thrown KsException does not leave later
                // changes misread as this program's own.
                IsStartingByCurrentApp = false;
            }
        }

        public async Task StopAsync()
        {
            IsStoppingByCurrentApp = true;
            try
            {
                // A null timeout makes WaitDone wait with no limit.
                await WaitDone("Stop", Subsystem.Stop(), null);
            }
            finally
            {
                IsStoppingByCurrentApp = false;
            }
        }

        public async Task RestartAsync(int connectionTimeoutSecond)
        {
            // A restart sets only the starting flag and takes the same timeout as StartAsync.
            IsStartingByCurrentApp = true;
            try
            {
                await WaitDone("Restart", Subsystem.Restart(), connectionTimeoutSecond);
            }
            finally
            {
                IsStartingByCurrentApp = false;
            }
        }

        public async Task DisposeAsync()
        {
            IsDisposingByCurrentApp = true;
            try
            {
                // Destroy is awaited as it is, without WaitDone; the flag marks the stop it causes
                // as this program's own.
                await Subsystem.Destroy();
            }
            finally
            {
                IsDisposingByCurrentApp = false;
            }
        }

        /// <summary>
        /// Seconds become milliseconds for WaitAsync, so 5 becomes 5000. The command's error is
        /// checked only after the wait returns, and the command name goes into the KsException, for
        /// example "Start" together with the ErrorId.
        /// </summary>
        private static async Task WaitDone(string command, IKsCommand ksCommand, int? timeoutSecond)
        {
            if (timeoutSecond.HasValue)
                await ksCommand.WaitAsync(timeoutSecond.Value * 1000, true);
            else
                await ksCommand.WaitAsync();
            if (ksCommand.Error)
                throw new KsException(command, ksCommand.ErrorId);
        }

        /// <summary>
        /// The counts a project asks for are the axes and IO modules configured for the next start.
        /// </summary>
        public int RequestedAxisCount => Subsystem.ConfiguredAxes?.Count ?? 0;
        /// <summary>
        /// A subsystem with no list, null, counts as 0.
        /// </summary>
        public int RequestedIoCount => Subsystem.ConfiguredIoModules?.Count ?? 0;

        /// <summary>
        /// The settings are stored only in the current subsystem, so after a swap they show the new
        /// subsystem's values.
        /// </summary>
        public bool AutoUpdate { get => Subsystem.AutoUpdate; set => Subsystem.AutoUpdate = value; }
        public double Cycle { get => Subsystem.Cycle; set => Subsystem.Cycle = value; }
        public KsAccessMode Access { get => Subsystem.Access; set => Subsystem.Access = value; }
        public bool ServerLog { get => Subsystem.ServerLog; set => Subsystem.ServerLog = value; }
        public bool AxisInput { get => Subsystem.AxisInput; set => Subsystem.AxisInput = value; }
        public bool AxisOutput { get => Subsystem.AxisOutput; set => Subsystem.AxisOutput = value; }
        public bool TouchProbe { get => Subsystem.TouchProbe; set => Subsystem.TouchProbe = value; }
        public bool ActualVelocity { get => Subsystem.ActualVelocity; set => Subsystem.ActualVelocity = value; }
        public bool ActualTorque { get => Subsystem.ActualTorque; set => Subsystem.ActualTorque = value; }
        public bool ActualCurrent { get => Subsystem.ActualCurrent; set => Subsystem.ActualCurrent = value; }
        public bool SecondEncoder { get => Subsystem.SecondEncoder; set => Subsystem.SecondEncoder = value; }
        public bool SynchronizedControlMode { get => Subsystem.SynchronizedControlMode; set => Subsystem.SynchronizedControlMode = value; }
        public bool FollowingError { get => Subsystem.FollowingError; set => Subsystem.FollowingError = value; }
        public bool ProfilePosition { get => Subsystem.ProfilePosition; set => Subsystem.ProfilePosition = value; }
        public bool MaxTorque { get => Subsystem.MaxTorque; set => Subsystem.MaxTorque = value; }
        public bool MaxCurrent { get => Subsystem.MaxCurrent; set => Subsystem.MaxCurrent = value; }
        public bool AutoRestart { get => Subsystem.AutoRestart; set => Subsystem.AutoRestart = value; }
        public bool AutoRepair { get => Subsystem.AutoRepair; set => Subsystem.AutoRepair = value; }
        public bool AutoConfig { get => Subsystem.AutoConfig; set => Subsystem.AutoConfig = value; }
        public bool Redundancy { get => Subsystem.Redundancy; set => Subsystem.Redundancy = value; }
        public bool HotConnect { get => Subsystem.HotConnect; set => Subsystem.HotConnect = value; }
        public bool TorqueOffset { get => Subsystem.TorqueOffset; set => Subsystem.TorqueOffset = value; }
        public bool Dc { get => Subsystem.Dc; set => Subsystem.Dc = value; }
        public bool DcMasterShift { get => Subsystem.DcMasterShift; set => Subsystem.DcMasterShift = value; }
        public bool DcCheck { get => Subsystem.DcCheck; set => Subsystem.DcCheck = value; }
        public int DcReference { get => Subsystem.DcReference; set => Subsystem.DcReference = value; }
        public IList<IoConfiguration> ConfiguredIoModules { get => Subsystem.ConfiguredIoModules; set => Subsystem.ConfiguredIoModules = value; }
        public IList<AxisConfiguration> ConfiguredAxes { get => Subsystem.ConfiguredAxes; set => Subsystem.ConfiguredAxes = value; }
        public IList<ModuleConfiguration> ConfiguredModules { get => Subsystem.ConfiguredModules; set => Subsystem.ConfiguredModules = value; }
        public bool Alias { get => Subsystem.Alias; set => Subsystem.Alias = value; }
        public double HeartbeatTimeout { get => Subsystem.HeartbeatTimeout; set => Subsystem.HeartbeatTimeout = value; }
        public bool Heartbeat { get => Subsystem.Heartbeat; set => Subsystem.Heartbeat = value; }

        /// <summary>
        /// Read-only views of the current subsystem's devices and status, with no change
        /// notification of their own beyond what the subsystem raises.
        /// </summary>
        public ReadOnlyCollection<IAxis> Axes => Subsystem.Axes;
        public ReadOnlyCollection<IIoModule> IoModules => Subsystem.IoModules;
        public ReadOnlyCollection<IGroup> Groups => Subsystem.Groups;
        public ReadOnlyCollection<ISlave> Slaves => Subsystem.Slaves;
        public bool Initialized => Subsystem.Initialized;
        public bool Started => Subsystem.Started;
        public EthercatState State => Subsystem.State;
        public ulong DcSystemTime => Subsystem.DcSystemTime;
        public int CustomerId => Subsystem.CustomerId;

        /// <summary>
        /// EtherCAT runs on the connected runtime.
        /// </summary>
        public bool IsEcatConnectionExists => _opcUaConnection.IsConnected && Started;
        /// <summary>
        /// IsNotOfflineOrOp is true for every state except ecatOffline and ecatOP.
        /// </summary>
        public bool IsOp => State == EthercatState.ecatOP;
        public bool IsNotOfflineOrOp => State != EthercatState.ecatOffline && State != EthercatState.ecatOP;

        public void UpdateConfiguration() => Subsystem.UpdateConfiguration();
        /// <summary>
        /// The caller gets the command back to wait on or check; nothing is awaited here.
        /// </summary>
        public IKsCommand RequestState(EthercatState state) => Subsystem.RequestState(state);
        public void PulseHeartbeat() => Subsystem.PulseHeartbeat();

        /// <summary>
        /// Writes go to the current subsystem's process memory at the same offsets; the bool
        /// overload addresses one bit inside the byte at byteOffset.
        /// </summary>
        public void WriteMemory(int byteOffset, int bitOffset, bool value) => Subsystem.WriteMemory(byteOffset, bitOffset, value);
        public void WriteMemory(int byteOffset, byte value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, char value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, ushort value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, short value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, uint value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, int value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, float value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, ulong value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, long value) => Subsystem.WriteMemory(byteOffset, value);
        public void WriteMemory(int byteOffset, double value) => Subsystem.WriteMemory(byteOffset, value);

        /// <summary>
        /// The reads mirror the writes; ReadMemorySByte returns char, matching the WriteMemory
        /// overload that takes char.
        /// </summary>
        public bool ReadMemoryBool(int byteOffset, int bitOffset) => Subsystem.ReadMemoryBool(byteOffset, bitOffset);
        public byte ReadMemoryByte(int byteOffset) => Subsystem.ReadMemoryByte(byteOffset);
        public char ReadMemorySByte(int byteOffset) => Subsystem.ReadMemorySByte(byteOffset);
        public ushort ReadMemoryUInt16(int byteOffset) => Subsystem.ReadMemoryUInt16(byteOffset);
        public short ReadMemoryInt16(int byteOffset) => Subsystem.ReadMemoryInt16(byteOffset);
        public uint ReadMemoryUInt32(int byteOffset) => Subsystem.ReadMemoryUInt32(byteOffset);
        public int ReadMemoryInt32(int byteOffset) => Subsystem.ReadMemoryInt32(byteOffset);
        public float ReadMemorySingle(int byteOffset) => Subsystem.ReadMemorySingle(byteOffset);
        public ulong ReadMemoryUInt64(int byteOffset) => Subsystem.ReadMemoryUInt64(byteOffset);
        public long ReadMemoryInt64(int byteOffset) => Subsystem.ReadMemoryInt64(byteOffset);
        public double ReadMemoryDouble(int byteOffset) => Subsystem.ReadMemoryDouble(byteOffset);
    }
}
