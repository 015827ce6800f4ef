/*
 * Extension methods that read typed values from the text of ESI XML nodes and attributes, plus hex
 * text conversions. The Read methods are lenient: unparsable input gives a default such as 0,
 * false or "" instead of throwing. The FromHexText and FromESIHexText converters do throw on bad
 * input. Hex numbers are written with a "#x" prefix, and hex binary is written as bare pairs of
 * digits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using ESIBase;

namespace ESI42
{
    public static class XmlExtensions
    {
        /// <summary>
        /// Returns the trimmed text and sets languageId from an attribute named LcId, matched in
        /// any letter case and read as hex or decimal. languageId stays 0 if there is no such
        /// attribute, and the last one wins if there are several.
        /// </summary>
        public static string ReadNameType(this XmlNode node, out uint languageId)
        {
            var result = node.InnerText.Trim();
            languageId = 0;
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name.ToLower(CultureInfo.InvariantCulture) == "lcid")
                        languageId = ReadHexDecValue(attribute);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks case-insensitively against a fixed token list, so "preop" and "PREOP" both match.
        /// The list is rebuilt on every call.
        /// </summary>
        private static bool IsNMToken(string str)
        {
            var xsd = new List<string>
            {
                "IP",
                "PS",
                "PI",
                "SP",
                "SO",
                "SI",
                "OS",
                "OP",
                "OI",
                "IB",
                "BI",
                "TR",
                "T",
                "R",
                "RT",
                "SLOT",
                "M",
                "O",
                "C",
                "LW_EQ",
                "PREOP",
                "EQ",
                "NONE",
                "LW_EQ_HW_EQ_OR_G",
                "MII",
                "EBUS",
                "REGISTER_SUPPORT",
                "SUBINDEXACCESS",
                "PRIMARY",
                "PREOP_SAFEOP",
                "MODULEIDENT"
            };

            var query = xsd.Where(token => token.ToLowerInvariant() == str.ToLowerInvariant());
            if (!query.Any()) return false;

            return query.Any();
        }

        /// <summary>
        /// bool.TryParse takes "true" or "false" in any case. Otherwise an integer counts, so "1"
        /// and "-3" give true and "0" gives false. Any other text gives false.
        /// </summary>
        public static bool ReadBooleanType(this XmlNode node)
        {
            var data = node.InnerText;
            if (bool.TryParse(data, out var c)) return c;

            if (int.TryParse(data, out var intValue)) return (intValue != 0);

            return false;
        }

        public static bool ReadBooleanType(this XmlAttribute attribute)
        {
            var data = attribute.InnerText;
            if (bool.TryParse(data, out var c)) return c;

            if (int.TryParse(data, out var intValue)) return (intValue != 0);

            return false;
        }

        /// <summary>
        /// Returns 0 when parsing fails, so an unparsable value cannot be told apart from a literal
        /// 0.
        /// </summary>
        public static int ReadInt(this XmlNode node)
        {
            if (int.TryParse(node.InnerText, out var number))
                return number;

            return 0;
        }

        public static int ReadInt(this XmlAttribute attribute)
        {
            if (int.TryParse(attribute.InnerText, out var number))
                return number;

            return 0;
        }

        public static string ReadStringType(this XmlNode node)
        {
            return node.InnerText.Trim();
        }

        public static string ReadStringType(this XmlAttribute attribute)
        {
            return attribute.InnerText.Trim();
        }

        /// <summary>
        /// Returns "" for any token not in the IsNMToken list. An accepted token keeps its casing
        /// from the document, so "preop" is returned as "preop".
        /// </summary>
        public static string ReadNMTokenType(this XmlNode node)
        {
            var token = node.InnerText.Trim();

            if (!IsNMToken(token))
                return "";

            return token;
        }

        public static string ReadNMTokenType(this XmlAttribute attribute)
        {
            var token = attribute.InnerText.Trim();

            if (!IsNMToken(token))
                return "";

            return token;
        }

        /// <summary>
        /// Returns the raw text with no trimming, unlike ReadStringType.
        /// </summary>
        public static string ReadImageDataType(this XmlNode node)
        {
            return node.InnerText;
        }

        public static string ReadImageDataType(this XmlAttribute attribute)
        {
            return attribute.InnerText;
        }

        /// <summary>
        /// "#x1A" is parsed as hex and gives 26, and "26" is parsed as decimal. A failed TryParse
        /// leaves its out value at 0. The text is not trimmed before the prefix check, so " #x1A"
        /// takes the decimal path and gives 0.
        /// </summary>
        public static uint ReadHexDecValue(this XmlNode node)
        {
            // hex string
            if (node.InnerText == null) return 0;
            if (node.InnerText.StartsWith("#x"))
            {
                uint.TryParse(node.InnerText.Substring(2), NumberStyles.HexNumber, null, out var hexValue);
                return hexValue;
            }

            uint.TryParse(node.InnerText, out var decimalValue);
            return decimalValue;
        }

        public static uint ReadHexDecValue(this XmlAttribute attribute)
        {
            // Unlike the node overload, this one trims first. Any conversion exception ends with a
            // result of 0.
            uint result = 0;
            if (attribute.InnerText != null)
            {
                var text = attribute.InnerText.Trim();
                try
                {
                    result = text.StartsWith("#x") ? Convert.ToUInt32(text.Replace("#x", ""), 16) : Convert.ToUInt32(text);
                }
                catch (Exception)
                {
                    if (int.TryParse(text, out var r))
                        result = (uint)r;
                    result = 0;
                }
            }

            return result;
        }

        public static ObservableCollection<byte> ReadHexBinary(this XmlNode node)
        {
            return ReadHexBinary(node.InnerText);
        }

        /// <summary>
        /// Reads two hex digits per byte: "0A1F" gives [0x0A, 0x1F]. A trailing single digit, as in
        /// "ABC", adds a 0 byte, giving [0xAB, 0x00]. An invalid pair also yields 0.
        /// </summary>
        public static ObservableCollection<byte> ReadHexBinary(this string hex)
        {
            var len = hex.Length;
            var data = new ObservableCollection<byte>();
            for (var i = 0; i < len; i += 2)
            {
                byte b;
                if (hex.Length < i + 2)
                {
                    b = 0;
                }
                else
                {
                    if (!byte.TryParse(hex.Substring(i, 2), NumberStyles.HexNumber, null, out b))
                        b = 0;
                }

                data.Add(b);
            }

            return data;
        }
        /// <summary>
        /// Same pairing as the string overload. With an odd length, the last Substring call throws
        /// and is caught, so the trailing digit again becomes a 0 byte.
        /// </summary>
        public static ObservableCollection<byte> ReadHexBinary(this XmlAttribute attribute)
        {
            var hex = attribute.InnerText;
            var len = hex.Length;
            var data = new ObservableCollection<byte>();
            for (var i = 0; i < len; i += 2)
            {
                byte b;
                try
                {
                    b = Convert.ToByte(hex.Substring(i, 2), 16);
                }
                catch (Exception)
                {
                    b = 0;
                }

                data.Add(b);
            }

            return data;
        }

        /// <summary>
        /// Inverse of ReadHexBinary: each byte becomes two uppercase digits with no prefix, so
        /// [0x0A, 0x1F] gives "0A1F".
        /// </summary>
        public static string WriteHexBinary(this IEnumerable<byte> bytes)
        {
            var sb = new StringBuilder();
            foreach (var b in bytes.Get())
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        ///     convert decimal value to hex string
        /// </summary>
        public static string ToHexText(this uint value)
        {
            // There is no zero padding: 26 gives "#x1A" and 5 gives "#x5".
            return string.Concat("#x", value.ToString("X"));
        }

        /// <summary>
        ///     convert hex string to decimal value
        /// </summary>
        public static uint FromHexText(this string hex)
        {
            // Text without the prefix is still read as hex, so "10" gives 16. Every "#x" is
            // removed, not only a leading one. Invalid text throws.
            return Convert.ToUInt32(hex.Replace("#x", ""), 16);
        }

        /// <summary>
        ///     convert decimal value to hex string
        /// </summary>
        public static string ToESIHexText(this uint value)
        {
            return string.Concat("#x", value.ToString("X"));
        }

        /// <summary>
        ///     convert hex string to decimal value
        /// </summary>
        public static uint FromESIHexText(this string hex)
        {
            // Unlike FromHexText, text without the prefix is read as decimal: "10" gives 10 and
            // "#x10" gives 16. Invalid or out-of-range text throws.
            return hex.StartsWith("#x") ? Convert.ToUInt32(hex.Replace("#x", ""), 16) : Convert.ToUInt32(hex);
        }
    }
}
