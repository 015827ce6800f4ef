namespace RennoLix.KINGSTAR.ProjectLoader {

    /// <summary>
    /// Defines the allowed data format display modes for IO.
    /// </summary>
    public enum IoDataType {
        /// <summary>
        /// Values are given explicitly. If they are stored or read as numbers, renumbering a member
        /// changes what saved data means.
        /// </summary>
        Boolean = 0,
        Single = 1,
        Double = 2,
        Int8 = 3,
        Int16 = 4,
        /// <summary>
        /// .NET has no 24-bit type. A signed 24-bit value spans -8388608 to 8388607 in three bytes.
        /// </summary>
        Int24 = 5,
        Int32 = 6,
        Int64 = 7,
        UInt8 = 8,
        UInt16 = 9,
        /// <summary>
        /// An unsigned 24-bit value spans 0 to 16777215 in three bytes.
        /// </summary>
        UInt24 = 10,
        UInt32 = 11,
        UInt64 = 12
    }

    /// <summary>
    /// Defines the allowed data format display modes for SDO.
    /// </summary>
    public enum SdoDataFormat {
        Decimal = 0,
        Hexadecimal = 1,
        Text = 2
    }

    /// <summary>
    /// Display mode for decnum and hexnum alias properties.
    /// </summary>
    public enum NumberFormat {
        Decimal = 0,
        /// <summary>
        /// With Hexadecimal, 255 is shown as FF.
        /// </summary>
        Hexadecimal = 1
    }

    /// <summary>
    /// Defines the allowed data types for SDO.
    /// </summary>
    public enum SdoDataType {
        /// <summary>
        /// String and ByteArray are the variable-length entries. The others have fixed widths from 1
        /// to 4 bytes.
        /// </summary>
        Byte = 0,
        SByte = 1,
        UInt16 = 2,
        Int16 = 3,
        UInt32 = 4,
        Int32 = 5,
        Single = 6,
        String = 7,
        ByteArray = 8
    }

    /// <summary>
    /// Element type of an SDO array object.
    /// </summary>
    public enum SdoArrayElementType {
        BYTE,
        INT,
        UINT,
        SINT,
        USINT,
        DINT,
        UDINT,
        None
    }

    /// <summary>
    /// Defines the allowed string encodings for SDO.
    /// </summary>
    public enum SdoStringEncoding {
        ASCII = 0,
        UTF8 = 1,
        /// <summary>
        /// Kept apart from UTF16_BigEndian because the two byte orders give different bytes for the
        /// same text. "A" takes two bytes in either.
        /// </summary>
        UTF16 = 2,
        UTF16_BigEndian = 3,
        /// <summary>
        /// One byte per character, so a string's length in bytes equals its length in characters.
        /// </summary>
        ISO_8859_1 = 4
    }
}
