using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
    /// <summary>A group's commands through the server, whose local API runs the EtherCAT runtime's stand-in.</summary>
    [Collection("server")]
    public class GroupTests
    {
        private readonly Server _server;

        public GroupTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task AGroupMoveThroughTheServerTakesTheGroupsAxesToTheEndPoint()
        {
            // The server's machine: the runtime's stand-in beside the tests, and a bus with a group.
            string dir = _server.Dir;
            string runtime = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe");
            File.WriteAllText(Path.Combine(dir, "launch.txt"), "KSruntime.rtss=" + runtime);
            // This bus has two axes and one group, so group 0 and axes 0 and 1 exist after Create.
            File.WriteAllLines(Path.Combine(dir, "ksbus.txt"), new[] { "axis DriveX vendor=0x539", "axis DriveY vendor=0x539", "group XY" });
            var api = new Api.Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Server.Password, _server.Port));
            api.Session.OperationTimeout = OpcUaServer.OperationTimeout;
            var motion = new Api.Motion(api);
            try
            {
                Assert.Equal(KsError.errNoError, api.Create(0, 1));
                Assert.True(api.WaitForCommand(5, false, api.Start()).Done);
                motion.PowerAxis(0, true, true, true);
                motion.PowerAxis(1, true, true, true);

                // Axis 1 gets group position 0 and axis 0 gets position 1. The relative move of
                // (3, 4) therefore leaves axis 0 at 4, as the last assertion checks.
                Assert.Equal(KsError.errNoError, motion.AddAxisToGroup(0, 1, 0));
                Assert.Equal(KsError.errNoError, motion.AddAxisToGroup(0, 0, 1));
                Assert.Equal(KsError.errNoError, motion.EnableGroup(0));
                KsCommandStatus move = motion.MoveLinearRelative(0, new[] { 3.0, 4.0 }, 10, 100, 100, 0, McCoordSystem.mcAxisCoordSystem,
                    McBufferMode.mcAborting, McTransitionMode.mcNone, new double[1]);

                Assert.True(api.WaitForCommand(5, false, move).Done);
                double[] position = motion.GetGroupPosition(0, McCoordSystem.mcAxisCoordSystem, McSource.mcActualValue).Value;
                // Positions are rounded to six places so that small floating-point differences
                // from the runtime's trajectory do not fail an exact comparison.
                Assert.Equal(new[] { 3.0, 4.0 }, position.Take(2).Select(p => Math.Round(p, 6)));
                Assert.Equal(4, motion.GetAxisPosition(0, McSource.mcActualValue).Value, 6);
            }
            finally
            {
                api.Destroy();
                // The test waits until the subsystem no longer reports running, so the next test
                // in the collection does not find this runtime still up.
                RuntimeMachine.WaitUntil(() => !api.SubsystemIsRunning().Value);
                api.Disconnect();
            }
        }
    }
}
