/*
 * Turns enum values into BindingItem objects for UI binding, each carrying display Text, the
 * original Value and, for some enums, a ToolTip from the LAN resource strings. Each overload is an
 * extension method with its own switch over the members it supports, and a value outside that
 * switch throws a plain Exception instead of producing an item. Numeric and access-type enums show
 * their member name, string encodings use fixed labels, and formats and control modes use
 * localized text without a tooltip. The CycleTime and RennoTo.IEC_Type overloads accept any value.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;

namespace KsTuning
{
    internal static class EnumBindingHelper
    {
        /// <summary>
        /// Maps the three access kinds to an item whose text is the member name, so RW shows as
        /// "RW", with a separate localized tooltip for each kind.
        /// </summary>
        public static BindingItem ToBindingItem(this CoeAccessType value)
        {
            // Every case assigns both locals and the default case throws, so the compiler's
            // definite-assignment check passes without initial values.
            string text;
            string toolTip;
            switch (value)
            {
                case CoeAccessType.RO:
                    text = value.ToString();
                    toolTip = LAN.RO;
                    break;
                case CoeAccessType.RW:
                    text = value.ToString();
                    toolTip = LAN.RW;
                    break;
                case CoeAccessType.WO:
                    text = value.ToString();
                    toolTip = LAN.WO;
                    break;
                default:
                    // Any value outside RO, RW and WO, such as an arbitrary number cast to the
                    // enum, ends here with an Exception that carries no message.
                    throw new Exception();
            }
            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = toolTip
            };
        }

        /// <summary>
        /// Covers nine IoDataType members: Boolean, three signed and three unsigned integer widths,
        /// Single and Double. The text is the member name, so UInt32 gives "UInt32" with the UINT32
        /// tooltip.
        /// </summary>
        public static BindingItem ToBindingItem(this IoDataType value)
        {
            string text;
            string toolTip;
            switch (value)
            {
                case IoDataType.Boolean:
                    text = value.ToString();
                    toolTip = LAN.BOOL_TOOLTIP;
                    break;
                // Int16 here and Int16 in the SdoDataType overload use the same tooltip key, so
                // both lists show identical help text for that width.
                case IoDataType.Int16:
                    text = value.ToString();
                    toolTip = LAN.INT16_TOOLTIP;
                    break;
                case IoDataType.Int32:
                    text = value.ToString();
                    toolTip = LAN.INT32_TOOLTIP;
                    break;
                case IoDataType.Int64:
                    text = value.ToString();
                    toolTip = LAN.INT64_TOOLTIP;
                    break;
                case IoDataType.Single:
                    text = value.ToString();
                    toolTip = LAN.SINGLE_TOOLTIP;
                    break;
                case IoDataType.Double:
                    text = value.ToString();
                    toolTip = LAN.DOUBLE_TOOLTIP;
                    break;
                case IoDataType.UInt16:
                    text = value.ToString();
                    toolTip = LAN.UINT16_TOOLTIP;
                    break;
                case IoDataType.UInt32:
                    text = value.ToString();
                    toolTip = LAN.UINT32_TOOLTIP;
                    break;
                case IoDataType.UInt64:
                    text = value.ToString();
                    toolTip = LAN.UINT64_TOOLTIP;
                    break;
                default:
                    // A member missing from the cases above throws, so a new IoDataType member
                    // needs its own case before it can be bound.
                    throw new Exception();
            }
            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = toolTip
            };
        }

        /// <summary>
        /// The text is a fixed label rather than the member name, so ISO_8859_1 shows as
        /// "ISO-8859-1" and UTF16_BigEndian as "UTF16 big endian".
        /// </summary>
        public static BindingItem ToBindingItem(this SdoStringEncoding value)
        {
            string text;
            string toolTip;
            switch (value)
            {
                case SdoStringEncoding.ASCII:
                    text = "ASCII";
                    toolTip = LAN.ASCII_TOOLTIP;
                    break;
                case SdoStringEncoding.ISO_8859_1:
                    text = "ISO-8859-1";
                    toolTip = LAN.ISO_8859_1_TOOLTIP;
                    break;
                case SdoStringEncoding.UTF16:
                    text = "UTF16";
                    toolTip = LAN.UTF16_TOOLTIP;
                    break;
                case SdoStringEncoding.UTF16_BigEndian:
                    text = "UTF16 big endian";
                    toolTip = LAN.UTF16_BigEndian_TOOLTIP;
                    break;
                case SdoStringEncoding.UTF8:
                    text = "UTF8";
                    toolTip = LAN.UTF8_TOOLTIP;
                    break;
                default:
                    throw new Exception();
            }
            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = toolTip
            };
        }

        /// <summary>
        /// Supports eight SdoDataType members, including String. The text is the member name,
        /// paired with a matching localized tooltip.
        /// </summary>
        public static BindingItem ToBindingItem(this SdoDataType value)
        {
            string text;
            string toolTip;
            switch (value)
            {
                case SdoDataType.Byte:
                    text = value.ToString();
                    toolTip = LAN.BYTE_TOOLTIP;
                    break;
                case SdoDataType.Int16:
                    text = value.ToString();
                    toolTip = LAN.INT16_TOOLTIP;
                    break;
                case SdoDataType.Int32:
                    text = value.ToString();
                    toolTip = LAN.INT32_TOOLTIP;
                    break;
                case SdoDataType.SByte:
                    text = value.ToString();
                    toolTip = LAN.SBYTE_TOOLTIP;
                    break;
                case SdoDataType.Single:
                    text = value.ToString();
                    toolTip = LAN.SINGLE_TOOLTIP;
                    break;
                case SdoDataType.String:
                    text = value.ToString();
                    toolTip = LAN.STRING_TOOLTIP;
                    break;
                case SdoDataType.UInt16:
                    text = value.ToString();
                    toolTip = LAN.UINT16_TOOLTIP;
                    break;
                case SdoDataType.UInt32:
                    text = value.ToString();
                    toolTip = LAN.UINT32_TOOLTIP;
                    break;
                default:
                    throw new Exception();
            }
            return new BindingItem()
            {
                Text = text,
                Value = value,
                ToolTip = toolTip
            };
        }

        /// <summary>
        /// Builds items without a ToolTip, and the Text itself is localized, so Hexadecimal shows
        /// the HEX_FORMAT resource string instead of the member name.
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
                default:
                    throw new Exception();
            }
            return new BindingItem
            {
                Text = text,
                Value = value
            };
        }

        /// <summary>
        /// Uses the same pattern as the SdoDataFormat overload but handles only two members, and
        /// any other value throws.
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
                    throw new Exception();
            }
            return new BindingItem
            {
                Text = text,
                Value = value
            };
        }

        /// <summary>
        /// There is no switch, so every CycleTime value yields an item, and all of its display text
        /// comes from TranslationHelper.ToTranslation.
        /// </summary>
        public static BindingItem ToBindingItem(this CycleTime value)
        {
            return new BindingItem
            {
                Text = TranslationHelper.ToTranslation(value),
                Value = value
            };
        }

        /// <summary>
        /// Gives localized text for three control modes without a tooltip, and any other value
        /// throws.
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
                    throw new Exception();
            }
            return new BindingItem
            {
                Text = text,
                Value = value
            };
        }

        /// <summary>
        /// Uses the member name as text with no check, so an undefined numeric value still produces
        /// an item whose text is that number.
        /// </summary>
        public static BindingItem ToBindingItem(this RennoTo.IEC_Type value)
        {
            return new BindingItem
            {
                Text = value.ToString(),
                Value = value
            };
        }
    }
}
