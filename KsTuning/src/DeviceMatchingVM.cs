/*
 * Drives the device matching wizard: it holds the axis and IO pair lists, the child view models
 * for each page and the current page, and turns the user's saved choices into a new ModulesData.
 * Initialize must run first, since it stores the source module data that the need checks and Save
 * read, and it builds the child view models with a reference back to this instance. Visibility
 * toggles are pushed down into every pair of the lists. Save copies each saved slave's source
 * module, applies the chosen custom name and comparison info, stores the result in MatchingResult
 * and sends a close message.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;

namespace KsTuning
{
    public class DeviceMatchingVM : ValidatableViewModel
    {
        #region Data

        /// <summary>
        /// Matching axes and/or IoModules
        /// </summary>
        private ModulesData _modulesData;

        #endregion Data

        #region Initialization

        /// <summary>
        /// Pairs are assigned before the child view models are created, so the lists are already in
        /// place when each child is constructed with this instance; setting CurrentPage to Start
        /// last makes the wizard open on the start page.
        /// </summary>
        public void Initialize(List<DevPair> axisPairs, List<DevPair> ioPairs,
                               ModulesData modulesData)
        {
            _modulesData = modulesData;
            AxisPairs = axisPairs;
            IoPairs = ioPairs;
            UserMatchingAxesVM = new UserMatchingVM(forAxes: true, deviceMatchingVM: this);
            UserMatchingIoModulesVM = new UserMatchingVM(forAxes: false, deviceMatchingVM: this);
            StartMatchingVM = new StartMatchingVM(deviceMatchingVM: this);
            CurrentPage = DeviceMatchingWizardPage.Start;
        }

        #endregion Initialization

        #region Properties

        public bool IsAxesMatchingNeeded
        {
            // Reads the data stored by Initialize; before that call _modulesData is null and this
            // getter throws.
            get { return _modulesData.Axes.Count > 0; }
        }

        public bool IsIoModulesMatchingNeeded
        {
            get { return _modulesData.IoModules.Count > 0; }
        }

        private List<DevPair> _axisPairs = new List<DevPair>();
        /// <summary>
        /// Pairs to select in the drop down list by default when loading the wizard
        /// </summary>
        public List<DevPair> AxisPairs
        {
            get { return _axisPairs; }
            set
            {
                // object.Equals compares list references here, so assigning the same list instance
                // raises nothing even if its contents changed.
                if (object.Equals(_axisPairs, value) == true)
                {
                    return;
                }
                _axisPairs = value;
                // AxisPairsEndIndex is derived from this list, so it is announced as changed
                // together with the list.
                RaisePropertyChanged("AxisPairsEndIndex");
                RaisePropertyChanged("AxisPairs");
            }
        }

        private List<DevPair> _ioPairs = new List<DevPair>();
        /// <summary>
        /// Pairs to select in the drop down list by default when loading the wizard
        /// </summary>
        public List<DevPair> IoPairs
        {
            get { return _ioPairs; }
            set
            {
                if (object.Equals(_ioPairs, value) == true)
                {
                    return;
                }
                _ioPairs = value;
                // IoPairsEndIndex is derived from this list, so it is announced as changed
                // together with the list.
                RaisePropertyChanged("IoPairsEndIndex");
                RaisePropertyChanged("IoPairs");
            }
        }

        private DeviceMatchingWizardPage _currentPage;
        public DeviceMatchingWizardPage CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (_currentPage == value)
                {
                    return;
                }
                _currentPage = value;
                // The three visibility flags are computed from CurrentPage, so each page change
                // notifies them before CurrentPage itself.
                RaisePropertyChanged("IsStartDeviceMatchingVisible");
                RaisePropertyChanged("IsUserMatchingAxesVisible");
                RaisePropertyChanged("IsUserMatchingIoModulesVisible");

                RaisePropertyChanged("CurrentPage");
            }
        }

        public bool IsStartDeviceMatchingVisible
        {
            get
            {
                return (CurrentPage == DeviceMatchingWizardPage.Start);
            }
        }

        public bool IsUserMatchingAxesVisible
        {
            get
            {
                return CurrentPage == DeviceMatchingWizardPage.AxesMatching;
            }
        }

        public bool IsUserMatchingIoModulesVisible
        {
            get
            {
                return CurrentPage == DeviceMatchingWizardPage.IoModulesMatching;
            }
        }

        private UserMatchingVM _userMatchingAxesViewModel;
        public UserMatchingVM UserMatchingAxesVM
        {
            get
            {
                return _userMatchingAxesViewModel;
            }
            set
            {
                if (object.Equals(_userMatchingAxesViewModel, value) == true)
                {
                    return;
                }
                _userMatchingAxesViewModel = value;
                RaisePropertyChanged("UserMatchingAxesVM");
            }
        }

        private UserMatchingVM _userMatchingIoModulesViewModel;
        public UserMatchingVM UserMatchingIoModulesVM
        {
            get
            {
                return _userMatchingIoModulesViewModel;
            }
            set
            {
                if (object.Equals(_userMatchingIoModulesViewModel, value) == true)
                {
                    return;
                }
                _userMatchingIoModulesViewModel = value;
                RaisePropertyChanged("UserMatchingIoModulesVM");
            }
        }

        private StartMatchingVM _startMatchingVM;
        public StartMatchingVM StartMatchingVM
        {
            get
            {
                return _startMatchingVM;
            }
            set
            {
                if (object.Equals(_startMatchingVM, value) == true)
                {
                    return;
                }
                _startMatchingVM = value;
                RaisePropertyChanged("StartMatchingVM");
            }
        }

        private bool _isVendorProductVisible;
        public bool IsVendorProductVisible
        {
            get => _isVendorProductVisible;
            set
            {
                if (_isVendorProductVisible == value)
                {
                    return;
                }
                _isVendorProductVisible = value;
                RaisePropertyChanged(nameof(IsVendorProductVisible));
                // The new value is pushed into every pair of both lists present at that moment;
                // pairs added to the lists later are not updated by this setter.
                foreach (var a in AxisPairs)
                {
                    a.SetVendorProductVisible(value);
                }
                foreach (var a in IoPairs)
                {
                    a.SetVendorProductVisible(value);
                }
            }
        }

        private bool _isEthercatAliasVisible;
        public bool IsEthercatAliasVisible
        {
            get => _isEthercatAliasVisible;
            set
            {
                if (_isEthercatAliasVisible == value)
                {
                    return;
                }
                _isEthercatAliasVisible = value;
                RaisePropertyChanged(nameof(IsEthercatAliasVisible));
                foreach (var a in AxisPairs)
                {
                    a.SetEthercatAliasVisible(value);
                }
                foreach (var a in IoPairs)
                {
                    a.SetEthercatAliasVisible(value);
                }
            }
        }

        private bool _isExplicitIdVisible;
        public bool IsExplicitIdVisible
        {
            get => _isExplicitIdVisible;
            set
            {
                if (_isExplicitIdVisible == value)
                {
                    return;
                }
                _isExplicitIdVisible = value;
                RaisePropertyChanged(nameof(IsExplicitIdVisible));
                foreach (var a in AxisPairs)
                {
                    a.SetExplicitIdVisible(value);
                }
                foreach (var a in IoPairs)
                {
                    a.SetExplicitIdVisible(value);
                }
            }
        }

        private bool _isIoLengthVisible;
        public bool IsIoLengthVisible
        {
            get => _isIoLengthVisible;
            set
            {
                if (_isIoLengthVisible == value)
                {
                    return;
                }
                _isIoLengthVisible = value;
                RaisePropertyChanged(nameof(IsIoLengthVisible));
                // IO lengths apply only to IO pairs, so axis pairs are left untouched.
                foreach (var io in IoPairs)
                {
                    io.SetIoLengthVisible(value);
                }
            }
        }

        /// <summary>
        /// Scans from the end for the last pair with a found or saved slave: with pairs [A,-],
        /// [-,-], [-,B], [-,-] it returns 2, and it returns -1 when the list is empty or no pair
        /// has either side.
        /// </summary>
        public int AxisPairsEndIndex
        {
            get
            {
                for (int i = AxisPairs.Count - 1; i >= 0; i--)
                {
                    // A pair counts as used when either side is set, so a found-only pair also
                    // extends the range.
                    if (AxisPairs[i].Found != null || AxisPairs[i].Saved != null)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        public int IoPairsEndIndex
        {
            get
            {
                for (int i = IoPairs.Count - 1; i >= 0; i--)
                {
                    if (IoPairs[i].Found != null || IoPairs[i].Saved != null)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Set only by Save, through the private setter; it stays null until the wizard is saved.
        /// </summary>
        private ModulesData _matchingResult;
        public ModulesData MatchingResult
        {
            get
            {
                return _matchingResult;
            }
            private set
            {
                if (object.Equals(_matchingResult, value) == true)
                {
                    return;
                }
                _matchingResult = value;
                RaisePropertyChanged("MatchingResult");
            }
        }

        #endregion Properties

        #region Methods

        public void Save()
        {
            //  Cache the index of the last axis pair with a Found or Saved that is not null.
            int axesEndIndexCache = AxisPairsEndIndex;

            // Keeps pairs whose Index is at most the cached end index and that have a saved slave,
            // then copies each from the source axis whose index matches the saved slave's original
            // index.
            var savedAxes = AxisPairs.Where(a => a.Index <= axesEndIndexCache).Where(a => a.Saved != null)
                                          .Select(a => getModuleDataCopy<AxisData>(a.Saved, a.Found, _modulesData.Axes)).ToList();

            // The IO end index is taken from the IO list on its own, independent of the axis list.
            int ioModulesEndIndexCache = IoPairsEndIndex;

            var savedIoModules = IoPairs.Where(a => a.Index <= ioModulesEndIndexCache).Where(a => a.Saved != null)
                                          .Select(a => getModuleDataCopy<IoModuleData>(a.Saved, a.Found, _modulesData.IoModules)).ToList();

            // The result holds only saved pairs; a found slave without a saved one contributes
            // nothing.
            MatchingResult = new ModulesData(savedAxes, savedIoModules);

            // Sending with isCanceling false tells listeners that the wizard closes with a result
            // rather than by canceling.
            Messenger.Default.Send(new CloseDeviceMatchingWizardMessage(isCanceling: false));
        }

        private T getModuleDataCopy<T>(DevSlave savedSlave, DevSlave foundSlave, IEnumerable<T> modulesData)
            where T : ModuleData
        {
            // Save already filters out pairs without a saved slave, so this null return is not
            // reached from there.
            if (savedSlave == null)
            {
                return null;
            }
            // Single needs exactly one module whose Index equals the saved slave's OriginalIndex
            // and throws InvalidOperationException for none or several.
            var resultSlave = modulesData.Where(data => data.Index == savedSlave.OriginalIndex).Single().Copy();
            // The user's chosen custom name replaces the one taken from the source module.
            resultSlave.CustomName = savedSlave.CustomName;
            if (foundSlave != null)
            {
                // Comparison info is taken from the found slave only when one is matched to this
                // pair.
                resultSlave.CopyModuleComparisonInfo(foundSlave);
            }
            return resultSlave;
        }

        #endregion Methods
    }


    /// <summary>
    /// Carries through the messenger whether the wizard closes by canceling or by saving.
    /// </summary>
    public class CloseDeviceMatchingWizardMessage
    {
        public CloseDeviceMatchingWizardMessage(bool isCanceling)
        {
            IsCancelingWizard = isCanceling;
        }
        public bool IsCancelingWizard { get; set; }
    }
}
