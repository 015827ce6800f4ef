using System;
using System.IO;
using Microsoft.Win32;
using RennoLix.RTX64.Config;
using Xunit;

namespace RennoLix.RTX64.Tests
{
    /// <summary>
    /// NetworkInterfaceList over an interface made on the real-time subsystem's stand-in, in a state folder of its own.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class NetworkInterfaceListTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nic-list-tests-" + Guid.NewGuid().ToString("N"));

        public NetworkInterfaceListTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_dir, "registry"));
            // The TCP/IP stack's key, made by the installer: new interfaces are named after its subkeys.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\RTX64\RtTCPIP\TCPIP00").Dispose();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void DeletingAnInterfaceReportsSuccess()
        {
            var network = new Network();
            var list = new NetworkInterfaceList(network);
            list.Add((NetworkInterface)network.CreateNetworkInterface("nic0", "EmulatedNIC.sys", false, "", ""));

            Assert.True(list.DeleteNetworkInterface("nic0"));
            Assert.Equal(0, list.Count);
        }
    }
}
