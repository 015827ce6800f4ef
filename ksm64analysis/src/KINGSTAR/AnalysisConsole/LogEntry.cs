/*
 * Holds one log record read from shared memory, together with values derived from it for display
 * and export. The parser fills the raw fields first. UpdateReadonlyProperties then derives the CSV
 * format key, field-set key, template key and the error/warning flag from MessageType, FormatId,
 * Source and UserLogSeverity. UiMessage and TextForHighlight raise change notifications for
 * binding. DuplicateExceptUiMessage copies a record without its display text.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Stand for one log entry
    /// </summary>
    public class LogEntry : PropertyChangedBase
    {
        /// <summary>
        /// Sentinel stored in UtcTime until a parsed time is assigned, so a default-constructed
        /// entry can be told apart from a used one.
        /// </summary>
        public static readonly DateTime EMPTY_TIME_INDICATE_THE_ENTRY_IS_NOT_USED = DateTime.FromBinary(1);

        private string _uiMessage;
        private string _textForHighlight;

        #region Read from shared memory
        public int FormatId { get; set; }
        public DateTime UtcTime { get; set; } = EMPTY_TIME_INDICATE_THE_ENTRY_IS_NOT_USED;
        public DateTime LocalTime { get; set; }
        public DbgMsgType MessageType { get; set; }
        public KsLogSource Source { get; set; }
        public int SourceIndex { get; set; }
        /// <summary>KsLogUserMessage</summary>
        public int UserCategory { get; set; }
        public KsLogSeverity UserLogSeverity { get; set; }
        public string RawMessage { get; set; }
        /// <summary>
        /// Fixed 128-byte payload buffer; it holds the entry's untyped data, which
        /// ByteLengthAttribute-sized fields are read from.
        /// </summary>
        public byte[] Data { get; set; } = new byte[128];
        #endregion

        #region Readonly Property
        public TraceCsvFormatKey TraceMsgFormat { get; private set; }
        public FieldSetKey FieldSetKey { get; private set; }
        public StdEntryTemplateKey StdMsgTemplateKey { get; private set; }
        public bool IsErrorOrWarning { get; private set; }

        /// <summary>
        /// Must be called after the raw fields are set. The keys are not recomputed when
        /// MessageType, FormatId, Source or UserLogSeverity change later.
        /// </summary>
        public void UpdateReadonlyProperties()
        {
            TraceMsgFormat = TraceCsvFormatKeyGetter.GetTraceMsgFormat(MessageType, FormatId);
            FieldSetKey = new FieldSetKey(MessageType, FormatId);
            StdMsgTemplateKey = new StdEntryTemplateKey(MessageType, FormatId, Source);
            // && binds tighter than ||, so every dbgError entry counts, while a dbgUser entry
            // counts only at logWarning severity or above, e.g. dbgUser with logInfo gives false.
            IsErrorOrWarning = MessageType == DbgMsgType.dbgError || MessageType == DbgMsgType.dbgUser && UserLogSeverity >= KsLogSeverity.logWarning;
        }
        #endregion

        public string UiMessage
        {
            get { return _uiMessage; }
            set
            {
                _uiMessage = value;
                RaisePropertyChanged(nameof(UiMessage));
            }
        }

        public string TextForHighlight
        {
            get { return _textForHighlight; }
            set
            {
                _textForHighlight = value;
                RaisePropertyChanged(nameof(TextForHighlight));
            }
        }

        public bool NeedToBeSaved { get; set; }

        /// <summary>
        /// Builds one line: time to microseconds, type and format id right-aligned in 20
        /// characters, source_index padded to 15, the payload as hex, then the raw text.
        /// </summary>
        public string MessageForDebug
        {
            get
            {
                var msgType = $"{MessageType}{FormatId}";
                var sourceInfo = $"{Source}_{SourceIndex}".PadRight(15, ' ');
                var data = BinaryHelper.ToHexString(Data);
                return $"{UtcTime:HH:mm:ss.ffffff}  {msgType,20} {sourceInfo} {data} {RawMessage}";
            }
        }

        /// <summary>
        /// Data is assigned by reference, so the copy and the original share one payload array.
        /// IsErrorOrWarning, NeedToBeSaved, UiMessage and TextForHighlight are not copied and keep
        /// their defaults.
        /// </summary>
        public static LogEntry DuplicateExceptUiMessage(LogEntry entry) =>
            new LogEntry
            {
                FormatId = entry.FormatId,
                UtcTime = entry.UtcTime,
                LocalTime = entry.LocalTime,
                MessageType = entry.MessageType,
                Source = entry.Source,
                SourceIndex = entry.SourceIndex,
                UserCategory = entry.UserCategory,
                UserLogSeverity = entry.UserLogSeverity,
                RawMessage = entry.RawMessage,
                Data = entry.Data,
                // Readonly properties
                TraceMsgFormat = entry.TraceMsgFormat,
                FieldSetKey = entry.FieldSetKey,
                StdMsgTemplateKey = entry.StdMsgTemplateKey,
            };
    }

    /// <summary> 
    /// Indicate the whole byte length of this property.
    /// Useful for dealing with untyped structures in shared memory (eg. Data, which can be converted to MsgItemModels)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class ByteLengthAttribute : Attribute
    {
        /// <summary>
        /// Stores the total byte size of the marked member; Length can also be changed after
        /// construction.
        /// </summary>
        public ByteLengthAttribute(int byteLength)
        {
            Length = byteLength;
        }

        public int Length { get; set; }
    }
}
