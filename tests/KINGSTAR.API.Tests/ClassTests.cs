/*
 * Exercises the object model's Subsystem, Axis, command and log types against the runtime that
 * RuntimeMachine sets up with a one-axis bus, which a test may replace through Bus before
 * starting. Each test starts a subsystem through StartedAxis and powers the axis where motion is
 * needed. It then waits on the returned command objects, checking Busy, Done, CommandAborted and
 * the KsException errors they raise. Two tests also reach the runtime another way: a second Api
 * linked to it, or direct writes into the shared mailbox memory.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Class;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.Tests;
using Xunit;

namespace KINGSTAR.API.Tests
{
    /// <summary>
    /// The object model (RennoLix.KINGSTAR.Class) against the EtherCAT runtime's stand-in, which the K4 Api's
    /// Create starts through the real-time subsystem's stand-in (launch.txt); a state folder and bus per test.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class ClassTests : IDisposable
    {
        /// <summary>
        /// The bus line gives the axis the name Drive1, which StartedAxis checks.
        /// </summary>
        private readonly RuntimeMachine _machine = new RuntimeMachine("ksclass-tests", "axis Drive1 vendor=0x539 product=0x2200001 resolution=131072");

        public void Dispose() => _machine.Dispose();

        /// <summary>A started subsystem, once its tick has found the bus in OP and made its axis.</summary>
        private static async Task<IAxis> StartedAxis(Subsystem subsystem)
        {
            await subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            // A finished Start is not enough: the axes list fills later, so it is polled until the
            // first axis appears.
            RuntimeMachine.WaitUntil(() => subsystem.Axes.Count > 0);
            Assert.Equal("Drive1", subsystem.Axes[0].Name);
            return subsystem.Axes[0];
        }

        [Fact]
        public async Task AxisMoveCommandReachesItsDoneState()
        {
            IAxis axis = await StartedAxis(new Subsystem(0, 0, 10));
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            IMoveAbsoluteCommand move = axis.MoveAbsolute(50, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);
            // Busy is already set when MoveAbsolute returns, before any waiting.
            Assert.True(move.Busy);
            await move.WaitAsync(RuntimeMachine.PatienceMilliseconds, false);

            Assert.True(move.Done);
            Assert.False(move.Busy);
        }

        [Fact]
        public async Task MotionCommandCallsItsBlockUntilTheMoveIsDone()
        {
            var axis = (Axis)await StartedAxis(new Subsystem(0, 0, 10));
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            var move = new MotionMoveRelative(axis) { Distance = 20, Velocity = 1000, Acceleration = 10000, Deceleration = 10000 };

            // The task is not awaited at once, so Busy can be seen while the move is still
            // running.
            Task run = move.RunCommandAsync();
            Assert.True(move.Busy);
            await run;

            Assert.True(move.Done);
            Assert.False(move.Busy);
        }

        [Fact]
        public async Task RefusedCommandThrowsWithItsErrorAndTimeoutAbortsTheMove()
        {
            IAxis axis = await StartedAxis(new Subsystem(0, 0, 10));

            // Before Power the axis refuses a move at once: MoveRelative throws instead of
            // returning a command.
            var refused = Assert.Throws<KsException>(() => axis.MoveRelative(10, 100, 1000, 1000, 0, McBufferMode.mcAborting));
            Assert.Equal(KsError.errWrongAxisState, refused.Error);

            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            IMoveRelativeCommand move = axis.MoveRelative(1000, 100, 1000, 1000, 0, McBufferMode.mcAborting);
            // A distance of 1000 at velocity 100 takes far longer than the 50 ms wait, so the wait
            // times out; this wait passes true, unlike the others, and the move is expected to end
            // aborted.
            var timeout = await Assert.ThrowsAsync<KsException>(() => move.WaitAsync(50, true));
            Assert.Equal(KsError.errTimeout, timeout.Error);
            // The abort completes asynchronously, so Busy is polled before CommandAborted is
            // checked.
            RuntimeMachine.WaitUntil(() => !move.Busy);
            Assert.True(move.CommandAborted);
        }

        [Fact]
        public async Task LogOfANegativeSignedByteReadsItsValue()
        {
            // The output module is placed ahead of the axis, so output byte 0 exists for the Api
            // to write.
            _machine.Bus("io EL2008 vendor=0x2 product=0x07d83052 out=1", "axis Drive1 vendor=0x539 product=0x2200001 resolution=131072");
            var subsystem = new Subsystem(0, 0, 10);
            await StartedAxis(subsystem);
            var api = new RennoLix.KINGSTAR.API.Api();
            // This second Api links to the runtime the subsystem already started, and it is
            // unlinked once the log has finished.
            Assert.Equal(KsError.errNoError, api.Create(0, 0));
            Assert.Equal(KsError.errNoError, api.WriteOutputByte(0, 0, 0xFF));

            var channel = new KsLogChannel { Source = KsLogSource.logOutput, Index = 0, Offset = 0, DataType = KsLogDataType.logSInt };
            ILogCommand log = subsystem.Log(new[] { channel }, 0, 0, KsLogTriggerType.logImmediately, 0.05);
            await log.WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            api.Unlink();

            // 0xFF read as a signed byte is -1 in two's complement, both as an int and as a
            // double.
            Assert.Equal(-1, log.Channels[0].GetIntValue(0));
            Assert.Equal(-1.0, log.Channels[0].GetDoubleValue(0));
        }

        [Fact]
        public async Task AVendorMessageInTheMailboxReachesItsSlaveWithItsVendorTypeAndData()
        {
            var subsystem = new Subsystem(0, 0, 10);
            await StartedAxis(subsystem);
            ISlave slave = subsystem.Slaves[0];
            VoeMessage received = null;
            // The handler is attached before the mailbox is written, so the message cannot arrive
            // unseen.
            slave.MailboxMessage += (sender, message) => received = message as VoeMessage;

            // Slot 1 of the ring: slave, type 3 (VoE), vendor id, vendor type, data length, data.
            using (RTSharedMemory mailbox = RTSharedMemory.OpenExisting("KsMbMemory"))
            {
                mailbox.Seek(8 + 2068, SeekOrigin.Begin);
                foreach (byte[] field in new[] { BitConverter.GetBytes(slave.Index), BitConverter.GetBytes(3), BitConverter.GetBytes(0x539u),
                                                 BitConverter.GetBytes(0x0102u), BitConverter.GetBytes(3), new byte[] { 7, 8, 9 } })
                    mailbox.Write(field, 0, field.Length);
                mailbox.Seek(0, SeekOrigin.Begin);
                // The word at offset 0 is written only after the slot's fields, so the slot is
                // complete before that word changes.
                mailbox.Write(BitConverter.GetBytes(1), 0, 4);
            }
            RuntimeMachine.WaitUntil(() => received != null);

            Assert.Equal(new object[] { 0x539u, (ushort)0x0102 }, new object[] { received.VendorId, received.VendorType });
            Assert.Equal(new byte[] { 7, 8, 9 }, received.Data);
        }
    }
}
