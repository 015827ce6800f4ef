/*
 * Exposes the commands and shared objects behind the hardware list of axes and IO devices, all
 * passed in through the constructor. The add and delete commands work on the injected ISlaves, and
 * deletion acts on its SelectedAxis or SelectedIO. The ESI import commands open a modal device
 * picker bound to a view model taken from Locator. The configure, test and tune commands, like
 * DeviceClicked, only set a selection flag on the FunctionsVM passed in, which is the state this
 * class shares with other views. Each command is built on its first read and then cached in its
 * backing field.
 */
using GalaSoft.MvvmLight.Command;
using KsLanguage;
using KsTuning.Class;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning.ViewModel
{
    public class HardwareListVM : ValidatableViewModelBase
    {
        readonly FunctionsVM _functionsVM;
        /// <summary>
        /// These are read from the language table once, when the type initializes, so new offline
        /// devices keep the name captured then even if LAN values change later.
        /// </summary>
        public static readonly string DEFAULT_AXIS_DEVICE_NAME = LAN.AXIS;
        public static readonly string DEFAULT_IO_DEVICE_NAME = LAN.IO;
        /// <summary>
        /// The constructor only stores its dependencies: it hooks no events and creates no
        /// commands.
        /// </summary>
        public HardwareListVM(ISlaves slaves, ISlaveLists slaveLists, FunctionsVM functionsVM, AxesUI axesUI, GalvoDorUI galvodorUI, RennoLix.KINGSTAR.Class.ISubsystemInfo subsystemInfo, IAxesDownloadUploadVM axesDownloadUpload, IIOsUploadVM galvodorUploadVM)
        {
            Slaves = slaves;
            SlaveLists = slaveLists;
            _functionsVM = functionsVM;
            AxesUI = axesUI;
            GalvoDorUI = galvodorUI;
            SubsystemInfo = subsystemInfo;
            AxesDownloadUploadVM = axesDownloadUpload;
            GalvoDorUploadVM = galvodorUploadVM;
        }

        public AxesUI AxesUI { get; }
        public GalvoDorUI GalvoDorUI { get; }
        public ISlaves Slaves { get; }
        public ISlaveLists SlaveLists { get; }
        public RennoLix.KINGSTAR.Class.ISubsystemInfo SubsystemInfo { get; }
        public IAxesDownloadUploadVM AxesDownloadUploadVM { get; } // must keep this instance alive all the time as long as this VM is alive
        public IIOsUploadVM GalvoDorUploadVM { get; } // must keep this instance alive all the time as long as this VM is alive

        private RelayCommand _addAxisFromEsiCommand;
        public RelayCommand AddAxisFromEsiCommand
        {
            get
            {
                // The command is created on first read and then reused, so every binding sees one
                // instance. With no can-execute delegate, it is always enabled.
                return _addAxisFromEsiCommand ??
                    (_addAxisFromEsiCommand = new RelayCommand(() =>
                    {
                        SelectDeviceFromEsi view = new SelectDeviceFromEsi();
                        SelectDeviceFromDbVM viewModel = Locator.SelectAxisFromDbVM;
                        // Validation runs before the view model is set as the DataContext, so its
                        // validation state is already set when the dialog binds to it.
                        viewModel.Validate();
                        view.DataContext = viewModel;
                        Locator.MainWindow.OwnWindow(view);
                        // ShowDialog blocks until the picker closes, and this command reads no
                        // result from it.
                        view.ShowDialog();
                    }));
            }
        }

        private RelayCommand _addIoFromEsiCommand;
        public RelayCommand AddIoFromEsiCommand
        {
            get
            {
                return _addIoFromEsiCommand ??
                    (_addIoFromEsiCommand = new RelayCommand(() =>
                    {
                        SelectDeviceFromEsi view = new SelectDeviceFromEsi();
                        // This is the same flow as the axis import, but with the IO picker view
                        // model in the same SelectDeviceFromEsi window.
                        SelectDeviceFromDbVM viewModel = Locator.SelectIoFromDbVM;
                        viewModel.Validate();
                        view.DataContext = viewModel;
                        Locator.MainWindow.OwnWindow(view);
                        view.ShowDialog();
                    }));
            }
        }

        private RelayCommand _addAxisCommand;
        public RelayCommand AddAxisCommand
        {
            get
            {
                return _addAxisCommand ??
                  (_addAxisCommand = new RelayCommand(() =>
                  {
                      // Each click adds one more offline axis under the default axis name, with
                      // the four numeric arguments passed as zero and the last as null.
                      Slaves.AddOfflineAxis(0, 0, 0, 0, DEFAULT_AXIS_DEVICE_NAME, null);
                  }));
            }
        }

        private RelayCommand _addIoCommand;
        public RelayCommand AddIoCommand
        {
            get
            {
                return _addIoCommand ??
                  (_addIoCommand = new RelayCommand(() =>
                  {
                      // This mirrors AddAxisCommand for IO devices and uses the default IO name.
                      Slaves.AddOfflineIO(0, 0, 0, 0, DEFAULT_IO_DEVICE_NAME, null);
                  }));
            }
        }

        private RelayCommand _deleteAxisCommand;
        public RelayCommand DeleteAxisCommand
        {
            get
            {
                return _deleteAxisCommand ??
                    (_deleteAxisCommand = new RelayCommand(() =>
                    {
                        // The user confirms before the selection is checked, so with nothing
                        // selected they confirm and then see the failure message. Any answer other
                        // than Yes returns without changing anything.
                        if (KMessageBox.Show(Locator.MainWindow, LAN.ARE_U_SURE_TO_DELETE_AXIS,
                                MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                            return;

                        // The selection is read after the modal prompt closes, so the axis deleted
                        // is whichever one is selected at that moment.
                        var instance = Slaves.SelectedAxis;
                        if (instance != null)
                        {
                            Slaves.DeleteAxis(instance);
                        }
                        else
                        {
                            KMessageBox.Show(Locator.MainWindow, LAN.OPERATION_FAILED);
                        }
                    }));
            }
        }

        private RelayCommand _deleteIoCommand;
        public RelayCommand DeleteIoCommand
        {
            get
            {
                return _deleteIoCommand ??
                    (_deleteIoCommand = new RelayCommand(() =>
                    {
                        if (KMessageBox.Show(Locator.MainWindow, LAN.ARE_U_SURE_TO_DELETE_IO,
                                MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                            return;

                        // As with axes, a null selection after confirmation shows the failure
                        // message instead of deleting.
                        var instance = Slaves.SelectedIO;
                        if (instance != null)
                        {
                            Slaves.DeleteIO(instance);
                        }
                        else
                        {
                            KMessageBox.Show(Locator.MainWindow, LAN.OPERATION_FAILED);
                        }
                    }));
            }
        }

        /// <summary>
        /// This only sets the device-functions flag on the shared FunctionsVM. The configure, test
        /// and tune commands below follow the same pattern, each with its own flag.
        /// </summary>
        internal void DeviceClicked()
        {
            _functionsVM.IsDeviceFunctionsSelected = true;
        }

        private RelayCommand _configureAxisCommand;
        public RelayCommand ConfigureAxisCommand
        {
            get
            {
                return _configureAxisCommand ??
                    (_configureAxisCommand = new RelayCommand(() =>
                    {
                        _functionsVM.IsDeviceConfigSelected = true;
                    }));
            }
        }


        private RelayCommand _testAxisCommand;
        public RelayCommand TestAxisCommand
        {
            get
            {
                return _testAxisCommand ??
                    (_testAxisCommand = new RelayCommand(() =>
                    {
                        _functionsVM.IsAxisTestingSelected = true;
                    }));
            }
        }

        private RelayCommand _tuneAxisCommand;
        public RelayCommand TuneAxisCommand
        {
            get
            {
                return _tuneAxisCommand ??
                    (_tuneAxisCommand = new RelayCommand(() =>
                    {
                        _functionsVM.IsAxisTuningSelected = true;
                    }));
            }
        }
    }
}
