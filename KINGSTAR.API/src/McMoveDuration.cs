/*
 * Result record of acceleration, deceleration and total duration times; only this assembly can set
 * them.
 */
namespace RennoLix.KINGSTAR
{
    public class McMoveDuration
    {
        public double AccelerationTime { get; internal set; }

        public double DecelerationTime { get; internal set; }

        public double Duration { get; internal set; }
    }
}
