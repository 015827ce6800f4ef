/*
 * Read-only cam status for callers, since only this assembly can set it: sync and end-of-profile
 * flags, a repetition count, the current row index, and the slave target, minimum and maximum
 * positions.
 */
namespace RennoLix.KINGSTAR
{
    public class McCamInfo
    {
        public bool InSync { get; internal set; }

        public bool EndOfProfile { get; internal set; }

        public int RepetitionCount { get; internal set; }

        public int RowIndex { get; internal set; }

        public double SlaveTargetPosition { get; internal set; }

        public double MinimumSlavePosition { get; internal set; }

        public double MaximumSlavePosition { get; internal set; }
    }
}
