/*
 * Builds the application's single SimpleInjector container, exposed as Ioc, and fills it with
 * registrations. Register runs once per process and does nothing in design mode. It sets the
 * default lifestyles and switches off auto-verification. It then registers interface/class pairs
 * found by naming convention in two assemblies and adds the conditional IDiffState registrations.
 * After that it allows overriding, so the scoped, singleton and final explicit registrations can
 * replace earlier ones for the same service. The helper registrars reach the container through
 * CompositionRoot.Ioc, so they only work when called from inside Register, after these options are
 * set.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.KINGSTAR.TuningCore;
using GalaSoft.MvvmLight;
using log4net;
using SimpleInjector;
using System.Reflection;

namespace KsTuning
{
    //簡易化のため、完全に同一のモジュールからアセンブリごと公開していることを前提にしている。
    public static class CompositionRoot
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Lets tests rebuild everything: the old container is disposed before being replaced, and
        /// the flag is cleared so the next Register call repeats the whole sequence on the fresh
        /// container.
        /// </summary>
        public static void ResetContainerForUnitTest()
        {
            Ioc.Dispose();
            Ioc = new Container();

            _isRegisterd = false;
        }

        /// <summary>
        /// Set to true at the start of Register, before any registration work, so every later call
        /// returns at once.
        /// </summary>
        private static bool _isRegisterd = false;

        /// <summary>
        /// 全てのモジュールから<see cref="Ioc"/>を使い、型情報を登録を行います。
        /// </summary>
        public static void Register(bool isAxelOffline)
        {
            // In the designer, Register returns without setting _isRegisterd, so the container
            // stays empty.
            if (ViewModelBase.IsInDesignModeStatic)
                return;

            if (_isRegisterd)
                return;

            _isRegisterd = true;

            // Each later registration that passes no lifestyle becomes a singleton, so
            // Register<T>() in the helper registrars yields one shared instance per container.
            Ioc.Options.DefaultLifestyle = Lifestyle.Singleton;
            // Registrations made with Lifestyle.Scoped, such as the AxisUI and IoUI IDiffState
            // entries, resolve within an async scope.
            Ioc.Options.DefaultScopedLifestyle = new SimpleInjector.Lifestyles.AsyncScopedLifestyle();

            /// SimpleInjectorの起動時注入内容確認をfalseに変更
            /// 前提としてIODowload等のIDisposeを継承したクラスのインスタンスに対して、GCがシンボルを破棄するタイミングでSimpleInjectorがインスタンスエラーとして
            /// 破棄終了したインスタンスを参照しに行き、予期せぬエラーが発生するため、<see cref="Ioc.Options.EnableAutoVerification"/>を無効に変更した。
            /// （起動時にインスタンスの依存性チェック段階でGCが走って、「cannot access a disposed object」エラー発生してた）
            /// 副作用として、アプリケーション起動時のバリデーション機能を失いますが、問題はIODowload等の利用を開いた時点で起動時相同のエラーが発生するため、
            /// 機能的に問題ないと踏んでこの設計としました(252140014)
            Ioc.Options.EnableAutoVerification = false;

            // The App assembly is scanned before TuningCore. Overriding is still disallowed at
            // this point, so registering the same interface twice during these scans would throw.
            AutoRegisterIAtoA(typeof(Locator).Assembly); //APP
            AutoRegisterIAtoA(typeof(RennoLix.KINGSTAR.TuningCore.IAxisModel).Assembly); //TuningCore sounrce code
            ConditionalRegister.RegisterConditional();

            //条件付き属性があるタイプが上書きされてしまうので、許可を変更している
            Ioc.Options.AllowOverridingRegistrations = true;

            {//スコープをもつインスタンスの登録処理
                // From here on, overriding is allowed. A service registered again by the
                // scoped-device or singleton registrars replaces the previous registration instead
                // of causing an error.
                ScopeDeviceRegister.RegisterScopedDevice();
            }

            //シングルトン登録処理
            {
                
                SingletonRegister.RegisterSingletons(isAxelOffline);
            }

            // Registered last, so it wins over any earlier registration of
            // IOpcUaConnectionDialogService.
            Ioc.Register<IOpcUaConnectionDialogService, OpcUaConnectionDialogService>(Lifestyle.Singleton);
        }

        /// <summary>
        /// Takes the convention pairs from OneToOneImplFinder and skips the listed implementations.
        /// Several of these, for example DBRepository, DBUsageRecorder, SubsystemModel and
        /// SubsystemFactory, are registered elsewhere through factory lambdas.
        /// TuningProgressDialogService is registered as transient and every other pair as a
        /// singleton.
        /// </summary>
        private static void AutoRegisterIAtoA(Assembly assembly)
        {
            var containers = OneToOneImplFinder.GetOneToOneInterfaceToImpl(assembly);

            foreach (var container in containers)
            {
                //以下のクラス・インターフェイスは登録しない。
                if (container.Implementation == typeof(ModbusSlaveVar)
                    || container.Implementation == typeof(AxisConfig)
                    || container.Implementation == typeof(IoConfig)
                    || container.Implementation == typeof(ModuleConfig)
                    || container.Implementation == typeof(SubsystemModel)
                    || container.Implementation == typeof(TuningMoveExecutor)
                    || container.Implementation == typeof(DBRepository)
                    || container.Implementation == typeof(DBUsageRecorder)
                    || container.Implementation == typeof(AxisModel)
                    || container.Implementation == typeof(IoModel)
                    || container.Implementation == typeof(SubsystemFactory)
                    || container.Implementation == typeof(ConfigToolSettings)
                    )
                    continue;

                if (container.Implementation == typeof(TuningProgressDialogService))
                {
                    // Transient means each resolve creates a new dialog service rather than
                    // reusing one instance.
                    Ioc.Register(container.Interface, container.Implementation, Lifestyle.Transient);
                    _logger.Debug($"Auto register: {container.Interface} to {container.Implementation} as Transient");
                }
                else
                {
                    Ioc.Register(container.Interface, container.Implementation, Lifestyle.Singleton);
                    _logger.Debug($"Auto register: {container.Interface} to {container.Implementation} as Singleton");
                }
            }
        }

        /// <summary>
        /// Only ResetContainerForUnitTest replaces this instance, which is why the registrars read
        /// it through a property each time.
        /// </summary>
        public static Container Ioc { get; private set; } = new Container();
    }
}
