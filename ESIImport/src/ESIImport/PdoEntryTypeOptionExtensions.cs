/*
 * Reads a type option's bit length from its NumericTypeInfo attribute, or gives null when no
 * attribute is found.
 */
using ESIBase ;
using RennoLix.KINGSTAR.AppCore ;

namespace ESIImport
{
    public static class PdoEntryTypeOptionExtensions
    {
        public static int? GetBitLength(this PdoEntryTypeOption type) => EnumHelper.GetEnumAttribute<NumericTypeInfoAttribute>(type)?.BitLength;
    }
}
