/*
 * Touch-probe trigger settings: a probe id, Software, Edge, IndexPulse and AxisSwitch flags, plus
 * an index and an offset.
 */
namespace RennoLix.KINGSTAR
{
    public class McProbeTrigger
    {
        public int TouchProbeId { get; set; }

        public bool Software { get; set; }

        public bool Edge { get; set; }

        public bool IndexPulse { get; set; }

        public bool AxisSwitch { get; set; }

        public int Index { get; set; }

        public int Offset { get; set; }
    }
}
