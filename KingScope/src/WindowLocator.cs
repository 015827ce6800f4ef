/*
 * Gives the current WPF application's main window, or null when KDebugger reports that unit tests
 * are running.
 */
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    public static class WindowLocator
    {
        public static Window MainWindow
        {
            get { return KDebugger.IsUnitTesting ? 
                    null :
                    Application.Current.MainWindow; }
        }
    }
}
