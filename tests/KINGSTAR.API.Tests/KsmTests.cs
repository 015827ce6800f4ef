using System;
using System.IO;
using System.Threading;
using RennoLix.RTX64.RTAPI.Diagnostics;
using Xunit;

namespace RennoLix.KINGSTAR.API.Tests
{
    /// <summary>
    /// The older KSM API (API.Subsystem). EtherCATLink.Initialize starts the link ksm64link.rtss (found in the working
    /// folder) with RTSSrun (stubs/RTSSrun, on the PATH) through the real-time subsystem's stand-in, whose launch.txt
    /// runs the EtherCAT runtime's stand-in as the KSM link. Initialize takes a WPF UIElement, so EtherCATLink loads
    /// only where WPF does: under Mono that test is skipped.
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
            foreach (RTProcess process in RTProcess.EnumerateProcesses())
                try { process.Kill(); } catch (RennoLix.RTX64.RTX64Exception) { } // it may end on its own meanwhile
            Environment.CurrentDirectory = _cwd;
            Environment.SetEnvironmentVariable("PATH", _path);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        /// <summary>A fact that needs WPF's PresentationCore, which Mono lacks.</summary>
        public sealed class WpfFactAttribute : FactAttribute
        {
            public WpfFactAttribute()
            {
                if (Type.GetType("System.Windows.UIElement, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                    Skip = "EtherCATLink.Initialize takes a WPF UIElement; WPF does not load here";
            }
        }

        [WpfFact]
        public void InitializeStartsTheLinkThatKeepsIoWrites()
        {
            var ksm = new Subsystem();
            Assert.Equal(ReturnCode.NoError, ksm.Link.Initialize());
            Assert.Equal(ReturnCode.NoError, ksm.Link.Create());
            Assert.Equal(ReturnCode.NoError, ksm.Link.Start());
            for (int i = 0; i < 100 && !ksm.Link.Started(); i++)
                Thread.Sleep(20);

            ushort value = 0;
            Assert.Equal(ReturnCode.NoError, ksm.IO.WriteOutputWord(0, 0, 0xBEEF));
            Assert.Equal(ReturnCode.NoError, ksm.IO.ReadOutputWord(0, 0, ref value));
            Assert.Equal(0xBEEF, value);

            Assert.Equal(ReturnCode.NoError, ksm.Link.Dispose());
            Assert.Equal(ReturnCode.WrongEnv, ksm.IO.ReadOutputWord(0, 0, ref value));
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
