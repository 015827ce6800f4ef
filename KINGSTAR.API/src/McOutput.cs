/*
 * Identifies an output by an Axis flag, an index and an offset.
 */
namespace RennoLix.KINGSTAR
{
    public class McOutput
    {
        public bool Axis { get; set; }

        public int Index { get; set; }

        public int Offset { get; set; }
    }
}
