using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// An axis's configuration and tuning pages, on offline drives (OfflineAxis) that no bus holds.
    /// </summary>
    [Collection("machine")]
    public class AxisPageTests
    {
        public AxisPageTests()
        {
            Program.Register(false, ioc => { });
        }

        private static AxisConfig Config(IAxisModel axis, AxisConfigValidatorFactory validators) =>
            new AxisConfig(axis.Name, axis, validators, new ModuleConfigValidatorFactory(Program.Get<IModules>()),
                Program.Get<IConfigToolSettings>());

        private static IAxisModel OfflineDrive(string name, int index) =>
            new AxisModel(new OfflineAxis(0x539, 0x2200001, 3, 11, index, 0, name, 131072, false), null);

        /// <summary>
        /// Two axis configurations made with one validator factory: each is validated against its own settings, so
        /// a resolution typed into the second is taken whatever the first holds.
        /// </summary>
        [Fact]
        public void EachAxisConfigIsValidatedAgainstItsOwnSettings()
        {
            var validators = new AxisConfigValidatorFactory();
            var first = Config(OfflineDrive("Drive1", 0), validators);
            var second = Config(OfflineDrive("Drive2", 1), validators);
            first.Resolution.TextInput = "";

            second.Resolution.TextInput = "4096";

            Assert.Null(second.Resolution.TextInputError);
            Assert.Equal(4096u, second.Resolution.ConfigValue);
        }

        /// <summary>
        /// The tuning page's position test (PosResponseTestingVM) when the motion parameters are asked for again, as a
        /// project load or a connect asks: its velocity input takes the configured maximum velocity, and the page is told.
        /// </summary>
        [Fact]
        public void ThePositionTestShowsTheMaximumVelocityItTakesOnAnUpdate()
        {
            var axis = OfflineDrive("Drive1", 0);
            var config = Config(axis, new AxisConfigValidatorFactory());
            var modes = new AxisUiControlModeManager(axis, config, null, Program.Get<ISubsystemModel>(), null,
                new UnlimitedLicenseStore());
            var test = new PosTuningVM(new AxisUI(config).TuningUI, new AxisTuningVmDependencies(modes, null, null, null,
                new ResponseTestingVMDependencies(null, axis, config, null, null, null, null, null))).ResponseTestingVM;
            var shown = new List<string>();
            test.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(test.AdditionalVelocityInput))
                    shown.Add(test.AdditionalVelocityInput);
            };
            config.MotionProfileMaximumVelocity.SetConfigAndInput(250);

            Messenger.Default.Send(new RequestForUpdatingMotionParameters());

            Assert.Equal(new[] { "250" }, shown);
        }
    }
}
