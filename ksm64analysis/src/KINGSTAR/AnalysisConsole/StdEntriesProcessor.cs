/*
 * Merges status and user standard-log entries in UTC time order. Each entry goes to the UI
 * collection and a mirror list, and also to the file-saving queue when saving is on. The UI
 * collection may grow to 1.5 times the expected size; past that it is cut back to the newest
 * expected-size entries, taken from the mirror list. UpdateUiEntryCountLimits must run before
 * AddToUiAndFile. Until it does, both limits are zero and any non-empty UI collection is emptied
 * on the next call.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class StdEntriesProcessor : IStdEntriesProcessor
    {
        private readonly ISaveToFileInfo _saveToFileInfo;
        private readonly ConcurrentQueue<LogEntry> _entriesForFile;
        /// <summary>
        /// Receives every entry added to the UI collection and is the source that trimming copies
        /// from.
        /// </summary>
        private readonly List<LogEntry> _entriesForUICopy = new List<LogEntry>();
        private readonly ObservableCollection<LogEntry> _entriesForUI;
        private readonly IEntryBufferInfo _entryBufferInfo;

        private int _uiListLimit;

        private int _uiListExpectedSize;

        private const double UI_LIMIT_TO_EXPECTED_SIZE = 1.5;

        public StdEntriesProcessor(ISaveToFileInfoContainer saveToFileInfoContainer, StandardEntriesForFile entriesForFile, StandardUiEntries stdUiMessages, IEntryBufferInfo entryBufferInfo)
        {
            _saveToFileInfo = saveToFileInfoContainer.StdSaveToFileInfo;
            _entriesForFile = entriesForFile.Entries;
            _entriesForUI = stdUiMessages.Entries;
            _entryBufferInfo = entryBufferInfo;
        }

        public void UpdateUiEntryCountLimits()
        {
            _uiListExpectedSize = _entryBufferInfo.StandardLogUiBufferExpectedSize;
            // Example: an expected size of 1000 gives a limit of 1500; the cast truncates any
            // fraction.
            _uiListLimit = (int)(_uiListExpectedSize * UI_LIMIT_TO_EXPECTED_SIZE);
        }

        public void AddToUiAndFile(List<LogEntry> statusList, List<LogEntry> userList)
        {
            // Trimming runs before the new batch is added, so after a call the UI can exceed the
            // limit by that batch's size.
            ReduceDisplayCountToLimitIfNecessary();

            AddMessagesToLists(statusList, userList);
        }

        private void ReduceDisplayCountToLimitIfNecessary()
        {
            if (_entriesForUI.Count > _uiListLimit)
            {
                _entriesForUI.Clear();
                // Example: 1501 mirrored entries and an expected size of 1000 copy indices 501
                // through 1500, which are the newest 1000.
                for (int i = _entriesForUICopy.Count - _uiListExpectedSize; i < _entriesForUICopy.Count; i++)
                {
                    _entriesForUI.Add(_entriesForUICopy[i]);
                }

                //update the buffer
                _entriesForUICopy.Clear();
                // Resets the mirror list to exactly the entries kept, so both lists stay the same
                // length.
                _entriesForUICopy.AddRange(_entriesForUI);
            }
        }

        private void AddMessagesToLists(List<LogEntry> statusList, List<LogEntry> userList)
        {
            bool isStatusHasMsg = true;
            bool isUserHasMsg = true;

            int statusIndex = 0;
            int userIndex = 0;

            // Once a flag turns false it stays false, so an exhausted list is not rechecked.
            void UpdateHasMessageForIndexes()
            {
                if (isStatusHasMsg)
                {
                    isStatusHasMsg = statusIndex < statusList.Count;
                }
                if (isUserHasMsg)
                {
                    isUserHasMsg = userIndex < userList.Count;
                }
            }

            UpdateHasMessageForIndexes();

            // Each input list is taken in its own order; the merge only chooses which list
            // supplies the next entry.
            while (isStatusHasMsg || isUserHasMsg)
            {
                if (isStatusHasMsg && !isUserHasMsg)
                {
                    AddToLists(statusList[statusIndex]);
                    statusIndex++;
                }
                else if (!isStatusHasMsg && isUserHasMsg)
                {
                    AddToLists(userList[userIndex]);
                    userIndex++;
                }
                else if (statusList[statusIndex].UtcTime < userList[userIndex].UtcTime)
                {
                    AddToLists(statusList[statusIndex]);
                    statusIndex++;
                }
                else
                {
                    AddToLists(userList[userIndex]);
                    userIndex++;
                }

                UpdateHasMessageForIndexes();
            }
        }

        private void AddToLists(LogEntry entry)
        {
            if (_saveToFileInfo.PushToQueueForSaving)
            {
                _entriesForFile.Enqueue(entry);
            }
            _entriesForUI.Add(entry);
            _entriesForUICopy.Add(entry);
        }
    }
}
