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
        [NumericTypeInfo(1, NumberType.Unsigned)]
        BOOL,
        [NumericTypeInfo(32, NumberType.Floating)]
        REAL,
        [NumericTypeInfo(64, NumberType.Floating)]
        LREAL,
        [NumericTypeInfo(8, NumberType.Signed)]
        SINT,
        [NumericTypeInfo(16, NumberType.Signed)]
        INT,
        /// <summary>
        /// INT24 and UINT24 take three bytes, which is not a size of any built-in integer type.
        /// </summary>
        [NumericTypeInfo(24, NumberType.Signed)]
        INT24,
        [NumericTypeInfo(32, NumberType.Signed)]
        DINT,
        [NumericTypeInfo(64, NumberType.Signed)]
        LINT,
        [NumericTypeInfo(8, NumberType.Unsigned)]
        USINT,
        [NumericTypeInfo(16, NumberType.Unsigned)]
        UINT,
        [NumericTypeInfo(24, NumberType.Unsigned)]
        UINT24,
        [NumericTypeInfo(32, NumberType.Unsigned)]
        UDINT,
        [NumericTypeInfo(64, NumberType.Unsigned)]
        ULINT,
        /// <summary>
        /// BIT, BIT1 and BOOL share the same one-bit unsigned size and differ only in name.
        /// </summary>
        [NumericTypeInfo(1, NumberType.Unsigned)]
        BIT,
        [NumericTypeInfo(1, NumberType.Unsigned)]
        BIT1,
        [NumericTypeInfo(8, NumberType.Unsigned)]
        BIT8,
        /// <summary>
        /// BITARR8 has the same size as USINT and BIT8; these bit-array options keep unsigned
        /// layouts of 8, 16 and 32 bits.
        /// </summary>
        [NumericTypeInfo(8, NumberType.Unsigned)]
        BITARR8,
        [NumericTypeInfo(16, NumberType.Unsigned)]
        BITARR16,
        [NumericTypeInfo(32, NumberType.Unsigned)]
        BITARR32,
        /// <summary>
        /// Other has size zero, so it has no fixed width and must not be used to compute bit
        /// lengths.
        /// </summary>
        [NumericTypeInfo(0, NumberType.Signed)]
        Other
    }
}
