/*
 * Prepares one shared machine for the "machine" collection and runs KINGSTAR.exe's commands
 * against it through Program.Execute. Machine writes a stopped subsystem state, points Mono's
 * registry and the RTX64 folders at its temp folder, and stores processor 1 as instance 0's
 * affinity. Each ProgramTests instance resets the subsystem to stopped with one axis on the bus
 * and captures the console. Its Dispose restores the console, ends RTSS processes and removes
 * processes.txt. The tests assert exit codes and printed lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.Tests;
using Xunit;

namespace KINGSTAR.Tests
{
    /// <summary>
    /// The machine the program runs on: Mono's HKLM (MONO_REGISTRY_PATH) and the KINGSTARDir/RTX64Dir/RTX64Common
    /// folders are read once a process, so one temp folder holds them and the real-time subsystem stand-in's state
    /// (RTX64_STANDIN_DIR) for the whole run. Instance 0's affinity in the registry is processor 1.
    /// </summary>
    public class Machine : IDisposable
    {
        private readonly RuntimeMachine _machine = new RuntimeMachine("kingstar-tests");

        public Machine()
        {
            File.WriteAllLines(_machine.PathOf("subsystem.txt"), new[] { "State=STOPPED" });
            // Set before Registry.LocalMachine is first used below.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _machine.PathOf("registry"));
            foreach (var name in new[] { "RTX64Dir", "RTX64Common" })
                Environment.SetEnvironmentVariable(name, Dir);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KingStar\Runtime0"))
                key.SetValue("CoreAffinity", 1);
        }

        public string Dir => _machine.Dir;

        public void Dispose() => _machine.Dispose();
    }

    /// <summary>
    /// Every class marked with this collection shares one Machine, and xUnit runs the classes in a
    /// collection one at a time.
    /// </summary>
    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine>
    {
    }

    /// <summary>
    /// KINGSTAR.exe's commands through Program.Execute against the stand-ins: each test starts with the real-time
    /// subsystem stopped and no RTSS process; launch.txt runs the EtherCAT runtime's stand-in for KSruntime.rtss.
    /// </summary>
    [Collection("machine")]
    public class ProgramTests : IDisposable
    {
        private readonly string _dir;
        private readonly StringWriter _out = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public ProgramTests(Machine machine)
        {
            _dir = machine.Dir;
            // Written again for each test, so a test that left the subsystem running cannot affect
            // the next.
            RuntimeMachine.Write(Path.Combine(_dir, "subsystem.txt"), "State=STOPPED");
            // One axis on the bus.
            RuntimeMachine.Write(Path.Combine(_dir, "ksbus.txt"), "axis Drive1 vendor=0x539");
            Console.SetOut(_out);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            // Ends RTSS processes before deleting processes.txt, which the forced-stop test
            // writes.
            RuntimeMachine.EndRtssProcesses();
            File.Delete(Path.Combine(_dir, "processes.txt"));
        }

        private static ExitCode Run(params string[] args) => Program.Execute(new KingStarInvoker(new KingStarHelper()), args);

        /// <summary>
        /// Splits the captured output into lines and drops empty ones.
        /// </summary>
        private string[] Printed() => _out.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void NoCommandOrAHelpSwitchPrintsTheHelp()
        {
            Assert.Equal(ExitCode.SUCCESS, Run());
            Assert.Equal(ExitCode.SUCCESS, Run("-HELP"));

            // Both runs print the help, so its usage line for Start-KingstarSubsystem appears
            // twice.
            Assert.Equal(2, Printed().Count(l => l.Trim() == "Start-KingstarSubsystem [-instanceid m] [-idealprocessor n]"));
        }

        /// <summary>
        /// Each line is split on spaces. The cases are an unknown command, a misspelled switch, a
        /// switch given twice, an option without a value, an option with a non-number, and an
        /// option the command does not take. The check afterwards shows that no refused command
        /// started the subsystem.
        /// </summary>
        [Theory]
        [InlineData("Start-Everything")]
        [InlineData("Stop-RealtimeSubsystem -forc")]
        [InlineData("Stop-RealtimeSubsystem -force /FORCE")]
        [InlineData("Start-KingstarSubsystem -instanceid")]
        [InlineData("Start-KingstarSubsystem -instanceid one")]
        [InlineData("Check-PlcProcess -instanceid 1")]
        public void AnUnknownCommandOrABadRepeatedOrValuelessOptionIsNotAValidCommand(string commandLine)
        {
            Assert.Equal(ExitCode.NOT_A_VALID_COMMAND, Run(commandLine.Split(' ')));
            Assert.Equal(ExitCode.FALSE, Run("Check-RealtimeSubsystem"));
        }

        [Fact]
        public void TheRealtimeSubsystemStartsIsSeenStartedAndStops()
        {
            Assert.Equal(ExitCode.FALSE, Run("Check-RealtimeSubsystem"));
            // The command name matches whatever its case.
            Assert.Equal(ExitCode.SUCCESS, Run("start-realtimesubsystem"));
            Assert.Equal(ExitCode.SUCCESS, Run("Check-RealtimeSubsystem"));
            Assert.Equal(ExitCode.SUCCESS, Run("Stop-RealtimeSubsystem"));
            Assert.Equal(ExitCode.FALSE, Run("Check-RealtimeSubsystem"));

            // Only the three checks leave a line in the output.
            Assert.Equal(new[] { "False", "True", "False" }, Printed());
        }

        [Fact]
        public void ARunningRealtimeProcessBlocksTheStopUnlessForced()
        {
            Assert.Equal(ExitCode.SUCCESS, Run("Start-RealtimeSubsystem"));
            // Lists a running RTSS process as id|path, which the plain stop refuses and names.
            RuntimeMachine.Write(Path.Combine(_dir, "processes.txt"), @"1|C:\apps\Demo.rtss");

            Assert.Equal(ExitCode.RTX_STOP_FAILED, Run("Stop-RealtimeSubsystem"));
            Assert.Contains("Demo.rtss", _out.ToString());
            Assert.Equal(ExitCode.SUCCESS, Run("Stop-RealtimeSubsystem", "-force"));
            Assert.Equal(ExitCode.FALSE, Run("Check-RealtimeSubsystem"));
        }

        [Fact]
        public void AKingstarInstanceStartsOnTheRegistrysProcessorIsSeenStartedAndStops()
        {
            Assert.Equal(ExitCode.SUCCESS, Run("Start-KingstarSubsystem"));

            // Instance 0 takes its ideal processor from the registry's CoreAffinity, 1.
            Assert.Equal(1u, RTProcess.EnumerateProcesses().Single().IdealProcessor);
            Assert.Equal(ExitCode.SUCCESS, Run("Check-KingstarSubsystem", "-instanceid", "0"));
            Assert.Equal(ExitCode.FALSE, Run("Check-KingstarSubsystem", "-instanceid", "1"));
            Assert.Equal(ExitCode.SUCCESS, Run("Stop-KingstarSubsystem"));
            Assert.Equal(ExitCode.FALSE, Run("Check-KingstarSubsystem"));
            Assert.Equal(ExitCode.SUCCESS, Run("Check-RealtimeSubsystem"));
        }

        [Fact]
        public void AnInstanceStartsOnTheGivenProcessorAndStopsByItsId()
        {
            // Options given on the command line override the registry: instance 1 runs on
            // processor 2.
            Assert.Equal(ExitCode.SUCCESS, Run("Start-KingstarSubsystem", "-instanceid", "1", "-idealprocessor", "2"));

            Assert.Equal(2u, RTProcess.EnumerateProcesses().Single().IdealProcessor);
            Assert.Equal(ExitCode.SUCCESS, Run("Check-KingstarSubsystem", "-instanceid", "1"));
            // A check without -instanceid does not see instance 1.
            Assert.Equal(ExitCode.FALSE, Run("Check-KingstarSubsystem"));
            Assert.Equal(ExitCode.SUCCESS, Run("Stop-KingstarSubsystem", "-instanceid", "1"));
            Assert.Equal(ExitCode.FALSE, Run("Check-KingstarSubsystem", "-instanceid", "1"));
        }

        [Fact]
        public void ThePlcsOpcUaServerIsSeenAndStopped()
        {
            // A program of the server's name.
            string server = Path.Combine(_dir, "AlOPCUAServer");
            // The copied program runs under the server's name, so the check finds it.
            File.Copy("/bin/sleep", server, true);
            using (Process process = Process.Start(new ProcessStartInfo(server, "600") { UseShellExecute = false }))
            {
                try
                {
                    Assert.Equal(ExitCode.SUCCESS, Run("Check-PlcOpcuaServer"));

                    Assert.Equal(ExitCode.SUCCESS, Run("Stop-PlcOpcuaServer"));

                    // The stop must end the process within 60 seconds.
                    Assert.True(process.WaitForExit(60000));
                    Assert.Equal(ExitCode.FALSE, Run("Check-PlcOpcuaServer"));
                }
                finally
                {
                    // Kills the process only if the stop left it running.
                    if (!process.HasExited)
                        process.Kill();
                }
            }
        }

        /// <summary>
        /// The machine has no PLC licence, so both starts fail and each prints the licence message
        /// once. Stopping the PLC when nothing runs still succeeds.
        /// </summary>
        [Fact]
        public void ThePlcAndItsOpcUaServerAreRefusedWithoutAPlcLicence()
        {
            Assert.Equal(ExitCode.PLC_START_FAILED, Run("Start-PlcProcess"));
            Assert.Equal(ExitCode.PLC_START_FAILED, Run("Start-PlcOpcuaServer"));

            Assert.Equal(2, Printed().Count(l => l.Contains(KsLanguage.LAN.PLC_LICENSE_IS_REQUIRED)));
            Assert.Equal(ExitCode.FALSE, Run("Check-PlcProcess"));
            Assert.Equal(ExitCode.FALSE, Run("Check-PlcOpcuaServer"));
            Assert.Equal(ExitCode.SUCCESS, Run("Stop-PlcProcess"));
        }
    }
}
