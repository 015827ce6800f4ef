/*
 * Holds a settable flag recording whether application shutdown was requested.
 */
using RennoLix.KINGSTAR.AppCore;

namespace DiagnosticTool
{
    public class NotifyAppShutdown : INotifyAppShutdown
    {
        public bool IsShutdownRequested { get; set; }
    }
}
