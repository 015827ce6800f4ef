using log4net;
using RennoLix.KINGSTAR.AppCore;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Runs the device console tool installed with KINGSTAR (%KINGSTARDir%\bin\devcon.exe), which
    /// lists the machine's devices and their drivers and installs a driver for a hardware id.
    /// </summary>
    public static class Devcon
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly string DevconPath = Path.Combine(KsRuntimeConstants.EnvKINGSTARDir, "bin", "devcon.exe");

        /// <summary>
        /// Installs the driver of the .inf file for every device with this hardware id, so all
        /// adapters of one model change driver together. True on success, also when a reboot is
        /// needed (exit codes 0 and 1).
        /// </summary>
        public static bool UpdateDriver(string infPath, string hardwareId)
        {
            var (exitCode, output) = run($"update \"{infPath}\" \"{hardwareId}\"");
            if (exitCode != 0 && exitCode != 1)
            {
                _logger.Error($"devcon update {infPath} {hardwareId} failed ({exitCode}): {output}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// "devcon driverfiles" for the devices with this hardware id.
        /// </summary>
        public static string DriverFiles(string hardwareId)
        {
            return run($"driverfiles \"{hardwareId}\"").output;
        }

        /// <summary>
        /// "devcon hwids" for one device instance.
        /// </summary>
        public static string HardwareIds(string deviceInstanceId)
        {
            return run($"hwids \"@{deviceInstanceId}\"").output;
        }

        private static (int exitCode, string output) run(string arguments)
        {
            var startInfo = new ProcessStartInfo(DevconPath, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(startInfo))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }
    }
}
