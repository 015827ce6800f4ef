/*
 * A dialog view model that stores one chosen auto-matching algorithm and exposes it as four
 * boolean options that behave like radio buttons, each getter comparing against the same stored
 * value. The dialog text is worded for axes or for IO modules. In DevAutoMatchingVM, OK takes the
 * existing axis or IO pairs from DeviceMatchingVM, splits them into found and saved slaves, and
 * rebuilds the pairs with the matching PairMatcher method. It then refreshes UserMatchingVM and
 * hides the dialog. Cancel only hides the dialog.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System;
using System.Linq;

namespace KsTuning
{
    /// <summary>
    /// Holds one selected AutoMatchingAlgorithm behind four boolean options. _forAxes switches the
    /// wording between axes and IoModules. Subclasses supply the OK and Cancel behaviour.
    /// </summary>
    public abstract class AutoMatchingVM : ValidatableViewModel
    {
        /// <summary>
        /// Fixed at construction. It selects the axis or IO wording, and in DevAutoMatchingVM it
        /// also selects which pair list OK rewrites.
        /// </summary>
        protected bool _forAxes;
        protected const AutoMatchingAlgorithm DEFAULT_ALGO = AutoMatchingAlgorithm.MatchByDeviceKeepFoundSlaveIndex;
        /// <summary>
        /// The only state behind the four options. Because each getter tests equality against it,
        /// at most one option reads true at a time. It starts as DEFAULT_ALGO.
        /// </summary>
        protected AutoMatchingAlgorithm _selectedAlgorithm;

        /// <summary>
        /// DevAutoMatchingVM returns false here.
        /// </summary>
        public abstract bool IsMatchByDeviceKeepProjectSlaveIndexVisible { get; }

        protected AutoMatchingVM(bool forAxes)
        {
            _forAxes = forAxes;
            _selectedAlgorithm = DEFAULT_ALGO;
        }

        public bool IsSmartMatch
        {
            get { return _selectedAlgorithm == AutoMatchingAlgorithm.SmartMatch; }
            set
            {
                // Setting the selected option to false passes this check but leaves
                // _selectedAlgorithm unchanged, so the option still reads true. For example, with
                // MatchByIndex selected, setting IsMatchByIndex to false keeps MatchByIndex. The
                // selection moves only when a different option is set to true.
                if (IsSmartMatch == value) return;
                if (value) _selectedAlgorithm = AutoMatchingAlgorithm.SmartMatch;
                // Only this property's change is raised here, because the other options are
                // derived from _selectedAlgorithm.
                RaisePropertyChanged(() => IsSmartMatch);
            }
        }

        public bool IsMatchByDeviceKeepProjectSlaveIndex
        {
            get { return _selectedAlgorithm == AutoMatchingAlgorithm.MatchByDeviceKeepProjectSlaveIndex; }
            set
            {
                if (IsMatchByDeviceKeepProjectSlaveIndex == value) return;
                if (value) _selectedAlgorithm = AutoMatchingAlgorithm.MatchByDeviceKeepProjectSlaveIndex;
                RaisePropertyChanged(() => IsMatchByDeviceKeepProjectSlaveIndex);
            }
        }

        public bool IsMatchByDeviceKeepFoundSlaveIndex
        {
            get { return _selectedAlgorithm == AutoMatchingAlgorithm.MatchByDeviceKeepFoundSlaveIndex; }
            set
            {
                if (IsMatchByDeviceKeepFoundSlaveIndex == value) return;
                if (value) _selectedAlgorithm = AutoMatchingAlgorithm.MatchByDeviceKeepFoundSlaveIndex;
                RaisePropertyChanged(() => IsMatchByDeviceKeepFoundSlaveIndex);
            }
        }

        public bool IsMatchByIndex
        {
            get { return _selectedAlgorithm == AutoMatchingAlgorithm.MatchByIndex; }
            set
            {
                if (IsMatchByIndex == value) return;
                if (value) _selectedAlgorithm = AutoMatchingAlgorithm.MatchByIndex;
                RaisePropertyChanged(() => IsMatchByIndex);
            }
        }

        /// <summary>
        /// These three strings are chosen by _forAxes. In the IO case, the two match texts use the
        /// GALVODOR keys.
        /// </summary>
        public string HowDoYouMatchSlaves
        {
            get { return _forAxes ? LAN.HOW_DO_YOU_MATCH_AXIS : LAN.HOW_DO_YOU_MATCH_IO; }
        }

        public string MatchProjectToFound
        {
            get { return _forAxes ? LAN.MATCH_PROJECT_AXES_TO_FOUND_AXES : LAN.MATCH_PROJECT_GALVODOR_TO_FOUND_GALVODOR; }
        }

        public string MatchFoundToProject
        {
            get { return _forAxes ? LAN.MATCH_FOUND_AXES_TO_PROJECT_AXES : LAN.MATCH_FOUND_GALVODOR_TO_PROJECT_GALVODOR; }
        }

        RelayCommand _CancelCommand = null;
        public RelayCommand CancelCommand
        {
            get
            {
                // The command is created on first read and then cached, so every binding gets the
                // same instance. It only forwards to the subclass hook.
                return _CancelCommand ?? (_CancelCommand = new RelayCommand(() =>
                {
                    CancelCommandCore();
                }));
            }
        }
        protected abstract void CancelCommandCore();

        RelayCommand _OkCommand = null;
        public RelayCommand OkCommand
        {
            get
            {
                return _OkCommand ?? (_OkCommand = new RelayCommand(() =>
                {
                    OkCommandCore();
                }));
            }
        }
        protected abstract void OkCommandCore();
    }

    public class DevAutoMatchingVM : AutoMatchingVM
    {
        readonly DeviceMatchingVM _deviceMatchingVM;
        readonly UserMatchingVM _userMatchingVM;

        public DevAutoMatchingVM(bool forAxes, DeviceMatchingVM deviceMatching, UserMatchingVM userMatching) : base(forAxes)
        {
            _deviceMatchingVM = deviceMatching;
            _userMatchingVM = userMatching;
        }

        /// <summary>
        /// This hides the KeepProjectSlaveIndex option. If that algorithm is selected anyway,
        /// GetMatchingResult treats it the same as SmartMatch.
        /// </summary>
        public override bool IsMatchByDeviceKeepProjectSlaveIndexVisible { get { return false; } }

        protected override void CancelCommandCore()
        {
            _userMatchingVM.IsAutoMatchingDialogVisible = false;
        }

        protected override void OkCommandCore()
        {
            // Each OK replaces only one list, axis or IO, and leaves the other unchanged.
            if (_forAxes)
            {
                _deviceMatchingVM.AxisPairs =
                    GetMatchingResult(_deviceMatchingVM.AxisPairs);
            }
            else
            {
                _deviceMatchingVM.IoPairs =
                    GetMatchingResult(_deviceMatchingVM.IoPairs);
            }

            // These calls run after the pair list has been replaced, so UserMatchingVM works from
            // the new pairs. The dialog is hidden last.
            _userMatchingVM.UpdateSlavePairs();
            _userMatchingVM.UpdateParisEndIndex();
            _userMatchingVM.UpdateSlavePairsInUse();
            _userMatchingVM.IsAutoMatchingDialogVisible = false;
        }

        /// <summary>
        /// Flattens the current pairs into separate found and saved lists, dropping the empty side
        /// of any unmatched pair. For example, (A,X), (B,null) and (null,Y) give founds [A,B] and
        /// saved [X,Y]. These lists are then re-paired from scratch.
        /// </summary>
        System.Collections.Generic.List<DevPair> GetMatchingResult(System.Collections.Generic.List<DevPair> devicePairs)
        {
            var axisFounds = devicePairs.Select(a => a.Found).Where(a => a != null).ToList();
            var axisInProject = devicePairs.Select(a => a.Saved).Where(a => a != null).ToList();

            switch (_selectedAlgorithm)
            {
                case AutoMatchingAlgorithm.MatchByIndex:
                    return PairMatcher<DevPair, DevSlave>.MatchByIndex(axisFounds, axisInProject);

                // Both algorithms use MatchByDeviceFixSaved.
                case AutoMatchingAlgorithm.SmartMatch:
                case AutoMatchingAlgorithm.MatchByDeviceKeepProjectSlaveIndex:
                    return PairMatcher<DevPair, DevSlave>.MatchByDeviceFixSaved(axisFounds, axisInProject);

                case AutoMatchingAlgorithm.MatchByDeviceKeepFoundSlaveIndex:
                    return PairMatcher<DevPair, DevSlave>.MatchByDeviceFixFound(axisFounds, axisInProject);

                default: break;
            }
            // Any other enum value throws here, so OkCommandCore stops before it refreshes
            // UserMatchingVM or hides the dialog.
            throw new NotSupportedException();
        }


    }
}
