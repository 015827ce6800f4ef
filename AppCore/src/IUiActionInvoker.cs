/*
 * Fire-and-forget UI callback invocation; unlike the dispatcher invoker, it returns nothing to
 * await.
 */
using System;
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IUiActionInvoker
	{
		void InvokeAsync(Action callback);
	}
}
