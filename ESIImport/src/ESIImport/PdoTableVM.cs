/*
 * Presents the Tx or Rx PDO list of a device as a grid and filters it into VisiblePdos according
 * to the selected PDO configuration type and whether PDO assignment is supported. It tracks the
 * selected row and tells listeners of each change through SelectedPdoChanged. The view model
 * subscribes to that event itself, so it can follow the selected PDO's Fixed flag. Private cache
 * properties mirror values from the SM owner and the CoE model, and the visibility flags for the
 * grid's columns and selection controls are computed from those caches. The visible list is
 * rebuilt whenever the configuration type, the assignment support or the SM assignment or index
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using PropertyChanged;

namespace ESIImport
{
    [AddINotifyPropertyChangedInterface]
    public class PdoTableVM : PropertyChangedBase, IMouseOverAccessModeAssignType, IPdoSelection
    {
        readonly ICoeModel _coeModel;

        public PdoTableVM ThisObject => this;

        /// <summary>
        /// A collection of all the PDOs.
        /// </summary>
        public SmartCollection<IPdoModel> PDOs { get; }

        /// <summary>
        /// A collection of PDOs that are currently shown in grid.
        /// </summary>
        public SmartCollection<IPdoModel> VisiblePdos { get; } = new SmartCollection<IPdoModel>();

        IPdoModel _selected;

        /// <summary>
        /// This uses reference equality, so another model object that compares equal still counts
        /// as a new selection.
        /// </summary>
        public IPdoModel Selected
        {
            get => _selected;
            set
            {
                var sameRef = ReferenceEquals(_selected, value);
                if (sameRef)
                    return;

                var oldSelected = _selected;
                _selected = value;
                RaisePropertyChanged(nameof(SelectedPdo));
                RaisePropertyChanged(nameof(Selected));
                // Either side may be null, for example when the visible list becomes empty.
                RaiseSelectedPdoChanged(oldSelected?.KSPdo, _selected?.KSPdo);
            }
        }

        /// <summary>
        /// Whether multiple Io Sm were supported.
        /// </summary>
        bool IsMultipleIoSmCache { get; set; }

        bool IsPdoAssignmentSupportedCache { get; set; }

        PdoConfigType SelectedPdoConfigTypeCache { get; set; }

        /// <summary>
        /// For example, with Manual selected, assignment supported and IsMultipleIoSmCache true,
        /// only IsBitLengthColumnVisible, IsManualPdoAssignSupported and
        /// IsManualMultiSmSelectionVisible are true. With Default selected, all of these flags are
        /// false.
        /// </summary>
        public bool IsBitLengthColumnVisible => SelectedPdoConfigTypeCache != PdoConfigType.Default && IsPdoAssignmentSupportedCache;

        public bool IsManualPdoAssignSupported => SelectedPdoConfigTypeCache == PdoConfigType.Manual && IsPdoAssignmentSupportedCache;
        public bool IsManualSingleSmSelectionVisible => IsManualPdoAssignSupported && IsMultipleIoSmCache == false;
        public bool IsManualMultiSmSelectionVisible => IsManualPdoAssignSupported && IsMultipleIoSmCache == true;

        public bool IsAccessModePdoAssignSupported => SelectedPdoConfigTypeCache == PdoConfigType.AccessMode && IsPdoAssignmentSupportedCache;
        public bool IsAccessModeSingleSmSelectionVisible => IsAccessModePdoAssignSupported && IsMultipleIoSmCache == false;
        public bool IsAccessModeMultiSmSelectionVisible => IsAccessModePdoAssignSupported && IsMultipleIoSmCache == true;

        public PdoTableVM(PdoDir pdoDir, ICoeModel coeModel, ISmOwner smOwner, IPdoOwner pdoOwner, ISmAssignChangeNotifier smAssignChangeNotifier)
        {
            _coeModel = coeModel;
            // Any direction other than Tx takes the Rx list.
            PDOs = pdoDir == PdoDir.Tx ? pdoOwner.TxPdos : pdoOwner.RxPdos;
            // These caches mirror source properties onto this object, so their changes raise
            // PropertyChanged here, which the handler on SelectedPdoConfigTypeCache relies on.
            this.SyncFromSource(nameof(IsMultipleIoSmCache), smOwner, nameof(smOwner.IsMultipleIoSm));
            this.SyncFromSource(nameof(SelectedPdoConfigTypeCache), coeModel, nameof(coeModel.SelectedPdoConfigType));
            this.SyncFromSource(nameof(IsPdoAssignmentSupportedCache), coeModel, nameof(coeModel.IsPdoAssignmentSupported));

            // Initial update.
            UpdateVisiblePdos();

            // Update when the PDO configuration type or "IsPdoAssignmentSupported" changes.
            this.DoWhenPropertyChanged(UpdateVisiblePdos, nameof(SelectedPdoConfigTypeCache));
            // ShowDefaultOnly reads the model's IsPdoAssignmentSupported directly rather than the
            // cache, so it sees the new value here whatever order the handlers run in.
            coeModel.DoWhenPropertyChanged(UpdateVisiblePdos, nameof(coeModel.IsPdoAssignmentSupported));

            // Update when user toggles of PDOs and IO SMs.
            smAssignChangeNotifier.SmAssignmentChanged += (dir, type) =>
            {
                // Only changes of the Default assignment type affect the IsDefaultSm filter.
                if (type == PdoAssignmentType.Default)
                    UpdateVisiblePdos();
            };
            smAssignChangeNotifier.SmIndexChanged += () => UpdateVisiblePdos();

            // Reflect changes.
            coeModel.DoWhenPropertyChanged(
                () => RaisePropertyChanged(nameof(IsPdoEntriesSelectionByUserAllowedForSelectedPdo)),
                nameof(coeModel.IsPdoEntriesSelectionByUserAllowed));

            // This sets the initial fixed state for the selection made by the constructor's first
            // UpdateVisiblePdos call.
            UpdateIsSelectedPdoFixed();
            // The PropertyChanged handler moves from the previous PDO to the new one, so a PDO
            // that is no longer selected cannot update IsSelectedPdoFixed.
            SelectedPdoChanged += e =>
            {
                UpdateIsSelectedPdoFixed();
                if (e.NewPdo != null)
                    e.NewPdo.PropertyChanged += SelectedPdoPropertyChanged;
                if (e.OldPdo != null)
                    e.OldPdo.PropertyChanged -= SelectedPdoPropertyChanged;
            };
        }

        void SelectedPdoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes of the selected PDO do not affect the fixed state.
            if (e.PropertyName == nameof(KSPdo.Fixed))
                UpdateIsSelectedPdoFixed();
        }

        /// <summary>
        /// With Default selected, or with Manual selected while assignment is unsupported, only
        /// PDOs with IsDefaultSm are shown. Manual with assignment supported, and every other type,
        /// show the whole list.
        /// </summary>
        void UpdateVisiblePdos()
        {
            var target = VisiblePdos;
            IEnumerable<IPdoModel> source;
            if (ShowDefaultOnly())
                source = PDOs.Where(pdo => pdo.IsDefaultSm);
            else
                source = PDOs;

            bool ShowDefaultOnly() => 
                SelectedPdoConfigTypeCache == PdoConfigType.Default
                || (SelectedPdoConfigTypeCache == PdoConfigType.Manual && !_coeModel.IsPdoAssignmentSupported);
            
            target.Reset(source);
            // After each rebuild the first visible PDO becomes the selection, or null if none is
            // visible. The event only fires when that is a different reference.
            Selected = VisiblePdos.FirstOrDefault();
        }

        #region MouseOver row

        /// <summary>
        /// Records the mouse over container type so that the appearance of corresponding
        /// row will be updated by binding.
        /// </summary>
        public PdoAssignmentType? MouseOverAccessModeAssignType
        {
            get => _mouseOverAccessModeAssignType;
            set
            {
                // A null value means the mouse is over no container type.
                if (_mouseOverAccessModeAssignType == value)
                    return;

                _mouseOverAccessModeAssignType = value;
                RaisePropertyChanged(nameof(MouseOverAccessModeAssignType));
            }
        }

        public KSPdo SelectedPdo => Selected?.KSPdo;

        public event Action<PdoSelectionChangedEventArgs> SelectedPdoChanged;
        PdoAssignmentType? _mouseOverAccessModeAssignType;

        /// <summary>
        /// The constructor always subscribes to this event, so in practice the null check only
        /// matters during construction.
        /// </summary>
        void RaiseSelectedPdoChanged(KSPdo oldPdo, KSPdo newPdo)
        {
            SelectedPdoChanged?.Invoke(new PdoSelectionChangedEventArgs(oldPdo, newPdo));
        }
        #endregion

        #region PdoEntries

        /// <summary>
        /// True if "Fixed" is true for the selected PDO.
        /// </summary>
        public bool IsSelectedPdoFixed
        {
            get => _isSelectedPdoFixed;
            private set
            {
                if (_isSelectedPdoFixed == value)
                    return;
                _isSelectedPdoFixed = value;
                // The entries-permission property depends on this value, so it is notified with
                // it.
                RaisePropertyChanged(nameof(IsPdoEntriesSelectionByUserAllowedForSelectedPdo));
                RaisePropertyChanged(nameof(IsSelectedPdoFixed));
            }
        }

        bool _isSelectedPdoFixed;

        /// <summary>
        /// A missing selection counts as not fixed.
        /// </summary>
        void UpdateIsSelectedPdoFixed() => IsSelectedPdoFixed = SelectedPdo?.Fixed ?? false;

        /// <summary>
        /// True if PDO entries can be selected/configured by the user. 
        /// </summary>
        public bool IsPdoEntriesSelectionByUserAllowedForSelectedPdo => 
            !IsSelectedPdoFixed && _coeModel.IsPdoEntriesSelectionByUserAllowed;

        #endregion
    }

    /// <summary>
    /// Either PDO can be null, when selection moves from or to nothing.
    /// </summary>
    public class PdoSelectionChangedEventArgs
    {
        public PdoSelectionChangedEventArgs(KSPdo oldPdo, KSPdo newPdo)
        {
            OldPdo = oldPdo;
            NewPdo = newPdo;
        }
        public KSPdo OldPdo { get; }
        public KSPdo NewPdo { get; }
    }
}
