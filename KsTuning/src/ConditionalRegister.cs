/*
 * Registers five IDiffState implementations and picks one by the concrete class that is asking for
 * IDiffState. AxisUI and IoUI use the scoped lifestyle. AxesUI, IoModulesUI and SubsystemUI take
 * the container's default singleton lifestyle. A consumer that matches none of the predicates
 * cannot get an IDiffState. SimpleInjector also rejects a request that more than one predicate
 * matches, so each consumer type must appear in only one predicate.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using SimpleInjector;

namespace KsTuning
{
    public static class ConditionalRegister
    {
        /// <summary>
        /// Evaluated on every access, so after a test reset it refers to the new container.
        /// </summary>
        static Container _ioc => CompositionRoot.Ioc;

        public static void RegisterConditional()
        {
            //条件付きインスタンス注入
            _ioc.RegisterConditional<IDiffState, AxisUI>(Lifestyle.Scoped,
                    c => c.Consumer.ImplementationType == typeof(AxisDownloader) ||
                    c.Consumer.ImplementationType == typeof(AxisDownloadUploadVM));
            // For example, IoDownloader or IoDownloadUploadVM receives the IoUI for the current
            // scope, while AxisDownloader receives AxisUI.
            _ioc.RegisterConditional<IDiffState, IoUI>(Lifestyle.Scoped,
                    c => c.Consumer.ImplementationType == typeof(IoDownloader) ||
                    c.Consumer.ImplementationType == typeof(IoDownloadUploadVM));
            // No lifestyle is passed, so the default singleton set in CompositionRoot applies and
            // every AxesDownloadUploadVM shares one AxesUI.
            _ioc.RegisterConditional<IDiffState, AxesUI>(
                    c => c.Consumer.ImplementationType == typeof(AxesDownloadUploadVM));
            _ioc.RegisterConditional<IDiffState, IoModulesUI>(
                    c => c.Consumer.ImplementationType == typeof(IoModulesDownloadUploadVM));
            _ioc.RegisterConditional<IDiffState, SubsystemUI>(
                    c => c.Consumer.ImplementationType == typeof(SubsystemDownloadUploadVM));
        }

    }
}
