/*
 * Exposes the header state for one PDO direction's entry list: a localized header text naming the
 * selected PDO's index, plus visibility flags for the correct and set-available buttons. The
 * constructor computes the header once, then subscribes to the PDO selection and the CoE model.
 * The header is rebuilt when the selected PDO changes, and each flag is re-announced when a
 * property it reads changes. It also builds the entry-correction view model from whichever PDO is
 * selected at the time of the call.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using ESIBase;
using ESIParser;
using KsLanguage;

namespace ESIImport
{
    public class DrivePdoEntriesHeaderVM : PropertyChangedBase
    {
        private readonly IPdoSelection _pdoSelection;

        public DrivePdoEntriesHeaderVM(PdoDir pdoDir, SelectEntriesVM selectEntriesVM, IPdoSelection pdoSelection, ICoeModel coeModel, AvailableEntriesWindowShower availableEntriesWindowShower)
        {
            PdoDir = pdoDir;
            SelectEntriesVM = selectEntriesVM;
            CoeModel = coeModel;
            _pdoSelection = pdoSelection;
            AvailableEntriesWindowShower = availableEntriesWindowShower;

            // The header is computed before subscribing, so it is already valid if SelectedPdo
            // never changes.
            SetPdoHeader();

            pdoSelection.DoWhenPropertyChanged(SetPdoHeader, nameof(IPdoSelection.SelectedPdo));
            CoeModel.DoWhenPropertyChanged(() => 
            {
                RaisePropertyChanged(nameof(IsCorrectButtonVisible));
            }, nameof(ICoeModel.SelectedPdoConfigType), nameof(ICoeModel.IsPdoConfigurationSupported));

            // IsCorrectButtonVisible reads from both CoeModel and the selection, so both
            // subscriptions re-raise it.
            _pdoSelection.DoWhenPropertyChanged(() => 
            {
                RaisePropertyChanged(nameof(IsCorrectButtonVisible));
                RaisePropertyChanged(nameof(IsSetAvailableButtonVisible));
            }, nameof(_pdoSelection.IsSelectedPdoFixed), nameof(_pdoSelection.IsPdoEntriesSelectionByUserAllowedForSelectedPdo));
        }

        /// <summary>
        /// Expects a selected PDO: SelectedPdo is dereferenced for its index and passed as the
        /// correction info without a null check.
        /// </summary>
        public EntriesCorrectionVM CreateEntryCorrectionVM()
        {
            return new EntriesCorrectionVM(PdoDir, _pdoSelection.SelectedPdo.Index,
                new EntryVmOwner<EntryCorrectionEditVM>(PdoDir, d => new EntryCorrectionEditVM(d)),
                _pdoSelection.SelectedPdo);
        }

        private void SetPdoHeader()
        {
            // With no selected PDO the header is empty; otherwise Tx picks the input text and any
            // other direction the output text, with the index formatted by ToUiHexText.
            PdoEntriesHeader = _pdoSelection.SelectedPdo == null ? string.Empty:
                    string.Format(PdoDir == PdoDir.Tx ? LAN.INPUT_ITEMS_USED_BY_KS : LAN.OUTPUT_ITEMS_USED_BY_KS, _pdoSelection.SelectedPdo.Index.ToUiHexText());
        }

        public ICoeModel CoeModel { get; }

        public PdoDir PdoDir { get; }

        public AvailableEntriesWindowShower AvailableEntriesWindowShower { get; }

        public SelectEntriesVM SelectEntriesVM { get; }

        private string _pdoEntriesHeader;

        public string PdoEntriesHeader
        {
            get
            {
                return _pdoEntriesHeader;
            }
            private set
            {
                // The ordinal comparison skips the change notification when the header text is
                // unchanged.
                if (string.Equals(_pdoEntriesHeader, value, StringComparison.Ordinal))
                {
                    return;
                }
                _pdoEntriesHeader = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The correct button is shown when PDO configuration is not supported at all, or when a
        /// fixed PDO is selected and the config type is not API.
        /// </summary>
        public bool IsCorrectButtonVisible
        {
            get
            {
                return (CoeModel.SelectedPdoConfigType != PdoConfigType.API
                    && _pdoSelection.IsSelectedPdoFixed)
                    || CoeModel.IsPdoConfigurationSupported == false;
            }
        }

        public bool IsSetAvailableButtonVisible
        {
            get
            {
                return _pdoSelection.IsPdoEntriesSelectionByUserAllowedForSelectedPdo;
            }
        }

    }
}
