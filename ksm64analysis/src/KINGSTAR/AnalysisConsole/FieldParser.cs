/*
 * Turns one field of a binary log entry into display text, or into string.Empty when nothing
 * should be shown. ParseField is called once per field, in field order, with a
 * FieldSetParsingState shared across the entry. Control fields (DataType, Format, NameLength,
 * DetailsLength, DataLength) show nothing and only record a value in that state, so they must come
 * before the fields that read it. Error fields map a 32-bit code to a message. Every other field
 * goes to GetFieldValueText, which decodes the bytes at ByteOffset by data type, and ToText and
 * GetFormatString add the format string and prefix.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System;
using System.Text;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class FieldParser
    {
        /// <summary>
        /// Parses a 'Field' that has been read from a log entry.
        /// </summary>
        /// <param name="mode">Parsing mode</param>
        /// <param name="info">Object containing parsing info for the field being parsed.</param>
        /// <returns>The parsed text.  If nothing should be displayed, then returns string.Empty.</returns>
        public static string ParseField(ParsingMode mode, FieldParsingInfo info)
        {
            // Hidden fields return here before the type switch, so a hidden field of a control
            // type records nothing in the parsing state.
            if (info.Field.IsHidden)
            {
                return string.Empty;
            }

            switch (info.Field.FieldType)
            {
                case FieldType.DataType:
                    // The four bytes at ByteOffset are read as an Int32 and cast without a range
                    // check; later t_double fields of the same entry are then decoded as this
                    // type.
                    info.ParsingState.CurrentLogDataType = (KsLogDataType)BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return string.Empty;

                case FieldType.Format:
                    // The stored format only affects later fields whose own Format is null, and
                    // chooses the hex width in GetFormatString.
                    info.ParsingState.CurrentFormat = (KsPrintFormat)BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return string.Empty;

                case FieldType.Padding:
                    return string.Empty;

                case FieldType.NameLength:
                    // This length is read later when a Name field is decoded by GetCharArrayText,
                    // so this field must precede it.
                    info.ParsingState.NameLength = BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return string.Empty;

                case FieldType.DetailsLength:
                    info.ParsingState.DetailsLength = BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return string.Empty;

                case FieldType.DataLength:
                    info.ParsingState.DataLength = BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return string.Empty;

                case FieldType.Error:
                    // General error codes are translated with no prefix, while the protocol error
                    // cases below prefix their message with the protocol name.
                    return AppCore.TranslationHelper.ToTranslation((KsError)BitConverter.ToInt32(info.Data, info.Field.ByteOffset));

                case FieldType.AoeError:
                    AoeError aoeError = (AoeError)BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return "AOE Error: " + Base.Class.AoeException.GetMessage(aoeError);

                case FieldType.CoeError:
                    CoeError coeError = (CoeError)BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return "COE Error: " + Base.Class.CoeException.GetMessage(coeError);

                case FieldType.FoeError:
                    FoeError foeError = (FoeError)BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return "FOE Error: " + Base.Class.FoeException.GetMessage(foeError);

                case FieldType.SoeError:
                    SoeError soeError = (SoeError)BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return "SOE Error: " + Base.Class.SoeException.GetMessage(soeError);

                case FieldType.EscError:
                    EscError escError = (EscError)BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
                    return "ESC Error: " + Base.Class.EscException.GetMessage(escError);

                // Any other FieldType, such as Data, Name or Details, is shown as a value;
                // ValueOnly gives the bare value for CSV, and any other mode puts the field name
                // in front.
                default:
                    switch (mode)
                    {
                        case ParsingMode.ValueOnly:
                            return GetFieldValueText(info);
                        default:
                            return GetFieldNameAndValueForUi(info);
                    }
            }
        }

        /// <summary>
        /// For a field named pos with value 12 this yields "pos 12"; the name is added even when
        /// the value text is empty.
        /// </summary>
        private static string GetFieldNameAndValueForUi(FieldParsingInfo info)
        {
            var sb = new StringBuilder();
            sb.Append(info.Field.Name);
            sb.Append(' ');
            sb.Append(GetFieldValueText(info));

            return sb.ToString();
        }

        public static string GetFieldValueText(FieldParsingInfo info)
        {
            var state = info.ParsingState;
            var field = info.Field;
            var data  = info.Data;
            var logFormatGetter = info.ILogFormatGetter;

            // Once a data-type field has set CurrentLogDataType, the bytes of a t_double field are
            // read as that type instead of as a double. For example, logWord reads only two bytes
            // at the offset. Float and double values use the decimal format string, bool values
            // ignore formats, and integer values go through ToText.
            if (info.ParsingState.CurrentLogDataType.HasValue &&
                info.Field.DataType == CppLogDataType.t_double)
            {
                switch (info.ParsingState.CurrentLogDataType.Value)
                {
                    case KsLogDataType.logBool:
                        return BitConverter.ToBoolean(data, field.ByteOffset).ToString();
                    case KsLogDataType.logByte:
                        return ToText(format => data[field.ByteOffset].ToString(format), field, state);
                    case KsLogDataType.logSInt:
                        return ToText(format => ((sbyte)data[field.ByteOffset]).ToString(format), field, state);
                    case KsLogDataType.logWord:
                        return ToText(format => BitConverter.ToUInt16(data, field.ByteOffset).ToString(format), field, state);
                    case KsLogDataType.logInt:
                        return ToText(format => BitConverter.ToInt16(data, field.ByteOffset).ToString(format), field, state);
                    case KsLogDataType.logDWord:
                        return ToText(format => BitConverter.ToUInt32(data, field.ByteOffset).ToString(format), field, state);
                    case KsLogDataType.logDInt:
                        return ToText(format => BitConverter.ToInt32(data, field.ByteOffset).ToString(format), field, state);
                    case KsLogDataType.logFloat:
                        return BitConverter.ToSingle(data, field.ByteOffset).ToString(logFormatGetter.DecimalFormatString);
                    case KsLogDataType.logLWord:
                        return ToText(format => BitConverter.ToUInt64(data, field.ByteOffset).ToString(format), field, state);
                    case KsLogDataType.logLInt:
                        return ToText(format => BitConverter.ToInt64(data, field.ByteOffset).ToString(format), field, state);
                    case KsLogDataType.logDouble:
                        return BitConverter.ToDouble(data, field.ByteOffset).ToString(logFormatGetter.DecimalFormatString);
                    default:
                        // Unhandled KsLogDataType values fall through to empty text after the
                        // debugger helper call.
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        return "";
                };
            }

            // With no current log data type, or a field that is not t_double, the value is decoded
            // by its declared C++ type.
            switch (field.DataType)
            {
                case CppLogDataType.t_double:
                    return BitConverter.ToDouble(data, field.ByteOffset).ToString(logFormatGetter.DecimalFormatString);
                case CppLogDataType.t_CHAR:
                    // Data fields are shown as hex, and Name and Details fields as ASCII, using
                    // the lengths stored earlier in the state. Other char fields use the fixed
                    // ArrayElementCount.
                    if (field.FieldType == FieldType.Data)
                    {
                        return GetDataText(data, state.DataLength, field.ByteOffset);
                    }
                    else if (field.FieldType == FieldType.Name)
                    {
                        return GetCharArrayText(data, state.NameLength, field.ByteOffset);
                    }
                    else if (field.FieldType == FieldType.Details)
                    {
                        return GetCharArrayText(data, state.DetailsLength, field.ByteOffset);
                    }
                    return Encoding.ASCII.GetString(data, field.ByteOffset, field.ArrayElementCount);
                case CppLogDataType.t_UCHAR:
                    // A single byte is printed in decimal, and any Format or hex state is ignored.
                    return data[field.ByteOffset].ToString();
                case CppLogDataType.t_int:
                    return ToText(format => BitConverter.ToInt32(data, field.ByteOffset).ToString(format), field, state);
                case CppLogDataType.t_INT64:
                    return ToText(format => BitConverter.ToInt64(data, field.ByteOffset).ToString(format), field, state);
                case CppLogDataType.t_ULONG:
                    return ToText(format => BitConverter.ToUInt32(data, field.ByteOffset).ToString(format), field, state);
                case CppLogDataType.t_USHORT:
                    return ToText(format => BitConverter.ToUInt16(data, field.ByteOffset).ToString(format), field, state);
                case CppLogDataType.t_ULONGLONG:
                    return ToText(format => BitConverter.ToUInt64(data, field.ByteOffset).ToString(format), field, state);
                case CppLogDataType.t_BOOL:
                    return BitConverter.ToBoolean(data, field.ByteOffset).ToString();
                case CppLogDataType.t_McCoordSystem:
                    // Enum-typed fields read an Int32 at the offset, cast it to the enum, and turn
                    // it into text through the translation or message helpers.
                    return TranslationHelper.ToTranslation((McCoordSystem)GetInt32(info));
                case CppLogDataType.t_EthercatState:
                    return AppCore.TranslationHelper.ToTranslation((EthercatState)GetInt32(info));
                case CppLogDataType.t_AxisState:
                    return AppCore.TranslationHelper.ToTranslation((AxisState)GetInt32(info));
                case CppLogDataType.t_McControlMode:
                    return AppCore.TranslationHelper.ToTranslation((McControlMode)GetInt32(info));
                case CppLogDataType.t_GroupState:
                    return EnumMessageGetter.GetMessage((GroupState)GetInt32(info));
                case CppLogDataType.t_McKinType:
                    return EnumMessageGetter.GetMessage((McKinType)GetInt32(info));
            }

            // we have an unknown type
            return "";
        }

        private static int GetInt32(FieldParsingInfo info)
        {
            return BitConverter.ToInt32(info.Data, info.Field.ByteOffset);
        }

        private static string GetDataText(byte[] data, int dataLength, int byteOffset)
        {
            // A length that runs past the buffer returns an explanatory message instead of
            // throwing. For example, dataLength 8 at offset 60 in a 64-byte buffer gives 68 > 64,
            // so the message is returned.
            if (dataLength + byteOffset > data.Length)
            {
                return $"DataLength {dataLength} plus byteOffset {byteOffset} is larger than data size {data.Length}";
            }

            var sb = new StringBuilder();
            for (int i = 0; i < dataLength; i++)
            {
                // A space goes before every even index after the first, so bytes 01 02 03 04 05
                // give "0102 0304 05".
                if (i != 0 && i % 2 == 0)
                {
                    sb.Append(" ");
                }
                sb.Append(data[i + byteOffset].ToString("X2"));
            }
            return sb.ToString();
        }

        private static string GetCharArrayText(byte[] data, int nameLength, int byteOffset)
        {
            // This is the same bounds check as for data. A length of zero returns an empty string,
            // which in ValueOnly mode makes the field disappear from the output.
            if (nameLength + byteOffset > data.Length)
            {
                return $"NameLength {nameLength} plus byteOffset {byteOffset} is larger than data size {data.Length}";
            }

            return Encoding.ASCII.GetString(data, byteOffset, nameLength);
        }

        /// <summary>
        /// Converts a value into text, taking into account the display format, if specified.
        /// </summary>
        /// <param name="GetValueString">Function that returns the string representation of the value, using the wquoted format string.</param>
        /// <param name="field">Field being read.</param>
        /// <param name="state">Parsing state.</param>
        private static string ToText(Func<string,string> GetValueString, Field field, FieldSetParsingState state)
        {
            // As an example, logHex4 state with value 26 gives prefix "0x" and format "X4", so the
            // result is "0x001A". A null prefix leaves the value unchanged.
            var format = GetFormatString(field, state);
            string prefix = format.predecessor;
            string fullFormat = format.variableFormat;

            string valueString = GetValueString(fullFormat);

            if (prefix != null)
            {
                return prefix + valueString;
            }
            else
            {
                return valueString;
            }
        }

        /// <summary>
        /// Returns the format record depending on the active format.
        /// </summary>
        private static (string predecessor, string variableFormat) GetFormatString(Field field, FieldSetParsingState state)
        {
            // A field's own Format takes priority over the state format and comes with its
            // ValueFormatPrefix, which may be null. An empty Format still counts and gives the
            // default number text.
            if (field.Format != null)
            {
                return ValueTuple.Create(field.ValueFormatPrefix, field.Format);
            }

            switch (state.CurrentFormat)
            {
                case KsPrintFormat.logHex: return ValueTuple.Create("0x", "X");
                case KsPrintFormat.logHex2: return ValueTuple.Create("0x", "X2");
                case KsPrintFormat.logHex4: return ValueTuple.Create("0x", "X4");
                case KsPrintFormat.logHex8: return ValueTuple.Create("0x", "X8");
                case KsPrintFormat.logHex16: return ValueTuple.Create("0x", "X16");
            }
            // With no hex format, the prefix is null and the format is empty, which integer
            // ToString treats as general formatting, so 26 gives "26".
            return ValueTuple.Create((string)null, string.Empty);
        }
    }
}
