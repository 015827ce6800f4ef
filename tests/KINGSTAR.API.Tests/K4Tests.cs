/*
 * Drives the procedural K4 API, an Api and a Motion built on it, against a runtime that
 * RuntimeMachine sets up over a bus with one output module and one axis. CreateAndStart links and
 * starts the runtime, and the tests then check status and axis values. They check that calls fail
 * with errSubsystemNotRunning when no runtime is linked and with errTimeout when the runtime is
 * frozen with kill -STOP. They also check a stray acknowledgement, status read as words and
 * negative memory bit offsets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.API.Tests
{
    /// <summary>
    /// The K4 API (Api, Motion) against the EtherCAT runtime's stand-in, which Create starts as
    /// %KINGSTARDir%\bin\KSruntime.rtss through the real-time subsystem's stand-in (its launch.txt runs the
    /// stand-in program). Each test has a state folder and a bus of its own.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class K4Tests : IDisposable
    {
        private readonly RuntimeMachine _machine = new RuntimeMachine("k4-tests",
            "io EL2008 vendor=0x2 product=0x07d83052 out=1",
            "axis Drive1 vendor=0x539 product=0x2200001 resolution=131072");
        private readonly Api _api = new Api();
        private readonly Motion _motion;

        public K4Tests()
        {
            // Motion is built on the same Api, so its commands go through the runtime that _api
            // links to.
            _motion = new Motion(_api);
        }

        public void Dispose()
        {
            _api.Unlink();
            _machine.Dispose();
        }

        private void CreateAndStart()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            // Start returns a command status, and the start must end Done within the wait.
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);
        }

        [Fact]
        public void CreateStartStatusAndStop()
        {
            CreateAndStart();

            var status = new SubsystemStatus();
            Assert.Equal(KsError.errNoError, _api.GetStatus(status, null));
            Assert.Equal(EthercatState.ecatOP, status.State);
            // The two bus lines give two slaves, one of them I/O and one an axis, with the axis
            // resolution taken from its line.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { status.SlaveCount, status.IOCount, status.AxesCount });
            Assert.Equal(131072, _api.GetAxisByIndex(0).Value.Resolution);

            Assert.True(_api.Stop().Done);
            _api.GetStatus(status, null);
            Assert.Equal(EthercatState.ecatOffline, status.State);
        }

        [Fact]
        public void PoweredAxisMovesToTheAbsolutePosition()
        {
            CreateAndStart();
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);

            KsCommandStatus move = _motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            Assert.True(_api.WaitForCommand(5, false, move).Done);

            Assert.Equal(100, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
        }

        [Fact]
        public void CommandsWithoutARuntimeFail()
        {
            // Before Create nothing is linked, so both a query and a motion command report
            // errSubsystemNotRunning.
            Assert.Equal(KsError.errSubsystemNotRunning, _api.GetStatus(new SubsystemStatus(), null));
            Assert.Equal(KsError.errSubsystemNotRunning, _motion.PowerAxis(0, true, true, true).ErrorId);

            CreateAndStart();
            // The seventh '|'-separated field of the single processes.txt line is used as the
            // host's process id. SIGSTOP suspends that process without ending it, so later
            // requests get no answer and time out instead of reporting that nothing is running.
            string host = File.ReadAllLines(_machine.PathOf("processes.txt")).Single().Split('|')[6];
            Process.Start("kill", "-STOP " + host).WaitForExit();

            Assert.Equal(KsError.errTimeout, _motion.GetAxisPosition(0, McSource.mcActualValue).ErrorId);
        }

        [Fact]
        public void StatusAndAbortOfACommandWhoseRuntimeStoppedAnsweringAreATimeout()
        {
            CreateAndStart();
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);
            KsCommandStatus polled = _motion.MoveAxisAbsolute(0, 1000000, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            KsCommandStatus aborted = _motion.MoveAxisAbsolute(0, 1000000, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            // Both moves are still far from their target when the runtime is frozen, so each must
            // still be answered by it.
            Assert.True(polled.Busy && aborted.Busy);

            string host = File.ReadAllLines(_machine.PathOf("processes.txt")).Single().Split('|')[6];
            Process.Start("kill", "-STOP " + host).WaitForExit();

            Assert.Equal(KsError.errTimeout, _api.GetCommandStatus(polled).ErrorId);
            Assert.Equal(KsError.errTimeout, _api.AbortCommand(aborted).ErrorId);
        }

        [Fact]
        public void ACommandAfterALateAcknowledgementWaitsForItsOwnAnswer()
        {
            CreateAndStart();
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);
            Assert.True(_api.WaitForCommand(5, false, _motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting)).Done);

            // The acknowledgement of an earlier command, which came after that command had timed out.
            new RTEventWaitHandle(false, EventResetMode.AutoReset, "KsCmdAckEvt").Set();

            // The extra set leaves the auto-reset event signalled, yet the position read must
            // return its own answer of 100 rather than take that signal as its reply.
            Assert.Equal(100, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
        }

        [Fact]
        public void AStatusPolledAsWordsHoldsEveryWordOfTheValue()
        {
            _machine.Bus("io EL1008 vendor=0x2 in=1", "axis Drive1 vendor=0x539 product=0x2200001 resolution=131072");
            CreateAndStart();
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);
            _api.WaitForCommand(5, false, _motion.MoveAxisAbsolute(0, 12.5, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting));
            // The probe is armed on input byte 0, bit 2, and that bit is then forced so the probe
            // triggers.
            KsCommandStatus<double> probe = _motion.SetAxisTouchProbe(0, new McProbeTrigger { Index = 0, Offset = 2 }, false, 0, 0);
            _api.ForceInputBit(0, 2, true);
            probe = _api.WaitForCommand(5, false, probe);

            // The same command handle is polled as a ushort[] status: the eight bytes of the
            // double result must come back as four 16-bit words, in BitConverter's byte order.
            KsCommandStatus<ushort[]> words = _api.GetCommandStatus(new KsCommandStatus<ushort[]>(probe.Handle, 0, 0, false, false, false, true, false, false, false, KsError.errNoError, null));

            byte[] value = BitConverter.GetBytes(probe.Value);
            Assert.Equal(Enumerable.Range(0, 4).Select(i => BitConverter.ToUInt16(value, 2 * i)), words.Value);
        }

        [Fact]
        public void MemoryBitBelowTheOffsetIsWrittenAndRead()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));

            // Bit -1 of byte 10 is the top bit of byte 9, so byte 9 reads 0x80, and the same
            // negative offset reads the bit back.
            Assert.Equal(KsError.errNoError, _api.WriteMemoryBit(10, -1, true));

            Assert.Equal(0x80, _api.ReadMemoryByte(9).Value);
            Assert.True(_api.ReadMemoryBit(10, -1).Value);
        }
    }
}
