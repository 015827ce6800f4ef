/*
 * Lists the four arithmetic operations a converter can choose between.
 */
namespace KsTuning.Conveters
{
	public enum MathOperation
	{
		Add,
		Subtract,
		Multiply,
		Divide
	}
}
