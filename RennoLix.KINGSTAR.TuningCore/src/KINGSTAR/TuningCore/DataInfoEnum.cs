/*
 * ReadWrite (0x3) equals Read | Write, so a bitwise test for either flag succeeds on it.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public enum DatablockType
    {
        I,
        O,
        M
    };

    public enum DbElementType
    {
        X,
        B,
        W,
        D,
        L
    }

    public enum DbReadWriteMode
    {
        Read = 0x1,
        Write = 0x2,
        ReadWrite = 0x3,
    }
}
