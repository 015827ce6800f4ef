/*
 * Formats a LogEntry either as a CSV row or as a fixed-width line for the UI. Both forms start
 * with the local time when a time format string is set, followed by the translated message type.
 * CSV then adds source, source index, field-set data and raw text, separated by commas. The UI
 * line pads the type and source columns to widths from AppConfig, then appends either the
 * standard-log message or the field-set data plus raw text. Buffer-full entries end early with a
 * localized lost-messages notice.
 */
using System;
using System.Text;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class FullMessageGetter : IFullMessageGetter
    {
        /// <summary>
        /// Written twice after the timestamp in UI lines, so time and message type are separated by
        /// two spaces.
        /// </summary>
        public const char ADDITIONAL_SEPARATOR_FOR_SOURCE_AND_CATEGORY_NAME = ' ';
        private const int INIT_STRING_SIZE = 100;
        private readonly ILogFormatGetter _logFormatGetter;
        private readonly IFieldSetDataParser _fieldSetDataParser;
        private readonly IStdEntryParser _stdEntryParser;

        public FullMessageGetter(ILogFormatGetter logFormatGetter, IFieldSetDataParser fieldSetDataParser, IStdEntryParser stdEntryParser)
        {
            _logFormatGetter = logFormatGetter;
            _fieldSetDataParser = fieldSetDataParser;
            _stdEntryParser = stdEntryParser;
        }

        public string GetCsvRow(LogEntry entry)
        {
            var sb = new StringBuilder(INIT_STRING_SIZE);
            // With an empty format string the time column is left out entirely, so CSV rows then
            // have one column fewer.
            if (!string.IsNullOrEmpty(_logFormatGetter.TimeFormatString))
            {
                sb.Append(entry.LocalTime.ToString(_logFormatGetter.TimeFormatString));
                sb.Append(',');
            }

            sb.Append(TranslationHelper.ToTranslation(entry.MessageType));
            sb.Append(',');
            sb.Append(TranslationHelper.ToTranslation(entry.Source));
            sb.Append(',');
            sb.Append(entry.SourceIndex);
            sb.Append(',');
            // The last argument is true only for entries whose trace CSV format is General.
            _fieldSetDataParser.ParseAndAppendInCsv(sb, entry.Data, entry.FieldSetKey, entry.TraceMsgFormat == TraceCsvFormatKey.General);
            // The comma is added only when raw text follows, so an empty raw message leaves no
            // trailing comma.
            if (!string.IsNullOrEmpty(entry.RawMessage))
            {
                sb.Append(',');
            }

            sb.Append(entry.RawMessage);

            return sb.ToString();
        }

        public string GetUiMessage(LogType logType, LogEntry entry)
        {
            var sb = new StringBuilder(INIT_STRING_SIZE);
            if (!string.IsNullOrEmpty(_logFormatGetter.TimeFormatString))
            {
                sb.Append(entry.LocalTime.ToString(_logFormatGetter.TimeFormatString));
                sb.Append($"{ADDITIONAL_SEPARATOR_FOR_SOURCE_AND_CATEGORY_NAME}{ADDITIONAL_SEPARATOR_FOR_SOURCE_AND_CATEGORY_NAME}");
            }
            // User entries show their severity next to the message type and get no source column,
            // which is skipped further down.
            if (entry.Source == KsLogSource.logUser)
            {
                var filedSetDataTranslation = TranslationHelper.ToTranslation(entry.MessageType) + " " + TranslationHelper.ToTranslation(entry.UserLogSeverity);
                // PadRight only adds spaces; text longer than MessageTypeCharSpace keeps its full
                // length and pushes the later columns right.
                sb.Append(filedSetDataTranslation.PadRight(AppConfig.MessageTypeCharSpace, ' '));
            }
            else
            {
                sb.Append(TranslationHelper.ToTranslation(entry.MessageType).PadRight(AppConfig.MessageTypeCharSpace, ' '));
            }

            if (AppConfig.ShowFormatId)
            {
                sb.Append(entry.FormatId.ToString());
            }

            sb.Append(' ');

            if (entry.MessageType == DbgMsgType.dbgBufferFull)
            {
                // The blank run is one wider than the source column, covering that column's
                // trailing separator, so the notice lines up with normal message text.
                sb.Append(' ', AppConfig.CategoryAndSourceCharSpace + 1);
                sb.Append(string.Format(KsLanguage.LAN.BUFFER_FULL_LOST_MESSAGES, entry.Source == KsLogSource.logUser ? KsLanguage.LAN.USER_MESSAGES : KsLanguage.LAN.KINGSTAR_MESSAGES));
                return sb.ToString();
            }

            if (entry.Source != KsLogSource.logUser)
            {
                int start = sb.Length;
                sb.Append(TranslationHelper.ToTranslation(entry.Source));
                sb.Append(' ');
                sb.Append(entry.SourceIndex);

                // Example: with CategoryAndSourceCharSpace 12 and a 6-character source text such
                // as "Axis 3", 6 spaces of padding are added, then one separator. Text longer than
                // 12 characters gets no padding.
                int paddingNumber = Math.Max(0, AppConfig.CategoryAndSourceCharSpace - (sb.Length - start));
                sb.Append(' ', paddingNumber);
                sb.Append(' ');
            }

            AppendUiDataAndMessage(logType, sb, entry);

            return sb.ToString();
        }

        private void AppendUiDataAndMessage(LogType logType, StringBuilder sb, LogEntry entry)
        {
            // Standard logs are formatted entirely by the standard-entry parser; trace logs use
            // field-set data and raw text.
            if (logType == LogType.Standard)// the log is standard log
            {
                _stdEntryParser.AppendMessage(sb, entry);
            }
            else
            {
                // ", " is added only when the field-set parser reports that it appended something
                // and raw text follows.
                if (_fieldSetDataParser.ParseAndAppendForUi(sb, entry.Data, entry.FieldSetKey))
                {
                    if (!string.IsNullOrEmpty(entry.RawMessage))
                    {
                        sb.Append(", ");
                    }
                }

                sb.Append(entry.RawMessage);
            }
        }
    }
}
