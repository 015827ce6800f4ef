/*
 * Builds, per test, an offline KINGSTAR configuration tied to a LogicLab automation object whose
 * project sits in a new temp folder. It then drives StProcessor to write the KsMain and KsAxes ST
 * sources, and checks the text, the global variables, and what a read restores. The constructor
 * passes one Modules and one CamObjectRepository to the adder, resetter, validator, axis factory
 * and scripts, so an axis added through _modulesAdder is the one AxisScript writes. Order matters:
 * AlFramework is initialized with the automation object before anything that takes it, and
 * SubsystemConfig gets defaults before MainScript is built. xUnit builds a new instance per test,
 * and Dispose deletes its folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// The ST code the plug-in keeps in the LogicLab project (POUs KsMain, KsAxes), written by
    /// StProcessor into LogicLab's automation object through AlFramework and read back. The camp
    /// factory does what the program's container does for an offline axis, without the axis' view
    /// model (a WPF type).
    /// </summary>
    public class StScriptTests : IDisposable
    {
        /// <summary>
        /// A GUID suffix gives each test instance its own project folder, so no two instances share
        /// project or device files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "st-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The tests read its Sources, GlobalVariables and DataGet to see what StProcessor wrote
        /// into the project.
        /// </summary>
        private readonly global::LogicLab.Automation _logicLab;
        private readonly AlFramework _alFramework = new AlFramework();
        /// <summary>
        /// This one collection is handed to the validator, adder, resetter, factory and scripts, so
        /// each of them sees the same axes.
        /// </summary>
        private readonly Modules _modules = new Modules();
        private readonly CamObjectRepository _cams = new CamObjectRepository();
        private readonly ModulesAdder _modulesAdder;
        private readonly ModulesResetter _modulesResetter;
        private readonly CamObjectAdder _camAdder;
        private readonly StProcessor _stProcessor;
        private readonly SubsystemConfig _subsystemConfig;
        private readonly MainScript _mainScript;

        // The axis settings' range messages are LAN's texts.
        static StScriptTests()
        {
            // A static constructor runs once, before the first instance is built, so the texts are
            // loaded before any AxisConfig is created.
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
        }

        public StScriptTests()
        {
            // Created first because both paths handed to the automation object below point into
            // it.
            Directory.CreateDirectory(_dir);
            _logicLab = new global::LogicLab.Automation(Path.Combine(_dir, "machine.ppjs"), Path.Combine(_dir, "device"));
            // Must come before the name checker, the scripts and the project-version reader, which
            // all take _alFramework.
            _alFramework.Initialize(_logicLab);

            var subsystem = new OfflineSubsystemModel();
            var settings = new ConfigToolSettings();
            var nameChecker = new LogicLabGlobalVariableNameChecker(_alFramework);
            var nameValidator = new VariableNameValidator(nameChecker, _modules);
            var axisFactory = new OfflineAxisCampFactory(_modules, subsystem, settings);
            // The same Modules instance fills both of the first two parameters.
            _modulesAdder = new ModulesAdder(_modules, _modules, nameValidator, axisFactory, null);
            _modulesResetter = new ModulesResetter(null, nameChecker, new TuningConsoleVarNamesGetter(_modules, _cams), nameValidator, _modules, subsystem, axisFactory, null, null, null);
            _camAdder = new CamObjectAdder(null, nameValidator, _cams);
            _subsystemConfig = new SubsystemConfig(new SubsystemConfigValidator(), subsystem, subsystem, settings);
            // Defaults are set before MainScript exists and before any write, so each written
            // KsMain starts from a full set of subsystem values.
            _subsystemConfig.SetToDefaultValues();
            _mainScript = new MainScript(new CamLists(_cams), _subsystemConfig, _modules, _modulesAdder, _modulesResetter, _alFramework);

            // The tests call StProcessor's write and read methods instead of the scripts, except
            // for the read-back of KsMain in the first test.
            _stProcessor = new StProcessor(new LogicLabProjectVersion(_alFramework),
                new AxisScript(_alFramework, _modules, _modulesAdder, _modulesResetter, _subsystemConfig),
                _mainScript,
                new CamScript(_alFramework, _cams, _camAdder));
        }

        /// <summary>
        /// The recursive delete also removes whatever the automation object wrote under the device
        /// path.
        /// </summary>
        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void TwoAxesAndTheSubsystemSettingsWrittenIntoTheProjectAreReadBack()
        {
            // The two axes differ only in serial number (11, 12) and custom name. The first
            // becomes index 0 with AxisConfig0, and the second becomes AxisConfig1.
            _modulesAdder.AddOfflineAxis(AxisMode.Motion, 0x539, 0x2200001, 3, 11, "Drive1", false, "Spindle");
            _modulesAdder.AddOfflineAxis(AxisMode.Manual, 0x539, 0x2200001, 3, 12, "Drive2", false, "Feeder");
            // The written KsAxes shows InterpolationTime:=500, which matches this 0.0005 cycle
            // times 1,000,000.
            _subsystemConfig.Cycle.SetConfigAndInput(0.0005);
            _subsystemConfig.HotConnect.SetConfigAndInput(true);

            _stProcessor.WriteKsMain();
            _stProcessor.WriteKsAxes();

            var axes = _logicLab.Sources["KsAxes"];
            // Spaces are stripped before matching, so these three checks do not depend on how the
            // writer spaces its assignments.
            Assert.Contains("ksReturn:=ksConfigureAxis(0,ADR(AxisConfig0));", axes.Replace(" ", ""));
            // The serial-number line is present but written as an ST comment, behind //.
            Assert.Contains("//AxisConfig1.SerialNumber:=12;", axes.Replace(" ", ""));
            Assert.Contains("AxisConfig0.InterpolationTime:=500;", axes.Replace(" ", ""));
            // Only KS_AXIS_CONF variables in the KINGSTAR_Internal group count, in the order the
            // automation object lists them.
            Assert.Equal(new[] { "AxisConfig0", "AxisConfig1" }, _logicLab.GlobalVariables.Where(v => v.Type == "KS_AXIS_CONF" && v.Group == "KINGSTAR_Internal").Select(v => v.Name));
            // ReadProjectVersion below reads back this stored version string.
            Assert.Equal("4.5.5.5326", _logicLab.DataGet(XmlPath.ProjectVersion, 0));

            // Resetting to defaults first shows that the values checked afterwards come from the
            // project's KsMain text, not from memory.
            _subsystemConfig.SetToDefaultValues();
            _mainScript.ReadKsMain(new LogicLabProjectVersion(_alFramework).ReadProjectVersion());

            Assert.Equal(0.0005, _subsystemConfig.Cycle.ConfigValue);
            Assert.True(_subsystemConfig.HotConnect.ConfigValue);
        }

        [Fact]
        public void AnAxisRemovedBeforeTheNextWriteLosesItsConfigurationVariable()
        {
            _modulesAdder.AddOfflineAxis(AxisMode.Motion, 0x539, 0x2200001, 3, 11, "Drive1", false, "Spindle");
            var second = _modulesAdder.AddOfflineAxis(AxisMode.Motion, 0x539, 0x2200001, 3, 12, "Drive2", false, "Feeder");
            _stProcessor.WriteKsAxes();

            // After the second axis is deleted, only index 0 is left. The next write must drop
            // AxisConfig1 from both the variables and the source.
            new ModulesRemover(_modules).DeleteAxis(second);
            _stProcessor.WriteKsAxes();

            // Unlike the first test, no group filter is applied here, so no KS_AXIS_CONF variable
            // of any group may remain.
            Assert.Equal(new[] { "AxisConfig0" }, _logicLab.GlobalVariables.Where(v => v.Type == "KS_AXIS_CONF").Select(v => v.Name));
            Assert.DoesNotContain("AxisConfig1", _logicLab.Sources["KsAxes"]);
        }

        [Fact]
        public void AxisSettingsWrittenUnderACommaDecimalCultureKeepTheDotDecimal()
        {
            var culture = CultureInfo.CurrentCulture;
            // In de-DE the decimal separator is a comma, so 2.0 would format as "2,0". The
            // assertions require the dot in the ST text.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The finally block restores the thread's culture even when an assertion fails, so
            // later tests on the same thread are unaffected.
            try
            {
                var axis = _modulesAdder.AddOfflineAxis(AxisMode.Motion, 0x539, 0x2200001, 3, 11, "Drive1", false, "Spindle");
                axis.AxisConfig.MotionProfileAcceleration.SetConfigAndInput(2.0);
                axis.AxisConfig.MotionProfileJerk.SetConfigAndInput(1.5);

                _stProcessor.WriteKsAxes();

                var axes = _logicLab.Sources["KsAxes"];
                // A whole number still keeps one decimal place, as in "2.0".
                Assert.Contains("AxisConfig0.Acceleration:=2.0;", axes);
                Assert.Contains("AxisConfig0.Jerk:=1.5;", axes);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AScriptThatFailsToReadDoesNotStopLaterSaves()
        {
            // A main script whose read always throws, used to see whether StProcessor still
            // forwards the next write.
            var mainScript = new UnreadableMainScript();
            var stProcessor = new StProcessor(new LogicLabProjectVersion(_alFramework),
                new AxisScript(_alFramework, _modules, _modulesAdder, _modulesResetter, _subsystemConfig),
                mainScript,
                new CamScript(_alFramework, _cams, _camAdder));
            // The read's FormatException reaches the caller of ReadStScripts.
            Assert.Throws<FormatException>(() => stProcessor.ReadStScripts());

            stProcessor.WriteKsMain();

            // Exactly one write reached the script, so the failed read did not block WriteKsMain.
            Assert.Equal(1, mainScript.Writes);
        }

        private class UnreadableMainScript : IMainScript
        {
            public int Writes { get; private set; }

            public void ReadKsMain(Version projectVersion) => throw new FormatException();

            public void WriteKsMain() => Writes++;
        }

        /// <summary>
        /// Both flags keep the bool default, false.
        /// </summary>
        private class ConfigToolSettings : IConfigToolSettings
        {
            public bool IsAliasSupportEnabledProcessCache { get; set; }
            public bool IsSaveAndRestorePositionOffsetEnabledProcessCache { get; set; }
        }

        /// <summary>
        /// Gives AddOfflineAxis an axis camp built from an OfflineAxis with default AxisConfig
        /// values, with no view model involved.
        /// </summary>
        private class OfflineAxisCampFactory : IAxisCampFactory
        {
            private readonly Modules _modules;
            private readonly ISubsystemModel _subsystem;
            private readonly IConfigToolSettings _settings;

            public OfflineAxisCampFactory(Modules modules, ISubsystemModel subsystem, IConfigToolSettings settings)
            {
                _modules = modules;
                _subsystem = subsystem;
                _settings = settings;
            }

            public AxisCamp CreateCampForOfflineAxis(string customName, int index, int alias, uint vendorId, uint productCode, uint revision,
                uint serialNumber, string name, bool simulation, uint? resolution = null)
            {
                var axis = new AxisModel(new OfflineAxis(vendorId, productCode, revision, serialNumber, index, alias, name, resolution, simulation), null);
                var config = new AxisConfig(customName, axis, new AxisConfigValidatorFactory(), new ModuleConfigValidatorFactory(_modules), _settings);
                // Defaults are applied before the camp is built, so written settings are defaults
                // unless a test changes them.
                config.SetToDefaultValues(axis);
                return new AxisCamp(axis, config, null, new AxisUI(config), null,
                    new AxisUiControlModeManager(axis, config, null, _subsystem, null, new UnlimitedLicenseStore()), null) { Disposer = new MemoryStream() };
            }

            /// <summary>
            /// Throws because these tests only add offline axes.
            /// </summary>
            public AxisCamp CreateCampForOnlineAxis(IAxisModel axis) => throw new NotSupportedException();
        }
    }
}
