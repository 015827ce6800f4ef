/*
 * Three synchronization modes numbered 0 to 2; default value is mcShortest.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_SyncMode
    {
        mcShortest = 0,
        mcCatchUp = 1,
        mcSlowDown = 2
    }
}
