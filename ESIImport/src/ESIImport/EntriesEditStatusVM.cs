/*
 * Keeps a count-versus-limit status for the entries of the selected PDO: a short text, a longer
 * localized text and an over-limit flag. All three are recomputed when entries are added or
 * removed, when the selected PDO changes, and when any property of the selected PDO changes. Each
 * setter raises PropertyChanged only when its value actually differs.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Linq;

namespace ESIImport
{
    public class EntriesEditStatusVM : PropertyChangedBase
    {
        private readonly IPdoSelection _pdoSelection;
        private readonly SmartCollection<EntryEditVM> _entryEditVMs;

        public EntriesEditStatusVM(SmartCollection<EntryEditVM> entryEditVMs, IPdoSelection pdoSelection)
        {
            this._pdoSelection = pdoSelection;
            this._entryEditVMs = entryEditVMs;

            // Computed once here so the status is right before any of the events below fires.
            UpdateItemSelectionStatus();

            // 监听 pdo 成员的增删
            this._entryEditVMs.ItemAddedRemoved += (s, e) =>
            {
                UpdateItemSelectionStatus();
            };

            // 监听 pdo 选择的改变
            this._pdoSelection.SelectedPdoChanged += e =>
            {
                UpdateItemSelectionStatus();

                // The listener moves from the old PDO to the new one, so only property changes of
                // the currently selected PDO trigger a recount.
                if (e.NewPdo != null)
                    e.NewPdo.PropertyChanged += SelectedPdo_PropertyChanged;

                if (e.OldPdo != null)
                    e.OldPdo.PropertyChanged -= SelectedPdo_PropertyChanged;
            };
        }

        private void SelectedPdo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateItemSelectionStatus();
        }

        private void UpdateItemSelectionStatus()
        {
            // With nothing selected, both texts are cleared and the flag is false.
            if (this._pdoSelection.SelectedPdo == null)
            {
                ItemSelectionDetailedStatus = string.Empty;
                ItemSelectionStatus = string.Empty;
                IsSelectionExceedMax = false;
                return;
            }

            var currentCount = this._entryEditVMs.Count();
            var maxCount = this._pdoSelection.SelectedPdo.MaxEntryCount;

            // A maximum of 0 means no limit: 3 entries give "3" with max 0 and "3/4" with max 4.
            ItemSelectionStatus = maxCount == 0 ? $"{currentCount}" : $"{currentCount}/{maxCount}";

            // Reaching the limit exactly is fine; 5 entries with max 4 take the else branch and
            // set the over-limit flag.
            if (maxCount == 0 || maxCount >= currentCount)
            {
                ItemSelectionDetailedStatus = maxCount == 0 ? string.Format(LAN.CONTAIN_COUNT, currentCount) : string.Format(LAN.CONTAIN_AND_MAX_COUNT, currentCount, maxCount);
                IsSelectionExceedMax = false;
            }
            else
            {
                ItemSelectionDetailedStatus = string.Format(LAN.CONTAIN_AND_MAX_ERROR, currentCount, maxCount);
                IsSelectionExceedMax = true;
            }
        }

        string itemSectionDetailedStatus = string.Empty;

        public string ItemSelectionDetailedStatus
        {
            get => itemSectionDetailedStatus; private set
            {
                if (itemSectionDetailedStatus == value)
                    return;

                itemSectionDetailedStatus = value;

                RaisePropertyChanged(nameof(ItemSelectionDetailedStatus));
            }
        }

        string itemSelectionStatus = string.Empty;

        public string ItemSelectionStatus
        {
            get => itemSelectionStatus; private set
            {
                if (itemSelectionStatus == value)
                    return;

                itemSelectionStatus = value;

                RaisePropertyChanged(nameof(ItemSelectionStatus));
            }
        }

        bool isSelectionExceedMax = false;

        public bool IsSelectionExceedMax
        {
            get => isSelectionExceedMax; private set
            {
                if (isSelectionExceedMax == value)
                    return;

                isSelectionExceedMax = value;

                RaisePropertyChanged(nameof(IsSelectionExceedMax));
            }
        }
    }
}
