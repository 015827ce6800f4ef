/*
 * When OK is pressed, applies the selected algorithm to the scan's pairs. It replaces
 * ScanBusVM.AxisPairs or IoPairs with new pairs, then refreshes the matching page and hides the
 * dialog. Cancel only hides the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Auto-matching inside the add-slave wizard. The chosen algorithm replaces the axis or IO
    /// pair list of the scan.
    /// </summary>
    public class BusAutoMatchingVM : AutoMatchingVM
    {
        private readonly AddSlaveWizardVM _wizardVM;
        private readonly ScanBusVM _scanBusVM;
        private readonly MatchingVM _matchingVM;

        public BusAutoMatchingVM(AddSlaveWizardVM wizardVM, ScanBusVM scanBusVM, MatchingVM matchingVM) : base(wizardVM.ForAxes)
        {
            _wizardVM = wizardVM;
            _scanBusVM = scanBusVM;
            _matchingVM = matchingVM;
        }

        /// <summary>
        /// The option to keep the project's slave indexes is always offered here.
        /// </summary>
        public override bool IsMatchByDeviceKeepProjectSlaveIndexVisible => true;

        protected override void CancelCommandCore()
        {
            _matchingVM.IsAutoMatchingDialogVisible = false;
        }

        protected override void OkCommandCore()
        {
            // The wizard's ForAxes is read again at OK, so a change made after construction
            // decides which list is replaced.
            _forAxes = _wizardVM.ForAxes;
            if (_forAxes)
                _scanBusVM.AxisPairs = GetMatchingResult<BusAxisPair>(_scanBusVM.AxisPairs);
            else
                _scanBusVM.IoPairs = GetMatchingResult<BusIoPair>(_scanBusVM.IoPairs);

            // These refreshes run after the list is replaced, so they see the new pairs.
            _matchingVM.UpdateSlavePairs();
            _matchingVM.UpdateStartEndIndex();
            _matchingVM.UpdateSlavePairsInUse();
            _matchingVM.IsAutoMatchingDialogVisible = false;
        }

        /// <summary>
        /// Drops the empty side of each pair and pairs the slaves again.
        /// </summary>
        private List<P> GetMatchingResult<P>(List<P> pairs) where P : BusPair, new()
        {
            // Either side of a pair may be null, for a device with no module or a module with no
            // device; nulls are dropped so each slave is matched once.
            var found = pairs.Select(a => a.Found).Where(a => a != null).ToList();
            var saved = pairs.Select(a => a.Saved).Where(a => a != null).ToList();

            switch (_selectedAlgorithm)
            {
                case AutoMatchingAlgorithm.MatchByIndex:
                    return PairMatcher<P, BusSlave>.MatchByIndex(found, saved);
                // SmartMatch is treated the same as keeping the project slave index: both match by
                // device with the saved indexes fixed.
                case AutoMatchingAlgorithm.SmartMatch:
                case AutoMatchingAlgorithm.MatchByDeviceKeepProjectSlaveIndex:
                    return PairMatcher<P, BusSlave>.MatchByDeviceFixSaved(found, saved);
                case AutoMatchingAlgorithm.MatchByDeviceKeepFoundSlaveIndex:
                    return PairMatcher<P, BusSlave>.MatchByDeviceFixFound(found, saved);
            }
            // Any other algorithm value ends here with NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
