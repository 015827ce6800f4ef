/*
 * The four basic arithmetic operations as enum values, Add through Divide.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public enum MathOperation { Add, Subtract, Multiply, Divide };
}
