/*
 * A setting state contract: name, input-error and diff flags, a diff tooltip, reverting text
 * input, and a ConfigChanged event with its delegate type.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public delegate void SettingConfigChangedEventHandler(
		object sender,
		SettingConfigChangedEventArgs e);

	public interface ISettingState : IDiffState
	{
		string Name { get; }
		bool HasInputErrors { get; }

		bool IsDiffOrError { get; }
		string DiffTooltip { get; }

		bool IsErrorInputRevertable { get; }

		void RevertTextInput();

		event SettingConfigChangedEventHandler ConfigChanged;
	}
}
