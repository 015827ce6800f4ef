/*
 * Pairs a saved slave with a found slave at an index.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IPair
    {
        int Index { get; }
        PairSlave Saved { get; }
        PairSlave Found { get; }
    }
}
