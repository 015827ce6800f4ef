/*
 * Each test instance makes a temporary folder and initialises an AlFramework over a LogicLab
 * project in it. It then builds a ModulesAdder whose offline I/O modules go into one Modules list,
 * which both the name validator and the validator factory read. Dispose removes the folder.
 */
using System;
using System.IO;
using KsLanguage;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// The checks of a module's settings as the user types them (ModuleConfigValidator), made by
    /// ModuleConfigValidatorFactory for each module config, on a project with offline I/O modules.
    /// </summary>
    public class ModuleConfigValidatorTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "module-validator-tests-" + Guid.NewGuid().ToString("N"));
        private readonly AlFramework _alFramework = new AlFramework();
        private readonly Modules _modules = new Modules();
        private readonly ModulesAdder _modulesAdder;

        public ModuleConfigValidatorTests()
        {
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
            Directory.CreateDirectory(_dir);
            _alFramework.Initialize(new global::LogicLab.Automation(Path.Combine(_dir, "machine.ppjs"), Path.Combine(_dir, "device")));

            var nameValidator = new VariableNameValidator(new LogicLabGlobalVariableNameChecker(_alFramework), _modules);
            _modulesAdder = new ModulesAdder(_modules, _modules, nameValidator, null, new OfflineIoCampFactory(_alFramework, _modules, new ConfigToolSettings()));
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void OneFactoryGivesASecondModuleAValidatorThatLeavesItsOwnIndexFree()
        {
            // The first module added takes index 0 and the second index 1, as the assertions below
            // rely on.
            var first = _modulesAdder.AddOfflineIO(0x2, 0x3ec3052, 0x110000, 21, "EL1008", false, "Inputs");
            var second = _modulesAdder.AddOfflineIO(0x2, 0x7d83052, 0x110000, 22, "EL2008", false, "Outputs");
            var factory = new ModuleConfigValidatorFactory(_modules);

            // This Create call comes before the one under test, so one factory has made validators
            // for both configs; its result is not used.
            factory.Create(first.IoConfig);
            var validator = factory.Create(second.IoConfig);

            // The second module keeps index 1; index 0 is the first module's.
            Assert.Null(validator.Validate_Index("1"));
            // Validate_Index gives null for an accepted value and an error for a taken one.
            Assert.NotNull(validator.Validate_Index("0"));
        }

        private class ConfigToolSettings : IConfigToolSettings
        {
            public bool IsAliasSupportEnabledProcessCache { get; set; }
            public bool IsSaveAndRestorePositionOffsetEnabledProcessCache { get; set; }
        }
    }
}
