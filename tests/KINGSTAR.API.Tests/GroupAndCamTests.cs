/*
 * Runs a subsystem whose bus has two axes joined in one group and drives it three ways. The first
 * is a circular move through the object model's function block. The second is a periodic cam
 * between axis 0 and axis 1 through the Motion API. The third covers the group's status,
 * parameters and release through that same API. xUnit makes a new instance for each test, so each
 * test has its own RuntimeMachine, disposed after it. The two API tests unlink in a finally block,
 * so a failed assert still ends the link.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.Tests;
using Xunit;
using Subsystem = RennoLix.KINGSTAR.Class.Subsystem;

namespace KINGSTAR.API.Tests
{
    /// <summary>
    /// A group's circular move through the object model's function block, camming, and the group's status, parameters
    /// and release through the K4 API, against the EtherCAT runtime's stand-in with two axes in a group; a state
    /// folder and bus per test.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class GroupAndCamTests : IDisposable
    {
        /// <summary>
        /// The bus description: two axes of vendor 0x539 and one group made of axes 0 and 1.
        /// </summary>
        private readonly RuntimeMachine _machine = new RuntimeMachine("ksgroup-tests",
            "axis DriveX vendor=0x539", "axis DriveY vendor=0x539", "group XY axes=0,1");

        public void Dispose() => _machine.Dispose();

        [Fact]
        public async Task CircularMoveBlockTakesTheGroupAlongTheArcAroundItsCenter()
        {
            var subsystem = new Subsystem(0, 0, 10);
            await subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            // The test does not rely on the start's completion alone; it polls until the group and
            // both axes are listed.
            RuntimeMachine.WaitUntil(() => subsystem.Groups.Count == 1 && subsystem.Axes.Count == 2);
            foreach (IAxis axis in subsystem.Axes)
                await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            var group = (Group)subsystem.Groups[0];
            group.Enable = true;
            // In center mode AuxPoint (10, 0) is the circle's center. The radius check assumes the
            // start is the origin, so the path to (20, 0) is a half circle of radius 10.
            var move = new RennoLix.KINGSTAR.Class.MotionMoveCircularAbsolute(group)
            {
                CircMode = MC_CircMode.mcCenter, AuxPoint = new[] { 10.0, 0 }, EndPoint = new[] { 20.0, 0 }, Velocity = 100, Acceleration = 1000, Deceleration = 1000,
            };

            Task run = move.RunCommandAsync();
            // Samples at most five times, 20 ms apart, while the block is busy. Each sample must
            // lie 10 from the center to 6 decimals, for example (10, -10) gives sqrt(0 + 100) =
            // 10. y must stay at or below zero, so the arc runs through the lower half.
            for (int i = 0; i < 5 && move.Busy; i++)
            {
                var at = group.AxesPosition;
                Assert.Equal(10, Math.Sqrt((at[0] - 10) * (at[0] - 10) + at[1] * at[1]), 6);
                Assert.True(at[1] <= 0);
                await Task.Delay(20);
            }
            await run;

            Assert.True(move.Done);
            Assert.Equal(20, group.AxesPosition[0], 6);
            Assert.Equal(0, group.AxesPosition[1], 6);
        }

        /// <summary>
        /// The periodic table maps master 0, 10, 20 to slave 0, 5, 0. Moving master axis 0 to 25
        /// passes one period of 20 and lands 5 into the next. The cam therefore reports one
        /// repetition, row 0 and slave target 2.5, halfway between 0 and 5, with the slave's range
        /// 0 to 5.
        /// </summary>
        [Fact]
        public void CammedAxisReportsTheRowAndTheRepetitionsOfItsPeriodicTable()
        {
            var api = new Api();
            var motion = new Motion(api);
            try
            {
                // Create and Start must succeed before the axes are powered.
                Assert.Equal(KsError.errNoError, api.Create(0, 1));
                Assert.True(api.WaitForCommand(5, false, api.Start()).Done);
                motion.PowerAxis(0, true, true, true);
                motion.PowerAxis(1, true, true, true);
                var table = new McCamTable { Periodic = true, MasterPositions = new[] { 0.0, 10, 20 }, SlavePositions = new[] { 0.0, 5, 0 } };

                Assert.False(motion.SetCamTable(0, table).Error);
                var status = new SubsystemStatusEx();
                Assert.Equal(KsError.errNoError, api.GetStatusEx(status, null));
                // Once set, the table is counted in the subsystem's extended status.
                Assert.Equal(1, status.CamCount);
                // Axis 0 is the master and axis 1 the slave; right after the call the cam command
                // reads as busy.
                Assert.True(motion.SetAxisCam(0, 1, false, 0, 0, 1, 1, McCamStartMode.camAbsolute, 0, McSource.mcSetValue, 0, McBufferMode.mcAborting).Busy);
                api.WaitForCommand(5, false, motion.MoveAxisAbsolute(0, 25, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting));

                McCamInfo info = motion.GetAxisCamInfo(1).Value;
                Assert.Equal(new object[] { true, 1, 0, 2.5 }, new object[] { info.InSync, info.RepetitionCount, info.RowIndex, info.SlaveTargetPosition });
                Assert.Equal(new[] { 0.0, 5 }, new[] { info.MinimumSlavePosition, info.MaximumSlavePosition });
            }
            finally
            {
                api.Unlink();
            }
        }

        /// <summary>
        /// Moves the group in a line to (3, 4) in axis coordinates and reads its state and
        /// positions. It then sets the maximum deceleration and reads it back, and releases the
        /// group, which afterwards reads as disabled.
        /// </summary>
        [Fact]
        public void GroupStatusParametersAndReleaseGoThroughTheK4Api()
        {
            var api = new Api();
            var motion = new Motion(api);
            try
            {
                Assert.Equal(KsError.errNoError, api.Create(0, 1));
                Assert.True(api.WaitForCommand(5, false, api.Start()).Done);
                motion.PowerAxis(0, true, true, true);
                motion.PowerAxis(1, true, true, true);
                Assert.Equal(KsError.errNoError, motion.EnableGroup(0));
                Assert.True(api.WaitForCommand(5, false, motion.MoveLinearAbsolute(0, new[] { 3.0, 4 }, 100, 1000, 1000, 0, McCoordSystem.mcAxisCoordSystem,
                    McBufferMode.mcAborting, McTransitionMode.mcNone, new double[1])).Done);

                KsReturn<GroupStatus[]> status = motion.GetGroupsStatus(new[] { 0 });
                KsCommandStatus set = motion.SetGroupParameter(0, McGroupParameter.mcMaxDecelerationACS, 500, McExecutionMode.mcImmediately);
                KsReturn<double> deceleration = motion.GetGroupParameter(0, McGroupParameter.mcMaxDecelerationACS);

                Assert.Equal(KsError.errNoError, status.ErrorId);
                Assert.Equal(GroupState.groupStandStill, status.Value[0].State);
                // Only the first two set values are compared, rounded to 6 decimals.
                Assert.Equal(new[] { 3.0, 4 }, status.Value[0].AcsPositionSetValue.Take(2).Select(p => Math.Round(p, 6)));
                Assert.True(set.Done && !set.Error);
                Assert.Equal(new object[] { KsError.errNoError, 500.0 }, new object[] { deceleration.ErrorId, deceleration.Value });
                Assert.Equal(KsError.errNoError, motion.ReleaseGroup(0));
                Assert.Equal(GroupState.groupDisabled, motion.GetGroupState(0).Value);
            }
            finally
            {
                api.Unlink();
            }
        }
    }
}
