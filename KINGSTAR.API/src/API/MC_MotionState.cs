/*
 * Three motion phases; the default value zero is mcConstantVelocity.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_MotionState
    {
        mcConstantVelocity = 0,
        mcAccelerating = 1,
        mcDecelerating = 2
    }
}
