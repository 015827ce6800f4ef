/*
 * View-model contract for IO settings that raises property-change notifications and exposes a
 * difference flag and an upload command.
 */
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoDownloadUploadVM : INotifyPropertyChanged
    {
        bool IsDiff { get; }

        RelayCommand UploadCommand { get; }
    }
}
