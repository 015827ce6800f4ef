/*
 * Builds the rename helper for a module config or cam profile, resolving each dependency from
 * CompositionRoot.Ioc at call time. Axis configs get an AxisNameRefactor. IO configs get an
 * IoNameRefactor bound to the matching module's IoVarManager, and any other config type throws
 * NotSupportedException.
 */
using System.Linq;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.TuningCore.LogicLab;

namespace KsTuning.RennoTo
{
    public class VarNameRefactorFactory : IVarNameRefactorFactory
    {
        /// <summary>
        /// Reads CompositionRoot.Ioc on every access instead of caching the container.
        /// </summary>
        private SimpleInjector.Container _ioc => CompositionRoot.Ioc;

        public VarNameRefactorBase Create(IModuleConfig moduleConfig)
        {
            VarNameRefactorBase retVal;
            // The axis check comes first, so a config implementing both IAxisConfig and IIoConfig
            // gets an AxisNameRefactor.
            if (moduleConfig is IAxisConfig axisConfig)
            {
                retVal = new AxisNameRefactor(axisConfig,
                _ioc.GetInstance<AlFramework>(),
                _ioc.GetInstance<IModules>(),
                _ioc.GetInstance<IStProcessor>(),
                _ioc.GetInstance<IKMessageBoxService>());
            }
            else if (moduleConfig is IIoConfig ioConfig)
            {
                // The IoVarManager comes from the single IO module whose Index equals
                // IndexConfigVal. Single throws if no module or several modules match.
                retVal = new IoNameRefactor(ioConfig,
                    _ioc.GetInstance<AlFramework>(),
                    _ioc.GetInstance<IModules>(),
                    _ioc.GetInstance<IStProcessor>(),
                    _ioc.GetInstance<IModules>().IoModules.Single(a => a.Index == moduleConfig.IndexConfigVal).IoVarManager,
                    _ioc.GetInstance<IIoVarFactory>(),
                    _ioc.GetInstance<IKMessageBoxService>());
            }
            else
            {
                throw new System.NotSupportedException();
            }

            return retVal;
        }

        public VarNameRefactorBase Create(ICamProfile camProfile)
        {
            // Cam profiles need no module lookup, only the cam object repository along with the
            // shared services.
            return new CamTableNameRefactor(camProfile,
                _ioc.GetInstance<AlFramework>(),
                _ioc.GetInstance<IStProcessor>(),
                _ioc.GetInstance<ICamObjectRepository>(),
                _ioc.GetInstance<IKMessageBoxService>());
        }
    }
}
