/*
 * A contract to run a callback through a dispatcher, returning a Task that callers can await.
 */
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IDispatcherInvoker
	{
		Task InvokeAsync(Action callback);
	}
}
