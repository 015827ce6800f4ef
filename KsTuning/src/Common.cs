/*
 * Shared enums and interface contracts for the tuning tool. They cover per-module view-models,
 * models, configurations, I/O variables, builders, downloaders, validators and save/load helpers.
 * Nothing here has behavior of its own: the enums carry values and attribute metadata, and the
 * interfaces fix the members that the classes implementing them must expose. The members that are
 * INotifyPropertyChanged-based or RelayCommand-based are the surface that WPF bindings and buttons
 * attach to.
 */
using System;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Reflection;
using KingSTARKScope;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.API;
using System.Linq;
using System.Collections;
using System.Text;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using KSM64;
using System.Windows.Controls;
using RennoLix.KINGSTAR.DataProcessing;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning {
	/// <summary>
	/// Selects the kind of subsystem: online, offline, or the separate axis-offline variant.
	/// </summary>
	public enum ClassSubsystemType {
		type_Online,
		type_Offline,
		type_AxelOffline
	}

	/// <summary>
	/// Each member carries attribute metadata about its wire shape. NumericTypeInfo gives the bit
	/// width and the number kind (for example INT24 is 24 bits SignedInt, and LREAL is 64 bits
	/// Floating). ArrayElementInfo gives the width and kind of one element of an array type.
	/// TypeLength(128) on GUID gives its total length, and STRING has no attribute at all. BOOL is
	/// pinned to 0, so every later member's numeric value is its position in this list, and
	/// inserting a member shifts all values after it.
	/// </summary>
	public enum EsiBaseType {
		[NumericTypeInfo(1, NumberType.UnsignedInt)]
		BOOL = 0,
		[NumericTypeInfo(1, NumberType.UnsignedInt)]
		BOOLEAN,
		[NumericTypeInfo(8, NumberType.UnsignedInt)]
		BYTE,
		[NumericTypeInfo(16, NumberType.UnsignedInt)]
		WORD,
		[NumericTypeInfo(32, NumberType.UnsignedInt)]
		DWORD,
		[NumericTypeInfo(1, NumberType.UnsignedInt)]
		BIT1,
		[NumericTypeInfo(2, NumberType.UnsignedInt)]
		BIT2,
		[NumericTypeInfo(3, NumberType.UnsignedInt)]
		BIT3,
		[NumericTypeInfo(4, NumberType.UnsignedInt)]
		BIT4,
		[NumericTypeInfo(5, NumberType.UnsignedInt)]
		BIT5,
		[NumericTypeInfo(6, NumberType.UnsignedInt)]
		BIT6,
		[NumericTypeInfo(7, NumberType.UnsignedInt)]
		BIT7,
		[NumericTypeInfo(8, NumberType.UnsignedInt)]
		BIT8,
		/// <summary>
		/// BITARR8 shares BIT8's 8-bit unsigned metadata; only the enum value tells them apart.
		/// </summary>
		[NumericTypeInfo(8, NumberType.UnsignedInt)]
		BITARR8,
		[NumericTypeInfo(16, NumberType.UnsignedInt)]
		BITARR16,
		[NumericTypeInfo(32, NumberType.UnsignedInt)]
		BITARR32,
		[NumericTypeInfo(8, NumberType.SignedInt)]
		SINT,
		[NumericTypeInfo(16, NumberType.SignedInt)]
		INT,
		[NumericTypeInfo(24, NumberType.SignedInt)]
		INT24,
		[NumericTypeInfo(32, NumberType.SignedInt)]
		DINT,
		[NumericTypeInfo(40, NumberType.SignedInt)]
		INT40,
		[NumericTypeInfo(48, NumberType.SignedInt)]
		INT48,
		[NumericTypeInfo(56, NumberType.SignedInt)]
		INT56,
		[NumericTypeInfo(64, NumberType.SignedInt)]
		LINT,
		[NumericTypeInfo(8, NumberType.UnsignedInt)]
		USINT,
		[NumericTypeInfo(16, NumberType.UnsignedInt)]
		UINT,
		[NumericTypeInfo(24, NumberType.UnsignedInt)]
		UINT24,
		[NumericTypeInfo(32, NumberType.UnsignedInt)]
		UDINT,
		[NumericTypeInfo(40, NumberType.UnsignedInt)]
		UINT40,
		[NumericTypeInfo(48, NumberType.UnsignedInt)]
		UINT48,
		[NumericTypeInfo(56, NumberType.UnsignedInt)]
		UINT56,
		[NumericTypeInfo(64, NumberType.UnsignedInt)]
		ULINT,
		[NumericTypeInfo(32, NumberType.Floating)]
		REAL,
		[NumericTypeInfo(64, NumberType.Floating)]
		LREAL,
		/// <summary>
		/// The array members describe their element, not the array, so any length must come from
		/// elsewhere.
		/// </summary>
		[ArrayElementInfo(8, NumberType.UnsignedInt)]
		ARRAY_OF_BYTE,
		[ArrayElementInfo(16, NumberType.UnsignedInt)]
		ARRAY_OF_UINT,
		[ArrayElementInfo(16, NumberType.SignedInt)]
		ARRAY_OF_INT,
		[ArrayElementInfo(8, NumberType.SignedInt)]
		ARRAY_OF_SINT,
		[ArrayElementInfo(32, NumberType.SignedInt)]
		ARRAY_OF_DINT,
		[ArrayElementInfo(32, NumberType.UnsignedInt)]
		ARRAY_OF_UDINT,
		[ArrayElementInfo(8, NumberType.UnsignedInt)]
		ARRAY_OF_USINT,
		[TypeLength(128)]
		GUID,
		STRING
	}

	/// <summary>
	/// Result of a save prompt. MainWindowVM.OnWindowClosing treats Yes from
	/// ISaveLoadHelper.SaveUnsavedChanges as "abort closing", and No as "carry on".
	/// </summary>
	public enum CancelAction {
		No = 0,
		Yes,
	}

	/// <summary>
	/// Coarse state of a device, exposed through IModuleVM.DeviceState.
	/// </summary>
	public enum DeviceState {
		PoweredOn,
		PoweredOff,
		Running,
		Alarming,
		Offline,
	}

	/// <summary>
	/// Access rights of a CoE object: read-only, read-write, write-only, or none.
	/// </summary>
	public enum CoeAccessType {
		RO,
		RW,
		WO,
		None
	}

	/// <summary>
	/// Whether settings are downloaded after asking the user, automatically, or not at all.
	/// </summary>
	public enum DownloadBehavior {
		AskUser,
		Auto,
		DoNotDownload
	}

	/// <summary>
	/// Records what started a matching of devices: opening a file, connecting to hardware, or a
	/// connection made by another application.
	/// </summary>
	public enum DeviceMatchingTriggerSource {
		OpenFile,
		ConnectToHardware,
		ConnectedByOtherApp,
	}

	/// <summary>
	/// Passed to IAxisDownloader.DownlaodSettings to choose whether errors are shown in pop-ups
	/// during a download.
	/// </summary>
	public enum DownloadOption {
		PopupErrors,
		DoNotPopupErrors
	}



	/// <summary>
	/// Contract for a module's view-model. IsOnline/IsOffline and OnlineVisible/OfflineVisible are
	/// paired state and visibility views, so bindings can use whichever form they need.
	/// </summary>
	public interface IModuleVM : INotifyPropertyChanged {
		// True if the associated module is an axis.
		bool IsAxis { get; }

		int Index { get; }
		string CustomName { get; }

		//// True if the associated module is logically online.
		bool IsOnline { get; }
		//// True if the associated module is logically offline.
		bool IsOffline { get; }

		// Visibility of online description text, online icons.
		System.Windows.Visibility OnlineVisible { get; }
		// Visibility of offline description text, offline icons.
		System.Windows.Visibility OfflineVisible { get; }

		DeviceState DeviceState { get; }
	}


	/// <summary>
	/// Each Is...ButtonEnabled flag belongs to the RelayCommand of the same name, so a button's
	/// enabled state can be bound separately from its command.
	/// </summary>
	public interface IAxisVM : IModuleVM, INotifyPropertyChanged {
		bool IsResetAlarmButtonEnabled { get; }

		bool IsEnableAxisButtonEnabled { get; }

		bool IsResetPositionButtonEnabled { get; }

		RelayCommand ResetAlarmCommand { get; }

		RelayCommand EnableAxisCommand { get; }

		RelayCommand ResetPositionCommand { get; }

		bool IsDevicePanelVisible { get; }
	}
	/// <summary>
	/// Joins the module data, its comparison info, its live online object and its online flags into
	/// one model. It adds only the export-inclusion flag.
	/// </summary>
	public interface IModuleModel : IModule, IModuleComparisonInfo, INotifyPropertyChanged, IOnlineModuleOwner, IOnlineInfo {
		bool IsIncludedForExport { get; set; }
	}



	public interface IIoModel : IModuleModel, IIoModule, IIoModuleComparisonInfo {
		bool IsOperating { get; }
	}


	/// <summary>
	/// Adds running and alarm flags and the Live object on top of the axis data. IOnlineAxisOwner
	/// supplies the internal online axis, which may be null while offline.
	/// </summary>
	public interface IAxisModel : IModuleModel, IAxis, IOnlineAxisOwner {
		bool IsRunning { get; }
		bool IsAlarming { get; }

		IAxisLive Live { get; }
	}


	public interface IOnlineInfo : INotifyPropertyChanged {

		// Whether the module is logically online.
		bool IsOnline { get; }
		// Whether the module isn't logically online.
		bool IsOffline { get; }

	}

	public interface IOnlineModuleOwner {
		// The live object of the module - may be null if module not online.
		Module InternalOnlineModule { get; }
	}

	public interface IOnlineAxisOwner {
		// The live object of the axis - may be null if module not online.
		Axis InternalOnlineAxis { get; }
	}


	/// <summary>
	/// IndexConfigVal and CustomNameConfigVal expose plain values next to the Setting&lt;int&gt;
	/// Index and Setting&lt;string&gt; CustomName wrappers. The remaining Setting&lt;T&gt; members
	/// hold identity data (vendor, product, revision, serial, aliases) and process-data lengths.
	/// The three collections are settable, so a whole variable or init-command list can be swapped
	/// at once.
	/// </summary>
	public interface IModuleConfig : INotifyPropertyChanged {
		int IndexConfigVal { get; }
		string CustomNameConfigVal { get; }
		bool IsSimulatedDevice { get; }
		ModuleType ModuleType { get; }

		Setting<int> Index { get; }
		Setting<string> CustomName { get; }
		Setting<uint> InputLength { get; }
		Setting<uint> OutputLength { get; }
		Setting<bool> IsIncludedForExport { get; }
		Setting<int> Alias { get; }
		Setting<string> Name { get; }
		Setting<uint> ProductCode { get; }
		Setting<uint> RevisionNumber { get; }
		Setting<uint> SerialNumber { get; }
		Setting<uint> VendorId { get; }
		Setting<uint> SlaveId { get; }
		Setting<ushort> EthercatAlias { get; }

		ObservableCollection<IInputVar> InputVariables { get; set; }
		ObservableCollection<IOutputVar> OutputVariables { get; set; }
		ObservableCollection<ISdoInitCommand> SdoInitCommands { get; set; }
		event ModuleConfigChangedEventHandler ModuleConfigChanged;
	}


	public interface IIoConfig : IModuleConfig, INotifyPropertyChanged {
		void UpdateSettingValuesByIO();
	}


	/// <summary>
	/// Axis-level settings: units, soft limits, limit and homing sensors, homing, motion limits and
	/// two PID blocks. Several come in max/min or positive/negative pairs whose checks are grouped
	/// in IAxisConfigValidator's TriggerValidations methods.
	/// </summary>
	public interface IAxisConfig : IModuleConfig, INotifyPropertyChanged {
		void UpdateSettingValuesByAxis(bool updateActualValueOnly);
		Setting<uint> Resolution { get; }
		UnitConfig Unit { get; }
		UnitConfig InternalUnit { get; }
		Setting<double> PosToVelRatio { get; }
		Setting<bool> TorqueReverse { get; }
		Setting<bool> EnablePositiveSoftLimit { get; }
		Setting<bool> EnableNegativeSoftLimit { get; }
		Setting<double> PositiveSoftLimit { get; }
		Setting<double> NegativeSoftLimit { get; }
		SensorConfig NegativeLimit { get; }
		SensorConfig PositiveLimit { get; }
		SensorConfig HomingSwitch { get; }
		Setting<double> HomingMaximumVelocity { get; }
		Setting<double> HomingMinimumVelocity { get; }
		Setting<double> HomingAcceleration { get; }
		Setting<double> HomingDeceleration { get; }
		Setting<int> SlaveHomingMode { get; }
		Setting<HomingModeWrapper> HomingMode { get; }
		Setting<MC_DirectionWrapper> HomingDirection { get; }
		Setting<MotionProfileTypeWrapper> MotionProfileType { get; }
		Setting<double> MaxVelocity { get; }
		Setting<double> MinVelocity { get; }
		Setting<double> MaxTorquePid { get; }
		Setting<double> MaxAcceleration { get; }
		Setting<double> MaxDeceleration { get; }
		Setting<double> MaxJerk { get; }
		Setting<double> MaxJolt { get; }
		Setting<double> MaxVelocityPid { get; }
		Setting<double> MaxPositionLag { get; }
		Setting<double> IntargetRange { get; }
		PidConfig VelocityPid { get; }
		PidConfig TorquePid { get; }
	}


	/// <summary>
	/// Describes one process-data variable. Name/NameInput and Offset/OffsetInput pair a value with
	/// the text the user typed. IEditableObject gives the BeginEdit/CancelEdit/EndEdit cycle that
	/// grid row editing uses.
	/// </summary>
	public interface IInputOutputVarBase : IEditableObject, IDisposable {
		string Name { get; set; }
		string NameInput { get; set; }
		int Offset { get; set; }
		string OffsetInput { get; set; }
		IoVarOffsetUnit OffsetUnit { get; }
		BitRange BitRange { get; }
		bool IsOutOfExpectedLength { get; }
		bool IsOutOfActualLength { get; }
		bool IsCurrentValueReadFailed { get; }


		/// <summary>
		/// IoDataTypes is the list of choices offered for Type. TypeSortSequence and
		/// CurrentValueSortSequence give sortable keys for the Type column and the text
		/// CurrentValue column.
		/// </summary>
		Array IoDataTypes { get; }
		IoDataType Type { get; set; }
		int TypeSortSequence { get; }
		int BitSize { get; }


		bool IsOnline { get; }
		bool IsUserAllowedToChangeNumberFormat { get; }
		NumberFormat Format { get; set; }
		BindingItem FormatBindingItem { get; set; }

		string CurrentValue { get; }
		double CurrentValueSortSequence { get; }

		/// <summary>
		/// Refreshes CurrentValue asynchronously. IsCurrentValueReadFailed reports whether that
		/// read failed.
		/// </summary>
		Task UpdateCurrentValue();
	}

	/// <summary>
	/// Output variables add a text OutputValue and an asynchronous Write that sends it.
	/// </summary>
	public interface IOutputVar : IInputOutputVarBase, IEditableObject, IDisposable {
		string OutputValue { get; set; }

		Task Write();
	}



	/// <summary>
	/// Groups one module's view-model, model and configuration under a shared Index and ModuleType.
	/// </summary>
	public interface IModuleCamp {

		IModuleVM ModuleVM { get; }
		IModuleModel Module { get; }
		IModuleConfig ModuleConfig { get; }
		int Index { get; }
		ModuleType ModuleType { get; }

	}








	/// <summary>
	/// The online overload builds from a live axis model. The offline overload builds only from
	/// identity values (vendor id, product code, revision, serial number, name) plus an index and a
	/// custom name.
	/// </summary>
	public interface IAxisCampBuilder {
		AxisCamp BuildCampForOnlineAxis(IAxisModel axis);
		AxisCamp BuildCampForOfflineAxis(string customName, int index, uint vendorId, uint productCode, uint revision, uint serialNumber, string name);
	}

	public interface IIoCampBuilder {
		IoCamp BuildCampForOnlineIO(IIoModel io);
		IoCamp BuildCampForOfflineIO(string customName, int index, uint vendorId, uint productCode, uint revision, uint serialNumber, string name);
	}

	/// <summary>
	/// IsDiff reports whether there is anything to download. DownlaodSettings runs the download and
	/// returns a DownloadReport.
	/// </summary>
	public interface IAxisDownloader {
		bool IsDiff { get; }
		Task<DownloadReport> DownlaodSettings(DownloadOption options);
	}

	/// <summary>
	/// Each method creates a typed SDO accessor for one object of the given module. The object is
	/// addressed by a 16-bit index and an 8-bit sub-index. The string and buffer variants also need
	/// an explicit length, and the string variant needs the Encoding used to turn bytes into text.
	/// </summary>
	public interface ISdoFactory {
		IByteSdoObject CreateByteSdoObject(Module commandedModule, ushort index, byte subIndex);
		ISByteSdoObject CreateSByteSdoObject(Module commandedModule, ushort index, byte subIndex);
		IUInt16SdoObject CreateUInt16SdoObject(Module commandedModule, ushort index, byte subIndex);
		IInt16SdoObject CreateInt16SdoObject(Module commandedModule, ushort index, byte subIndex);
		IUInt32SdoObject CreateUInt32SdoObject(Module commandedModule, ushort index, byte subIndex);
		IInt32SdoObject CreateInt32SdoObject(Module commandedModule, ushort index, byte subIndex);
		ISingleSdoObject CreateSingleSdoObject(Module commandedModule, ushort index, byte subIndex);
		IStringSdoObject CreateStringSdoObject(Module commandedModule, ushort index, byte subIndex, int length, Encoding encoding);
		IBufferSdoObject CreateBufferSdoObject(Module commandedModule, ushort index, byte subIndex, int length);
	}

	public interface IIoUploadVM : INotifyPropertyChanged {
		bool IsDiff { get; }
		RelayCommand UploadCommand { get; }
	}


	public interface IIOsUploadVM : INotifyPropertyChanged {
		bool IsDiff { get; }
		RelayCommand UploadCommand { get; }
	}

	public interface IAxesDownloadUploadVM : INotifyPropertyChanged {
		bool IsDiff { get; }
		RelayCommand DownloadCommand { get; }
		RelayCommand UploadCommand { get; }
	}

	public interface IAxisDownloadUploadVM : INotifyPropertyChanged {
		bool IsDiff { get; }
		RelayCommand DownloadCommand { get; }
		RelayCommand UploadCommand { get; }
	}

	/// <summary>
	/// Each Validate_ method takes the raw text of one input field and returns a string result for
	/// that field.
	/// </summary>
	public interface IModuleConfigValidator {
		string Validate_Index(string textInput);
		string Validate_InputLenght(string textInput);
		string Validate_OutputLenght(string textInput);
	}

	/// <summary>
	/// The TriggerValidations_ methods cover the paired settings (soft limits, homing velocities,
	/// velocities), so both members of a pair can be rechecked together when either one changes.
	/// </summary>
	public interface IAxisConfigValidator {
		string Validate_UnitNumerator(string textInput);
		string Validate_UnitDenominator(string textInput);
		string Validate_PosToVelRatio(string textInput);
		string Validate_PositiveSoftLimit(string textInput);
		string Validate_NegativeSoftLimit(string textInput);
		string Validate_Homing_MaxVelocity(string textInput);
		string Validate_Homing_MinVelocity(string textInput);
		string Validate_Homing_Acceleration(string textInput);
		string Validate_Homing_Deceleration(string textInput);
		string Validate_Homing_SlaveHomingMode(string textInput);
		string Validate_MaxVelocity(string textInput);
		string Validate_MinVelocity(string textInput);
		string Validate_MaxTorquePid(string textInput);
		string Validate_MaxAcceleration(string textInput);
		string Validate_MaxDeceleration(string textInput);
		string Validate_MaxJerk(string textInput);
		string Validate_MaxJolt(string textInput);
		string Validate_MaxVelocityPid(string textInput);
		string Validate_MaxPositionLag(string textInput);
		string Validate_IntargetRange(string textInput);
		string Validate_PidInputValue(string textInput);

		void TriggerValidations_PositiveAndNegativeSoftLimit();
		void TriggerValidations_MaxMinHomingVelocity();
		void TriggerValidations_MaxMinVelocity();
	}


	public interface IDisableDiffInfo : INotifyPropertyChanged {
		bool DisableDiff { get; }
	}
	public interface IModificationState : INotifyPropertyChanged {
		//Indicates whether the target is different from its original.
		bool IsDiff { get; }


	}



	/// <summary>
	/// SelectedSimpleControlMode is the bound BindingItem, and SelectedSimpleControlModeVal is the
	/// same choice as the enum. SetSelectedSimpleControlMode selects by enum value. The
	/// IsXModeSupported flags sit next to the IsXModeSelected flags, and IsSelectedModeSupported
	/// combines the two for the current choice.
	/// </summary>
	public interface IAxisUiControlModeManager : INotifyPropertyChanged {
		IEnumerable<BindingItem> SimpleControlModeValues { get; }

		IEnumerable<BindingItem> AvailableSimpleControlModes { get; }

		BindingItem SelectedSimpleControlMode { get; set; }

		SimpleControlMode SelectedSimpleControlModeVal { get; }


		void SetSelectedSimpleControlMode(SimpleControlMode mode);

		bool IsPositionModeSelected { get; }
		bool IsVelocityModeSelected { get; }
		bool IsTorqueModeSelected { get; }

		bool IsPositionModeSupported { get; }
		bool IsVelocityModeSupported { get; }
		bool IsTorqueModeSupported { get; }
		bool IsSelectedModeSupported { get; }
	}


	public interface IDataGenerator {
		SubsystemData CreateSubsystemData();
	}



	/// <summary>
	/// One LoadData overload per level (subsystem, IO module, axis), each pairing a configuration
	/// and model with the matching data object.
	/// </summary>
	public interface IDataLoader {
		void LoadData(ISubsystemConfig config, SubsystemData data);
		void LoadData(IIoConfig config, IIoModel io, IoModuleData data);
		void LoadData(IAxisConfig config, IAxisModel axis, AxisData data);
	}

	/// <summary>
	/// The _WithDialog methods show file dialogs. OpenFileCore opens a given path without one.
	/// SaveUnsavedChanges returns CancelAction so callers know whether to abort.
	/// </summary>
	public interface ISaveLoadHelper {
		void Save_WithDialog();
		void SaveAs_WithDialog();
		CancelAction SaveUnsavedChanges();

		Task OpenFile_WithDialog();
		Task OpenFileCore(string filePath);
	}

	/// <summary>
	/// Pairs the slave recorded in a saved configuration with the slave found on the hardware, at
	/// the same Index.
	/// </summary>
	public interface IPair {

		int Index { get; }
		PairSlave Saved { get; }
		PairSlave Found { get; }
	}

}
