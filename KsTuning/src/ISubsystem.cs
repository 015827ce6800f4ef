/*
 * Groups the subsystem contracts. A config holds one Setting per option, from cycle time and auto
 * restart to the requested axis and IO counts; it can be refreshed from the subsystem or reset to
 * defaults, and it raises ConfigChanged. A validator returns a string for each count's text input,
 * and the info and operator extensions add change notification, a simulated-device permission and
 * flags for stop, start, restart and dispose.
 */
using RennoLix.KINGSTAR.Class;
using System.ComponentModel;

namespace KsTuning
{
	public interface ISubsystemConfig
	{
		Setting<CycleTimeWrapper> Cycle { get; }
		Setting<bool> AutoRestart { get; }
		Setting<bool> AutoRepair { get; }
		Setting<bool> AutoConfig { get; }
		Setting<bool> DcMasterShift { get; }
		Setting<bool> DcCheck { get; }
		Setting<AccessModeWrapper> Access { get; }
		Setting<bool> Torque { get; }
		Setting<bool> SynchronizedControlMode { get; }
		Setting<bool> ServoInput { get; }
		Setting<bool> ServoOutput { get; }
		Setting<bool> InternalPosition { get; }
		Setting<bool> Verbosity { get; }
		Setting<int> RequestedAxisCount { get; }
		Setting<int> RequestedIoCount { get; }
		Setting<bool> IsAllowedToCreateSimulatedDevices { get; }

		void UpdateValuesBySubsystem(bool updateActualValueOnly);
		void SetToDefaultValues();

		event SettingConfigChangedEventHandler ConfigChanged;
	}

	public interface ISubsystemConfigValidator
	{
		string Validate_RequestedAxisCount(string textInput);
		string Validate_RequestedIoCount(string textInput);
	}

	public interface ISubsystemInfoEx : ISubsystemInfo, INotifyPropertyChanged
	{
		bool IsAllowedToCreateSimulatedDevices { get; set; }
	}

	public interface ISubsystemOperatorEx : ISubsystemOperator, INotifyPropertyChanged
	{
		bool IsStoppingByCurrentApp { get; }
		bool IsStartingByCurrentApp { get; }
		bool IsRestartingByCurrentApp { get; }
		bool IsDisposingByCurrentApp { get; }
	}
}
