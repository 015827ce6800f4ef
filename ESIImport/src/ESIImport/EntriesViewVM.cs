/*
 * Decides which entry details view model is shown for the selected PDO and whether its entries may
 * be edited. Private cache properties copy values from the PDO selection, the CoE model and the
 * drive info, and each change raises notifications for the derived flags that depend on it. Hooks
 * registered on this object's own notifications then react. A change of config type swaps between
 * the manual and default details view models, and a change of IsDefaultReadonlyAndCanBeEditable
 * recomputes IsEditable. IsEditable and the view selection keep each other consistent.
 * ViewSelectionExtensions turns each ViewSelection value into a labelled binding item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class EntriesViewVM : PropertyChangedBase, IEditableInfo
    {
        public readonly IPdoSelection _pdoSelection;
        public bool IsInput { get; }
        public IDefaultVariablesVM DefaultVariablesVM { get; }

        private IEntriesDetailsVM _allEntriesVM;

        public IEntriesDetailsVM AllEntriesVM
        {
            get => _allEntriesVM;
            private set
            {
                if (Equals(_allEntriesVM, value))
                {
                    return;
                }
                _allEntriesVM = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shows the selected PDO's index as hex text, or an empty string when nothing is selected.
        /// </summary>
        public string PdoContentTitle
            => string.Format(KsLanguage.LAN.PDO_CONTENT, _pdoSelection.SelectedPdo?.Index.ToUiHexText() ?? "");

        public IEnumerable<BindingItem<ViewSelection>> ViewSelections
            => Enum.GetValues(typeof(ViewSelection)).OfType<ViewSelection>().Select(e => e.ToBindingItem());

        private BindingItem<ViewSelection> _selectedViewSelection;

        public BindingItem<ViewSelection> SelectedViewSelection
        {
            get => _selectedViewSelection;
            set
            {
                if (Equals(_selectedViewSelection, value))
                {
                    return;
                }
                _selectedViewSelection = value;
                // Both derived flags read SelectedViewSelection, so they are announced together
                // with it.
                RaisePropertyChanged(nameof(IsDetailsViewSelected));
                RaisePropertyChanged(nameof(IsVariablesViewSelected));
                RaisePropertyChanged();
            }
        }

        public bool IsDetailsViewSelected => SelectedViewSelection.Value == ViewSelection.All;
        public bool IsVariablesViewSelected => !IsDetailsViewSelected;


        /// <summary>
        /// The caches below turn a change in another object into change notifications on this one
        /// for the computed properties built from it.
        /// </summary>
        private bool _isSelectedPdoFixedCache;

        private bool IsSelectedPdoFixedCache
        {
            get => _isSelectedPdoFixedCache;
            set
            {
                if (_isSelectedPdoFixedCache == value)
                {
                    return;
                }
                _isSelectedPdoFixedCache = value;
                RaisePropertyChanged(nameof(IsDefaultReadonlyAndCanBeEditable));
                RaisePropertyChanged();
            }
        }

        private PdoConfigType selectedPdoConfigTypeCache;

        private PdoConfigType SelectedPdoConfigTypeCache
        {
            get => selectedPdoConfigTypeCache;
            set
            {
                if (selectedPdoConfigTypeCache == value)
                {
                    return;
                }
                selectedPdoConfigTypeCache = value;
                RaisePropertyChanged(nameof(IsMappedVariablesViewAllowed));                
                RaisePropertyChanged(nameof(IsDefaultReadonlyAndCanBeEditable));
                RaisePropertyChanged();
            }
        }

        private bool isPdoConfigSupportedCache;
        private bool IsPdoConfigSupportedCache
        {
            get => isPdoConfigSupportedCache;
            set
            {
                if (isPdoConfigSupportedCache == value)
                {
                    return;
                }
                isPdoConfigSupportedCache = value;
                RaisePropertyChanged(nameof(IsDefaultReadonlyAndCanBeEditable));
                RaisePropertyChanged();
            }
        }

        private bool _isDriveCache;

        private bool IsDriveCache
        {
            get => _isDriveCache;
            set
            {
                if (_isDriveCache == value)
                {
                    return;
                }
                _isDriveCache = value;
                RaisePropertyChanged(nameof(IsMappedVariablesViewAllowed));
                RaisePropertyChanged();
            }
        }

        public EntriesViewVM(PdoDir dir, ICoeModel coeModel, IIsDriveInfo isDriveInfo, IPdoSelection pdoSelection, 
            IEntriesDetailsVM defaultEntriesDetailsVM,
            IEntriesDetailsVM manualEntriesDetailsVM,
            IDefaultVariablesVM defaultVariablesVM
            )
        {
            // The Tx direction counts as input.
            IsInput = dir == PdoDir.Tx;
            DefaultVariablesVM = defaultVariablesVM;

            // Each cache is filled first and then kept current from its source's notification; the
            // hooks on this object are registered later, so these first values do not run them.
            IsSelectedPdoFixedCache = pdoSelection.IsSelectedPdoFixed;
            pdoSelection.DoWhenPropertyChanged(() => IsSelectedPdoFixedCache = pdoSelection.IsSelectedPdoFixed, nameof(IPdoSelection.IsSelectedPdoFixed));
            
            IsPdoConfigSupportedCache = coeModel.IsPdoConfigurationSupported;
            coeModel.DoWhenPropertyChanged(() => IsPdoConfigSupportedCache = coeModel.IsPdoConfigurationSupported, nameof(ICoeModel.IsPdoConfigurationSupported));
            
            SelectedPdoConfigTypeCache = coeModel.SelectedPdoConfigType;
            coeModel.DoWhenPropertyChanged(() => SelectedPdoConfigTypeCache = coeModel.SelectedPdoConfigType, nameof(ICoeModel.SelectedPdoConfigType));

            IsDriveCache = isDriveInfo.IsDrive;
            isDriveInfo.DoWhenPropertyChanged(() => IsDriveCache = isDriveInfo.IsDrive, nameof(IIsDriveInfo.IsDrive));

            _pdoSelection = pdoSelection;
            _pdoSelection.SelectedPdoChanged += e =>
            {
                RaisePropertyChanged(nameof(PdoContentTitle));
                RaisePropertyChanged(nameof(IsInputPdo));
                RaisePropertyChanged(nameof(IsPdoSelected));
            };

            void PdoConfigTypeDetailsUpdater()
            {
                // A Manual config uses the manual details view model and every other type uses the
                // default one; the chosen one gets this object as its EditableInfo.
                AllEntriesVM =
                    SelectedPdoConfigTypeCache == PdoConfigType.Manual ? manualEntriesDetailsVM : defaultEntriesDetailsVM;
                AllEntriesVM.EditableInfo = this;
            }

            PdoConfigTypeDetailsUpdater();

            // Runs again whenever the config-type cache changes, relying on that cache's setter
            // raising a notification under its own name.
            this.DoWhenPropertyChanged(
                PdoConfigTypeDetailsUpdater,
                nameof(SelectedPdoConfigTypeCache));

            // Starts on the mapped-variables view when a drive uses a non-Manual config, and
            // otherwise on the full entry list.
            SelectedViewSelection = IsMappedVariablesViewAllowed ? ViewSelections.First(a => a.Value == ViewSelection.VariablesMapped) : ViewSelections.First(a => a.Value == ViewSelection.All);

            // The variables view cannot be edited, so choosing it turns editing off; the next hook
            // does the reverse and switches to the full list when editing turns on.
            this.DoWhenPropertyChanged(() =>
            {
                if (IsVariablesViewSelected)
                {
                    IsEditable = false;
                }
            }, nameof(IsVariablesViewSelected));

            this.DoWhenPropertyChanged(() =>
            {
                if (IsEditable)
                {
                    SelectedViewSelection = ViewSelections.First(a => a.Value == ViewSelection.All);
                }
            }, nameof(IsEditable));

            // The IsEditable hook is already registered, so an initial value of true here also
            // switches the view to All, overriding the choice made above.
            IsEditable = Calculation();

            this.DoWhenPropertyChanged(() =>
            {
                IsEditable = Calculation();
            }, nameof(IsDefaultReadonlyAndCanBeEditable));

            // Returns the negation of IsDefaultReadonlyAndCanBeEditable: true only for a Manual
            // config on a PDO that is not fixed, where PDO configuration is supported.
            bool Calculation()
            {
                if (!IsDefaultReadonlyAndCanBeEditable)
                {
                    return true;
                }
                return false;
            }
        }

        private bool _isEditable;

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                if (_isEditable == value)
                {
                    return;
                }
                _isEditable = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Applies the same Tx rule as IsInput to the selected PDO, and gives false when none is
        /// selected.
        /// </summary>
        public bool IsInputPdo
        {
            get
            {
                var pdo = _pdoSelection.SelectedPdo;
                if (pdo == null)
                {
                    return false;
                }
                return pdo.Dir == PdoDir.Tx;
            }
        }

        public bool IsPdoSelected => _pdoSelection.SelectedPdo != null;

        /// <summary>
        /// True only for a drive whose config type is not Manual.
        /// </summary>
        public bool IsMappedVariablesViewAllowed => IsDriveCache && SelectedPdoConfigTypeCache != PdoConfigType.Manual;

        /// <summary>
        /// True when the entries are read-only by default: any non-Manual config, a fixed PDO, or
        /// unsupported PDO configuration. The user can still tick the editable box after
        /// confirming.
        /// </summary>
        public bool IsDefaultReadonlyAndCanBeEditable => SelectedPdoConfigTypeCache != PdoConfigType.Manual || IsSelectedPdoFixedCache || !IsPdoConfigSupportedCache;

        
    }
    
    public static class ViewSelectionExtensions
    {
        /// <summary>
        /// ViewSelections calls this for every enum value, so a new ViewSelection member without a
        /// case here makes enumerating that property throw.
        /// </summary>
        public static BindingItem<ViewSelection> ToBindingItem(this ViewSelection selection)
        {
            switch (selection)
            {
                case ViewSelection.VariablesMapped: return new BindingItem<ViewSelection>(KsLanguage.LAN.VAR_MAPPED, ViewSelection.VariablesMapped, null);
                case ViewSelection.All: return new BindingItem<ViewSelection>( KsLanguage.LAN.ALL, ViewSelection.All, null);
                default:
                    throw new ArgumentOutOfRangeException(nameof(selection), selection, null);
            }
        }
    }
}
