using System;
using System.Linq;
using System.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.Local.Tests
{
    /// <summary>
    /// The group functions beyond the moves, through the local API against the EtherCAT runtime's stand-in with three
    /// axes in two groups: the groups' status records, their parameters and their release. A state folder and bus per test.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class GroupFunctionTests : IDisposable
    {
        /// <summary>
        /// Groups are numbered by declaration order: XY is group 0 and Z is group 1. Group 2 does
        /// not exist, which is why it is used to get errWrongParameter.
        /// </summary>
        private readonly RuntimeMachine _machine = new RuntimeMachine("ksgroupfunctions-tests",
            "axis DriveX vendor=0x539", "axis DriveY vendor=0x539", "axis DriveZ vendor=0x539",
            "group XY axes=0,1", "group Z axes=2");
        private readonly Api.Api _api = new Api.Api();
        private readonly Motion _motion;

        public GroupFunctionTests()
        {
            _motion = new Motion(_api);
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            // Start returns a command status, and WaitForCommand waits up to 5 for it to finish.
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);
            for (int axis = 0; axis < 3; axis++)
                Assert.True(_motion.PowerAxis(axis, true, true, true).Done);
        }

        public void Dispose()
        {
            _api.Dispose();
            _machine.Dispose();
        }

        private KsCommandStatus MoveLinear(int group, params double[] position) =>
            _motion.MoveLinearAbsolute(group, position, 100, 1000, 1000, 0, McCoordSystem.mcAxisCoordSystem, McBufferMode.mcAborting, McTransitionMode.mcNone, new double[1]);

        [Fact]
        public void GroupsStatusReportsEachGroupAskedForInTheOrderAsked()
        {
            Assert.Equal(KsError.errNoError, _motion.EnableGroup(0));
            Assert.Equal(KsError.errNoError, _motion.EnableGroup(1));
            // Sets a Cartesian offset of 10 on X for group 0. This is why the PCS position below
            // reads 20 while the MCS position reads 30.
            Assert.False(_motion.SetCartesianTransform(0, 10, 0, 0, 0, 0, 0, McExecutionMode.mcImmediately).Error);
            // The XY move is finished before the status is read, so that group is at stand-still.
            Assert.True(_api.WaitForCommand(5, false, MoveLinear(0, 30, 40)).Done);
            // Group Z travels 1000 at 100 units/s: it is on its way while the status is read.
            KsCommandStatus far = MoveLinear(1, 1000);
            Thread.Sleep(20);

            // Groups are asked for in the order 1, 0, so element 0 of the result is Z.
            KsReturn<GroupStatus[]> statuses = _motion.GetGroupsStatus(new[] { 1, 0 });

            Assert.Equal(KsError.errNoError, statuses.ErrorId);
            GroupStatus z = statuses.Value[0], xy = statuses.Value[1];
            Assert.Equal(new[] { GroupState.groupMoving, GroupState.groupStandStill }, new[] { z.State, xy.State });
            // The third ACS entry is 0 because group 0 has only two axes.
            Assert.Equal(new[] { 30.0, 40, 0 }, xy.AcsPositionActualValue.Take(3).Select(p => Math.Round(p, 6)));
            Assert.Equal(new[] { 30.0, 40, 0 }, xy.AcsPositionSetValue.Take(3).Select(p => Math.Round(p, 6)));
            Assert.Equal(new[] { 30.0, 40 }, xy.McsPositionActualValue.Take(2).Select(p => Math.Round(p, 6)));
            Assert.Equal(new[] { 20.0, 40 }, xy.PcsPositionActualValue.Take(2).Select(p => Math.Round(p, 6)));
            Assert.Equal(new[] { 0.0, 0 }, new[] { xy.PathVelocityActualValue, xy.AcsVelocityActualValue[0] });
            // Z is expected to report the commanded velocity of 100 both as its path velocity and
            // as its axis velocity.
            Assert.Equal(new[] { 100.0, 100, 100 }, new[] { z.PathVelocitySetValue, z.AcsVelocitySetValue[0], z.McsVelocityActualValue[0] }.Select(v => Math.Round(v, 6)));
            Assert.InRange(z.AcsPositionActualValue[0], 0, 1000);
            // Z has one axis, so its second slot stays at 0.
            Assert.Equal(new[] { 0.0, 0 }, new[] { z.AcsPositionActualValue[1], z.AcsVelocityActualValue[1] });
            Assert.Equal((ushort)0, z.MotionError);
            Assert.True(_api.GetCommandStatus(far).Busy);

            // A single unknown group in the request fails the whole call.
            Assert.Equal(KsError.errWrongParameter, _motion.GetGroupsStatus(new[] { 0, 2 }).ErrorId);
        }

        [Fact]
        public void AGroupParameterSetIsReadBackAndAWrongOneIsRefusedInTheStatus()
        {
            KsCommandStatus set = _motion.SetGroupParameter(0, McGroupParameter.mcMaxVelocityACS, 250, McExecutionMode.mcImmediately);
            KsCommandStatus queued = _motion.SetGroupParameter(0, McGroupParameter.mcMotionProfileTypeACS, (int)McProfileType.profileDelayInSecond, McExecutionMode.mcQueued);

            // An immediate set completes at once: it is done, not busy and not in error.
            Assert.Equal(new[] { true, false, false }, new[] { set.Done, set.Busy, set.Error });
            Assert.True(queued.Done);
            KsReturn<double> velocity = _motion.GetGroupParameter(0, McGroupParameter.mcMaxVelocityACS);
            Assert.Equal(KsError.errNoError, velocity.ErrorId);
            Assert.Equal(250, velocity.Value);
            // The profile type reads back as 1, which is the value of (int)profileDelayInSecond.
            Assert.Equal(1, _motion.GetGroupParameter(0, McGroupParameter.mcMotionProfileTypeACS).Value);
            // A parameter that was never set reads 0, as does the same parameter on another group.
            Assert.Equal(0, _motion.GetGroupParameter(1, McGroupParameter.mcMaxVelocityACS).Value);
            Assert.Equal(0, _motion.GetGroupParameter(0, McGroupParameter.mcMaxJerkACS).Value);

            KsCommandStatus negative = _motion.SetGroupParameter(0, McGroupParameter.mcMaxAccelerationACS, -1, McExecutionMode.mcImmediately);
            KsCommandStatus unknown = _motion.SetGroupParameter(0, (McGroupParameter)1007, 1, McExecutionMode.mcImmediately);
            KsCommandStatus noGroup = _motion.SetGroupParameter(2, McGroupParameter.mcMaxVelocityACS, 1, McExecutionMode.mcImmediately);
            // A negative value, an unknown parameter number (1007) and a missing group are all
            // refused through the returned status with errWrongParameter, not done.
            Assert.All(new[] { negative, unknown, noGroup }, s => Assert.Equal(new object[] { true, false, KsError.errWrongParameter }, new object[] { s.Error, s.Done, s.ErrorId }));
            Assert.Equal(KsError.errWrongParameter, _motion.GetGroupParameter(2, McGroupParameter.mcMaxVelocityACS).ErrorId);
            // The refused acceleration leaves the parameter at 0.
            Assert.Equal(0, _motion.GetGroupParameter(0, McGroupParameter.mcMaxAccelerationACS).Value);
        }

        [Fact]
        public void AReleasedGroupStopsWhereItIsDisabledAndIsTakenBackByEnabling()
        {
            Assert.Equal(KsError.errNoError, _motion.EnableGroup(0));
            // The move to 1000 at 100 units/s takes about 10 s, so it is still running when the
            // group is released.
            KsCommandStatus move = MoveLinear(0, 1000, 0);
            Thread.Sleep(50);

            // The release aborts the running move and disables the group.
            Assert.Equal(KsError.errNoError, _motion.ReleaseGroup(0));

            Assert.True(_api.GetCommandStatus(move).CommandAborted);
            Assert.Equal(GroupState.groupDisabled, _motion.GetGroupState(0).Value);
            double x = _motion.GetAxisPosition(0, McSource.mcActualValue).Value;
            Assert.InRange(x, 0, 1000);
            Thread.Sleep(50);
            // The position is read again after 50 ms and must not change, which shows the axis
            // stopped where it was released.
            Assert.Equal(x, _motion.GetAxisPosition(0, McSource.mcActualValue).Value);
            // Releasing keeps the configuration: slots 0 and 1 still hold axes 0 and 1.
            Assert.Equal(new[] { 0, 1 }, new[] { 0, 1 }.Select(slot => _motion.GetGroupConfiguration(0, slot, McCoordSystem.mcAxisCoordSystem).Value));
            Assert.True(MoveLinear(0, 10, 0).Error);
            Assert.Equal(KsError.errWrongParameter, _motion.ReleaseGroup(2));

            // EnableGroup takes the released group back, and moves are accepted again.
            Assert.Equal(KsError.errNoError, _motion.EnableGroup(0));
            Assert.True(_api.WaitForCommand(5, false, MoveLinear(0, 10, 0)).Done);
            Assert.Equal(10, _motion.GetAxisPosition(0, McSource.mcActualValue).Value, 6);
        }
    }
}
