/*
 * Classifies ESI data type names into the EsiBaseType enum and maps those to IO and SDO data
 * types. The static constructor reads NumericTypeInfo and ArrayElementInfo attributes off every
 * enum member into two lookup tables, and the numeric and array queries answer from those tables.
 * ConvertToEsiBaseType is the entry point for text. IsBaseType, GetBaseTypeName and the string
 * overload of GetCompatibleIoDataType all route through it, so its parsing rules decide what
 * counts as a base type everywhere.
 */
using System;
using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using static ESIParser.DeviceType;
using ESIParser;

namespace ESIBase
{
    public class EsiBaseTypeHelper
    {
        /// <summary>
        /// Holds only the enum members that carry a NumericTypeInfo attribute; IsNumeric tests for
        /// presence here.
        /// </summary>
        public static readonly Dictionary<EsiBaseType, NumericTypeInfoAttribute> EsiNumericTypeInfo = new Dictionary<EsiBaseType, NumericTypeInfoAttribute>();
        /// <summary>
        /// Holds only the members that carry an ArrayElementInfo attribute, and GetArrayElementType
        /// reads it.
        /// </summary>
        public static readonly Dictionary<EsiBaseType, ArrayElementInfoAttribute> EsiArrayElementInfo = new Dictionary<EsiBaseType, ArrayElementInfoAttribute>();
        static EsiBaseTypeHelper()
        {
            var allEsiBaseTypes = (EsiBaseType[])Enum.GetValues(typeof(EsiBaseType));
            foreach (var v in allEsiBaseTypes)
            {
                NumericTypeInfoAttribute numericTypeInfo = EnumHelper.GetEnumAttribute<NumericTypeInfoAttribute>(v);
                if (numericTypeInfo != null)
                {
                    EsiNumericTypeInfo.Add(v, numericTypeInfo);
                }
            }

            foreach (var v in allEsiBaseTypes)
            {
                ArrayElementInfoAttribute arrayElementInfo = EnumHelper.GetEnumAttribute<ArrayElementInfoAttribute>(v);
                if (arrayElementInfo != null)
                {
                    EsiArrayElementInfo.Add(v, arrayElementInfo);
                }
            }
        }

        public static EsiBaseType? ConvertToEsiBaseType(string text)
        {
            // Upper-casing first makes matching case-insensitive, so lower-case names still parse
            // as enum members; a null text throws here.
            string upperCaseText = text.ToUpper();
            if (Enum.TryParse(upperCaseText, out EsiBaseType esiBaseType))
            {
                return esiBaseType;
            }

            // Special types including array of simple type (ARRAY [0..15] OF BYTE) and string type (STRING(255))
            if (upperCaseText.StartsWith("ARRAY"))
            {
                // Spaces are stripped, so ARRAY [0..15] OF BYTE becomes ARRAY[0..15]OFBYTE. The
                // leading bracket in each suffix keeps ]OFINT from matching ]OFDINT or ]OFUINT, so
                // the order of the tests does not matter.
                string upperCaseTextWithoutSpaces = upperCaseText.Replace(" ", "");
                if (upperCaseTextWithoutSpaces.EndsWith("]OFBYTE"))
                {
                    return EsiBaseType.ARRAY_OF_BYTE;
                }

                if (upperCaseTextWithoutSpaces.EndsWith("]OFDINT"))
                {
                    return EsiBaseType.ARRAY_OF_DINT;
                }

                if (upperCaseTextWithoutSpaces.EndsWith("]OFINT"))
                {
                    return EsiBaseType.ARRAY_OF_INT;
                }

                if (upperCaseTextWithoutSpaces.EndsWith("]OFSINT"))
                {
                    return EsiBaseType.ARRAY_OF_SINT;
                }

                if (upperCaseTextWithoutSpaces.EndsWith("]OFUDINT"))
                {
                    return EsiBaseType.ARRAY_OF_UDINT;
                }

                if (upperCaseTextWithoutSpaces.EndsWith("]OFUINT"))
                {
                    return EsiBaseType.ARRAY_OF_UINT;
                }

                if (upperCaseTextWithoutSpaces.EndsWith("]OFUSINT"))
                {
                    return EsiBaseType.ARRAY_OF_USINT;
                }

                // Arrays of any other element type are not base types.
                return null;
            } 

            if (upperCaseText.StartsWith("STRING"))
            {
                // Any length suffix is ignored, so STRING(255) and STRING(8) both map to STRING.
                return EsiBaseType.STRING;
            }

            return null;
        }

        public static bool IsBaseType(string typeText)
        {
            return ConvertToEsiBaseType(typeText) != null;
        }

