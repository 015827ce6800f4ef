/*
 * Lists Directory plus Boolean and the primitive numeric types as enum values.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public enum DataType
    {
        Directory,

        Boolean,
        Single,
        Double,
        Byte,
        SByte,
        Int16,
        Int32,
        Int64,
        UInt16,
        UInt32,
        UInt64
    }
}
