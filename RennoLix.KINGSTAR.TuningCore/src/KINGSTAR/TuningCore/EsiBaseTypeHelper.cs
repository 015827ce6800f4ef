/*
 * Maps ESI base type text to the EsiBaseType enum, and from there to the IoDataType and
 * SdoDataType enums. The static constructor reads the NumericTypeInfo and ArrayElementInfo
 * attributes off every EsiBaseType member into two lookup tables. IsNumeric and both
 * ConvertTo...DataType methods then pick a target type from the numeric entry's number type and
 * bit length. Text is tried first as an exact member name, then as an "ARRAY ... OF element"
 * declaration, and last as something starting with STRING.
 */
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class EsiBaseTypeHelper
    {
        /// <summary>
        /// Filled once in the static constructor with every EsiBaseType member that carries a
        /// NumericTypeInfo attribute; any member missing from it is treated as non-numeric.
        /// </summary>
        public static readonly Dictionary<EsiBaseType, NumericTypeInfoAttribute> EsiNumericTypeInfo;
        /// <summary>
        /// The same kind of table for ArrayElementInfo attributes, giving an array type's element
        /// bit length and number type.
        /// </summary>
        public static readonly Dictionary<EsiBaseType, ArrayElementInfoAttribute> EsiArrayElementInfo;
           
        static EsiBaseTypeHelper()
        {   
            EsiNumericTypeInfo = new Dictionary<EsiBaseType, NumericTypeInfoAttribute>();
            EsiArrayElementInfo = new Dictionary<EsiBaseType, ArrayElementInfoAttribute>();

            // Both tables are built from this one member list, with a separate pass for each
            // attribute type.
            var values = (EsiBaseType[]) Enum.GetValues(typeof(EsiBaseType));
            //esiNumericTypes 初期化
            foreach (var value in values)
            {
                var attr = EnumHelper.GetEnumAttribute<NumericTypeInfoAttribute>(value);
                // Members without the attribute are left out rather than stored with null, so
                // ContainsKey alone decides whether a type is numeric.
                if (attr != null) { EsiNumericTypeInfo.Add(value, attr); }
            }

            //eArray初期化
            foreach (var value in values)
            {
                var attr = EnumHelper.GetEnumAttribute<ArrayElementInfoAttribute>(value);
                if (attr != null) { EsiArrayElementInfo.Add(value, attr); }
            }
        }

        public static EsiBaseType? ConvertToEsiBaseType(string text)
        {
            // Upper-casing first makes matching case-insensitive; a null text throws here.
            var upperText = text.ToUpper();

            // Text equal to a member name returns at once, e.g. "string" upper-cased to STRING.
            if (Enum.TryParse(upperText, out EsiBaseType type))
            {
                return type;
            }

            // An array declaration such as "ARRAY [0..3] OF UDINT" has its spaces removed,
            // becoming "ARRAY[0..3]OFUDINT", and is matched only on its element-type suffix; the
            // bounds are ignored.
            if (upperText.StartsWith("ARRAY"))
            {
                var replaced = upperText.Replace(" ", "");
                // The leading ']' keeps the suffixes apart: "]OFDINT" cannot match "...]OFUDINT",
                // nor "]OFINT" match "...]OFUINT", so the order of these checks does not matter.
                if (replaced.EndsWith("]OFBYTE"))
                {
                    return EsiBaseType.ARRAY_OF_BYTE;
                }

                if (replaced.EndsWith("]OFDINT"))
                {
                    return EsiBaseType.ARRAY_OF_DINT;
                }

                if (replaced.EndsWith("]OFINT"))
                {
                    return EsiBaseType.ARRAY_OF_INT;
                }

                if (replaced.EndsWith("]OFSINT"))
                {
                    return EsiBaseType.ARRAY_OF_SINT;
                }

                if (replaced.EndsWith("]OFUDINT"))
                {
                    return EsiBaseType.ARRAY_OF_UDINT;
                }

                if (replaced.EndsWith("]OFUINT"))
                {
                    return EsiBaseType.ARRAY_OF_UINT;
                }

                if (replaced.EndsWith("]OFUSINT"))
                {
                    return EsiBaseType.ARRAY_OF_USINT;
                }

                // An array of any other element type gives null rather than going on to the STRING
                // check.
                return null;
            }

            // Any text starting with STRING, such as "STRING(20)", maps to STRING and drops the
            // length.
            if (upperText.StartsWith("STRING"))
            {
                return EsiBaseType.STRING;
            }

            // Unrecognised names, including custom type names, give null.
            return null;
        }

        /// <summary>
        /// True for any text ConvertToEsiBaseType recognises, sized strings and array declarations
        /// included.
        /// </summary>
        public static bool IsBaseType(string typeText)
        {
            return ConvertToEsiBaseType(typeText) != null;
        }

        public static string GetBaseTypeName(string typeText,
            Dictionary<string, ESIParser.DataTypeType> customTypeDictionary)
        {
            // For a base type the enum member name is returned, so "array [0..1] of byte" gives
            // "ARRAY_OF_BYTE".
            var esiBaseType = ConvertToEsiBaseType(typeText);
            if (esiBaseType != null) { return esiBaseType.ToString();}

            // Any other text must be a key of customTypeDictionary, or the indexer throws
            // KeyNotFoundException. A custom type with enum info yields its declared base type,
            // and any other custom type yields null.
            var type = customTypeDictionary[typeText];
            if (type.EnumInfo.Count > 0) { return type.BaseType;}

            return null;
        }

        /// <summary>
        /// Numeric means having an entry in EsiNumericTypeInfo, that is, carrying a NumericTypeInfo
        /// attribute.
        /// </summary>
        public static bool IsNumeric(EsiBaseType esiBaseType)
        {
            return EsiNumericTypeInfo.ContainsKey(esiBaseType);
        }

        /// <summary>
        /// Text overload: it parses the name first and returns null for text that is not a base
        /// type.
        /// </summary>
        public static IoDataType? ConvertToIoDataType(string type)
        {
            var esiBaseType = ConvertToEsiBaseType(type);
            if (esiBaseType != null) { return ConvertToIoDataType(esiBaseType.Value); }
            return null;
        }
        
        /// <summary>
        /// Chooses the smallest IoDataType wide enough for the bit length. For example, an unsigned
        /// 12-bit type fails the 8-bit test and stops at 16 bits, giving UInt16. Non-numeric types,
        /// widths above 64 bits and floats other than 32 or 64 bits give null.
        /// </summary>
        public static IoDataType? ConvertToIoDataType(EsiBaseType esiBaseType)
        {
            if (IsNumeric(esiBaseType))
            {
                var numInfo = EsiNumericTypeInfo[esiBaseType];
                switch (numInfo.NumberType)
                {
                    case NumberType.UnsignedInt:
                        // A 1-bit unsigned type is the only one mapped to Boolean; signed types
                        // have no Boolean case.
                        if (numInfo.BitLength == 1)
                        {
                            return IoDataType.Boolean;
                        }

                        if (numInfo.BitLength <= 8)
                        {
                            return IoDataType.UInt8;
                        }
                        else if (numInfo.BitLength <= 16)
                        {
                            return IoDataType.UInt16;
                        }
                        else if (numInfo.BitLength <= 24)
                        {
                            // Process data has 24-bit types, so widths of 17 to 24 bits map here;
                            // the SDO conversion below has no such step.
                            return IoDataType.UInt24;
                        }
                        else if (numInfo.BitLength <= 32)
                        {
                            return IoDataType.UInt32;
                        }
                        else if (numInfo.BitLength <= 64)
                        {
                            return IoDataType.UInt64;
                        }

                        break;
                    case NumberType.SignedInt:
                        if (numInfo.BitLength <= 8)
                        {
                            return IoDataType.Int8;
                        }
                        else if (numInfo.BitLength <= 16)
                        {
                            return IoDataType.Int16;
                        }
                        else if (numInfo.BitLength <= 24)
                        {
                            return IoDataType.Int24;
                        }
                        else if (numInfo.BitLength <= 32)
                        {
                            return IoDataType.Int32;
                        }
                        else if (numInfo.BitLength <= 64)
                        {
                            return IoDataType.Int64;
                        }

                        break;
                    case NumberType.Floating:
                        if (numInfo.BitLength == 32)
                        {
                            return IoDataType.Single;
                        }
                        else if (numInfo.BitLength == 64)
                        {
                            return IoDataType.Double;
                        }

                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// SDO types are fewer. Unsigned types of up to 8, 16 or 32 bits map to Byte, UInt16 or
        /// UInt32, and signed types of up to 16 or 32 bits map to Int16 or Int32. Only a 32-bit
        /// float maps to Single, and anything wider gives null.
        /// </summary>
        public static SdoDataType? ConvertToSdoDataType(EsiBaseType esiBaseType)
        {
            if (IsNumeric(esiBaseType))
            {
                var numInfo = EsiNumericTypeInfo[esiBaseType];
                switch (numInfo.NumberType)
                {
                    case NumberType.UnsignedInt:
                        // A 1-bit unsigned type becomes Byte here, not Boolean.
                        if (numInfo.BitLength <= 8)
                        {
                            return SdoDataType.Byte;
                        }
                        else if (numInfo.BitLength <= 16)
                        {
                            return SdoDataType.UInt16;
                        }
                        else if (numInfo.BitLength <= 32)
                        {
                            return SdoDataType.UInt32;
                        }

                        break;
                    case NumberType.SignedInt:
                        // Signed types of 8 bits or fewer also map to Int16, as there is no signed
                        // 8-bit SDO case.
                        if (numInfo.BitLength <= 16)
                        {
                            return SdoDataType.Int16;
                        }
                        else if (numInfo.BitLength <= 32)
                        {
                            return SdoDataType.Int32;
                        }

                        break;
                    case NumberType.Floating:
                        if (numInfo.BitLength == 32)
                        {
                            return SdoDataType.Single;
                        }

                        break;
                }
            }

            // STRING is the only non-numeric type given an SDO type; arrays give null.
            if (esiBaseType == EsiBaseType.STRING)
            {
                return SdoDataType.String;
            }
            return null;
        }
    }
}
