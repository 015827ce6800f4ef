using System;
using System.IO;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.Tests;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The machine of the test run: the real-time subsystem stand-in's state folder (also %KINGSTARDir%), booted for
    /// the real-time subsystem (its boot line gives Windows one processor), whose launch.txt runs the EtherCAT
    /// runtime's stand-in on a bus with a coupler, an IO module and two axes (the first with CoE 0x6060 and its input 2
    /// on); Mono's HKLM (MONO_REGISTRY_PATH, read once a process) and the user's application data folders in that
    /// folder too, with the users api and full and their password for 017's server. The program's unit-test switch (KDebugger.IsUnitTesting)
    /// is on, as the container's UI-less choices assume.
    /// </summary>
    public sealed class Machine : IDisposable
    {
        public const string Password = "secret";
        private readonly RuntimeMachine _machine = new RuntimeMachine("kstuning-tests", "coupler EK1100 vendor=0x2",
            "io EL1008 vendor=0x2 in=1",
            "axis Drive1 vendor=0x539 product=0x2200001 resolution=131072 0x6060:0=08 0x60FD:0=04000000", "axis Drive2 vendor=0x539 product=0x2200002 resolution=131072");

        public Machine()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _machine.PathOf("registry"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _machine.PathOf("local"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _machine.PathOf("roaming"));
            KDebugger.IsUnitTesting = true;
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
            File.AppendAllText(_machine.PathOf("subsystem.txt"), "BootLine=NOEXECUTE=OPTIN NUMPROC=1\n");
            OpcUaServer.Users("api", Password, "full", Password);
        }

        public string PathOf(string file) => _machine.PathOf(file);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            _machine.Dispose();
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine>
    {
    }
}
