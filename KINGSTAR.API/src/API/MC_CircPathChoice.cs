/*
 * Picks between two path choices; the default value zero is mcShortPath.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_CircPathChoice
    {
        mcShortPath = 0,
        mcLongPath = 1
    }
}
