/*
 * Keeps a view-model that pairs a device detected by the application with one stored in the
 * configuration, and keeps two comparisons current: one between the current Found device and
 * Saved, and one between OriginalFound and Saved. Each comparison calls
 * DeviceMatcher.CompareFoundAndSavedDevices and copies its result and tooltip into
 * change-notifying properties, so bound views refresh, including the derived Identical and
 * Different flags. Derived classes supply storage for Found and Saved.
 * UpdateFoundToSavedComparison is protected so their setters can call it, and nothing here calls
 * it after construction. Editing and visibility calls are forwarded only to the members that are
 * not null.
 */
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.Class;
using System;
using System.ComponentModel;

namespace KsTuning {
    /// <summary>
    ///     Base class representing a pair of two devices: one found by the application and
    ///     one saved in the configuration.
    /// </summary>
    public abstract class PairBase<T> : ValidatableViewModelBase, IEditableObject, IPair
        where T : PairSlave {
        int _index;
        /// <summary>
        /// Backing value for FoundToSavedComparison; the Identical and Different flags have no
        /// fields of their own and are computed from it.
        /// </summary>
        MatchResult _foundToSavedComparison;
        string _foundToSavedComparisonTooltip;
        MatchResult _originalFoundToSavedComparison;
        string _originalFoundToSavedComparisonTooltip;
        #region Common part --------------------------------------------------------------
        T _originalFound;
        T _saved;

        #region Constructors -------------------------------------------------------------
        /// <summary>
        /// Runs both comparisons so the results and tooltips reflect the starting devices. Found
        /// and Saved are read through their overrides before any derived constructor body has run.
        /// </summary>
        public PairBase() {
            UpdateFoundToSavedComparison();
            UpdateOriginalFoundToSavedComparison();
        }
        #endregion Constructors ----------------------------------------------------------

        #region Properties ---------------------------------------------------------------
        public int Index {
            get {
                return _index;
            }
            set {
                // Returning early on an unchanged value suppresses redundant change notifications.
                if (_index == value)
                    return;
                _index = value;
                RaisePropertyChanged("Index");
            }
        }

        public MatchResult FoundToSavedComparison {
            get {
                return _foundToSavedComparison;
            }
            set {
                // Skips the update when the value is unchanged, so neither the flags nor the
                // comparison raise notifications.
                if (_foundToSavedComparison == value)
                    return;
                _foundToSavedComparison = value;
                // The two flags are computed from this value, so bindings only see them change if
                // their names are raised here as well.
                RaisePropertyChanged("IsFoundToSavedIdentical");
                RaisePropertyChanged("IsFoundToSavedDifferent");
                RaisePropertyChanged("FoundToSavedComparison");
            }
        }

        public string FoundToSavedComparisonTooltip {
            get {
                return _foundToSavedComparisonTooltip;
            }
            set {
                // Ordinal equality treats two nulls as equal, so clearing a tooltip that is
                // already null raises nothing.
                if (String.Equals(_foundToSavedComparisonTooltip, value, StringComparison.Ordinal))
                    return;
                _foundToSavedComparisonTooltip = value;
                RaisePropertyChanged("FoundToSavedComparisonTooltip");
            }
        }

        public bool IsFoundToSavedIdentical {
            get {
                // A result that is neither Identical nor Different leaves this flag and
                // IsFoundToSavedDifferent both false.
                return FoundToSavedComparison == MatchResult.Identical;
            }
        }

        public bool IsFoundToSavedDifferent {
            get {
                return FoundToSavedComparison == MatchResult.Different;
            }
        }

        public MatchResult OriginalFoundToSavedComparison {
            get {
                return _originalFoundToSavedComparison;
            }
            set {
                if (_originalFoundToSavedComparison == value)
                    return;
                _originalFoundToSavedComparison = value;
                // Mirrors the FoundToSavedComparison setter: the derived flags are raised because
                // they have no backing fields.
                RaisePropertyChanged("IsOriginalFoundToSavedIdentical");
                RaisePropertyChanged("IsOriginalFoundToSavedDifferent");
                RaisePropertyChanged("OriginalFoundToSavedComparison");
            }
        }

        public string OriginalFoundToSavedComparisonTooltip {
            get {
                return _originalFoundToSavedComparisonTooltip;
            }
            set {
                if (String.Equals(_originalFoundToSavedComparisonTooltip, value, StringComparison.Ordinal))
                    return;
                _originalFoundToSavedComparisonTooltip = value;
                RaisePropertyChanged("OriginalFoundToSavedComparisonTooltip");
            }
        }

        public bool IsOriginalFoundToSavedIdentical {
            get {
                return OriginalFoundToSavedComparison == MatchResult.Identical;
            }
        }

        public bool IsOriginalFoundToSavedDifferent {
            get {
                return OriginalFoundToSavedComparison == MatchResult.Different;
            }
        }
        #endregion Properties ------------------------------------------------------------

        protected void UpdateFoundToSavedComparison() {
            // Found and Saved may be null here; the matcher receives them as they are.
            MatchResultInfo mri = DeviceMatcher.CompareFoundAndSavedDevices(Found, Saved);
            FoundToSavedComparison = mri.Result;
            FoundToSavedComparisonTooltip = mri.Tooltip;
        }

        protected void UpdateOriginalFoundToSavedComparison() {
            // Compares the original detected device with the saved one, independently of whatever
            // Found currently holds.
            MatchResultInfo mri = DeviceMatcher.CompareFoundAndSavedDevices(OriginalFound, Saved);
            OriginalFoundToSavedComparison = mri.Result;
            OriginalFoundToSavedComparisonTooltip = mri.Tooltip;
        }
        #endregion Common part -----------------------------------------------------------

        #region Found & Saved device pair ------------------------------------------------

        /// <summary>
        ///     Reference to original object, "found" by application.
        /// </summary>
        public T OriginalFound {
            get {
                return _originalFound;
            }
            set {
                // The static object.Equals returns true for two nulls or the same instance, and
                // otherwise uses the device's own Equals.
                if (Equals(_originalFound, value))
                    return;
                // The new device gets this pair as its Parent before it is stored; the previous
                // device's Parent is left as it was.
                if (value != null)
                    value.Parent = this;
                _originalFound = value;
                RaisePropertyChanged("OriginalFound");
                // Runs after the field is stored because the comparison reads OriginalFound
                // through the property.
                UpdateOriginalFoundToSavedComparison();
            }
        }

        /// <summary>
        /// Only Found and Saved count; a pair that holds just OriginalFound is still reported as
        /// empty.
        /// </summary>
        public bool IsEmpty {
            get {
                return Found == null && Saved == null;
            }
        }

        /// <summary>
        /// Explicit IPair members expose the typed devices as the base PairSlave type.
        /// </summary>
        PairSlave IPair.Saved {
            get { return Saved; }
        }

        PairSlave IPair.Found {
            get { return Found; }
        }

        public abstract T Found { get; set; }

        public abstract T Saved { get; set; }

        #region Editing ------------------------------------------------------------------
        /// <summary>
        /// Opens an edit on each present device. OriginalFound is not included, so it is outside
        /// the transaction.
        /// </summary>
        public void BeginEdit() {
            if (Found != null)
                Found.BeginEdit();
            if (Saved != null)
                Saved.BeginEdit();
        }

        /// <summary>
        /// Forwards the cancel to the same devices that BeginEdit reaches.
        /// </summary>
        public void CancelEdit() {
            if (Found != null)
                Found.CancelEdit();
            if (Saved != null)
                Saved.CancelEdit();
        }

        public void EndEdit() {
            if (Found != null)
                Found.EndEdit();
            if (Saved != null)
                Saved.EndEdit();
        }
        #endregion Editing ---------------------------------------------------------------

        /// <summary>
        /// Unlike editing, the visibility setters also reach OriginalFound, so all three devices
        /// show the same columns.
        /// </summary>
        public void SetVendorProductVisible(bool isVendorProductVisible) {
            if (OriginalFound != null)
                OriginalFound.IsVendorProductVisible = isVendorProductVisible;
            if (Found != null)
                Found.IsVendorProductVisible = isVendorProductVisible;
            if (Saved != null)
                Saved.IsVendorProductVisible = isVendorProductVisible;
        }

        /// <summary>
        /// Applies the alias visibility flag to every present device, skipping any that are null.
        /// </summary>
        public void SetEthercatAliasVisible(bool isEthercatAliasVisible) {
            if (OriginalFound != null)
                OriginalFound.IsEthercatAliasVisible = isEthercatAliasVisible;
            if (Found != null)
                Found.IsEthercatAliasVisible = isEthercatAliasVisible;
            if (Saved != null)
                Saved.IsEthercatAliasVisible = isEthercatAliasVisible;
        }

        /// <summary>
        /// Applies the I/O length visibility flag to every present device, skipping any that are
        /// null.
        /// </summary>
        public void SetIoLengthVisible(bool isIoLengthVisible) {
            if (OriginalFound != null)
                OriginalFound.IsIoLengthVisible = isIoLengthVisible;
            if (Found != null)
                Found.IsIoLengthVisible = isIoLengthVisible;
            if (Saved != null)
                Saved.IsIoLengthVisible = isIoLengthVisible;

        }
        #endregion Found & Saved device pair ---------------------------------------------
    }
}
