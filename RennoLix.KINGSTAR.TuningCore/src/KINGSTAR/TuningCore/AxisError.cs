using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The motion error codes an axis reports that the axis summary names; any other code is the
    /// drive vendor's own.
    /// </summary>
    public enum AxisError : ushort
    {
        None = (ushort)KsError.errNoError,
        CommunicationError = (ushort)KsError.errLinkDisconnected,
        PositionLagError = (ushort)KsError.errFollowingError,
        Jump = (ushort)KsError.errCommandJump
    }
}
