/*
 * A text input source that also carries a settable configuration value of the same type.
 */
using System;
namespace RennoLix.KINGSTAR.AppCore
{
    public interface ISetting<T> : ITextInputSource<T> where T : IEquatable<T>
	{
		T ConfigValue { get; set; }
	}
}
