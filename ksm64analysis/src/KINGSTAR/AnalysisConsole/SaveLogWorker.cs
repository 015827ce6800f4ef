/*
 * Runs a background loop that periodically drains queued log entries to files, leaving the actual
 * writing to subclasses through WriteAllEntriesInQueue and FlushMessagesAndClose. StartSaving
 * first makes sure the destination directory exists and is writable. If it is not, it shows a
 * message box and returns without starting; otherwise it loops, writing and then waiting one
 * cycle, until cancelled. StopSaving cancels the loop and does a final flush under the same lock
 * the loop writes under, so the last write and the close cannot overlap. The end of the loop, by
 * cancellation or by error, is reported through FileSavingInterrupted.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using RennoLix.KINGSTAR.AppCore;

using log4net;

using KsLanguage;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Represents classes that save log entries in queue to files using various formats
    /// </summary>
    public abstract class SaveLogWorker : ISaveLogWorker
    {
        /// <summary>
        /// Event will be raised on unexpected exception or when the worker is stopped
        /// </summary>
        public event EventHandler<string> FileSavingInterrupted;

        private readonly ILogRollingInfo _logRollingInfo;
        private readonly int _cycleTimeMilliSecond;
        private readonly IKMessageBoxService _kMessageBoxService;

        /// <summary>
        /// Replaced on each StartSaving call; StopSaving cancels whichever source was created last.
        /// </summary>
        private CancellationTokenSource _cancelSaving;

        private readonly object _writerLock = new object();

        protected SaveLogWorker(ILogRollingInfo logRollingInfo, int cycleTimeMilliSecond, IKMessageBoxService kMessageBoxService)
        {
            _logRollingInfo = logRollingInfo;
            _cycleTimeMilliSecond = cycleTimeMilliSecond;
            _kMessageBoxService = kMessageBoxService;
        }

        public void StartSaving()
        {
            // Created before the directory checks, so StopSaving can still cancel when starting
            // fails.
            _cancelSaving = new CancellationTokenSource();
            if (!CreateDestinationDir())
                return;
            if (!OnSaveLoopStarting())
                return;
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        Background_SaveLoopCore();
                        // Cancellation is only observed during this delay, so a write already in
                        // progress finishes before the loop exits.
                        await Task.Delay(_cycleTimeMilliSecond, _cancelSaving.Token); // throws TaskCanceledException
                    }
                }
                catch (TaskCanceledException)
                {
                    // always interrupt the loop when token is cancelled
                    RaiseSavingInterrupted(null);
                }
                catch (Exception e)
                {
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    _logger.Error(e.ToString());
                    // Any other exception ends the loop for good, and handlers receive the
                    // exception message instead of null.
                    RaiseSavingInterrupted(e.Message);
                }
            });
        }

        private bool CreateDestinationDir()
        {
            var directory = _logRollingInfo.Directory;
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    _kMessageBoxService.ShowDialogue(string.Format(LAN.UNABLE_CREATE_DIRECTORY_COLON___0_, directory));
                    return false;
                }
            }
            return true;
        }

        private bool OnSaveLoopStarting()
        {
            try
            {
                TestWrite();
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                _kMessageBoxService.ShowDialogue(string.Format(LAN.UNABLE_TO_WRITE_LOGS_UNDER__0_, _logRollingInfo.Directory));
                return false;
            }
            return true;
        }

        private void TestWrite()
        {
            string filePath = Path.Combine(_logRollingInfo.Directory, Guid.NewGuid().ToString());
            // Creating and then deleting a uniquely named file proves write and delete access to
            // the directory before the loop starts. Any failure throws and is reported by
            // OnSaveLoopStarting.
            File.Create(filePath).Dispose();
            File.Delete(filePath);
        }

        protected virtual void Background_SaveLoopCore()
        {
            // writing must happen by a single thread
            lock (_writerLock)
            {
                WriteAllEntriesInQueue();
            }
        }

        public void StopSaving()
        {
            _cancelSaving?.Cancel();
            try
            {
                // Waits for any write in progress on the loop thread before the final flush and
                // close.
                lock (_writerLock)
                {
                    FlushMessagesAndClose();
                }
            }
            catch (Exception e)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                _logger.Error(e.ToString());
            }
        }

        protected abstract void WriteAllEntriesInQueue();

        protected abstract void FlushMessagesAndClose();

        private void RaiseSavingInterrupted(string errorMessage)
        {
            FileSavingInterrupted?.Invoke(this, errorMessage);
        }

        /// <summary>
        /// A static logger named after SaveLogWorker, shared by all instances and subclasses.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
