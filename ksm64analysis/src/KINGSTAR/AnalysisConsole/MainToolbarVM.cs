using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using La = KsLanguage.LAN;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
	/// <summary>
	/// View Model for the top section of the UI that displays a toolbar and dateime display
	/// </summary>
	public class MainToolbarVM : PropertyChangedBase
	{
		private readonly ILogRollingInfo _logRollingInfo;

		#region Constructor
		/// <summary>
		/// Instantiates a new instance of this class
		/// </summary>
		/// <param name="logViewManager"></param>
		/// <param name="logControllerContainer"></param>
		/// <param name="logRollingInfo"></param>
		public MainToolbarVM(ILogViewManager logViewManager, ILogControllerContainer logControllerContainer, ILogRollingInfo logRollingInfo)
		{
			LogViewManager = logViewManager;
			_logRollingInfo = logRollingInfo;

			StandardLog = logControllerContainer.StandardLogController;
			TraceLog = logControllerContainer.TraceLogController;
		}
		#endregion

		/// <summary>
		/// Gets a log view manager associated with this instance
		/// </summary>
		public ILogViewManager LogViewManager { get; }

		/// <summary>
		/// Gets a standard log controller associated with this instance
		/// </summary>
		public ILogController StandardLog { get; }
		
		/// <summary>
		/// Gets a trace log controller associated with this instance
		/// </summary>
		public ILogController TraceLog { get; }

		/// <summary>
		/// Gets a <see cref="RelayCommand"/> that opens the Log Files folder in Windows Explorer
		/// </summary>
		public RelayCommand OpenFolderCommand => _openFolderCommand ?? (_openFolderCommand = new RelayCommand(() =>
		{
			// A missing directory gets the same message as a failed start, without trying
			// Process.Start.
			if (!Directory.Exists(_logRollingInfo.Directory))
			{
				ShowCannotOpenDirectoryErrorMessage();
				return;
			}

			try
			{
				// Passing a directory path to Process.Start opens it in the shell.
				Process.Start(_logRollingInfo.Directory);
			}
			catch (Exception)
			{
				// This covers failures after the existence check, such as the directory being
				// removed in between.
				ShowCannotOpenDirectoryErrorMessage();
			}
		}));
		/// <summary>
		/// The command is created on first access and then reused.
		/// </summary>
		private RelayCommand _openFolderCommand;

		internal async void ChangeFormat()
		{
			await Task.Delay(500);
		}

		private void ShowCannotOpenDirectoryErrorMessage()
		{
			KMessageBox.Show(Application.Current.MainWindow, string.Format(La.UNABLE_TO_OPEN_DIRECTORY__0_, _logRollingInfo.Directory));
		}
	}
}
