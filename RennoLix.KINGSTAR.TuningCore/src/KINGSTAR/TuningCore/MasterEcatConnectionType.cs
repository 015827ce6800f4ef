/*
 * Connection modes; RequestStateToOp is value 0, so it is the default, not None.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum MasterEcatConnectionType {
		RequestStateToOp,
		StartEtherCAT,
		None
	}
}
