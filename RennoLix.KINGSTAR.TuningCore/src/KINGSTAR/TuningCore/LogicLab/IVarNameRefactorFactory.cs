/*
 * Creates a VarNameRefactorBase from either a module config or a cam profile.
 */
namespace RennoLix.KINGSTAR.TuningCore.LogicLab {
	public interface IVarNameRefactorFactory {
		VarNameRefactorBase Create(IModuleConfig moduleConfig);
		VarNameRefactorBase Create(ICamProfile camProfile);
	}
}
