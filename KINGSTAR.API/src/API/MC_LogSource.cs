/*
 * Four log source kinds numbered 1 to 4; zero matches none.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_LogSource
    {
        logAxis = 1,
        logGroup = 2,
        logInput = 3,
        logOutput = 4
    }
}
