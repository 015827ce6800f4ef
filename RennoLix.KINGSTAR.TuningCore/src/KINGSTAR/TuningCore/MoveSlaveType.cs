/*
 * Two-way choice, Found or Saved; Found is the zero default.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum MoveSlaveType {
		Found,
		Saved
	}
}
