/*
 * A contract for a subsystem model whose state callers watch through PropertyChanged. It combines
 * asynchronous lifecycle commands, a large set of settable configuration switches and lists,
 * read-only live values and connection state, and raw memory access by byte offset. Configuration
 * is exposed as settable properties and also through UpdateConfiguration, and a state change is
 * requested through RequestState.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    public interface ISubsystemModel : INotifyPropertyChanged
    {
        #region Helpers
        void SetToDefaultValues();
        #endregion

        #region Flags
        /// <summary>
        /// These are plain read-write flags with no behaviour attached by the contract;
        /// implementers and callers decide how they are set and cleared.
        /// </summary>
        bool IsAllowedToCreateSimulatedDevices { get; set; }
        bool IsStoppingByCurrentApp { get; set; }
        bool IsStartingByCurrentApp { get; set; }
        bool IsDisposingByCurrentApp { get; set; }
        #endregion

        #region Subsystem Commands
        /// <summary>
        /// Start and Restart take the connection timeout as an int count of seconds; Stop and
        /// Dispose take no arguments.
        /// </summary>
        Task StartAsync(int connectionTimeoutSecond);
        Task StopAsync();
        Task RestartAsync(int connectionTimeoutSecond);
        Task DisposeAsync();
        #endregion

        #region Subsystem Setup Properties
        /// <summary>
        /// The requested counts are read-only, unlike the settings that follow in this region.
        /// </summary>
        int RequestedAxisCount { get; }
        int RequestedIoCount { get; }
        
        #region Subsystem Settings
        bool AutoUpdate { get; set; }
        double Cycle { get; set; }
        KsAccessMode Access { get; set; }
        bool ServerLog { get; set; }
        #endregion

        #region Axis Input/Output
        bool AxisInput { get; set; }
        bool AxisOutput { get; set; }
        #endregion

        #region Axis Extended Input/Output
        /// <summary>
        /// Each extended field is its own bool switch; the contract links none of them to another.
        /// </summary>
        bool TouchProbe { get; set; }
        bool ActualVelocity { get; set; }
        bool ActualTorque { get; set; }
        bool ActualCurrent { get; set; }
        bool SecondEncoder { get; set; }
        bool SynchronizedControlMode { get; set; }
        bool FollowingError { get; set; }
        bool ProfilePosition { get; set; }
        bool MaxTorque { get; set; }
        bool MaxCurrent { get; set; }
        #endregion

        #region Subsystem Configuration
        bool AutoRestart { get; set; }
        bool AutoRepair { get; set; }
        bool AutoConfig { get; set; }
        bool Redundancy { get; set; }
        bool HotConnect { get; set; }
        bool TorqueOffset { get; set; }
        #endregion

        #region Distributed Clock Settings
        /// <summary>
        /// DcReference is the only int among the distributed clock settings; the others are on/off
        /// switches.
        /// </summary>
        bool Dc { get; set; }
        bool DcMasterShift { get; set; }
        bool DcCheck { get; set; }
        int DcReference { get; set; }
        #endregion

        #region Configured Hardware Items
        /// <summary>
        /// The configured lists are settable IList references, whereas the live Axes, IoModules,
        /// Groups and Slaves are read-only collections.
        /// </summary>
        IList<IoConfiguration> ConfiguredIoModules { get; set; }
        IList<AxisConfiguration> ConfiguredAxes { get; set; }
        IList<ModuleConfiguration> ConfiguredModules { get; set; }
        #endregion
        #endregion

        #region Subsystem Values
        ReadOnlyCollection<IAxis> Axes { get; }
        ReadOnlyCollection<IIoModule> IoModules { get; }
        ReadOnlyCollection<IGroup> Groups { get; }
        bool Initialized { get; }
        bool Started { get; }
        #endregion

        #region State & Connection
        /// <summary>
        /// IsOp and IsNotOfflineOrOp sit beside State as read-only flags; the interface does not
        /// define how they are derived.
        /// </summary>
        EthercatState State { get; }
        bool IsEcatConnectionExists { get; }
        bool IsOp { get; }
        bool IsNotOfflineOrOp { get; }
        #endregion

        #region Communication Settings
        bool Alias { get; set; }
        double HeartbeatTimeout { get; set; }
        bool Heartbeat { get; set; }
        /// <summary>
        /// Read-only, unlike the heartbeat and alias settings around it.
        /// </summary>
        ulong DcSystemTime { get; }
        int CustomerId { get; }
        ReadOnlyCollection<ISlave> Slaves { get; }
        #endregion

        #region Public Methods
        void UpdateConfiguration();
        /// <summary>
        /// Returns an IKsCommand for the requested state instead of void, so callers can keep hold
        /// of the request.
        /// </summary>
        IKsCommand RequestState(EthercatState state);
        void PulseHeartbeat();

        #region Memory Operations
        /// <summary>
        /// Only the bool overload takes a bit offset as well as a byte offset, so it can address a
        /// single bit.
        /// </summary>
        void WriteMemory(
            int byteOffset,
            int bitOffset,
            bool value);

        /// <summary>
        /// The compiler picks an overload by the compile-time type of value. WriteMemory(0, 7)
        /// picks Int32 because 7 is an int literal, while (ushort)7 picks UInt16 and 7.0 picks
        /// Double.
        /// </summary>
        void WriteMemory(
            int byteOffset,
            byte value);

        void WriteMemory(
            int byteOffset,
            char value);

        void WriteMemory(
            int byteOffset,
            UInt16 value);

        void WriteMemory(
            int byteOffset,
            Int16 value);

        void WriteMemory(
            int byteOffset,
            UInt32 value);

        void WriteMemory(
            int byteOffset,
            Int32 value);

        void WriteMemory(
            int byteOffset,
            Single value);

        void WriteMemory(
            int byteOffset,
            UInt64 value);

        void WriteMemory(
            int byteOffset,
            Int64 value);

        void WriteMemory(
            int byteOffset,
            Double value);

        /// <summary>
        /// The reads need a distinct name for each type because C# cannot overload on return type
        /// alone.
        /// </summary>
        bool ReadMemoryBool(int byteOffset, int bitOffset);
        byte ReadMemoryByte(int byteOffset);
        char ReadMemorySByte(int byteOffset);
        UInt16 ReadMemoryUInt16(int byteOffset);
        Int16 ReadMemoryInt16(int byteOffset);
        UInt32 ReadMemoryUInt32(int byteOffset);
        Int32 ReadMemoryInt32(int byteOffset);
        Single ReadMemorySingle(int byteOffset);
        UInt64 ReadMemoryUInt64(int byteOffset);
        Int64 ReadMemoryInt64(int byteOffset);
        Double ReadMemoryDouble(int byteOffset);
        #endregion

        #endregion
    }
}
