/*
 * Three circular-move modes numbered 0 to 2; default is mcBorder.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_CircMode
    {
        mcBorder = 0,
        mcCenter = 1,
        mcRadius = 2
    }
}
