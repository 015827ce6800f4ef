/*
 * Formats a whole log entry by looking up its FieldSet by key, then passing each field in order to
 * FieldParser with one parsing state for the entry, so control fields set values for the fields
 * after them. The CSV entry point uses values only with commas, and the UI entry point uses name
 * and value with a comma and space.
 */
using System.Text;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// This is the parser for formatted log fieldsets that have been previously
    /// read from a log memory file.
    /// </summary>
    public class FieldSetDataParser : IFieldSetDataParser
    {
        private readonly IFieldSetCollection _fieldSetCollection;
        private readonly ILogFormatGetter _logFormatGetter;

        public FieldSetDataParser(ILogFormatGetter logFormatGetter, IFieldSetCollection fieldSetCollection)
        {
            _fieldSetCollection = fieldSetCollection;
            _logFormatGetter = logFormatGetter;
        }

        public bool ParseAndAppendInCsv(StringBuilder sb, byte[] data, FieldSetKey fieldSetKey, bool isGeneralCsvFormat)
            => AppendDataFields(ParsingMode.ValueOnly, ",", isGeneralCsvFormat, sb, data, fieldSetKey);

        public bool ParseAndAppendForUi(StringBuilder sb, byte[] data, FieldSetKey fieldSetKey)
            => AppendDataFields(ParsingMode.NameAndValueForUi, ", ", false, sb, data, fieldSetKey);

        protected bool AppendDataFields(ParsingMode mode,
            string fieldSeperator, bool separateDataFieldsBySpace,
            StringBuilder sb, byte[] data, FieldSetKey fieldSetKey)
        {
            var fieldSet = _fieldSetCollection.GetFieldSet(fieldSetKey);
            // A new state is made on every call, so lengths and formats from a previous entry
            // never carry over into this one.
            var parsingState = new FieldSetParsingState();

            // An unknown key or an empty field list returns false and appends nothing.
            if (fieldSet == null)
            {
                return false;
            }

            var fields = fieldSet.Fields;
            if (fields.Count == 0)
            {
                return false;
            }

            // When isGeneralCsvFormat is set, values are joined by single spaces instead of
            // commas.
            var seperatorString = separateDataFieldsBySpace ? " " : fieldSeperator;
            int lastIndex = fields.Count - 1;

            for (int i = 0; i < fields.Count; i++)
            {
                var field = fields[i];
                var parsingInfo = new FieldParsingInfo(field, data, _logFormatGetter, parsingState);
                string fieldText = FieldParser.ParseField(mode, parsingInfo);

                // Fields whose text is empty, such as control, padding or hidden fields, add
                // neither text nor a separator.
                if (!string.IsNullOrEmpty(fieldText))
                {
                    sb.Append(fieldText);

                    if (i != lastIndex)
                    {
                        sb.Append(seperatorString);
                    }
                }
            }

            return true;
        }
    }
}
