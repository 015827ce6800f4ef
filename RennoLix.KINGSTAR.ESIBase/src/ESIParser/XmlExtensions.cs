/*
 * Extension methods that read typed values from the text of ESI XML nodes and attributes, and
 * convert numbers and byte lists to and from ESI hex text. The readers are lenient: text that does
 * not parse gives a default such as 0, false, an empty string or a zero byte. FromESIHexText is
 * the one converter here that throws.
 */
using ESIBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

/// <summary>
/// Contains ESI data read methods
/// </summary>

namespace ESIParser
{
    public static class XmlExtensions
    {
        #region General Get

        /// <summary>
        /// Returns the trimmed text. An LcId attribute, in any letter case, sets languageId through
        /// ReadHexDecValue, so "#x409" and "1033" are both accepted; languageId stays 0 without
        /// one.
        /// </summary>
        public static string ReadNameType(this XmlNode node, out uint languageId)
        {
            var name = node.InnerText.Trim();
            languageId = 0;

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name.ToLower(CultureInfo.InvariantCulture) == "lcid")
                    {
                        languageId = ReadHexDecValue(attribute);
                    }
                }
            }

            return name;
        }

        /// <summary>
        /// Case-insensitive membership in a fixed token list, so "preop" matches "PREOP".
        /// </summary>
        private static bool IsNMToken(string str)
        {
            var isNMToken = new List<string>() {
                "IP", "PS", "PI", "SP", "SO", "SI", "OS", "OP", "OI", "IB", "BI", "TR", "T", "R", "RT", "SLOT", "M"
                , "O", "C", "LW_EQ", "PREOP", "EQ", "NONE", "LW_EQ_HW_EQ_OR_G", "MII", "EBUS", "REGISTER_SUPPORT"
                , "SUBINDEXACCESS", "PRIMARY", "PREOP_SAFEOP", "MODULEIDENT"
            }.Where((token) => token.ToLowerInvariant() == str.ToLowerInvariant());

            if (!isNMToken.Any())
            {
                return false;
            }

            return isNMToken.Any();
        }

        #region Boolean

        /// <summary>
        /// Text bool.TryParse accepts is used first; otherwise an integer counts as true when
        /// nonzero. "1" gives true, "0" gives false, and "yes" gives false.
        /// </summary>
        public static bool ReadBooleanType(this XmlNode node)
        {
            bool value;
            string xmlText = node.InnerText;

            if (bool.TryParse(xmlText, out value))
            {
                return value;
            }

            int number;
            return int.TryParse(xmlText, out number) ? number != 0 : false;
        }

        /// <summary>
        /// Same rules as the node overload, applied to the attribute text.
        /// </summary>
        public static bool ReadBooleanType(this XmlAttribute attribute)
        {
            bool value;
            string xmlText = attribute.InnerText;

            if (bool.TryParse(xmlText, out value))
            {
                return value;
            }

            int number;
            return int.TryParse(xmlText, out number) ? number != 0 : false;
        }

        #endregion

        #region Integer

        /// <summary>
        /// TryParse leaves value at 0 on failure, so empty or non-numeric text gives 0.
        /// </summary>
        public static int ReadInt(this XmlNode node)
        {
            int value = 0;

            if (int.TryParse(node.InnerText, out value))
            {
                return value;
            }

            return value;
        }

        public static int ReadInt(this XmlAttribute attribute)
        {
            int value = 0;

            if (int.TryParse(attribute.InnerText, out value))
            {
                return value;
            }

            return value;
        }

        #endregion

        #region Base Data Types

        public static string ReadStringType(this XmlNode node)
        {
            string value = node.InnerText.Trim();
            return value;
        }

        public static string ReadStringType(this XmlAttribute attribute)
        {
            string value = attribute.InnerText.Trim();
            return value;
        }

        /// <summary>
        /// Text outside the token list becomes ""; a match is returned with its own letter case.
        /// </summary>
        public static string ReadNMTokenType(this XmlNode node)
        {
            string value = node.InnerText.Trim();

            if (!IsNMToken(value))
            {
                return "";
            }

            return value;
        }

        public static string ReadNMTokenType(this XmlAttribute attribute)
        {
            string value = attribute.InnerText.Trim();

            if (!IsNMToken(value))
            {
                return "";
            }

            return value;
        }

        public static string ReadImageDataType(this XmlNode node)
        {
            string value = node.InnerText;
            return value;
        }

        public static string ReadImageDataType(this XmlAttribute attribute)
        {
            string value = attribute.InnerText;
            return value;
        }

        /// <summary>
        /// "#x1A" is read as hex, giving 26, and other text as decimal; TryParse sets 0 when
        /// parsing fails.
        /// </summary>
        public static uint ReadHexDecValue(this XmlNode node)
        {
            if (node.InnerText == null)
            {
                return 0;
            }

            if (node.InnerText.StartsWith("#x"))
            {
                uint value;
                uint.TryParse(node.InnerText.Substring(2), NumberStyles.HexNumber, null, out value);
                return value;
            }

            uint decimalValue;
            uint.TryParse(node.InnerText, out decimalValue);
            return decimalValue;
        }
        /// <summary>
        /// Text is trimmed first; "#x" selects base 16 and anything else base 10. Text Convert
        /// rejects, such as "-1" or "abc", ends as 0.
        /// </summary>
        public static uint ReadHexDecValue(this XmlAttribute attribute)
        {
            uint value = 0;
            string xmlText = attribute.InnerText;

            if (xmlText != null)
            {
                string trimmedText = xmlText.Trim();

                try
                {
                    value = trimmedText.StartsWith("#x") ? Convert.ToUInt32(trimmedText.Replace("#x", ""), 16) : Convert.ToUInt32(trimmedText);
                }
                catch (System.Exception)
                {
                    int parsedValue;
                    if (int.TryParse(trimmedText, out parsedValue))
                    {
                        value = (uint)parsedValue;
                    }

                    value = 0;
                }
            }

            return value;
        }
        public static ObservableCollection<byte> ReadHexBinary(this XmlNode node)
        {
            string hexText = node.InnerText.ToString();
            return ReadHexBinary(hexText);
        }
        /// <summary>
        /// Reads two characters per byte: "0A1f" gives 0x0A, 0x1F. A lone trailing character or an
        /// invalid pair gives a 0 byte, so "0A1" gives 0x0A, 0x00, and empty text gives an empty
        /// collection.
        /// </summary>
        public static ObservableCollection<byte> ReadHexBinary(this string hex)
        {
            int length = hex.Length;
            var result = new ObservableCollection<byte>();

            for (int i = 0; i < length; i += 2)
            {
                byte value;
                if (hex.Length < i + 2)
                {
                    value = 0;
                }
                else if (!byte.TryParse(hex.Substring(i, 2), NumberStyles.HexNumber, null, out value))
                {
                    // Invalid number so skip it.
                    value = 0;
                }

                result.Add(value);
            }

            return result;
        }

        /// <summary>
        /// Same pairing using Convert.ToByte; an odd last character makes Substring throw, and the
        /// catch turns it into a 0 byte.
        /// </summary>
        public static ObservableCollection<byte> ReadHexBinary(this XmlAttribute attribute)
        {
            string hexText = attribute.InnerText.ToString();

            int length = hexText.Length;
            var result = new ObservableCollection<byte>();

            for (int i = 0; i < length; i += 2)
            {
                byte value;
                try
                {
                    value = Convert.ToByte(hexText.Substring(i, 2), 16);
                }
                catch (System.Exception)
                {
                    value = 0;
                }

                result.Add(value);
            }

            return result;
        }

        /// <summary>
        /// Inverse of ReadHexBinary: each byte becomes two uppercase hex digits, so 10 and 255 give
        /// "0AFF".
        /// </summary>
        public static string WriteHexBinary(this IEnumerable<byte> bytes)
        {
            var stringBuilder = new StringBuilder();
            foreach (var value in bytes.Get())
            {
                stringBuilder.Append(value.ToString("X2"));
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes ESI hex form without padding: 26 gives "#x1A".
        /// </summary>
        public static string ToESIHexText(this uint value)
        {
            return "#x" + value.ToString("X");
        }

        /// <summary>
        /// Inverse of ToESIHexText; Convert throws on text it cannot read.
        /// </summary>
        public static uint FromESIHexText(this string hex)
        {
            return hex.StartsWith("#x") ? Convert.ToUInt32(hex.Replace("#x", ""), 16) : Convert.ToUInt32(hex);
        }

        #endregion

        #endregion

    }
}
