/*
 * Keeps the program to one running instance. VerifyLaunch tries to claim a named system mutex
 * without waiting. If another process holds it, the existing main window is found by its title,
 * restored and brought forward, and this process then exits with code 0. The mutex stays in a
 * public static field, so it remains referenced while the process runs.
 */
using System;
using System.Reflection;
using System.Threading;
using RennoLix.KINGSTAR.AppCore;
using log4net;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public static class LaunchManager
    {
        private static string MutextName => "KINGSTAR_RUNTIME_SETTINGS";
        public static Mutex SingleInstanceMutex;

        public static void VerifyLaunch()
        {
            VerifySingleInstance();
        }

        private static void VerifySingleInstance()
        {
            try
            {
                // initiallyOwned is false, so ownership comes only from WaitOne(0) below, which
                // returns at once instead of blocking.
                SingleInstanceMutex = new Mutex(false, MutextName);

                // throw an exception if fails to get the mutext
                if (!SingleInstanceMutex.WaitOne(0))
                    throw new Exception("Failed get mutex");
            }
            catch(Exception)
            {
                BringToFront();
                // Reached on any exception in the try, not only a held mutex; the process ends
                // after trying to surface the other window.
                Environment.Exit(0);
            }
        }

        public static void BringToFront()
        {
            try
            {
                var handle = NativeMethods.FindWindow(null, Constants.MainWindowTitle);

                // With no window of that title there is nothing to show, but VerifySingleInstance
                // still exits afterwards.
                if (handle == IntPtr.Zero)
                    return;

                NativeMethods.SetForegroundWindow2(handle);
                NativeMethods.ShowWindow2(handle, NativeMethods.ShowWindowCommands.Restore);
            }
            catch(Exception e)
            {
                _logger.Error(e.ToString());
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
