/*
 * Observable view-model for a single module, exposing its kind, index, alias, custom name, online
 * state, device state, and commands to rename it or prohibit its use.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.Base;
using System.ComponentModel;
using System.Windows;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleVM : INotifyPropertyChanged
    {
        bool IsAxis { get; }

        int Index { get; }
        int AliasActualOrConfig { get; }
        string CustomName { get; }

        /// <summary>
        /// Online and offline state is exposed both as bools and as Visibility values, so WPF views
        /// can bind to either directly.
        /// </summary>
        bool IsOnline { get; }
        bool IsOffline { get; }
        Visibility OnlineVisible { get; }
        Visibility OfflineVisible { get; }
        DeviceState DeviceState { get; }

        RelayCommand RenameCommand { get; }
        RelayCommand ProhibitUseCommand { get; }
    }
}
