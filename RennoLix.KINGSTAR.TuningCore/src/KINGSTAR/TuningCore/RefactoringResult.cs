/*
 * Refactoring outcomes; GenericOperationFailed is value 0, so a default-initialized result equals
 * it.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum RefactoringResult {
		GenericOperationFailed,
		NoOccurrencesFound,
		OperationSucceeded,
		ProjectWasNotSaved,
		InvalidObjectSpecified
	}
}
