/*
 * View model for one pair of devices: a found one, a saved one and an original found one, each a
 * PairSlave. It compares found and original found against saved through
 * DeviceMatcher.CompareDevice. Each result is exposed as an enum, a tooltip and two booleans for
 * binding. Edit calls go to Found and Saved, and visibility flags are copied onto whichever of the
 * three slaves are present.
 */
using System;
using System.ComponentModel;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public abstract class PairBase<T> : ValidatableViewModel, IEditableObject, IPair where T : PairSlave
    {
        /// <summary>
        /// The base recomputes the found-to-saved comparison only in its constructor; derived
        /// setters must call UpdateFoundToSavedComparison after changing Found or Saved, or the
        /// comparison stays stale.
        /// </summary>
        public abstract T Found { get; set; }
        public abstract T Saved { get; set; }

        private int _index;
        public int Index
        {
            get { return _index; }
            set
            {
                // Only this pair's Index notification is raised; a slave's IsReordered reads
                // Parent.Index but receives no notification from here.
                if (_index == value) return;

                _index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        private MatchResult _foundToSavedComparison;
        public MatchResult FoundToSavedComparison
        {
            get { return _foundToSavedComparison; }
            set
            {
                if (_foundToSavedComparison == value)
                {
                    return;
                }
                _foundToSavedComparison = value;
                // The two derived booleans are notified along with the enum so bindings to them
                // refresh.
                RaisePropertyChanged(nameof(IsFoundToSavedIdentical));
                RaisePropertyChanged(nameof(IsFoundToSavedDifferent));
                RaisePropertyChanged(nameof(FoundToSavedComparison));
            }
        }

        private string _foundToSavedComparisonTooltip;
        public string FoundToSavedComparisonTooltip
        {
            get { return _foundToSavedComparisonTooltip; }
            set
            {
                if (String.Equals(_foundToSavedComparisonTooltip, value, StringComparison.Ordinal))
                {
                    return;
                }

                _foundToSavedComparisonTooltip = value;
                RaisePropertyChanged(nameof(FoundToSavedComparisonTooltip));
            }
        }

        /// <summary>
        /// None, from a null Found or Saved, makes both this and IsFoundToSavedDifferent false.
        /// </summary>
        public bool IsFoundToSavedIdentical => FoundToSavedComparison == MatchResult.Identical;

        public bool IsFoundToSavedDifferent => FoundToSavedComparison == MatchResult.Different;

        private MatchResult _originalFoundToSavedComparison;
        public MatchResult OriginalFoundToSavedComparison
        {
            get { return _originalFoundToSavedComparison; }
            set
            {
                if (_originalFoundToSavedComparison == value)
                {
                    return;
                }
                _originalFoundToSavedComparison = value;
                RaisePropertyChanged(nameof(IsOriginalFoundToSavedIdentical));
                RaisePropertyChanged(nameof(IsOriginalFoundToSavedDifferent));
                RaisePropertyChanged(nameof(OriginalFoundToSavedComparison));
            }
        }

        private string _originalFoundToSavedComparisonTooltip;
        public string OriginalFoundToSavedComparisonTooltip
        {
            get { return _originalFoundToSavedComparisonTooltip; }
            set
            {
                if (String.Equals(_originalFoundToSavedComparisonTooltip, value, StringComparison.Ordinal))
                {
                    return;
                }

                _originalFoundToSavedComparisonTooltip = value;
                RaisePropertyChanged(nameof(OriginalFoundToSavedComparisonTooltip));
            }
        }

        public bool IsOriginalFoundToSavedIdentical => OriginalFoundToSavedComparison == MatchResult.Identical;

        public bool IsOriginalFoundToSavedDifferent => OriginalFoundToSavedComparison == MatchResult.Different;

        protected void UpdateFoundToSavedComparison()
        {
            var result = DeviceMatcher.CompareDevice(Found, Saved);
            FoundToSavedComparison = result.Result;
            FoundToSavedComparisonTooltip = result.Tooltip;
        }

        protected void UpdateOriginalFoundToSavedComparison()
        {
            var result = DeviceMatcher.CompareDevice(OriginalFound, Saved);
            OriginalFoundToSavedComparison = result.Result;
            OriginalFoundToSavedComparisonTooltip = result.Tooltip;
        }

        private T _originalFound;
        public T OriginalFound
        {
            get { return _originalFound; }
            set
            {
                // Uses object.Equals, so reassigning the same instance does nothing.
                if (Equals(_originalFound, value)) return;
                // Setting Parent lets the slave compare its OriginalIndex with this pair's Index
                // for IsReordered.
                if (value != null)
                {
                    value.Parent = this;
                }
                _originalFound = value;
                RaisePropertyChanged(nameof(OriginalFound));
                // Each new OriginalFound, including null, refreshes the original comparison
                // against the current Saved.
                UpdateOriginalFoundToSavedComparison();
            }
        }

        /// <summary>
        /// OriginalFound is ignored: a pair holding only an original found device still counts as
        /// empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Found == null && Saved == null; }
        }

        /// <summary>
        /// The explicit IPair members expose the typed slaves as the base PairSlave.
        /// </summary>
        PairSlave IPair.Saved
        {
            get { return Saved; }
        }

        PairSlave IPair.Found
        {
            get { return Found; }
        }

        /// <summary>
        /// The abstract getters are called here before the derived constructor body runs; if they
        /// return null, both comparisons start as None with a null tooltip.
        /// </summary>
        public PairBase()
        {
            UpdateFoundToSavedComparison();
            UpdateOriginalFoundToSavedComparison();
        }

        /// <summary>
        /// Only Found and Saved take part in edit transactions; OriginalFound does not.
        /// </summary>
        public void BeginEdit()
        {
            if (Found != null)
            {
                Found.BeginEdit();
            }
            if (Saved != null)
            {
                Saved.BeginEdit();
            }
        }

        /// <summary>
        /// PairSlave.CancelEdit resets each slave's pending custom name input to its accepted
        /// CustomName.
        /// </summary>
        public void CancelEdit()
        {
            if (Found != null)
            {
                Found.CancelEdit();
            }
            if (Saved != null)
            {
                Saved.CancelEdit();
            }
        }

        public void EndEdit()
        {
            if (Found != null)
            {
                Found.EndEdit();
            }
            if (Saved != null)
            {
                Saved.EndEdit();
            }
        }

        /// <summary>
        /// The flag is copied only onto slaves present now; a slave assigned later keeps its own
        /// flag until this is called again.
        /// </summary>
        public void SetVendorProductVisible(bool isVendorProductVisible)
        {
            if (OriginalFound != null)
            {
                OriginalFound.IsVendorProductVisible = isVendorProductVisible;
            }
            if (Found != null)
            {
                Found.IsVendorProductVisible = isVendorProductVisible;
            }
            if (Saved != null)
            {
                Saved.IsVendorProductVisible = isVendorProductVisible;
            }
        }

        public void SetEthercatAliasVisible(bool isEthercatAliasVisible)
        {
            if (OriginalFound != null)
            {
                OriginalFound.IsEthercatAliasVisible = isEthercatAliasVisible;
            }
            if (Found != null)
            {
                Found.IsEthercatAliasVisible = isEthercatAliasVisible;
            }
            if (Saved != null)
            {
                Saved.IsEthercatAliasVisible = isEthercatAliasVisible;
            }
        }

        /// <summary>
        /// Follows the same copy-to-present-slaves rule as SetVendorProductVisible.
        /// </summary>
        public void SetExplicitIdVisible(bool isExplicitIdVisible)
        {
            if (OriginalFound != null)
            {
                OriginalFound.IsExplicitIdVisible = isExplicitIdVisible;
            }
            if (Found != null)
            {
                Found.IsExplicitIdVisible = isExplicitIdVisible;
            }
            if (Saved != null)
            {
                Saved.IsExplicitIdVisible = isExplicitIdVisible;
            }
        }

        public void SetIoLengthVisible(bool isIoLengthVisible)
        {
            if (OriginalFound != null)
            {
                OriginalFound.IsIoLengthVisible = isIoLengthVisible;
            }
            if (Found != null)
            {
                Found.IsIoLengthVisible = isIoLengthVisible;
            }
            if (Saved != null)
            {
                Saved.IsIoLengthVisible = isIoLengthVisible;
            }
        }
    }
}
