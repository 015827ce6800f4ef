/*
 * A network status contract: NAL and TCP/IP stack running checks, a NAL restart flag, all network
 * interfaces and the internal network.
 */
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IRtNetwork
	{
		bool GetIsNalStarted();
		bool GetIsTcpipStackStarted();
		bool IsNalRestartNeeded { get; }
		IConfigNetworkInterface[] GetAllNetworkInterfaces();
		Network InternalNetwork { get; }
	}
}
