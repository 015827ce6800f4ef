/*
 * Two IUiActionInvoker implementations: UiActionInvoker queues each callback on the given
 * Dispatcher and returns without waiting, while DebugUiActionInvoker discards callbacks so they
 * never run.
 */
using System;
using System.Windows.Threading;

namespace RennoLix.KINGSTAR.AppCore
{
    public class DebugUiActionInvoker : IUiActionInvoker
    {
        public void InvokeAsync(Action callback)
        {
            
        }
    }
    public class UiActionInvoker : IUiActionInvoker
    {
        private readonly Dispatcher _uiDispatcher;

        public UiActionInvoker(Dispatcher uiDispatcher)
        {
            _uiDispatcher = uiDispatcher;
        }

        public void InvokeAsync(Action callback)
        {
            _uiDispatcher.InvokeAsync(callback);
        }
    }
}
