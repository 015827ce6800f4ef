using System;
using System.IO;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// PLC names are case-insensitive: against LogicLab's automation stand-in, the plug-in's name check
    /// (VariableNameValidator over LogicLab's global variables), its rename (AlFramework.Refactor) and LogicLab's own adding of a variable take a name that differs from a used one
    /// only in case as that name.
    /// </summary>
    public class PlcNameCaseTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "plc-name-tests-" + Guid.NewGuid().ToString("N"));
        private readonly global::LogicLab.Automation _logicLab;
        private readonly AlFramework _alFramework = new AlFramework();
        private readonly Modules _modules = new Modules();
        private readonly VariableNameValidator _nameValidator;

        public PlcNameCaseTests()
        {
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
            Directory.CreateDirectory(_dir);
            _logicLab = new global::LogicLab.Automation(Path.Combine(_dir, "machine.ppjs"), Path.Combine(_dir, "device"));
            _alFramework.Initialize(_logicLab);
            _nameValidator = new VariableNameValidator(new LogicLabGlobalVariableNameChecker(_alFramework), _modules);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>A variable of the user's own, as LogicLab's editor adds it.</summary>
        private PlcVar UserVariable(string name) =>
            _alFramework.AddGlobalVariable(name, IEC_Type.INT, "", "", new PlcArrayInfo(), "0", PlcVarAttribute.None, "");

        /// <summary>An axis' variable, as AxisHelper.AddAxisGlobalVar writes it.</summary>
        private PlcVar ModuleVariable(string name) => _alFramework.AddGlobalVariable(name, "AXIS_REF", "", RennoToConst.AXIS_GROUP,
            new PlcArrayInfo(), AxisHelper.GetAxisVarInitValue(0), PlcVarAttribute.None, LAN.AUTO_GEN_VAR_DO_NOT_MODIFY);

        [Fact]
        public void AModuleNameInAnotherCaseIsRefusedByTheNameCheckTheRenameAndLogicLab()
        {
            ModuleVariable("Spindle");
            UserVariable("Feeder");

            Assert.Equal(new[] { LAN.NAME_USED }, _nameValidator.ValidateNewName("spindle", "Feeder").Errors);
            Assert.True(_nameValidator.ValidateNewName("SPINDLE", "Spindle").IsValid); // its own name, in another case

            _alFramework.Save();
            Assert.Equal(RefactoringResult.InvalidObjectSpecified, _alFramework.Refactor(_alFramework.GetGlobalVariableRef("Feeder"), "sPiNdLe"));
            Assert.Contains("spindle", Assert.Throws<Exception>(() => UserVariable("spindle")).Message);
            Assert.Equal("Spindle", _alFramework.GetGlobalVariable("SPINDLE").Name);
            Assert.Equal("Feeder", _alFramework.GetGlobalVariable("feeder").Name);
        }
    }
}
