using System;
using System.IO;
using RennoLix.KINGSTAR.TuningCore;

namespace RennoLix.Tests
{
    /// <summary>
    /// The camps of offline I/O modules, as the program's IoCampFactory makes them but without their view model (IoVM),
    /// whose base declares WPF types that Mono does not load.
    /// </summary>
    public sealed class OfflineIoCampFactory : IIoCampFactory
    {
        private readonly AlFramework _alFramework;
        private readonly IModules _modules;
        private readonly IConfigToolSettings _settings;

        public OfflineIoCampFactory(AlFramework alFramework, IModules modules, IConfigToolSettings settings)
        {
            _alFramework = alFramework;
            _modules = modules;
            _settings = settings;
        }

        public IoCamp CreateCampForOfflineIO(string customName, int index, int alias, uint vendorId, uint productCode, uint revision,
            uint serialNumber, string name, bool simulation)
        {
            var io = new IoModel(new OfflineIO(vendorId, productCode, revision, serialNumber, index, alias, name, simulation));
            var config = new IoConfig(customName, io, io, new ModuleConfigValidatorFactory(_modules), _settings);
            return new IoCamp(io, config, null, new IoUI(config), null, null, new IoVarManager(_alFramework, _modules, config))
            {
                Disposer = new MemoryStream()
            };
        }

        public IoCamp CreateCampForOnlineIO(IIoModel io) => throw new NotSupportedException();
    }
}
