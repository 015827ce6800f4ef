/*
 * Text-backed input: the raw string, its parsed value as a KNullable, and an error string; changes
 * are observable.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	using MvvmValidation;
	using System;
	using System.ComponentModel;
	using System.Windows.Controls;

	public interface ITextInputSource<T> : INotifyPropertyChanged where T : IEquatable<T>
	{
		string TextInput { get; set; }
		KNullable<T> TextInputValue { get; }
		string TextInputError { get; }
	}
}
