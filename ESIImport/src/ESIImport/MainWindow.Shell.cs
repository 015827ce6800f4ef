using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESIBase;
using ESIParser;
using KsLanguage;
using log4net;
using PropertyChanged;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    /// <summary>
    /// The main window: the device tree of the open database on the left, the selected device's or
    /// module's settings on the right, and the database and device jobs in the menus. The window
    /// joins the jobs' objects; they share one database state, import list and selection. Each
    /// database opened or saved goes to the top of the recent files, kept in the user's settings.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public partial class MainWindow : Window, IDisable, IRecentFilesOwner
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The running main window; import work started off the UI thread reaches it through this.
        /// </summary>
        public static MainWindow _this;

        private readonly TreeBuilder _treeBuilder;
        private readonly SettingsUI _settingsUI;
        private readonly DictionaryCache _dictionaryCache;
        private readonly DetailsDialogService _detailsDialogService = new DetailsDialogService();

        public MainWindow()
        {
            _this = this;
            MainWindowInstance._this = this;
            InitializeComponent();

            CurrentDBInfo = new CurrentDBInfo();
            ImportListOwner = new ImportListOwner();
            Selection = new Selection();
            _treeBuilder = new TreeBuilder(InstalledTreeView);
            DeviceRemover = new DeviceRemover(ImportListOwner, _treeBuilder, Selection);
            DBCloser = new DBCloser(CurrentDBInfo, ImportListOwner, _treeBuilder, Selection, DeviceRemover);
            var importWorker = new ImportWorker(ImportListOwner, _treeBuilder, CurrentDBInfo);
            DBLoader = new DBLoader(CurrentDBInfo, importWorker, DBCloser, DeviceRemover);
            DeviceAdder = new DeviceAdder(new ESILoader(), DBLoader, importWorker, CurrentDBInfo,
                new AddDeviceDestinationDialogService(), new NewDeviceConfigDialogService());
            Saver = new Saver(CurrentDBInfo, ImportListOwner, DeviceRemover, Selection);
            DeviceRenamer = new DeviceRenamer(_treeBuilder, Selection, ImportItemsBuilder.VendorNameDict, ImportListOwner);
            DeviceCloner = new DeviceCloner(ImportListOwner, Selection, importWorker);
            _dictionaryCache = new DictionaryCache(CurrentDBInfo);

            _settingsUI = new SettingsUI(propertiesView, coeView, processDataView,
                modulePropertiesView, moduleCoeView, moduleProcessDataView,
                propertiesTab, coeTab, processDataTab,
                tbSelectOrAddDeviceMessage, tbOpenDbMessage,
                ImportListOwner, CurrentDBInfo, Selection,
                (Style)FindResource("coeCommandListItemStyle"));
            _settingsUI.HideAllTabs();
            Selection.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Selection.CurrentDevice) || e.PropertyName == nameof(Selection.CurrentModule))
                    ShowSelection();
            };

            // A database goes to the recent files once it has loaded or been saved; the open names it before it reads it.
            DBLoader.Loaded += AddRecentFile;
            Saver.Saved += AddRecentFile;

            BindCommand(Commands.AddFromESIFile, DeviceAdder.AddFromESICommand);
            BindCommand(Commands.OpenDatFile, DBLoader.OpenESIDBCommand);
            BindCommand(Commands.FullSave, Saver.SaveCommand);
            BindCommand(Commands.SaveAsDatFile, Saver.SaveAsCommand);
            BindCommand(Commands.SaveAsXml, Saver.ExportToKESICommand);
            BindCommand(Commands.Rename, DeviceRenamer.RenameCommand);

            DataContext = this;
        }

        public CurrentDBInfo CurrentDBInfo { get; }
        public ImportListOwner ImportListOwner { get; }
        public Selection Selection { get; }
        public DBLoader DBLoader { get; }
        public DeviceAdder DeviceAdder { get; }
        public Saver Saver { get; }
        public DBCloser DBCloser { get; }
        public DeviceRemover DeviceRemover { get; }
        public DeviceRenamer DeviceRenamer { get; }
        public DeviceCloner DeviceCloner { get; }
        public ObservableCollection<RecentFile> RecentFiles => App.SettingsManager.Settings.RecentFiles;

        /// <summary>
        /// The file goes first, once; the list keeps the last ten.
        /// </summary>
        private void AddRecentFile(string fullPath)
        {
            RecentFiles.Where(file => string.Compare(file.FullPath, fullPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                       .ToList()
                       .ForEach(file => RecentFiles.Remove(file));
            RecentFiles.Insert(0, new RecentFile { FullPath = fullPath });
            while (RecentFiles.Count > 10)
                RecentFiles.RemoveAt(RecentFiles.Count - 1);
        }

        /// <summary>
        /// A recent database that is gone leaves the list; another is opened as File → Open
        /// Database opens one.
        /// </summary>
        private async void OpenRecentFiles_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var file = (RecentFile)e.Parameter;
            if (!File.Exists(file.FullPath))
            {
                RecentFiles.Remove(file);
                MessageBox.Show(string.Format(LAN.FILE_DOES_NOT_EXIST, file.FullPath), LAN.ESI_IMPORT_TOOL);
                return;
            }
            await DBLoader.OpenDB(file.FullPath);
        }

        private void About_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MessageBox.Show(this, LAN.ESI_IMPORT_TOOL + Environment.NewLine + LAN.VERSION + " " + Assembly.GetExecutingAssembly().GetName().Version,
                LAN.ESI_IMPORT_TOOL);
        }

        /// <summary>
        /// Opens the product's help home page.
        /// </summary>
        private void Website_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HtmlViewer.OpenHtmlPage(DocumentLinks.OFFLINE_HELP_ROOT_HTML, DocumentLinks.OFFLINE_HELP_ROOT_HTML, new DefaultKMessageBoxService());
        }

        /// <summary>
        /// The progress window disables the main window while it is shown.
        /// </summary>
        public void SetDisable(bool value)
        {
            IsEnabled = !value;
        }

        private void BindCommand(RoutedCommand routedCommand, ICommand command)
        {
            CommandBindings.Add(new CommandBinding(routedCommand,
                (s, e) => command.Execute(null),
                (s, e) => e.CanExecute = command.CanExecute(null)));
        }

        /// <summary>
        /// Files named on the command line are added as ESI files.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var app = Application.Current as App;
            if (app != null && app.AutoLoadAtStartup)
                await DeviceAdder.AddFromESIWithDialog(app.StartupFiles);
        }

        /// <summary>
        /// A device or revision node selects its device, a module node its module, any other node
        /// only its vendor.
        /// </summary>
        private void InstalledTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tag = (e.NewValue as TreeViewItem)?.Tag as TreeViewItemTag;
            if (tag == null)
            {
                Selection.CurrentDevice = null;
                Selection.CurrentModule = null;
                return;
            }
            switch (tag.Item)
            {
                case DeviceType device:
                    Selection.SelectDevice(tag.VendorId, device);
                    break;
                case ModuleType module:
                    Selection.SelectModule(tag.VendorId, module);
                    break;
                default:
                    Selection.SelectVendor(tag.VendorId);
                    break;
            }
        }

        /// <summary>
        /// Each device selection builds its editors anew over the device.
        /// </summary>
        private void ShowSelection()
        {
            try
            {
                switch (Selection.Target)
                {
                    case SelectedTarget.Device:
                        var device = Selection.CurrentDevice;
                        var editors = new DeviceModelVMsCompositionRoot(device, device.KS, Selection.CurrentVendor, _dictionaryCache);
                        _settingsUI.ShowDevice(editors.ProcessDataVM, editors.PropertiesVM, editors.CoeVM);
                        break;
                    case SelectedTarget.Module:
                        ModuleSelection.UpdateSettingsUiByModule(_settingsUI, Selection.CurrentModule);
                        break;
                    default:
                        _settingsUI.HideAllTabs();
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToString());
                _settingsUI.HideAllTabs();
                MessageBox.Show(exception.Message, LAN.ESI_IMPORT_TOOL);
            }
        }

        private void TreeSearch_OnSearch(object sender, RoutedEventArgs e)
        {
            _treeBuilder.ApplySearchFilter((e as SearchEventArgs)?.SearchText);
        }

        private void Details_Click(object sender, RoutedEventArgs e)
        {
            if (Selection.CurrentDevice != null)
                _detailsDialogService.ShowDeviceDetails(Selection.CurrentVendor, Selection.CurrentDevice);
            else if (Selection.CurrentModule != null)
                _detailsDialogService.ShowModuleDetails(Selection.CurrentVendor, Selection.CurrentModule);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
