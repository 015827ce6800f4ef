/*
 * Window view model with a polling start that takes a cancellation token, a one-snapshot fetch, an
 * error reset and the UI manager. It also holds the shutdown flag object, which the window sets
 * while closing.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DiagnosticTool
{
    public interface IMainWindowVM
    {
        Task StartGettingDiagnosticData(CancellationToken cancellationToken);
        Task ResetErrors();
        Task<SubsystemDiagnostics2> StartGettingDiagnosticData();
        IUIManager UIManager { get; }
        INotifyAppShutdown NotifyAppShutdown { get; }
    }

    public interface INotifyAppShutdown
    {
        bool IsShutdownRequested { get; set; }
    }
}
