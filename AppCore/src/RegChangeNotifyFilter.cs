/*
 * Combinable bit flags with power-of-two values; for example, Key | Value equals 5.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    [Flags]
	public enum RegChangeNotifyFilter
	{
		Key = 1,
		Attribute = 2,
		Value = 4,
		Security = 8
	}
}
