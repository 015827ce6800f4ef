/*
 * Builds an AxisCamp for one axis, described either by offline identity values or by a live
 * IAxisModel. Each path pairs the axis with a new AxisConfig and then calls CreateCampInternal.
 * That method holds a static lock while the axis and config are placed into
 * ModuleCampDependencies. Inside that block it resolves the camp and its UI view models from the
 * shared SimpleInjector container, and gives the camp a newly begun async scope as its Disposer.
 */
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.TuningCore;
using SimpleInjector;
using SimpleInjector.Lifestyles;

namespace KsTuning
{
    public class AxisCampFactory : IAxisCampFactory
    {
        private readonly Container _ioc;
        private readonly ModuleCampDependencies _moduleCampDependencies;

        public AxisCampFactory(ModuleCampDependencies moduleCampDependencies)
        {
            _moduleCampDependencies = moduleCampDependencies;
            // The container comes from the static CompositionRoot, not from the constructor, so
            // every instance of this factory resolves from the same container.
            _ioc = CompositionRoot.Ioc;
        }

        public AxisCamp CreateCampForOfflineAxis(string customName, int index, int alias, uint vendorId, uint productCode, uint revision,
            uint serialNumber, string name, bool simulation, uint? resolution = null)
        {
            var offlineAxis = new OfflineAxis(vendorId, productCode, revision, serialNumber, index, alias, name, resolution, simulation);
            var axis = new AxisModel(offlineAxis, _ioc.GetInstance<IApi>());
            var axisConfig = new AxisConfig(customName, axis,
                new AxisConfigValidatorFactory(),
                new ModuleConfigValidatorFactory(_ioc.GetInstance<IModules>()), _ioc.GetInstance<IConfigToolSettings>());
            // Only the offline path resets the config to defaults; the online path keeps whatever
            // state AxisConfig's constructor leaves.
            axisConfig.SetToDefaultValues(axis);
            return CreateCampInternal(axis, axisConfig);
        }

        public AxisCamp CreateCampForOnlineAxis(IAxisModel axis)
        {
            var modules = _ioc.GetInstance<IModules>();

            // The axis name is passed through VarNameHelper with a predicate that asks
            // IVariableNameValidator, with null as its second argument, whether a candidate name
            // is valid.
            var axisConfig = new AxisConfig(VarNameHelper.ToValidVariableName(axis.Name,
                    a => _ioc.GetInstance<IVariableNameValidator>().ValidateNewName(a, null).IsValid),
                axis,
                new AxisConfigValidatorFactory(),
                new ModuleConfigValidatorFactory(modules), _ioc.GetInstance<IConfigToolSettings>());

            return CreateCampInternal(axis, axisConfig);
        }

        private AxisCamp CreateCampInternal(IAxisModel axis, AxisConfig axisConfig)
        {
            // The static lock lets only one camp creation at a time run through SetDependencies
            // and the resolutions inside it.
            lock (ScopeDeviceRegister.ModuleCampDependenciesLock)
            {
                using (_moduleCampDependencies.SetDependencies(axis, axisConfig))
                {
                    // The scope is not disposed here: it is stored in camp.Disposer, so it stays
                    // open after this method returns, and the camp's owner must end it.
                    var scope = AsyncScopedLifestyle.BeginScope(_ioc);

                    var camp = _ioc.GetInstance<AxisCamp>();
                    camp.UiVMs = _ioc.GetInstance<IAxisUiVMsFactory>().BuildUiVMs();
                    camp.Disposer = scope;

                    return camp;
                }
            }
        }
    }
}
