/*
 * Coordinates a log reader worker and a log saver worker from two bindable flags, IsLoggingMsg and
 * IsSavingMsg. Writing either flag raises PropertyChanged, and the handler set up in the
 * constructor starts or stops the matching worker and updates the button-enabled flags. When a
 * worker reports an interruption, the flag is cleared, which runs the same stop path, and any
 * error text is shown through the message box service on the UI dispatcher. Stopping the reader
 * also clears IsSavingMsg, so saving is stopped with it. PushToQueueForSaving on the shared save
 * info is turned on only after the saver starts.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Threading.Tasks;
using System.Windows;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogController : PropertyChangedBase, ILogController
    {
        readonly IReadLogWorker _readLogWorker;
        readonly ISaveLogWorker _saveLogWorker;
        readonly ISaveToFileInfo _saveToFileInfo;
        readonly IKMessageBoxService _kMessageBoxService;
        public LogController(IReadLogWorker readLogWorker, ISaveLogWorker saveLogWorker, ISaveToFileInfo saveToFileInfo, IKMessageBoxService kMessageBoxService)
        {
            _readLogWorker = readLogWorker;
            _saveLogWorker = saveLogWorker;
            _saveToFileInfo = saveToFileInfo;
            _kMessageBoxService = kMessageBoxService;

            // Clearing the flag here runs the full stop-reading path through the PropertyChanged
            // handler. An empty or null message means the interruption carried no error, so no
            // dialog is shown.
            _readLogWorker.ReadingInterrupted += (s, e) =>
            {
                IsLoggingMsg = false;

                if (!string.IsNullOrEmpty(e))
                    Application.Current.Dispatcher.InvokeAsync(() => _kMessageBoxService.ShowDialogue(LAN.AN_ERROR_OCCURRED_WHILE_READING_THE_LOG_MESSAGES, e));
            };

            // The flag is cleared inside the dispatcher call, so the saving stop path and its
            // button updates run on the UI thread.
            _saveLogWorker.FileSavingInterrupted += (s, e) =>
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    IsSavingMsg = false;

                    if (!string.IsNullOrEmpty(e))
                        _kMessageBoxService.ShowDialogue(LAN.AN_ERROR_OCCURRED_WHILE_SAVING_THE_LOG_MESSAGES, e);
                });
            };

            // This handler is the only link from the flags to the workers. Because the setters
            // drop writes of an unchanged value, setting a flag to its current value starts or
            // stops nothing.
            PropertyChanged += async (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(IsLoggingMsg):
                        await OnIsLoggingModified();
                        break;

                    case nameof(IsSavingMsg):
                        OnIsSavingModified();
                        break;
                }
            };
        }

        private async Task OnIsLoggingModified()
        {
            if (IsLoggingMsg)
            {
                // Pushing is switched off before reading starts, so a new read session queues
                // nothing for saving until saving is turned on. The save button becomes usable
                // only once reading is running.
                _saveToFileInfo.PushToQueueForSaving = false;
                _readLogWorker.StartReading();
                IsSaveMsgBtnEnabled = true;
            }
            else
            {
                // Both buttons stay disabled and IsStoppingLog stays true for the whole await, so
                // the user cannot toggle either flag mid-stop. Clearing IsSavingMsg afterwards
                // runs OnIsSavingModified and stops the saver too.
                IsLogMsgBtnEnabled = false; IsSaveMsgBtnEnabled = false; IsStoppingLog = true;
                await _readLogWorker.StopReading();
                IsStoppingLog = false; IsSavingMsg = false;
                IsLogMsgBtnEnabled = true;
            }
        }
        private void OnIsSavingModified()
        {
            if (IsSavingMsg)
            {
                // The saver is started before pushing is enabled, so entries are queued only once
                // something is saving them.
                _saveLogWorker.StartSaving();
                _saveToFileInfo.PushToQueueForSaving = true;
            }
            else
            {
                IsLogMsgBtnEnabled = false; IsSaveMsgBtnEnabled = false;
                // Pushing stops before StopSaving, so nothing new is queued while the saver shuts
                // down.
                _saveToFileInfo.PushToQueueForSaving = false;
                _saveLogWorker.StopSaving();
                IsLogMsgBtnEnabled = true;
                // After a stop that came from reading being turned off, IsLoggingMsg is already
                // false, so the save button stays disabled.
                IsSaveMsgBtnEnabled = IsLoggingMsg;
            }
        }

        bool _isLoggingMsg;
        public bool IsLoggingMsg
        {
            get { return _isLoggingMsg; }
            set { if (_isLoggingMsg == value) return; _isLoggingMsg = value; RaisePropertyChanged(nameof(IsLoggingMsg)); }
        }
        bool _isSavingMsg;
        public bool IsSavingMsg
        {
            get { return _isSavingMsg; }
            set { if (_isSavingMsg == value) return; _isSavingMsg = value; RaisePropertyChanged(nameof(IsSavingMsg)); ; }
        }
        bool _isStoppingLog;
        public bool IsStoppingLog
        {
            get { return _isStoppingLog; }
            private set { if (_isStoppingLog == value) return; _isStoppingLog = value; RaisePropertyChanged(nameof(IsStoppingLog)); }
        }

        bool _isLogMsgBtnEnabled = true;
        public bool IsLogMsgBtnEnabled
        {
            get { return _isLogMsgBtnEnabled; }
            private set
            {
                if (_isLogMsgBtnEnabled == value)
                    return;
                _isLogMsgBtnEnabled = value; RaisePropertyChanged(nameof(IsLogMsgBtnEnabled));
            }
        }
        bool _isSaveMsgBtnEnabled;
        public bool IsSaveMsgBtnEnabled
        {
            get { return _isSaveMsgBtnEnabled; }
            private set
            {
                if (_isSaveMsgBtnEnabled == value)
                    return;
                _isSaveMsgBtnEnabled = value; RaisePropertyChanged(nameof(IsSaveMsgBtnEnabled));
            }
        }
    }
}
