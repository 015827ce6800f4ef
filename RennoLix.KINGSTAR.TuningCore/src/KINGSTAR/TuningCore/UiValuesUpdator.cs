/*
 * Drives periodic UI value refreshes in two ways. A timer calls UpdateUiValues on each synchronous
 * updatable, and a background loop awaits UpdateUiValuesAsync on each asynchronous one.
 * StartUpdateLoop starts both. StopUpdateLoop disposes the timer, cancels the shared token source
 * and waits for the loop to signal its end through a TaskCompletionSource. Errors in a pass are
 * logged and the loops carry on.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class UiValuesUpdator : IUiValuesUpdator
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IUiUpdatablesGetter _uiUpdatablesGetter;

        public UiValuesUpdator(IUiUpdatablesGetter uiUpdatablesGetter)
        {
            _uiUpdatablesGetter = uiUpdatablesGetter;
            // A timer built this way stays idle until StartUpdateLoop calls Change.
            _syncUpdateTimer = new Timer(SyncUpdate);
        }

        private TaskCompletionSource<object> _loop;
        /// <summary>
        /// Shared by both loops; once cancelled it stays cancelled for this instance.
        /// </summary>
        private readonly CancellationTokenSource _cancelLoop = new CancellationTokenSource();
        private readonly Timer _syncUpdateTimer;

        public void StartUpdateLoop()
        {
            // A due time of 0 runs the first sync pass at once, then one every configured
            // interval. Timer callbacks run on the thread pool, so a pass longer than the interval
            // can overlap the next.
            _syncUpdateTimer.Change(0, AppConfig.SyncUiValuesUpdateIntervalInMillisecond);
            StartAsyncUpdateLoop();
        }

        private void SyncUpdate(object state)
        {
            try
            {
                var servoStateUpdatables = _uiUpdatablesGetter.GetUpdatables();
                foreach (var one in servoStateUpdatables)
                {
                    one.UpdateUiValues();
                    // Cancellation is checked between items, so a running pass stops early once
                    // StopUpdateLoop has been called.
                    if (_cancelLoop.Token.IsCancellationRequested) {break;}
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
            }
        }

        private void StartAsyncUpdateLoop()
        {
            _loop = new TaskCompletionSource<Object>();

            // The async lambda runs as a void-returning delegate. The thread itself ends at the
            // first await and the rest runs on continuations, so _loop, not the thread, marks when
            // the loop has really finished.
            var thread = new Thread(async () =>
            {
                try
                {
                    // The wait is split into two halves so cancellation is noticed midway; with a
                    // 200 ms interval that is two 100 ms delays.
                    var halfWaitTime = AppConfig.AsyncUiValuesUpdateIntervalInMillisecond / 2;
                    while (!_cancelLoop.IsCancellationRequested)
                    {
                        try
                        {
                            // A failing pass is logged and the loop continues with the next cycle.
                            await UpdateAllAsync(_cancelLoop.Token);
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e.ToString());
                        }

                        if (!_cancelLoop.IsCancellationRequested) { await Task.Delay(halfWaitTime); }
                        if (!_cancelLoop.IsCancellationRequested) { await Task.Delay(halfWaitTime); }
                    }
                    
                }
                catch (TaskCanceledException)
                {
                }

                // Completes the task StopUpdateLoop is awaiting, then clears the field.
                _loop.SetResult(null);
                _loop = null;
            })
            {IsBackground = true};
            thread.Start();
        }

        private async Task UpdateAllAsync(CancellationToken token)
        {
            var servoStateUpdatables = _uiUpdatablesGetter.GetAsyncUpdatables();
            foreach (var one in servoStateUpdatables)
            {
                await one.UpdateUiValuesAsync(token);
                if (token.IsCancellationRequested) {break;}
            }
        }

        public async Task StopUpdateLoop()
        {
            _syncUpdateTimer.Dispose();
            _cancelLoop.Cancel();
            // _loop is null once the loop has already finished, in which case the await is
            // skipped.
            if (_loop != null) { await _loop.Task; }
        }
    }
}
