/*
 * Backs the main window: it builds the window title from the project state, the OPC UA connection
 * and the runtime connection info, and decides the layout and visibility of the hardware side
 * panel. It subscribes to change events on those sources and re-raises the properties that depend
 * on them. The side panel setters write every change into App.SettingsManager.Settings.
 * Constructing it starts the external change listener and the UI value update loop;
 * OnWindowClosing saves user settings, stops the loop and drops the connection before the window
 * may close.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using log4net;
using KsLanguage;

namespace KsTuning
{
    public class MainWindowVM : ValidatableViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ISubsystemModel _subsystem;
        private readonly IOpcUaConnection _opcUaConnection;
        private readonly FunctionSelection _functionSelection;
        private readonly IProjectState _projectState;
        private readonly IProjectSaver _projectSaver;
        private readonly ISubsystemExternalChangeHandler _externalChangeHandler;
        private readonly IUiValuesUpdater _uiValuesUpdater;
        private readonly RuntimeConnectionInfo _runtimeConnectionInfo;

        private IModules modules;

        public MainWindowVM(IModules modules,
                            IProjectState projectState,
                            FunctionSelection functionsVM,
                            ISubsystemModel subsystem,
                            IOpcUaConnection opcUaConnection,
                            IProjectSaver projectSaver,
                            ISubsystemExternalChangeHandler externalChangeHandler,
                            IProgressWindow progressWindow,
                            IUiValuesUpdater uiValuesUpdater,
                            RuntimeConnectionInfo runtimeConnectionInfo)
        {
            _projectState = projectState;
            Modules = modules;
            _functionSelection = functionsVM;
            _subsystem = subsystem;
            _opcUaConnection = opcUaConnection;
            _projectSaver = projectSaver;
            _externalChangeHandler = externalChangeHandler;
            // Both background activities start here, so they run from the moment the view model is
            // created; the update loop is stopped only in OnWindowClosing.
            _externalChangeHandler.StartListening();
            _uiValuesUpdater = uiValuesUpdater;
            _uiValuesUpdater.StartUpdateLoop();

            // Both side panel flags read IsProjectConfigSelected, so switching functions must
            // re-raise them.
            _functionSelection.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_functionSelection.IsProjectConfigSelected))
                {
                    RaisePropertyChanged(nameof(IsSideCollapsedButtonVisible));
                    RaisePropertyChanged(nameof(IsHardwareListVisible));
                }
            };


            _subsystem.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_subsystem.Started))
                {
                    RaisePropertyChanged(nameof(IsHardwareListVisible));
                }
            };

            // The title reads both of these properties, so it is rebuilt when a project is created
            // or saved under a new path.
            projectState.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(_projectState.CurrentProjectFilePath):
                    case nameof(_projectState.IsProjectCreated):
                        RaisePropertyChanged(nameof(WindowTitle));
                        break;
                }
            };

            _opcUaConnection.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(WindowTitle)), nameof(IOpcUaConnection.ConnectedHost));



            // These values go through the setters, which write the same values back to the
            // settings. The pinned field starts false, so a stored false returns early and cannot
            // trigger the collapse in the pinned setter. The stored expanded state loaded next is
            // therefore kept.
            IsSidePanelPinned = App.SettingsManager.Settings.HwListPinned;
            IsSidePanelExpanded = App.SettingsManager.Settings.HwListExpanded;

            _runtimeConnectionInfo = runtimeConnectionInfo;
            // Any change to a runtime connection property rebuilds the title, since the title
            // shows KingStarInstance.
            _runtimeConnectionInfo.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(WindowTitle));


        }

        public IModules Modules
        {
            get { return modules; }
            private set
            {
                if (object.Equals(modules, value))
                {
                    return;
                }

                modules = value;
                RaisePropertyChanged(nameof(Modules));
            }
        }

        public int SidePanelColumnIndex
        {
            get
            {
                return IsSidePanelPinned ? 0 : 1;
            }
        }

        public bool IsHardwareListVisible
        {
            get
            {
                return _functionSelection.IsProjectConfigSelected;
            }
        }

        private bool _isSidePanelExpanded;
        public bool IsSidePanelExpanded
        {
            get
            {
                return _isSidePanelExpanded;
            }
            set
            {
                if (_isSidePanelExpanded == value)
                {
                    return;
                }

                _isSidePanelExpanded = value;
                RaisePropertyChanged(nameof(IsSidePanelExpanded));
                // This is persisted after the notification, so the settings hold the latest state
                // when SaveUserSettings runs on close.
                App.SettingsManager.Settings.HwListExpanded = value;
            }
        }

        public bool IsSideCollapsedButtonVisible
        {
            get
            {

                return _functionSelection.IsProjectConfigSelected && !IsSidePanelPinned;
            }
        }

        /// <summary>
        /// Returns false only when the user cancels at the unsaved-changes prompt, which keeps the
        /// window open. Every other path returns true and lets the window close, including a caught
        /// exception after it is logged and shown.
        /// </summary>
        internal async Task<bool> OnWindowClosing()
        {
            try
            {
                // Settings are saved before the prompt, so recent files and connection settings
                // are stored even if the user then cancels closing. The recent files list is
                // replaced by a fresh copy each time.
                App.SettingsManager.Settings.RecentFilesData = new System.Collections.Generic.List<string>();
                App.SettingsManager.Settings.RecentFilesData.AddRange(_projectState.RecentFiles.ToArray());
                 
                _runtimeConnectionInfo.SaveTo(new ConnectionUserSettings(App.SettingsManager.Settings));

                App.SettingsManager.SaveUserSettings();
                if (_projectSaver.AskToSaveUnsavedChanges() == CancelAction.True)
                {
                    return false;
                }
                // The closing message goes out before the update loop is stopped and the OPC UA
                // connection is dropped.
                Messenger.Default.Send(new KsTuningClosingMessage());

                await _uiValuesUpdater.StopUpdateLoop();
                _opcUaConnection.Disconnect();
            }
            catch (KsException ex)
            {
                // A KsException is shown as its translated error; any other exception is shown
                // with its full text.
                _logger.Error(ex.ToString());
                KMessageBox.Show(Locator.MainWindow, ex.Error.ToTranslationWithOriginalValue());
            }

            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                
                KMessageBox.Show(Locator.MainWindow, ex.ToString());
            }
            return true;
        }

        private bool _isSidePanelPinned;
        public bool IsSidePanelPinned
        {
            get { return _isSidePanelPinned; }
            set
            {
                if (_isSidePanelPinned == value)
                {
                    return;
                }

                _isSidePanelPinned = value;
                RaisePropertyChanged(nameof(SidePanelColumnIndex));
                RaisePropertyChanged(nameof(IsSideCollapsedButtonVisible));
                RaisePropertyChanged(nameof(IsSidePanelPinned));
                App.SettingsManager.Settings.HwListPinned = value;

                // Unpinning also collapses the panel. Going from pinned to unpinned moves the
                // column index from 0 to 1, shows the collapse button on the configuration page,
                // and sets IsSidePanelExpanded to false, which persists HwListExpanded as false.
                if (!IsSidePanelPinned)
                {
                    IsSidePanelExpanded = false;
                }
            }
        }

        private double _sidePanelWidth;
        public double SidePanelWidth
        {
            get
            {
                return _sidePanelWidth;
            }
            set
            {
                if (_sidePanelWidth == value)
                {
                    return;
                }

                _sidePanelWidth = value;
                RaisePropertyChanged(nameof(SidePanelWidth));
                App.SettingsManager.Settings.HwListWidth = value;
            }
        }

        public string WindowTitle
        {
            get
            {
                // A saved project shows its file name without the extension, and a project that is
                // created but unsaved shows the default project name. Otherwise the name is empty.
                string projectName = _projectState.IsCurrentProjectFileEverSaved ? Path.GetFileNameWithoutExtension(_projectState.CurrentProjectFilePath) :
                                     _projectState.IsProjectCreated ? LAN.TUNING_CONFIGURATION_DEFAULT_PROJECT_NAME : "";
                string projectPath = _projectState.IsCurrentProjectFileEverSaved ? "(" + _projectState.CurrentProjectFilePath + ")" : "";
                // The host part carries its own leading spaces and is empty when no host is
                // connected.
                string connectedHostString = !string.IsNullOrEmpty(_opcUaConnection.ConnectedHost) ? "     " + LAN.RUNTIME + " " + _opcUaConnection.ConnectedHost : "";
                // With an instance above zero, the number leads the title and is repeated in
                // brackets. For example, instance 2, host h and saved file dir/proj.kst give "2
                // [tool] ([master instance] 2)     [runtime] h     proj     (dir/proj.kst)".
                if (_runtimeConnectionInfo.KingStarInstance > 0)
                {
                    return string.Format("{0} {1} ({2} {3}){4}     {5}     {6}",
                                        _runtimeConnectionInfo.KingStarInstance,
                                        LAN.CONFIGURATION_TOOL,
                                        LAN.MASTER_INSTANCE,
                                        _runtimeConnectionInfo.KingStarInstance,
                                        connectedHostString,
                                        projectName,
                                        projectPath);
                }
                // An instance of zero or below uses the plain form, which keeps the five-space
                // separators even when the name and path are empty.
                return LAN.CONFIGURATION_TOOL + connectedHostString + "     " + projectName + "     " + projectPath;
            }
        }
    }
}
