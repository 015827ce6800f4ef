/*
 * Shows a toast message for a duration that defaults to Short, which is 1500.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IToastMessageShower
	{
		void ShowToastMessage(string msg, MessageDuration time = MessageDuration.Short);
	}
}
