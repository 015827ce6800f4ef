/*
 * Selects none, the minimum, the maximum, or both limits for inclusion.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public enum IncludeLimit
	{
		None,
		Min,
		Max,
		MinAndMax
	}
}
