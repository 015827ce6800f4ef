using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    public enum DeviceFunction
    {
        /// <summary>
        /// Each attribute lists the EtherCAT states in which this function may be used for that
        /// device kind; an attribute with no states lists none, so the function is not offered for
        /// that device kind.
        /// </summary>
        [MotionAxisStates(EthercatState.ecatOP, EthercatState.ecatSafeOP, EthercatState.ecatBoot, EthercatState.ecatPreOP, EthercatState.ecatInit, EthercatState.ecatOffline)]
        [ManualAxisStates]
        [IoDeviceStates]
        Config = 0, // for Axes: Op, SafeOp, Bootstrap, Preop, Init, Offline\\ for IoDevices: All

        /// <summary>
        /// Testing is offered only for motion axes in Op; manual axes and I/O devices list no
        /// states, so they never get it.
        /// </summary>
        [MotionAxisStates(EthercatState.ecatOP)]
        [ManualAxisStates]
        [IoDeviceStates]
        Testing = 1,

        /// <summary>
        /// Axes need Op for input and output, while I/O devices may use it in any state, including
        /// Offline.
        /// </summary>
        [MotionAxisStates(EthercatState.ecatOP)]
        [ManualAxisStates(EthercatState.ecatOP)]
        [IoDeviceStates(EthercatState.ecatOP, EthercatState.ecatSafeOP, EthercatState.ecatBoot, EthercatState.ecatPreOP, EthercatState.ecatInit, EthercatState.ecatOffline)]
        InputOutput = 2, // for Axes: Op\\ for IoDevices: All

        /// <summary>
        /// SDO access is listed for every state on every device kind, so it is the one function
        /// reachable from Offline for all of them.
        /// </summary>
        [MotionAxisStates(EthercatState.ecatOP, EthercatState.ecatSafeOP, EthercatState.ecatBoot, EthercatState.ecatPreOP, EthercatState.ecatInit, EthercatState.ecatOffline)]
        [ManualAxisStates(EthercatState.ecatOP, EthercatState.ecatSafeOP, EthercatState.ecatBoot, EthercatState.ecatPreOP, EthercatState.ecatInit, EthercatState.ecatOffline)]
        [IoDeviceStates(EthercatState.ecatOP, EthercatState.ecatSafeOP, EthercatState.ecatBoot, EthercatState.ecatPreOP, EthercatState.ecatInit, EthercatState.ecatOffline)]
        SDO = 3, // all

        /// <summary>
        /// Tuning is listed only for motion axes in Op, the same set as Testing.
        /// </summary>
        [MotionAxisStates(EthercatState.ecatOP)]
        [ManualAxisStates]
        [IoDeviceStates]
        Tuning = 4, // for Axes: Op
    }

    // ----------------------------------------
    // Interfaces
    // ----------------------------------------
    public interface IArrayInfoEditorService { PlcArrayInfo ShowDialogue(PlcArrayInfo initialInfo, int availableBits, int typeSizeInBit); }
    public interface IBlockSelectionDialgueService { ModbusBlock? ShowDialogue(ModbusBlock initialBlock); }
    public interface IAddressEditingForBlockChangedDialogueService { int? ShowDialogue(ModbusBlock block, int currentAddress, int variableBitSize, IModbusSpaceValidator spaceValidator); }
    /// <summary>
    /// A false result means Tuning is exited.
    /// </summary>
    public interface IConnectionNotFoundDialogueService { bool ShowDialogue(SubsystemUI subsystemUI); } // if not, exit Tuning
    public interface IConnectionStatusDownloadDialogueService { bool ShowDialogue(); }
    /// <summary>
    /// The view model and its module model are passed together, so both must refer to the same
    /// device.
    /// </summary>
    public interface IFoeDonwloadDialogueService { void ShowDialogue(IModuleVM moduleVM, IModuleModel module); }
    public interface IFoeUploadDialogueService { void ShowDialogue(IModuleVM moduleVM, IModuleModel module); }
    public interface IDownloadReportViewService
    {
        void ShowDialogue(string axisCustomName, IEnumerable<string> errors);
    }


    public enum IEC_Type
    {
        BOOL,
        SINT,
        USINT,
        INT,
        UINT,
        DINT,
        UDINT,
        BYTE,
        WORD,
        DWORD,
        REAL,
        LREAL,
        STRING
    }


    // Device Access
    [Flags]
    public enum EtherCATAccess : UInt16
    {
        /// <summary>
        /// Bits 0 to 2 are read rights and bits 3 to 5 are write rights, ordered PreOp, SafeOp, Op
        /// within each group; the combined values below depend on that layout.
        /// </summary>
        ReadPreOp    = 0b0000_0001,
        ReadSafeOp   = 0b0000_0010,
        ReadOp       = 0b0000_0100,
        WritePreOp   = 0b0000_1000,
        WriteSafeOp  = 0b0001_0000,
        WriteOp      = 0b0010_0000,

        /// <summary>
        /// 0b0000_0111 is ReadPreOp | ReadSafeOp | ReadOp (1 + 2 + 4 = 7).
        /// </summary>
        ReadInAllStates    = 0b0000_0111,
        /// <summary>
        /// 0b0011_1000 is WritePreOp | WriteSafeOp | WriteOp (8 + 16 + 32 = 56).
        /// </summary>
        WriteInAllStates   = 0b0011_1000,
        /// <summary>
        /// The read and write groups together (7 + 56 = 63); a new flag must use bit 6 or higher or
        /// it would fall inside these masks.
        /// </summary>
        ReadWriteInAllStates = 0b0011_1111
    }

    // Device State
    public enum DeviceState
    {
        PoweredOn,  //可启用
        PoweredOff, //可禁用
        Running,   //禁用不可用
        Alarming, //在发重启报警时，可启用与可禁用。在没有发送报警时，不可用
        Offline,    //离线
        Connected   //连接
    }

    // Selection on Connection Settings (Setup)
    public enum DownloadBehavior
    {
        /// <summary>
        /// AskUser prompts before downloading, so the user can refuse and leave device settings
        /// unchanged.
        /// </summary>
        AskUser, // Will prompt user before downloading data
        Auto     // Will automatically download data to devices after setup
    }

    // Selection on Disable Axis or Discard changed settings
    public enum DialogueOption
    {
        /// <summary>
        /// This only controls whether errors pop up; the download result is still returned.
        /// </summary>
        PopupErrors,    // Will popup a window showing things like the sdo download was failed
        DoNotPopupErrors        // Will not popup errors
    }

    /// <summary> How plc matching ended </summary>
    public enum DeviceMatchingEndedBy { Finished, UserCanceled, Skipped }

    /// <summary> FenbeVel runtime database saving information </summary>
    public interface IDBRepository
    {
        /// <summary> Get the remote database's timestamp </summary>
        /// <param name="dbType"> Which database </param>
        /// <returns> If null, no database is stored in KS </returns>
        Task<Nullable<long>> GetRemoteDBTimestamp(DBType dbType);

        /// <summary> Check if local cached dabatase timestamp >= the remote one, returns the path if matching </summary>
        /// <param name="dbType"> Which database </param>
        /// <param name="remoteDBTimestamp"> The target timestamp of the database file </param>
        /// <param name="runtimeDBUseTime"> The timestamp of when this KS runtime is created </param>
        /// <returns> The path if found </returns>
        string FindAndUseCachedDB(DBType dbType, long runtimeDBUseTime, long remoteDBTimestamp);

        /// <summary> Fetch the database from KS </summary>
        /// <param name="dbType"> Which database </param>
        /// <param name="runtimeDBUseTime"> The timestamp of when this KS runtime is created </param>
        /// <returns> The final local path of the database </returns>
        Task<String> FetchAndUseDB(DBType dbType, long runtimeDBUseTime);
        
        /// <summary> Get what databases have been recently used by the current KS runtime. </summary>
        Dictionary<DBType, String> GetLastUsedRuntimeDBs();
    }

    /// <summary> Helps record what database KS is using. </summary>
    public interface IDBUsageRecorder
    {
        /// <summary>Records a database usage entry for a runtime. Must be called everytime KS is creating a new runtime.</summary>
        /// <param name="host">What host does this KS run's on? Must be "RTX" or "WIN"</param>
        /// <param name="dbType">Which database does this runtime use?</param>
        /// <param name="dbPath">What specific database file is this runtime using? This information is used to find the database the runtime is using.</param>
        /// <param name="runtimeDBUseTime">The precise time when this KS runtime is created. It is reliable to assume the database is not changed after this time.</param>
        void AddUsage(String host, DBType dbType, String dbPath, long runtimeDBUseTime);

        /// <summary>Removes all usage entry for KS runtimes that has been closed.</summary>
        void RemoveClosedToolDBUsages();

        /// <summary> Gets all the lastest database usages.. Use this to save the used database file before the current KS runtime is closed. </summary>
        List<RuntimeDBUsage> GetLatestUsages();

        /// <summary>Gets a list of newest databases, at most "maxIZDBCacheCount" of them</summary>
        IEnumerable<String> GetDBToKeep(DBType iZDevices, int maxIZDBCacheCount);
    }

    /// <summary> Provides information about the configurations of this machine </summary>
    public interface IConfiguration
    {
        /// <summary> If true, it means the current tool is set to "offline" mode.
        /// This means the motion controller axel will not function.
        /// This, for one thing, affect the hardware dialogue, making it check for a "virtual master" instead of a "RTX" </summary>
        bool IsAxelOffline { get; }
    }

    /// <summary> Channel for use FenbeVel configuration setting changes </summary>
    public interface IConfigToolSettings
    {
        // ConfigToolSettings properties are propogated on app close.
        // Thus, they are available after app terminates.

        /// <summary> Channel for change SlaveAddress property in ConfigToolSettings class </summary>
        Boolean IsAliasSupportEnabledProcessCache { get; set; }

        /// <summary> Channel for change SaveAndRestorePositionOffset property in ConfigToolSettings class </summary>
        Boolean IsSaveAndRestorePositionOffsetEnabledProcessCache { get; set; }
    }

    public interface IFunctionSelection
    {
        void InitFunctionSelection(bool ethercatStarted);

        bool IsProjectConfigSelected { get; set; }
        bool IsExportSettingsSelected { get; set; }
        bool IsStartPageSelected { get; set; }
        bool IsConnectionSettingsSelected { get; set; }
        bool IsDevicesFunctionSelected { get; set; }
        bool IsCamFunctionSelected { get; set; }
        bool IsDeviceConfigSelected { get; set; }
        bool IsAxisConfigSelected { get; }
        bool IsInputOutputFunctionSelected { get; set; }
        bool IsAxisInputOutputFunctionSelected { get; set; }
        bool IsIoInputOutputFunctionSelected { get; set; }
        bool IsAxisTestingSelected { get; set; }
        bool IsAxisTuningSelected { get; set; }
        bool IsSdoFunctionSelected { get; set; }
    }

    public interface IFunctionEnablingState : INotifyPropertyChanged
    {
        bool IsProjectConfigEnabled { get; }
        bool IsExportSettingsEnabled { get; }
        bool IsSaveEnabled { get; }
        bool IsSavedAsEnabled { get; }
    }
}
