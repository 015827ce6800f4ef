/*
 * Reads the length, signedness and value-range attributes attached to SdoDataType values, looking
 * each attribute up anew on every call with no caching.
 */
using RennoLix.KINGSTAR.AppCore;
using ESIBase;
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class SdoDataTypeExtensions
    {
        public static int? GetByteLength(this SdoDataType type)
        {
            var attr = EnumHelper.GetEnumAttribute<TypeLengthAttribute>(type);
            // Null when the type has no length annotation.
            return attr?.ByteLength;
        }

        public static bool IsSignedInteger(this SdoDataType type)
        {
            var attr = EnumHelper.GetEnumAttribute<NumberTypeAttribute>(type);
            // A type without a number kind gives false, because the lifted comparison of null with
            // SignedInt is false.
            return attr?.NumberType == NumberType.SignedInt;
        }

        public static bool IsInValueRange(this SdoDataType type, double value)
        {
            var attr = EnumHelper.GetEnumAttribute<ValueRangeAttribute>(type);
            // A type without a range annotation leaves attr null, so this throws.
            return value >= attr.Min && value <= attr.Max;
        }

        public static double MaxValue(this SdoDataType type)
        {
            var attr = EnumHelper.GetEnumAttribute<ValueRangeAttribute>(type);
            return attr.Max;
        }

        public static double MinValue(this SdoDataType type)
        {
            var attr = EnumHelper.GetEnumAttribute<ValueRangeAttribute>(type);
            return attr.Min;
        }
    }
}
