/*
 * Which value an update targets: the actual value, the config input, or both.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum UpdateTarget {
		ActualValue,
		ConfigInput,
		ConfigInputAndActual,
	}
}
