/*
 * Exercises the local Api, and the Motion wrapper built on it, against a simulated runtime that a
 * RuntimeMachine sets up for each test: creation and linking, bringing the bus to OP, I/O and SDO
 * images, single-axis moves, gearing, diagnostics, shutdown and timeouts. xUnit builds a fresh
 * instance per test, so every test gets its own machine, Api and Motion, and Dispose closes the
 * Api before the machine. Most tests go through CreateAndStart, which needs Create to return
 * errNoError before the Start command is awaited. The timeout tests freeze the runtime's host
 * process with kill -STOP, taking its process id from the machine's processes.txt.
 */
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
    using RennoLix.RTX64.RTAPI.Threading;
    using RennoLix.Tests;

    /// <summary>
    /// The local API against the EtherCAT runtime's stand-in (stubs/KsRuntime), which Create starts the way the
    /// code does: as the RTSS image %KINGSTARDir%\bin\KSruntime.rtss through the real-time subsystem's stand-in,
    /// whose launch.txt runs the stand-in program for it. Each test has a state folder and a bus of its own.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class ApiTests : IDisposable
    {
        /// <summary>
        /// Four devices in bus order: coupler, input module, output module and one axis. GetStatus
        /// therefore counts 4 slaves, 2 I/O modules and 1 axis, and the axis is slave 3, the
        /// address the SDO tests use. The axis line also sets the resolution that is read back as
        /// 131072 and gives a starting value for object 0x6060:0.
        /// </summary>
        private readonly RuntimeMachine _machine = new RuntimeMachine("ksapi-tests",
            "coupler EK1100 vendor=0x2 product=0x044c2c52",
            "io EL1008 vendor=0x2 product=0x03f03052 in=1",
            "io EL2008 vendor=0x2 product=0x07d83052 out=1",
            "axis Drive1 vendor=0x539 product=0x2200001 resolution=131072 0x6060:0=08");
        /// <summary>
        /// One Api per test; the Motion below issues its commands through this same instance, so
        /// both share one link to the runtime.
        /// </summary>
        private readonly Api _api = new Api();
        private readonly Motion _motion;

        public ApiTests()
        {
            // Built here rather than in a field initializer because it needs the _api field, which
            // an initializer cannot read.
            _motion = new Motion(_api);
        }

        public void Dispose()
        {
            // Reverse order of creation: the client is disposed while the runtime it is linked to
            // still exists, and the machine goes last.
            _api.Dispose();
            _machine.Dispose();
        }

        private void CreateAndStart()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            // Start returns at once with a command status; WaitForCommand waits on it with a limit
            // of 5 and Done must be set, so every test using this helper runs with the bus up.
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);
        }

        [Fact]
        public void CreateStartsTheRuntimeAndLinksToIt()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));

            Assert.True(_api.Linked().Value);
            // Single also asserts that exactly one RTSS process runs in this test's state folder,
            // the one Create launched.
            Assert.EndsWith("KSruntime.rtss", RTProcess.EnumerateProcesses().Single().ProcessName);
        }

        [Fact]
        public void StartBringsTheBusOfTheSettingToOp()
        {
            CreateAndStart();

            var status = new SubsystemStatus();
            Assert.Equal(KsError.errNoError, _api.GetStatus(status, null));
            Assert.Equal(EthercatState.ecatOP, status.State);
            Assert.Equal(new[] { 4, 2, 1 }, new[] { status.SlaveCount, status.IOCount, status.AxesCount });
            // Slave ids follow bus order from 0, so id 1 is the second line; I/O index 1 is the
            // output module, whose out=1 gives one output byte.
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
            // Forces input bit 3 of module 0 in the runtime's image, which ReadInputBit and
            // ReadInputByte then see.
            Assert.Equal(KsError.errNoError, _api.ForceInputBit(0, 3, true));

            Assert.Equal(0xA5, _api.ReadOutputByte(1, 0).Value);
            Assert.True(_api.ReadInputBit(0, 3).Value);
            // With only bit 3 set, the byte reads 1 << 3 = 8, which also shows that the other
            // seven bits stayed clear.
            Assert.Equal(8, _api.ReadInputByte(0, 0).Value);
        }

        [Fact]
        public void SdoKeepsWhatWasWritten()
        {
            CreateAndStart();

            // Writes one byte to object 0x6060:0 of the axis, slave 3; the bus line started it at
            // 08, so reading 1 back proves the write took.
            Assert.True(_api.CoeWriteSdoObject(3, 0x6060, 0, false, new byte[] { 1 }).Done);

            Assert.Equal(new byte[] { 1 }, _api.CoeReadSdoObject(3, 0x6060, 0, false, 1).Value);
        }

        [Fact]
        public void PoweredAxisReachesThePositionItIsSentTo()
        {
            CreateAndStart();
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);

            KsCommandStatus move = _motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            // An absolute move returns before the axis gets there: the status is still Busy, and
            // only the wait ends it.
            Assert.True(move.Busy);
            Assert.True(_api.WaitForCommand(5, false, move).Done);

            Assert.Equal(100, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
        }

        [Fact]
        public void BufferedMoveStartsWhenTheMoveBeforeItIsDone()
        {
            CreateAndStart();
            _motion.PowerAxis(0, true, true, true);

            KsCommandStatus first = _motion.MoveAxisRelative(0, 10, 100, 1000, 1000, 0, McBufferMode.mcAborting);
            KsCommandStatus second = _motion.MoveAxisRelative(0, 10, 100, 1000, 1000, 0, McBufferMode.mcBuffered);

            // Buffered behind the first move, the second is accepted but does not become active
            // until the first is done.
            Assert.True(second.Busy && !second.Active);
            Assert.True(_api.WaitForCommand(5, false, second).Done);
            Assert.True(_api.GetCommandStatus(first).Done);
            // Two relative moves of 10 from 0 end at 10 + 10 = 20, compared to 6 decimal places.
            Assert.Equal(20, _motion.GetAxisPosition(0, McSource.mcActualValue).Value, 6);
        }

        [Fact]
        public void StopLocksTheAxisUntilItStands()
        {
            CreateAndStart();
            _motion.PowerAxis(0, true, true, true);
            KsCommandStatus jog = _motion.JogAxis(0, 100, 1000, 1000, 0, McDirection.mcPositiveDirection);
            // The jog is already at its velocity when its command returns, so the stop below acts
            // on a moving axis.
            Assert.True(jog.InVelocity && jog.Busy);

            KsCommandStatus stop = _motion.StopAxis(0, 400, 0);

            // While decelerating the axis is locked: any new move is refused with
            // errWrongAxisState until the stop is done.
            Assert.Equal(AxisState.axisLocked, _motion.GetAxisState(0).Value);
            Assert.Equal(KsError.errWrongAxisState, _motion.MoveAxisRelative(0, 10, 100, 1000, 1000, 0, McBufferMode.mcAborting).ErrorId);
            Assert.True(_api.WaitForCommand(5, false, stop).Done);
            // Completing the stop marks the jog CommandAborted, and the axis falls back to
            // standstill.
            Assert.True(_api.GetCommandStatus(jog).CommandAborted);
            Assert.Equal(AxisState.axisStandStill, _motion.GetAxisState(0).Value);
        }

        [Fact]
        public void HomingTravelsToTheSwitchAndTakesThePosition()
        {
            CreateAndStart();
            _motion.PowerAxis(0, true, true, true);
            // Moves out to 50 first so that the homing, run in the negative direction, has
            // distance to cover; the returned status is not checked.
            _api.WaitForCommand(5, false, _motion.MoveAxisAbsolute(0, 50, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting));

            KsCommandStatus home = _motion.HomeAxis(0, 10, 500, 0, 1000, 1000, 0, McDirection.mcNegativeDirection, McHomingMode.homingSoft);

            // Homing is still under way when HomeAxis returns, and the position read here lies
            // between 0 and the start at 50.
            Assert.Equal(AxisState.axisHoming, _motion.GetAxisState(0).Value);
            Assert.InRange(_motion.GetAxisPosition(0, McSource.mcActualValue).Value, 0, 50);
            Assert.True(_api.WaitForCommand(5, false, home).Done);
            AxisStatus status = _motion.GetAxesStatus(new[] { 0 }).Value[0];
            // After homing, the actual position is the 10 passed to HomeAxis, the axis counts as
            // homed and the home switch reads true.
            Assert.Equal(new object[] { 10.0, true, true }, new object[] { status.PositionActualValue, status.IsHomed, status.HomeAbsSwitch });
        }

        [Fact]
        public void GearedAxisFollowsItsMaster()
        {
            // Appends a second axis to the bus file before Create, so Drive2 becomes axis index 1
            // for the gearing.
            File.AppendAllLines(_machine.PathOf("ksbus.txt"), new[] { "axis Drive2 vendor=0x539" });
            CreateAndStart();
            _motion.PowerAxis(0, true, true, true);
            _motion.PowerAxis(1, true, true, true);

            KsCommandStatus gear = _motion.SetAxisGear(0, 1, false, 2, McSource.mcActualValue, 1000, 1000, 0, McBufferMode.mcAborting);
            Assert.True(gear.InSync);
            Assert.True(_api.WaitForCommand(5, false, _motion.MoveAxisRelative(0, 15, 300, 1000, 1000, 0, McBufferMode.mcAborting)).Done);

            // Axis 0 moves 15 and axis 1 follows to 30, twice the master's travel, matching the 2
            // passed to SetAxisGear.
            Assert.Equal(30, _motion.GetAxisPosition(1, McSource.mcActualValue).Value, 6);
            Assert.Equal(AxisState.axisSynchronizedMotion, _motion.GetAxisState(1).Value);
            // Once geared, axis 1 is in synchronized motion, and the call with the two axes
            // swapped is refused with errWrongParameter.
            Assert.Equal(KsError.errWrongParameter, _motion.SetAxisGear(1, 0, false, 1, McSource.mcActualValue, 0, 0, 0, McBufferMode.mcAborting).ErrorId);
        }

        [Fact]
        public void AxisMapsTheObjectsOfItsAccessModeAndFeatures()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            // Access mode and actual velocity are set between Create and Start, which is the order
            // this test keeps so that they show in the axis's mapping.
            _api.SetAxisAccessMode(KsAccessMode.accessPosVel);
            _api.EnableActualVelocity(true);
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);

            AxisDetails axis = _api.GetAxisByIndex(0).Value;

            // Inputs in order: status word, position, velocity, torque and mode display.
            // accessPosVel with actual velocity maps all but torque, and the outputs below follow
            // the same pattern.
            Assert.Equal(new[] { true, true, true, false, true }, new[] { axis.StatusWord, axis.ActualPosition, axis.ActualVelocity, axis.ActualTorque, axis.MopDisplay });
            Assert.Equal(new[] { true, true, true, false, true }, new[] { axis.ControlWord, axis.TargetPosition, axis.TargetVelocity, axis.TargetTorque, axis.Mop });
        }

        [Fact]
        public void DiagnosticsShowTheLineOfSlavesAndTheirErrorCountersUntilReset()
        {
            // Replaces the bus with a coupler and one drive whose second frame CRC counter starts
            // at 3 and whose cyclic working-counter count starts at 7, as the asserts below read
            // them.
            _machine.Bus("coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539 crc=0,3 wc=7");
            CreateAndStart();

            var diagnostics = new SubsystemDiagnostics();
            Assert.Equal(KsError.errNoError, _api.GetStatus(new SubsystemStatus(), diagnostics));

            SlaveDiagnostics coupler = diagnostics.Slaves[0], drive = diagnostics.Slaves[1];
            // Port addresses list each port's neighbour: the coupler's port 1 holds the drive's
            // fixed address and the drive's port 0 holds the coupler's; all other ports read 0.
            Assert.Equal(new ushort[] { 0, drive.FixedAddress, 0, 0 }, coupler.PortAddress);
            Assert.Equal(new ushort[] { coupler.FixedAddress, 0, 0, 0 }, drive.PortAddress);
            Assert.Equal((ushort)EthercatState.ecatOP, drive.AlStatus);
            Assert.Equal(new object[] { (byte)3, 7u }, new object[] { drive.FrameCrc[1], drive.CyclicWc });
            // Writing 1 to 0xF200:0x10 at address 0xFFFF clears the counters, as the second
            // GetStatus into the same diagnostics object shows.
            Assert.True(_api.CoeWriteSdoObject(0xFFFF, 0xF200, 0x10, false, new byte[] { 1 }).Done);
            _api.GetStatus(new SubsystemStatus(), diagnostics);
            Assert.Equal(new object[] { (byte)0, 0u }, new object[] { diagnostics.Slaves[1].FrameCrc[1], diagnostics.Slaves[1].CyclicWc });
        }

        [Fact]
        public void AbortedMoveStopsWhereTheAxisIs()
        {
            CreateAndStart();
            _motion.PowerAxis(0, true, true, true);
            KsCommandStatus move = _motion.MoveAxisAbsolute(0, 1000, 100, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);

            // The move to 1000 at velocity 100 is still running, so the abort returns with
            // CommandAborted already set.
            Assert.True(_api.AbortCommand(move).CommandAborted);

            double stopped = _motion.GetAxisPosition(0, McSource.mcActualValue).Value;
            // Sampling, waiting 100 and sampling again checks that the axis holds the position
            // where it was aborted, short of the target 1000.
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

            // A fresh Api that was never created only probes whether the runtime still runs;
            // WaitUntil polls until it reports the runtime gone.
            var probe = new Api();
            RuntimeMachine.WaitUntil(() => !probe.SubsystemIsRunning().Value);
            Assert.False(_api.Linked().Value);
        }

        [Fact]
        public void RuntimeThatDoesNotAnswerTimesOut()
        {
            CreateAndStart();
            // processes.txt holds one line for the runtime; its seventh pipe-separated field is
            // the process id that kill takes.
            string host = File.ReadAllLines(_machine.PathOf("processes.txt")).Single().Split('|')[6];
            // SIGSTOP freezes the runtime so that it answers nothing, and the next command ends in
            // errTimeout instead of blocking.
            Process.Start("kill", "-STOP " + host).WaitForExit();

            Assert.Equal(KsError.errTimeout, _api.ReadOutputByte(1, 0).ErrorId);
        }

        [Fact]
        public void AnAbortTheRuntimeDoesNotAnswerTimesOut()
        {
            CreateAndStart();
            _motion.PowerAxis(0, true, true, true);
            KsCommandStatus move = _motion.MoveAxisAbsolute(0, 1000, 100, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            Process.Start("kill", "-STOP " + RuntimeHost()).WaitForExit();

            // An abort sent to the frozen runtime ends in errTimeout as well.
            Assert.Equal(KsError.errTimeout, _api.AbortCommand(move).ErrorId);
        }

        [Fact]
        public void AnAnswerThatComesAfterTheTimeoutIsNotTakenForTheNextCommand()
        {
            CreateAndStart();
            string host = RuntimeHost();
            Process.Start("kill", "-STOP " + host).WaitForExit();
            // This request times out but stays in the command memory, where the runtime finds it
            // once resumed.
            Assert.Equal(KsError.errTimeout, _motion.SetAxisDirection(0, McPolarity.mcNegative));

            Process.Start("kill", "-CONT " + host).WaitForExit();
            // The runtime answers the request it was left with: its reply at 4, then its acknowledgement.
            var reply = new byte[4];
            // Polls until the reply word at offset 4 of the command memory is no longer 0.
            RuntimeMachine.WaitUntil(() =>
            {
                // Holds the lock on CmdMemory so that this Seek and Read are not interleaved with
                // another use of the same stream position.
                lock (_api.CmdMemory)
                {
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(reply, 0, 4);
                    return BitConverter.ToInt32(reply, 0) != 0;
                }
            });
            // Leaves time for the acknowledgement that follows the reply.
            Thread.Sleep(100);

            // The second call gets an answer other than errTimeout, which is its own answer and
            // not the leftover reply.
            Assert.Equal(KsError.errFeatureUnavailable, _motion.SetAxisDirection(0, McPolarity.mcNegative));
        }

        [Fact]
        public void ACommandAfterALateAcknowledgementWaitsForItsOwnAnswer()
        {
            CreateAndStart();
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);
            Assert.True(_api.WaitForCommand(5, false, _motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting)).Done);

            // The acknowledgement of an earlier command, which came after that command had timed out.
            new RTEventWaitHandle(false, EventResetMode.AutoReset, "KsCmdAckEvt" + Api.InstanceSuffix(0)).Set();

            // The read still returns 100, its own answer, rather than ending on the stray
            // acknowledgement.
            Assert.Equal(100, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
        }

        private string RuntimeHost() => File.ReadAllLines(_machine.PathOf("processes.txt")).Single().Split('|')[6];

        [Fact]
        public void CleanupClosesTheLevelOfAFolderAnotherClientRemoved()
        {
            CreateAndStart();
            UserVariable folder = _api.AddVariable("Folder", KsLogDataType.logDirectory).Value;
            Assert.Equal(KsError.errNoError, _api.AddVariable("Speed", KsLogDataType.logDouble, folder).ErrorId);
            var other = new Api();
            // A second client linked to the same runtime removes the folder the first one created;
            // disposing it in finally keeps a failing assert from leaving its link open.
            try
            {
                Assert.Equal(KsError.errNoError, other.Create(0, 1));
                Assert.Equal(KsError.errNoError, other.RemoveVariable(other.GetVariable("Folder").Value));
            }
            finally
            {
                other.Dispose();
            }

            // CleanupVariable has to close the folder's level even though the folder is gone,
            // leaving only the entry of key 0 in VarMemories.
            _api.CleanupVariable();

            Assert.Equal(new ulong[] { 0 }, _api.VarMemories.Select(e => e.Key));
        }

        [Fact]
        public void WrongParametersAreRefused()
        {
            CreateAndStart();

            // A read of 0 bytes is refused.
            Assert.Equal(KsError.errWrongParameter, _api.CoeReadSdoObject(3, 0x6060, 0, false, 0).ErrorId);
            // Output module 1 has one byte, so offset 1 is out of range.
            Assert.Equal(KsError.errWrongParameter, _api.WriteOutputByte(1, 1, 0xA5));
        }
    }
}
