/*
 * Four ShowDialogue overloads, from a plain message up to custom button captions, a sub-message
 * and positive-button focus, all returning a MessageBoxResult.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IKMessageBoxService
	{
		MessageBoxResult ShowDialogue(string message);
		MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons);
		MessageBoxResult ShowDialogue(string message, string subMessage);
		MessageBoxResult ShowDialogue(string message, MessageBoxButton buttons, string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = false, string subMessage = null);
	}
}
