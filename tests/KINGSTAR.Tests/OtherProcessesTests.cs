/*
 * Runs KINGSTAR.exe's commands in process through Program.Execute while other processes run on the
 * machine. Console output is captured for each test and restored on dispose. In one test, four
 * tasks keep starting short-lived processes while the OPC UA server check runs twenty times. In
 * the other, the runtime's program is started as an ordinary process holding instance 1, and
 * stopping the real-time subsystem must fail until that process is killed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.Tests;
using Xunit;

namespace KINGSTAR.Tests
{
    /// <summary>KINGSTAR.exe's commands beside other processes of the machine.</summary>
    [Collection("machine")]
    public class OtherProcessesTests : IDisposable
    {
        private readonly StringWriter _out = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public OtherProcessesTests()
        {
            Console.SetOut(_out);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
        }

        private static ExitCode Run(params string[] args) => Program.Execute(new KingStarInvoker(new KingStarHelper()), args);

        [Fact]
        public void TheOpcUaServerCheckAnswersWhileOtherProcessesStartAndEnd()
        {
            var done = new CancellationTokenSource();
            // Each task loops until cancelled, so processes start and exit throughout all twenty
            // checks.
            Task[] churn = Enumerable.Range(0, 4).Select(_ => Task.Run(() =>
            {
                while (!done.IsCancellationRequested)
                    using (Process process = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false }))
                        process.WaitForExit();
            })).ToArray();
            try
            {
                for (int i = 0; i < 20; i++)
                    Assert.Equal(ExitCode.FALSE, Run("Check-PlcOpcuaServer"));
            }
            finally
            {
                done.Cancel();
                // Waits for every task so no started process outlives the test.
                Task.WaitAll(churn);
            }
        }

        [Fact]
        public void AWindowsProcessThatHoldsTheSubsystemsObjectsBlocksItsStop()
        {
            Assert.Equal(ExitCode.SUCCESS, Run("Start-RealtimeSubsystem"));
            // The runtime's program started by hand, not as an RTSS process: it holds instance 1's objects.
            string runtime = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Under Mono the executable runs through mono with its path quoted; otherwise it
            // starts directly. The argument is 1, the instance it holds.
            using (Process holder = Process.Start(new ProcessStartInfo(mono ? "mono" : runtime, (mono ? "\"" + runtime + "\" " : "") + "1") { UseShellExecute = false }))
            {
                try
                {
                    // Polls until instance 1 is seen, so the stop below meets it running.
                    RuntimeMachine.WaitUntil(() => Run("Check-KingstarSubsystem", "-instanceid", "1") == ExitCode.SUCCESS);

                    Assert.Equal(ExitCode.RTX_STOP_FAILED, Run("Stop-RealtimeSubsystem"));
                }
                finally
                {
                    holder.Kill();
                    holder.WaitForExit();
                }
            }
            // With the holder gone the stop succeeds and leaves the subsystem stopped.
            Assert.Equal(ExitCode.SUCCESS, Run("Stop-RealtimeSubsystem"));
        }
    }
}
