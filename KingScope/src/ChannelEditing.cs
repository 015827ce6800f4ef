/*
 * Declares the channel editor's selections and editor view models: log type, device source and
 * user variable. Each raises PropertyChanged, and IChannelModifier turns the current selections
 * into an added or edited channel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Writes the channel editor's selections into its channel.
    /// </summary>
    public interface IChannelModifier : INotifyPropertyChanged
    {
        /// <summary>
        /// isAdding chooses adding over editing; selectedGroupId NA (0) puts the channel in no
        /// group.
        /// </summary>
        void AddOrEditChannelBySelection(bool isAdding, ChannelGroupId selectedGroupId);
        bool IsModificationAllowed { get; }
    }

    public interface ILogTypeSelection : INotifyPropertyChanged
    {
        LogType LogTypeSelected { get; }
    }

    public interface ILogTypeSelectionVM : INotifyPropertyChanged
    {
        IEnumerable<BindingItem> LogTypeValues { get; }
        BindingItem SelectedLogType { get; set; }
        bool IsAxisSelected { get; }
        bool IsIoSelected { get; }
        bool IsUserVariableSelected { get; }
        bool IsDeviceSelected { get; }
    }

    /// <summary>
    /// The device, variable, data type and offset chosen for an axis or IO channel.
    /// </summary>
    public interface IDeviceLogSelection : INotifyPropertyChanged
    {
        SlaveInfo? Slave { get; }
        KsLogVariable LogVariableSelected { get; }
        KsLogDataType DataTypeSelected { get; }
        /// <summary>
        /// DeviceSourceEditorVM gives null unless the offset text is a whole number of at least 0.
        /// </summary>
        int? Offset { get; }
        /// <summary>
        /// DeviceSourceEditorVM requires a device and a variable, and for IO also a data type and
        /// an offset.
        /// </summary>
        bool IsValid { get; }
    }

    public interface IDeviceSourceEditorVM : INotifyPropertyChanged
    {
        IEnumerable<BindingItem> Slaves { get; }
        BindingItem? SelectedSlave { get; set; }
        IEnumerable<BindingItem> Variables { get; }
        BindingItem? SelectedVariable { get; set; }
        IEnumerable<BindingItem> DataTypes { get; }
        BindingItem? SelectedDataType { get; set; }
        /// <summary>
        /// Raw text, parsed into IDeviceLogSelection.Offset.
        /// </summary>
        string OffsetInput { get; set; }
        bool IsIoSelected { get; }
    }

    public interface IUserLogSelection : INotifyPropertyChanged
    {
        UserVariableInfo UserVariableSelected { get; }
    }

    public interface IUserVariableEditorVM : INotifyPropertyChanged
    {
        IEnumerable<UserVariableInfo> UserVariables { get; }
        UserVariableInfo SelectedUserVariable { get; set; }
        string SearchInput { get; set; }
        /// <summary>
        /// ChannelEditor calls this when it loads and StopUpdatingVars when it closes.
        /// </summary>
        void UpdateVarsContinuously();
        void StopUpdatingVars();
    }
}
