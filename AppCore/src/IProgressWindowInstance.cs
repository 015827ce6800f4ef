/*
 * A handle to a shown progress window that updates its message and percentage and is disposable.
 */
using System;
namespace RennoLix.KINGSTAR.AppCore
{
    public interface IProgressWindowInstance : IDisposable
	{
		void SetMessage(string message);
		void SetPercentage(int percentage);
	}
}
