/*
 * Adds a flag to the WPF application recording that shutdown was requested through this class.
 */
using System.Windows;
using RTX64MonitorUtility;

namespace RTX64MonitorUtility
{
    public partial class App : Application
    {
        public bool IsShuttingDown { get; private set; }

        public void Shutdown(int exitCode = 0)
        {
            // Set before the base call so handlers that run during shutdown already see it.
            IsShuttingDown = true;
            base.Shutdown(exitCode);
        }
    }
}
