/*
 * Extension methods answering size, sign and value-range questions about an IoDataType. Each reads
 * the TypeLength, NumberType or ValueRange attribute on the enum member through EnumHelper.
 * MinValue and MaxValue keep what they read in static dictionaries so reflection runs once per
 * type.
 */
using RennoLix.KINGSTAR.AppCore;
using ESIBase;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class IoDataTypeExtensions
    {
        public static int? GetByteLength(this IoDataType type)
        {
            var attr = EnumHelper.GetEnumAttribute<TypeLengthAttribute>(type);
            // Null when the member has no TypeLength attribute; otherwise the bit length rounded
            // up to whole bytes.
            return attr?.ByteLength;
        }

        public static bool IsSignedInteger(this IoDataType type)
        {
            var attr = EnumHelper.GetEnumAttribute<NumberTypeAttribute>(type);
            // A member with no NumberType attribute compares as not signed.
            return attr?.NumberType == NumberType.SignedInt;
        }

        public static bool IsInteger(this IoDataType type)
        {
            var attr = EnumHelper.GetEnumAttribute<NumberTypeAttribute>(type)?.NumberType;
            // Floating types and members without the attribute count as non-integer.
            return attr == NumberType.SignedInt || attr == NumberType.UnsignedInt;
        }

        public static bool IsInValueRange(this IoDataType type, double value)
        {
            var attr = EnumHelper.GetEnumAttribute<ValueRangeAttribute>(type);
            // Both bounds are inclusive; a member without ValueRange leaves attr null and this
            // line throws.
            return value >= attr.Min && value <= attr.Max;
        }

        /// <summary>
        /// Filled on the first request for each type and reused afterwards.
        /// </summary>
        private static readonly Dictionary<IoDataType, double> _minValues = new Dictionary<IoDataType, double>();
        public static double MinValue(this IoDataType type)
        {
            if (_minValues.TryGetValue(type, out var value)) { return value; }
            var attr = EnumHelper.GetEnumAttribute<ValueRangeAttribute>(type);
            var minVal = attr.Min;
            _minValues.Add(type, minVal);
            return minVal;
        }

        private static readonly Dictionary<IoDataType, double> _maxValues = new Dictionary<IoDataType, double>();
        public static double MaxValue(this IoDataType type)
        {
            if (_maxValues.TryGetValue(type, out var value)) { return value; }
            var attr = EnumHelper.GetEnumAttribute<ValueRangeAttribute>(type);
            var maxVal = attr.Max;
            _maxValues.Add(type, maxVal);
            return maxVal;
        }
    }
}
