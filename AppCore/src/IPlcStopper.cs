/*
 * Stops a PLC asynchronously with a string result, exposing an IsStopping flag.
 */
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IPlcStopper
	{
		bool IsStopping { get; }
		Task<string> Stop(Func<bool> checkIfPlcExists, Action onStoppingChanged = null);
	}
}
