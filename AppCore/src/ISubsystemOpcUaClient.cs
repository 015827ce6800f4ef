/*
 * An OPC UA client contract for a subsystem: connect, disconnect, connection and initialisation
 * flags, and a settable operation timeout.
 */
using System.Threading.Tasks;
using OpcUa = RennoLix.KINGSTAR.OpcUa;
namespace RennoLix.KINGSTAR.AppCore
{
	public interface ISubsystemOpcUaClient : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Port and path have defaults, so callers may pass only the URL, role and password.
		/// </summary>
		Task Connect(string serverUrl, OpcUa.UserRole user, string user_pasword, int port = 62567, string path = "RennoLix/KINGSTAR/OpcUa/Server");
		void Disconnect();
		bool Connected { get; }
		bool Initialized { get; }
		int OperationTimeout { get; set; }
	}
}
