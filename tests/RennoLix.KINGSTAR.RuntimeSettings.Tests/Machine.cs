using System;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;
using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;
using Xunit;

namespace RennoLix.KINGSTAR.RuntimeSettings.Tests
{
    /// <summary>
    /// The machine the settings run on: the installation's folders (KINGSTARDir, RTX64Dir, RTX64Common), Mono's HKLM
    /// (MONO_REGISTRY_PATH) with the KINGSTAR, RTX64 TCP/IP and Run keys an installed machine has, and the real-time subsystem
    /// stand-in's state (RTX64_STANDIN_DIR), stopped, with 2 Windows and 2 RTSS processors.
    /// </summary>
    public class Machine : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "runtimesettings-tests-" + Guid.NewGuid().ToString("N"));

        public Machine()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllLines(Path.Combine(Dir, "subsystem.txt"), new[] { "State=STOPPED", "WindowsProcessors=2", "RtssProcessorsRequested=2" });

            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            foreach (var name in new[] { "RTX64_STANDIN_DIR", "KINGSTARDir", "RTX64Dir", "RTX64Common" })
                Environment.SetEnvironmentVariable(name, Dir);
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KingStar\Configuration").Dispose();
            Registry.LocalMachine.CreateSubKey(RegistryHelper.RUN_REG_KEY).Dispose();
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\RTX64\RtTCPIP\TCPIP00").Dispose();

            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
        }

        public void Dispose()
        {
            Messenger.Default.Send(new OnAppClosingMessage());
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine>
    {
    }
}
