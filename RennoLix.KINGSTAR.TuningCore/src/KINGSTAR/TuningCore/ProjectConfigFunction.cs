/*
 * Project configuration sections; None is value 0 and therefore the default.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum ProjectConfigFunction {
		None,
		ConnectionSettings,
		Devices,
		Cam,
	}
}
