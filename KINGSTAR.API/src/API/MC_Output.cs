/*
 * Value type locating an output by an Axis flag, Index and Offset.
 */
namespace RennoLix.KINGSTAR.API
{
    public struct MC_Output
    {
        public bool Axis;
        public int Index;
        public int Offset;
    }
}
