/*
 * Converts enum values from the ESI, SDO, axis and Modbus domains into BindingItem objects that
 * hold display text, the original value and, for some enums, a tooltip. Each overload switches on
 * the value and takes its text and tooltip from localized LAN strings or from fixed literals.
 * Values that are not listed fall to a default branch, which uses value.ToString() for the text
 * and tooltip and calls KDebugger.ThrowExceptionIfDebugOrUnitTest. If that call returns, an
 * unlisted member still gets its enum name as text. The IEC_Type overload is the only one without
 * a switch, and it never reaches that check.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class EnumBindingHelper
    {
        /// <summary>
        /// Every listed case uses the enum name as text; only the tooltip changes, taken from the
        /// LAN string for the matching width and signedness. UInt8 pairs with the BYTE tooltip and
        /// Int8 with the SBYTE tooltip.
        /// </summary>
        public static BindingItem ToBindingItem(this global::ESIBase.IoDataType value)
        {
            string text;
            string tip;
            switch (value)
            {
                case global::ESIBase.IoDataType.Boolean:
                    text = value.ToString();
                    tip = LAN.BOOL_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.UInt8:
                    text = value.ToString();
                    tip = LAN.BYTE_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.Int16:
                    text = value.ToString();
                    tip = LAN.INT16_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.Int24:
                    text = value.ToString();
                    tip = LAN.INT24_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.Int32:
                    text = value.ToString();
                    tip = LAN.INT32_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.Int64:
                    text = value.ToString();
                    tip = LAN.INT64_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.Single:
                    text = value.ToString();
                    tip = LAN.SINGLE_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.Double:
                    text = value.ToString();
                    tip = LAN.DOUBLE_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.Int8:
                    text = value.ToString();
                    tip = LAN.SBYTE_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.UInt16:
                    text = value.ToString();
                    tip = LAN.UINT16_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.UInt24:
                    text = value.ToString();
                    tip = LAN.UINT24_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.UInt32:
                    text = value.ToString();
                    tip = LAN.UINT32_TOOLTIP;
                    break;

                case global::ESIBase.IoDataType.UInt64:
                    text = value.ToString();
                    tip = LAN.UINT64_TOOLTIP;
                    break;

                // Any IoDataType member not listed above lands here, and both text and tooltip
                // fall back to the enum name.
                default:
                    text = value.ToString();
                    tip = value.ToString();
                    // If this call returns, the text and tooltip assigned just before stay in
                    // effect and the method still returns a filled item.
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            // Value holds the original enum, while Text and ToolTip hold only display strings.
            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = tip
            };
        }

        /// <summary>
        /// Unlike the IoDataType overload, the text here is a fixed literal for each encoding
        /// rather than the enum name, so ISO_8859_1 shows as "ISO-8859-1" and UTF16_BigEndian as
        /// "UTF16 big endian". The tooltips still come from LAN.
        /// </summary>
        public static BindingItem ToBindingItem(this SdoStringEncoding value)
        {
            string text;
            string tip;
            switch (value)
            {
                case SdoStringEncoding.ASCII:
                    text = "ASCII";
                    tip = LAN.ASCII_TOOLTIP;
                    break;

                case SdoStringEncoding.ISO_8859_1:
                    text = "ISO-8859-1";
                    tip = LAN.ISO_8859_1_TOOLTIP;
                    break;

                case SdoStringEncoding.UTF16:
                    text = "UTF16";
                    tip = LAN.UTF16_TOOLTIP;
                    break;

                case SdoStringEncoding.UTF16_BigEndian:
                    text = "UTF16 big endian";
                    tip = LAN.UTF16_BigEndian_TOOLTIP;
                    break;

                case SdoStringEncoding.UTF8:
                    text = "UTF8";
                    tip = LAN.UTF8_TOOLTIP;
                    break;

                default:
                    text = value.ToString();
                    tip = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = tip
            };
        }

        /// <summary>
        /// Follows the IoDataType pattern for SDO types: the enum name is the text and the tooltip
        /// is a LAN string chosen by type. Byte and SByte reuse the BYTE and SBYTE tooltips that
        /// the I/O types also use.
        /// </summary>
        public static BindingItem ToBindingItem(this global::ESIBase.SdoDataType value)
        {
            string text;
            string tip;
            switch (value)
            {
                case global::ESIBase.SdoDataType.Byte:
                    text = value.ToString();
                    tip = LAN.BYTE_TOOLTIP;
                    break;

                case global::ESIBase.SdoDataType.Int16:
                    text = value.ToString();
                    tip = LAN.INT16_TOOLTIP;
                    break;

                case global::ESIBase.SdoDataType.Int32:
                    text = value.ToString();
                    tip = LAN.INT32_TOOLTIP;
                    break;

                case global::ESIBase.SdoDataType.SByte:
                    text = value.ToString();
                    tip = LAN.SBYTE_TOOLTIP;
                    break;

                case global::ESIBase.SdoDataType.Single:
                    text = value.ToString();
                    tip = LAN.SINGLE_TOOLTIP;
                    break;

                case global::ESIBase.SdoDataType.String:
                    text = value.ToString();
                    tip = LAN.STRING_TOOLTIP;
                    break;

                case global::ESIBase.SdoDataType.UInt16:
                    text = value.ToString();
                    tip = LAN.UINT16_TOOLTIP;
                    break;

                case global::ESIBase.SdoDataType.UInt32:
                    text = value.ToString();
                    tip = LAN.UINT32_TOOLTIP;
                    break;

                // ByteArray is the only listed case whose text and tooltip are both a fixed
                // English literal instead of LAN strings, and it skips the debug check.
                case global::ESIBase.SdoDataType.ByteArray:
                    text = "Byte array";
                    tip = "Byte array";
                    break;

                default:
                    text = value.ToString();
                    tip = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = tip
            };
        }

        /// <summary>
        /// Sets only Text and Value; ToolTip stays unset. Decimal and Hexadecimal reuse the LAN
        /// strings of the NumberFormat overload, and Text maps to LAN.TEXT.
        /// </summary>
        public static BindingItem ToBindingItem(this SdoDataFormat value)
        {
            string text;
            switch (value)
            {
                case SdoDataFormat.Decimal:
                    text = LAN.DECIMAL_FORMAT;
                    break;

                case SdoDataFormat.Hexadecimal:
                    text = LAN.HEX_FORMAT;
                    break;

                case SdoDataFormat.Text:
                    text = LAN.TEXT;
                    break;

                // Unlisted formats show the enum name and go through the debug check.
                default:
                    text = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            return new BindingItem()
            {
                Text = text,
                Value = value
            };
        }

        /// <summary>
        /// Works like the SdoDataFormat overload, but NumberFormat lists only Decimal and
        /// Hexadecimal, and no tooltip is set.
        /// </summary>
        public static BindingItem ToBindingItem(this NumberFormat value)
        {
            string text;
            switch (value)
            {
                case NumberFormat.Decimal:
                    text = LAN.DECIMAL_FORMAT;
                    break;

                case NumberFormat.Hexadecimal:
                    text = LAN.HEX_FORMAT;
                    break;

                default:
                    text = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            return new BindingItem()
            {
                Text = text,
                Value = value
            };
        }

        /// <summary>
        /// Maps the three control modes to the localized VELOCITY, POSITION and TORQUE strings,
        /// with no tooltip.
        /// </summary>
        public static BindingItem ToBindingItem(this SimpleControlMode value)
        {
            string text;
            switch (value)
            {
                case SimpleControlMode.Velocity:
                    text = LAN.VELOCITY;
                    break;

                case SimpleControlMode.Position:
                    text = LAN.POSITION;
                    break;

                case SimpleControlMode.Torque:
                    text = LAN.TORQUE;
                    break;

                default:
                    text = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            return new BindingItem()
            {
                Text = text,
                Value = value
            };
        }

        /// <summary>
        /// Maps Manual and Motion to localized text, with no tooltip.
        /// </summary>
        public static BindingItem ToBindingItem(this AxisMode value)
        {
            string text;
            switch (value)
            {
                case AxisMode.Manual:
                    text = LAN.MANUAL;
                    break;

                case AxisMode.Motion:
                    text = LAN.MOTION;
                    break;

                default:
                    text = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            return new BindingItem()
            {
                Text = text,
                Value = value
            };
        }

        /// <summary>
        /// Uses the enum name as text for every value, sets no tooltip and has no default branch,
        /// so it never calls KDebugger.
        /// </summary>
        public static BindingItem ToBindingItem(this IEC_Type value)
        {
            return new BindingItem()
            {
                Text = value.ToString(),
                Value = value
            };
        }

        /// <summary>
        /// Only B0, B1, B3 and B4 are listed, each with its own LAN text and tooltip; any other
        /// ModbusBlock value falls to the default branch.
        /// </summary>
        public static BindingItem ToBindingItem(this ModbusBlock value)
        {
            string text;
            string tip;
            switch (value)
            {
                case ModbusBlock.B0:
                    text = LAN.MODBUS_0;
                    tip = LAN.MODBUS_0_TOOLTIP;
                    break;

                case ModbusBlock.B1:
                    text = LAN.MODBUS_1;
                    tip = LAN.MODBUS_1_TOOLTIP;
                    break;

                case ModbusBlock.B3:
                    text = LAN.MODBUS_3;
                    tip = LAN.MODBUS_3_TOOLTIP;
                    break;

                case ModbusBlock.B4:
                    text = LAN.MODBUS_4;
                    tip = LAN.MODBUS_4_TOOLTIP;
                    break;

                default:
                    text = value.ToString();
                    tip = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = tip
            };
        }
    }
}
