/*
 * View model for a bus scan screen that compares slaves found on the bus with the axes and I/O
 * modules saved in the modules configuration. Scan reads the local locked-device counts, runs
 * either a fake scanner or the ScanBus.exe process, marks the leading locked devices, copies the
 * found slaves into ConnectedAxes and FoundIoModules, and then calls UpdateScanResult.
 * UpdateScanResult builds pair lists from the found slaves, places each saved slave at its
 * OriginalIndex, trims them to the highest used index and recomputes the summary; each wizard
 * command calls it again after its dialog closes. The visibility flags push their values into the
 * pair and slave lists.
 */
using RennoLix.KINGSTAR.AppCore;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    public class ScanBusVM : ValidatableViewModel
    {
        /// <summary>
        /// Both dependencies are handed to every BusSlave copy this class creates.
        /// </summary>
        readonly IVariableNameValidator _variableNameValidator;
        readonly IModules _modules;
        /// <summary>
        /// Null until Scan assigns it, so GetFoundAxesCopy and GetFoundIoModulesCopy need a
        /// completed Scan first.
        /// </summary>
        ScanResult _scanResult;
        string _scanResultSummary;
        bool _initWithNoSlaves;
        bool _isVendorProductVisible;
        bool _isEthercatAliasVisible;
        bool _isIoLengthVisible;
        /// <summary>
        /// Full pair lists from the pair matcher; the ScanResult pair lists below are prefixes of
        /// them up to the highest used index.
        /// </summary>
        List<BusAxisPair> _axisPairs = new List<BusAxisPair>();
        List<BusIoPair> _ioPairs = new List<BusIoPair>();
        ObservableCollection<PairSlave> _unusedFoundList = new ObservableCollection<PairSlave>();
        ObservableCollection<PairSlave> _unusedSavedList = new ObservableCollection<PairSlave>();
        List<BusAxisPair> _scanResultAxisPairs = new List<BusAxisPair>();
        List<BusIoPair> _scanResultIoPairs = new List<BusIoPair>();
        /// <summary>
        /// Empty until the first successful scan; the visibility setters and the pairing iterate
        /// these.
        /// </summary>
        List<BusSlave> _connectedAxes = new List<BusSlave>();
        List<BusSlave> _foundIoModules = new List<BusSlave>();
        /// <summary>
        /// Number of leading devices, by Index, that Scan marks as locked; zero when the runtime
        /// reports no value.
        /// </summary>
        int _lockedAxesCount;
        int _lockedIoModulesCount;

        public ScanBusVM(IVariableNameValidator variableNameValidator, IModules modules)
        {
            _variableNameValidator = variableNameValidator;
            _modules = modules;
        }

        private ScanResult ScanResult
        {
            get => _scanResult;
            set
            {
                // The setter is private; only Scan assigns it, and GetFoundAxesCopy and
                // GetFoundIoModulesCopy read the backing field directly.
                if (Equals(_scanResult, value)) return;
                _scanResult = value;
                RaisePropertyChanged(nameof(ScanResult));
            }
        }

        public string ScanResultSummary
        {
            get => _scanResultSummary;
            set
            {
                if (string.Equals(_scanResultSummary, value)) return;
                _scanResultSummary = value;
                RaisePropertyChanged(nameof(ScanResultSummary));
            }
        }

        public bool InitWithNoSlaves
        {
            get => _initWithNoSlaves;
            set
            {
                if (_initWithNoSlaves == value) return;
                _initWithNoSlaves = value;
                RaisePropertyChanged(nameof(InitWithNoSlaves));
            }
        }

        public bool IsVendorProductVisible
        {
            get => _isVendorProductVisible;
            set
            {
                // The setter only reaches items present now; pairs rebuilt later by
                // UpdateScanResult are new objects that do not receive the flag here.
                if (_isVendorProductVisible == value) return;
                _isVendorProductVisible = value;
                RaisePropertyChanged(nameof(IsVendorProductVisible));
                foreach(var item in AxisPairs)
                    item.SetVendorProductVisible(value);
                foreach(var item in IoPairs)
                    item.SetVendorProductVisible(value);

                foreach(var item in ScanResultAxisPairs)
                    item.SetVendorProductVisible(value);
                foreach(var item in ScanResultIoPairs)
                    item.SetVendorProductVisible(value);
                foreach(var item in ConnectedAxes)
                    item.IsVendorProductVisible = _isVendorProductVisible;
                foreach(var item in FoundIoModules)
                    item.IsVendorProductVisible = _isVendorProductVisible;
            }
        }

        public bool IsEthercatAliasVisible
        {
            get => _isEthercatAliasVisible;
            set
            {
                if (_isEthercatAliasVisible == value) return;
                _isEthercatAliasVisible = value;
                RaisePropertyChanged(nameof(IsEthercatAliasVisible));
                foreach(var item in AxisPairs)
                    item.SetEthercatAliasVisible(value);
                foreach(var item in IoPairs)
                    item.SetEthercatAliasVisible(value);

                foreach(var item in ScanResultAxisPairs)
                    item.SetEthercatAliasVisible(value);
                foreach(var item in ScanResultIoPairs)
                    item.SetEthercatAliasVisible(value);
                foreach(var item in ConnectedAxes)
                    item.IsEthercatAliasVisible = _isEthercatAliasVisible;
                foreach(var item in FoundIoModules)
                    item.IsEthercatAliasVisible = _isEthercatAliasVisible;
            }
        }

        public bool IsIoLengthVisible
        {
            get => _isIoLengthVisible;
            set
            {
                // Unlike the two flags above, only the I/O pairs and found I/O modules receive
                // this one.
                if (_isIoLengthVisible == value) return;
                _isIoLengthVisible = value;
                RaisePropertyChanged(nameof(IsIoLengthVisible));
                foreach(var item in IoPairs)
                    item.SetIoLengthVisible(value);

                foreach(var item in ScanResultIoPairs)
                    item.SetIoLengthVisible(value);
                foreach(var item in FoundIoModules)
                    item.IsIoLengthVisible = _isIoLengthVisible;
            }
        }

        public List<BusAxisPair> AxisPairs
        {
            get => _axisPairs;
            set
            {
                // Notifying the start and end indexes makes bound views read them again, and those
                // getters throw when no pair holds a found or saved slave.
                if (Equals(_axisPairs, value)) return;
                _axisPairs = value;
                RaisePropertyChanged(nameof(AxisPairsStartIndex));
                RaisePropertyChanged(nameof(AxisPairsEndIndex));
                RaisePropertyChanged(nameof(LaunchAxisWizardCommand));
                RaisePropertyChanged(nameof(LaunchIoWizardCommand));
                RaisePropertyChanged(nameof(AddAllFoundCommand));
                RaisePropertyChanged(nameof(AxisPairs));
            }
        }

        public List<BusIoPair> IoPairs
        {
            get => _ioPairs;
            set
            {
                if (Equals(_ioPairs, value)) return;
                _ioPairs = value;
                RaisePropertyChanged(nameof(IoPairsStartIndex));
                RaisePropertyChanged(nameof(IoPairsEndIndex));
                RaisePropertyChanged(nameof(LaunchAxisWizardCommand));
                RaisePropertyChanged(nameof(LaunchIoWizardCommand));
                RaisePropertyChanged(nameof(AddAllFoundCommand));
                RaisePropertyChanged(nameof(IoPairs));
            }
        }

        public ObservableCollection<PairSlave> UnusedFoundList
        {
            get => _unusedFoundList;
            set
            {
                if (Equals(_unusedFoundList, value)) return;
                _unusedFoundList = value;
                RaisePropertyChanged(nameof(UnusedFoundList));
            }
        }

        public ObservableCollection<PairSlave> UnusedSavedList
        {
            get => _unusedSavedList;
            set
            {
                if (Equals(_unusedSavedList, value)) return;
                _unusedSavedList = value;
                RaisePropertyChanged(nameof(UnusedSavedList));
            }
        }

        public List<BusAxisPair> ScanResultAxisPairs
        {
            get => _scanResultAxisPairs;
            set
            {
                if (Equals(_scanResultAxisPairs, value)) return;
                _scanResultAxisPairs = value;
                RaisePropertyChanged(nameof(LaunchAxisWizardCommand));
                RaisePropertyChanged(nameof(LaunchIoWizardCommand));
                RaisePropertyChanged(nameof(AddAllFoundCommand));
                RaisePropertyChanged(nameof(ScanResultAxisPairs));
            }
        }

        public List<BusIoPair> ScanResultIoPairs
        {
            get => _scanResultIoPairs;
            set
            {
                if (Equals(_scanResultIoPairs, value)) return;
                _scanResultIoPairs = value;
                RaisePropertyChanged(nameof(LaunchAxisWizardCommand));
                RaisePropertyChanged(nameof(LaunchIoWizardCommand));
                RaisePropertyChanged(nameof(AddAllFoundCommand));
                RaisePropertyChanged(nameof(ScanResultIoPairs));
            }
        }


        /// <summary>
        /// Index of the first pair holding a found or saved slave, e.g. empty pairs at 0 and 1 and
        /// a saved slave at 2 give 2; throws NotSupportedException when no pair qualifies,
        /// including an empty list.
        /// </summary>
        public int AxisPairsStartIndex
        {
            get
            {
                for(int i = 0; i < AxisPairs.Count; ++i)
                {
                    if(AxisPairs[i].Found != null || AxisPairs[i].Saved != null)
                        return i;
                }
                throw new NotSupportedException("AxisPairsStartIndex is null");
            }
        }

        /// <summary>
        /// Same test scanned from the end; pairs used at 2 and 5 of 8 give 5.
        /// </summary>
        public int AxisPairsEndIndex
        {
            get
            {
                for(int i = AxisPairs.Count - 1; i >= 0; --i)
                {
                    if(AxisPairs[i].Found != null || AxisPairs[i].Saved != null)
                        return i;
                }
                throw new NotSupportedException("AxisPairsEndIndex is null");
            }
        }

        /// <summary>
        /// I/O counterpart of AxisPairsStartIndex, with the same throw when no pair is used.
        /// </summary>
        public int IoPairsStartIndex
        {
            get
            {
                for(int i = 0; i < IoPairs.Count; ++i)
                {
                    if(IoPairs[i].Found != null || IoPairs[i].Saved != null)
                        return i;
                }
                throw new NotSupportedException("IoPairsStartIndex is null");
            }
        }

        /// <summary>
        /// I/O counterpart of AxisPairsEndIndex.
        /// </summary>
        public int IoPairsEndIndex
        {
            get
            {
                for(int i = IoPairs.Count - 1; i >= 0; --i)
                {
                    if(IoPairs[i].Found != null || IoPairs[i].Saved != null)
                        return i;
                }
                throw new NotSupportedException("IoPairsEndIndex is null");
            }
        }

        public List<BusSlave> ConnectedAxes
        {
            get => _connectedAxes;
            set
            {
                // Reference comparison, so assigning a new list with equal content still raises
                // every notification below.
                if (Equals(_connectedAxes, value)) return;
                _connectedAxes = value;
                RaisePropertyChanged(nameof(LaunchAxisWizardCommand));
                RaisePropertyChanged(nameof(LaunchIoWizardCommand));
                RaisePropertyChanged(nameof(AddAllFoundCommand));
                RaisePropertyChanged(nameof(ConnectedAxes));
            }
        }

        public List<BusSlave> FoundIoModules
        {
            get => _foundIoModules;
            set
            {
                if (Equals(_foundIoModules, value)) return;
                _foundIoModules = value;
                RaisePropertyChanged(nameof(LaunchAxisWizardCommand));
                RaisePropertyChanged(nameof(LaunchIoWizardCommand));
                RaisePropertyChanged(nameof(AddAllFoundCommand));
                RaisePropertyChanged(nameof(FoundIoModules));
            }
        }

        public int LockedAxesCount
        {
            get => _lockedAxesCount;
            set
            {
                if (_lockedAxesCount == value) return;
                _lockedAxesCount = value;
                RaisePropertyChanged(nameof(LockedAxesCount));
            }
        }

        public int LockedIoModulesCount
        {
            get => _lockedIoModulesCount;
            set
            {
                if (_lockedIoModulesCount == value) return;
                _lockedIoModulesCount = value;
                RaisePropertyChanged(nameof(LockedIoModulesCount));
            }
        }

        /// <summary>
        /// Returns null on success, or the scan result's Exception string; on failure the found
        /// lists and pairs keep their earlier content.
        /// </summary>
        public async Task<string> Scan()
        {
            var lockedDeviceInfo = RuntimeInfo.GetLocalLockedDevicesCount();
            // A missing runtime value counts as nothing locked.
            if (!lockedDeviceInfo.HasValue)
            {
                LockedAxesCount = 0;
                LockedIoModulesCount = 0;
            }
            else
            {
                LockedAxesCount = lockedDeviceInfo.Value.LockedAxesCount;
                LockedIoModulesCount = lockedDeviceInfo.Value.LockedIoModulesCount;
            }

            ScanResult scanResult;
            // The debug setting selects the fake scanner instead of running ScanBus.exe.
            if (AppConfigHelper.FakeScanWhenDebugging)
            {
                scanResult = await FakeScanner.Scan();
            }
            else
            {
                scanResult = await scanDevices();
            }

            // Stored before the exception check, so even a failed scan replaces the result that
            // the GetFound copy methods read.
            ScanResult = scanResult;
            if (ScanResult.Exception != null)
            {
                return ScanResult.Exception;
            }

            // Devices whose Index is below the locked count are marked, e.g. LockedAxesCount 2
            // marks indices 0 and 1; marking precedes the copies built below from these items.
            foreach (var axis in ScanResult.Axes.Where(a => a.Index < LockedAxesCount))
            {
                axis.IsLocked = true;
            }

            foreach(var io in ScanResult.GalvoDor.Where(a => a.Index < LockedIoModulesCount))
            {
                io.IsLocked = true;
            }

            // false keeps locked devices in the lists, so they still take part in pairing and in
            // the summary counts.
            ConnectedAxes = GetFoundAxesCopy(false);
            FoundIoModules = GetFoundIoModulesCopy(false);
            UpdateScanResult();

            return null;
        }

        /// <summary>
        /// Runs ScanBus.exe from this assembly's folder and deserializes the XML after the begin
        /// marker in its output. Text before the marker is dropped, then the marker and the line
        /// break after it are removed; if the marker is absent, IndexOf returns -1 and Substring
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        static async Task<ScanResult> scanDevices()
        {
            var xmlResult = await ProcessHelper.RunProcessAsync(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ScanBus.exe"));
            var xmlBody = xmlResult.Substring(xmlResult.IndexOf("-----SCANBUS_RESULT_BEGIN-----")).Replace("-----SCANBUS_RESULT_BEGIN-----" + Environment.NewLine, "");
            var xs = new XmlSerializer(typeof(ScanResult));
            var data = xs.Deserialize(new StringReader(xmlBody));
            return data as ScanResult;
        }

        RelayCommand _launchAxisWizardCommand;
        RelayCommand _launchIoWizardCommand;


        /// <summary>
        /// Created on first read and cached; ForAxes is set on the shared wizard view model before
        /// the dialog is built. SingleOrDefault uses the active window as owner, gives null when
        /// none is active and throws if more than one is.
        /// </summary>
        public RelayCommand LaunchAxisWizardCommand => _launchAxisWizardCommand
            ?? (_launchAxisWizardCommand = new RelayCommand(
                () =>
                {
                    RennoToLocator.AddSlaveWizardVM.ForAxes = true;

                    var wnd = new AddSlaveWizard();
                    var currentWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    wnd.Owner = currentWindow;
                    wnd.ShowDialog();
                    // ShowDialog blocks until the wizard closes, so the pairs are rebuilt only
                    // after the wizard is done with the saved modules.
                    UpdateScanResult();
                }));

        /// <summary>
        /// Same flow as the axis wizard, with ForAxes false.
        /// </summary>
        public RelayCommand LaunchIoWizardCommand => _launchIoWizardCommand
            ?? (_launchIoWizardCommand = new RelayCommand(
            () =>
            {
                RennoToLocator.AddSlaveWizardVM.ForAxes = false;

                var wnd = new AddSlaveWizard();
                var currentWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                wnd.Owner = currentWindow;
                wnd.ShowDialog();
                UpdateScanResult();
            }));

        RelayCommand _addAllFoundCommandCommand;
        public RelayCommand AddAllFoundCommand => _addAllFoundCommandCommand
            ?? (_addAllFoundCommandCommand = new RelayCommand(
        () =>
        {
            // The add-all mode is on only while the dialog is open and is reset after ShowDialog
            // returns, before the pairs are rebuilt.
            RennoToLocator.AddSlaveWizardVM.AddAllDevicesMode = true;
            var wnd = new AddSlaveWizard();
            var currentWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            wnd.Owner = currentWindow;
            wnd.ShowDialog();
            RennoToLocator.AddSlaveWizardVM.AddAllDevicesMode = false;
            UpdateScanResult();
        }));

        /// <summary>
        /// Clears Found and Saved on the current pairs first, so the old pair objects no longer
        /// reference any slave, then builds new pair lists. Each saved slave is placed at its
        /// OriginalIndex, which must be a valid index of the list the pair matcher returns.
        /// </summary>
        void UpdateScanResult()
        {
            AxisPairs_ClearFoundAndSaved();
            IoPairs_ClearFoundAndSaved();

            var savedAxes = GetSavedAxesCopy();
            // Uses the list filled by the last Scan, locked devices included; before any scan it
            // is empty.
            var foundAxes = ConnectedAxes;

            var pairs_axes = PairMatcher<BusAxisPair, BusSlave>.Create300Pairs(foundAxes);
            foreach (var item in savedAxes)
            {
                pairs_axes[item.OriginalIndex].Saved = item;
            }

            AxisPairs = pairs_axes;
            // Keeps pairs up to the highest OriginalIndex among found and saved slaves: found {0,
            // 2} and saved {1, 5} give 5, so 6 pairs remain; with no slaves at all the list is
            // empty.
            ScanResultAxisPairs = pairs_axes.Take(getMaxIndex(foundAxes, savedAxes) + 1).ToList();

            var savedIoModules = GetSavedIoModulesCopy();
            var foundIoModules = FoundIoModules;

            var pairs_io = PairMatcher<BusIoPair, BusSlave>.Create300Pairs(foundIoModules);
            foreach (var item in savedIoModules)
            {
                pairs_io[item.OriginalIndex].Saved = item;
            }

            IoPairs = pairs_io;
            // Same trimming for I/O modules.
            ScanResultIoPairs = pairs_io.Take(getMaxIndex(foundIoModules, savedIoModules) + 1).ToList();

            // The counts include locked devices, since the found lists were built unfiltered.
            ScanResultSummary = MatchSummarizer.GenerateScanResultSummary(ConnectedAxes.Count, FoundIoModules.Count, ScanResultAxisPairs, ScanResultIoPairs);

            // True only when both saved lists are empty.
            InitWithNoSlaves = _modules.Axes.Count == 0 && _modules.IoModules.Count == 0;
        }

        /// <summary>
        /// An empty list counts as -1, so the result plus one is a pair count of zero when both are
        /// empty.
        /// </summary>
        private int getMaxIndex(List<BusSlave> s1, List<BusSlave> s2)
        {
            var i1 = s1.Count > 0 ? s1.Max(a=>a.OriginalIndex) : -1;
            var i2 = s2.Count > 0 ? s2.Max(a=>a.OriginalIndex) : -1;
            return Math.Max(i1, i2);
        }

        public List<BusSlave> GetSavedAxesCopy()
        {
            // Builds fresh BusSlave objects on every call from each saved module's ModuleConfig.
            return _modules.Axes.Select(a => new BusSlave(a.ModuleConfig, _variableNameValidator, this)).ToList();
        }

        public List<BusSlave> GetSavedIoModulesCopy()
        {
            return _modules.IoModules.Select(a => new BusSlave(a.ModuleConfig, _variableNameValidator, this)).ToList();
        }

        /// <summary>
        /// Needs a completed Scan; with true, locked devices are left out. ToList runs the query
        /// once, so every call creates new BusSlave objects.
        /// </summary>
        public List<BusSlave> GetFoundAxesCopy(bool filterLockedDevice)
        {
            var axes = _scanResult.Axes.Select(a => new BusSlave((ConnectedSlave)a, _variableNameValidator, this));
            if(!filterLockedDevice)
                return axes.ToList();

            return axes.Where(a => !a.IsLocked).ToList();
        }

        public List<BusSlave> GetFoundIoModulesCopy(bool filterLockedDevice)
        {
            // Scan result I/O items are cast to ConnectedSlave before wrapping, as for axes.
            var ioModules = _scanResult.GalvoDor.Select(a => new BusSlave((ConnectedSlave)a, _variableNameValidator, this));
            if(!filterLockedDevice)
                return ioModules.ToList();

            return ioModules.Where(a => !a.IsLocked).ToList();
        }

        /// <summary>
        /// Keeps the pair objects and only unlinks their slaves.
        /// </summary>
        public void AxisPairs_ClearFoundAndSaved()
        {
            foreach(var item in AxisPairs)
            {
                item.Found = null;
                item.Saved = null;
            }
        }
        public void IoPairs_ClearFoundAndSaved()
        {
            foreach(var item in IoPairs)
            {
                item.Found = null;
                item.Saved = null;
            }
        }
    }
}
