/*
 * Maintains the enabled state of the entry view models for one PDO direction, marking the
 * supported entries that belong to the current configuration. Under API configuration every
 * available entry counts. Otherwise only the applied entries of PDOs that resolve to a sync
 * manager count, and in access mode configuration that sync manager depends on the access mode
 * chosen here. The constructor picks a default access mode. It then hooks UpdateSummary to every
 * input that can change the result: the PDOs' applied entries, the configuration type, assignments
 * for this direction, the access mode and the available entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
    public class VariablesSummaryVM : PropertyChangedBase
    {
        #region Constructor

        public VariablesSummaryVM(
            PdoDir dir,
            IPdoOwner pdoOwner,
            ICoeModel coeModel,
            EntryDisplayInfoProviderRepository<EntryHeaderVM> entryVmRepository,
            IAvailableKSEntriesModel availableKSEntries,
            IPdoAssignNotifier pdoAssignNotifier)
        {
            _dir = dir;
            _pdoOwner = pdoOwner;
            _coeModel = coeModel;
            EntryVmRepository = entryVmRepository;
            _availableKSEntries = availableKSEntries;
            _pdoAssignNotifier = pdoAssignNotifier;

            // This is set before the first summary, because SelectedAccessModeVal casts
            // SelectedAccessMode.Value and would fail on a null selection under AccessMode
            // configuration.
            SelectedAccessMode = AccessModeValues.First();
            SyncSummaryEntriesByPdos();
        }

        private readonly PdoDir _dir;
        private readonly IPdoOwner _pdoOwner;
        private readonly ICoeModel _coeModel;
        private readonly IAvailableKSEntriesModel _availableKSEntries;
        private readonly IPdoAssignNotifier _pdoAssignNotifier;

        #endregion

        public EntryDisplayInfoProviderRepository<EntryHeaderVM> EntryVmRepository { get; }

        /// <summary>
        /// Being an iterator, each enumeration creates fresh BindingItem objects for the seven
        /// modes; the first, Position, is the constructor's default.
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

        private BindingItem _selectedAccessMode;
        public BindingItem SelectedAccessMode
        {
            get { return _selectedAccessMode; }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedAccessMode, value)) return;
                _selectedAccessMode = value;
                // The subscription in SyncSummaryEntriesByPdos listens for this notification, so
                // raising it recomputes the summary after a mode change.
                RaisePropertyChanged("SelectedAccessModeVal");
                RaisePropertyChanged();
            }
        }

        public PdoAssignmentType SelectedAccessModeVal => (PdoAssignmentType)SelectedAccessMode.Value;

        private void SyncSummaryEntriesByPdos()
        {
            // The summary is computed once up front, and the subscriptions below recompute it on
            // later changes. GetPdos is read only here, so the watched collections are those it
            // returns at this point.
            UpdateSummary();
            foreach (var pdo in _pdoOwner.GetPdos(_dir).Select(pdo => pdo.KSPdo.AppliedEntries))
                pdo.DoWhenItemsChanged(_ => UpdateSummary(), true);

            _coeModel.DoWhenPropertyChanged(UpdateSummary, nameof(ICoeModel.SelectedPdoConfigType));

            // Assignments for the other direction are ignored, since GetSummaryEntries only reads
            // PDOs of _dir.
            _pdoAssignNotifier.PdoAssigned += delegate (PdoDir dir, PdoAssignmentType type) { if (dir == _dir) UpdateSummary(); };

            this.DoWhenPropertyChanged(UpdateSummary, nameof(SelectedAccessModeVal));

            _availableKSEntries.AvailableKSEntries.DoWhenItemsChanged(_ => UpdateSummary(), true);
        }

        private void UpdateSummary()
        {
            // Entries without a view model are skipped by TryGetValue, and an entry listed by
            // several PDOs is simply enabled more than once.
            foreach (var vm in EntryVmRepository.VMs)
                vm.IsEnabled = false;

            foreach (var entry in GetSummaryEntries())
            {
                if (EntryVmRepository.EntryToVM.TryGetValue(entry, out var vm))
                    vm.IsEnabled = true;
            }
        }

        /// <summary>
        /// With API configuration every available entry counts, regardless of PDO assignment.
        /// </summary>
        private IEnumerable<KSSupportedEntry> GetSummaryEntries()
        {
            if(_coeModel.SelectedPdoConfigType == PdoConfigType.API)
            {
                return _availableKSEntries.AvailableKSEntries.Select(a => a.Entry);
            }

            // For example, in Manual configuration a PDO whose GetSm(Manual) returns 2 contributes
            // all its applied entries, while one returning -1 contributes none.
            return _pdoOwner.GetPdos(_dir).Where(IsAssigned).SelectMany(pdo => pdo.KSPdo.AppliedEntries).Select(a => a.Entry);
        }

        private bool IsAssigned(IPdoModel pdo)
        {
            // A value of -1 means not assigned, and it stays -1 for any configuration type not
            // handled below.
            var sm = -1;
            switch(_coeModel.SelectedPdoConfigType)
            {
                case PdoConfigType.Default:
                    sm = pdo.KSPdoSm.GetSm(PdoAssignmentType.Default);
                    break;
                case PdoConfigType.Manual:
                    sm = pdo.KSPdoSm.GetSm(PdoAssignmentType.Manual);
                    break;
                case PdoConfigType.AccessMode:
                    // Access mode configuration resolves the sync manager by the chosen access mode,
                    // so changing the mode can change which PDOs are assigned.
                    sm = pdo.KSPdoSm.GetSm(SelectedAccessModeVal);
                    break;
            }

            return sm != -1;
        }
    }
}
