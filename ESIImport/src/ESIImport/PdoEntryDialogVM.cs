/*
 * Backs the dialog for adding or editing one PDO entry. The constructor makes the entry under
 * edit, fills AvailableEntries from the supported entries of the dialog's direction, and starts an
 * asynchronous read of the device's object dictionary that fills DictionaryEntries with objects
 * mappable in that direction. A filtered view over DictionaryEntries follows SearchInput, and
 * SetEntry loads a picked entry into the edited entry.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace ESIImport
{
    public class PdoEntryDialogVM : PropertyChangedBase
    {
        private readonly ESIBase.PdoDir _dir;
        private readonly bool _isAddingNewEntry;
        private readonly SmartCollection<KSSupportedEntryInfo> _availableKSEntries;
        private readonly IDeviceDictionaryGetter _deviceDictionaryDataGetter;
        private readonly CollectionView _dictionaryEntriesCollectionView;

        public ObservableCollection<PdoEntryVM> AvailableEntries { get; } = new ObservableCollection<PdoEntryVM>();
        public ObservableCollection<PdoEntryVM> DictionaryEntries { get; } = new ObservableCollection<PdoEntryVM>();

        public PdoEntryDialogVM(
            IIsDriveInfo isDriveInfo,
            EntryEditVM entryEditVM,
            ESIBase.PdoDir dir,
            SmartCollection<KSSupportedEntryInfo> availableKSEntries,
            IDeviceDictionaryGetter deviceDictionaryObjectsGetter)
        {
            this.IsDriveInfo = isDriveInfo;
            // A null entry means add mode; this flag picks the dialog title in TitleText.
            this._isAddingNewEntry = entryEditVM == null;
            // A new entry starts as the not-supported output entry for Rx and the not-supported
            // input entry for Tx. An existing entry is copied, so cancelling the dialog leaves the
            // original as it was.
            this.EntryEditVM = entryEditVM == null
                ? new EntryEditVM(
                    dir: dir,
                    new AppliedEntry()
                    {
                        Entry = dir == ESIBase.PdoDir.Rx
                            ? KSSupportedEntry.O_NotSupported
                            : KSSupportedEntry.I_NotSupported
                    },
                    allEntries: new System.Collections.Generic.List<EntryEditVM>())
                : entryEditVM.Copy();

            this._dir = dir;
            this._availableKSEntries = availableKSEntries;
            this._deviceDictionaryDataGetter = deviceDictionaryObjectsGetter;

            // 获取自动添加 映射
            foreach (var info in this._availableKSEntries.Where(a => a.Entry.GetHardCodedInfo().Dir == _dir))
            {
                var pdoEntryVM = new PdoEntryVM()
                {
                    Index = info.Index,
                    SubIndex = info.SubIndex,
                    BitLen = info.BitLen,
                    Entry = info.Entry,
                };
                // The name shown for an available entry is its variable mapping text.
                pdoEntryVM.Name = pdoEntryVM.VariableMapping;
                // The data type comes from signedness and bit length, for example SINT (signed)
                // with 16 bits gives "INT".
                pdoEntryVM.DataType = GetDataType(pdoEntryVM.Entry.GetHardCodedInfo().NumericType, info.BitLen);
                AvailableEntries.Add(pdoEntryVM);
            }

            // The default view is the one a bound list uses, so the filter set here applies to the
            // displayed dictionary list.
            this._dictionaryEntriesCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(DictionaryEntries);
            this._dictionaryEntriesCollectionView.Filter = UserFilter;

            // This async void call returns at its first await, so the constructor finishes before
            // the dictionary is loaded; IsReadingDictionaryObjects tells the view that a read is
            // under way.
            UpdateDictionaryObjects();
        }

        /// <summary>
        /// 通过BitLen，返回数据类型
        /// </summary>
        private string GetDataType(NumericType numericType, int bitLen)
        {
            // Bit lengths 1, 8, 16, 24, 32 and 64 are mapped for SINT and UINT, and 1 bit gives
            // "BIT" for both; any other length or numeric type calls
            // KDebugger.ThrowExceptionIfDebugOrUnitTest and then returns an empty string.
            switch (numericType)
            {
                case NumericType.SINT:
                    switch (bitLen)
                    {
                        case 1:
                            return "BIT";
                        case 8:
                            return "SINT";
                        case 16:
                            return "INT";
                        case 24:
                            return "INT24";
                        case 32:
                            return "DINT";
                        case 64:
                            return "LINT";
                        default:
                            KDebugger.ThrowExceptionIfDebugOrUnitTest();
                            return "";
                    }
                case NumericType.UINT:
                    switch (bitLen)
                    {
                        case 1:
                            return "BIT";
                        case 8:
                            return "USINT";
                        case 16:
                            return "UINT";
                        case 24:
                            return "UINT24";
                        case 32:
                            return "UDINT";
                        case 64:
                            return "ULINT";
                        default:
                            KDebugger.ThrowExceptionIfDebugOrUnitTest();
                            return "";
                    }
            }

            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return "";
        }

        string _searchInput;

        public string SearchInput
        {
            get { return _searchInput; }
            set
            {
                // The view is refreshed only on a real change, which runs UserFilter again over
                // every dictionary entry.
                if (_searchInput != value)
                {
                    _searchInput = value;
                    RaisePropertyChanged("SearchInput");
                    _dictionaryEntriesCollectionView.Refresh();
                }
            }
        }

        private bool UserFilter(object item)
        {
            // An empty or null search shows every entry.
            if (String.IsNullOrEmpty(SearchInput))
                return true;

            var info = (PdoEntryVM)item;

            // The index text is matched case-sensitively, the name ignoring case, and the variable
            // mapping only when IsDriveInfo reports a drive; for example, searching "speed"
            // matches a name containing "Speed".
            if (info.IndexSubIndex.Contains(SearchInput))
                return true;

            if (info.Name.ContainsIgnoreCase(SearchInput))
                return true;

            if (IsDriveInfo.IsDrive && info.VariableMapping.ContainsIgnoreCase(SearchInput))
                return true;

            return false;
        }

        bool isReadingDictionaryObjects = false;

        public bool IsReadingDictionaryObjects
        {
            get => isReadingDictionaryObjects; private set
            {
                if (isReadingDictionaryObjects == value)
                    return;

                isReadingDictionaryObjects = value;

                this.RaisePropertyChanged(nameof(IsReadingDictionaryObjects));
            }
        }

        /// <summary>
        /// 更新 对象字典对象
        /// </summary>
        private async void UpdateDictionaryObjects()
        {
            // Set before the read starts and cleared on both the failure path and the success
            // path.
            this.IsReadingDictionaryObjects = true;

            // A Tx dialog lists objects whose PdoMapping contains "t", and an Rx dialog those
            // with "r".
            var txRxFlag = this._dir == ESIBase.PdoDir.Tx ? "t" : "r";

            DictionaryData dictionaryData;
            try
            {
                dictionaryData = await this._deviceDictionaryDataGetter.GetDictionaryData();
            }
            catch (Exception)
            {
                // If the dictionary cannot be read, the dictionary list stays empty.
                this.IsReadingDictionaryObjects = false;
                return;
            }

            foreach (var o in dictionaryData.Objects)
            {
                // Objects without flags or without a PdoMapping are skipped; lowering the case
                // lets upper-case letters match too, so a mapping like "RT" shows up in both the
                // Rx and the Tx dialog.
                if (o.Flags != null && o.Flags.PdoMapping?.ToLower().Contains(txRxFlag) == true)
                {
                    // Every dictionary object is listed with subindex 0 and with the object's own
                    // type text as its data type.
                    var pdo = new PdoEntryVM()
                    {
                        Index = o.Index.Index,
                        SubIndex = 0,
                        BitLen = o.BitSize,
                        Name = o.Name,
                    };
                    // The entry kind is looked up by index among the supported entries, falling
                    // back to not-supported.
                    pdo.Entry = GetKSSupportedEntry(pdo.Index);
                    pdo.DataType = o.Type;

                    DictionaryEntries.Add(pdo);
                }
            }

            this.IsReadingDictionaryObjects = false;
        }

        /// <summary>
        /// 获取 index 对应的 通用 定义
        /// </summary>
        private KSSupportedEntry GetKSSupportedEntry(uint index)
        {
            // The first supported entry of this direction with the same index wins; for example,
            // an Rx index with no match gives O_NotSupported and a Tx index gives I_NotSupported.
            var info = this._availableKSEntries
                .Where(a => a.Entry.GetHardCodedInfo().Dir == _dir)
                .FirstOrDefault(a => a.Index == index);

            if (info != null)
                return info.Entry;

            if (_dir == ESIBase.PdoDir.Rx)
                return KSSupportedEntry.O_NotSupported;
            return KSSupportedEntry.I_NotSupported;
        }

        public IIsDriveInfo IsDriveInfo { get; }

        public EntryEditVM EntryEditVM { get; }

        /// <summary>
        /// The title is fixed once the dialog is built, since the add flag is readonly.
        /// </summary>
        public string TitleText => _isAddingNewEntry ? LAN.ADD_DATA_ITEM : LAN.EDIT_DATA_ITEM;

        public void SetEntry(PdoEntryVM entry)
        {
            // The picked entry is applied to the dialog's own EntryEditVM, which for an edit is
            // the copy made in the constructor, not the caller's entry.
            this.EntryEditVM.ResetByEntry(entry);
        }
    }
}
