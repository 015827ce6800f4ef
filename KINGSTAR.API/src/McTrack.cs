/*
 * Holds on and off compensation values and a hysteresis value for a track.
 */
namespace RennoLix.KINGSTAR
{
    public class McTrack
    {
        public double OnCompensation { get; set; }

        public double OffCompensation { get; set; }

        public double Hysteresis { get; set; }
    }
}
