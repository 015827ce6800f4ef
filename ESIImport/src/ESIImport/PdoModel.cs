/*
 * Wraps one KSPdo as an IPdoModel and builds one SmSelection for it per PdoAssignmentType, so the
 * same PDO can be placed in a Sync Manager separately under each assignment mode. Two links keep
 * the bit length live. A change to the BitLen of any manual or default entry makes the KSPdo
 * recompute its applied entries for the CoE model's current config type. A change of AppliedBitLen
 * is then re-raised as BitLength. GetSmSelection looks up one selection by assignment type, and
 * GetSmSelections returns all nine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class PdoModel : PropertyChangedBase, IPdoModel
    {
        /// <summary>
        /// Read only when an entry's BitLen changes, to supply the config type passed to the
        /// recompute.
        /// </summary>
        private readonly ICoeModel _coeModel;
        private readonly IAvailableKSEntriesModel _availableKSEntriesModel;

        public PdoModel(PdoDir pdoDir, KSPdo ksPdo, IKSPdoSmAccess ksPdoSmAccess
            , ISmExcluded smAssignable, ICoeModel coeModel,
            IAvailableKSEntriesModel availableKSEntries,
            ISmAssignChangeNotifier smAssignChangeNotifier)
        {
            KSPdo = ksPdo;
            PdoDir = pdoDir;
            KSPdoSm = ksPdoSmAccess;
            _coeModel = coeModel;
            _availableKSEntriesModel = availableKSEntries;

            // ToList copies the items once here, so later changes to KSPdo.ExcludePdos do not show
            // up in this list.
            Excludes = KSPdo.ExcludePdos.Items.ToList();

            // BitLength has no setter, so this forwarding is the only way listeners learn that it
            // changed.
            KSPdo.DoWhenPropertyChanged(() => { RaisePropertyChanged(nameof(BitLength)); }, nameof(KSPdo.AppliedBitLen));
            SyncPdoBitLength();

            // Every selection shares the same direction, PDO, exclusion source, SM access and
            // notifier; only the assignment type differs.
            SmSelection CreateSmSelection(PdoAssignmentType type) =>
                new SmSelection(type, pdoDir, this, smAssignable, ksPdoSmAccess, smAssignChangeNotifier);

            DefaultSmSelection = CreateSmSelection(PdoAssignmentType.Default);
            ManualSmSelection = CreateSmSelection(PdoAssignmentType.Manual);

            PositionSmSelection = CreateSmSelection(PdoAssignmentType.P);
            VelocitySmSelection = CreateSmSelection(PdoAssignmentType.V);
            TorqueSmSelection = CreateSmSelection(PdoAssignmentType.T);
            PVSmSelection = CreateSmSelection(PdoAssignmentType.PV);
            VPSmSelection = CreateSmSelection(PdoAssignmentType.VP);
            PVTSmSelection = CreateSmSelection(PdoAssignmentType.PVT);
            VPTSmSelection = CreateSmSelection(PdoAssignmentType.VPT);
        }

        /// <summary>
        /// Both entry collections are watched because the recompute takes a config type. It reads
        /// SelectedPdoConfigType at the moment of each change, not the value at construction.
        /// </summary>
        void SyncPdoBitLength()
        {
            foreach (var pdoEntries in new[] {KSPdo.ManualEntries, KSPdo.DefaultEntries})
            {
                pdoEntries.DoWhenItemsChanged(_ =>
                {
                    KSPdo.UpdateAppliedEntriesAndBitLengths(_coeModel.SelectedPdoConfigType);
                }, true,
                    "BitLen");
            }
        }

        public uint Index => KSPdo.Index;

        public string IndexHex => Index.ToString("X");

        public KSPdo KSPdo { get; }

        public PdoDir PdoDir { get; }

        public IKSPdoSmAccess KSPdoSm { get; }

        public List<uint> Excludes { get; }

        public int BitLength => KSPdo.AppliedBitLen;

        public SmSelection DefaultSmSelection { get; }
        public SmSelection ManualSmSelection { get; }
        public SmSelection PositionSmSelection { get; }
        public SmSelection VelocitySmSelection { get; }
        public SmSelection TorqueSmSelection { get; }
        public SmSelection PVSmSelection { get; }
        public SmSelection VPSmSelection { get; }
        public SmSelection PVTSmSelection { get; }
        public SmSelection VPTSmSelection { get; }

        public IEnumerable<SmSelection> GetSmSelections()
        {
            // A new list is built on each call, in the same order as the cases of GetSmSelection.
            return new List<SmSelection>()
            {
                DefaultSmSelection,
                ManualSmSelection,
                PositionSmSelection,
                VelocitySmSelection,
                TorqueSmSelection,
                PVSmSelection,
                VPSmSelection,
                PVTSmSelection,
                VPTSmSelection
            };
        }

        public SmSelection GetSmSelection(PdoAssignmentType assignmentType)
        {
            switch (assignmentType)
            {
                case PdoAssignmentType.Default: return DefaultSmSelection;
                case PdoAssignmentType.Manual: return ManualSmSelection;
                case PdoAssignmentType.P: return PositionSmSelection;
                case PdoAssignmentType.V: return VelocitySmSelection;
                case PdoAssignmentType.T: return TorqueSmSelection;
                case PdoAssignmentType.PV: return PVSmSelection;
                case PdoAssignmentType.VP: return VPSmSelection;
                case PdoAssignmentType.PVT: return PVTSmSelection;
                case PdoAssignmentType.VPT: return VPTSmSelection;

                // Any PdoAssignmentType value other than the nine above throws instead of
                // returning null.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A negative DefaultSm means no default Sync Manager; 0 or above counts as having one.
        /// </summary>
        public bool IsDefaultSm => KSPdo.DefaultSm >= 0;
        public bool Mandatory => KSPdo.Mandatory;
        public int ExcludedSm => KSPdo.ExcludedSmSingleValue;
    }
}
