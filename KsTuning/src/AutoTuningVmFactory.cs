/*
 * Builds an auto-tuning view model for the given control mode and resolves every other constructor
 * argument from the shared container on each call. The view model therefore gets whatever
 * instances the container's registrations hand out, not ones kept by this factory.
 */
using KScope;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using SimpleInjector;

namespace KsTuning
{
    public class AutoTuningVmFactory : IAutoTuningVmFactory
    {
        public AutoTuningVM Create(AutoTuneControlMode controlMode)
        {
            var container = CompositionRoot.Ioc;
            return new AutoTuningVM(controlMode, 
                container.GetInstance<IAxisModel>()                     ,
                container.GetInstance<IAxisConfig>()                    ,
                container.GetInstance<ITuningProgressDialogService>()   ,
                container.GetInstance<IAutoTunerFactory>()              , 
                container.GetInstance<IScopeVM>()                       ,
                container.GetInstance<IWindow>()                        ,
                container.GetInstance<IKMessageBoxService>()            , 
                container.GetInstance<IAxisDownloader>()                ,
                container.GetInstance<IAskForDownloadForActionService>());
        }
    }
}
