using ESIBase;
using System.Linq;

namespace ESIImport
{
    /// <summary>
    /// Even if the enum's item name are based the D2D Data type name, the enum is in fact the Import application's data type options for pdo entry specifically. In other words,
    /// values shown here will never appear anywhere else in the Import application nor the real time application. Note that some types are not supported for import
    /// (-> For example, BIT32) and further it is difficult to support all types for import application from a very beginning as item has to option to be edited
    /// by the application user.
    /// </summary>
    public enum PdoEntryTypeOption
    {
        /// <summary>
        /// Each attribute gives the bit size and number kind, so BOOL is taken as one unsigned bit.
        /// </summary>
        [NumericTypeInfo(1, NumberType.UnsignedInt)]
        BOOL,
        [NumericTypeInfo(32, NumberType.Floating)]
        REAL,
        [NumericTypeInfo(64, NumberType.Floating)]
        LREAL,
        [NumericTypeInfo(8, NumberType.SignedInt)]
        SINT,
        [NumericTypeInfo(16, NumberType.SignedInt)]
        INT,
        /// <summary>
        /// INT24 and UINT24 take three bytes, which is not a size of any built-in integer type.
        /// </summary>
        [NumericTypeInfo(24, NumberType.SignedInt)]
        INT24,
        [NumericTypeInfo(32, NumberType.SignedInt)]
        DINT,
        [NumericTypeInfo(64, NumberType.SignedInt)]
        LINT,
        [NumericTypeInfo(8, NumberType.UnsignedInt)]
        USINT,
        [NumericTypeInfo(16, NumberType.UnsignedInt)]
        UINT,
        [NumericTypeInfo(24, NumberType.UnsignedInt)]
        UINT24,
        [NumericTypeInfo(32, NumberType.UnsignedInt)]
        UDINT,
        [NumericTypeInfo(64, NumberType.UnsignedInt)]
        ULINT,
        /// <summary>
        /// BIT, BIT1 and BOOL share the same one-bit unsigned size and differ only in name.
        /// </summary>
        [NumericTypeInfo(1, NumberType.UnsignedInt)]
        BIT,
        [NumericTypeInfo(1, NumberType.UnsignedInt)]
        BIT1,
        [NumericTypeInfo(8, NumberType.UnsignedInt)]
        BIT8,
        /// <summary>
        /// BITARR8 has the same size as USINT and BIT8; these bit-array options keep unsigned
        /// layouts of 8, 16 and 32 bits.
        /// </summary>
        [NumericTypeInfo(8, NumberType.UnsignedInt)]
        BITARR8,
        [NumericTypeInfo(16, NumberType.UnsignedInt)]
        BITARR16,
        [NumericTypeInfo(32, NumberType.UnsignedInt)]
        BITARR32,
        /// <summary>
        /// Other has size zero, so it has no fixed width and must not be used to compute bit
        /// lengths.
        /// </summary>
        [NumericTypeInfo(0, NumberType.SignedInt)]
        Other
    }
}
