/*
 * Refreshes UI values on two schedules. A threading timer calls each synchronous updatable at a
 * fixed interval, and a background task awaits each async updatable in turn, then waits out the
 * async interval. Both schedules share one cancellation source. Stopping disposes the timer,
 * cancels, and then awaits the completion source that the async loop completes when it exits.
 * Exceptions from updatables are logged and do not end either schedule.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace RennoLix.KINGSTAR.TuningCore
{

    public class UiValuesUpdater : IUiValuesUpdater
    {
        private readonly IUiUpdatablesGetter _uiUpdatablesGetter;
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Completed and then set to null when the async loop exits, so StopUpdateLoop can find it
        /// already null and return at once.
        /// </summary>
        private TaskCompletionSource<object> _loop;
        private readonly CancellationTokenSource _cancelLoop = new CancellationTokenSource();
        private readonly Timer _syncUpdateTimer;

        public UiValuesUpdater(IUiUpdatablesGetter uiUpdatablesGetter)
        {
            _uiUpdatablesGetter = uiUpdatablesGetter;
            // The single-argument constructor leaves the timer unscheduled until StartUpdateLoop
            // calls Change.
            _syncUpdateTimer = new Timer(SyncUpdate);
        }

        public void StartUpdateLoop()
        {
            // A due time of 0 makes the first synchronous tick happen immediately.
            _syncUpdateTimer.Change(0, AppConfig.SyncUiValuesUpdateIntervalInMillisecond);
            StartAsyncUpdateLoop();
        }

        /// <summary>
        /// Cancellation is checked only after each updatable returns, so an update in progress
        /// always finishes. Timer callbacks can overlap when an update takes longer than the
        /// interval.
        /// </summary>
        private void SyncUpdate(object state)
        {
            try
            {
                foreach (var updatable in _uiUpdatablesGetter.GetUpdatables())
                {
                    updatable.UpdateUiValues();
                    if (_cancelLoop.Token.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
        }

        private void StartAsyncUpdateLoop()
        {
            _loop = new TaskCompletionSource<object>();
            Task.Run(
                async () =>
                {
                    try
                    {
                        // The wait is split so that cancellation is rechecked midway. An interval
                        // of 200 gives two 100 ms delays, and 201 also gives 100 and 100 because
                        // of integer division.
                        var halfWaitTime = AppConfig.AsyncUiValuesUpdateIntervalInMillisecond / 2;
                        while (!_cancelLoop.IsCancellationRequested)
                        {
                            try
                            {
                                await UpdateAllAsync(_cancelLoop.Token);
                            }
                            catch (Exception ex)
                            {
                                _logger.Error(ex.ToString());
                            }

                            if (!_cancelLoop.IsCancellationRequested)
                            {
                                await Task.Delay(halfWaitTime);
                            }

                            if (!_cancelLoop.IsCancellationRequested)
                            {
                                await Task.Delay(halfWaitTime);
                            }
                        }
                    }
                    catch (TaskCanceledException)
                    {
                    }

                    _loop.SetResult(null);
                    _loop = null;
                });
        }

        private async Task UpdateAllAsync(CancellationToken token)
        {
            foreach (var updatable in _uiUpdatablesGetter.GetAsyncUpdatables())
            {
                await updatable.UpdateUiValuesAsync(token);
                if (token.IsCancellationRequested)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The timer is disposed first so no new ticks start, then the loop is cancelled. _loop is
        /// copied into a local because the loop task sets it to null concurrently when it finishes.
        /// </summary>
        public async Task StopUpdateLoop()
        {
            _syncUpdateTimer.Dispose();
            _cancelLoop.Cancel();
            var loop = _loop;
            if (loop != null)
            {
                await loop.Task;
            }
        }
    }
}
