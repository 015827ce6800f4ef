/*
 * Exposes bindable GUI state: the current file path, project creation, recent files, and enabled
 * flags for the main functions and saving.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace KsTuning.ViewModel
{
	public interface IGuiCore : INotifyPropertyChanged
	{
		string CurrentFilePath { get; set; }
		bool IsCurrentFileSet { get; }
		bool IsProjectCreated { get; set; }
		ObservableCollection<string> RecentFiles { get; }

		bool IsGeneralConfigEnabled { get; }
		bool IsAxisFunctionsEnabled { get; }
		bool IsExportSettingsEnabled { get; }
		bool IsSaveEnabled { get; }
	}
}
