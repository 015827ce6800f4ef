/*
 * Static service locator for the RennoTo controls. Each property resolves its type from the
 * SimpleInjector container in CompositionRoot.Ioc on every read, and the static constructor
 * registers that container only in offline mode. Whether a read returns a shared or a new instance
 * depends on the lifestyle the type was registered with.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.TuningCore.LogicLab;
using SimpleInjector;

namespace KsTuning.RennoTo
{
    public static class RennoToLocator
    {
        //Configure the container on can load.
        static RennoToLocator()
        {
            // The static constructor runs once, before the first access to any member, for example
            // when AfIoView reads AlFramework and IoVarFactory. Only when AppConfig.IsAxelOffline
            // is true are the configuration read and the composition root registered. Otherwise
            // the container is used as CompositionRoot already holds it.
            if (AppConfig.IsAxelOffline)
            {
                // The configuration is read before Register, which receives the offline flag.
                AppConfigHelper.ReadConfiguration();
                CompositionRoot.Register(AppConfig.IsAxelOffline);
            }
        }

        /// <summary>
        /// Reads CompositionRoot.Ioc again on each access instead of caching it, so the properties
        /// use whatever container it holds at that time.
        /// </summary>
        private static Container _ioc
        {
            get
            {
                return CompositionRoot.Ioc;
            }
        }


        public static AlFramework AlFramework
        {
            get
            {
                // GetInstance throws an ActivationException when the type cannot be resolved, for
                // example when no registration was made for it.
                return _ioc.GetInstance<AlFramework>();
            }
        }

        public static IStProcessor StProcessor
        {
            get
            {
                return _ioc.GetInstance<IStProcessor>();
            }
        }

        /// <summary>
        /// Each read calls GetInstance again, so with a transient registration two reads return two
        /// different view models. Keep the returned reference when the same instance is needed.
        /// </summary>
        public static ScanBusVM ScanBusVM
        {
            get { return _ioc.GetInstance<ScanBusVM>(); }
        }

        public static AddSlaveWizardVM AddSlaveWizardVM
        {
            get { return _ioc.GetInstance<AddSlaveWizardVM>(); }
        }

        public static SelectSlaveVM SelectSlaveVM
        {
            get { return _ioc.GetInstance<SelectSlaveVM>(); }
        }

        public static MatchingVM MatchingVM
        {
            get { return _ioc.GetInstance<MatchingVM>(); }
        }

        public static ConfigSlaveVM ConfigSlaveVM
        {
            get { return _ioc.GetInstance<ConfigSlaveVM>(); }
        }

        public static PairSaver PairSaver
        {
            get { return _ioc.GetInstance<PairSaver>(); }
        }

        public static IKLabSlavesConfigChangeHandler SlavesConfigChangeHandler
        {
            get
            {
                return _ioc.GetInstance<IKLabSlavesConfigChangeHandler>();
            }
        }

        public static IKLabSubsystemConfigChangeHandler SubsystemConfigChangeHandler
        {
            get
            {
                return _ioc.GetInstance<IKLabSubsystemConfigChangeHandler>();
            }
        }

        public static IKLabModbusSlaveVarChangeHandler ModbusSlaveVarChangeHandler
        {
            get
            {
                return _ioc.GetInstance<IKLabModbusSlaveVarChangeHandler>();
            }
        }

        public static IModbusSlaveVarLoader ModbusSlaveVarLoader
        {
            get
            {
                return _ioc.GetInstance<IModbusSlaveVarLoader>();
            }
        }

        public static ModbusSlaveVM ModbusSlaveVM
        {
            get { return _ioc.GetInstance<ModbusSlaveVM>(); }
        }

        public static IModbusSlaveVariableRepository ModbusSlaveVariableRepository
        {
            get
            {
                return _ioc.GetInstance<IModbusSlaveVariableRepository>();
            }
        }

        public static IModbusSlaveSyncHelper ModbusSlaveSyncHelper
        {
            get
            {
                return _ioc.GetInstance<IModbusSlaveSyncHelper>();
            }
        }

        public static ILogicLabProjectInitializer LogicLabProjectInitializer
        {
            get { return _ioc.GetInstance<ILogicLabProjectInitializer>(); }
        }

        public static IApplicationDatablockArranger ApplicationDatablockArranger
        {
            get
            {
                return _ioc.GetInstance<IApplicationDatablockArranger>();
            }
            
        }

        public static IVarNameRefactorFactory VarNameRefactorFactory
        {
            get
            {
                return _ioc.GetInstance<IVarNameRefactorFactory>();
            }
        }

        public static ICamTableDataSerializer CamTableDataSerializer
        {
            get { return _ioc.GetInstance<ICamTableDataSerializer>(); }
        }

        public static ICamTableDataTransfer CamTableDataTransfer
        {
            get { return _ioc.GetInstance<ICamTableDataTransfer>(); }
        }

        public static IIoVarFactory IoVarFactory
        {
            // AfIoView passes this factory to AfIoVM when it builds the I/O view.
            get { return _ioc.GetInstance<IIoVarFactory>(); }
        }
    }
}
