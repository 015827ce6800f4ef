using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Base class for a background loop that repeatedly drains a shared-memory log. StartReading
    /// runs the OnStartReading hook, turns runtime logging on, and then starts a task. Each cycle
    /// of that task runs the subclass's read step under _tickLock, then waits
    /// CycleTimeInMillisecond. StopReading turns logging off, cancels the wait, and runs one last
    /// read under the same lock so it cannot overlap a cycle still in progress. UI work goes
    /// through InvokeAsyncOnUiThread.
    /// </summary>
    public abstract class ReadLogWorker : IReadLogWorker
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDispatcherInvoker _dispatcherInvoker;
        private readonly object _tickLock = new object();

        protected abstract void Background_ReadFromSharedMemoryAndAddToTargetLists();
        protected abstract void StartSelectedKsRuntimeLogging();
        public abstract void StopKsRuntimeLogging();
        protected CancellationTokenSource _cancelReading;

        protected ReadLogWorker(int cycleTimeInMillisecond, IDispatcherInvoker dispatcherInvoker)
        {
            CycleTimeInMillisecond = cycleTimeInMillisecond;
            _dispatcherInvoker = dispatcherInvoker;
        }


        protected int CycleTimeInMillisecond { get; set; }

        public void StartReading()
        {
            // A new token source is made on each start, so a stopped worker can be started again.
            _cancelReading = new CancellationTokenSource();

            OnStartReading();

            // Logging starts before the loop, so entries written from this point are picked up on
            // the first cycle.
            StartSelectedKsRuntimeLogging();

            // Use Task.Run() to ensure this lamda function run in another thread
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        lock (_tickLock)
                        {
                            Background_ReadFromSharedMemoryAndAddToTargetLists();
                        }

                        // Cancelling during or before this wait throws TaskCanceledException. A
                        // normal StopReading therefore also raises ReadingInterrupted, with a null
                        // message, on the background thread.
                        await Task.Delay(CycleTimeInMillisecond, _cancelReading.Token);
                    }
                }
                catch (TaskCanceledException)
                {
                    RaiseReadingInterrupted(null);
                }
                catch (Exception e)
                {
                    _logger.Error($"Reading interrupted by error: {GetType()}   Error: {e.Message}");
                    RaiseReadingInterrupted(e.Message);
                }
            });
        }

        protected virtual void OnStartReading()
        { }

        /// <summary>
        /// Logging is stopped before the final read so no entries arrive after it. A failure in
        /// that final read is logged and does not stop OnReadingStopped from running.
        /// </summary>
        public Task StopReading()
        {
            StopKsRuntimeLogging();

            _cancelReading?.Cancel();

            lock (_tickLock)
            {
                try
                {
                    Background_ReadFromSharedMemoryAndAddToTargetLists();
                }
                catch (Exception e)
                {
                    _logger.Error("Exception thrown when making sure all messages in the shared memory are read");
                    _logger.Error(e.ToString());
                }
            }

            return OnReadingStopped();
        }

        protected virtual Task OnReadingStopped() => Task.CompletedTask;

        public event EventHandler<string> ReadingInterrupted;

        private void RaiseReadingInterrupted(string error) => ReadingInterrupted?.Invoke(this, error);

        /// <summary>
        /// If the action throws on the UI thread, the reading loop is cancelled before KDebugger is
        /// called and the error is logged, so a failing UI update ends background reading.
        /// </summary>
        protected Task InvokeAsyncOnUiThread(Action action) => _dispatcherInvoker.InvokeAsync(() =>
        {
            try { action.Invoke(); }
            catch (Exception e)
            {
                _cancelReading.Cancel();
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                _logger.Error(e.ToString());
            }
        });
    }
}
