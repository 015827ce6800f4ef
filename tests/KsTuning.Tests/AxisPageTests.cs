using RennoLix.KINGSTAR.TuningCore;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// An axis's configuration pages, on offline drives (OfflineAxis) that no bus holds.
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
    }
}
