/*
 * Four cam start modes numbered 1 to 4; zero matches none.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_CamStartMode
    {
        camAbsolute = 1,
        camRelative = 2,
        camRampDistance = 3,
        camRampTime = 4
    }
}
