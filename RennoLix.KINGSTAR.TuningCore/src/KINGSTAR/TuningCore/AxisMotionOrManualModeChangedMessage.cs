/*
 * Immutable message holding one axis model reference, fixed when the message is constructed.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisMotionOrManualModeChangedMessage
    {
        public AxisMotionOrManualModeChangedMessage(IAxisModel axis)
        {
            Axis = axis ;
        }

        public IAxisModel Axis { get; }
    }
}
