/*
 * Maps ESI type text to EsiBaseType values and on to the I/O and SDO data type enums. A static
 * constructor reads the NumericTypeInfo and ArrayElementInfo attributes off every EsiBaseType
 * value once and caches them in two dictionaries; IsNumeric and both data type converters work
 * from the numeric table. Text input always passes through ConvertToEsiBaseType first, so
 * IsBaseType, GetBaseTypeName and the string ConvertToIoDataType share its parsing rules.
 */
using ESIParser;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace KsTuning
{
    public class EsiBaseTypeHelper
    {
        private static ILog _logger;
        /// <summary>
        /// Holds only enum values that carry a NumericTypeInfo attribute, so membership alone
        /// decides IsNumeric.
        /// </summary>
        public static readonly Dictionary<EsiBaseType, NumericTypeInfoAttribute> EsiNumericTypeInfo;
        public static readonly Dictionary<EsiBaseType, ArrayElementInfoAttribute> EsiArrayElementInfo;

        /// <summary>
        /// Runs once before the class is first used; values lacking an attribute are skipped, so
        /// each table holds only attributed members.
        /// </summary>
        static EsiBaseTypeHelper()
        {
            _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            EsiNumericTypeInfo = new Dictionary<EsiBaseType, NumericTypeInfoAttribute>();
            EsiArrayElementInfo = new Dictionary<EsiBaseType, ArrayElementInfoAttribute>();

            EsiBaseType[] enumValues = (EsiBaseType[])Enum.GetValues(typeof(EsiBaseType));

            foreach (EsiBaseType enumValue in enumValues)
            {
                var numericType = EnumHelper.GetEnumAttribute<NumericTypeInfoAttribute>(enumValue);
                if (numericType != null)
                {
                    EsiNumericTypeInfo.Add(enumValue, numericType);
                }
            }

            foreach (EsiBaseType enumValue in enumValues)
            {
                var arrayType = EnumHelper.GetEnumAttribute<ArrayElementInfoAttribute>(enumValue);
                if (arrayType != null)
                {
                    EsiArrayElementInfo.Add(enumValue, arrayType);
                }
            }
        }

        /// <summary>
        /// Matching ignores case by upper-casing first: an exact enum name wins, then ARRAY and
        /// STRING prefixes are tried. For arrays, spaces are stripped and the element type is read
        /// from the suffix, so "array [0..3] of int" becomes "ARRAY[0..3]OFINT", which ends with
        /// "]OFINT" and gives ARRAY_OF_INT. The leading bracket in each suffix keeps "]OFINT" from
        /// matching "]OFUINT" or "]OFDINT", so the order of checks does not matter. Any STRING
        /// prefix, such as "STRING(20)", gives STRING; unknown element types and other text give
        /// null.
        /// </summary>
        public static EsiBaseType? ConvertToEsiBaseType(string text)
        {
            var upperStr = text.ToUpper();
            EsiBaseType result;
            if (Enum.TryParse<EsiBaseType>(upperStr, out result))
            {
                return result;
            }
            else if (upperStr.StartsWith("ARRAY"))
            {
                string upperStrNoSpace = upperStr.Replace(" ", "");
                if (upperStrNoSpace.EndsWith("]OFBYTE"))
                {
                    return EsiBaseType.ARRAY_OF_BYTE;
                }
                else if (upperStrNoSpace.EndsWith("]OFDINT"))
                {
                    return EsiBaseType.ARRAY_OF_DINT;
                }
                else if (upperStrNoSpace.EndsWith("]OFINT"))
                {
                    return EsiBaseType.ARRAY_OF_INT;
                }
                else if (upperStrNoSpace.EndsWith("]OFSINT"))
                {
                    return EsiBaseType.ARRAY_OF_SINT;
                }
                else if (upperStrNoSpace.EndsWith("]OFUDINT"))
                {
                    return EsiBaseType.ARRAY_OF_UDINT;
                }
                else if (upperStrNoSpace.EndsWith("]OFUINT"))
                {
                    return EsiBaseType.ARRAY_OF_UINT;
                }
                else if (upperStrNoSpace.EndsWith("]OFUSINT"))
                {
                    return EsiBaseType.ARRAY_OF_USINT;
                }
                else
                {
                    return null;
                }
            }
            else if (upperStr.StartsWith("STRING"))
            {
                return EsiBaseType.STRING;
            }
            else
            {
                return null;
            }
        }

        public static bool IsBaseType(string typeText)
        {
            var esiType = ConvertToEsiBaseType(typeText);
            return esiType.HasValue;
        }

        /// <summary>
        /// A recognised base type returns its enum name, so array text comes back as ARRAY_OF_INT
        /// rather than its original spelling. Other text must be a key in customTypeDictionary or
        /// the indexer throws KeyNotFoundException; a custom type yields its BaseType only when it
        /// has enum entries, otherwise null.
        /// </summary>
        public static string GetBaseTypeName(string typeText, Dictionary<string, DataTypeType> customTypeDictionary)
        {
            var esiType = ConvertToEsiBaseType(typeText);
            if (esiType.HasValue)
            {
                return esiType.ToString();
            }
            else
            {
                DataTypeType custom = customTypeDictionary[typeText];
                if (custom.EnumInfo.Count > 0)
                {
                    return custom.BaseType;
                }
                else
                {
                    return null;
                }
            }
        }

        public static bool IsNumeric(EsiBaseType esiBaseType)
        {
            return EsiNumericTypeInfo.ContainsKey(esiBaseType);
        }

        /// <summary>
        /// Null comes back both for unrecognised text and for recognised types that have no I/O
        /// mapping.
        /// </summary>
        public static IoDataType? ConvertToIoDataType(string type)
        {
            var esiType = ConvertToEsiBaseType(type);
            if (esiType.HasValue)
            {
                return ConvertToIoDataType(esiType.Value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Picks the smallest I/O type wide enough for the cached Length. Unsigned: 1 gives
        /// Boolean, up to 16 gives UInt16, so a Length of 8 also becomes UInt16, then UInt32 and
        /// UInt64. Signed types start at Int16. Floating accepts exactly 32 or 64. Non-numeric
        /// values, lengths above 64 and other floating lengths fall through to null.
        /// </summary>
        public static IoDataType? ConvertToIoDataType(EsiBaseType esiBaseType)
        {
            if (IsNumeric(esiBaseType))
            {
                var numericInfo = EsiNumericTypeInfo[esiBaseType];
                switch (numericInfo.NumberType)
                {
                    case NumberType.UnsignedInt:
                        if (numericInfo.Length == 1)
                        {
                            return IoDataType.Boolean;
                        }
                        else if (numericInfo.Length <= 16)
                        {
                            return IoDataType.UInt16;
                        }
                        else if (numericInfo.Length <= 32)
                        {
                            return IoDataType.UInt32;
                        }
                        else if (numericInfo.Length <= 64)
                        {
                            return IoDataType.UInt64;
                        }
                        break;

                    case NumberType.SignedInt:
                        if (numericInfo.Length <= 16)
                        {
                            return IoDataType.Int16;
                        }
                        else if (numericInfo.Length <= 32)
                        {
                            return IoDataType.Int32;
                        }
                        else if (numericInfo.Length <= 64)
                        {
                            return IoDataType.Int64;
                        }
                        break;

                    case NumberType.Floating:
                        if (numericInfo.Length == 32)
                        {
                            return IoDataType.Single;
                        }
                        else if (numericInfo.Length == 64)
                        {
                            return IoDataType.Double;
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup with SDO types: unsigned up to 8 gives Byte, then UInt16 and UInt32; signed
        /// up to 16 gives Int16, then Int32; floating maps only at 32. Longer lengths and 64-bit
        /// floats give null, and STRING is the only non-numeric value that maps, to String.
        /// </summary>
        public static SdoDataType? ConvertToSdoDataType(EsiBaseType esiBaseType)
        {
            if (IsNumeric(esiBaseType))
            {
                var numericInfo = EsiNumericTypeInfo[esiBaseType];
                switch (numericInfo.NumberType)
                {
                    case NumberType.UnsignedInt:
                        if (numericInfo.Length <= 8)
                        {
                            return SdoDataType.Byte;
                        }
                        else if (numericInfo.Length <= 16)
                        {
                            return SdoDataType.UInt16;
                        }
                        else if (numericInfo.Length <= 32)
                        {
                            return SdoDataType.UInt32;
                        }
                        break;

                    case NumberType.SignedInt:
                        if (numericInfo.Length <= 16)
                        {
                            return SdoDataType.Int16;
                        }
                        else if (numericInfo.Length <= 32)
                        {
                            return SdoDataType.Int32;
                        }
                        break;

                    case NumberType.Floating:
                        if (numericInfo.Length == 32)
                        {
                            return SdoDataType.Single;
                        }
                        break;
                }
            }
            else if (esiBaseType == EsiBaseType.STRING)
            {
                return SdoDataType.String;
            }

            return null;
        }
    }
}
