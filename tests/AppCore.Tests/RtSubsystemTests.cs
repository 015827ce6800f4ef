using System.Threading.Tasks;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using LicenseInfo = RennoLix.KINGSTAR.AppCore.LicenseInfo;
using RennoLix.RTX64.Control;
using Xunit;

namespace AppCore.Tests
{
    [Collection("machine")]
    public class RtSubsystemTests
    {
        private readonly Machine _machine;

        public RtSubsystemTests(Machine machine)
        {
            _machine = machine;
        }

        private class Licenses : ILicenseInfoOwner
        {
            public LicenseInfo LicenseInfo { get; set; }
        }

        /// <summary>RtNetwork's own constructor names a WPF message box, which Mono cannot load: the same calls, unlocked.</summary>
        private class Net : IRtNetwork
        {
            public Network InternalNetwork { get; } = new Network();
            public bool GetIsNalStarted() => InternalNetwork.NALStack.Started;
            public bool GetIsTcpipStackStarted() => InternalNetwork.TCPIPStack.Started;
            public bool IsNalRestartNeeded => InternalNetwork.NALStack.RestartNeeded;
            public IConfigNetworkInterface[] GetAllNetworkInterfaces() => InternalNetwork.GetAllNetworkInterfaces();
        }

        [Fact]
        public void ControlSubsystemStartsAndStopsTheSubsystemItsNalAndTcpipStack()
        {
            _machine.Subsystem("State=STOPPED");
            var subsystem = new RtControlSubsystem(new RtApiLock());

            subsystem.Start();
            Assert.Equal(SubsystemState.STARTED, subsystem.GetState());

            subsystem.StartNAL();
            subsystem.StartTcpipStack();
            Assert.True(new Net().GetIsNalStarted());
            Assert.True(new Net().GetIsTcpipStackStarted());
            subsystem.StopTcpipStack();
            Assert.False(new Net().GetIsTcpipStackStarted());

            subsystem.Stop();
            Assert.Equal(SubsystemState.STOPPED, new RtControlSubsystem(new RtApiLock()).GetState());
        }

        [Fact]
        public async Task PlcStarterIsRefusedWithoutThePlcLicense()
        {
            _machine.Subsystem("State=STARTED");
            var apiLock = new RtApiLock();
            var network = new Net();
            var starter = new PlcStarter(new RtAsyncOperator(new RtControlSubsystem(apiLock), network), network,
                new Licenses { LicenseInfo = RtLicenseGetter.GetValidLicenseInfo() });
            bool plcChecked = false;

            // The stand-in's licence store holds none; the TCP/IP stack is started before the checks.
            Assert.Equal(LAN.PLC_LICENSE_IS_REQUIRED, await starter.Start(() => plcChecked = true));
            Assert.True(network.GetIsTcpipStackStarted());

            // A fieldbus licence alone does not start the PLC either.
            starter = new PlcStarter(new RtAsyncOperator(new RtControlSubsystem(apiLock), network), network,
                new Licenses { LicenseInfo = new LicenseInfo { IsFieldBusLicensed = true } });
            Assert.Equal(LAN.PLC_LICENSE_IS_REQUIRED, await starter.Start(() => plcChecked = true));
            Assert.False(plcChecked);
            Assert.NotNull(LAN.PLC_LICENSE_IS_REQUIRED);
        }
    }
}
