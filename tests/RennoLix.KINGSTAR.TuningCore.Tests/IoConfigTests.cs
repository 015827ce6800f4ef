using RennoLix.KINGSTAR.Base;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// The actual values an I/O module's config (IoConfig) takes from its module while the module is online.
    /// </summary>
    public class IoConfigTests
    {
        [Fact]
        public void AModuleThatComesOnlineAfterItsConfigIsMadeUpdatesTheActualValues()
        {
            var module = new OfflineIO(0x2, 0x3ec3052, 0x110000, 0, 21, 0, "EL1008", false);
            var io = new IoModel(module);
            var config = new IoConfig("Inputs", io, io, new ModuleConfigValidatorFactory(new Modules()), new ConfigToolSettings());

            // The slave reaches OP, then its input image grows.
            ((OfflineSlave)module.Slave).State = EthercatState.ecatOP;
            module.InputLength = 2;

            Assert.Equal(2u, config.InputLength.ActualValue);
        }

        private class ConfigToolSettings : IConfigToolSettings
        {
            public bool IsAliasSupportEnabledProcessCache { get; set; }
            public bool IsSaveAndRestorePositionOffsetEnabledProcessCache { get; set; }
        }
    }
}
