namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Represents a struct member associated with a struct stored in a log entry.
    /// </summary>
    public class Field
    {
        /// <summary>
        /// Describes a struct member's type, position and display rules inside a record's bytes.
        /// </summary>
        public Field(string name, CppLogDataType dataType, uint arrayElementCount,
            string format,
            uint byteLength, uint byteOffset,
            FieldType fieldType,
            string valueFormatPrefix,
            bool isHidden)
        {
            DataType = dataType;
            ArrayElementCount = (int)arrayElementCount;
            Name = name;
            Format = format;
            ByteLength = (int)byteLength;
            ByteOffset = (int)byteOffset;
            FieldType = fieldType;
            ValueFormatPrefix = valueFormatPrefix;
            IsHidden = isHidden;
        }

        /// <summary>
        /// C++ data type
        /// </summary>
        public CppLogDataType DataType { get; }

        /// <summary>
        /// If the field is an array, this property stores the number of elements.
        /// </summary>
        public int ArrayElementCount { get; }

        /// <summary>
        /// Field name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// string.Format use when displaying the field in the log analysis tool.
        /// If string.Empty, then ToString is used.
        /// </summary>
        public string Format { get; }

        /// <summary>
        /// Byte length of the field
        /// </summary>
        public int ByteLength { get; }

        /// <summary>
        /// Number of bytes from the beginning of the log entry to
        /// the beginning of the field
        /// </summary>
        public int ByteOffset { get; }

        /// <summary>
        /// Provides context about the field, such as Setup data or data length.
        /// </summary>
        public FieldType FieldType { get; }

        /// <summary>
        /// Some fields may have a value that needs to be prefixed to a static value,
        /// such as pos=XXXX.  In this case, "pos=" would be the ValueFormatPrefix.
        /// </summary>
        public string ValueFormatPrefix { get; }

        /// <summary>
        /// Fields that are required for parsing, but don't need to be displayed.
        /// </summary>
        public bool IsHidden { get; }
    }
}
