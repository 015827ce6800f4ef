/*
 * Declares the entry point for network setup. It exposes the NAL and TCP/IP stack objects and
 * creates, finds, lists and deletes network interfaces by name. The three CreateNetworkInterface
 * overloads share the same trailing optional settings and differ only in how addresses are given:
 * one IPv4 address and netmask string, an array of address-netmask pairs, or that array plus a
 * required speed and duplex setting. Verbose is a settable flag with its own reset method.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigNetwork
	{
		NAL NALStack { get; }
		TCPIP TCPIPStack { get; }
		IConfigNetworkInterface CreateNetworkInterface(string name, string driver, bool supportTCPIP, string ipv4Address, string netmask, string deviceInstanceID = "", uint receiveIdealProcessor = 0, uint interruptIdealProcessor = 0, bool linkStatus = true, 
			string gateway = "0.0.0.0", string pciBusLocation = "0;0;0", uint interruptPriority = 64, uint mtu = 1500, string ipv6Address = "Auto",
			uint ipv6Prefix = 64, uint receivePriority = 63, NetworkInterface.InterruptType interrupt = NetworkInterface.InterruptType.MSIX, uint numReceiveBuffers = 256, uint numTransmitBuffers = 256,
			uint maxPacketSize= 1514, uint defaultReceiveQueue=0, uint numberOfReceiveQueues=1, uint numberOfTransmitQueues=1, uint transmitCompletePriority=62, uint transmitCompleteIdealProc=0);
		/// <summary>
		/// Takes any number of IPv4 address and netmask pairs in place of the single address
		/// strings. Every optional parameter and default matches the first overload.
		/// </summary>
		IConfigNetworkInterface CreateNetworkInterface(string name, string driver, bool supportTCPIP, IPv4AddressNetMaskPair[] IPConfigurations, string deviceInstanceID = "", uint receiveIdealProcessor = 0,
			uint interruptIdealProcessor = 0, bool linkStatus = true, string gateway = "0.0.0.0", string pciBusLocation = "0;0;0", uint interruptPriority = 64, uint mtu = 1500, string ipv6Address = "Auto",
			uint ipv6Prefix = 64, uint receivePriority = 63, NetworkInterface.InterruptType interrupt = NetworkInterface.InterruptType.MSIX, uint numReceiveBuffers = 256, uint numTransmitBuffers = 256,
			uint maxPacketSize = 1514, uint defaultReceiveQueue = 0, uint numberOfReceiveQueues = 1, uint numberOfTransmitQueues = 1, uint transmitCompletePriority = 62, uint transmitCompleteIdealProc = 0);
		/// <summary>
		/// Same as the array overload, but speedDuplex has no default and comes before
		/// deviceInstanceID, so every call must pass it.
		/// </summary>
		IConfigNetworkInterface CreateNetworkInterface(string name, string driver, bool supportTCPIP, IPv4AddressNetMaskPair[] IPConfigurations, NetworkInterface.SpeedDuplexType speedDuplex, string deviceInstanceID = "", uint receiveIdealProcessor = 0,
			uint interruptIdealProcessor = 0, bool linkStatus = true, string gateway = "0.0.0.0", string pciBusLocation = "0;0;0", uint interruptPriority = 64, uint mtu = 1500, string ipv6Address = "Auto",
			uint ipv6Prefix = 64, uint receivePriority = 63, NetworkInterface.InterruptType interrupt = NetworkInterface.InterruptType.MSIX, uint numReceiveBuffers = 256, uint numTransmitBuffers = 256,
			uint maxPacketSize = 1514, uint defaultReceiveQueue = 0, uint numberOfReceiveQueues = 1, uint numberOfTransmitQueues = 1, uint transmitCompletePriority = 62, uint transmitCompleteIdealProc = 0);
		void DeleteNetworkInterface(string name);
		IConfigNetworkInterface GetNetworkInterfaceByName(string name);
		IConfigNetworkInterface[] GetAllNetworkInterfaces();
		bool Verbose { get; set; }
		void ResetVerbose();
	}
}
