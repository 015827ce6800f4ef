/*
 * Top-level functions; None is value 0 and therefore the default.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum MainFuntion {
		None,
		ProjectConfig,
		ExportSettings,
		StartPage,
	}
}
