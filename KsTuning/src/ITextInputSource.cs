/*
 * Pairs raw text input with its typed value, held as KNullable<T>, and an error string.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.ComponentModel;

namespace KsTuning
{
	public interface ITextInputSource<T> : INotifyPropertyChanged
		where T : IEquatable<T>
	{
		string TextInput { get; set; }
		KNullable<T> TextInputValue { get; }
		string TextInputError { get; }
	}
}
