/*
 * Keeps a single copy of the tool running unless AppConfig allows several. VerifyLaunch tries to
 * take a named mutex without waiting. If another process holds the mutex, or creating or waiting
 * on it throws, the window whose title is the localized configuration-tool name is brought forward
 * and restored. This process then exits with code 0.
 */
using System;
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using log4net;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class LaunchManager
    {
        private const string MutextName = @"KINGSTAR_TUNING_CONSOLE_MUTEX";

        /// <summary>
        /// Held in a static field so the mutex stays referenced for the life of the process.
        /// </summary>
        private static System.Threading.Mutex SingleInstanceMutex = null;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void VerifyLaunch()
        {
            if (!AppConfig.AllowMultipleInstance)
            {
                VerifySingleInstance();
            }
        }

        private static readonly string Title = KsLanguage.LAN.CONFIGURATION_TOOL;

        // Single Instance
        private static void VerifySingleInstance()
        {
            try
            {
                SingleInstanceMutex = new System.Threading.Mutex(false, MutextName);
                // WaitOne(0) only tests the mutex without blocking; false means another instance
                // owns it, and the throw sends control to the catch.
                if (!SingleInstanceMutex.WaitOne(0))
                {
                    throw new Exception("Failed get mutex");
                }
            }
            catch (Exception)
            {
                BringToFront(Title);
                Environment.Exit(0);
            }
        }

        private static void BringToFront(string title)
        {
            try
            {
                var handle = NativeMethods.FindWindow(null, title);
                // When no window has exactly that title there is nothing to show, and the caller
                // still exits.
                if (handle == IntPtr.Zero) { return; }
                NativeMethods.SetForegroundWindow2(handle);
                NativeMethods.ShowWindow2(handle, NativeMethods.ShowWindowCommands.Restore);
            }
            catch (Exception e)
            {
                // Errors while focusing the other window are only logged, so Environment.Exit
                // still runs.
                _logger.Error(e.ToString());
            }
        }
    }
}
