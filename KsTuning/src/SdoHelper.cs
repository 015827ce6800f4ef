/*
 * Writes text entered by the user to an SDO entry of a module, addressed by object index and
 * subindex. Write first checks that the text converts to the .NET type attached to the SDO data
 * type. It then turns hexadecimal input into decimal text and parses it into the matching type.
 * Finally it hands the parsed value to a typed SDO object built by the factory. A failed check
 * shows a message only when popupMessage is set. Exceptions during writing are logged and shown
 * only with popupMessage. Neither kind of failure reaches the caller.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Class;
using KsLanguage;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using System.Text;

namespace KsTuning
{
    public static class SdoHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public async static Task Write(string valueToWrite, ushort objectIndex, byte subIndex, SdoDataType type, SdoDataFormat format, SdoStringEncoding encoding,
            Module module, ISdoFactory sdoFactory, bool popupMessage)
        {
            try
            {
                // On a failed check Write returns quietly, because the message, if any, has
                // already been shown.
                if (!CheckValueForWriting(valueToWrite, type, format, popupMessage)) return;

                // Hex text is converted to decimal for the SDO type's .NET type, so the Parse
                // calls below receive decimal text.
                string value = (format == SdoDataFormat.Hexadecimal) ? NumberFormatHelper.HexToDecimal(valueToWrite, EnumHelper.GetEnumAttribute<DotNetTypeAttribute>(type).DotNetType) : valueToWrite;

                switch (type)
                {
                    case SdoDataType.Byte: await sdoFactory.CreateByteSdoObject(module, objectIndex, subIndex).WriteAsync(byte.Parse(value)); break;
                    case SdoDataType.SByte: await sdoFactory.CreateSByteSdoObject(module, objectIndex, subIndex).WriteAsync(sbyte.Parse(value)); break;
                    case SdoDataType.Int16: await sdoFactory.CreateInt16SdoObject(module, objectIndex, subIndex).WriteAsync(short.Parse(value)); break;
                    case SdoDataType.Int32: await sdoFactory.CreateInt32SdoObject(module, objectIndex, subIndex).WriteAsync(int.Parse(value)); break;
                    case SdoDataType.UInt16: await sdoFactory.CreateUInt16SdoObject(module, objectIndex, subIndex).WriteAsync(ushort.Parse(value)); break;
                    case SdoDataType.UInt32: await sdoFactory.CreateUInt32SdoObject(module, objectIndex, subIndex).WriteAsync(uint.Parse(value)); break;
                    // float.Parse uses the current culture, so the accepted decimal separator
                    // depends on regional settings.
                    case SdoDataType.Single: await sdoFactory.CreateSingleSdoObject(module, objectIndex, subIndex).WriteAsync(float.Parse(value)); break;
                    // Strings are written with a fixed default length and the selected encoding.
                    case SdoDataType.String: await sdoFactory.CreateStringSdoObject(module, objectIndex, subIndex,
                        SdoInitCommand.DEFAULT_STRING_TYPE_LENGTH, GetEncoding(encoding)).WriteAsync(value); break;
                    // An unhandled data type throws, and the catch below logs it as a write
                    // failure.
                    default: throw new Exception();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                if (popupMessage) KMessageBox.Show(Locator.MainWindow, LAN.WRITE_FAILED);
            }
        }

        private static bool CheckValueForWriting(string valueToWrite, SdoDataType type, SdoDataFormat format, bool popupMessage)
        {
            var dotNetType = EnumHelper.GetEnumAttribute<DotNetTypeAttribute>(type).DotNetType;

            try
            {
                // Repeats Write's hex conversion, so malformed hex text fails here and is reported
                // as a conversion error.
                var value = (format == SdoDataFormat.Hexadecimal) ? NumberFormatHelper.HexToDecimal(valueToWrite, EnumHelper.GetEnumAttribute<DotNetTypeAttribute>(type).DotNetType) : valueToWrite;
                // The converted value is discarded; only whether ConvertFrom throws matters. For
                // example, "300" for Byte fails as out of range.
                System.ComponentModel.TypeDescriptor.GetConverter(dotNetType).ConvertFrom(value);
                return true;
            }
            catch (Exception)
            {
                if (popupMessage) KMessageBox.Show(Locator.MainWindow, string.Format(LAN.CANNOT_CONVERT_TO_TYPE, type));
                return false;
            }
        }

        public static Encoding GetEncoding(SdoStringEncoding value)
        {
            switch (value)
            {
                case SdoStringEncoding.ASCII: return Encoding.ASCII;
                case SdoStringEncoding.UTF16: return Encoding.Unicode;
                case SdoStringEncoding.UTF16_BigEndian: return Encoding.BigEndianUnicode;
                case SdoStringEncoding.UTF8: return Encoding.UTF8;
                // ISO-8859-1 is looked up by name, while the other options use Encoding's built-in
                // properties.
                case SdoStringEncoding.ISO_8859_1: return Encoding.GetEncoding("iso-8859-1");
                // Unmapped values throw; when called from Write, this ends in the logged write
                // failure.
                default: throw new Exception();
            }
        }
    }
}
