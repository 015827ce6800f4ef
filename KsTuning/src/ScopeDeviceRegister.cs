/*
 * Registers the module-tuning object graph with the SimpleInjector container from
 * CompositionRoot.Ioc, almost all of it with the scoped lifestyle, so each scope gets its own set
 * of objects. Model and config services resolve through delegates that read one static
 * ModuleCampDependencies, so a caller stores an axis or IO pair there before resolving in a scope,
 * and that scope then keeps the resolved instance. RegisterScopedDevice has to run before anything
 * is resolved, because SimpleInjector locks its registrations on first resolution.
 */
namespace KsTuning {
    using System;

    using RennoLix.KINGSTAR.TuningCore;

    using SimpleInjector;

    public static class ScopeDeviceRegister {
        private static readonly ModuleCampDependencies _moduleCampDependencies = new ModuleCampDependencies();
        public static readonly object ModuleCampDependenciesLock = new object();

        private static SimpleInjector.Container _ioc => CompositionRoot.Ioc;

        public static void RegisterScopedDevice() {
            // The holder is registered with the default lifestyle, but the delegate always returns
            // the same static object, so every resolution shares it.
            _ioc.Register(() => _moduleCampDependencies);

            ScopedRegister<IModuleModel>(() => _moduleCampDependencies.Module);
            ScopedRegister<IModuleConfig>(() => _moduleCampDependencies.ModuleConfig);
            ScopedRegister<ResponseTestingVMDependencies>();
            ScopedRegister<AxisTuningVmDependencies>();

            RegisterAxis();
            RegisterIO();
        }

        private static void RegisterAxis() {

            // Follows the same delegate pattern as the module pair above, reading the axis slot of
            // the shared holder.
            ScopedRegister<IAxisModel>(() => _moduleCampDependencies.Axis);
            ScopedRegister<IAxisConfig>(() => _moduleCampDependencies.AxisConfig);

            ScopedRegister<IAxisUiVMsFactory, AxisUiVMsFactory>();
            ScopedRegister<AxisUiVMs>();
            ScopedRegister<AxisCamp>();
            ScopedRegister<AxisUI>();
            ScopedRegister<IAxisDownloader, AxisDownloader>();
            ScopedRegister<IAxisUiControlModeManager, AxisUiControlModeManager>();
            ScopedRegister<IAxisDownloadUploadVM, AxisDownloadUploadVM>();
            ScopedRegister<IAxisVM, AxisVM>();

            // These sub-UIs are taken from the scoped AxisUI instead of being constructed, so
            // within a scope they are the objects that AxisUI already holds.
            ScopedRegister(() => _ioc.GetInstance<AxisUI>().AxisConfigurationUI);
            ScopedRegister(() => _ioc.GetInstance<AxisConfigurationUI>().FeedbackUI);
            ScopedRegister(() => _ioc.GetInstance<AxisConfigurationUI>().SafetyUI);
            ScopedRegister(() => _ioc.GetInstance<AxisConfigurationUI>().HomingUI);
            ScopedRegister(() => _ioc.GetInstance<AxisConfigurationUI>().MotionUI);

            // SkipUpdateScopeWhenTuning picks the IScopeVM implementation: TestScopeVM when true
            // and KScope.ScopeVM when false. The two conditions are exclusive, so IScopeVM is
            // registered exactly once, while KScope.ScopeVM is registered either way.
            if (AppConfig.SkipUpdateScopeWhenTuning) {
                ScopedRegister<TestScopeVM>();
                ScopedRegister<KScope.IScopeVM>(() => _ioc.GetInstance<TestScopeVM>());
            }


            ScopedRegister<KScope.ScopeVM>();
            if (!AppConfig.SkipUpdateScopeWhenTuning) {
                ScopedRegister<KScope.IScopeVM>(() => _ioc.GetInstance<KScope.ScopeVM>());
            }

            ScopedRegister(() => _ioc.GetInstance<AxisUI>().TuningUI);

            ScopedRegister<HomingVM>();
            ScopedRegister<FeedbackVM>();
            ScopedRegister<SafetyVM>();
            ScopedRegister<MotionVM>();
            ScopedRegister<PosTuningVM>();
            ScopedRegister<TorTuningVM>();
            ScopedRegister<VelTuningVM>();
            ScopedRegister<AxisTestingVM>();
            ScopedRegister<AxisStatusVM>();
            ScopedRegister<SdoVM>();
            ScopedRegister<AxisIoVM>();
        }

        private static void RegisterIO() {

            ScopedRegister<IIoModel>(() => _moduleCampDependencies.IO);
            ScopedRegister<IIoConfig>(() => _moduleCampDependencies.IoConfig);

            ScopedRegister<IIoUiVMsFactory, IoUiVMsFactory>();
            ScopedRegister<IoUiVMs>();
            ScopedRegister<IoCamp>();
            ScopedRegister<IoUI>();
            ScopedRegister<IIoDownloader, IoDownloader>();
            ScopedRegister<IoVM>();
            ScopedRegister<IIoDownloadUploadVM, IoDownloadUploadVM>();
            ScopedRegister<IoVarManager>();
            ScopedRegister<InputOutputVM>();
        }

        /// <summary>
        /// The three helpers cover concrete types, service-to-implementation mappings and factory
        /// delegates, all with Lifestyle.Scoped.
        /// </summary>
        private static void ScopedRegister<TConcrete>() where TConcrete : class {
            _ioc.Register<TConcrete>(Lifestyle.Scoped);
        }

        private static void ScopedRegister<TService, TImplementation>() where TService : class
                                                                        where TImplementation : class, TService {
            _ioc.Register<TService, TImplementation>(Lifestyle.Scoped);
        }

        private static void ScopedRegister<TService>(Func<TService> instanceCreator) where TService : class {
            _ioc.Register<TService>(instanceCreator, Lifestyle.Scoped);
        }
    }
}
