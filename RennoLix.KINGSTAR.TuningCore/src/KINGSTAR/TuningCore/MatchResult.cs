/*
 * Comparison outcome; Identical is value 0, so it is the default, not None.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public enum MatchResult
	{
		Identical,
		Different,
		None,
	}
}
