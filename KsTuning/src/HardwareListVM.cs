/*
 * Backs the hardware list view by holding the module, cam and UI services handed to the
 * constructor and exposing most of them as properties for binding. User actions arrive through
 * lazily built RelayCommands. The add commands first ask the modules adder whether another axis or
 * I/O module fits, and show an upper-limit message if it does not. Otherwise they add an offline
 * module with zeroed numeric arguments and a default device name. The delete commands act on the
 * current selection in Modules or the cam repository, and the navigation commands only set a flag
 * on the shared FunctionSelection.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System;
using System.Windows;

namespace KsTuning
{
    public class HardwareListVM : ValidatableViewModel
    {
        /// <summary>
        /// Default device names for newly added offline axes and I/O modules. They are read from
        /// LAN once, when the type is initialized, so later changes to the values LAN returns do
        /// not reach these fields.
        /// </summary>
        public static readonly string DEFAULT_AXIS_DEVICE_NAME = LAN.AXIS;
        public static readonly string DEFAULT_IO_DEVICE_NAME = LAN.IO;

        /// <summary>
        /// Services used only inside the commands and ConfirmDelete. The other dependencies are
        /// exposed as properties instead.
        /// </summary>
        private readonly ICamObjectAdder _camObjectAdder;
        private readonly IModulesAdder _modulesAdder;
        private readonly IModulesRemover _modulesRemover;
        private readonly IModuleUsageChecker _moduleUsageChecker;
        private readonly IAxisModeSelectDialogService _axisModeSelectDialogService;
        private readonly IKMessageBoxService _messageBoxService;

        /// <summary>
        /// Every dependency is stored exactly as given, without checks. The devices section starts
        /// expanded only when the subsystem is already started at construction time.
        /// </summary>
        public HardwareListVM(
            IModules modules,
            IModuleLists moduleLists,
            IModulesAdder modulesAdder,
            IModulesRemover modulesRemover,
            FunctionSelection functionsVM,
            ICamObjectRepository camObjectRepository,
            ICamLists camLists,
            ICamObjectAdder camObjectAdder,
            AxesUI axesUI,
            IoModulesUI ioModulesUI,
            DevicesUI devicesUI,
            SubsystemUI subsystemUI,
            ISubsystemModel subsystemInfo,
            IAxesDownloadUploadVM axesDownloadUpload,
            IIOsDownloadUploadVM ioModulesDownloadUploadVM,
            ILicenseStore licenseStore,
            IKMessageBoxService messageBoxService,
            IModuleUsageChecker moduleUsageChecker,
            IAxisModeSelectDialogService axisModeSelectDialogService,
            IDevicesDisplay devicesDisplay,
            IConfigToolSettings configToolSettings
            )
        {
            Modules = modules;
            _modulesAdder = modulesAdder;
            _modulesRemover = modulesRemover;
            ModuleLists = moduleLists;
            FunctionSelection = functionsVM;
            _camObjectAdder = camObjectAdder;
            CamObjectRepository = camObjectRepository;
            CamLists = camLists;
            CamTablesRootElementText = LAN.CAM_TABLES;
            AxesUI = axesUI;
            IoModulesUI = ioModulesUI;
            DevicesUI = devicesUI;
            SubsystemUI = subsystemUI;
            SubsystemInfo = subsystemInfo;
            AxesDownloadUploadVM = axesDownloadUpload;
            IoModulesDownloadUploadVM = ioModulesDownloadUploadVM;
            LicenseStore = licenseStore;
            _messageBoxService = messageBoxService;
            _moduleUsageChecker = moduleUsageChecker;
            _axisModeSelectDialogService = axisModeSelectDialogService;
            ConfigToolSettings = configToolSettings;

            DevicesDisplay = devicesDisplay;

            IsDevicesExpanded = SubsystemInfo.Started;
            // The handler only ever expands the devices section: it sets IsDevicesExpanded to true
            // each time Started changes to true, and never collapses it when the subsystem stops.
            // A section the user collapsed stays collapsed until the next start.
            SubsystemInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SubsystemInfo.Started) && SubsystemInfo.Started)
                {
                    IsDevicesExpanded = true;
                }
            };
        }

        public FunctionSelection FunctionSelection { get; }
        public ICamObjectRepository CamObjectRepository { get; }
        public AxesUI AxesUI { get; }
        public IoModulesUI IoModulesUI { get; }
        public DevicesUI DevicesUI { get; }
        public SubsystemUI SubsystemUI { get; }
        public IModules Modules { get; }
        public IModuleLists ModuleLists { get; }
        public ICamLists CamLists { get; }
        public ISubsystemModel SubsystemInfo { get; }
        public IAxesDownloadUploadVM AxesDownloadUploadVM { get; }
        public IIOsDownloadUploadVM IoModulesDownloadUploadVM { get; }
        public ILicenseStore LicenseStore { get; }
        public IDevicesDisplay DevicesDisplay { get; }
        public IConfigToolSettings ConfigToolSettings { get; }
        /// <summary>
        /// Notification is raised only on a real change, so a repeated start that sets true again
        /// causes no extra UI update.
        /// </summary>
        public bool IsDevicesExpanded
        {
            get => _isDevicesExpanded;
            set
            {
                if (_isDevicesExpanded == value) return;
                _isDevicesExpanded = value;
                RaisePropertyChanged(nameof(IsDevicesExpanded));
            }
        }

        private bool _isDevicesExpanded;

        /// <summary>
        /// Assigned once, in the constructor, from LAN.CAM_TABLES. The ordinal comparison treats
        /// any character difference, including case, as a change.
        /// </summary>
        public string CamTablesRootElementText
        {
            get => _camTablesRootElementText;
            private set
            {
                if (string.Equals(_camTablesRootElementText, value, StringComparison.Ordinal)) return;
                _camTablesRootElementText = value;
                RaisePropertyChanged(nameof(CamTablesRootElementText));
            }
        }

        private string _camTablesRootElementText;


        private RelayCommand _addAxisFromEsiCommand;
        /// <summary>
        /// The command is created on first access and cached in its field, so every binding
        /// receives the same instance. It opens a modal SelectDeviceFromEsi window bound to the
        /// shared axis selection view model from Locator. Validate runs before the window is bound,
        /// and the window is owned by the main window; ShowDialog blocks until the window closes.
        /// </summary>
        public RelayCommand AddAxisFromEsiCommand => _addAxisFromEsiCommand ?? (_addAxisFromEsiCommand = new RelayCommand(
              () =>
              {
                  var escWindow = new SelectDeviceFromEsi();
                  var viewModel = Locator.SelectAxisFromDbVM;
                  viewModel.Validate();
                  escWindow.DataContext = viewModel;
                  Locator.MainWindow.OwnWindow(escWindow);
                  escWindow.ShowDialog();
              }));


        private RelayCommand _addIoFromEsiCommand;
        /// <summary>
        /// Same flow as AddAxisFromEsiCommand, using the same window type but bound to the I/O
        /// selection view model from Locator.
        /// </summary>
        public RelayCommand AddIoFromEsiCommand => _addIoFromEsiCommand ?? (_addIoFromEsiCommand = new RelayCommand(
              () =>
              {
                  var escWindow = new SelectDeviceFromEsi();
                  var viewModel = Locator.SelectIoFromDbVM;
                  viewModel.Validate();
                  escWindow.DataContext = viewModel;
                  Locator.MainWindow.OwnWindow(escWindow);
                  escWindow.ShowDialog();
              }));

        private RelayCommand _addAxisCommand;
        public RelayCommand AddAxisCommand => _addAxisCommand ?? (_addAxisCommand = new RelayCommand(
              () =>
              {
                  // The limit check runs before any dialog, so at the limit the user sees only the
                  // message and nothing is added.
                  if (!_modulesAdder.CanAddNewAxis())
                  {
                      _messageBoxService.ShowDialogue(LAN.UPPER_LIMIT_REACHED);
                      return;
                  }

                  // The dialog also asks for the resolution; a canceled selection
                  // adds nothing.
                  var info = _axisModeSelectDialogService.ShowDialog(askForResolutionInput: true);
                  if (!info.IsSelectionCanceled)
                  {
                      // Besides the mode and resolution from the dialog, the four numeric
                      // arguments are passed as zero, together with the default axis name,
                      // simulation off and no custom name.
                      _modulesAdder.AddOfflineAxis(
                          info.AxisMode,
                          0,
                          0,
                          0,
                          0,
                          DEFAULT_AXIS_DEVICE_NAME,
                          simulation: false,
                          customName: null,
                          info.Resolution);
                  }
              }));

        private RelayCommand _addIoCommand;
        /// <summary>
        /// Unlike the axis command, no mode dialog is shown here. Once the limit check passes, the
        /// I/O module is added straight away with zeroed numeric arguments and the default I/O
        /// name.
        /// </summary>
        public RelayCommand AddIoCommand => _addIoCommand ?? (_addIoCommand = new RelayCommand(
              () =>
              {
                  if (!_modulesAdder.CanAddNewIO())
                  {
                      _messageBoxService.ShowDialogue(LAN.UPPER_LIMIT_REACHED);
                      return;
                  }

                  _modulesAdder.AddOfflineIO(
                          0,
                          0,
                          0,
                          0,
                          DEFAULT_IO_DEVICE_NAME,
                          simulation: false,
                          customName: null);

              }));
        private RelayCommand _deleteAxisCommand;
        /// <summary>
        /// Returns silently when no axis is selected. Otherwise ConfirmDelete builds the question
        /// from the selected entry's ModuleConfig, and any result other than Yes leaves the axis in
        /// place.
        /// </summary>
        public RelayCommand DeleteAxisCommand => _deleteAxisCommand ?? (_deleteAxisCommand = new RelayCommand(
              () =>
              {
                  var moduleConfig = Modules.SelectedAxis;
                  if (moduleConfig == null)
                  {
                      return;
                  }

                  if (ConfirmDelete(moduleConfig.ModuleConfig, LAN.ARE_U_SURE_TO_DELETE_AXIS) != MessageBoxResult.Yes)
                  {
                      return;
                  }

                  if (moduleConfig != null)
                  {
                      _modulesRemover.DeleteAxis(moduleConfig);
                  }
                  else
                  {
                      KMessageBox.Show(Locator.MainWindow, LAN.OPERATION_FAILED);
                  }
              }));

        private RelayCommand _deleteIoCommand;
        /// <summary>
        /// Mirrors DeleteAxisCommand, using the selected I/O module and DeleteIO.
        /// </summary>
        public RelayCommand DeleteIoCommand => _deleteIoCommand ?? (_deleteIoCommand = new RelayCommand(
              () =>
              {
                  var moduleConfig = Modules.SelectedIO;
                  if (moduleConfig == null)
                  {
                      return;
                  }

                  if (ConfirmDelete(moduleConfig.ModuleConfig, LAN.ARE_U_SURE_TO_DELETE_IO) != MessageBoxResult.Yes)
                  {
                      return;
                  }

                  if (moduleConfig != null)
                  {
                      _modulesRemover.DeleteIO(moduleConfig);
                  }
                  else
                  {
                      KMessageBox.Show(Locator.MainWindow, LAN.OPERATION_FAILED);
                  }
              }));

        /// <summary>
        /// Asks the usage checker whether the module is used by an axis switch. If it is, a blank
        /// line and the checker's usage message are appended to the main question. For example, the
        /// axis delete question followed by an empty line and the usage text. The Yes/No result is
        /// returned for the caller to test.
        /// </summary>
        private MessageBoxResult ConfirmDelete(IModuleConfig moduleConfig, string mainMessage)
        {
            var axisSwitchUsage = _moduleUsageChecker.GetAxisSwitchUsage(moduleConfig);

            var fullMessage = mainMessage
                + (axisSwitchUsage.IsUsed ? Environment.NewLine + Environment.NewLine + axisSwitchUsage.GetUsageMessage() : "");

            return KMessageBox.Show(Locator.MainWindow, fullMessage, MessageBoxButton.YesNo);
        }

        private RelayCommand _configureAxisCommand;
        /// <summary>
        /// The configure, test and tune commands only set a selection flag on FunctionSelection.
        /// Which page then shows is decided by FunctionSelection.
        /// </summary>
        public RelayCommand ConfigureAxisCommand => _configureAxisCommand ?? (_configureAxisCommand = new RelayCommand(
              () => { FunctionSelection.IsDeviceConfigSelected = true; }));

        private RelayCommand _testAxisCommand;
        public RelayCommand TestAxisCommand => _testAxisCommand ?? (_testAxisCommand = new RelayCommand(
              () => { FunctionSelection.IsAxisTestingSelected = true; }));

        private RelayCommand _tuneAxisCommand;
        public RelayCommand TuneAxisCommand => _tuneAxisCommand ?? (_tuneAxisCommand = new RelayCommand(
              () => { FunctionSelection.IsAxisTuningSelected = true; }));

        private RelayCommand _AddCamCommand;
        /// <summary>
        /// Delegates entirely to the cam adder; no limit check or confirmation happens here.
        /// </summary>
        public RelayCommand AddCamCommand => _AddCamCommand ?? (_AddCamCommand = new RelayCommand(
              () => { _camObjectAdder.Add(); }));

        private RelayCommand _deleteCamCommand;
        /// <summary>
        /// Unlike axis and I/O deletion, the question is asked before the selection is read. With
        /// no cam selected, the user confirms and then gets the operation-failed message.
        /// </summary>
        public RelayCommand DeleteCamCommand => _deleteCamCommand ?? (_deleteCamCommand = new RelayCommand(
              () =>
              {
                  if (KMessageBox.Show(Locator.MainWindow, LAN.ARE_U_SURE_TO_DELETE_CAM,
                          MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                  {
                      return;
                  }

                  var selectedCamObject = CamObjectRepository.SelectedCamObject;
                  if (selectedCamObject != null)
                  {
                      CamObjectRepository.Delete(selectedCamObject);
                  }
                  else
                  {
                      KMessageBox.Show(Locator.MainWindow, LAN.OPERATION_FAILED);
                  }
              }));

        /// <summary>
        /// These methods let other code change the active function programmatically.
        /// SwitchToCamFunction is internal, so it is reachable only from within this assembly.
        /// </summary>
        public void SwitchToDevicesFunction()
        {
            FunctionSelection.IsDevicesFunctionSelected = true;
        }

        public void SwitchToConnectionSettingsPage()
        {
            FunctionSelection.IsConnectionSettingsSelected = true;
        }

        internal void SwitchToCamFunction()
        {
            FunctionSelection.IsCamFunctionSelected = true;
        }
    }
}
