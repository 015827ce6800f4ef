using System.IO;
using System.Reflection;
using System.Threading;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.API.Tests
{
    /// <summary>The older KSM API (API.Subsystem): with no link, and with a link that this test answers for.</summary>
    [Collection("RTX64 stand-in")]
    public class KsmTests
    {
        [Fact]
        public void PLCopenBlocksReportALinkThatIsNotRunning()
        {
            bool status = false, valid = false, error = false;
            ushort id = 0;

            // With no link objects set, the block reports its failure through the ref flags rather
            // than by throwing.
            new Subsystem.PLCopen().Power(0, true, true, true, ref status, ref valid, ref error, ref id);

            Assert.True(error);
            Assert.Equal((ushort)MC_Error.mcWrongEnvironment, id);
        }

        /// <summary>
        /// The target is null because the field is static. A field name that does not match makes
        /// GetField return null, so SetValue throws.
        /// </summary>
        private static void SetLink(string field, object value) =>
            typeof(Subsystem).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

        [Fact]
        public void ACommandAfterALateAcknowledgementWaitsForItsOwnAnswer()
        {
            using (var machine = new RuntimeMachine("ksm-tests"))
            {
                // The link's objects as EtherCATLink.Initialize opens them, the link running (status byte 1).
                var memory = new RTSharedMemory(60002, "KSMSpace");
                memory.WriteByte(1);
                var request = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPICmd");
                var acknowledge = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPIAck");
                SetLink("KSMSharedMem", memory);
                SetLink("hAPICmdEvt", request);
                SetLink("hAPIAckEvt", acknowledge);
                SetLink("hAPIMutex", new RTMutex(false, "KSMAPIMutex"));
                try
                {
                    // The link answers the next command with WrongParam.
                    var answered = new ManualResetEvent(false);
                    var thread = new Thread(() =>
                    {
                        var link = new RTSharedMemory(60002, "KSMSpace");
                        request.WaitOne();
                        // The return code goes at offset 2 + 4 = 6, as four bytes of an int.
                        link.Seek(2 + 4, SeekOrigin.Begin);
                        link.Write(System.BitConverter.GetBytes((int)ReturnCode.WrongParam), 0, 4);
                        // Acknowledge is set before answered, so ServoOn may return before the
                        // main thread waits on answered.
                        acknowledge.Set();
                        answered.Set();
                    }) { IsBackground = true };
                    thread.Start();
                    // The previous command's acknowledgement, which came after that command had timed out.
                    acknowledge.Set();

                    Assert.Equal(ReturnCode.WrongParam, new Subsystem.ServoAmplifier().ServoOn(7));
                    Assert.True(answered.WaitOne(RuntimeMachine.Patience));
                    // The auto-reset event must have no signal left. If ServoOn had returned on
                    // the stale acknowledgement, the thread's signal would still be pending here.
                    Assert.False(acknowledge.WaitOne(0));
                }
                finally
                {
                    // The fields are cleared even when an assertion fails, so later tests in the
                    // collection find no link, as the first test requires.
                    foreach (string field in new[] { "KSMSharedMem", "hAPICmdEvt", "hAPIAckEvt", "hAPIMutex" })
                        SetLink(field, null);
                }
            }
        }
    }
}
