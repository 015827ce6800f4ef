/*
 * Builds an IoCamp for one I/O module, described either by offline identity values or by a live
 * IIoModel, in the same way as the axis factory. Each path creates an IoConfig and then calls
 * CreateCampInternal. That method takes the same static lock used for axes and places the module
 * and config into ModuleCampDependencies while the camp and its UI view models are resolved. It
 * then gives the camp a newly begun async scope as its Disposer.
 */
using RennoLix.KINGSTAR.TuningCore;
using SimpleInjector;
using SimpleInjector.Lifestyles;

namespace KsTuning
{
    public class IoCampFactory : IIoCampFactory
    {
        private readonly ModuleCampDependencies _moduleCampDependencies;
        private readonly Container _ioc;

        public IoCampFactory(ModuleCampDependencies moduleCampDependencies)
        {
            _moduleCampDependencies = moduleCampDependencies;
            _ioc = CompositionRoot.Ioc;
        }

        public IoCamp CreateCampForOfflineIO(string customName, int index, int alias, uint vendorId, uint productCode, uint revision,
            uint serialNumber, string name, bool simulation)
        {
            var offlineInput = new OfflineIO(vendorId, productCode, revision, serialNumber, index, alias, name, simulation);
            var io = new IoModel(offlineInput);
            // The model fills two IoConfig parameters; unlike the offline axis path, no default
            // values are applied afterwards, and IoModel is built without an IApi.
            var inputConfig = new IoConfig(customName, io, io,
                new ModuleConfigValidatorFactory(_ioc.GetInstance<IModules>()),
                _ioc.GetInstance<IConfigToolSettings>());

            return CreateCampInternal(io, inputConfig);
        }

        public IoCamp CreateCampForOnlineIO(IIoModel io)
        {
            var modules = _ioc.GetInstance<IModules>();

            // The module name is made into a valid variable name using the same validator
            // predicate as for axes.
            var config = new IoConfig(VarNameHelper.ToValidVariableName(io.Name,
                    a => _ioc.GetInstance<IVariableNameValidator>().ValidateNewName(a, null).IsValid),
                io, io,
                new ModuleConfigValidatorFactory(modules),
                _ioc.GetInstance<IConfigToolSettings>());

            return CreateCampInternal(io, config);
        }


        private IoCamp CreateCampInternal(IIoModel io, IoConfig config)
        {
            // This is the same lock object AxisCampFactory uses, so axis and I/O camp creation
            // never run at the same time.
            lock (ScopeDeviceRegister.ModuleCampDependenciesLock)
            {
                using (_moduleCampDependencies.SetDependencies(io, config))
                {
                    // The scope outlives this method because it is stored on camp.Disposer rather
                    // than disposed here.
                    var scope = AsyncScopedLifestyle.BeginScope(_ioc);

                    var camp = _ioc.GetInstance<IoCamp>();
                    camp.UiVMs = _ioc.GetInstance<IIoUiVMsFactory>().BuildUiVMs();
                    camp.Disposer = scope;

                    return camp;
                }
            }
        }
    }
}
