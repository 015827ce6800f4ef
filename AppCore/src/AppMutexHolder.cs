/*
 * Keeps one copy of an application running through a named mutex.
 * AcquireMutexOrShowExistingWindowAndExit tries to own the mutex without waiting; if that fails,
 * it brings the window with the given title to the front, restores it and ends the process with
 * exit code 0.
 */
using System;
using System.Threading;
using log4net;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// I used this class to increase testability of the singleton detection code
    /// </summary>
    public class AppMutexHolder : IAppMutexHolder
    {

        readonly string _mutexName;
        readonly string _windowTitle;
        /// <summary>
        /// Held as a field so the owned mutex stays referenced for the life of this object.
        /// </summary>
        Mutex _singleInstanceMutex;
        readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        public AppMutexHolder(string mutexName, string windowTitle) {
            _mutexName = mutexName;
            _windowTitle = windowTitle;
        }

        public void AcquireMutexOrShowExistingWindowAndExit()
        {
            try {
                _singleInstanceMutex = new Mutex(false, _mutexName);
                if (!_singleInstanceMutex.WaitOne(0)) { //現是instance1才有, 檢是否有進行中的其他instance, 無可continue, 有則進catch{}.
                    throw new Exception("Failed to get mutex");
                }
            } catch (Exception) {
                // Every exception lands here, including one thrown while creating the mutex or an
                // AbandonedMutexException from WaitOne, so each of these also ends the process.
                bringWindowToFront();
                Environment.Exit(0);
            }
        }

        void bringWindowToFront()
        {
            try {
                IntPtr hWnd = NativeMethods.FindWindow(null, _windowTitle);
                // When no window has that title there is nothing to show, and the caller still
                // exits.
                if (hWnd == IntPtr.Zero) {
                    return;
                }
                NativeMethods.SetForegroundWindow2(hWnd);
                NativeMethods.ShowWindow2(hWnd, NativeMethods.ShowWindowCommands.Restore);
            } catch (Exception  ex) {
                _logger.Error(ex.ToString());
            }
        }
    }
}
