using System;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// The LogicLab plug-in's save (RennoToMainExtension.CustomBuild, its ONSAVE phase) on a project with I/O
    /// modules: its first step, ApplicationDatablockArranger, gives each module an input and an output application
    /// data block in LogicLab's project, sized from the module's lengths, and on the next save drops the blocks no
    /// module needs any more. The camp factory does what the program's container does for an offline I/O module
    /// (025's IoCampFactory), without the module's view model (a WPF type), as StScriptTests does for an axis.
    /// CustomBuild itself cannot run here: RennoToMainExtension's static constructor starts the WPF application, which Mono lacks.
    /// </summary>
    public class IoDatablockTests : IDisposable
    {
        private const int ReadWrite = 3;

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "io-db-tests-" + Guid.NewGuid().ToString("N"));
        private readonly global::LogicLab.Automation _logicLab;
        private readonly AlFramework _alFramework = new AlFramework();
        private readonly Modules _modules = new Modules();
        private readonly ModulesAdder _modulesAdder;
        private readonly ApplicationDatablockArranger _arranger;

        public IoDatablockTests()
        {
            Directory.CreateDirectory(_dir);
            _logicLab = new global::LogicLab.Automation(Path.Combine(_dir, "machine.ppjs"), Path.Combine(_dir, "device"));
            _alFramework.Initialize(_logicLab);

            var nameValidator = new VariableNameValidator(new LogicLabGlobalVariableNameChecker(_alFramework), _modules);
            _modulesAdder = new ModulesAdder(_modules, _modules, nameValidator, null, new OfflineIoCampFactory(_alFramework, _modules, new ConfigToolSettings()));
            _arranger = new ApplicationDatablockArranger(_alFramework, _modules);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void TwoSavesGiveEachIoModuleItsBlocksAndDropTheBlocksNoModuleNeedsAnyMore()
        {
            var first = _modulesAdder.AddOfflineIO(0x2, 0x3ec3052, 0x110000, 21, "EL1008", false, "Inputs");
            var second = _modulesAdder.AddOfflineIO(0x2, 0x7d83052, 0x110000, 22, "EL2008", false, "Outputs");
            first.IoConfig.InputLength.SetConfigAndInput(8);
            first.IoConfig.OutputLength.SetConfigAndInput(8);
            second.IoConfig.InputLength.SetConfigAndInput(0);
            second.IoConfig.OutputLength.SetConfigAndInput(24);

            // The first save: a module without inputs gets no input block.
            _arranger.ArrangeApplicationDatablockForIoDevices();

            Assert.Equal(new[] { 0, 1 }, _modules.IoModules.Select(a => a.Index));
            Assert.Equal(new[] { "I0:B:2", "O0:B:2", "O1:B:4" }, Blocks());
            Assert.All(_logicLab.DataBlocks.Values, b => Assert.Equal(ReadWrite, b.Mode));

            // Between the saves the first module loses its outputs, and the second one moves to index 2 with more
            // outputs (as the add-slave wizard moves a module).
            first.IoConfig.OutputLength.SetConfigAndInput(0);
            second.IoConfig.Index.SetConfigAndInput(2);
            second.IoConfig.OutputLength.SetConfigAndInput(40);

            _arranger.ArrangeApplicationDatablockForIoDevices();

            Assert.Equal(new[] { "I0:B:2", "O2:B:6" }, Blocks());
            Assert.All(_logicLab.DataBlocks.Values, b => Assert.Equal(ReadWrite, b.Mode));
        }

        /// <summary>The stand-in's data blocks as type, index, element type and size in bytes, in that order.</summary>
        private string[] Blocks() =>
            _logicLab.DataBlocks.Values.OrderBy(b => b.Type).ThenBy(b => b.Index).Select(b => $"{b.Type}{b.Index}:{b.ElementType}:{b.Size}").ToArray();

        private class ConfigToolSettings : IConfigToolSettings
        {
            public bool IsAliasSupportEnabledProcessCache { get; set; }
            public bool IsSaveAndRestorePositionOffsetEnabledProcessCache { get; set; }
        }
    }
}
