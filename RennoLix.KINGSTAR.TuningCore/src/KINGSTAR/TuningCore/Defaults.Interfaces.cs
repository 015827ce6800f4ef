/*
 * Declares the contracts the tuning tool is built from. These include factories that turn a live
 * device model or bare identity fields into axis and I/O camps, and text validators and
 * control-mode selection for axis settings. Others cover cam-profile storage, change events and
 * binary serialization, capturing and reverting configuration state, PLC global variable access,
 * and I/O variable rows. The types link through shared values: a ConfigStateBackup from
 * IConfigBackupper is the input to every IConfigReverter method. IGlobalVariableManager and
 * IGlobalVariableGetterExt both build on IGlobalVariableGetter.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using IoDataType = ESIBase.IoDataType;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.ChartControls;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    // ----------------------------------------
    // Interfaces
    // ----------------------------------------
    public interface IAxisCampFactory
    {
        /// <summary>
        /// The online overload needs only the live axis model. The offline overload receives the
        /// EtherCAT identity (vendor, product code, revision, serial number), position and alias as
        /// plain values, because no model exists.
        /// </summary>
        AxisCamp CreateCampForOnlineAxis(IAxisModel axis);
        /// <summary>
        /// Resolution is the only optional parameter and defaults to null, so callers without a
        /// known resolution can omit it; the I/O factory's offline method has no counterpart.
        /// </summary>
        AxisCamp CreateCampForOfflineAxis(string customName, int index, int alias, uint vendorId, uint productCode, uint revision, uint serialNumber, string name, bool simulation, uint? resolution = null);
    }

    /// <summary>
    /// Mirrors IAxisCampFactory for I/O modules, with the same offline identity fields minus
    /// resolution.
    /// </summary>
    public interface IIoCampFactory
    {
        IoCamp CreateCampForOnlineIO(IIoModel io);
        IoCamp CreateCampForOfflineIO(string customName, int index, int alias, uint vendorId, uint productCode, uint revision, uint serialNumber, string name, bool simulation);
    }

    /// <summary>
    /// Each Validate_ member takes the raw text as typed and returns a string, so input can be
    /// checked before it is parsed into a setting.
    /// </summary>
    public interface IAxisConfigValidator
    {
        string Validate_Resolution(string textInput);
        string Validate_UnitNumerator(string textInput);
        string Validate_UnitDenominator(string textInput);
        string Validate_PosToVelRatio(string textInput);
        string Validate_PositiveSoftLimit(string textInput);
        string Validate_NegativeSoftLimit(string textInput);
        string Validate_ModuloValue(string textInput);
        string Validate_Homing_SlaveHomingMode(string textInput);
        string Validate_Homing_SlaveHomeOffset(string textInput);
        string Validate_MaxVelocity(string textInput);
        string Validate_MinVelocityPid(string textInput);
        string Validate_MaxTorquePid(string textInput);
        string Validate_MinTorquePid(string textInput);
        string Validate_MaxAcceleration(string textInput);
        string Validate_MaxDeceleration(string textInput);
        string Validate_MaxJerk(string textInput);
        string Validate_MaxJolt(string textInput);
        string Validate_MaxVelocityPid(string textInput);
        string Validate_MaxPositionLag(string textInput);
        string Validate_IntargetRange(string textInput);
        string Validate_FeedbackDelay(string textInput);
        string Validate_PidInputValue(string textInput);
        string Validate_ActualPositionOffsetForRestore(string textInput);

        /// <summary>
        /// These three take no input and return nothing; each names a pair of opposite bounds, so
        /// one call covers both sides of the pair.
        /// </summary>
        void TriggerValidations_PositiveAndNegativeSoftLimit();
        void TriggerValidations_MaxMinVelocity();
        void TriggerValidations_MaxMinTorque();
    }

    /// <summary>
    /// Extending INotifyPropertyChanged lets bound views refresh when the selection or any
    /// Is...Selected/Is...Supported flag changes.
    /// </summary>
    public interface IAxisUiControlModeManager : INotifyPropertyChanged
    {
        // Collections
        IEnumerable<BindingItem>  SimpleControlModeValues       { get; }
        IEnumerable<BindingItem>  AvailableSimpleControlModes   { get; }
        /// <summary>
        /// The selection can be set as a BindingItem here or as an enum through
        /// SetSelectedSimpleControlMode; SelectedSimpleControlModeVal is the read-only enum view of
        /// it.
        /// </summary>
        BindingItem               SelectedSimpleControlMode     { get; set; }
        SimpleControlMode         SelectedSimpleControlModeVal  { get; }
        void SetSelectedSimpleControlMode(SimpleControlMode mode);

        // Visibilities
        Boolean IsPositionModeSelected { get; }
        Boolean IsVelocityModeSelected { get; }
        Boolean IsTorqueModeSelected { get; }
        Boolean IsPositionModeSupported { get; }
        Boolean IsVelocityModeSupported { get; }
        Boolean IsTorqueModeSupported { get; }
        Boolean IsSelectedModeSupported { get; }
    }

    public interface IAxisUiVMsFactory
    {
        /// <summary>
        /// Returns Object, so callers must cast to the view-model type they expect.
        /// </summary>
        Object BuildUiVMs();
    }

    /// <summary>
    /// Each Is...ButtonEnabled flag is paired with the RelayCommand of the same action.
    /// </summary>
    public interface IAxisVM : IModuleVM, INotifyPropertyChanged
    {
        Boolean IsResetAlarmButtonEnabled { get; }
        Boolean IsEnableAxisButtonEnabled { get; }
        Boolean IsResetPositionButtonEnabled { get; }

        // Commands
        RelayCommand ResetAlarmCommand { get; }
        RelayCommand EnableAxisCommand { get; }
        RelayCommand ResetPositionCommand { get; }

        // Visibilities
        Boolean IsDevicePanelVisible { get; }
    }

    public interface ICamLists
    {
        ReadOnlyObservableCollection<CamObject> OrderedCams { get; }
    }

    public interface ICamObjectAdder
    {
        /// <summary>
        /// The parameterless overload reports its outcome as a bool; the CamTableData overload adds
        /// from existing table data and returns nothing.
        /// </summary>
        bool Add();
        void Add(CamTableData tableData);
    }

    public interface ICamObjectFactory
    {
        CamObject Create();
    }

    /// <summary>
    /// CamObjects is a ReadOnlyObservableCollection, so holders of only this interface can change
    /// the list just through Delete and Clear.
    /// </summary>
    public interface ICamObjectRepository : INotifyPropertyChanged
    {
        ReadOnlyObservableCollection<CamObject> CamObjects { get; }
        CamObject SelectedCamObject { get; set; }
        bool IsCamObjectSelected { get; }
        void Delete(CamObject obj);
        void Clear();
    }

    /// <summary>
    /// Exposes the mutable ObservableCollection behind the repository's read-only view; code given
    /// this interface can add or reorder items directly.
    /// </summary>
    public interface ICamObjectRepositoryInternalAccess
    {
        ObservableCollection<CamObject> CamObjectsInternal { get; }
    }

    public interface ICamProfile : INotifyPropertyChanged
    {
        String Name { get; set; }
        Int32 Index { get; set; }
        McCamInterpolationType InterpolationType { get; set; }
        Boolean IsPeriodic { get; set; }
        ICamTablePositionMode CamTablePositionMode { get; }
        IChartPointRepository ChartPointRepository { get; }
        Boolean IsStraightLine { get; set; }

        RelayCommand RenameCamCommand { get; }
    }

    public interface ICamProfileChangeDetector
    {
        // Uses ICamObjectRepository
        void StartDetecting();
        /// <summary>
        /// Added, removed and edited events carry typed argument objects; ProfilesReset and
        /// ProfilesChanged use plain EventHandler and carry no details.
        /// </summary>
        event EventHandler<CamProfileAddedEventArgs> ProfileAdded;
        event EventHandler<CamProfileRemovedEventArgs> ProfileRemoved;
        event EventHandler<CamProfileEditedEventArgs> ProfileEdited;
        event EventHandler ProfilesReset;
        event EventHandler ProfilesChanged;
    }

    /// <summary>
    /// Every member is parameterless, so folder, file names and cam tables come from the
    /// implementation's own state rather than from the caller.
    /// </summary>
    public interface ICamTableDataSerializer
    {
        void SaveCamTableBinFiles();
        void LoadCamTableBinFiles();
        void DeleteCamTableBinFiles();
        void SaveCamFileList();
        IEnumerable<String> GetCamFilesPaths();
        IEnumerable<String> GetCamFilesNames();
        String GetCamFilesFolder();
    }

    public interface ICamTablePointsChangeDetector
    {
        void StartDetecting();
        event EventHandler CamTablePointsChanged;
    }

    public interface IConfigBackupper // used also for import/export of config parameters
    {
        /// <summary>
        /// The returned ConfigStateBackup is what IConfigReverter and IConnectedHandler.OnConnected
        /// consume.
        /// </summary>
        ConfigStateBackup CreateBackup();
    }

    public interface IConfigReverter
    {
        /// <summary>
        /// RevertAll and RevertModulesAndDirtyChanges are asynchronous Tasks, while
        /// RevertNonModulesAndDirtyChanges completes synchronously.
        /// </summary>
        System.Threading.Tasks.Task RevertAll(ConfigStateBackup backup);
        void RevertNonModulesAndDirtyChanges(ConfigStateBackup backup);
        System.Threading.Tasks.Task RevertModulesAndDirtyChanges(ConfigStateBackup backup);
    }

    public interface IConnectionSettingsInteractiveDownloader
    {
        /// <summary>
        /// The result arrives asynchronously as a CancelAction rather than a bool.
        /// </summary>
        System.Threading.Tasks.Task<CancelAction> DownloadIfDifferent();
    }

    public interface IControlModeSwitcher
    {
        /// <summary>
        /// This overload takes a desired mode per simple mode (position, velocity, torque) plus the
        /// selected simple mode; the second takes one target mode. Both yield a
        /// Task&lt;Boolean&gt;.
        /// </summary>
        Task<Boolean> AskToSwitchControlModeIfNecessary(McControlMode desiredModeForPos, McControlMode desiredModeForVel, McControlMode desiredModeForTor, SimpleControlMode selectedSimpleControlMode, IAxisModel axis);
        Task<Boolean> AskToSwitchControlModeIfNecessary(IAxisModel axis, McControlMode targetMode);
    }

    public interface IDeviceLinkHelper
    {
        /// <summary> 获取视图更新的句柄,本接口应该只在UI的线程上使用 </summary>
        /// <returns> 返回的句柄类型error.LogLabErrc.DeviceLink </returns>
        Object GetDeviceLink();

        /// <summary> 解除通讯 </summary>
        void UnlockComm();

        /// <summary> 从设备复制文件</summary>
        /// <param name="deviceLink">函数GetDeviceLink的返回值</param>
        void GDBCopyFileFromDevice(object deviceLink, string sourceFileName, string destinationPath);

        /// <summary> 向设备发送文件，当目标文件存在时覆盖</summary>
        /// <param name="deviceLink">函数GetDeviceLink的返回值</param>
        /// <param name="sourceFileName">原文件的本地目录(不能带中文) </param>
        /// <param name="destinationPath">下载到的设备目录(不能带中文) </param>
        void GDBCopyFileToDevice(object deviceLink, string sourceFileName, string destinationPath);

        /// <summary> 连接或断开设备 </summary>
        /// <param name="on"> true连接, false断开 </param>
        void Connect(Boolean on);
    }

    /// <summary>
    /// SlaveState holds the raw EthercatState; the three bools are derived views of that same
    /// state.
    /// </summary>
    public interface IEtherCatState
    {
        EthercatState SlaveState { get; }
        bool IsPreOpSafeOpOp { get; }
        bool IsOp { get; }
        bool IsBootOp { get; }
    }

    public interface IGlobalVariableAdder
    {
        /// <summary>
        /// The two overloads differ only in the type argument: an IEC_Type value or a type name
        /// string. initValues is dynamic, so its shape is checked only at run time.
        /// </summary>
        PlcVar AddGlobalVariable(string name, IEC_Type type, string dataBlock, string group, PlcArrayInfo arrayInfo, dynamic initValues, PlcVarAttribute attributes, string description);
        PlcVar AddGlobalVariable(string name, string type, string dataBlock, string group, PlcArrayInfo arrayInfo, dynamic initValues, PlcVarAttribute attributes, string description);
    }

    public interface IGlobalVariableGetter
    {
        PlcVar GetGlobalVariable(string name);
    }

    /// <summary>
    /// Adds typed generic getters for scalars and arrays, and a reference getter returning dynamic.
    /// </summary>
    public interface IGlobalVariableGetterExt : IGlobalVariableGetter
    {
        dynamic GetGlobalVariableRef(String name);
        PlcVar<T> GetGlobalVariable<T>(string name);
        PlcArrayVar<T> GetGlobalArrayVariable<T>(string name);
    }

    /// <summary>
    /// Combines reading and adding; delete and refresh report their outcome as bool.
    /// </summary>
    public interface IGlobalVariableManager : IGlobalVariableGetter, IGlobalVariableAdder
    {
        bool DeleteGlobalObject(string name);
        bool RefreshGlobalVariables();
    }

    public interface IHmiElementManager
    {
        void HMISetCaption(string id, string element, string caption);
        /// <summary>
        /// xmlDataPath defaults to an empty string and opType to 0, so callers may pass only id,
        /// element, path and caption.
        /// </summary>
        bool HMIAddElement(string id, string element, string path, string caption, string xmlDataPath = "", long opType = 0);
    }

    public interface Iec61131ValueConverter
    {
        /// <summary>
        /// Both the input and the result are dynamic; the target IEC_Type selects the conversion.
        /// </summary>
        dynamic GetConvertedValue(IEC_Type targetType, dynamic originalValue);
    }

    public interface IInitCommandExecutor
    {
        Task<String> ExecuteInitCommands();
    }

    /// <summary>
    /// Name/NameInput and Offset/OffsetInput pair a typed value with its text form. IEditableObject
    /// adds begin, end and cancel edit calls, and IDisposable requires disposal when the row is
    /// dropped.
    /// </summary>
    public interface IInputOutputVarBase : IEditableObject, IDisposable
    {
        String Name { get; set; }
        String NameInput { get; set; }
        Int32 Offset { get; set; }
        String OffsetInput { get; set; }
        IoVarOffsetUnit OffsetUnit { get; }
        BitRange BitRange { get; }

        Boolean IsOutOfExpectedLength { get; }
        Boolean IsOutOfActualLength { get; }
        Boolean IsCurrentValueReadFailed { get; }

        Array IoDataTypes { get; }
        IoDataType Type { get; set; }
        /// <summary>
        /// TypeSortSequence and CurrentValueSortSequence give numeric keys beside the Type and the
        /// string CurrentValue.
        /// </summary>
        Int32 TypeSortSequence { get; }
        Int32 BitSize { get; }

        Boolean IsOp { get; }
        Boolean IsUserAllowedToChangeNumberFormat { get; }
        NumberFormat Format { get; set; }
        BindingItem FormatBindingItem { get; set; }
        String CurrentValue { get; }
        Double CurrentValueSortSequence { get; }

        /// <summary>
        /// Returns nothing; the result is seen through the read-only CurrentValue and
        /// IsCurrentValueReadFailed.
        /// </summary>
        void UpdateCurrentValue();

        ValueConversionInfo ConversionInfo { get; set; }
    }

    public interface IIoConfig : IModuleConfig, INotifyPropertyChanged, IModuleNameConfig, IModuleIoConfig
    {
        void UpdateSettingValuesByIO(UpdateTarget updateTarget);
    }
}