        /// <summary>
        /// Returns the normalized enum name for base types and the underlying BaseType text for
        /// enum-style custom types. It returns null for other custom types such as records and
        /// arrays, which callers treat as complex.
        /// </summary>
        public static string GetBaseTypeName(string typeText, Dictionary<string, DataTypeType> customTypeDictionary)
        {
            var baseType = ConvertToEsiBaseType(typeText);
            if (baseType != null)
            {
                return baseType.ToString();
            }

            // A name that is neither a base type nor in the dictionary throws
            // KeyNotFoundException.
            var customDataType = customTypeDictionary[typeText];
            if (customDataType.EnumInfo?.Count > 0)
            {
                // The enum's BaseType string is returned as written, with no further normalizing.
                return customDataType.BaseType;
            }

            return null;
        }

        public static bool IsNumeric(EsiBaseType esiBaseType)
        {
            return EsiNumericTypeInfo.ContainsKey(esiBaseType);
        }

        public static IoDataType? GetCompatibleIoDataType(string type)
        {
            var esibasetype = ConvertToEsiBaseType(type);
            return esibasetype == null ? null : GetCompatibleIoDataType(esibasetype.Value);
        }

        public static IoDataType? GetCompatibleIoDataType(EsiBaseType esiBaseType)
        {
            // Types without numeric info have no IO equivalent.
            if (!IsNumeric(esiBaseType))
            {
                return null;
            }

            var info = EsiNumericTypeInfo[esiBaseType];

            // Each branch picks the smallest IO type wide enough for BitLength. For example, an
            // unsigned 12-bit type maps to UInt16, a signed 20-bit type to Int24, and an unsigned
            // 1-bit type to Boolean. Widths over 64 fall through to null.
            switch (info.NumberType)
            {
                case NumberType.UnsignedInt:
                    if (info.BitLength == 1)
                    {
                        return IoDataType.Boolean;
                    }
                    if (info.BitLength <= 8)
                    {
                        return IoDataType.UInt8;
                    }
                    if (info.BitLength <= 16)
                    {
                        return IoDataType.UInt16;
                    }
                    if (info.BitLength <= 24)
                    {
                        return IoDataType.UInt24;
                    }
                    if (info.BitLength <= 32)
                    {
                        return IoDataType.UInt32;
                    }
                    if (info.BitLength <= 64)
                    {
                        return IoDataType.UInt64;
                    }
                    break;
                case NumberType.SignedInt:
                    if (info.BitLength <= 8)
                    {
                        return IoDataType.Int8;
                    }
                    if (info.BitLength <= 16)
                    {
                        return IoDataType.Int16;
                    }
                    if (info.BitLength <= 24)
                    {
                        return IoDataType.Int24;
                    }
                    if (info.BitLength <= 32)
                    {
                        return IoDataType.Int32;
                    }
                    if (info.BitLength <= 64)
                    {
                        return IoDataType.Int64;
                    }
                    break;
                case NumberType.Floating:
                    // Only exact 32-bit and 64-bit floats map; any other floating width returns
                    // null.
                    if (info.BitLength == 32)
                    {
                        return IoDataType.Single;
                    }

                    if (info.BitLength == 64)
                    {
                        return IoDataType.Double;
                    }
                    break;
            }

            return null;
        }

        public static SdoDataType? GetCompatibleSdoDataType(EsiBaseType esiBaseType, int bitSize)
        {
            // STRING is tested before the numeric check and ignores bitSize.
            if (esiBaseType == EsiBaseType.STRING)
            {
                return SdoDataType.String;
            }

            if (!IsNumeric(esiBaseType))
            {
                // bitSize matters only for non-numeric types: 24 bits gives a ByteArray, while 12
                // bits gives null because it is not a whole number of bytes.
                if (bitSize % 8 == 0)
                {
                    return SdoDataType.ByteArray;
                }
                else
                {
                    return null;
                }
            }

            var info = EsiNumericTypeInfo[esiBaseType];

            // The SDO set is narrower than the IO set. Signed types up to 16 bits all map to
            // Int16, an 8-bit signed type included, and unsigned types up to 8 bits map to Byte.
            // 64-bit integers and 64-bit floats return null.
            switch (info.NumberType)
            {
                case NumberType.UnsignedInt:
                    if (info.BitLength <= 8)
                    {
                        return SdoDataType.Byte;
                    }
                    if (info.BitLength <= 16)
                    {
                        return SdoDataType.UInt16;
                    }
                    if (info.BitLength <= 32)
                    {
                        return SdoDataType.UInt32;
                    }
                    break;
                case NumberType.SignedInt:
                    if (info.BitLength <= 16)
                    {
                        return SdoDataType.Int16;
                    }
                    if (info.BitLength <= 32)
                    {
                        return SdoDataType.Int32;
                    }
                    break;
                case NumberType.Floating:
                    if (info.BitLength == 32)
                    {
                        return SdoDataType.Single;
                    }
                    break;
            }

            return null;
        }

        public static SdoArrayElementType? GetArrayElementType(EsiBaseType esiBaseType)
        {
            ArrayElementInfoAttribute info;

            // Types without array element info yield SdoArrayElementType.None instead of null.
            return EsiArrayElementInfo.TryGetValue(esiBaseType, out info) ? info.ArrayElementType : SdoArrayElementType.None;
        }
    }
}
