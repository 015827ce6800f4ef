/*
 * Main window view-model: it owns the side hardware-panel layout state, the window title and the
 * close/shutdown sequence. The constructor subscribes to FunctionsVM, the subsystem and the GUI
 * core, and re-raises change notifications for properties derived from them so bindings refresh.
 * Panel setters write their values into Settings.Default, but in this class Settings.Default.Save
 * runs only inside OnWindowClosing, which also decides whether closing goes ahead.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.CommandWpf;
using KsLanguage;
using KsAppCore;
using KsAppCore.ViewModel;
using KsAppCore.WpfUtilities.Converters;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using KingSTARKScope;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using KsTuning.ViewModel;
using KsTuning.Properties;
using RennoLix.KINGSTAR.API;

namespace KsTuning.ViewModel {
	public class MainWindowVM : ValidatableViewModelBase {

		private IClassSubsystem _subsystem;

		private FunctionsVM _functionsVM;

		private IGuiCore _guiCore;
		private ISaveLoadHelper _saveLoadHelper;
		private ISubsystemExternalChangeHandler _externalChangeHandler;

		/// <summary>
		/// Starts the external-change listener as soon as the view-model is built, before any
		/// handler is attached.
		/// </summary>
		public MainWindowVM(ISlaves slaves, IGuiCore core, FunctionsVM functionsVM, IClassSubsystem subsystem, ISaveLoadHelper saveLoadHelper, ISubsystemExternalChangeHandler externalChangeHandler) {
			_guiCore = core;
			Slaves = slaves;
			_functionsVM = functionsVM;
			_subsystem = subsystem;
			_saveLoadHelper = saveLoadHelper;
			_externalChangeHandler = externalChangeHandler;

			_externalChangeHandler.StartListening();




			// IsSideCollapsedButtonVisible and IsHardwareListVisible are computed from these two
			// flags. Without this forwarding their bindings would keep stale values.
			_functionsVM.PropertyChanged += (s, e) => {
				switch (e.PropertyName) {

					case nameof(_functionsVM.IsDeviceFunctionsSelected):
					case nameof(_functionsVM.IsGeneralConfigSelected):
						RaisePropertyChanged(nameof(IsSideCollapsedButtonVisible));
						RaisePropertyChanged(nameof(IsHardwareListVisible));
						break;
				}
			};

			_subsystem.PropertyChanged += (s, e) => {
				switch (e.PropertyName) {

					case nameof(_subsystem.Started):
						RaisePropertyChanged(nameof(IsHardwareListVisible));
						break;
				}
			};

			// WindowTitle reads CurrentFilePath and IsProjectCreated, so a change to either must
			// refresh the title.
			core.PropertyChanged += (s, e) => {
				switch (e.PropertyName) {

					case nameof(core.CurrentFilePath):
					case nameof(core.IsProjectCreated):
						RaisePropertyChanged(nameof(WindowTitle));
						break;
				}
			};

			// Pinned is restored before Expanded because unpinning forces IsSidePanelExpanded to
			// false. Restoring Expanded afterwards keeps the stored value. Both setters write the
			// same values back to Settings.
			IsSidePanelPinned = Settings.Default.HwListPinned;		// Populate from Settings
			IsSidePanelExpanded = Settings.Default.HwListExpanded;
		}

		private ISlaves _slaves;
		public ISlaves Slaves {
			get { return _slaves; }
			private set {
				if (Equals(_slaves, value))
					return;
				_slaves = value;
				RaisePropertyChanged(nameof(Slaves));
			}
		}


		/// <summary>
		/// Pinned panels use column 0, unpinned ones column 1. The IsSidePanelPinned setter
		/// re-raises this property.
		/// </summary>
		public int SidePanelColumnIndex {
			get {
				if (IsSidePanelPinned)
					return 0;

				return 1;
			}
		}

		public bool IsHardwareListVisible {
			get { return _functionsVM.IsDeviceFunctionsSelected || _functionsVM.IsGeneralConfigSelected; }
		}


		private bool _isSidePanelExpanded;
		public bool IsSidePanelExpanded {
			get { return _isSidePanelExpanded; }
			set {
				if (_isSidePanelExpanded == value)
					return;
				_isSidePanelExpanded = value;
				RaisePropertyChanged(nameof(IsSidePanelExpanded));
				Settings.Default.HwListExpanded = value;     // Save change to Settings
			}
		}

		/// <summary>
		/// Shown only while a hardware-list view is selected and the panel is not pinned.
		/// </summary>
		public bool IsSideCollapsedButtonVisible {
			get { return (_functionsVM.IsDeviceFunctionsSelected || _functionsVM.IsGeneralConfigSelected) && IsSidePanelPinned == false; }
		}

		/// <summary>
		/// Returns false to cancel closing and true to let the window close. Recent files are saved
		/// first, even when the user later cancels. Any exception is shown in a message box and
		/// closing still proceeds.
		/// </summary>
		internal async Task<bool> OnWindowClosing() {

			try {

				Settings.Default.RecentFilesData = new System.Collections.Specialized.StringCollection();
				Settings.Default.RecentFilesData.AddRange(_guiCore.RecentFiles.ToArray());
				Settings.Default.Save();


				var cancelAction = _saveLoadHelper.SaveUnsavedChanges();

				if (cancelAction == CancelAction.Yes)
					return false;





				MessageBoxResult result;

				// Skipping init, or a Not_Ready subsystem, counts as "No": no prompt is shown and
				// the subsystem is left running.
				if (AppConfig.SkipInitKS == true) {

					result = MessageBoxResult.No;
				}
				else {
					if (_subsystem.State == KSM_State.Not_Ready) {
						result = MessageBoxResult.No;
					}
					else {

						// While either named process is running, the user is only told that the
						// subsystem will not be shut down.
						if (Process.GetProcessesByName("ISaGRAF").Count() > 0 || RTProcess.EnumerateProcesses().Any(d => d.ProcessName.Contains("LLExec_RTX64.rtss") == true)) {
							KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.PLC_IS_RUNNING_SUBSYSTEM_NOT_SHUTDOWN);
							result = MessageBoxResult.No;
						}
						else {
							// Cancel keeps the window open. No closes without shutting down. Yes
							// runs the shutdown below.
							result = KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.SHUTDOWN_KINGSTAR_QUESTION, MessageBoxButton.YesNoCancel, false, KsLanguage.LAN.DONT_SHUTDOWN_KINGSTAR_IF_RUNNING_OTHER);
						}
					}
				}


				if (result == MessageBoxResult.Cancel)
					return false;

				if (result == MessageBoxResult.Yes) {

					// Axes still powered on are powered off before StopAsync. Slaves are reset
					// from the online devices after the stop and before DisposeAsync. A subsystem
					// that never started is only disposed.
					if (_subsystem.Started == true) {

						Progress.ShowProgressDialog(KsLanguage.LAN.DISCONNECTING_FROM_KINGSTAR, WindowStartupLocation.CenterOwner);

						foreach (var axis in _subsystem.Axes) {

							if (axis.PowerOn == true)
								await axis.PowerAsync2(false, false, false);
						}

						await _subsystem.StopAsync();

						Slaves.ResetAllByOnlineDevices(true);


						await _subsystem.DisposeAsync();

						Progress.HideProgressDialog();
					}
					else {
						Progress.ShowProgressDialog(KsLanguage.LAN.DISCONNECTING_FROM_KINGSTAR, WindowStartupLocation.CenterOwner);
						await _subsystem.DisposeAsync();

						Progress.HideProgressDialog();
					}
				}

			}
			catch (Exception ex) {
				KMessageBox.Show(Locator.MainWindow, ex.ToString());
			}

			return true;
		}


		/// <summary>
		/// Unpinning also collapses the panel. SidePanelColumnIndex and
		/// IsSideCollapsedButtonVisible depend on this flag, so they are re-raised.
		/// </summary>
		private bool _isSidePanelPinned;
		public bool IsSidePanelPinned {
			get { return _isSidePanelPinned; }
			set {
				if (_isSidePanelPinned == value)
					return;
				_isSidePanelPinned = value;
				RaisePropertyChanged(nameof(SidePanelColumnIndex));
				RaisePropertyChanged(nameof(IsSideCollapsedButtonVisible));
				RaisePropertyChanged(nameof(IsSidePanelPinned));
				Settings.Default.HwListPinned = value;     // Save change to Settings

				if (IsSidePanelPinned == false) {
					IsSidePanelExpanded = false;
				}
			}
		}



		private double _sidePanelWidth;
		public double SidePanelWidth {
			get { return _sidePanelWidth; }
			set {
				if (_sidePanelWidth == value)
					return;
				_sidePanelWidth = value;
				RaisePropertyChanged(nameof(SidePanelWidth));
				Settings.Default.HwListWidth = value;     // Save Settings
			}
		}



		/// <summary>
		/// The name is the file name without its extension when a file is set (a path ending in
		/// motor.xml gives "motor"). Otherwise it is the default project name when a project
		/// exists, and otherwise empty. The full path, in parentheses, is appended only when a file
		/// is set.
		/// </summary>
		public string WindowTitle {
			get {

				var currentTuningFileName = _guiCore.IsCurrentFileSet == true ? Path.GetFileNameWithoutExtension(_guiCore.CurrentFilePath) : _guiCore.IsProjectCreated == true ? KsLanguage.LAN.TUNING_CONFIGURATION_DEFAULT_PROJECT_NAME : "";
				var currentTuningFilePath = _guiCore.IsCurrentFileSet == true ? $"({_guiCore.CurrentFilePath})" : "";

				return $"{KsLanguage.LAN.KINGSTAR_CONFIGURATION_TOOL}     {currentTuningFileName}          {currentTuningFilePath}";
			}
		}
	}
}
