/*
 * Builds IoCamp instances for IO modules, either from identity data for a module that is not
 * connected or from an existing IO model. Both paths create an IoConfig with a variable name, then
 * share buildCampInternal. That method creates the UI state and view models and passes them, with
 * the optional variable manager, to IoCamp.
 */
using RennoLix.KINGSTAR.TuningCore;
namespace KsTuning
{
    public class IoCampBuilder : IIoCampBuilder
    {
        private ISlaves _slaves;
        private ISdoFactory _sdoFactory;
        private ITuningEsiParser _esiParser;

        public IoCampBuilder(ISlaves slaves, ISdoFactory sdoFactory, ITuningEsiParser esiParser)
        {
            _slaves = slaves;
            _sdoFactory = sdoFactory;
            _esiParser = esiParser;
        }


        public IoCamp BuildCampForOfflineIO(string customName, int index, uint vendorId, uint productCode, uint revision, uint serialNumber, string name)
        {
            var io = new IoModel(new OfflineIO(vendorId, productCode, revision, serialNumber, index, name));
            // The same IoModel instance is passed to IoConfig in two parameter positions.
            var config = new IoConfig(customName, io, io, new ModuleConfigValidatorFactory(_slaves));

            return buildCampInternal(io, config);
        }

        public IoCamp BuildCampForOnlineIO(IIoModel io)
        {
            // As for axes, the module's name is made into a valid variable name. Each candidate is
            // checked against every name returned by _slaves.GetAllVarNames().
            var config = new IoConfig(VarNameHelper.ToValidVariableName(io.Name, nameToCheck => VarNameValidator.ValidateNewNameForVariable(nameToCheck, excluedIModuleObj: null, excludedVariables: _slaves.GetAllVarNames()).IsValid),
                io, io, new ModuleConfigValidatorFactory(_slaves));

            return buildCampInternal(io, config);
        }

        private IoCamp buildCampInternal(IIoModel io, IoConfig config)
        {
            // The variable manager is created only when AppConfig.IsAxelOffline is true; otherwise
            // the camp receives null for IoVarManager.
            var ioVarManager = AppConfig.IsAxelOffline ? 
                       new RennoTo.IoVarManager(RennoTo.RennoToLocator.AlFramework, _slaves, RennoTo.RennoToLocator.RennoToData, config) : null;

            // One IoUI instance is shared by the camp and its IoUploadVM.
            var ioUI = new IoUI(config);
            return new IoCamp(io, config, new IoVM(io, config), ioUI, new InputOutputVM(io, config, _slaves), new SdoVM(io, config, _sdoFactory, _esiParser), ioVarManager, new IoUploadVM(config, ioUI));
        }
    }
}
