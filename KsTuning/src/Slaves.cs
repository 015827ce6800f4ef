/*
 * Keeps the lists of axis and I/O slave entries (AxisCamp and IoCamp) and tracks which entry is
 * selected. ResetAllByOnlineDevices rebuilds both lists from the subsystem's current devices. When
 * the ESI parse has succeeded, it also attaches PDO variables to each I/O entry. Load then merges
 * saved ModulesData into the lists, adds offline entries for indices it does not find, and can ask
 * differing axes to download their settings. The private collections are exposed only through
 * read-only wrappers, so every add or removal goes through this class's methods. Changing
 * SelectedSlave raises change notices for each derived selection flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using RennoLix.KINGSTAR.Class;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public class Slaves : PropertyChangedBase, ISlaves
    {
        private ISubsystemInfo _subsystemInfo;
        private ISubsystemDevices _subsystemDevices;
        private IAxisCampBuilder _axisCampBuilder;
        private IIoCampBuilder _ioCampBuilder;
        private IDataLoader _dataLoader;
        private AxesUI _axesUI;
        /// <summary>
        /// Backing store for Axes; only this class mutates it, through the reset, AddOfflineAxis
        /// and DeleteAxis.
        /// </summary>
        private ObservableCollection<AxisCamp> _axes = new ObservableCollection<AxisCamp>();
        private ObservableCollection<IoCamp> _galvodor = new ObservableCollection<IoCamp>();
        private ITuningEsiParser _esiParser;
        /// <summary>
        /// Each builder and the data loader is created with this instance before Axes and GalvoDor
        /// are assigned. A factory's Create should therefore not read those collections during
        /// construction.
        /// </summary>
        public Slaves(ISubsystemInfo subsystemInfo, ISubsystemDevices subsystemDevices, AxisCampBuilderFactory axisCampBuilderFactory, IoCampBuilderFactory ioCampBuilderFactory, DataLoaderFactory dataLoaderFactory,
            ITuningEsiParser esiParser)
        {
            _subsystemInfo = subsystemInfo;
            _subsystemDevices = subsystemDevices;
            _axisCampBuilder = axisCampBuilderFactory.Create(this);
            _ioCampBuilder = ioCampBuilderFactory.Create(this);
            _dataLoader = dataLoaderFactory.Create(this);
            _esiParser = esiParser;
            // The read-only wrappers track later Add, Remove and Clear calls on the private
            // collections, so bindings made now stay current.
            Axes = new ReadOnlyObservableCollection<AxisCamp>(_axes);
            GalvoDor = new ReadOnlyObservableCollection<IoCamp>(_galvodor);
            _axesUI = new AxesUI(this);
        }
        public ReadOnlyObservableCollection<AxisCamp> Axes { get; }
        public ReadOnlyObservableCollection<IoCamp> GalvoDor { get; }
        public ReadOnlyObservableCollection<AxisVM> AxisSlaves { get; }
        public ReadOnlyObservableCollection<IoVM> IoSlaves { get; }
        /// <summary>
        /// SingleOrDefault returns null when no axis has the index and throws if two axes share it.
        /// </summary>
        public AxisCamp GetAxis(int index)
        {
            return Axes.SingleOrDefault(d => d.Index == index);
        }
        public IoCamp GetIO(int index)
        {
            return GalvoDor.SingleOrDefault(d => d.Index == index);
        }
        /// <summary>
        /// Every flag below is computed from this value and has no storage of its own, so the
        /// setter raises a notice for each of them by name.
        /// </summary>
        public IModuleCamp SelectedSlave
        {
            get { return _selectedSlave; }
            set
            {
                // Reassigning the same entry returns early, which skips the notices and the extra
                // subscription below.
                if (Equals(_selectedSlave, value)) return;
                _selectedSlave = value;
                RaisePropertyChanged("SelectedAxis");
                RaisePropertyChanged("IsAxisSelected");
                RaisePropertyChanged("IsOfflineAxisSelected");
                RaisePropertyChanged("IsOnlineAxisSelected");
                RaisePropertyChanged("IsOnlineAxisOrIoSelected");

                RaisePropertyChanged("SelectedIO");
                RaisePropertyChanged("IsIoSelected");
                RaisePropertyChanged("IsOnlineIoSelected");
                RaisePropertyChanged("IsOfflineIoSelected");

                RaisePropertyChanged("IsSlaveSelected");
                RaisePropertyChanged("IsOnlineSlaveSelected");
                RaisePropertyChanged("IsOfflineSlaveSelected");
                RaisePropertyChanged("SelectedSlave");
                if (_selectedSlave != null)
                {
                    // A module switching between online and offline changes the online/offline
                    // flags without any change of selection, so those flags are re-announced here.
                    _selectedSlave.Module.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                    {
                        if (e.PropertyName == "IsOffline")
                        {
                            RaisePropertyChanged("IsOfflineAxisSelected");
                            RaisePropertyChanged("IsOnlineAxisSelected");
                            RaisePropertyChanged("IsOnlineIoSelected");
                            RaisePropertyChanged("IsOfflineIoSelected");
                            RaisePropertyChanged("IsOnlineSlaveSelected");
                            RaisePropertyChanged("IsOfflineSlaveSelected");
                        }
                    };
                }
            }
        }
        public AxisCamp SelectedAxis
        {
            get { return SelectedSlave as AxisCamp; }
        }
        public IoCamp SelectedIO
        {
            get { return SelectedSlave as IoCamp; }
        }
        public bool IsAxisSelected
        {
            get { return SelectedAxis != null; }
        }
        public bool IsIoSelected
        {
            get { return SelectedIO != null; }
        }
        public bool IsSlaveSelected
        {
            get { return SelectedSlave != null; }
        }
        public bool IsOfflineAxisSelected
        {
            get { return IsAxisSelected && SelectedSlave.Module.IsOffline; }
        }
        public bool IsOnlineAxisSelected
        {
            get { return IsAxisSelected && !SelectedSlave.Module.IsOffline; }
        }
        /// <summary>
        /// True for any selected I/O entry whether it is online or not, but for an axis only while
        /// it is online.
        /// </summary>
        public bool IsOnlineAxisOrIoSelected
        {
            get { return IsOnlineAxisSelected || IsIoSelected ; }
        }
        public bool IsOnlineIoSelected
        {
            get { return IsIoSelected && !SelectedSlave.Module.IsOffline; }
        }
        public bool IsOfflineIoSelected
        {
            get { return IsIoSelected && SelectedSlave.Module.IsOffline; }
        }
        public bool IsOnlineSlaveSelected
        {
            get { return IsSlaveSelected && !SelectedSlave.Module.IsOffline; }
        }
        public bool IsOfflineSlaveSelected
        {
            get { return IsSlaveSelected && SelectedSlave.Module.IsOffline; }
        }
        /// <summary>
        /// These queries are lazy, so each enumeration reads the collections as they are at that
        /// moment.
        /// </summary>
        public IEnumerable<IAxisModel> GetAxisModels()
        {
            return Axes.Select(d => d.Axis);
        }
        public IEnumerable<IIoModel> GetIoModels()
        {
            return GalvoDor.Select(d => d.IO);
        }
        /// <summary>
        /// Filters on the model's IsOnline, not on Module.IsOffline, which the selection flags use.
        /// </summary>
        public IEnumerable<IAxisModel> GetOnlineAxes()
        {
            return GetAxisModels().Where(d => d.IsOnline);
        }
        public IEnumerable<IIoModel> GetOnlineGalvoDor()
        {
            return GetIoModels().Where(d => d.IsOnline);
        }
        public IEnumerable<IAxisConfig> GetAxisConfigs()
        {
            return Axes.Select(d => d.AxisConfig);
        }
        public IEnumerable<IIoConfig> GetIoConfigs()
        {
            return GalvoDor.Select(d => d.IoConfig);
        }
        public IEnumerable<IModuleConfig> GetModuleConfigs()
        {
            // Cast lets the axis configs be combined with the I/O configs under a common type;
            // Union also drops any config that both sequences share.
            return GetAxisConfigs().Cast<IModuleConfig>().Union(GetIoConfigs());
        }
        /// <summary>
        /// Discards every existing entry, including offline ones, and rebuilds both lists in device
        /// order. With initalWithDefaultValue set, each new axis model is given default values
        /// before its entry is built.
        /// </summary>
        public void ResetAllByOnlineDevices(bool initalWithDefaultValue)
        {
            _axes.Clear();
            foreach (var axisModel in _subsystemDevices.Axes.Select(d => new AxisModel(d)))
            {
                if (initalWithDefaultValue) axisModel.InitWithDefaultValues(false);
                _axes.Add(_axisCampBuilder.BuildCampForOnlineAxis(axisModel));
            }
            _galvodor.Clear();
            // Starts at -1 so that the first I/O device is looked up as a whole device.
            long preSlaveId = -1;
            foreach (var ioModel in _subsystemDevices.GalvoDor.Select(d => new IoModel(d)))
            {
                var ioCamp = _ioCampBuilder.BuildCampForOnlineIO(ioModel);
                _galvodor.Add(ioCamp);
                // The previous device's SlaveId decides the lookup. With SlaveIds 5, 5, 6, the
                // first 5 and the 6 use the device lookup, and the second 5 uses the module
                // lookup.
                addIoVarsByEsi(ioModel, ioCamp.IoConfig, preSlaveId);
                preSlaveId = ioModel.SlaveId;
            }

            // The reset notice is broadcast only while the subsystem reports it has started.
            if (_subsystemInfo.Started)
            {
                Messenger.Default.Send(new ResetByOnlineDevices());
            }
        }
        /// <summary>
        /// Shared by all instances; it is named after the declaring type, Slaves.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Does nothing unless the ESI parse succeeded. Any exception is logged and swallowed, so
        /// one bad device cannot stop the reset loop.
        /// </summary>
        private void addIoVarsByEsi(IIoModel io, IIoConfig ioConfig, long previousSlaveId)
        {          
            if (_esiParser.ParseSucceeded)
            {
                try
                {
                    var pdoModel = io.SlaveId == previousSlaveId
                      ? _esiParser.GetPdoEntriesForModule(io.VendorId, io.ProductCode)
                      : _esiParser.GetPdoEntriesForDevice(io.VendorId, io.ProductCode, io.RevisionNumber);
                    PdoLoader.LoadPdoVariables(pdoModel, io, ioConfig, this);
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                }
       
            }
        }
        /// <summary>
        /// Axes and I/O entries are matched by Index. An unmatched record creates an offline entry,
        /// whose index comes from CampBuilderHelper rather than from the record, before its data is
        /// loaded.
        /// </summary>
        public void Load(ModulesData modulesData, DownloadBehavior downloadBehavior)
        {
            foreach (var a in modulesData.Axes)
            {
                var axisCamp = GetAxis(a.Index);
                if (axisCamp == null) axisCamp = AddOfflineAxis(a.VendorId, a.ProductCode, a.RevisionNumber,
                    a.SerialNumber, a.Name);
                _dataLoader.LoadData(axisCamp.AxisConfig, axisCamp.Axis, a);
            }
            foreach (var a in modulesData.GalvoDor)
            {
                var ioCamp = GetIO(a.Index);
                if (ioCamp == null) ioCamp = AddOfflineIO(a.VendorId, a.ProductCode, a.RevisionNumber,
                     a.SerialNumber, a.Name);
                _dataLoader.LoadData(ioCamp.IoConfig, ioCamp.IO, a);
            }
            // DoNotDownload never prompts and never downloads. Auto short-circuits the condition,
            // so the dialog is created but not shown.
            if (_axesUI.IsDiff && downloadBehavior != DownloadBehavior.DoNotDownload)
            {
                var dlg = new AskToDownloadMultipleAxesDialogue();
                Locator.MainWindow.OwnWindow(dlg);
                if (downloadBehavior == DownloadBehavior.Auto
                   || dlg.ShowDialog() == true)
                {
                    // Only axes whose downloader reports a difference are downloaded; each one
                    // shows its errors in a popup.
                    foreach (var axis in Axes.Select(d => d.AxisDownloader).Where(d => d.IsDiff))
                        axis.DownlaodSettings(DownloadOption.PopupErrors);
                }
            }
        }
        /// <summary>
        /// When customName is null, a new name is generated and checked against the configs of both
        /// axes and I/O modules. The new index is computed from the axis configs alone.
        /// </summary>
        public AxisCamp AddOfflineAxis(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null)
        {
            var axisCamp = _axisCampBuilder.BuildCampForOfflineAxis(customName ?? CampBuilderHelper.GetNewModuleCustomName(true, GetModuleConfigs()),
                CampBuilderHelper.GetNewModuleIndex(GetAxisConfigs()), vendorId, productCode, revision, serialNumber, deviceName);
            _axes.Add(axisCamp);
            return axisCamp;
        }
        /// <summary>
        /// Mirrors AddOfflineAxis, but passes false to the name helper and draws the index from the
        /// I/O configs.
        /// </summary>
        public IoCamp AddOfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null)
        {
            var ioCamp = _ioCampBuilder.BuildCampForOfflineIO(customName ?? CampBuilderHelper.GetNewModuleCustomName(false, GetModuleConfigs()),
                CampBuilderHelper.GetNewModuleIndex(GetIoConfigs()), vendorId, productCode, revision, serialNumber, deviceName);
            _galvodor.Add(ioCamp);
            return ioCamp;
        }
        /// <summary>
        /// The entry is removed before the sensor cleanup runs, so the cleanup scans only the
        /// remaining axes.
        /// </summary>
        public void DeleteAxis(AxisCamp axis)
        {
            _axes.Remove(axis);
            removeSensorSetting(axis);
        }
        public void DeleteIO(IoCamp io)
        {
            _galvodor.Remove(io);
            removeSensorSetting(io);
        }
        /// <summary>
        /// For each axis config, disables the homing switch or limit sensor whose module type and
        /// index both match the removed module. A sensor that matches on only one of the two is
        /// left alone.
        /// </summary>
        private void removeSensorSetting(IModuleCamp removedModule)
        {
            foreach (var axisConfig in GetAxisConfigs())
            {
                if (axisConfig.HomingSwitch.ModuleType.ConfigValue?.Value == removedModule.ModuleType
                    && axisConfig.HomingSwitch.Index.ConfigValue == removedModule.Index)
                    axisConfig.HomingSwitch.RemoveSensorAndDisable();
                if (axisConfig.PositiveLimit.ModuleType.ConfigValue?.Value == removedModule.ModuleType
                    && axisConfig.PositiveLimit.Index.ConfigValue == removedModule.Index)
                    axisConfig.PositiveLimit.RemoveSensorAndDisable();
                if (axisConfig.NegativeLimit.ModuleType.ConfigValue?.Value == removedModule.ModuleType
                    && axisConfig.NegativeLimit.Index.ConfigValue == removedModule.Index)
                    axisConfig.NegativeLimit.RemoveSensorAndDisable();
            }
        }

        /// <summary>
        /// Backing field for SelectedSlave; it is null when nothing is selected.
        /// </summary>
        private IModuleCamp _selectedSlave;
    }
}
