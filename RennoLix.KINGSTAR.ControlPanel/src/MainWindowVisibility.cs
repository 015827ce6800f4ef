using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    /// <summary>
    /// Whether the main window is shown, asked from any thread; the window is read on its own
    /// thread.
    /// </summary>
    public sealed class MainWindowVisibility : IMainWindowVisibility
    {
        public bool GetIsVisible()
        {
            var application = Application.Current;
            if (application == null) return false;
            return application.Dispatcher.Invoke(() => application.MainWindow != null && application.MainWindow.IsVisible);
        }
    }
}
