/*
 * A setting state with a settable text input and a read-only input error.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public interface ITextSetting : ISettingState
	{
		string TextInput { get; set; }
		string TextInputError { get; }
	}
}
