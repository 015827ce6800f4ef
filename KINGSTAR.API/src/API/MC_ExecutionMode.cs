/*
 * Two execution modes; the default value zero means mcImmediately.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_ExecutionMode
    {
        mcImmediately = 0,
        mcQueued = 1
    }
}
