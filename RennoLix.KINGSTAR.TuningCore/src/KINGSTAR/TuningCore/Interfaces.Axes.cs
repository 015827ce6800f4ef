/*
 * Declares the axis-side and persistence contracts of the tuning tool. One group picks axes for
 * motion within a licensed count and downloads defaults to them. Another covers dialogues and view
 * models for download and upload. The rest read, generate and load SubsystemData, handle the
 * connection step with a ConfigStateBackup, read and write axis and cam scripts, and match
 * devices. IAxisConfig holds each axis setting as a Setting<T> alongside config versus actual axis
 * mode. IAxisModel joins many smaller interfaces into one live axis.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using ESIBase;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IAxesConnectedHelper
    {
        // returns AxesAndIoForMotion
        (bool isSelected, IEnumerable<AxisCamp> selectedAxes) SelectAxesForMotion(IEnumerable<AxisCamp> axes, int licensedAxes);
        /// <summary>
        /// Takes the selection returned by SelectAxesForMotion and completes asynchronously.
        /// </summary>
        System.Threading.Tasks.Task SetToDefaultMotionSettingsAndDownload(IEnumerable<AxisCamp> axesForMotion);
    }

    public interface IAskForDownloadForActionService
    {
        (bool isDownloadRequired, bool setAutoForEther) ShowDialogue(bool isAutoDownloadChecked);
    }
    public interface IAskToDownloadMultipleAxesDialogueService
    {
        bool ShowDialogue(bool isAxis);
    }
    public interface IDisableAndSetControlModeDialogueService
    {
        bool ShowDialogue(string changeControlModeText);
    }

    // Used when downloading multiple axes
    public interface IAxesDownloadUploadVM : INotifyPropertyChanged
    {
        bool IsDiff { get; }
        RelayCommand DownloadCommand { get; }
        RelayCommand UploadCommand { get; }
    }
    public interface IAxisDownloadUploadVM : INotifyPropertyChanged
    {
        bool IsDiff { get; }
        RelayCommand DownloadCommand { get; }
        RelayCommand UploadCommand { get; }
    }
    public interface IIOsDownloadUploadVM : INotifyPropertyChanged
    {
        bool IsDiff { get; }
        RelayCommand DownloadCommand { get; }
        RelayCommand UploadCommand { get; }
    }

    public interface IAxisDownloader
    {
        bool IsDiff { get; }
        /// <summary>
        /// The DialogueOption chooses whether failures pop up; the Task&lt;bool&gt; carries the
        /// outcome.
        /// </summary>
        Task<bool> DownloadSettings(DialogueOption options);
    }

    public interface IFileReader
    {
        /// <summary>
        /// Returns SubsystemData for the given path.
        /// </summary>
        SubsystemData TryReadFile(string filePath);
    }

    public interface ISubsystemToolLaunchArgParser //uses ISutsystemToolSettings
    {
        bool ProcessLaunchArguments();
        void SaveSettings();
    }

    public interface IDataGenerator
    {
        SubsystemData ToSubsystemData();
    }

    /// <summary>
    /// Loads into an existing config object: I/O and axis data are applied per module with both
    /// config and live model, and non-module data separately.
    /// </summary>
    public interface IDataLoader
    {
        void LoadIoDataToConfig(IIoConfig config, IIoModel io, IoModuleData data);
        void LoadAxisDataToConfig(IAxisConfig config, IAxisModel axis, AxisData data);
        void LoadNonModuleDataToConfig(SubsystemData data);
    }

    public interface IConnectedHandler
    {
        /// <summary>
        /// executeSdoInitCommands chooses whether the SDO init commands run as part of the
        /// asynchronous connection step.
        /// </summary>
        System.Threading.Tasks.Task OnConnected(ConfigStateBackup backup, bool executeSdoInitCommands);
    }

    public interface IAxisScript
    {
        /// <summary>
        /// Reading takes the project Version, so parsing can depend on it; writing needs no
        /// arguments.
        /// </summary>
        void ReadKsAxes(Version projectVersion);
        void WriteKsAxes();
    }

    public interface ICamScript
    {
        void ReadKsCamTables();
        void WriteKsCamTables();
    }

    public interface IDeviceMatchingTrigger
    {
        MatchingResult MatchingDevices(ModulesData projectModules);
    }

    public interface IDBGetter
    {
        Task<Dictionary<DBType, String>> GetDBsForConnectedRuntime();
        Dictionary<DBType, String> GetLastUsedDBs();
    }

    public interface IAxisConfig : IModuleConfig, INotifyPropertyChanged, IModuleNameConfig, IModuleIoConfig
    {
        /// <summary>
        /// updateTarget is passed to every Update... method here, selecting which side of each
        /// setting the values go to.
        /// </summary>
        void UpdateSettingValuesByAxis(UpdateTarget updateTarget);

        void UpdateMotionProfileSettings(McProfileSettings motionProfile, UpdateTarget updateTarget);
        void UpdatePidSettings(bool isVelocityPid, McPidSettings pid, UpdateTarget updateTarget);

        // Config, Motion
        // setting for "control mode" on behalf of settings of PowerStage on ESI
        Setting<McControlModeWrapper> InitialControlMode { get; }

        #region Control Mode

        void SetAxisModeConfigValue(AxisMode axisMode); // Used in Set AxisMode(Config before selecting Setup On/Off)
        /// <summary>
        /// Config and actual axis modes are kept apart; AxisModeConfigActualDiff and
        /// IsConfigMotionButActualManual are read-only comparisons of the two.
        /// </summary>
        AxisMode AxisMode_ConfigValue { get; }
        AxisMode AxisMode_ActualValue { get; }
        bool AxisModeConfigActualDiff { get; }
        bool IsConfigMotionButActualManual { get; }

        #endregion

        // Config
        Setting<uint> Resolution { get; }
        Setting<bool> UnitConversion { get; }
        UnitConfig Unit { get; }
        UnitConfig SecondEncoder { get; }

        // Config, Motion
        Setting<double> PosToVelRatio { get; }
        Setting<bool> TorqueReverse { get; }

        // Config, Input Oputput
        Setting<bool> EnableModulo { get; }
        Setting<double> ModuloValue { get; }
        Setting<bool> EnablePositiveSoftLimit { get; }
        Setting<bool> EnableNegativeSoftLimit { get; }
        Setting<double> PositiveSoftLimit { get; }
        Setting<double> NegativeSoftLimit { get; }
        SwitchConfig NegativeLimit { get; }
        SwitchConfig PositiveLimit { get; }
        SwitchConfig HomeSwitch { get; }
        Setting<int> SlaveHomingMode { get; }
        Setting<double> SlaveHomeOffset { get; }
        Setting<double> FeedbackDelay { get; }
        Setting<MotionProfileTypeWrapper> MotionProfileType { get; }
        Setting<double> MotionProfileMaximumVelocity { get; }
        Setting<double> MotionProfileMaximumFollowingError { get; }
        Setting<double> MotionProfileMinimumFollowingError { get; }
        Setting<double> MotionProfileAcceleration { get; }
        Setting<double> MotionProfileDeceleration { get; }
        Setting<double> MotionProfileJerk { get; }
        Setting<double> MotionProfileJolt { get; }
        PidConfig VelocityPid { get; }
        PidConfig TorquePid { get; }                           
        Setting<double> TorquePidMaximumOutput { get; }
        Setting<double> TorquePidMinimumOutput { get; }
        Setting<double> VelocityPidMaximumOutput { get; }
        Setting<double> VelocityPidMinimumOutput { get; }
        Setting<bool> SaveAndRestoreActualPositionOffset { get; }
        Setting<double> ActualPositionOffsetForRestore { get; }

        // For Units
        double GetUnitPerRevolutionConfigValue();

        // for uploaded values
        IEnumerable<SwitchConfig> Switches { get; }
    }

    public interface IAxisErrorInfo
    {
        bool IsAlarming { get; }

        bool HasError();
        string GetErrorSummary();
    }

    public interface IAxisRunningStatus
    {
        bool IsRunning { get; }
        bool IsRunningOrDirectTorque { get; }
    }

    /// <summary>
    /// Aggregates the module, EtherCAT state, online info, error, running and tuning contracts, so
    /// one reference gives the whole live axis.
    /// </summary>
    public interface IAxisModel : IModuleModel, IModule, INotifyPropertyChanged, IEtherCatState, IOnlineInfo, IAxisFull, IAxisErrorInfo, IAxisRunningStatus, ITunable
    {
        bool IsInManualOrNotSetMode { get; }
        bool IsInMotionMode { get; }
        bool IsInOnlineMotionMode { get; }
        bool IsOpMotion { get; }
        string DistanceUnit { get; }
        string VelocityUnit { get; }
        string AccelerationAndDecelerationUnit { get; }
        string JerkUnit { get; }
        string JoltUnit { get; }

        IAxisLive Live { get; }
        
        /// <returns> Count in 1 unit circle. If unknown, return NaN </returns>
        double GetUnitPerRevolution();

        /// <returns> Count per unit distance. If unknown, return NaN </returns>
        double GetCountPerUnit();

        System.Threading.Tasks.Task PowerOffByControlWordAsync();

        event EventHandler DirectionChanged;
        /// <summary>
        /// Takes three flags, enable plus positive and negative direction enables, and completes
        /// asynchronously; PowerOffByControlWordAsync is a separate power-off path.
        /// </summary>
        System.Threading.Tasks.Task PowerAsync(bool enable, bool enablePositive, bool enableNegative);
    }
}
