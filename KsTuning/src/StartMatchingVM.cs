/*
 * Builds the scan-result step of a device matching wizard from a shared DeviceMatchingVM. The
 * constructor copies each axis and I/O pair into new DevPair objects, counts the pairs that have a
 * found device, and has MatchSummarizer turn the counts and copies into a summary string. It then
 * listens to the parent's PropertyChanged and pushes visibility toggles into every copied pair.
 * The cancel command sends a close message through the MvvmLight default messenger, and the next
 * command moves the parent to the axes or I/O matching page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning {
    public class StartMatchingVM : ValidatableViewModel {

        #region Fields

        private DeviceMatchingVM _deviceMatchingVM;
        private RelayCommand _cancelWizardCommand;
        private RelayCommand _nextStepCommand;
        /// <summary>
        /// Created here, not in the constructor, because the constructor adds items through the
        /// getter straight away.
        /// </summary>
        private List<DevPair> _scanResultAxisPairs = new List<DevPair>();
        private List<DevPair> _scanResultIoPairs = new List<DevPair>();
        private string _scanResultSummary;
        #endregion

        /// <summary>
        /// Vendor/product, EtherCAT alias and explicit ID flags go to both lists, the I/O length
        /// flag only to I/O pairs, and any other property name is ignored.
        /// </summary>
        private void DeviceMatchingVM_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case nameof(DeviceMatchingVM.IsVendorProductVisible):
                    foreach (var item in ScanResultAxisPairs) {
                        item.SetVendorProductVisible(DeviceMatchingVM.IsVendorProductVisible);
                    }
                    foreach (var item in ScanResultIoPairs) {
                        item.SetVendorProductVisible(DeviceMatchingVM.IsVendorProductVisible);
                    }
                    break;
                case nameof(DeviceMatchingVM.IsEthercatAliasVisible):
                    foreach (var item in ScanResultAxisPairs) {
                        item.SetEthercatAliasVisible(DeviceMatchingVM.IsEthercatAliasVisible);
                    }
                    foreach (var item in ScanResultIoPairs) {
                        item.SetEthercatAliasVisible(DeviceMatchingVM.IsEthercatAliasVisible);
                    }
                    break;
                case nameof(DeviceMatchingVM.IsExplicitIdVisible):
                    foreach (var item in ScanResultAxisPairs) {
                        item.SetExplicitIdVisible(DeviceMatchingVM.IsExplicitIdVisible);
                    }
                    foreach (var item in ScanResultIoPairs) {
                        item.SetExplicitIdVisible(DeviceMatchingVM.IsExplicitIdVisible);
                    }
                    break;
                case nameof(DeviceMatchingVM.IsIoLengthVisible):
                    foreach (var item in ScanResultIoPairs) {
                        item.SetIoLengthVisible(DeviceMatchingVM.IsIoLengthVisible);
                    }
                    break;
            }
        }
        /// <summary>
        /// The argument is dereferenced at once, so it must not be null.
        /// </summary>
        public StartMatchingVM(DeviceMatchingVM deviceMatchingVM) {
            DeviceMatchingVM = deviceMatchingVM;

            int numAxisMatched = 0; //counter for axes matched
            // The bound is inclusive: an end index of 3 copies pairs 0 to 3, and an end index of
            // -1 copies none.
            for (int i = 0; i <= DeviceMatchingVM.AxisPairsEndIndex; ++i) {
                DevPair matchPair = DeviceMatchingVM.AxisPairs[i];
                // New DevSlave objects are built from the parent's entries instead of sharing
                // them, nulls stay null, and Index records the position in the parent list.
                ScanResultAxisPairs.Add(new DevPair() {
                    OriginalFound = (matchPair.OriginalFound == null) ? null : new DevSlave(matchPair.OriginalFound),
                    Saved = (matchPair.Saved == null) ? null : new DevSlave(matchPair.Saved),
                    Index = i
                });
                // A pair counts as matched only when a device was found, so 4 pairs with 2 found
                // give numAxisMatched = 2.
                if (matchPair.OriginalFound != null) ++numAxisMatched;
            }

            int numIoModulesMatched = 0; //counter for I/Os matched
            for (int i = 0; i <= DeviceMatchingVM.IoPairsEndIndex; ++i) {
                DevPair matchPair = DeviceMatchingVM.IoPairs[i];
                ScanResultIoPairs.Add(new DevPair() {
                    OriginalFound = (matchPair.OriginalFound == null) ? null : new DevSlave(matchPair.OriginalFound),
                    Saved = (matchPair.Saved == null) ? null : new DevSlave(matchPair.Saved),
                    Index = i
                });
                // Same rule as for axes, e.g. 5 I/O pairs with 3 found devices give numIoModulesMatched
                // = 3.
                if (matchPair.OriginalFound != null) ++numIoModulesMatched;
            }

            // The summary is computed once here and is not refreshed by anything else in this
            // class.
            ScanResultSummary = MatchSummarizer.GenerateScanResultSummary<DevSlave>(numAxisMatched, numIoModulesMatched, ScanResultAxisPairs, ScanResultIoPairs);
            // From here on, visibility changes on the parent reach the copied pairs.
            DeviceMatchingVM.PropertyChanged += new PropertyChangedEventHandler(DeviceMatchingVM_PropertyChanged);
        }

        public DeviceMatchingVM DeviceMatchingVM {
            get { return _deviceMatchingVM; }
            set {
                // Skips notifications when the same instance is assigned; NextStepCommand is also
                // raised because its action reads this property.
                if (object.Equals(_deviceMatchingVM, value)) return;
                _deviceMatchingVM = value;
                RaisePropertyChanged(() => NextStepCommand);
                RaisePropertyChanged(() => DeviceMatchingVM);
            }
        }

        #region Commands
        /// <summary>
        /// Gets the CancelWizard Command.
        /// </summary>
        public RelayCommand CancelWizardCommand {
            get {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return _cancelWizardCommand
                    ?? (_cancelWizardCommand = new RelayCommand(() => {
                        // Any recipient registered for this message type on the default messenger
                        // receives it.
                        Messenger.Default.Send<CloseDeviceMatchingWizardMessage>(new CloseDeviceMatchingWizardMessage(true));
                    }));
            }
        }

        /// <summary>
        /// Gets the NextStep Command.
        /// </summary>
        public RelayCommand NextStepCommand {
            get {
                return _nextStepCommand
                    ?? (_nextStepCommand = new RelayCommand(() => {
                        // Axes matching comes first when the parent reports it is needed;
                        // otherwise the wizard goes straight to I/O modules matching.
                        DeviceMatchingVM.CurrentPage = (DeviceMatchingVM.IsAxesMatchingNeeded)
                            ? DeviceMatchingWizardPage.AxesMatching : DeviceMatchingWizardPage.IoModulesMatching;
                    }));
            }
        }
        #endregion
        #region Public Definitions
        public List<DevPair> ScanResultAxisPairs {
            get {
                return _scanResultAxisPairs;
            }
            // The setter is private and the list is only filled in place, so adding items raises
            // no change notification.
            private set {
                if (object.Equals(_scanResultAxisPairs, value)) return;
                _scanResultAxisPairs = value;
                RaisePropertyChanged(() => ScanResultAxisPairs);
            }
        }
        public List<DevPair> ScanResultIoPairs {
            get {
                return _scanResultIoPairs;
            }
            private set {
                if (object.Equals(_scanResultIoPairs, value)) return;
                _scanResultIoPairs = value;
                RaisePropertyChanged(() => ScanResultIoPairs);
            }
        }
        public string ScanResultSummary {
            get {
                return _scanResultSummary;
            }
            private set {
                // Ordinal comparison, so only an exact character-by-character change raises the
                // event.
                if (string.Equals(_scanResultSummary, value, StringComparison.Ordinal)) return;
                _scanResultSummary = value;
                RaisePropertyChanged(() => ScanResultSummary);
            }
        }

        #endregion
    }
}
