/*
 * Checks runtime functions beyond single-axis moves, through both the raw Api with Motion and the
 * Subsystem object model, against a per-test simulated runtime whose bus holds a master, two I/O
 * modules, two axes and a group of both axes. Raw tests start with CreateStartAndPower, which
 * powers axis 0 only; object-model tests build a Subsystem and await its commands with WaitAsync.
 * The Subsystem is kept in a field so that Dispose can release it before the Api and the machine.
 * Several tests sample state while a command is still busy, to watch the runtime's images change
 * as it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.KINGSTAR.Local.Class;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.Local.Tests
{
    /// <summary>
    /// The runtime's functions beyond the single-axis moves, through the local API and its object model against the
    /// EtherCAT runtime's stand-in: groups, their splines and kinematics, touch probes, cam switches, triggers, the
    /// tuning console's aliases, unit conversion and object dictionary, an axis's soft limits read back, the
    /// data log's drive values, the master's diagnostics and the message logs' buffer-full entry. A state folder and
    /// bus per test.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class RuntimeFunctionTests : IDisposable
    {
        /// <summary>
        /// Slave order leaves the master out: Slaves[0] and Slaves[1] are the input and output
        /// modules, Slaves[2] is DriveX (alias 7, with a value for 0x6060:0) and Slaves[3] is
        /// DriveY. The group line puts axes 0 and 1 in group XY.
        /// </summary>
        private readonly RuntimeMachine _machine = new RuntimeMachine("ksfunctions-tests",
            "master KINGSTAR vendor=0x539 product=0x4b53 serial=7 lost=5,2",
            "io EL1008 vendor=0x2 in=1 alias=3",
            "io EL2008 vendor=0x2 out=1",
            "axis DriveX vendor=0x539 alias=7 0x6060:0=08",
            "axis DriveY vendor=0x539",
            "group XY axes=0,1");
        private readonly Api.Api _api = new Api.Api();
        private readonly Motion _motion;
        /// <summary>
        /// Set only by the object-model tests; the raw Api tests leave it null.
        /// </summary>
        private Subsystem _subsystem;

        public RuntimeFunctionTests()
        {
            _motion = new Motion(_api);
        }

        public void Dispose()
        {
            // Null-conditional because the raw Api tests never create a Subsystem; it goes before
            // the Api and the machine.
            _subsystem?.Dispose();
            _api.Dispose();
            _machine.Dispose();
        }

        private void CreateStartAndPower()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);
            // Only axis 0 is powered; tests that move the group power axis 1 themselves.
            Assert.True(_motion.PowerAxis(0, true, true, true).Done);
        }

        private async Task<Subsystem> StartedSubsystem()
        {
            // Kept in the field for Dispose. The third argument is the one the stop test sets to
            // 1000 for a tick once a second; here it is 10.
            _subsystem = new Subsystem(0, 0, 10);
            // Start's task must finish within RuntimeMachine's patience before the test goes on.
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            return _subsystem;
        }

        [Fact]
        public async Task TheStateIsStoppedWhenTheWaitForTheStopEnds()
        {
            // A tick once a second: only the stop's own completion can have read the state.
            _subsystem = new Subsystem(0, 0, 1000);
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            Assert.True(_subsystem.Started);

            await _subsystem.Stop().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            // With one tick a second, reading ecatOffline right after the wait shows that the
            // stop's completion set the state itself.
            Assert.Equal(EthercatState.ecatOffline, _subsystem.State);
            Assert.False(_subsystem.Started);
        }

        [Fact]
        public async Task TheGroupOfTheBusMovesItsAxesInLineToTheEndPoint()
        {
            Subsystem subsystem = await StartedSubsystem();
            // Groups are listed only after the start has gone through, so the test waits until the
            // one from the bus setting shows.
            RuntimeMachine.WaitUntil(() => subsystem.Groups.Count == 1);
            IGroup group = subsystem.Groups[0];
            Assert.Equal(new[] { "DriveX", "DriveY" }, group.Axes.Select(a => a.Name));
            foreach (IAxis axis in subsystem.Axes)
                await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            // The group is not enabled yet, so the move throws KsException; the identical call
            // succeeds once Enable is set.
            Assert.Throws<KsException>(() => group.MoveLinearAbsolute(new[] { 30.0, 40.0 }, 100, 1000, 1000, 0, McCoordSystem.mcAxisCoordSystem,
                McBufferMode.mcAborting, McTransitionMode.mcNone, new double[1]));

            group.Enable = true;
            IMoveLinearCommand move = group.MoveLinearAbsolute(new[] { 30.0, 40.0 }, 100, 1000, 1000, 0, McCoordSystem.mcAxisCoordSystem,
                McBufferMode.mcAborting, McTransitionMode.mcNone, new double[1]);

            Assert.Equal(GroupState.groupMoving, group.State);
            double[] midway = group.AxesPosition.ToArray();
            Assert.InRange(midway[0], 0, 30);
            // The line from 0,0 to 30,40 keeps y = x · 40 / 30, so at any sample y is x · 4 / 3,
            // within 6 decimals.
            Assert.Equal(midway[0] * 4 / 3, midway[1], 6);
            await move.WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            Assert.Equal(new[] { 30.0, 40.0 }, group.AxesPosition.Select(p => Math.Round(p, 6)));
            Assert.Equal(GroupState.groupStandStill, group.State);
        }

        [Fact]
        public void ASplineMoveTakesTheGroupThroughEveryPointUntilTheSplineIsDeleted()
        {
            CreateStartAndPower();
            Assert.True(_motion.PowerAxis(1, true, true, true).Done);
            Assert.Equal(KsError.errNoError, _motion.EnableGroup(0));
            McSplineData Point(double x, double y) => new McSplineData { Point = new[] { x, y }, Velocity = 100 };
            // Spline 1 of group 0, through 10,10 and 20,0; MoveSpline and DeleteSpline refer to it
            // by that same 1.
            Assert.False(_motion.CreateSpline(0, McSplineMode.mcBSplines, 1, 2, new[] { Point(10, 10), Point(20, 0) }, null).Error);

            // Four seconds, so that the samples still find the peak while the machine is busy.
            KsCommandStatus move = _motion.MoveSpline(0, 1, McCoordSystem.mcAxisCoordSystem, McBufferMode.mcAborting, McTransitionMode.mcNone, null, 4);
            double highest = 0;
            // Samples the set value of y for as long as the move is busy, keeping the highest.
            while (_api.GetCommandStatus(move).Busy)
                highest = Math.Max(highest, _motion.GetGroupPosition(0, McCoordSystem.mcAxisCoordSystem, McSource.mcSetValue).Value[1]);

            // The peak of y, at the point 10,10, must be found between 9 and 10 plus 1e-9.
            Assert.InRange(highest, 9, 10 + 1e-9);
            // The move ends at the last point, 20,0.
            Assert.Equal(new[] { 20.0, 0 }, _motion.GetGroupPosition(0, McCoordSystem.mcAxisCoordSystem, McSource.mcSetValue).Value.Take(2).Select(p => Math.Round(p, 6)));
            Assert.Equal(KsError.errNoError, _motion.DeleteSpline(0, 1));
            // Once deleted, spline 1 no longer exists and MoveSpline is refused.
            Assert.Equal(KsError.errWrongParameter, _motion.MoveSpline(0, 1, McCoordSystem.mcAxisCoordSystem, McBufferMode.mcAborting, McTransitionMode.mcNone, null, 0.4).ErrorId);
        }

        [Fact]
        public void AMoveInProductCoordinatesGoesThroughTheCartesianTransformSet()
        {
            CreateStartAndPower();
            Assert.True(_motion.PowerAxis(1, true, true, true).Done);
            Assert.Equal(KsError.errNoError, _motion.EnableGroup(0));
            var scara = new McKinRef { KinType = McKinType.kinSCARA4D1, KinParameters = new[] { 1.0, 2, 3 } };
            // Sets a SCARA kinematic with three parameters, then a frame shifted by 10,20 and
            // turned 90 on the third angle, both immediately; the reads below return both
            // unchanged.
            Assert.False(_motion.SetKinTransform(0, scara, McExecutionMode.mcImmediately).Error);
            Assert.False(_motion.SetCartesianTransform(0, 10, 20, 0, 0, 0, 90, McExecutionMode.mcImmediately).Error);

            McKinRef kin = _motion.GetKinTransform(0).Value;
            McCartTransParams frame = _motion.GetCartesianTransform(0).Value;
            Assert.Equal(McKinType.kinSCARA4D1, kin.KinType);
            Assert.Equal(new[] { 1.0, 2, 3 }, kin.KinParameters);
            Assert.Equal(new[] { 10.0, 20, 0, 0, 0, 90 }, new[] { frame.TransX, frame.TransY, frame.TransZ, frame.RotAngle1, frame.RotAngle2, frame.RotAngle3 });
            // A move to 5,0 in product coordinates: turning 5,0 by 90 gives 0,5, and shifting by
            // 10,20 gives 10,25, which is where the axis and machine coordinates end.
            _api.WaitForCommand(5, false, _motion.MoveLinearAbsolute(0, new[] { 5.0, 0 }, 100, 1000, 1000, 0, McCoordSystem.mcProductCoordSystem,
                McBufferMode.mcAborting, McTransitionMode.mcNone, new double[1]));

            double[] Position(McCoordSystem system) => _motion.GetGroupPosition(0, system, McSource.mcSetValue).Value.Take(2).Select(p => Math.Round(p, 6)).ToArray();
            Assert.Equal(new[] { 10.0, 25 }, Position(McCoordSystem.mcAxisCoordSystem));
            Assert.Equal(new[] { 10.0, 25 }, Position(McCoordSystem.mcMachineCoordSystem));
            // Read back in product coordinates, the set point is the target 5,0.
            Assert.Equal(new[] { 5.0, 0 }, Position(McCoordSystem.mcProductCoordSystem));
        }

        [Fact]
        public void TouchProbeRecordsWhereTheAxisIsAtTheInputsEdge()
        {
            CreateStartAndPower();
            // A constant-velocity move keeps the axis moving while the probe waits.
            _motion.MoveAxisVelocity(0, 100, 1000, 1000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);

            // Armed on input 0 bit 2; the probe stays busy until that input's edge.
            KsCommandStatus<double> probe = _motion.SetAxisTouchProbe(0, new McProbeTrigger { Index = 0, Offset = 2 }, false, 0, 0);
            Assert.True(probe.Busy);
            // Lets the axis get going, so that the positions before and after the edge differ.
            Thread.Sleep(50);
            double before = _motion.GetAxisPosition(0, McSource.mcActualValue).Value;
            _api.ForceInputBit(0, 2, true);
            double after = _motion.GetAxisPosition(0, McSource.mcActualValue).Value;

            probe = _api.WaitForCommand(5, false, probe);
            Assert.True(probe.Done);
            // The recorded position lies between the samples taken just before and just after the
            // bit was forced.
            Assert.InRange(probe.Value, before, after);
        }

        [Fact]
        public void AStatusPolledAsWordsHoldsEveryWordOfTheValue()
        {
            CreateStartAndPower();
            _api.WaitForCommand(5, false, _motion.MoveAxisAbsolute(0, 12.5, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting));
            // The axis stands at 12.5, so the probe records that position.
            KsCommandStatus<double> probe = _motion.SetAxisTouchProbe(0, new McProbeTrigger { Index = 0, Offset = 2 }, false, 0, 0);
            _api.ForceInputBit(0, 2, true);
            probe = _api.WaitForCommand(5, false, probe);

            // Asks the same command, by its handle, for its value as ushort words instead of a
            // double.
            KsCommandStatus<ushort[]> words = _api.GetCommandStatus(new KsCommandStatus<ushort[]>(probe.Handle, 0, 0, false, false, false, true, false, false, false, KsError.errNoError, null));

            byte[] value = BitConverter.GetBytes(probe.Value);
            // Word i is bytes 2i and 2i+1 of the double's eight bytes, in BitConverter's order on
            // both sides, so the four words together hold the whole value.
            Assert.Equal(Enumerable.Range(0, 4).Select(i => BitConverter.ToUInt16(value, 2 * i)), words.Value);
        }

        [Fact]
        public void CamSwitchSetsItsTrackWhileTheAxisIsInsideTheSwitch()
        {
            CreateStartAndPower();
            // Track 0 is on from 10 to 20 and drives output module 1 bit 4.
            var cam = new McCamSwitch { TrackNumber = 0, FirstOnPosition = 10, LastOnPosition = 20 };

            KsCommandStatus cams = _motion.SetAxisCamSwitch(0, new[] { cam }, new[] { new McOutput { Index = 1, Offset = 4 } }, new[] { new McTrack() }, 1, McSource.mcSetValue);

            Assert.True(cams.Busy);
            // At 0 the axis is outside the switch, so the output is clear.
            Assert.False(_api.ReadOutputBit(1, 4).Value);
            _api.WaitForCommand(5, false, _motion.MoveAxisAbsolute(0, 15, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting));
            // 15 lies inside 10 to 20, so the bit is set; 25 is past the last on position, so the
            // move there clears it again.
            Assert.True(_api.ReadOutputBit(1, 4).Value);
            _api.WaitForCommand(5, false, _motion.MoveAxisAbsolute(0, 25, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting));
            Assert.False(_api.ReadOutputBit(1, 4).Value);
        }

        [Fact]
        public void AMoveBufferedBehindAWaitForATriggerRunsWhenTheTriggerFires()
        {
            CreateStartAndPower();
            // Trigger 0 fires when input 0 bit 5 equals 1.
            var input = new McTriggerSource { SourceType = McTriggerSourceType.triggerIoInput, Type = McTriggerType.triggerEqual, Value = 1, SourceIndex = 0, SourceBitOffset = 5, DataType = KsLogDataType.logBool };
            Assert.Equal(KsError.errNoError, _api.SetTrigger(0, input));

            KsCommandStatus wait = _motion.AxisWaitForTrigger(0, 0, McBufferMode.mcAborting);
            // Buffered behind the wait, so the relative move of 10 cannot start before the trigger
            // fires.
            KsCommandStatus move = _motion.MoveAxisRelative(0, 10, 1000, 10000, 10000, 0, McBufferMode.mcBuffered);
            // Gives time in which a move that did not wait would already have started.
            Thread.Sleep(50);

            Assert.True(_api.GetCommandStatus(wait).Busy);
            Assert.Equal(0, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
            // Forcing the bit fires the trigger; the wait finishes and the buffered move runs to
            // 10.
            _api.ForceInputBit(0, 5, true);
            Assert.True(_api.WaitForCommand(5, false, move).Done);
            Assert.True(_api.GetCommandStatus(wait).Done);
            Assert.Equal(10, _motion.GetAxisPosition(0, McSource.mcActualValue).Value, 6);
        }

        [Fact]
        public async Task WithAliasesEnabledTheObjectModelAddressesItsAxisByItsAlias()
        {
            Subsystem subsystem = await StartedSubsystem();
            IAxis axis = subsystem.Axes[0];
            // Aliases from the bus setting: 7 for DriveX and 3 for the input module.
            Assert.Equal(new[] { 7, 3 }, new[] { axis.Alias, subsystem.IoModules[0].Alias });

            // Switches the object model to alias addressing before the axis is powered.
            subsystem.Alias = true;
            axis.UnitConversion = true;
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            Assert.True(subsystem.Alias);
            Assert.Equal(7, axis.IndexAlias);
            RuntimeMachine.WaitUntil(() => axis.State == AxisState.axisStandStill);
            // Axis 1 stays disabled, so the power command addressed by alias 7 reached DriveX
            // only.
            Assert.Equal(AxisState.axisDisabled, subsystem.Axes[1].State);
            // The unit conversion went to the axis of alias 7: the object model reads it back from there.
            axis.UpdateConfiguration();
            Assert.True(axis.UnitConversion);
        }

        [Fact]
        public async Task SoftLimitsWrittenThroughTheAxisAreReadBackByItsConfiguration()
        {
            Subsystem subsystem = await StartedSubsystem();
            IAxis axis = subsystem.Axes[0];
            // Limits and flags are written through the axis; UpdateConfiguration then reads them
            // back from the runtime, and all must match what was written.
            axis.PositiveSoftLimit = 50;
            axis.NegativeSoftLimit = -20;
            axis.EnablePositiveSoftLimit = true;
            axis.EnableNegativeSoftLimit = true;
            axis.EnablePositionLagMonitoring = true;

            axis.UpdateConfiguration();

            Assert.Equal(new object[] { 50.0, -20.0, true, true, true },
                new object[] { axis.PositiveSoftLimit, axis.NegativeSoftLimit, axis.EnablePositiveSoftLimit, axis.EnableNegativeSoftLimit, axis.EnablePositionLagMonitoring });
        }

        [Fact]
        public async Task AWrittenAliasIsReadBackByIndexAndAddressesItsDevice()
        {
            Subsystem subsystem = await StartedSubsystem();
            IAxis axis = subsystem.Axes[0];
            IModule module = subsystem.IoModules[1];
            axis.Alias = 9;
            // Aliases written to DriveX and the output module, then enabled for addressing; each
            // UpdateConfiguration reads its device's alias back.
            module.Alias = 4;

            subsystem.Alias = true;
            axis.UpdateConfiguration();
            module.UpdateConfiguration();
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            // The written aliases come back as IndexAlias, and the module's AliasAddress is its
            // alias 4.
            Assert.Equal(new[] { 9, 4, 4 }, new[] { axis.IndexAlias, module.IndexAlias, module.AliasAddress });
            // DriveX reaching standstill shows that the power command addressed by alias 9 reached
            // it.
            RuntimeMachine.WaitUntil(() => axis.State == AxisState.axisStandStill);
        }

        [Fact]
        public async Task TheObjectDictionaryListsTheDrivesObjects()
        {
            Subsystem subsystem = await StartedSubsystem();

            // List 0 holds sizes, and its first entry, 3, is the number of objects that list 1
            // returns.
            ushort[] sizes = await subsystem.Slaves[2].CoeReadSdoODList(0).GetValueAsync(5000, false);
            ushort[] objects = await subsystem.Slaves[2].CoeReadSdoODList(1).GetValueAsync(5000, false);
            // Describes entry 0x6060:0 of DriveX; its bit length of 8 fits the one-byte value the
            // bus line sets.
            SdoEntryDescription mode = await subsystem.Slaves[2].CoeReadSdoEntryDescription(0x6060, 0).GetValueAsync(5000, false);

            Assert.Equal(new ushort[] { 0x1008, 0x1018, 0x6060 }, objects);
            Assert.Equal(3, sizes[0]);
            Assert.Equal(new object[] { (ushort)0x0005, (ushort)8, (ushort)0x3F }, new object[] { mode.DataType, mode.BitLength, mode.ObjectAccess });
        }

        [Fact]
        public async Task TheLogOfAMoveHoldsTheDrivesLagAndTheTorqueTheMotionTakes()
        {
            Subsystem subsystem = await StartedSubsystem();
            IAxis axis = subsystem.Axes[0];
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            // A double channel on axis 0 for the given variable.
            KsLogChannel Channel(KsLogVariable variable) =>
                new KsLogChannel { Source = KsLogSource.logAxis, Index = 0, Variable = variable, DataType = KsLogDataType.logDouble };

            // Four channels logged from now on, with 0.2 as the last argument, in this order:
            // interpolated position, actual position, following error, actual torque.
            ILogCommand log = subsystem.Log(new[] { Channel(KsLogVariable.logInterpolationPosition), Channel(KsLogVariable.logActualPosition),
                Channel(KsLogVariable.logFollowingError), Channel(KsLogVariable.logActualTorque) }, 0, 0, KsLogTriggerType.logImmediately, 0.2);
            // Started after the log begins, so the samples include the move from standstill.
            axis.MoveVelocity(1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            await log.WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            // Each point's bytes decode as one double, giving one array per channel.
            double[][] points = log.Channels.Select(c => c.PointsData.Select(p => BitConverter.ToDouble(p, 0)).ToArray()).ToArray();
            Assert.Equal(2, points[2].Max(), 6);
            // At every sample the following error equals the interpolated minus the actual
            // position, within 1e-9.
            Assert.True(points[0].Zip(points[1], (set, actual) => set - actual).Zip(points[2], (lag, error) => Math.Abs(lag - error) < 1e-9).All(same => same));
            // The following error peaks at 2, and torque ranges from 0 to 1 over the log.
            Assert.Equal(1, points[3].Max(), 6);
            Assert.Equal(0, points[3].Min());
        }

        [Fact]
        public void TheMastersIdentityAndLostFramesAreDiagnosedUntilReset()
        {
            CreateStartAndPower();
            var diagnostics = new SubsystemDiagnostics();
            var status = new SubsystemStatusEx();

            // GetStatusEx fills the extended status, which also carries the group count, together
            // with the diagnostics.
            Assert.Equal(KsError.errNoError, _api.GetStatusEx(status, diagnostics));

            // One group from the bus; four slaves plus the master, less the two axes, gives 3.
            Assert.Equal(new object[] { 1, 3 }, new object[] { status.GroupCount, diagnostics.Slaves.Length + 1 - status.AxesCount });
            // The master line's identity and lost-frame counts: vendor, product and serial 7, and
            // lost=5,2 read as cyclic 5 and acyclic 2.
            Assert.Equal(new object[] { 0x539u, 0x4b53u, 7u, 5u, 2u },
                new object[] { diagnostics.VendorId, diagnostics.ProductCode, diagnostics.SerialNo, diagnostics.CyclicPacketLost, diagnostics.AcyclicPacketLost });
            // Writing 1 to 0xF200:0x10 at 0xFFFF clears the lost-frame counters, which a plain
            // GetStatus into the same diagnostics then reads as 0.
            Assert.True(_api.CoeWriteSdoObject(0xFFFF, 0xF200, 0x10, false, new byte[] { 1 }).Done);
            _api.GetStatus(new SubsystemStatus(), diagnostics);
            Assert.Equal(new[] { 0u, 0u }, new[] { diagnostics.CyclicPacketLost, diagnostics.AcyclicPacketLost });
        }

        [Fact]
        public void AMessageRingThatFillsUpEndsWithTheBufferFullEntry()
        {
            CreateStartAndPower();
            // The ring starts at byte 64 of the shared buffer, each entry takes 416 bytes, and an
            // entry's type sits 8 bytes into it.
            const int slot = 416, ring = 64;
            // Opens the runtime's user buffer by name so the test can play the reader's side
            // directly.
            var user = RTSharedMemory.OpenExisting("KsUserBuffer");
            void Write(long at, int value)
            {
                user.Seek(at, SeekOrigin.Begin);
                user.Write(BitConverter.GetBytes(value), 0, 4);
            }
            int TypeOf(int entry)
            {
                byte[] type = new byte[4];
                user.Seek(ring + entry * slot + 8, SeekOrigin.Begin);
                user.Read(type, 0, 4);
                return BitConverter.ToInt32(type, 0);
            }
            // A reader that takes every category and severity and has not freed the second slot yet.
            Write(0, -1);
            Write(4, -1);
            // The first word of each entry marks it as taken; the 1 here leaves slot 1 occupied,
            // and the later writes of 0 free both slots.
            Write(ring + slot, 1);

            _api.DebugMessage(1, KsLogSeverity.logInfo, "first", false);
            // The first message goes to slot 0; the second finds the ring full, with slot 1 still
            // taken.
            _api.DebugMessage(1, KsLogSeverity.logInfo, "lost", false);
            Assert.Equal(7, TypeOf(0));
            Write(ring, 0);
            Write(ring + slot, 0);
            // With both slots freed, the next write puts an entry of type 0x1E into slot 1, not
            // the 7 that the first message got; this is the entry the test's name calls buffer
            // full.
            _api.DebugMessage(1, KsLogSeverity.logInfo, "next", false);

            Assert.Equal(0x1E, TypeOf(1));
        }
    }
}
