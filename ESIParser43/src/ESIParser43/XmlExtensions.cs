/*
 * Extension methods convert between ESI XML text and typed values: booleans, integers, trimmed
 * strings, tokens from a fixed list, decimal or "#x"-prefixed hexadecimal numbers, and hex-encoded
 * byte strings. Each reader takes an XmlNode or an XmlAttribute and parses its InnerText, and most
 * parse failures give a default such as 0, false or an empty string instead of throwing. The
 * writers emit the formats the readers accept: ToESIHexText output parses back through
 * FromESIHexText or ReadHexDecValue, and WriteHexBinary output through ReadHexBinary. No state is
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using ESIBase43;

using ESIParser43.SchemaObject;

namespace ESIParser43
{
    public static class XmlExtensions
    {

        #region Read

        /// <summary>
        /// Returns the trimmed text and reports the language from an "lcid" attribute matched in
        /// any letter case, so "LCID" also counts; languageId stays 0 when no such attribute
        /// exists.
        /// </summary>
        public static string ReadNameType(this XmlNode node,out uint languageId)
        {
            string name = node.InnerText.Trim();

            languageId = 0;

            if (node.Attributes != null)
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name.ToLower(CultureInfo.InvariantCulture) == "lcid")
                    {
                        languageId = attr.ReadHexDecValue ();
                    }
                }
            return name;
        }


        /// <summary>
        /// Compares case-insensitively against a fixed list, so "safeop" and "SAFEOP" match
        /// "preop_safeop" only if spelled out in full; a partial token such as "PRE" does not
        /// match.
        /// </summary>
        private static bool IsNMToken(string str)
        {
            IEnumerable<string> allStates = new List<string> {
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
            }.Where(token => token.ToLowerInvariant() == str.ToLowerInvariant());

            if (!allStates.Any()) 
                return false;
            return allStates.Any ();
        }

        /// <summary>
        /// Accepts "true" or "false" in any letter case, then any integer, where nonzero means
        /// true; "1" gives true, while "yes" or empty text gives false.
        /// </summary>
        public static bool ReadBooleanType(this XmlNode node)
        {
            string stringValue = node.InnerText;

            bool value;
            if (bool.TryParse(stringValue, out value))
                return value;

            int valueInt;
            if (int.TryParse(stringValue, out valueInt))
                return valueInt != 0;

            return false;
        }

        public static bool ReadBooleanType(this XmlAttribute attribute)
        {
            string stringValue = attribute.InnerText;

            bool value;
            if (bool.TryParse(stringValue, out value))
                return value;

            int valueInt;
            if (int.TryParse(stringValue, out valueInt))
                return valueInt != 0;

            return false;
        }

        /// <summary>
        /// Non-numeric or out-of-range text gives 0, so a stored 0 can't be told apart from a parse
        /// failure.
        /// </summary>
        public static int ReadInt(this XmlNode node)
        {
            int value;
            if (int.TryParse(node.InnerText, out value))
                return value;
            return 0;
        }

        public static int ReadInt(this XmlAttribute attribute)
        {
            int value;
            if (int.TryParse(attribute.InnerText, out value))
                return value;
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
        /// Keeps the caller's original casing when the token is in the list, otherwise returns an
        /// empty string.
        /// </summary>
        public static string ReadNMTokenType(this XmlNode node)
        {
            string enumString = node.InnerText.Trim();
            if (!IsNMToken(enumString))
                return "";

            return enumString;
        }

        public static string ReadNMTokenType(this XmlAttribute attribute)
        {
            string enumString = attribute.InnerText.Trim();
            if (!IsNMToken(enumString))
                return "";

            return enumString;
        }

        //Image
        public static string ReadImageDataType(this XmlNode node)
        {
            return node.InnerText;
        }

        public static string ReadImageDataType(this XmlAttribute attribute)
        {
            return attribute.InnerText;
        }
       
        /// <summary>
        /// "#x1A" parses as hexadecimal to 26 and "26" as decimal to 26; text that fails to parse
        /// leaves numValue at 0.
        /// </summary>
        public static uint ReadHexDecValue(this XmlNode node)
        {
            if (node.InnerText == null)
                return 0;

            uint numValue;
            if (node.InnerText.StartsWith("#x"))
            {
                uint.TryParse(node.InnerText.Substring(2), NumberStyles.HexNumber, null, out numValue);
            }
            else
            {
                uint.TryParse(node.InnerText, out numValue);
            }
            return numValue;
        }

        /// <summary>
        /// The text is trimmed before the prefix check, and a negative decimal falls through to the
        /// int parse in the catch block: "-1" makes Convert.ToUInt32 throw, int.TryParse gives -1,
        /// and the cast wraps it to 4294967295 in the default unchecked context.
        /// </summary>
        public static uint ReadHexDecValue(this XmlAttribute attribute)
        {
            uint ret = 0;
            var attributeText = attribute.InnerText;
            if (attributeText != null)
            {
                string attr = attributeText.Trim();
                try
                {
                    ret = attr.StartsWith("#x") ? Convert.ToUInt32(attr.Replace("#x", ""), 16) : Convert.ToUInt32(attr);
                }
                catch (Exception)
                {
                    // Check if value is an int
                    int val;
                    if (int.TryParse(attr, out val))
                    {
                        ret = (uint)val;
                    }
                    else
                    {
                        ret = 0;
                    }
                }
            }
            return ret;
        }

        public static ObservableCollection<byte> ReadHexBinary(this XmlNode node)
        {
            return ReadHexBinary(node.InnerText.ToString());
        }

        /// <summary>
        /// Reads two characters per byte; a trailing single character becomes a 0 byte, so "ABC"
        /// gives 171 then 0, and a non-hex pair such as "ZZ" also gives 0 while keeping the byte
        /// count.
        /// </summary>
        public static ObservableCollection<byte> ReadHexBinary(string hex)
        {
            int numChars = hex.Length;
            var bytes = new ObservableCollection<byte>();
            for (int i = 0; i < numChars; i += 2)
            {
                byte currentByte;
                if (hex.Length < i + 2)
                {
                    currentByte = 0;
                }
                else if (!byte.TryParse(hex.Substring(i, 2), NumberStyles.HexNumber, null, out currentByte))
                {
                    currentByte = 0;
                }
                bytes.Add(currentByte);
            }
            return bytes;
        }


        /// <summary>
        /// An odd trailing character makes Substring throw, which the catch turns into a 0 byte, so
        /// "ABC" again gives 171 then 0.
        /// </summary>
        public static ObservableCollection<byte> ReadHexBinary(this XmlAttribute attribute)
        {

            string hex = attribute.InnerText.ToString();
            int numChars = hex.Length;
            var bytes = new ObservableCollection<byte>();
            for (int i = 0; i < numChars; i += 2)
            {
                byte currentByte;
                try
                {
                    currentByte = Convert.ToByte(hex.Substring(i, 2), 16);
                }
                catch (Exception)
                {
                    currentByte = 0;
                }
                bytes.Add(currentByte);
            }
            return bytes;
        } 
        #endregion

        #region Write

        /// <summary>
        /// Writes each byte as two uppercase hex digits, so 171 and 0 become "AB00", matching the
        /// pairs ReadHexBinary expects.
        /// </summary>
        public static string WriteHexBinary(IEnumerable<byte> bytes)
        {
            var hex = new StringBuilder();
            foreach (byte b in Utils.Get(bytes))
                hex.Append(b.ToString("X2"));
            return hex.ToString();
        }
        #endregion

        /// <summary>
        /// Produces uppercase hex without padding, so 255 becomes "#xFF".
        /// </summary>
        public static string ToESIHexText(UInt32 value)
        {
            return "#x" + value.ToString("X");
        }

        /// <summary>
        /// Unlike ReadHexDecValue, this does not trim or catch: bad text throws FormatException and
        /// values beyond uint range throw OverflowException, and every "#x" in the string is
        /// removed, not just the prefix.
        /// </summary>
        public static UInt32 FromESIHexText(string hex)
        {

            return hex.StartsWith("#x") ? Convert.ToUInt32(hex.Replace("#x", ""), 16) : Convert.ToUInt32(hex);

        }

    }

}
