/*
 * Pairs a settings downloader with a view model that exposes a diff flag and download and upload
 * commands.
 */
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;

namespace KsTuning
{
	public interface ISubsystemDownloader
	{
		void DownlaodSettings();
	}

	public interface ISubsystemDownloadUploadVM : INotifyPropertyChanged
	{
		bool IsDiff { get; }
		RelayCommand DownloadCommand { get; }
		RelayCommand UploadCommand { get; }
	}
}
