/*
 * Builds the object graph for editing one device. The models that wrap the DeviceType and its
 * process data are created first, then the view models, which receive those same model instances
 * so that a change made through one view is seen by the others. The constructor must call
 * CreateModels before anything else, because every later step reads fields it sets. PdoCommonVM
 * must exist before CreateIoMappings runs, since each IoMappingVM takes it. Only ProcessDataVM,
 * PropertiesVM and CoeVM are exposed; the rest stay in private fields.
 */
using System.Windows;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{

    public class DeviceModelVMsCompositionRoot
    {
        private readonly KSDeviceInfo KSDeviceInfo;
        private readonly DeviceType Device;
        private readonly uint VendorId;
        private readonly KSProcessData ProcessData ;

        private DeviceModel DeviceModel;
        private MailboxModel MailboxModel;

        private ICoeModel CoeModel;
        private DcModel DcModel;
        private IAvailableKSEntriesModel AvailableKSEntriesModel;
        private ISmOwner SmOwner;
        private ISmExcluded SmAssignable;
        private IPdoOwner PdoOwner;

        private PdoAssigner PdoAssigner;
        private SlotsModel SlotsModel;

        private ISmAssignChangeNotifier SmAssignChangeNotifier;
        private readonly PdoCommonVM PdoCommonVM;
        private readonly IDictionaryCache DictionaryCache;

        /// <summary>
        /// DeviceModel doubles as the drive information source, so CoeModel and the entry views all
        /// react to the same IsDrive flag.
        /// </summary>
        private IIsDriveInfo IsDriveInfo => DeviceModel;

        public DeviceModelVMsCompositionRoot(DeviceType device, KSDeviceInfo kSDeviceInfo, uint vendorId, IDictionaryCache dictionaryCache)
        {
            Device = device;
            KSDeviceInfo = kSDeviceInfo;
            VendorId = vendorId;
            DictionaryCache = dictionaryCache;
            ProcessData = KSDeviceInfo.ProcessData;

            CreateModels(device, ProcessData);

            PdoCommonVM = new PdoCommonVM(CoeModel);
            // CreateIoMappings runs once per direction, giving Tx and Rx separate view models over
            // the shared models.
            ProcessDataVM = new ProcessDataVM(DeviceModel, SlotsModel, PdoCommonVM, CreateIoMappings(PdoDir.Tx), CreateIoMappings(PdoDir.Rx));

            var xmlIoxMdpSettingsVM = new MdpSettingsVM(kSDeviceInfo, SlotsModel, DeviceModel);

            PropertiesVM = new PropertiesVM(
                new CustomKsSettingsVM(KSDeviceInfo, DeviceModel),
                new BasicSettingsVM(DcModel, MailboxModel, DeviceModel),
                new AdvancedSettingsVM(kSDeviceInfo, DeviceModel, DeviceModel, SmOwner, device, xmlIoxMdpSettingsVM),
                DeviceModel, device
            );

            // One adder is shared by the dictionary view and CoeVM, so commands added from either
            // go through the same instance.
            var userInitCmdAdder = new UserInitCmdAdder(CoeModel, KSDeviceInfo);

            var dictionaryVM = new DictionaryVM( new DeviceDictionaryGetter(DictionaryCache, Device, VendorId),
                userInitCmdAdder, new AppConfig(), new DefaultKMessageBoxService());

            CoeVM = new CoeVM(CoeModel, KSDeviceInfo, userInitCmdAdder, dictionaryVM);
        }

        public ProcessDataVM ProcessDataVM { get; }

        public PropertiesVM PropertiesVM { get; }
       
        public CoeVM CoeVM { get; }

        private void CreateModels(DeviceType device, KSProcessData processData)
        {
            // Order matters here. DeviceModel comes before CoeModel and SlotsModel, which take it.
            // SmOwner comes before SmExcluded and the notifier. PdoOwner needs CoeModel and the
            // entries model, and PdoAssigner needs PdoOwner.
            DeviceModel = new DeviceModel(device);
            MailboxModel = new MailboxModel(device);

            CoeModel = new CoeModel(device, processData, DeviceModel);
            DcModel = new DcModel(device.KS);

            SmOwner = new SmOwner(device.Sm);
            // Built from device.KS.ProcessData, while CoeModel and PdoOwner get the processData
            // taken from KSDeviceInfo.
            AvailableKSEntriesModel = new AvailableKSEntriesModel(device.KS.ProcessData.AvailableKSEntries, 
                device.KS.ProcessData.AvailableKSEntriesForAllAxes);

            SlotsModel = new SlotsModel(DeviceModel, KSDeviceInfo);

            SmAssignable = new SmExcluded(SmOwner);
            SmAssignChangeNotifier = new SmAssignChangeNotifier(SmOwner);
            PdoOwner = new PdoOwner(processData, SmAssignable, CoeModel, AvailableKSEntriesModel, SmAssignChangeNotifier);

            PdoAssigner = new PdoAssigner(SmOwner, PdoOwner, SmAssignable, SmAssignChangeNotifier);
        }

        private IoMappingVM CreateIoMappings(PdoDir dir)
        {
            var variablesSummary = new VariablesSummaryVM(dir, PdoOwner, CoeModel, CreateBasicHeaderOwner(), 
                AvailableKSEntriesModel, PdoAssigner);
            // One PDO table per direction, shared by the sync manager usage, default variables,
            // both entry lists and the entries view.
            var pdoTable = new PdoTableVM(dir, CoeModel, SmOwner, PdoOwner, SmAssignChangeNotifier);

            var pdoSyncManager = new SmUsageVM(pdoTable, dir, SmOwner, PdoOwner, CoeModel, PdoAssigner);

            var defaultVariables = new DefaultVariablesVM(pdoTable, CreateBasicHeaderOwner());

            var availableEntriesVmCreator = new AvailableEntriesVMCreator(dir, ProcessData.AvailableKSEntries);

            // The two lists differ only in which entries of the PDO they show. A null PDO yields a
            // fresh empty collection instead of null.
            var defaultEntries = new AllEntriesVM(IsDriveInfo, dir, pdoTable, GetPdoEntryDialogVmCreator(dir),
                pdo => pdo?.DefaultEntries ?? new SmartCollection<AppliedEntry>());
            var manualEntries = new AllEntriesVM(IsDriveInfo, dir, pdoTable, GetPdoEntryDialogVmCreator(dir),
                pdo => pdo?.ManualEntries ?? new SmartCollection<AppliedEntry>());

            // Called twice above, so the variables summary and the default variables each get
            // their own header repository; as a local function it can be used before this line.
            EntryDisplayInfoProviderRepository<EntryHeaderVM> CreateBasicHeaderOwner() =>
                new EntryDisplayInfoProviderRepository<EntryHeaderVM>(dir, info => new EntryHeaderVM(info));

            var entriesView = new EntriesViewVM(dir, CoeModel, IsDriveInfo, pdoTable,
                defaultEntries, manualEntries, defaultVariables);

            return new IoMappingVM(DeviceModel, dir, PdoCommonVM, pdoTable, pdoSyncManager, variablesSummary, 
                CoeModel, ProcessData, availableEntriesVmCreator, entriesView);

        }

        private System.Func<EntryEditVM, PdoEntryDialogVM> GetPdoEntryDialogVmCreator(PdoDir dir)
        {
            // Each call creates a new dialog view model with its own dictionary getter, for the
            // direction captured here.
            return entryEdit =>
            {
                return new PdoEntryDialogVM(IsDriveInfo, entryEdit, dir, AvailableKSEntriesModel.AvailableKSEntriesForAllAxes,
                    new DeviceDictionaryGetter(DictionaryCache, Device, VendorId));
            };
        }
    }

}
