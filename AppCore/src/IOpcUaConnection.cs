/*
 * A contract for an OPC UA link to a controller and to a subsystem runtime instance, each
 * connected with a user role and password. It exposes separate disconnects, connection flags for
 * local and remote runtimes, the connected host, the subsystem client, API and controller objects,
 * and an event raised without arguments. Property changes are observable.
 */
using System;
using System.Threading.Tasks;
using OpcUa = RennoLix.KINGSTAR.OpcUa;
namespace RennoLix.KINGSTAR.AppCore
{
	public interface IOpcUaConnection : System.ComponentModel.INotifyPropertyChanged
	{
		Task<string> ConnectToController(string serverUrl, OpcUa.UserRole user, string user_pasword, int runtimeInstanceToCheckExistance);

		Task ConnectToKsSubsystem(string serverUrl, int runtimeInstance, OpcUa.UserRole user, string user_pasword);
		void Disconnect();
		void DisconnectController();

		bool IsConnected { get; }
		bool IsLocalRuntimeConnected { get; }
		bool IsRemoteRuntimeConnected { get; }
		string ConnectedHost { get; }

		ISubsystemOpcUaClient SubsystemClient { get; }
		OpcUa.Api.Api Api { get; }
		OpcUa.Management.Controller Controller { get; }

		event Action OnDisconnectedUnexpectedly;
	}
}
