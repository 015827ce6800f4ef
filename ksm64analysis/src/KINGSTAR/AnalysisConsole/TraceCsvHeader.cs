/*
 * Builds the header row of a trace CSV file for each format key. The constructor looks up the
 * field sets for PID format 1 and interpolation formats 0 to 10 once. It joins their non-metadata
 * field names with commas and keeps each result. The general format uses the single
 * ColumnNames.DATA column. GetColumnHeaders wraps the chosen data columns between the common
 * time/type/source columns and a final message column.
 */
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TraceCsvHeader : ITraceCsvHeader
    {
        private readonly IFieldSetCollection _fieldSetCollection;

        /// <summary>
        /// Single-character constant so the interpolated strings below read as column lists.
        /// </summary>
        private const char _ = ','; // '_' for delimiter

        /// <summary>
        /// Every listed field set is fetched here, so construction needs field sets for PID format
        /// 1 and interpolation formats 0 to 10.
        /// </summary>
        public TraceCsvHeader(IFieldSetCollection fieldSetCollection)
        {
            _fieldSetCollection = fieldSetCollection;
            _generalCsvHeaders = ColumnNames.DATA;
            _pid1CsvHeaders = GetHeaderRow(DbgMsgType.dbgTracePid, 1);
            _interpolation0CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 0);
            _interpolation1CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 1);
            _interpolation2CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 2);
            _interpolation3CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 3);
            _interpolation4CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 4);
            _interpolation5CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 5);
            _interpolation6CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 6);
            _interpolation7CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 7);
            _interpolation8CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 8);
            _interpolation9CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 9);
            _interpolation10CsvHeaders = GetHeaderRow(DbgMsgType.dbgTraceInterpolation, 10);
        }

        /// <summary>
        /// Field names keep the field set's order, and metadata fields are left out. Example:
        /// fields A, B and a metadata field M give "A,B".
        /// </summary>
        private string GetHeaderRow(DbgMsgType msgType, int formatId) =>
            string.Join(_.ToString(), _fieldSetCollection
                        .GetFieldSet(new FieldSetKey(msgType, formatId)).Fields
                        .Where(d => !IsMetaDataField(d.FieldType))
                        .Select(d => d.Name));

        /// <summary>
        /// Example: for Pid1 with data fields A and B, the result is
        /// TIME,MESSAGE_TYPE,SOURCE,SOURCE_INDEX,A,B,MESSAGE, using the ColumnNames values for each
        /// name.
        /// </summary>
        public string GetColumnHeaders(TraceCsvFormatKey msgFormat)
            => CommonColumnHeaders + $"{_}{GetDataFieldsHeader(msgFormat)}" + $"{_}{ColumnNames.MESSAGE}";

        private readonly string _generalCsvHeaders;
        private readonly string _pid1CsvHeaders;
        private readonly string _interpolation0CsvHeaders;
        private readonly string _interpolation1CsvHeaders;
        private readonly string _interpolation2CsvHeaders;
        private readonly string _interpolation3CsvHeaders;
        private readonly string _interpolation4CsvHeaders;
        private readonly string _interpolation5CsvHeaders;
        private readonly string _interpolation6CsvHeaders;
        private readonly string _interpolation7CsvHeaders;
        private readonly string _interpolation8CsvHeaders;
        private readonly string _interpolation9CsvHeaders;
        private readonly string _interpolation10CsvHeaders;

        private string GetDataFieldsHeader(TraceCsvFormatKey msgFormat)
        {
            switch (msgFormat)
            {
                case TraceCsvFormatKey.Pid1: return _pid1CsvHeaders;
                case TraceCsvFormatKey.Interpolation0: return _interpolation0CsvHeaders;
                case TraceCsvFormatKey.Interpolation1: return _interpolation1CsvHeaders;
                case TraceCsvFormatKey.Interpolation2: return _interpolation2CsvHeaders;
                case TraceCsvFormatKey.Interpolation3: return _interpolation3CsvHeaders;
                case TraceCsvFormatKey.Interpolation4: return _interpolation4CsvHeaders;
                case TraceCsvFormatKey.Interpolation5: return _interpolation5CsvHeaders;
                case TraceCsvFormatKey.Interpolation6: return _interpolation6CsvHeaders;
                case TraceCsvFormatKey.Interpolation7: return _interpolation7CsvHeaders;
                case TraceCsvFormatKey.Interpolation8: return _interpolation8CsvHeaders;
                case TraceCsvFormatKey.Interpolation9: return _interpolation9CsvHeaders;
                case TraceCsvFormatKey.Interpolation10: return _interpolation10CsvHeaders;
                // General and any other unlisted key fall back to the single DATA column.
                default: return _generalCsvHeaders;
            }
        }

        /// <summary>
        /// Reads IsMetaData from the IsMetaDataFieldAttribute attached to the FieldType enum value.
        /// </summary>
        private static bool IsMetaDataField(FieldType fieldType)
            => AppCore.EnumHelper.GetAttributeOfType<IsMetaDataFieldAttribute>(fieldType).IsMetaData;

        private static string CommonColumnHeaders { get; } = $"{ColumnNames.TIME}{_}{ColumnNames.MESSAGE_TYPE}{_}{ColumnNames.SOURCE}{_}{ColumnNames.SOURCE_INDEX}";
    }
}
