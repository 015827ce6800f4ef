/*
 * Validation severity; Error is value 0 and therefore the default.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public enum ValidationErrorType
	{
		Error,
		Warning,
	}
}
