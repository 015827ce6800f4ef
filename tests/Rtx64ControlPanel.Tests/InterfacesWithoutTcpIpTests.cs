using System;
using System.IO;
using Microsoft.Win32;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;
using Xunit;

namespace Rtx64ControlPanel.Tests
{
    /// <summary>Mono keeps HKLM in files under MONO_REGISTRY_PATH, read once a process: one folder for the class.</summary>
    public class InterfaceRegistry : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "interfaces-registry-" + Guid.NewGuid().ToString("N"));

        public InterfaceRegistry()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _dir);
            // The TCP/IP stack's key, made by the installer: new interfaces are named after its subkeys.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\RTX64\RtTCPIP\TCPIP00").Dispose();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>
    /// Two interfaces without TCP/IP (no IPv4 address) on the real-time subsystem's stand-in, changed through
    /// what the panel's add-filter dialog and filter command call (018's NetworkInterface.CreateNetworkFilter).
    /// </summary>
    public class InterfacesWithoutTcpIpTests : IClassFixture<InterfaceRegistry>, IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "interfaces-without-tcpip-" + Guid.NewGuid().ToString("N"));
        private readonly Network _network;

        public InterfacesWithoutTcpIpTests(InterfaceRegistry registry)
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            _network = new Network();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        private IConfigNetworkInterface WithoutTcpIp(string name, string device) =>
            _network.CreateNetworkInterface(name, "EmulatedNIC.sys", false, "", "", device);

        [Fact]
        public void AFilterIsAddedToAnInterfaceWithoutAnAddressBesideAnother()
        {
            WithoutTcpIp("nic0", @"PCI\VEN_8086&DEV_1533\0");
            IConfigNetworkInterface second = WithoutTcpIp("nic1", @"PCI\VEN_8086&DEV_1533\1");

            second.CreateNetworkFilter("Capture.rtdll", true, 0);

            Assert.Equal("Capture.rtdll", _network.GetNetworkInterfaceByName("nic1").GetAllNetworkFilters()[0].FilterDriver);
            Assert.False(((NetworkInterface)second).CheckForDuplicateIPV4s("", out _));
        }
    }
}
