namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Values 1 and 2 are unused; numbering jumps from mcNone to 3, so keep the existing numbers.
    /// </summary>
    public enum MC_TransitionMode
    {
        mcNone = 0,
        /// This transition mode can be used in combination with all path primitive segments. The end
        /// position of the old movement is linked in a user defined fashion to the starting point
        /// of the new movement. The transition is completed when the old part of the curve has
        /// reached the transition position set by "CornerDistance".
        mcCornerDistance = 3,
        /// This transaction mode is valid for linear segments only, not for spline- or circular
        /// segments. The "Max.Corner Deviation" defines the maximum radius of the rounding
        /// arc, which inserts the gap between end point of one segment and the start point of
        /// the next.
        mcMaxCornerDeviation = 4
    }
}
