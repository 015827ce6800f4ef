/*
 * Gives tests a subsystem that reports itself offline, with no axes, I/O modules, groups or
 * slaves. It has a 0.001 cycle, position-velocity-torque access and the ecatOffline state.
 * Settable options just hold whatever is assigned. Each operation that would start, stop,
 * reconfigure, pulse or touch process memory throws NotSupportedException, so a path that reaches
 * one fails at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// A subsystem that is not connected (the program's SubsystemModel before a connection): no
    /// devices, offline, the default cycle and access mode.
    /// </summary>
    internal class OfflineSubsystemModel : ISubsystemModel, ISubsystemOnlineInfo
    {
        /// <summary>
        /// The event is never raised; the setters do not notify.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both flags are fixed, so online checks always see the offline branch.
        /// </summary>
        public bool IsOnline => false;
        public bool IsOffline => true;

        public bool IsAllowedToCreateSimulatedDevices { get; set; }
        public bool IsStoppingByCurrentApp { get; set; }
        public bool IsStartingByCurrentApp { get; set; }
        public bool IsDisposingByCurrentApp { get; set; }
        /// <summary>
        /// These two counts have private setters that nothing here assigns, so they stay 0.
        /// </summary>
        public int RequestedAxisCount { get; private set; }
        public int RequestedIoCount { get; private set; }
        public bool AutoUpdate { get; set; }
        /// <summary>
        /// The cycle is in the same unit the real model uses; only its value, 0.001, is set here.
        /// </summary>
        public double Cycle { get; set; } = 0.001;
        public KsAccessMode Access { get; set; } = KsAccessMode.accessPosVelTor;
        public bool ServerLog { get; set; }
        public bool AxisInput { get; set; }
        public bool AxisOutput { get; set; }
        public bool TouchProbe { get; set; }
        public bool ActualVelocity { get; set; }
        public bool ActualTorque { get; set; }
        public bool ActualCurrent { get; set; }
        public bool SecondEncoder { get; set; }
        public bool SynchronizedControlMode { get; set; }
        public bool FollowingError { get; set; }
        public bool ProfilePosition { get; set; }
        public bool MaxTorque { get; set; }
        public bool MaxCurrent { get; set; }
        public bool AutoRestart { get; set; }
        public bool AutoRepair { get; set; }
        public bool AutoConfig { get; set; }
        public bool Redundancy { get; set; }
        public bool HotConnect { get; set; }
        public bool TorqueOffset { get; set; }
        public bool Dc { get; set; }
        public bool DcMasterShift { get; set; }
        public bool DcCheck { get; set; }
        public int DcReference { get; set; }
        /// <summary>
        /// These three lists stay null until a test assigns them.
        /// </summary>
        public IList<IoConfiguration> ConfiguredIoModules { get; set; }
        public IList<AxisConfiguration> ConfiguredAxes { get; set; }
        public IList<ModuleConfiguration> ConfiguredModules { get; set; }
        /// <summary>
        /// The device collections are empty ReadOnlyCollections, and adding to one through
        /// ICollection throws NotSupportedException.
        /// </summary>
        public ReadOnlyCollection<IAxis> Axes { get; } = new ReadOnlyCollection<IAxis>(new List<IAxis>());
        public ReadOnlyCollection<IIoModule> IoModules { get; } = new ReadOnlyCollection<IIoModule>(new List<IIoModule>());
        public ReadOnlyCollection<IGroup> Groups { get; } = new ReadOnlyCollection<IGroup>(new List<IGroup>());
        /// <summary>
        /// Initialized, Started, IsEcatConnectionExists, IsOp and IsNotOfflineOrOp are never set,
        /// so each stays false alongside the ecatOffline state.
        /// </summary>
        public bool Initialized { get; private set; }
        public bool Started { get; private set; }
        public EthercatState State { get; private set; } = EthercatState.ecatOffline;
        public bool IsEcatConnectionExists { get; private set; }
        public bool IsOp { get; private set; }
        public bool IsNotOfflineOrOp { get; private set; }
        public bool Alias { get; set; }
        public double HeartbeatTimeout { get; set; }
        public bool Heartbeat { get; set; }
        /// <summary>
        /// DcSystemTime and CustomerId are never assigned and stay 0.
        /// </summary>
        public ulong DcSystemTime { get; private set; }
        public int CustomerId { get; private set; }
        public ReadOnlyCollection<ISlave> Slaves { get; } = new ReadOnlyCollection<ISlave>(new List<ISlave>());
        /// <summary>
        /// From here on, every command and lifecycle member throws.
        /// </summary>
        public void SetToDefaultValues() => throw new NotSupportedException();
        public Task StartAsync(int connectionTimeoutSecond) => throw new NotSupportedException();
        public Task StopAsync() => throw new NotSupportedException();
        public Task RestartAsync(int connectionTimeoutSecond) => throw new NotSupportedException();
        public Task DisposeAsync() => throw new NotSupportedException();
        public void UpdateConfiguration() => throw new NotSupportedException();
        public IKsCommand RequestState(EthercatState state) => throw new NotSupportedException();
        public void PulseHeartbeat() => throw new NotSupportedException();
        /// <summary>
        /// Each typed write overload throws too, so no process image is written.
        /// </summary>
        public void WriteMemory(int byteOffset, int bitOffset, bool value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, byte value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, char value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, UInt16 value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, Int16 value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, UInt32 value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, Int32 value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, Single value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, UInt64 value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, Int64 value) => throw new NotSupportedException();
        public void WriteMemory(int byteOffset, Double value) => throw new NotSupportedException();
        /// <summary>
        /// The read overloads throw instead of returning zeros.
        /// </summary>
        public bool ReadMemoryBool(int byteOffset, int bitOffset) => throw new NotSupportedException();
        public byte ReadMemoryByte(int byteOffset) => throw new NotSupportedException();
        public char ReadMemorySByte(int byteOffset) => throw new NotSupportedException();
        public UInt16 ReadMemoryUInt16(int byteOffset) => throw new NotSupportedException();
        public Int16 ReadMemoryInt16(int byteOffset) => throw new NotSupportedException();
        public UInt32 ReadMemoryUInt32(int byteOffset) => throw new NotSupportedException();
        public Int32 ReadMemoryInt32(int byteOffset) => throw new NotSupportedException();
        public Single ReadMemorySingle(int byteOffset) => throw new NotSupportedException();
        public UInt64 ReadMemoryUInt64(int byteOffset) => throw new NotSupportedException();
        public Int64 ReadMemoryInt64(int byteOffset) => throw new NotSupportedException();
        public Double ReadMemoryDouble(int byteOffset) => throw new NotSupportedException();
    }
}
