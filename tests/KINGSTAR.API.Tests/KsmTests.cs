using System;
using System.IO;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.API.Tests
{
    /// <summary>
    /// The older KSM API (API.Subsystem) against the real-time subsystem's stand-in, with the KSM link (ksm64link.rtss
    /// in the working folder, which launch.txt maps to the EtherCAT runtime's stand-in) not started.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class KsmTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ksm-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _cwd = Environment.CurrentDirectory;
        private readonly string _path = Environment.GetEnvironmentVariable("PATH");

        public KsmTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "ksm64link.rtss"), "");
            Environment.CurrentDirectory = _dir;
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + _path);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            File.WriteAllLines(Path.Combine(_dir, "subsystem.txt"), new[] { "State=STARTED" });
            File.WriteAllText(Path.Combine(_dir, "launch.txt"), "ksm64link.rtss=" + Path.Combine(bin, "KSruntime.exe") + " ksm");
            File.WriteAllLines(Path.Combine(_dir, "ksbus.txt"), new[] { "io EL2008 vendor=0x2 product=0x07d83052 out=2" });
        }

        public void Dispose()
        {
            RuntimeMachine.EndRtssProcesses();
            Environment.CurrentDirectory = _cwd;
            Environment.SetEnvironmentVariable("PATH", _path);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void PLCopenBlocksReportALinkThatIsNotRunningAlike()
        {
            var mc = new Subsystem.PLCopen();
            bool status = false, valid = false, done = false, busy = false, active = false, aborted = false;
            var errors = new bool[4];
            var ids = new ushort[4];
            int queue = 0;
            double value = 0;

            mc.Power(0, true, true, true, ref status, ref valid, ref errors[0], ref ids[0]);
            mc.Reset(0, ref done, ref busy, ref errors[1], ref ids[1]);
            mc.ReadParameter(0, true, MC_AxisParameter.mcCommandedPosition, ref valid, ref busy, ref errors[2], ref ids[2], ref value);
            mc.MoveAbsolute(0, ref queue, false, 10, 1, 1, 1, 0, MC_Direction.mcPositiveDirection, MC_BufferMode.mcAborting,
                ref done, ref busy, ref active, ref aborted, ref errors[3], ref ids[3]);

            Assert.All(errors, Assert.True);
            Assert.All(ids, id => Assert.Equal((ushort)MC_Error.mcWrongEnvironment, id));
        }
    }
}
