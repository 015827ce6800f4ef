namespace RennoLix.KINGSTAR.API
{
    /// This parameter specifies the motion direction
    public enum MC_Direction
    {
        /// The axis moves in the positive direction
        mcPositiveDirection = 0,
        /// The axis moves in the direction with the shortest distance to travel. This is valid only
        /// in modulo when distance is distance/2
        mcShortestWay = 1,
        /// The axis moves in the negative direction. Cannot be used with mcEverySetpointMode == 0.
        mcNegativeDirection = 2,
        /// The axis continues in it's current direction. Cannot be used with mcEverySetpointMode == 0.
        mcCurrentDirection = 3
    }
}
