/*
 * Three-way result of comparing two lengths: same, shorter or longer.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum LengthCompareResult {
		Same,
		Shorter,
		Longer
	}
}
