/*
 * Runs an executable without a window and returns all it wrote to standard output, in a blocking
 * form and an awaitable form. Standard error is not redirected. Each form disposes the process
 * before returning the text.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace KsTuning.Utils
{
    class ProcessHelper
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
            // Reading starts before the wait so a full output pipe cannot stall the child while
            // WaitForExit blocks.
            var standardOutputReadTask = process.StandardOutput.ReadToEndAsync();

            // The blocking WaitForExit runs on a pool thread so the awaiting thread stays free.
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
            // Returns once the child closes its output; the process is not waited on separately.
            string ret = process.StandardOutput.ReadToEnd();
            process.Dispose();
            return ret;
        }
    }
}
