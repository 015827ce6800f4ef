/*
 * Observable subsystem view-model contract with a difference flag and commands for both download
 * and upload.
 */
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISubsystemDownloadUploadVM : INotifyPropertyChanged
    {
        bool IsDiff { get; }
        RelayCommand DownloadCommand { get; }
        RelayCommand UploadCommand { get; }
    }
}
