/*
 * Touch probe trigger settings; a default instance has all flags false and all numbers zero.
 */
namespace RennoLix.KINGSTAR.API
{
    public struct MC_ProbeTrigger
    {
        public int TouchProbeID;
        public bool Software;
        public bool Edge;
        public bool IndexPulse;
        public bool Axis;
        public int Index;
        public int Offset;
    }
}
