/*
 * Starts a PLC asynchronously with a string result, exposing an IsStarting flag.
 */
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IPlcStarter
	{
		bool IsStarting { get; }
		Task<string> Start(Func<bool> checkIfPlcExists, Action onStartingChanged = null);
	}
}
