/*
 * Shows a connection dialog over an owner window and returns a bool; an optional async callback
 * and its description can be supplied.
 */
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IOpcUaConnectionDialogService
	{
		bool ShowOpcUaConnectionDialog(IWindow ownerWindow, RuntimeConnectionInfo runtimeConnectionInfo, Func<Task> onControllerConnected = null, string onConnectedTaskDesc = null);
	}
}
