/*
 * Loads a device's object dictionary on demand, turns it into per-object lists of SDO entries, and
 * displays them as a tree grid that a search string can filter. ShowDictionary fetches the data,
 * keeps the full lists and builds the tree. SearchInput rebuilds the tree from a filtered copy of
 * those full lists, so widening the search restores entries. Running the add command on a selected
 * entry passes its name, index and subindex to an IUserInitCmdAdder, whose implementation here
 * appends a new init command to a device. Loading state is exposed as flags, and the view triggers
 * loading when the configuration enables it by default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Wpf.Data;
using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;

namespace ESIImport
{
    public class DictionaryVM : PropertyChangedBase
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IDeviceDictionaryGetter _deviceDictionaryGetter;
        private readonly IUserInitCmdAdder _userInitCmdAdder;
        private readonly IAppConfig _appConfig;
        private readonly IKMessageBoxService _kMessageBoxService;
        /// <summary>
        /// Unfiltered result of the last successful load, null until then; the first element of
        /// each inner list is what the search matches against.
        /// </summary>
        private List<List<SdoObjectInfo>> _fullSdoObjectLists;

        public DictionaryVM(
            IDeviceDictionaryGetter deviceDictionaryGetter,
            IUserInitCmdAdder userInitCmdAdder,
            IAppConfig appConfig,
            IKMessageBoxService kMessageBoxService)
        {
            _deviceDictionaryGetter = deviceDictionaryGetter;
            _userInitCmdAdder = userInitCmdAdder;
            _appConfig = appConfig;
            _kMessageBoxService = kMessageBoxService;
        }

        private TreeGridModel _dictionaryItems;
        public TreeGridModel DictionaryItems
        {
            get => _dictionaryItems;
            private set
            {
                if (Equals(_dictionaryItems, value))
                {
                    return;
                }

                _dictionaryItems = value;
                RaisePropertyChanged(nameof(DictionaryItems));
            }
        }

        private RelayCommand _showDictionaryCommand;
        /// <summary>
        /// Created on first access and cached afterwards.
        /// </summary>
        public RelayCommand ShowDictionaryCommand => _showDictionaryCommand
            ?? (_showDictionaryCommand = new RelayCommand(
            async () => await ShowDictionary()));

        public async Task ShowDictionary()
        {
            try
            {
                // Set before awaiting so the loading state is visible during the fetch; the
                // finally block clears it whether loading succeeds or fails.
                IsLoadingDictionary = true;
                var dictData = await _deviceDictionaryGetter.GetDictionaryData();

                // Errors reported through the callback are only logged.
                _fullSdoObjectLists = DictionaryUtils.GetDictionaryObjectLists(
                    dictData.Objects,
                    dictData.TypeMappings,
                    (err) => _logger.Error(err));

                BuildTreeGrid(_fullSdoObjectLists);
                // Reached when fetching and conversion complete; a failure there leaves IsLoaded
                // unchanged and shows the exception message instead.
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _kMessageBoxService.ShowDialogue(ex.Message);
            }
            finally
            {
                IsLoadingDictionary = false;
            }
        }

        private bool _isLoaded;
        public bool IsLoaded
        {
            get => _isLoaded;
            private set
            {
                if (_isLoaded == value)
                {
                    return;
                }

                _isLoaded = value;
                // The combined flag depends on both IsLoaded and IsLoadingDictionary, so each of
                // their setters announces it.
                RaisePropertyChanged(nameof(IsNotLoadedAndNotLoading));
                RaisePropertyChanged(nameof(IsLoaded));
            }
        }

        private bool _isLoadingDictionary;
        public bool IsLoadingDictionary
        {
            get => _isLoadingDictionary;
            private set
            {
                if (_isLoadingDictionary == value)
                {
                    return;
                }

                _isLoadingDictionary = value;
                RaisePropertyChanged(nameof(IsNotLoadedAndNotLoading));
                RaisePropertyChanged(nameof(IsLoadingDictionary));
            }
        }

        public bool IsNotLoadedAndNotLoading => !IsLoaded && !IsLoadingDictionary;

        private string _searchInput;
        public string SearchInput
        {
            get => _searchInput;
            set
            {
                if (_searchInput != value)
                {
                    _searchInput = value;
                    RaisePropertyChanged(nameof(SearchInput));

                    // Before any load the full lists are null, so the tree is just cleared.
                    BuildTreeGrid(_fullSdoObjectLists == null ? null : GetFiltered(_fullSdoObjectLists, _searchInput));
                }
            }
        }

        private void BuildTreeGrid(List<List<SdoObjectInfo>> sdoObjectLists)
        {
            // A fresh model replaces the old one on every call, so a null list or an empty filter
            // result leaves an empty tree.
            DictionaryItems = new TreeGridModel();
            if (sdoObjectLists == null)
            {
                return;
            }

            try
            {
                var treeElements = DictionaryTreeItemCreator.GetTreeItems<DictionaryItem>(
                    sdoObjectLists,
                    DictionaryItem.Create);
                foreach (var element in treeElements)
                {
                    DictionaryItems.Add(element);
                }
            }
            catch (Exception e)
            {
                // Tree-building failures are logged, and the items already added stay in the tree.
                _logger.Error(e.ToString());
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }
        }

        private List<List<SdoObjectInfo>> GetFiltered(List<List<SdoObjectInfo>> sdoObjectLists, string searchInput)
        {
            // Matching is case-insensitive because both sides are upper-cased. The index is
            // compared as uppercase hex without a prefix, so "60" matches index 0x6040, and an
            // empty search keeps every list.
            var upperSearchInput = searchInput.ToUpper();

            var result = new List<List<SdoObjectInfo>>();
            foreach (var sdoItemList in sdoObjectLists)
            {
                // Only the first entry of each list is tested, and a match keeps or drops the
                // whole list together.
                var sdoItem = sdoItemList.First();
                if (sdoItem.Index.ToString("X").Contains(upperSearchInput)
                    || sdoItem.Name.ToUpper().Contains(upperSearchInput))
                {
                    result.Add(sdoItemList);
                }
            }

            return result;
        }

        private RelayCommand<object> _addSelectedSdoToListCommand;
        public RelayCommand<object> AddSelectedSdoToListCommand => _addSelectedSdoToListCommand
            ?? (_addSelectedSdoToListCommand = new RelayCommand<object>(
            (param) =>
            {
                // The parameter must be a DictionaryItem; entries without a supported SDO type are
                // refused with a message, and nothing is added.
                var dictionaryItem = (DictionaryItem)param;
                if (dictionaryItem.SdoType == null)
                {
                    _kMessageBoxService.ShowDialogue(string.Format(LAN.SDO_TYPE_NOT_SUPPORT, dictionaryItem.TypeText));
                    return;
                }

                _userInitCmdAdder.AddInitCommand(
                    dictionaryItem.Name,
                    dictionaryItem.Index,
                    dictionaryItem.SubIndex);
            }));

        public async Task OnBoundToView()
        {
            // Loads automatically only when the configuration enables it; otherwise loading waits
            // for ShowDictionaryCommand.
            if (_appConfig.ShowDictionaryByDefault)
            {
                await ShowDictionary();
            }
        }
    }

    public interface IUserInitCmdAdder
    {
        void AddInitCommand(string name, uint index, uint subIndex);
    }

    public class UserInitCmdAdder : IUserInitCmdAdder
    {
        private readonly ICoeModel _coeModel;
        private readonly KSDeviceInfo _ksDevice;

        public UserInitCmdAdder(ICoeModel coeModel, KSDeviceInfo ksDevice)
        {
            _coeModel = coeModel;
            _ksDevice = ksDevice;
        }

        public void AddInitCommand(string name, uint index, uint subIndex)
        {
            // Every added command starts with a single zero data byte and fixed access mode,
            // transition and complete-access values; only the comment, index and subindex come
            // from the caller.
            _ksDevice.DefaultAndUserInitCmds.Add(new KSCoEInitCommand()
            {
                Comment = name,
                Index = index,
                SubIndex = subIndex,
                Data = new CoEInitCmdData() { Data = new ObservableCollection<byte> { 0 } },
                AccessMode = -1,
                Transition = "PS",
                CompleteAccess = false
            });
        }
    }
}
