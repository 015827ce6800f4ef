/*
 * Runs the local object model against a runtime machine whose bus holds two IO modules and two
 * axes; each test gets its own machine and subsystem, and Dispose tears both down. Most tests
 * create a Subsystem, await Start, then work on Axes, Slaves or Log and check what the runtime
 * reports back. The project-file test instead builds the subsystem from an XML file and checks how
 * its entries are matched to the bus. The modulo test opens a second client to show that settings
 * live in the runtime, not in the client object.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Local.Class;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.Local.Tests
{
    /// <summary>
    /// The local object model (Class.Subsystem on the Base library's BaseSubsystem) against the EtherCAT runtime's
    /// stand-in, started by Create through the real-time subsystem's stand-in; a state folder and bus per test.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class SubsystemTests : IDisposable
    {
        /// <summary>
        /// Both axes share vendor 0x539 and differ only by product code (1 and 2), so a project
        /// entry must match on both to pick one drive.
        /// </summary>
        private readonly RuntimeMachine _machine = new RuntimeMachine("kssub-tests",
            "io EL1008 vendor=0x2 in=1",
            "io EL2008 vendor=0x2 out=1",
            "axis DriveA vendor=0x539 product=0x1",
            "axis DriveB vendor=0x539 product=0x2");
        private Subsystem _subsystem;

        public void Dispose()
        {
            // The null check covers a test that failed before it assigned the subsystem; the
            // subsystem is released before the machine it talks to.
            _subsystem?.Dispose();
            _machine.Dispose();
        }

        [Fact]
        public async Task ProjectFileConfiguresTheAxesAndIoModulesThatTheStartFinds()
        {
            string project = _machine.PathOf("Project.xml");
            File.WriteAllText(project, @"<?xml version=""1.0"" encoding=""utf-8""?>
<SubsystemData>
  <Version>4.5.5.5326</Version>
  <Cycle>0.001</Cycle>
  <RequestedAxisCount>2</RequestedAxisCount>
  <RequestedIoCount>1</RequestedIoCount>
  <Axes>
    <AxisData Index=""0"" VendorId=""1337"" ProductCode=""2""><Resolution>4096</Resolution></AxisData>
    <AxisData Index=""1"" VendorId=""99"" />
  </Axes>
  <GalvoDor>
    <IoModuleData Index=""0""><InputLength>0</InputLength><OutputLength>1</OutputLength></IoModuleData>
  </GalvoDor>
</SubsystemData>");
            // AxisData 0 asks for vendor 1337 (0x539) and product 2, which matches DriveB, so
            // Axes[0] is DriveB with the file's resolution 4096. Vendor 99 matches no drive, so
            // Axes[1] runs in simulation. The single IO entry with 0 inputs and 1 output matches
            // EL2008, not EL1008.
            _subsystem = new Subsystem(project, 0, 0, 10);

            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            Assert.Equal(EthercatState.ecatOP, _subsystem.State);
            Assert.Equal(2, _subsystem.Axes.Count);
            Assert.Equal(new object[] { "DriveB", 4096u, false }, new object[] { _subsystem.Axes[0].Name, _subsystem.Axes[0].Resolution, _subsystem.Axes[0].Simulation });
            Assert.True(_subsystem.Axes[1].Simulation);
            Assert.Equal("EL2008", Assert.Single(_subsystem.IoModules).Name);
        }

        [Fact]
        public async Task ThroughISubsystemTheStartedBusShowsItsAxesAndIoModulesUntilItStops()
        {
            ISubsystem subsystem = _subsystem = new Subsystem(0, 0, 10);

            await subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            Assert.True(subsystem.Started);
            Assert.Equal(new[] { "DriveA", "DriveB" }, subsystem.Axes.Select(a => a.Name));
            Assert.Equal(new[] { "EL1008 1/0", "EL2008 0/1" }, subsystem.IoModules.Select(m => $"{m.Name} {m.InputLength}/{m.OutputLength}"));
            await subsystem.Stop().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            // Started can lag behind the completed Stop, so this polls for up to 100 × 10 ms = 1 s
            // before asserting.
            for (int i = 0; i < 100 && subsystem.Started; i++)
                await Task.Delay(10);

            Assert.False(subsystem.Started);
            Assert.Empty(subsystem.Axes);
            Assert.Empty(subsystem.IoModules);
        }

        [Fact]
        public async Task AxisModuloIsKeptByTheRuntimeForTheNextClient()
        {
            _subsystem = new Subsystem(0, 0, 10);
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            IAxis axis = _subsystem.Axes[1];

            axis.ModuloValue = 360;
            axis.EnableModulo = true;

            // The second client is never started; it only reads, so the modulo seen on its Axes[1]
            // must come from the runtime. Axes[0] stays disabled, which shows the setting belongs
            // to one axis.
            Subsystem next = new Subsystem(0, 0, 10);
            try
            {
                Assert.True(next.Axes[1].EnableModulo);
                Assert.Equal(360, next.Axes[1].ModuloValue);
                Assert.False(next.Axes[0].EnableModulo);
            }
            finally
            {
                next.Dispose();
            }
        }

        [Fact]
        public async Task AHomeSwitchWithoutAModuleIsEnabled()
        {
            _subsystem = new Subsystem(0, 0, 10);
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            Switch home = _subsystem.Axes[0].HomeSwitch;
            // Clearing Module first checks that enabling a home switch does not need a module to
            // point at.
            home.Module = null;

            home.Enable = true;

            Assert.True(home.Enable);
            Assert.Null(home.Module);
        }

        [Fact]
        public async Task VelocityMoveRunsUntilTheAxisIsHalted()
        {
            _subsystem = new Subsystem(0, 0, 10);
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            IAxis axis = _subsystem.Axes[0];
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            // The velocity is 100 in the negative direction, so the asserted actual velocity is
            // -100. The loop waits up to 250 × 20 ms = 5 s for the position to reach -15.
            IMoveVelocityCommand move = axis.MoveVelocity(100, 1000, 1000, 0, McDirection.mcNegativeDirection, McBufferMode.mcAborting);
            await move.WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            for (int i = 0; i < 250 && axis.ControlStatus.ActualPosition > -15; i++)
                await Task.Delay(20);

            Assert.True(move.InVelocity && move.Busy);
            Assert.Equal(AxisState.axisContinuousMotion, axis.State);
            Assert.Equal(-100, axis.ControlStatus.ActualVelocity, 6);
            Assert.True(axis.ControlStatus.ActualPosition <= -15);
            await axis.Halt(1000, 0, McBufferMode.mcAborting).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            Assert.True(move.CommandAborted);
            // After Halt completes, the position is sampled and compared again 50 ms later to
            // prove the axis has stopped moving.
            double halted = axis.ControlStatus.ActualPosition;
            await Task.Delay(50);
            Assert.Equal(halted, axis.ControlStatus.ActualPosition);
        }

        [Fact]
        public async Task AVendorMessageInTheMailboxReachesItsSlaveWithItsVendorTypeAndData()
        {
            _subsystem = new Subsystem(0, 0, 10);
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            ISlave slave = _subsystem.Slaves[2];
            VoeMessage received = null;
            // The cast with "as" leaves received null for any message that is not a VoE message,
            // so the wait below keeps going until the expected one arrives.
            slave.MailboxMessage += (sender, message) => received = message as VoeMessage;

            // Slot 1 of the ring: slave, type 3 (VoE), vendor id, vendor type, data length, data.
            using (RTSharedMemory mailbox = RTSharedMemory.OpenExisting("KsMbMemory"))
            {
                mailbox.Seek(8 + 2068, SeekOrigin.Begin);
                foreach (byte[] field in new[] { BitConverter.GetBytes(slave.Index), BitConverter.GetBytes(3), BitConverter.GetBytes(0x539u),
                                                 BitConverter.GetBytes(0x0102u), BitConverter.GetBytes(3), new byte[] { 7, 8, 9 } })
                    mailbox.Write(field, 0, field.Length);
                // The four bytes at the start of the memory are written only after the slot's
                // fields, so the reader does not see the value 1 until the message is complete.
                mailbox.Seek(0, SeekOrigin.Begin);
                mailbox.Write(BitConverter.GetBytes(1), 0, 4);
            }
            RuntimeMachine.WaitUntil(() => received != null);

            Assert.Equal(new object[] { 0x539u, (ushort)0x0102 }, new object[] { received.VendorId, received.VendorType });
            Assert.Equal(new byte[] { 7, 8, 9 }, received.Data);
        }

        [Fact]
        public async Task LogOfAMoveHoldsThePositionsTheAxisPassed()
        {
            _subsystem = new Subsystem(0, 0, 10);
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            IAxis axis = _subsystem.Axes[0];
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            var position = new KsLogChannel { Source = KsLogSource.logAxis, Index = 0, Variable = KsLogVariable.logActualPosition, DataType = KsLogDataType.logDouble };

            // The log starts immediately and lasts 0.3, and the test expects 300 samples from it.
            // The move is issued after the log so that the samples cover it from rest to the
            // target.
            ILogCommand log = _subsystem.Log(new[] { position }, 0, 0, KsLogTriggerType.logImmediately, 0.3);
            axis.MoveAbsolute(100, 2000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            await log.WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            double[] points = log.Channels[0].PointsData.Select(p => BitConverter.ToDouble(p, 0)).ToArray();
            Assert.Equal(300, points.Length);
            Assert.Equal(100, points.Last());
            // Each sample is compared with the next one, so the positions must never go down
            // during a positive move. The 40 to 60 samples strictly between 0 and 100 show that
            // the move was recorded in progress, not only its end points.
            Assert.True(points.Zip(points.Skip(1), (a, b) => a <= b).All(up => up));
            Assert.InRange(points.Count(p => p > 0 && p < 100), 40, 60);
        }
    }
}
