/*
 * Holds the settings of an offline project in plain fields, and each property raises change
 * notification through Set. Every call that needs a runtime either throws the
 * InvalidOperationException built by NoRuntime or finishes at once. Starting, restarting, state
 * requests and memory access throw. Stopping, disposing and the heartbeat succeed without doing
 * anything, so shutdown and periodic code keeps running. The bus reports no connection and no
 * slaves, while IsOp and IsNotOfflineOrOp are derived from State.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace KsTuning
{
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Class;

    /// <summary>
    /// The rest of the subsystem model for a project edited without a runtime (LogicLab): the
    /// settings are kept as set, the subsystem is never started, and a command that needs the
    /// runtime is refused.
    /// </summary>
    public partial class OfflineSubsystem
    {
        /// <summary>
        /// These back the flag properties below; they start false and hold whatever is assigned,
        /// since no runtime ever receives them.
        /// </summary>
        private bool _autoUpdate, _serverLog, _axisInput, _axisOutput, _touchProbe, _actualVelocity, _actualTorque,
            _actualCurrent, _secondEncoder, _followingError, _profilePosition, _maxTorque, _maxCurrent,
            _redundancy, _hotConnect, _torqueOffset, _dc;
        private int _dcReference;
        /// <summary>
        /// The three lists start empty rather than null, so they can be enumerated before
        /// SetToDefaultValues has run.
        /// </summary>
        private IList<IoConfiguration> _configuredIoModules = new List<IoConfiguration>();
        private IList<AxisConfiguration> _configuredAxes = new List<AxisConfiguration>();
        private IList<ModuleConfiguration> _configuredModules = new List<ModuleConfiguration>();

        /// <summary>
        /// Resets only the requested counts and the configuration lists; the flags and DcReference
        /// keep their values.
        /// </summary>
        public void SetToDefaultValues()
        {
            RequestedAxisCount = 0;
            RequestedIoCount = 0;
            // New lists are assigned rather than the old ones cleared, so a list a caller got
            // earlier from the getter keeps its items, and Set raises the change.
            ConfiguredAxes = new List<AxisConfiguration>();
            ConfiguredIoModules = new List<IoConfiguration>();
            ConfiguredModules = new List<ModuleConfiguration>();
        }

        /// <summary>
        /// The throw runs when the method is called, before any Task exists, so callers see it at
        /// the call rather than when awaiting.
        /// </summary>
        public Task StartAsync(int connectionTimeoutSecond) => throw NoRuntime();
        /// <summary>
        /// Stopping and disposing have nothing to release offline, so they return a completed task
        /// instead of failing.
        /// </summary>
        public Task StopAsync() => Task.CompletedTask;
        public Task RestartAsync(int connectionTimeoutSecond) => throw NoRuntime();
        public Task DisposeAsync() => Task.CompletedTask;

        public bool AutoUpdate { get => _autoUpdate; set => Set(ref _autoUpdate, value); }
        public bool ServerLog { get => _serverLog; set => Set(ref _serverLog, value); }
        public bool AxisInput { get => _axisInput; set => Set(ref _axisInput, value); }
        public bool AxisOutput { get => _axisOutput; set => Set(ref _axisOutput, value); }
        public bool TouchProbe { get => _touchProbe; set => Set(ref _touchProbe, value); }
        public bool ActualVelocity { get => _actualVelocity; set => Set(ref _actualVelocity, value); }
        public bool ActualTorque { get => _actualTorque; set => Set(ref _actualTorque, value); }
        public bool ActualCurrent { get => _actualCurrent; set => Set(ref _actualCurrent, value); }
        public bool SecondEncoder { get => _secondEncoder; set => Set(ref _secondEncoder, value); }
        public bool FollowingError { get => _followingError; set => Set(ref _followingError, value); }
        public bool ProfilePosition { get => _profilePosition; set => Set(ref _profilePosition, value); }
        public bool MaxTorque { get => _maxTorque; set => Set(ref _maxTorque, value); }
        public bool MaxCurrent { get => _maxCurrent; set => Set(ref _maxCurrent, value); }
        public bool Redundancy { get => _redundancy; set => Set(ref _redundancy, value); }
        public bool HotConnect { get => _hotConnect; set => Set(ref _hotConnect, value); }
        public bool TorqueOffset { get => _torqueOffset; set => Set(ref _torqueOffset, value); }
        public bool Dc { get => _dc; set => Set(ref _dc, value); }
        public int DcReference { get => _dcReference; set => Set(ref _dcReference, value); }

        public IList<IoConfiguration> ConfiguredIoModules { get => _configuredIoModules; set => Set(ref _configuredIoModules, value); }
        public IList<AxisConfiguration> ConfiguredAxes { get => _configuredAxes; set => Set(ref _configuredAxes, value); }
        public IList<ModuleConfiguration> ConfiguredModules { get => _configuredModules; set => Set(ref _configuredModules, value); }

        /// <summary>
        /// No EtherCAT connection exists offline.
        /// </summary>
        public bool IsEcatConnectionExists => false;
        public bool IsOp => State == EthercatState.ecatOP;
        /// <summary>
        /// True for any state between offline and operational; both ends give false.
        /// </summary>
        public bool IsNotOfflineOrOp => State != EthercatState.ecatOffline && State != EthercatState.ecatOP;

        /// <summary>
        /// One empty, read-only list per instance; nothing can be added, so slave lookups always
        /// find none.
        /// </summary>
        public ReadOnlyCollection<ISlave> Slaves { get; } = new ReadOnlyCollection<ISlave>(new List<ISlave>());

        public IKsCommand RequestState(EthercatState state) => throw NoRuntime();
        /// <summary>
        /// A no-op rather than a throw, so a caller pulsing the heartbeat on a timer does not fail
        /// offline.
        /// </summary>
        public void PulseHeartbeat() { }

        /// <summary>
        /// Every write overload throws; no value is stored anywhere.
        /// </summary>
        public void WriteMemory(int byteOffset, int bitOffset, bool value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, byte value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, char value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, ushort value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, short value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, uint value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, int value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, float value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, ulong value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, long value) => throw NoRuntime();
        public void WriteMemory(int byteOffset, double value) => throw NoRuntime();

        /// <summary>
        /// Every read throws rather than returning a default, so a 0 or false is never mistaken for
        /// a value read from the process image.
        /// </summary>
        public bool ReadMemoryBool(int byteOffset, int bitOffset) => throw NoRuntime();
        public byte ReadMemoryByte(int byteOffset) => throw NoRuntime();
        public char ReadMemorySByte(int byteOffset) => throw NoRuntime();
        public ushort ReadMemoryUInt16(int byteOffset) => throw NoRuntime();
        public short ReadMemoryInt16(int byteOffset) => throw NoRuntime();
        public uint ReadMemoryUInt32(int byteOffset) => throw NoRuntime();
        public int ReadMemoryInt32(int byteOffset) => throw NoRuntime();
        public float ReadMemorySingle(int byteOffset) => throw NoRuntime();
        public ulong ReadMemoryUInt64(int byteOffset) => throw NoRuntime();
        public long ReadMemoryInt64(int byteOffset) => throw NoRuntime();
        public double ReadMemoryDouble(int byteOffset) => throw NoRuntime();

        /// <summary>
        /// A new exception is built on each call and thrown by the caller.
        /// </summary>
        private static InvalidOperationException NoRuntime()
            => new InvalidOperationException("The subsystem is not connected: the project is edited without a runtime.");
    }
}
