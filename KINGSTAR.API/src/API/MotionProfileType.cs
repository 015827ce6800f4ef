/*
 * Two profile unit kinds; zero, the default, is UnitPerSecond.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MotionProfileType
    {
        UnitPerSecond = 0,
        DelayInSecond = 1
    }
}
