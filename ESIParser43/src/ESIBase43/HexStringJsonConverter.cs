using Newtonsoft.Json;
using System;

namespace ESIBase
{
    /// <summary>
    /// Hex string JSON converter.
    /// Serializes uint values as hex strings like "0x1234" instead of numbers.
    /// </summary>
    public sealed class HexStringJsonConverter : JsonConverter
    {
        /// <summary>
        /// Determine this class can convert objectType.
        /// </summary>
        /// <param name="objectType">Type to check.</param>
        /// <returns>Is this class can convert it?</returns>
        public override bool CanConvert(Type objectType)
        {
            // Only exact uint qualifies; nullable uint is not handled by this converter.
            return typeof(uint).Equals(objectType);
        }

        /// <summary>
        /// Write a hex string from uint value.
        /// </summary>
        /// <param name="writer">JSON writer.</param>
        /// <param name="value">uint value.</param>
        /// <param name="serializer">JSON serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Uppercase hex with no padding, e.g. 4660 becomes "0x1234" and 10 becomes "0xA".
            writer.WriteValue($"0x{value:X}");
        }

        /// <summary>
        /// Read a uint value from hex string.
        /// </summary>
        /// <param name="reader">JSON reader.</param>
        /// <param name="objectType">Target type.</param>
        /// <param name="existingValue">Existing value.</param>
        /// <param name="serializer">JSON serializer.</param>
        /// <returns>Parsed uint value.</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any non-string token, including a plain number, is rejected, so values must
            // round-trip in the hex form written above.
            if (reader.ValueType.FullName == typeof(string).FullName)
            {
                var hexString = (string)reader.Value;
                // Prefix check is case-sensitive: "0X1A" is rejected.
                if (hexString == null || !hexString.StartsWith("0x"))
                {
                    throw new JsonSerializationException();
                }
                else
                {
                    // "0x1A" parses to 26; digits beyond the uint range make Convert throw
                    // OverflowException, not a serialization error.
                    return Convert.ToUInt32(hexString.Substring("0x".Length), 16);
                }
            }
            else
            {
                // Invalid JSON format.
                throw new JsonSerializationException();
            }
        }
    }
}
