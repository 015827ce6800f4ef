/*
 * Names the two cam interpolation kinds; zero matches no member.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_CamInterpolationType
    {
        camLinear = 1,
        camPoly5 = 2
    }
}
