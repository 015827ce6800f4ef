/*
 * Lists refactoring outcomes with explicit codes 0 to 4, each annotated with its matching constant
 * name.
 */
namespace KsTuning.RennoTo
{
	public enum RefactoringResult
	{
		GenericOperationFailed = 0,  //UI_STP_RESULT_OPERATION_FAILED
		NoOccurrencesFound = 1,  //UI_STP_RESULT_NO_OCCURRENCES_FOUND
		OperationSucceeded = 2,  //UI_STP_RESULT_OPERATION_CORRECT
		ProjectWasNotSaved = 3,  //UI_STP_RESULT_PROJ_NOT_UPDATED
		InvalidObjectSpecified = 4,  //UI_STP_RESULT_INVALID_OBJECT
	}
}
