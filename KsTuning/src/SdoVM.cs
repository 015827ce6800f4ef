using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using KsLanguage;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The SDO page of a module: its SDO init commands (edited in the module's configuration) and
    /// the object dictionary read from the device, whose visible rows are read again on every UI
    /// update while the module is in OP.
    /// </summary>
    public class SdoVM : OnlineValuesUpdatableViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IESIInfoProvider _esiInfoProvider;
        private readonly IKMessageBoxService _messageBoxService;
        private ObservableCollection<SdoItem> _sdoItems = new ObservableCollection<SdoItem>();
        private string _searchText = string.Empty;
        private bool _isLoading;
        private RelayCommand _loadSdoItemsCommand;

        public SdoVM(IModuleModel module, IModuleConfig moduleConfig, IESIInfoProvider esiInfoProvider,
            IKMessageBoxService messageBoxService, IUiUpdatablesRepository uiUpdatablesRepository)
            : base(uiUpdatablesRepository)
        {
            Module = module;
            ModuleConfig = moduleConfig;
            _esiInfoProvider = esiInfoProvider;
            _messageBoxService = messageBoxService;
        }

        public IModuleModel Module { get; }

        public IModuleConfig ModuleConfig { get; }

        /// <summary>
        /// The rows the grid has realized; only these are read from the device.
        /// </summary>
        public ObservableCollection<SdoItem> VisibleSdoItems { get; } = new ObservableCollection<SdoItem>();

        public ObservableCollection<SdoItem> SdoItems
        {
            get => _sdoItems;
            private set
            {
                if (Equals(_sdoItems, value))
                    return;
                _sdoItems = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(FilteredSdoItems));
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText == value)
                    return;
                _searchText = value ?? string.Empty;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(FilteredSdoItems));
            }
        }

        /// <summary>
        /// The objects whose index text or name holds the search text.
        /// </summary>
        public ObservableCollection<SdoItem> FilteredSdoItems => string.IsNullOrEmpty(SearchText)
            ? SdoItems
            : new ObservableCollection<SdoItem>(SdoItems.Where(a =>
                (a.IndexText ?? string.Empty).IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0 ||
                (a.Name ?? string.Empty).IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0));

        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                if (_isLoading == value)
                    return;
                _isLoading = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand LoadSdoItemsCommand =>
            _loadSdoItemsCommand ?? (_loadSdoItemsCommand = new RelayCommand(async () => await LoadSdoItems()));

        /// <summary>
        /// Reads the module's object dictionary through the SDO information service.
        /// </summary>
        public async Task LoadSdoItems()
        {
            if (IsLoading)
                return;
            IsLoading = true;
            try
            {
                var lists = await _esiInfoProvider.GetDeviceDictionaryObjectListsFromSdoInfo(
                    Module.SlaveId, Module.VendorId, Module.ProductCode, Module.RevisionNumber);
                SdoItems = new ObservableCollection<SdoItem>(SdoItemHelper.GetSdoItems(lists));
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                _messageBoxService.ShowDialogue(ex.Message);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Adds an empty SDO init command at the end of the module's list.
        /// </summary>
        public void AddSdoVariable()
        {
            if (ModuleConfig.SdoInitCommands == null)
                ModuleConfig.SdoInitCommands = new ObservableCollection<ISdoInitCommand>();
            ModuleConfig.SdoInitCommands.Add(new SdoInitCommand(Module, ModuleConfig, _messageBoxService));
        }

        public override async Task UpdateUiValuesAsync(CancellationToken token)
        {
            if (IsNoNeedToUpdateOnlineValues || Module == null || !Module.IsOp)
                return;

            foreach (var item in VisibleSdoItems.ToList())
            {
                if (token.IsCancellationRequested)
                    return;
                await item.UpdateCurrentValue(Module);
            }
        }
    }
}
