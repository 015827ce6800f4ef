using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace RennoLix.KINGSTAR.Local.Tests
{
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Api;
    using RennoLix.KINGSTAR.Local.Api;
    using RennoLix.RTX64.RTAPI.Diagnostics;

    /// <summary>
    /// The local API against the EtherCAT runtime's stand-in (stubs/KsRuntime), which Create starts the way the
    /// code does: as the RTSS image %KINGSTARDir%\bin\KSruntime.rtss through the real-time subsystem's stand-in,
    /// whose launch.txt runs the stand-in program for it. Each test has a state folder and a bus of its own.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class ApiTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ksapi-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Api _api = new Api();
        private readonly Motion _motion;

        public ApiTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "bin"));
            File.WriteAllText(Path.Combine(_dir, "bin", "KSruntime.rtss"), "");
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            Environment.SetEnvironmentVariable("KINGSTARDir", _dir);
            File.WriteAllLines(Path.Combine(_dir, "subsystem.txt"), new[] { "State=STARTED", "NAL=Started" });
            File.WriteAllText(Path.Combine(_dir, "launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            File.WriteAllLines(Path.Combine(_dir, "ksbus.txt"), new[]
            {
                "coupler EK1100 vendor=0x2 product=0x044c2c52",
                "io EL1008 vendor=0x2 product=0x03f03052 in=1",
                "io EL2008 vendor=0x2 product=0x07d83052 out=1",
                "axis Drive1 vendor=0x539 product=0x2200001 resolution=131072 0x6060:0=08",
            });
            _motion = new Motion(_api);
        }

        public void Dispose()
        {
            _api.Dispose();
            foreach (RTProcess process in RTProcess.EnumerateProcesses())
                try { process.Kill(); } catch (RennoLix.RTX64.RTX64Exception) { } // it may end on its own meanwhile
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("KINGSTARDir", null);
            Directory.Delete(_dir, true);
        }

        private void CreateAndStart()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);
        }

        [Fact]
        public void CreateStartsTheRuntimeAndLinksToIt()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));

            Assert.True(_api.Linked().Value);
            Assert.EndsWith("KSruntime.rtss", RTProcess.EnumerateProcesses().Single().ProcessName);
        }

        [Fact]
        public void SettingsMadeBeforeStartAreKept()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));

            Assert.Equal(KsError.errNoError, _api.SetCycleTime(0.5));
            Assert.Equal(KsError.errNoError, _api.SetConfiguredAxesCount(1));

            Assert.Equal(0.5, _api.GetFeatureStatus(KsFeature.featureCycleTime).Value);
            Assert.Equal(1, _api.GetConfiguredAxesCount().Value);
        }

        [Fact]
        public void StartBringsTheBusOfTheSettingToOp()
        {
            CreateAndStart();

            var status = new SubsystemStatus();
            Assert.Equal(KsError.errNoError, _api.GetStatus(status, null));
            Assert.Equal(EthercatState.ecatOP, status.State);
            Assert.Equal(new[] { 4, 2, 1 }, new[] { status.SlaveCount, status.IOCount, status.AxesCount });
            Assert.Equal("EL1008", _api.GetSlaveById(1).Value.Name);
            Assert.Equal(1u, _api.GetIOByIndex(1).Value.OutputLength);
            AxisDetails axis = _api.GetAxisByIndex(0).Value;
            Assert.Equal(new object[] { "Drive1", 0x539u, 131072 }, new object[] { axis.Status.Name, axis.Status.VendorId, axis.Resolution });
        }

        [Fact]
        public void IoImagesKeepWhatWasWritten()
        {
            CreateAndStart();

            Assert.Equal(KsError.errNoError, _api.WriteOutputByte(1, 0, 0xA5));
            Assert.Equal(KsError.errNoError, _api.ForceInputBit(0, 3, true));

            Assert.Equal(0xA5, _api.ReadOutputByte(1, 0).Value);
            Assert.True(_api.ReadInputBit(0, 3).Value);
            Assert.Equal(8, _api.ReadInputByte(0, 0).Value);
        }

        [Fact]
        public void SdoKeepsWhatWasWritten()
        {
            CreateAndStart();

            Assert.True(_api.CoeWriteSdoObject(3, 0x6060, 0, false, new byte[] { 1 }).Done);

            Assert.Equal(new byte[] { 1 }, _api.CoeReadSdoObject(3, 0x6060, 0, false, 1).Value);
        }

        [Fact]
        public void PoweredAxisReachesThePositionItIsSentTo()
        {
            CreateAndStart();
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);

            KsCommandStatus move = _motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            Assert.True(move.Busy);
            Assert.True(_api.WaitForCommand(5, false, move).Done);

            Assert.Equal(100, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
        }

        [Fact]
        public void AbortedMoveStopsWhereTheAxisIs()
        {
            CreateAndStart();
            _motion.PowerAxis(0, true, true, true);
            KsCommandStatus move = _motion.MoveAxisAbsolute(0, 1000, 100, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);

            Assert.True(_api.AbortCommand(move).CommandAborted);

            double stopped = _motion.GetAxisPosition(0, McSource.mcActualValue).Value;
            Thread.Sleep(100);
            Assert.InRange(stopped, 0, 999);
            Assert.Equal(stopped, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
        }

        [Fact]
        public void StopTakesTheBusOffline()
        {
            CreateAndStart();

            Assert.True(_api.Stop().Done);

            var status = new SubsystemStatus();
            _api.GetStatus(status, null);
            Assert.Equal(EthercatState.ecatOffline, status.State);
        }

        [Fact]
        public void DestroyEndsTheRuntime()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));

            Assert.Equal(KsError.errNoError, _api.Destroy());

            var probe = new Api();
            for (int i = 0; i < 100 && probe.SubsystemIsRunning().Value; i++)
                Thread.Sleep(20);
            Assert.False(probe.SubsystemIsRunning().Value);
            Assert.False(_api.Linked().Value);
        }

        [Fact]
        public void CallsBeforeCreateFindNoSubsystem()
        {
            Assert.Equal(KsError.errSubsystemNotRunning, _api.GetStatus(new SubsystemStatus(), null));
            Assert.Equal(KsError.errSubsystemNotRunning, _motion.GetAxisPosition(0, McSource.mcActualValue).ErrorId);
        }

        [Fact]
        public void RuntimeThatDoesNotAnswerTimesOut()
        {
            CreateAndStart();
            string host = File.ReadAllLines(Path.Combine(_dir, "processes.txt")).Single().Split('|')[6];
            Process.Start("kill", "-STOP " + host).WaitForExit();

            Assert.Equal(KsError.errTimeout, _api.ReadOutputByte(1, 0).ErrorId);
        }

        [Fact]
        public void WrongParametersAreRefused()
        {
            CreateAndStart();

            Assert.Equal(KsError.errWrongParameter, _api.CoeReadSdoObject(3, 0x6060, 0, false, 0).ErrorId);
            Assert.Equal(KsError.errWrongParameter, _api.WriteOutputByte(1, 1, 0xA5));
        }
    }
}
