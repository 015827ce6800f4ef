using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Run the fileName. And return the output as synchcronous.
        /// This function will wait for the process terminates.
        /// </summary>
        /// <param name="fileName">The file name of the process to run</param>
        /// <param name="arguments">Arguments for this process</param>
        public static ProcessOutput RunProcess(string fileName, string arguments)
        {
            // UseShellExecute must be false to redirect output. Only standard output is captured;
            // standard error is not redirected.
            var process = new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            process.Start();

            // Read all output from process.
            var consoleOutput = process.StandardOutput.ReadToEnd();

            // Output is read to the end before waiting. Waiting first can block forever once the
            // child fills the pipe buffer.
            process.WaitForExit();
            // ExitCode is read before Dispose, because it is unavailable afterwards.
            int exitCode = process.ExitCode;

            process.Dispose();
            return new ProcessOutput(consoleOutput, exitCode);
        }

        /// <summary>
        /// Run the fileName without arguments and return its standard output.
        /// </summary>
        public static string RunProcess(string fileName)
        {
            return RunProcess(fileName, "").StandardOutput;
        }

        /// <summary>
        /// Run the fileName without arguments and return its standard output once it has ended.
        /// </summary>
        public static Task<string> RunProcessAsync(string fileName)
        {
            return RunProcessAsync(fileName, "");
        }

        /// <summary>
        /// Run the fileName. And return the output as async.
        /// This function will not wait for the process terminates.
        /// </summary>
        /// <param name="fileName">The file name of the process to run</param>
        /// <param name="arguments">Arguments for this process</param>
        public static async Task<ProcessOutput> RunProcessAsync2(string fileName, string arguments)
        {
            // The returned task completes only after the process has exited and all of its output
            // has been read.
            var process = new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            process.Start();

            // The read starts before the wait, so the pipe keeps draining while the process runs.
            var standardOutputReadTask = process.StandardOutput.ReadToEndAsync();
            // This blocks a thread-pool thread for as long as the process runs.
            await Task.Run(() => process.WaitForExit()); // need to wait manually since ReadToEndAsync on StandardOutput do not wait.

            var result = await standardOutputReadTask;

            int exitCode = process.ExitCode;

            process.Dispose();
            return new ProcessOutput(result, exitCode);
        }

        /// <summary>
        /// Run the fileName. And return the output as async.
        /// This function will not wait for the process terminates.
        /// </summary>
        /// <param name="fileName">The file name of the process to run</param>
        /// <param name="arguments">Arguments for this process</param>
        public static async Task<string> RunProcessAsync(string fileName, string arguments)
        {
            // The exit code is discarded, so a failing process still returns its output as if it
            // succeeded.
            var process = new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            process.Start();

            var standardOutputReadTask = process.StandardOutput.ReadToEndAsync();
            await Task.Run(() => process.WaitForExit()); // need to wait manually since ReadToEndAsync on StandardOutput do not wait.

            var detail = await standardOutputReadTask;

            process.Dispose();
            return detail;
        }
    }

    public class ProcessOutput
    {
        public ProcessOutput(string output, int exitCode)
        {
            StandardOutput = output;
            ExitCode = exitCode;
        }

        public string StandardOutput { get; }
        public int ExitCode { get; }
    }
}
