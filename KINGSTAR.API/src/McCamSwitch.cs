/*
 * Settings for one cam switch: track number, first and last on positions, axis direction, switch
 * mode and duration.
 */
namespace RennoLix.KINGSTAR
{
    public class McCamSwitch
    {
        public int TrackNumber { get; set; }

        public double FirstOnPosition { get; set; }

        public double LastOnPosition { get; set; }

        public int AxisDirection { get; set; }

        public int CamSwitchMode { get; set; }

        public double Duration { get; set; }
    }
}
