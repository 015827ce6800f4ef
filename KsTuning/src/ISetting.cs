/*
 * Defines a setting as a typed text input plus a config value. A separate state view exposes the
 * setting's name, its difference and input-error flags, a diff tooltip and a config-changed event.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.ComponentModel;

namespace KsTuning
{
	public interface ISetting<T> : ITextInputSource<T>, INotifyPropertyChanged
		where T : IEquatable<T>
	{
		T ConfigValue { get; set; }
	}

	public interface ISettingState : INotifyPropertyChanged
	{
		event SettingConfigChangedEventHandler ConfigChanged;
		string Name { get; }
		bool IsDiff { get; }
		bool HasInputErrors { get; }
		bool IsDiffOrError { get; }
		string DiffTooltip { get; }
		void RevertErrorInput();
	}

	public delegate void SettingConfigChangedEventHandler(object sender, SettingConfigChangedEventArgs e);
}
