/*
 * Eleven data type codes for logged values, numbered 1 to 11; zero matches no member.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_LogDataType
    {
        logBool = 1,
        logByte = 2,
        logSInt = 3,
        logWord = 4,
        logInt = 5,
        logDWord = 6,
        logDInt = 7,
        logFloat = 8,
        logLWord = 9,
        logLInt = 10,
        logDouble = 11
    }
}
