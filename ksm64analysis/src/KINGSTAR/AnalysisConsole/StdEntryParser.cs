/*
 * Turns a parsed LogEntry into display text. A user entry gets a padded category name and its
 * message formatted with four numbers taken from Data. Any other entry uses a message template
 * chosen by the entry and filled with its source index, raw message and field-set values. Without
 * a template, the field-set data is written, followed by the raw message. Format errors in user
 * messages are shown inline, while template errors are logged and rethrown.
 */
using RennoLix.KINGSTAR.Log;
using System;
using System.Collections.Generic;
using System.Text;
using log4net;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public interface IStdEntryParser
    {
        void AppendMessage(StringBuilder sb, LogEntry entry);
    }

    public class StdEntryParser : IStdEntryParser
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IFieldSetDataParser _fieldSetDataParser;

        private readonly ILogFormatGetter _logFormatGetter;
        private readonly IFieldSetCollection _fieldSetCollection;
        private readonly ICategoryMemory _categoryMemory;

        public StdEntryParser(
            IFieldSetDataParser fieldSetDataParser,
            ILogFormatGetter logFormatGetter,
            IFieldSetCollection fieldSetCollection,
            ICategoryMemory categoryMemory
        )
        {
            _fieldSetDataParser = fieldSetDataParser;

            _logFormatGetter = logFormatGetter;
            _fieldSetCollection = fieldSetCollection;
            _categoryMemory = categoryMemory;
        }

        public void AppendMessage(StringBuilder sb, LogEntry entry)
        {
            // Only logUser entries take the user path; every other source takes the template path.
            if (entry.Source == KsLogSource.logUser)
                AppendUserLogMessage(sb, entry);
            else
                AppendKsStdLogMessage(sb, entry);
        }

        private void AppendUserLogMessage(StringBuilder sb, LogEntry entry)
        {
            // The category is cast to short for the lookup. When no name is found, the number
            // itself is shown.
            var catFromMem = this._categoryMemory.GetCategoryName((short)entry.UserCategory);
            if (string.IsNullOrEmpty(catFromMem))
                sb.Append(entry.UserCategory.ToString().PadRight(AppConfig.CategoryAndSourceCharSpace, Constants.SEPARATOR_IN_SINGLE_CSV_COLUMN));
            else
                sb.Append(catFromMem.PadRight(AppConfig.CategoryAndSourceCharSpace, Constants.SEPARATOR_IN_SINGLE_CSV_COLUMN));
            sb.Append(Constants.SEPARATOR_IN_SINGLE_CSV_COLUMN);

            var (i0, i1, f0, f1, doForceAppend) = this.getUserLogTokens(entry);

            try
            {
                // RawMessage is the format string: {0} and {1} are the integers, {2} and {3} the
                // doubles. For example, "Pos {2}" with f0 = 1.5 gives "Pos 1.5".
                sb.Append(string.Format(entry.RawMessage, i0, i1, f0, f1));
            }
            catch (Exception e)
            {
                // A bad format string does not stop the line; the error text and the original
                // message are shown instead.
                sb.Append(KsLanguage.LAN.MESSAGE_FORMAT_ERROR_COLON + e.Message + KsLanguage.LAN.ORIGINAL_MESSAGE_COLON + entry.RawMessage);
            }

            // 通常とは違い、出力は必ず、Data フィールドから
            if (doForceAppend)
                sb.Append(": " + string.Join(Constants.UI_FIELD_SEPARATOR, i0, i1, f0, f1));
        }

        private void AppendKsStdLogMessage(StringBuilder sb, LogEntry entry)
        {
            var template = LogMessageTable.GetTemplate(entry.StdMsgTemplateKey);

            if (template == null)
            {
                // フィールドセットに、ユーザが追加したデータがあれば、それを解析して出力
                var hasData = _fieldSetDataParser.ParseAndAppendForUi(sb, entry.Data, entry.FieldSetKey);

                // スペースで連結したいけど、データがなかったら、挿入はしない
                if (hasData && !string.IsNullOrEmpty(entry.RawMessage))
                    sb.Append(Constants.UI_FIELD_SEPARATOR);

                // フィールドセットでは処理しきれていない追加データがあれば、スペースで連結して出力
                sb.Append(entry.RawMessage);
                return;
            }

            try
            {
                // Tokens are {0} for the source index, {1} for the raw message, then one token per
                // field in field-set order.
                sb.Append(string.Format(template, getTokens(entry)));
            }
            catch (FormatException)
            {
                _logger.Error("String format error occurred");
                _logger.Error($"String template: \"{template}\"");
                _logger.Error($"Tokens: \"{string.Join(",", getTokens(entry))}\"");
                _logger.Error($"Template key: {entry.StdMsgTemplateKey.MessageType}, {entry.StdMsgTemplateKey.LogSource}, format {entry.StdMsgTemplateKey.FormatId}");
                // Rethrown after logging, so the caller must handle a bad template. The tokens are
                // built a second time for the log.
                throw;
            }
        }

        private (
            long i0, long i1,
            double f0, double f1,
            bool doForceAppend
         ) getUserLogTokens(LogEntry entry)
        {
            // Data layout for user entries: int64 values at 0 and 8, doubles at 16 and 24, and a
            // bool flag at 32, so 33 of the 128 bytes are used.
            var i0 = BitConverter.ToInt64(entry.Data, 0);
            var i1 = BitConverter.ToInt64(entry.Data, 8);
            var f0 = BitConverter.ToDouble(entry.Data, 16);
            var f1 = BitConverter.ToDouble(entry.Data, 24);
            var doForceAppend = BitConverter.ToBoolean(entry.Data, 32);

            return (i0, i1, f0, f1, doForceAppend);
        }

        private string[] getTokens(LogEntry entry)
        {
            List<string> tokens = new List<string>() { entry.SourceIndex.ToString(), entry.RawMessage };

            FieldSet set = _fieldSetCollection.GetFieldSet(entry.FieldSetKey);

            // Debug toolディレクトリのDBGMessageTable.* で、Dataの解析が定義されていないことがある。
            // そのときは、データの解析は断念して、メッセージだけ返す。
            if (set == null)
                return tokens.ToArray();

            // One parsing state object is shared across all fields of this entry and created fresh
            // for each entry.
            FieldSetParsingState parsingState = new FieldSetParsingState();

            foreach (var field in set.Fields)
            {
                tokens.Add(FieldParser.ParseField(ParsingMode.ValueOnly, new FieldParsingInfo(field, entry.Data, _logFormatGetter, parsingState)));
            }

            return tokens.ToArray();
        }
    }
}
