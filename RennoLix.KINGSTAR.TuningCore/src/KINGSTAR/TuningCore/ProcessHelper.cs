/*
 * Runs an executable without a shell or window and returns everything it wrote to standard output;
 * standard error is not redirected. The async version waits for exit on a thread-pool thread so
 * the caller is not blocked.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ProcessHelper
    {
        public static async Task<string> RunProcessAsync(string fileName)
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },

                EnableRaisingEvents = true
            };

            process.Start();
            // The read is started before waiting for exit, so the output pipe keeps draining;
            // waiting first could stall a child whose output fills the pipe buffer.
            var standardOutputReadTask = process.StandardOutput.ReadToEndAsync();
            await Task.Run(() =>
            {
                process.WaitForExit();
            });
            var standardOutput = await standardOutputReadTask;

            process.Dispose();
            return standardOutput;
        }

        public static string RunProcess(string fileName)
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },

                EnableRaisingEvents = true
            };

            process.Start();
            // ReadToEnd returns once the output stream closes; the process is disposed without an
            // explicit wait for exit.
            var standardOutput = process.StandardOutput.ReadToEnd();

            process.Dispose();
            return standardOutput;
        }
    }
}
