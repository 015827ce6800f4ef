/*
 * Bundles what ParseField needs for one field: the field description, the raw entry bytes, the
 * decimal format source and the parsing state shared by every field of the same entry.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Information required for parsing a field from binary data.
    /// </summary>
    public class FieldParsingInfo
    {
        public FieldParsingInfo(Field field, byte[] data, ILogFormatGetter logFormatGetter, FieldSetParsingState parsingState)
        {
            Field = field;
            Data = data;
            ILogFormatGetter = logFormatGetter;
            ParsingState = parsingState;
        }

        public Field Field { get; }
        public byte[] Data { get; }
        public ILogFormatGetter ILogFormatGetter { get; }
        public FieldSetParsingState ParsingState { get; }
    }
}
