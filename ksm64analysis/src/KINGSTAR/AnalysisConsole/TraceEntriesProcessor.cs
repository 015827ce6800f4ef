/*
 * Routes each batch of trace entries to the buffer queue, to the file-saving queue when saving is
 * on, and to the observable UI collection through a UI-thread invoker while a refresh is
 * requested. A refresh clears the UI and adds formatted copies of at most 100 entries from each of
 * up to three batches. If fewer than 100 were added by then, the next batch instead appends copies
 * of the last 100 used buffer entries. Either way the refresh then ends. ShowBufferMessagesOnUI
 * replaces the UI with all used buffer entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TraceEntriesProcessor : ITraceEntriesProcessor
    {
        private const int EXPECTED_MESSAGE_COUNT_PER_REFRESH = 100;
        private const int MAX_LOOP_COUNT_PER_REFERSH = 3;
        private readonly ISaveToFileInfo _saveToFileInfo;
        private readonly IUiEntries _uiEntriesOwner;
        private readonly ConcurrentQueue<LogEntry> _entriesForFile;
        private readonly ObservableCollection<LogEntry> _uiEntries;
        private readonly IEntryBufferInfo _entryBufferInfo;
        private readonly IFullMessageGetter _fullMessageGetter;
        private Queue<LogEntry> _bufferQueue = new Queue<LogEntry>();
        private int _uiMessageAdded = 0; // extremely big message count may cause the UI to lag, so set the limit here
        private int _loopCount = 0; // maximun only loop few times

        public TraceEntriesProcessor(ISaveToFileInfoContainer saveToFileInfoContainer, IFullMessageGetter fullMessageGetter, TraceEntriesForFile entriesForFile, TraceUiEntries traceUiMessages, IEntryBufferInfo entryBufferInfo)
        {
            _saveToFileInfo = saveToFileInfoContainer.TraceSaveToFileInfo;
            _fullMessageGetter = fullMessageGetter;
            _entriesForFile = entriesForFile.Entries;
            _uiEntries = traceUiMessages.Entries;
            _uiEntriesOwner = traceUiMessages;
            _entryBufferInfo = entryBufferInfo;
        }

        public void SetEntryBufferAndUpdateSize(Queue<LogEntry> bufferQueue)
        {
            _bufferQueue = bufferQueue;

            // Example: with an expected size of 1000, a queue of 800 gets 200 new blank entries,
            // while a queue of 1200 loses its 200 oldest.
            int delta = _bufferQueue.Count - _entryBufferInfo.TraceBufferExpectedSize;
            if (delta < 0)
            {
                for (int i = 0; i < -delta; ++i)
                {
                    _bufferQueue.Enqueue(new LogEntry());
                }
            }
            else
            {
                for (int i = 0; i < delta; i++)
                {
                    _bufferQueue.Dequeue();
                }
            }
        }

        public void AddToUiFileAndBuffer(List<LogEntry> entries, Func<Action, Task> invokeAsyncOnUiThread)
        {
            if (_uiEntriesOwner.IsRefreshRequested)
            {
                AddMessagesToUi(entries, invokeAsyncOnUiThread);
            }

            if (_saveToFileInfo.PushToQueueForSaving)
            {
                PushToQueueForSaving(entries);
            }

            // Buffering happens after the UI step, so during a refresh the buffer read does not
            // yet include this batch.
            foreach (var entry in entries)
            {
                _bufferQueue.Enqueue(entry);
            }
        }

        private void AddMessagesToUi(List<LogEntry> entries, Func<Action, Task> invokeAsyncOnUiThread)
        {
            // Example: with batches of 10, three calls add 30 and the fourth takes the buffer
            // branch. With batches of 40, three calls add 120 and the fourth simply stops.
            if (_uiMessageAdded < EXPECTED_MESSAGE_COUNT_PER_REFRESH && _loopCount < MAX_LOOP_COUNT_PER_REFERSH)
            {
                if (_loopCount == 0)
                {
                    // Only the first batch of a refresh clears the UI; later batches append.
                    _ = invokeAsyncOnUiThread(() => _uiEntries.Clear());
                }

                _uiMessageAdded += DuplicateAndAddToUI(entries.Take(EXPECTED_MESSAGE_COUNT_PER_REFRESH), invokeAsyncOnUiThread);

                _loopCount++;
            }
            else if (_loopCount >= MAX_LOOP_COUNT_PER_REFERSH && _uiMessageAdded < EXPECTED_MESSAGE_COUNT_PER_REFRESH)
            {
                //retrieve what were in the buffer
                List<LogEntry> bufferMessages = _bufferQueue.Where(IsBufferEntryUsed).ToList();

                //distribute ui Messages
                var uiMessageCandidate = bufferMessages.Skip(bufferMessages.Count() - EXPECTED_MESSAGE_COUNT_PER_REFRESH);
                _ = DuplicateAndAddToUI(uiMessageCandidate, invokeAsyncOnUiThread);

                //reset count
                StopRefreshRequest();
            }
            else
            {
                StopRefreshRequest();
            }
        }

        private void PushToQueueForSaving(List<LogEntry> messages)
        {
            foreach (var entry in messages)
            {
                // A flag still set from an earlier push means the entry has not been saved yet.
                // Pushing it again throws a localized error asking the user to log fewer items.
                if (entry.NeedToBeSaved)
                {
                    throw new Exception(KsLanguage.LAN.SAVING_TRACE_LOG_TO_FILES_IS_NOT_FAST_ENOUGH_PLEASE_REDUCE_THE_ITEMS_TO_BE_LOGGED);
                }
                entry.NeedToBeSaved = true;
                _entriesForFile.Enqueue(entry);
            }
        }

        private void StopRefreshRequest()
        {
            _uiEntriesOwner.IsRefreshRequested = false;
            _uiMessageAdded = 0;
            _loopCount = 0;
        }

        private int DuplicateAndAddToUI(IEnumerable<LogEntry> entries, Func<Action, Task> invokeAsyncOnUiThread)
        {
            // Copies are made and formatted on the calling thread; ToList fixes the set so the
            // UI-thread closure adds exactly these.
            var duplicatedMsgs = entries
                .Select(d => LogEntry.DuplicateExceptUiMessage(d))
                .ToList();

            foreach (var d in duplicatedMsgs)
            {
                d.UiMessage = _fullMessageGetter.GetUiMessage(LogType.Trace, d);
            }

            _ = invokeAsyncOnUiThread(() =>
            {
                foreach (var msg in duplicatedMsgs)
                {
                    _uiEntries.Add(msg);
                }
            });

            // The count is returned at once, before the queued UI add has necessarily run.
            return duplicatedMsgs.Count();
        }

        /// <summary>
        /// Unlike the refresh path, this formats the buffer entries themselves rather than copies,
        /// and returns the invoker's task so callers can await the UI update.
        /// </summary>
        public Task ShowBufferMessagesOnUI(Func<Action, Task> invokeAsyncOnUiThread)
        {
            //change to the valid time format
            var bufferMsgs = _bufferQueue.Where(IsBufferEntryUsed).ToList();
            foreach (var d in bufferMsgs)
            {
                d.UiMessage = _fullMessageGetter.GetUiMessage(LogType.Trace, d);
            }

            //assign to the entry and send to show!
            return invokeAsyncOnUiThread(() =>
            {
                _uiEntries.Clear();

                foreach (var msg in bufferMsgs)
                {
                    _uiEntries.Add(msg);
                }
            });
        }

        private static bool IsBufferEntryUsed(LogEntry entry)
        {
            // An entry whose UtcTime equals the sentinel counts as an unused slot and is never
            // shown.
            return entry.UtcTime != LogEntry.EMPTY_TIME_INDICATE_THE_ENTRY_IS_NOT_USED;
        }
    }
}
