namespace RennoLix.KINGSTAR.API
{
    /// These enumerations specify the Buffer Mode which defines how a new motion function
    /// transitions from a previous motion function. Multiple MC functions can be buffered at a
    /// time in the buffer queue of an axis. The number of buffered Motion Functions depends on
    /// the remaining space in the command buffer, which has a size of 100. If the command
    /// buffer is full, an error is returned. On slave axes it is the same with only the
    /// mcAborting and mcBuffered mode allowed. Commanding a slave axis while the master axis is
    /// online, is not allowed.
    public enum MC_BufferMode
    {
        /// The new command will abort any motion command that is currently executing or
        /// that exists in the motion command queue, and will execute immediately. This mode
        /// can only be used with MC_MoveXXXXX commands and MC_Error.
        mcAborting = 0,
        /// The new command will not be executed until the previous command has
        /// completed, and then the new command will be executed. This mode applies
        /// to all Motion control functions except Reset and Halt.
        mcBuffered = 1,
        /// For MC_MoveVelocity, MC_MoveAbsolute, and MC_MoveRelative. Upon the move,
        /// the axis will be decelerated from the current velocity to the new move
        /// velocity, so that the two profiles blend together and there's no hard
        /// transition. This value is not supported with icPCI-78E34 cards installed!
        mcBlendingLow = 2,
        /// For MC_MoveVelocity, MC_MoveAbsolute, and MC_MoveRelative. Upon the move,
        /// the axis will continue decelerating down to the End Velocity specified for the
        /// previous move, and then will begin accelerating from that End Velocity until
        /// the new Velocity is reached. This value is not supported with icPCI-78E34
        /// cards installed!
        mcBlendingPrevious = 3,
        /// For MC_MoveVelocity, MC_MoveAbsolute, and MC_MoveRelative.
        /// After finishing the preceding motion command, the block will accelerate to the
        /// End Velocity specified for the move before switching to the new move profile.
        [BackwardCompatibleSince(2010,4,29,5126)]
        mcBlendingNext = 4,
        /// For MC_MoveVelocity, MC_MoveAbsolute, and MC_MoveRelative. Upon the move,
        /// the axis will be decelerated from the current velocity to the new move
        /// velocity, so that the two profiles blend together and there's no hard
        /// transition. This value is not supported with icPCI-78E34 cards installed!
        mcBlendingHigh = 5,
        /// A new motion command will superimpose the phase from the previous command and replace
        /// it. The behavior is similar to MC_SetPosition, by superimposing the position change
        /// originated by the new motion command and finishing it at the designated velocity with
        /// corresponding profile parameters. This mode applies only to MC_MoveAbsolute,
        /// MC_MoveRelative and MC_MoveVelocity motion commands. Other usages will return an error.
        [BackwardCompatibleSince(2020, 4, 12, 5795)]
        mcCancel = 6
    }
}
