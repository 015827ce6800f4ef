/*
 * Tracks which supported drive entries the current PDO setup covers and exposes per-entry view
 * models for an import screen. EntryVmOwner builds one view model per supported entry for a single
 * direction (inputs for Tx, outputs otherwise) and indexes them by entry in EntryToVM.
 * EntriesSummaryVM walks that index and sets IsEnabled on entries that appear in the relevant
 * PDOs, recomputing whenever PDO contents, PDO assignment, configuration type, access mode or the
 * available entry list change. EntryCorrectionEditVM holds bit-length and offset text whose
 * validation only applies while the entry is checked, and IoPdoEntriesVM lists the entry names of
 * the selected PDO.
 */
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIImport
{
    /// <summary>
    /// Holds user-typed bit-length and offset corrections for one entry; both validation rules pass
    /// with an empty RuleResult while IsChecked is false, so unchecked rows never report errors.
    /// </summary>
    public class EntryCorrectionEditVM : ValidatableViewModelBase, IEntryDisplayInfoProvider
    {
        bool _isChecked;
        string _bitLen;
        string _offset;

        public EntryCorrectionEditVM(EntryDisplayInfo info)
        {
            Info = info;
           EntryHeaderVM = new EntryHeaderVM(Info);

            // When checked, the parsed bit length must be non-null and lie in 0..128 with both
            // limits included, so "128" passes and "129" fails.
            Validator.AddRule("BitLenInput", () =>
            {
                if (IsChecked)
                {
                    return RuleResultHelper.AssertBetween_andNotNull(BitLenInputVal, 0, 128, IncludeLimit.MinAndMax);
                }
                return new MvvmValidation.RuleResult();
            });

            Validator.AddRule("OffsetInput", () =>
            {
                if (IsChecked)
                {
                    // Same pattern as the bit-length rule, with an inclusive range of 0..10000000
                    // for the offset.
                    return RuleResultHelper.AssertBetween_andNotNull(OffsetInputVal, 0, 10000000, IncludeLimit.MinAndMax);
                }
                return new MvvmValidation.RuleResult();
            });
        }

        public EntryDisplayInfo Info { get; }
        public EntryHeaderVM EntryHeaderVM { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
                // Toggling the check changes whether both rules apply, so every rule is re-run;
                // otherwise errors from the checked state would stay after unchecking, or be
                // missing after checking.
                Validator.ValidateAll();
            }
        }

        public string BitLenInput
        {
            get => _bitLen;
            set
            {
                if (string.Equals(_bitLen, value, StringComparison.Ordinal))
                    return;
                _bitLen = value;
                // The Val property has no backing field and is computed from the text, so its
                // change is announced here alongside the text itself.
                RaisePropertyChanged(nameof(BitLenInputVal));
                RaisePropertyChanged(nameof(BitLenInput));
                // Re-runs only the rule registered under this property name, leaving the offset
                // rule's result as it was.
                Validator.ValidateCaller(nameof(BitLenInput));
            }
        }
        /// <summary>
        /// Parsed again on every read; the validation rule reads this value, not the raw text.
        /// </summary>
        public int? BitLenInputVal => BitLenInput.ToInt();

        public string OffsetInput
        {
            get => _offset;
            set
            {
                if (string.Equals(_offset, value, StringComparison.Ordinal))
                    return;
                _offset = value;
                RaisePropertyChanged(nameof(OffsetInputVal));
                RaisePropertyChanged(nameof(OffsetInput));
                Validator.ValidateCaller(nameof(OffsetInput));
            }
        }

        public int? OffsetInputVal => OffsetInput.ToInt();
    }

    /// <summary>
    /// Builds view models for only one direction; the properties of the other direction are never
    /// assigned and stay at default(T), which is null when T is a reference type.
    /// </summary>
    public class EntryVmOwner<T> : PropertyChangedBase
        where T : IEntryDisplayInfoProvider
    {
        #region Static
        /// <summary>
        /// These descriptors are static, so every owner of the same closed type T passes the same
        /// instances to createVM; description and doc path are null for all of them.
        /// </summary>
        static readonly EntryDisplayInfo _I_ActualCurrent = new EntryDisplayInfo(KSSupportedEntry.I_ActualCurrent, null, null);
        static readonly EntryDisplayInfo _I_ActualPosition = new EntryDisplayInfo(KSSupportedEntry.I_ActualPosition, null, null);
        static readonly EntryDisplayInfo _I_ActualTorque = new EntryDisplayInfo(KSSupportedEntry.I_ActualTorque, null, null);
        static readonly EntryDisplayInfo _I_ActualVelocity = new EntryDisplayInfo(KSSupportedEntry.I_ActualVelocity, null, null);
        static readonly EntryDisplayInfo _I_MopDisplay = new EntryDisplayInfo(KSSupportedEntry.I_MopDisplay, null, null);
        static readonly EntryDisplayInfo _I_ProbePositiveEdge = new EntryDisplayInfo(KSSupportedEntry.I_ProbePositiveEdge, null, null);
        static readonly EntryDisplayInfo _I_ProbeNegativeEdge = new EntryDisplayInfo(KSSupportedEntry.I_ProbeNegativeEdge, null, null);
        static readonly EntryDisplayInfo _I_DriveDigitalInputs = new EntryDisplayInfo(KSSupportedEntry.I_DriveDigitalInputs, null, null);
        static readonly EntryDisplayInfo _I_SecondEncode = new EntryDisplayInfo(KSSupportedEntry.I_SecondEncode, null, null);
        static readonly EntryDisplayInfo _I_StatusWord = new EntryDisplayInfo(KSSupportedEntry.I_StatusWord, null, null);
        static readonly EntryDisplayInfo _I_TouchProbe = new EntryDisplayInfo(KSSupportedEntry.I_TouchProbe, null, null);
        static readonly EntryDisplayInfo _I_FollowingError = new EntryDisplayInfo(KSSupportedEntry.I_FollowingError, null, null);
        static readonly EntryDisplayInfo _I_CustomInput1 = new EntryDisplayInfo(KSSupportedEntry.I_CustomInput1, null, null);
        static readonly EntryDisplayInfo _I_CustomInput2 = new EntryDisplayInfo(KSSupportedEntry.I_CustomInput2, null, null);
        static readonly EntryDisplayInfo _O_TargetPosition = new EntryDisplayInfo(KSSupportedEntry.O_TargetPosition, null, null);
        static readonly EntryDisplayInfo _O_TargetTorque = new EntryDisplayInfo(KSSupportedEntry.O_TargetTorque, null, null);
        static readonly EntryDisplayInfo _O_TargetVelocity = new EntryDisplayInfo(KSSupportedEntry.O_TargetVelocity, null, null);
        static readonly EntryDisplayInfo _O_Mop = new EntryDisplayInfo(KSSupportedEntry.O_Mop, null, null);
        static readonly EntryDisplayInfo _O_ControlWord = new EntryDisplayInfo(KSSupportedEntry.O_ControlWord, null, null);
        static readonly EntryDisplayInfo _O_DriveDigitalOutputs = new EntryDisplayInfo(KSSupportedEntry.O_DriveDigitalOutputs, null, null);
        static readonly EntryDisplayInfo _O_TouchProbe = new EntryDisplayInfo(KSSupportedEntry.O_TouchProbe, null, null);
        static readonly EntryDisplayInfo _O_MaxTorque = new EntryDisplayInfo(KSSupportedEntry.O_MaxTorque, null, null);
        static readonly EntryDisplayInfo _O_ProfileVelocity = new EntryDisplayInfo(KSSupportedEntry.O_ProfileVelocity, null, null);
        static readonly EntryDisplayInfo _O_ProfileAcceleration = new EntryDisplayInfo(KSSupportedEntry.O_ProfileAcceleration, null, null);
        static readonly EntryDisplayInfo _O_ProfileDeceleration = new EntryDisplayInfo(KSSupportedEntry.O_ProfileDeceleration, null, null);
        static readonly EntryDisplayInfo _O_TorqueOffset = new EntryDisplayInfo(KSSupportedEntry.O_TorqueOffset, null, null);
        static readonly EntryDisplayInfo _O_MaxCurrent = new EntryDisplayInfo(KSSupportedEntry.O_MaxCurrent, null, null);
        static readonly EntryDisplayInfo _O_HomingMethod = new EntryDisplayInfo(KSSupportedEntry.O_HomingMethod, null, null);
        static readonly EntryDisplayInfo _O_CustomOutput1 = new EntryDisplayInfo(KSSupportedEntry.O_CustomOutput1, null, null);
        static readonly EntryDisplayInfo _O_CustomOutput2 = new EntryDisplayInfo(KSSupportedEntry.O_CustomOutput2, null, null);

        #endregion

        #region Properties
        /// <summary>
        /// Filled once in the constructor and only with the chosen direction's view models; later
        /// lookups by an entry of the other direction find nothing.
        /// </summary>
        public Dictionary<KSSupportedEntry, T> EntryToVM { get; } = new Dictionary<KSSupportedEntry, T>();

        #endregion

        /// <summary>
        /// createVM is called exactly once per entry of the chosen direction: 14 times for Tx, 16
        /// times otherwise.
        /// </summary>
        public EntryVmOwner(PdoDir dir, Func<EntryDisplayInfo, T> createVM)
        {
            if (dir == PdoDir.Tx)
            {
                I_ActualCurrent = createVM(_I_ActualCurrent);
                I_ActualPosition = createVM(_I_ActualPosition);
                I_ActualTorque = createVM(_I_ActualTorque);
                I_ActualVelocity = createVM(_I_ActualVelocity);
                I_MopDisplay = createVM(_I_MopDisplay);
                I_ProbePositiveEdge = createVM(_I_ProbePositiveEdge);
                I_ProbeNegativeEdge = createVM(_I_ProbeNegativeEdge);
                I_DriveDigitalInputs = createVM(_I_DriveDigitalInputs);
                I_SecondEncode = createVM(_I_SecondEncode);
                I_StatusWord = createVM(_I_StatusWord);
                I_TouchProbe = createVM(_I_TouchProbe);
                I_FollowingError = createVM(_I_FollowingError);
                I_CustomInput1 = createVM(_I_CustomInput1);
                I_CustomInput2 = createVM(_I_CustomInput2);
            }
            else
            {
                O_TargetPosition = createVM(_O_TargetPosition);
                O_TargetTorque = createVM(_O_TargetTorque);
                O_TargetVelocity = createVM(_O_TargetVelocity);
                O_Mop = createVM(_O_Mop);
                O_ControlWord = createVM(_O_ControlWord);
                O_DriveDigitalOutputs = createVM(_O_DriveDigitalOutputs);
                O_TouchProbe = createVM(_O_TouchProbe);
                O_MaxTorque = createVM(_O_MaxTorque);
                O_ProfileVelocity = createVM(_O_ProfileVelocity);
                O_ProfileAcceleration = createVM(_O_ProfileAcceleration);
                O_ProfileDeceleration = createVM(_O_ProfileDeceleration);
                O_TorqueOffset = createVM(_O_TorqueOffset);
                O_MaxCurrent = createVM(_O_MaxCurrent);
                O_HomingMethod = createVM(_O_HomingMethod);
                O_CustomOutput1 = createVM(_O_CustomOutput1);
                O_CustomOutput2 = createVM(_O_CustomOutput2);
            }

            // Substring(0, 2) cuts the prefix "I_" or "O_" from the literal, so reflection selects
            // every public property starting with that prefix; EntryToVM does not match either
            // prefix. GetType() is the runtime type, so matching public properties of a derived
            // class would be included too.
            foreach (var i in GetType().GetProperties().Where(p => p.Name.StartsWith((dir == PdoDir.Tx ? "I_StatusWord" : "O_ControlWord").Substring(0, 2))))
            {
                var vm = (T)i.GetValue(this);
                // Dictionary.Add throws if two view models report the same entry, so each createVM
                // result must keep a distinct Info.Entry.
                EntryToVM.Add(vm.Info.Entry, vm);
            }
        }

        #region Properties
        public T I_ActualCurrent { get; }
        public T I_ActualPosition { get; }
        public T I_ActualTorque { get; }
        public T I_ActualVelocity { get; }
        public T I_MopDisplay { get; }
        public T I_ProbePositiveEdge { get; }
        public T I_ProbeNegativeEdge { get; }
        public T I_DriveDigitalInputs { get; }
        public T I_SecondEncode { get; }
        public T I_StatusWord { get; }
        public T I_TouchProbe { get; }
        public T I_FollowingError { get; }
        public T I_CustomInput1 { get; }
        public T I_CustomInput2 { get; }
        public T O_TargetPosition { get; }
        public T O_TargetTorque { get; }
        public T O_TargetVelocity { get; }
        public T O_Mop { get; }
        public T O_ControlWord { get; }
        public T O_DriveDigitalOutputs { get; }
        public T O_TouchProbe { get; }
        public T O_MaxTorque { get; }
        public T O_ProfileVelocity { get; }
        public T O_ProfileAcceleration { get; }
        public T O_ProfileDeceleration { get; }
        public T O_TorqueOffset { get; }
        public T O_MaxCurrent { get; }
        public T O_HomingMethod { get; }
        public T O_CustomOutput1 { get; }
        public T O_CustomOutput2 { get; }
        #endregion
    }

    /// <summary>
    /// Name is translated once from the entry at construction; later language changes do not update
    /// it unless Name is reassigned.
    /// </summary>
    public class EntryHeaderInfo
    {
        public EntryHeaderInfo(KSSupportedEntry entry, string description, string docPath)
        {
            Entry = entry;
            Name = Entry.ToTranslation();
            Description = description;
            DocPath = docPath;
        }

        public KSSupportedEntry Entry { get; }
        public string Name { get; set; }
        public string Description { get; }
        public string DocPath { get; }

        /// <summary>
        /// The info button shows only when a non-null, non-empty description was supplied.
        /// </summary>
        public bool IsInfoButtonVisible => string.IsNullOrEmpty(Description) == false;
    }

    public class IoPdoEntriesVM : PropertyChangedBase
    {
        IEnumerable<string> _entries;

        public IoPdoEntriesVM(IPdoSelection pdoSelection)
        {
            // Called before subscribing so Entries already reflects the current selection when the
            // view first binds.
            RenewPdos();
            pdoSelection.SelectedPdoChanged += delegate { RenewPdos(); };

            void RenewPdos()
            {
                // When no PDO is selected or it has no ESI PDO, the null-conditional chain hands
                // null to Get(). The result is a lazy query, re-evaluated each time a consumer
                // enumerates it.
                Entries = (pdoSelection.SelectedPdo?.EsiPdo?.Entry).Get().Select(d => d.Name);
            }
        }

        public IEnumerable<string> Entries
        {
            get => _entries;
            private set
            {
                // Sequences compare by reference here, and Select builds a new object on each
                // renewal, so every selection change raises PropertyChanged even if the names are
                // the same.
                if (Equals(_entries, value))
                    return;
                _entries = value;
                RaisePropertyChanged(nameof(Entries));
            }
        }
    }

    /// <summary>
    /// Decides which entry header view models of one direction are enabled, based on the PDO
    /// configuration currently in effect.
    /// </summary>
    public class EntriesSummaryVM : PropertyChangedBase
    {
        readonly PdoDir _dir;
        readonly IPdoOwner _pdoOwner;
        readonly ICoeModel _coeModel;
        readonly IAvailableKSEntriesModel _availableKSEntries;
        readonly IPdoAssignNotifier _pdoAssignNotifier;
        BindingItem _selectedAccessMode;

        public EntriesSummaryVM(PdoDir dir, IPdoOwner pdoOwner, ICoeModel coeModel, EntryVmOwner<EntryHeaderVM> entryVmOwner, IAvailableKSEntriesModel availableKSEntries, IPdoAssignNotifier pdoAssignNotifier)
        {
            _dir = dir;
            _pdoOwner = pdoOwner;
            _coeModel = coeModel;
            EntryVmOwner = entryVmOwner;
            _availableKSEntries = availableKSEntries;
            _pdoAssignNotifier = pdoAssignNotifier;
            // Defaults to the first access mode (position) before the first summary runs, because
            // in AccessMode configuration IsAssigned reads SelectedAccessModeVal, which casts the
            // selected item's Value and fails while nothing is selected.
            SelectedAccessMode = AccessModeValues.First();

            SyncSummaryEntriesByPdos();

        }

        public EntryVmOwner<EntryHeaderVM> EntryVmOwner { get; }

        /// <summary>
        /// Each enumeration yields fresh BindingItem objects, so unless BindingItem overrides
        /// equality, an item from a new enumeration never equals the stored selection.
        /// </summary>
        public IEnumerable<BindingItem> AccessModeValues
        {
            get
            {
                yield return new BindingItem { Value = PdoAssignmentType.P, Text = LAN.POSITION, ToolTip = LAN.ACCESS_MODE_POSITION_TOOLTIP };
                yield return new BindingItem { Value = PdoAssignmentType.V, Text = LAN.VELOCITY, ToolTip = LAN.ACCESS_MODE_VELOCITY_TOOLTIP };
                yield return new BindingItem { Value = PdoAssignmentType.T, Text = LAN.TORQUE, ToolTip = LAN.ACCESS_MODE_TOR_TOOLTIP };
                yield return new BindingItem { Value = PdoAssignmentType.PV, Text = LAN.POSITION_OPT_VELOCITY, ToolTip = LAN.ACCESS_MODE_POS_VEL_TOOLTIP };
                yield return new BindingItem { Value = PdoAssignmentType.VP, Text = LAN.VELOCITY_OPT_POSITION, ToolTip = LAN.ACCESS_MODE_VEL_POS_TOOLTIP };
                yield return new BindingItem { Value = PdoAssignmentType.PVT, Text = LAN.POSITION_OPT_VELOCITY_OPT_TOR, ToolTip = LAN.ACCESS_MODE_POS_VEL_TOR_TOOLTIP };
                yield return new BindingItem { Value = PdoAssignmentType.VPT, Text = LAN.VELOCITY_OPT_POSITION_OPT_TOR, ToolTip = LAN.ACCESS_MODE_VEL_POS_TOR_TOOLTIP };
            }
        }

        public BindingItem SelectedAccessMode
        {
            get => _selectedAccessMode;
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedAccessMode, value))
                    return;
                _selectedAccessMode = value;
                RaisePropertyChanged(nameof(SelectedAccessModeVal));
                RaisePropertyChanged(nameof(SelectedAccessMode));
            }
        }
        /// <summary>
        /// Unboxes the selected item's Value; this requires SelectedAccessMode to be non-null and
        /// to hold a PdoAssignmentType.
        /// </summary>
        public PdoAssignmentType SelectedAccessModeVal => (PdoAssignmentType)SelectedAccessMode.Value;

        /// <summary>
        /// Computes the initial state once, then subscribes UpdateSummary to every source that can
        /// change the result.
        /// </summary>
        void SyncSummaryEntriesByPdos()
        {
            UpdateSummary();

            // GetPdos is enumerated once here, so the item-change subscriptions cover only the
            // PDOs it returns at this moment.
            foreach (var pdoEntries in _pdoOwner.GetPdos(_dir).Select(pdo => pdo.KSPdo.AppliedEntries))
                pdoEntries.DoWhenItemsChanged(_ => UpdateSummary(), true);
            _coeModel.DoWhenPropertyChanged(() => UpdateSummary(), nameof(ICoeModel.SelectedPdoConfigType));
            // The notifier reports assignments for both directions; only those matching this
            // summary's direction trigger a refresh.
            _pdoAssignNotifier.PdoAssigned += (dir, type) =>
            {
                if (dir == _dir)
                    UpdateSummary();
            };
            // Reacts to the summary's own access-mode changes, which the SelectedAccessMode setter
            // announces through SelectedAccessModeVal.
            this.DoWhenPropertyChanged(() => UpdateSummary(), nameof(SelectedAccessModeVal));
            _availableKSEntries.AvailableKSEntries.DoWhenItemsChanged(_ => UpdateSummary(), true);
        }

        /// <summary>
        /// Clears every flag first, then sets the flag for each summary entry, so entries that
        /// dropped out of the PDOs end disabled. Entries missing from EntryToVM, such as
        /// O_ControlWord in a Tx summary, are skipped by TryGetValue.
        /// </summary>
        void UpdateSummary()
        {
            foreach (var i in EntryVmOwner.EntryToVM.Values)
            {
                i.IsEnabled = false;
            }
            foreach (var i in GetSummaryEntries())
            {
                if (EntryVmOwner.EntryToVM.TryGetValue(i, out var vm))
                    vm.IsEnabled = true;
            }
        }

        /// <summary>
        /// In API configuration the available entry list decides the result and PDO assignment
        /// is ignored; otherwise only entries applied in PDOs assigned for the current
        /// configuration count. Duplicates are harmless because they only set IsEnabled to true
        /// again.
        /// </summary>
        IEnumerable<KSSupportedEntry> GetSummaryEntries()
        {
            if (_coeModel.SelectedPdoConfigType == PdoConfigType.API)
                return _availableKSEntries.AvailableKSEntries.Select(d => d.Entry);

            return _pdoOwner.GetPdos(_dir)
                .Where(IsAssigned)
                .SelectMany(pdo => pdo.KSPdo.AppliedEntries)
                .Select(d => d.Entry);
        }

        /// <summary>
        /// A PDO counts as assigned when its sync-manager lookup for the active assignment type
        /// returns anything other than -1. For example, in Manual configuration a
        /// GetSm(PdoAssignmentType.Manual) result of 2 means assigned.
        /// </summary>
        bool IsAssigned(IPdoModel pdo)
        {
            var ret = -1;

            // A configuration type without a case here, including API, leaves ret at -1 and so
            // reports unassigned; GetSummaryEntries handles API before calling this method.
            switch (_coeModel.SelectedPdoConfigType)
            {
                case PdoConfigType.Default:
                    ret = pdo.KSPdoSm.GetSm(PdoAssignmentType.Default);
                    break;
                case PdoConfigType.Manual:
                    ret = pdo.KSPdoSm.GetSm(PdoAssignmentType.Manual);
                    break;
                case PdoConfigType.AccessMode:
                    // In AccessMode configuration the user's chosen mode (P, V, T, PV, VP, PVT or
                    // VPT) selects which assignment is looked up, which is why mode changes
                    // trigger UpdateSummary.
                    ret = pdo.KSPdoSm.GetSm(SelectedAccessModeVal);
                    break;
            }

            return ret != -1;
        }


    }
}
