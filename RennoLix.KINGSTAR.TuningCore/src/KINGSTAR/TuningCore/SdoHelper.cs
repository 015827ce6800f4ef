/*
 * Writes a value given as text to a module's SDO object and reports the outcome as a string: empty
 * on success, otherwise a localized message. Write picks a path by data type. Strings are encoded
 * and optionally fixed to a byte size. Byte arrays are converted from the text in the given
 * format. Numeric values are range-checked, then parsed into the matching CLR type. Exceptions are
 * logged and turned into messages; with popupMessage set, messages are also shown in a dialog.
 * GetEncoding maps the encoding enum to a .NET Encoding and is shared by the string path and size
 * fixing.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using SdoDataType = ESIBase.SdoDataType;
using SdoArrayElementType = ESIBase.SdoArrayElementType;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using log4net;
using System;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class SdoHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public static async Task<string> Write(
            string valueToWrite,
            ushort objectIndex,
            byte subIndex,
            SdoDataType type,
            SdoDataFormat format,
            SdoStringEncoding encoding,
            IModule module,
            bool popupMessage,
            IKMessageBoxService messageBoxService,
            int? bitSize = default)
        {
            try
            {
                if (type == SdoDataType.String)
                {
                    // Without bitSize the text is written as is; a null value becomes an empty
                    // string in both cases.
                    var stringValue = !bitSize.HasValue ? (valueToWrite ?? string.Empty) :
                        GetStringOfSpecificSize(valueToWrite ?? string.Empty, GetEncoding(encoding), bitSize.Value);
                    await module.WriteSdoObject(objectIndex, subIndex, false, stringValue, GetEncoding(encoding)).WaitAsync();
                }
                else if (type == SdoDataType.ByteArray)
                {
                    await module.WriteSdoObject(objectIndex, subIndex, false, SdoInitCommand.InputValueToByteArray(valueToWrite, format)).WaitAsync();
                }
                else
                {
                    // A non-null result means the value was rejected; it is returned without
                    // writing, and any dialog has already been shown here.
                    var checkMessage = CheckNumericValueForWriting(valueToWrite, type, format, popupMessage, messageBoxService);
                    if (checkMessage != null)
                    {
                        return checkMessage;
                    }
                    // popupMessage is passed as false because the check inside repeats the one
                    // just done, so no second dialog appears.
                    await WriteNumericValue(valueToWrite, objectIndex, subIndex, type, format, module, false, messageBoxService);
                }

                return "";
            }
            catch (KsException exception)
            {
                // The more specific KsException is caught first so its message can use the
                // translated error rather than the plain exception text.
                _logger.Error(exception.ToString());

                var exceptionMessage = KsLanguage.LAN.WRITE_FAILED + ": " + exception.Error.ToTranslationWithOriginalValue();
                if (popupMessage)
                {
                    messageBoxService.ShowDialogue(exceptionMessage);
                }

                return exceptionMessage;
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToString());

                var exceptionMessage = KsLanguage.LAN.WRITE_FAILED + ": " + exception.Message;
                if (popupMessage)
                {
                    messageBoxService.ShowDialogue(exceptionMessage);
                }

                return exceptionMessage;
            }
        }

        /// <summary>
        /// Fixes a string to bitSize/8 bytes in the given encoding: longer text is cut, shorter
        /// text is padded with zero bytes. For example, ASCII "ABCDE" with 24 bits gives "ABC", and
        /// "AB" with 32 bits gives "AB" followed by two NUL characters. A bitSize of 12 gives 1
        /// byte, and a non-positive size is logged and the value returned unchanged.
        /// </summary>
        public static string GetStringOfSpecificSize(string value, Encoding encoding, int bitSize)
        {
            if (bitSize <= 0)
            {
                _logger.Error("bitSize must be a positive integer");
                return value;
            }
            var byteSize = bitSize / 8;
            var data = encoding.GetBytes(value);
            if (data.Length > byteSize)
            {
                var shortenData = new byte[byteSize];
                Array.Copy(data, shortenData, byteSize);
                return encoding.GetString(shortenData);
            }

            if (data.Length < byteSize)
            {
                var fullData = new byte[byteSize];
                data.CopyTo(fullData, 0);
                return encoding.GetString(fullData);
            }

            return value;
        }

        private static async Task WriteNumericValue(
            string valueToWrite,
            ushort objectIndex,
            byte subIndex,
            SdoDataType type,
            SdoDataFormat format,
            IModule module,
            bool popupMessage,
            IKMessageBoxService messageBoxService)
        {
            if (CheckNumericValueForWriting(valueToWrite, type, format, popupMessage, messageBoxService) != null)
            {
                return;
            }
            // Hex input is first converted to decimal text using the type's byte length and
            // signedness, so the parse below always sees decimal.
            var valueString = format == SdoDataFormat.Hexadecimal ?
                HexDecConverter.HexToDecimal(valueToWrite, type.GetByteLength().Value, type.IsSignedInteger()) : valueToWrite;
            // Only these seven types are handled; any other type throws, which Write catches and
            // reports as a failed write. Parsing uses the current culture.
            switch (type)
            {
                case SdoDataType.Byte:
                    await module.WriteSdoObject(objectIndex, subIndex, false, byte.Parse(valueString)).WaitAsync();
                    break;
                case SdoDataType.SByte:
                    await module.WriteSdoObject(objectIndex, subIndex, false, sbyte.Parse(valueString)).WaitAsync();
                    break;
                case SdoDataType.Int16:
                    await module.WriteSdoObject(objectIndex, subIndex, false, short.Parse(valueString)).WaitAsync();
                    break;
                case SdoDataType.Int32:
                    await module.WriteSdoObject(objectIndex, subIndex, false, int.Parse(valueString)).WaitAsync();
                    break;
                case SdoDataType.UInt16:
                    await module.WriteSdoObject(objectIndex, subIndex, false, ushort.Parse(valueString)).WaitAsync();
                    break;
                case SdoDataType.UInt32:
                    await module.WriteSdoObject(objectIndex, subIndex, false, uint.Parse(valueString)).WaitAsync();
                    break;
                case SdoDataType.Single:
                    await module.WriteSdoObject(objectIndex, subIndex, false, float.Parse(valueString)).WaitAsync();
                    break;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Returns null when the value is acceptable, otherwise the message (also shown in a dialog
        /// if popupMessage is set). The range test is done on the value parsed as a double, for
        /// example "300" fails for Byte.
        /// </summary>
        public static string CheckNumericValueForWriting(
            string valueToWrite,
            SdoDataType type,
            SdoDataFormat format,
            bool popupMessage,
            IKMessageBoxService messageBoxService)
        {
            // Empty or null input is rejected before any conversion is attempted.
            if (string.IsNullOrEmpty(valueToWrite))
            {
                var errorMessage = KsLanguage.LAN.VALUE_EMPTY_OR_UNACCEPTABLE;
                if (popupMessage)
                {
                    messageBoxService.ShowDialogue(errorMessage);
                }
                return errorMessage;
            }

            try
            {
                var valueString = format == SdoDataFormat.Hexadecimal ?
                    HexDecConverter.HexToDecimal(valueToWrite, type.GetByteLength().Value, type.IsSignedInteger()) : valueToWrite;

                if (type.IsInValueRange(double.Parse(valueString)))
                {
                    return null;
                }

                var errorMessage = string.Format(KsLanguage.LAN.CANNOT_CONVERT_TO_TYPE, type);
                if (popupMessage)
                {
                    messageBoxService.ShowDialogue(errorMessage);
                }

                return errorMessage;
            }
            catch (Exception exception)
            {
                var errorMessage = string.Format(KsLanguage.LAN.CANNOT_CONVERT_TO_TYPE, type) + ": " + exception.Message;
                if (popupMessage)
                {
                    messageBoxService.ShowDialogue(errorMessage);
                }
                return errorMessage;
            }
        }

        /// <summary>
        /// ISO-8859-1 is looked up by name; any enum value not listed throws.
        /// </summary>
        public static Encoding GetEncoding(SdoStringEncoding value)
        {
            switch (value)
            {
                case SdoStringEncoding.ASCII:
                    return Encoding.ASCII;
                case SdoStringEncoding.UTF16:
                    return Encoding.Unicode;
                case SdoStringEncoding.UTF16_BigEndian:
                    return Encoding.BigEndianUnicode;
                case SdoStringEncoding.UTF8:
                    return Encoding.UTF8;
                case SdoStringEncoding.ISO_8859_1:
                    return Encoding.GetEncoding("iso-8859-1");
                default:
                    throw new Exception();
            }
        }
    }
}
