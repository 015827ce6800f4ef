/*
 * Runs a callback on a WPF dispatcher and returns a Task that completes once it has run.
 * DispatcherInvoker uses the current application's dispatcher on each call, while
 * DispatcherInvoker2 uses the dispatcher given to its constructor.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace RennoLix.KINGSTAR.AppCore
{
    public class DispatcherInvoker : IDispatcherInvoker
    {
        public Task InvokeAsync(Action callback)
        {
            return Application.Current.Dispatcher.InvokeAsync(callback).Task;
        }
    }

    public class DispatcherInvoker2 : IDispatcherInvoker
    {
        readonly Dispatcher _dispatcher;

        public DispatcherInvoker2(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public async Task InvokeAsync(Action callback)
        {
            await _dispatcher.InvokeAsync(callback);
        }

    }
}
