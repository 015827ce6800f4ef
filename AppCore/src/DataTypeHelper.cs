/*
 * Extension methods that translate the logging enum KsLogDataType into the Base DataType enum and
 * give each DataType a localized tooltip string from LAN.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class DataTypeHelper
    {
        /// <summary>
        /// Maps twelve KsLogDataType values one to one: logWord gives UInt16, logDWord gives UInt32
        /// and logLWord gives UInt64, while logSInt, logInt, logDInt and logLInt give SByte, Int16,
        /// Int32 and Int64.
        /// </summary>
        public static DataType ToDataType(this KsLogDataType value)
        {
            switch (value)
            {
                case KsLogDataType.logBool:
                    return DataType.Boolean;
                
                case KsLogDataType.logByte:
                    return DataType.Byte;

                case KsLogDataType.logSInt:
                    return DataType.SByte;

                case KsLogDataType.logWord:
                    return DataType.UInt16;

                case KsLogDataType.logInt:
                    return DataType.Int16;

                case KsLogDataType.logDWord:
                    return DataType.UInt32;

                case KsLogDataType.logDInt:
                    return DataType.Int32;

                case KsLogDataType.logFloat:
                    return DataType.Single;

                case KsLogDataType.logLWord:
                    return DataType.UInt64;

                case KsLogDataType.logLInt:
                    return DataType.Int64;

                case KsLogDataType.logDouble:
                    return DataType.Double;

                case KsLogDataType.logDirectory:
                    return DataType.Directory;
            }
            // Any value without a case, such as an integer cast to the enum, ends here and throws
            // a plain Exception with no message.
            throw new Exception();
        }

        /// <summary>
        /// Returns the LAN tooltip for the eleven numeric and Boolean types.
        /// </summary>
        public static string GetTooltip(this DataType type)
        {
            switch (type)
            {
                case DataType.Boolean:
                    return LAN.BOOL_TOOLTIP;

                case DataType.Single:
                    return LAN.SINGLE_TOOLTIP;

                case DataType.Double:
                    return LAN.DOUBLE_TOOLTIP;

                case DataType.Byte:
                    return LAN.BYTE_TOOLTIP;

                case DataType.SByte:
                    return LAN.SBYTE_TOOLTIP;

                case DataType.Int16:
                    return LAN.INT16_TOOLTIP;

                case DataType.Int32:
                    return LAN.INT32_TOOLTIP;

                case DataType.Int64:
                    return LAN.INT64_TOOLTIP;

                case DataType.UInt16:
                    return LAN.UINT16_TOOLTIP;

                case DataType.UInt32:
                    return LAN.UINT32_TOOLTIP;

                case DataType.UInt64:
                    return LAN.UINT64_TOOLTIP;

                // Directory, which ToDataType can produce, and any other value get an empty string
                // instead of an exception, so callers can show the result without a check.
                default:
                    return "";

            }
        }
    }
}
