/*
 * Enumerates base data types by name and tags each numeric member with an attribute holding a
 * number and a NumberType. The number matches the width in names such as BIT3 (3), INT24 (24) and
 * LREAL (64). Array members use a separate element attribute, GUID a length attribute, and STRING
 * has no attribute.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public enum EsiBaseType
    {
        /// <summary>
        /// Only BOOL has an explicit value, so every later member is numbered in order: SINT is 16
        /// and STRING is 42, and inserting a member shifts every value after it.
        /// </summary>
        [NumericTypeInfoAttribute(1, NumberType.UnsignedInt)] BOOL = 0,
        [NumericTypeInfoAttribute(1, NumberType.UnsignedInt)] BOOLEAN,
        [NumericTypeInfoAttribute(8, NumberType.UnsignedInt)] BYTE,
        [NumericTypeInfoAttribute(16, NumberType.UnsignedInt)] WORD,
        [NumericTypeInfoAttribute(32, NumberType.UnsignedInt)] DWORD,

        [NumericTypeInfoAttribute(1, NumberType.UnsignedInt)] BIT1,
        [NumericTypeInfoAttribute(2, NumberType.UnsignedInt)] BIT2,
        [NumericTypeInfoAttribute(3, NumberType.UnsignedInt)] BIT3,
        [NumericTypeInfoAttribute(4, NumberType.UnsignedInt)] BIT4,
        [NumericTypeInfoAttribute(5, NumberType.UnsignedInt)] BIT5,
        [NumericTypeInfoAttribute(6, NumberType.UnsignedInt)] BIT6,
        [NumericTypeInfoAttribute(7, NumberType.UnsignedInt)] BIT7,
        /// <summary>
        /// BIT8 and BITARR8 carry the same attribute arguments as BYTE and USINT, yet each is a
        /// distinct enum value.
        /// </summary>
        [NumericTypeInfoAttribute(8, NumberType.UnsignedInt)] BIT8,
        [NumericTypeInfoAttribute(8, NumberType.UnsignedInt)] BITARR8,
        [NumericTypeInfoAttribute(16, NumberType.UnsignedInt)] BITARR16,
        [NumericTypeInfoAttribute(32, NumberType.UnsignedInt)] BITARR32,


        /// <summary>
        /// Signed widths step by 8 from 8 to 64, including 24, 40, 48 and 56, and the unsigned
        /// block below repeats this order.
        /// </summary>
        [NumericTypeInfoAttribute(8, NumberType.SignedInt)] SINT,
        [NumericTypeInfoAttribute(16, NumberType.SignedInt)] INT,
        [NumericTypeInfoAttribute(24, NumberType.SignedInt)] INT24,
        [NumericTypeInfoAttribute(32, NumberType.SignedInt)] DINT,
        [NumericTypeInfoAttribute(40, NumberType.SignedInt)] INT40,
        [NumericTypeInfoAttribute(48, NumberType.SignedInt)] INT48,
        [NumericTypeInfoAttribute(56, NumberType.SignedInt)] INT56,
        [NumericTypeInfoAttribute(64, NumberType.SignedInt)] LINT,

        [NumericTypeInfoAttribute(8, NumberType.UnsignedInt)] USINT,
        [NumericTypeInfoAttribute(16, NumberType.UnsignedInt)] UINT,
        [NumericTypeInfoAttribute(24, NumberType.UnsignedInt)] UINT24,
        [NumericTypeInfoAttribute(32, NumberType.UnsignedInt)] UDINT,
        [NumericTypeInfoAttribute(40, NumberType.UnsignedInt)] UINT40,
        [NumericTypeInfoAttribute(48, NumberType.UnsignedInt)] UINT48,
        [NumericTypeInfoAttribute(56, NumberType.UnsignedInt)] UINT56,
        [NumericTypeInfoAttribute(64, NumberType.UnsignedInt)] ULINT,

        [NumericTypeInfoAttribute(32, NumberType.Floating)] REAL,
        [NumericTypeInfoAttribute(64, NumberType.Floating)] LREAL,
        /// <summary>
        /// The array members are not in width order, and ARRAY_OF_BYTE and ARRAY_OF_USINT carry
        /// identical attribute arguments.
        /// </summary>
        [ArrayElementInfoAttribute(8, NumberType.UnsignedInt)] ARRAY_OF_BYTE,
        [ArrayElementInfoAttribute(16, NumberType.UnsignedInt)] ARRAY_OF_UINT,
        [ArrayElementInfoAttribute(16, NumberType.SignedInt)] ARRAY_OF_INT,
        [ArrayElementInfoAttribute(8, NumberType.SignedInt)] ARRAY_OF_SINT,
        [ArrayElementInfoAttribute(32, NumberType.SignedInt)] ARRAY_OF_DINT,
        [ArrayElementInfoAttribute(32, NumberType.UnsignedInt)] ARRAY_OF_UDINT,
        [ArrayElementInfoAttribute(8, NumberType.UnsignedInt)] ARRAY_OF_USINT,

        [TypeLength(128)]GUID,
        STRING
    }
}
