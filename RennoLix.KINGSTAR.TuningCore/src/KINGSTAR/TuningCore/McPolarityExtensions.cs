/*
 * Maps a polarity to the torque reverse flag: only negative polarity reverses torque.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class McPolarityExtensions
    {
        public static bool GetTorqueReverse(this McPolarity polarity)
        {
            return polarity == McPolarity.mcNegative;
        }
    }
}
