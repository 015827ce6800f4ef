/*
 * Enforces a single running instance unless AppConfig.AllowMultipleInstance is set. VerifyLaunch
 * tries to take a named system mutex, and if that fails it brings the existing window to the front
 * by its localized title and ends this process.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using System;
using System.Reflection;
using System.Threading;

namespace KsTuning
{
    class LaunchManager
    {
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string MutextName = "KINGSTAR_TUNING_CONSOLE_MUTEX";
        private static String Title = LAN.KINGSTAR_CONFIGURATION_TOOL;

        /// <summary>
        /// Kept in a static field so the mutex stays referenced, and held, for the rest of the
        /// process.
        /// </summary>
        private static Mutex SingleInstanceMutex;

        internal static void VerifyLaunch()
        {
            if (!AppConfig.AllowMultipleInstance)
            {
                VerifySingleInstance();
            }
        }

        private static void VerifySingleInstance()
        {
            try
            {
                SingleInstanceMutex = new Mutex(false, MutextName);
                // WaitOne(0) tries to take ownership without blocking, and false means another
                // instance already holds it.
                if (!SingleInstanceMutex.WaitOne(0))   // not initialOwnership, no wait
                {
                    throw new Exception("Failed get mutex");
                }
            }
            catch (Exception)
            {
                // Any failure, including an exception from the Mutex constructor, lands here, and
                // the other window is raised before the process exits with code 0.
                BringToFront(Title);
                Environment.Exit(0);
            }
        }

        private static void BringToFront(string title)
        {
            try
            {
                // Matches the exact window title with no class filter, and does nothing when no
                // window has that title.
                var hWnd = NativeMethods.FindWindow(null, title);
                if (hWnd == IntPtr.Zero)
                {
                    return;
                }
                NativeMethods.SetForegroundWindow2(hWnd);
                NativeMethods.ShowWindow2(hWnd, NativeMethods.ShowWindowCommands.Restore);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
            }
        }
    }
}
