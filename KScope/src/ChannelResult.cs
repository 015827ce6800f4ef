using RennoLix.KINGSTAR.Base;

namespace KScope
{
    /// <summary>
    /// The samples read back for one logged channel, one value a cycle.
    /// </summary>
    public class ChannelResult
    {
        public ChannelResult(KsLogChannel channel, double[] points)
        {
            Channel = channel;
            Points = points;
        }

        public KsLogChannel Channel { get; }

        public double[] Points { get; }
    }
}
