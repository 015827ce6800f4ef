/*
 * Describes the whole KINGSTAR subsystem: settable configuration flags and lists, read-only
 * runtime collections, and lifecycle calls. Start, Stop, Restart and RequestState return
 * IKsCommand, Destroy returns a Task, and UpdateConfiguration returns nothing. Shared memory, log
 * categories and data logging are reached through the same object, which publishes property
 * changes through INotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
	public interface ISubsystem : INotifyPropertyChanged
	{
		#region Cyclic update

		double Cycle { get; set; }

		#endregion

		#region Application safety

		KsAccessMode Access { get; set; }
		bool ServerLog { get; set; }
		bool ShutdownHandler { get; set; }

		#endregion

		#region Axis update sections

		bool AxisInput { get; set; }
		bool AxisOutput { get; set; }
		bool ActualVelocity { get; set; }
		bool ActualTorque { get; set; }
		bool ActualCurrent { get; set; }
		bool SecondEncoder { get; set; }
		bool SynchronizedControlMode { get; set; }
		bool FollowingError { get; set; }
		bool TouchProbe { get; set; }
		bool ProfilePosition { get; set; }
		bool MaxTorque { get; set; }
		bool MaxCurrent { get; set; }

		#endregion

		#region Diagnostics

		bool AutoRestart { get; set; }
		bool AutoRepair { get; set; }
		bool AutoConfig { get; set; }
		bool Redundancy { get; set; }
		bool HotConnect { get; set; }

		#endregion

		#region Torque Offset

		bool TorqueOffset { get; set; }

		#endregion

		#region EtherCAT distributed clock properties

		bool Dc { get; set; }
		bool DcMasterShift { get; set; }
		bool DcCheck { get; set; }
		int DcReference { get; set; }

		#endregion

		#region Parameter update

		bool AutoUpdate { get; set; }

		#endregion

		#region Configured items

		/// <summary>
		/// The configured lists are settable ILists, whereas the runtime items are exposed as
		/// ReadOnlyCollection. Callers therefore cannot add or remove runtime axes, modules,
		/// groups, tables or triggers through those.
		/// </summary>
		IList<IoConfiguration> ConfiguredIoModules { get; set; }
		IList<AxisConfiguration> ConfiguredAxes { get; set; }
		IList<ModuleConfiguration> ConfiguredModules { get; set; }

		#endregion

		#region Runtime items

		System.Collections.ObjectModel.ReadOnlyCollection<IAxis> Axes { get; }
		System.Collections.ObjectModel.ReadOnlyCollection<IIoModule> IoModules { get; }
		System.Collections.ObjectModel.ReadOnlyCollection<IGroup> Groups { get; }
		System.Collections.ObjectModel.ReadOnlyCollection<ICamTable> Tables { get; }
		System.Collections.ObjectModel.ReadOnlyCollection<ITrigger> Triggers { get; }

		#endregion

		#region Miscellaneous

		bool Initialized { get; }
		bool Started { get; }
		EthercatState State { get; }
		bool Logging { get; }
		/// <summary>
		/// Alias here is a bool switch, unlike IModule.Alias, which is an int.
		/// </summary>
		bool Alias { get; set; }
		double HeartbeatTimeout { get; set; }
		bool Heartbeat { get; set; }
		UInt64 DcSystemTime { get; }
		int CustomerId { get; }
		#endregion

		#region Ethercat slaves

		System.Collections.ObjectModel.ReadOnlyCollection<ISlave> Slaves { get; }
		#endregion

		#region Variables

		/// <summary>
		/// Provides access to create KingStar user variables.
		/// </summary>
		IVariableRepository UserVariableRepository { get; }

		#endregion

		#region Main functions

		void UpdateConfiguration();
		IKsCommand Start();
		IKsCommand Stop();
		IKsCommand RequestState(EthercatState state);
		/// <summary>
		/// Destroy is the only lifecycle member that returns a Task, so awaiting it is how a caller
		/// learns that teardown has completed.
		/// </summary>
		Task Destroy();
		IKsCommand Restart();

		#endregion

		#region Runtime groups

		/// <summary>
		/// Obsolete with error set to true makes any call to AddGroup fail to build; groups are
		/// read from the Groups collection instead.
		/// </summary>
		[Obsolete("This function is deprecated as groups are automatically loaded at startup.", true)]
		IGroup AddGroup();

		#endregion

		#region Heartbeat function

		void PulseHeartbeat();

		#endregion

		#region Memory function

		#region WriteMemory

		/// <summary>
		/// Unlike module outputs, the bool memory write takes a byte offset and a separate bit
		/// offset, so bit 3 of byte 2 is WriteMemory(2, 3, true). WriteMemory(2, 3) without a bool
		/// binds to the Int32 overload.
		/// </summary>
		void WriteMemory(int byteOffset, int bitOffset, bool value);
		void WriteMemory(int byteOffset, byte value);
		void WriteMemory(int byteOffset, char value);
		void WriteMemory(int byteOffset, UInt16 value);
		void WriteMemory(int byteOffset, Int16 value);
		void WriteMemory(int byteOffset, UInt32 value);
		void WriteMemory(int byteOffset, Int32 value);
		void WriteMemory(int byteOffset, float value);
		void WriteMemory(int byteOffset, UInt64 value);
		void WriteMemory(int byteOffset, Int64 value);
		void WriteMemory(int byteOffset, double value);

		#endregion

		#region ReadMemory

		/// <summary>
		/// Reads mirror the writes one for one with the type in the name; ReadMemoryBool takes the
		/// same byte-and-bit offset pair.
		/// </summary>
		bool ReadMemoryBool(int byteOffset, int bitOffset);
		byte ReadMemoryByte(int byteOffset);
		char ReadMemorySByte(int byteOffset);
		UInt16 ReadMemoryUInt16(int byteOffset);
		Int16 ReadMemoryInt16(int byteOffset);
		UInt32 ReadMemoryUInt32(int byteOffset);
		Int32 ReadMemoryInt32(int byteOffset);
		float ReadMemorySingle(int byteOffset);
		UInt64 ReadMemoryUInt64(int byteOffset);
		Int64 ReadMemoryInt64(int byteOffset);
		double ReadMemoryDouble(int byteOffset);

		#endregion

		#endregion

		#region Log utilities

		/// <summary>
		/// Categories are plain ints; SetCategoryName and GetCategoryName attach and look up a name
		/// for one.
		/// </summary>
		void DebugMessage(int Category, KsLogSeverity Severity, string Message);
		void SetCategoryName(int Category, string Name);
		string GetCategoryName(int Category);

		#endregion

		#region Data logging

		/// <summary>
		/// Log takes the channels, the index of the trigger channel, a trigger value and type, and
		/// a duration, and returns an ILogCommand; StopAllLogs needs no handle.
		/// </summary>
		ILogCommand Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration);
		void StopAllLogs();
		#endregion
	}
}
