/*
 * Declares the settable configuration of one network interface, together with the IPv4 addresses
 * and filter drivers attached to it. Address entries are added, changed and removed by their
 * current IPv4 string, and filters are created, found and deleted by driver name.
 * IPv4Configurations and GetAllNetworkFilters return the current sets as arrays.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigNetworkInterface
	{
		IConfigNetworkFilter CreateNetworkFilter(string driverName, bool filterEnabled, uint order);
		void AddIPConfiguration(string ipv4Address, string netmask);
		void DeleteIPConfiguration(string ipv4Address);
		/// <summary>
		/// The first argument picks the existing entry by its current address; the other two give
		/// that entry's new address and netmask.
		/// </summary>
		void ModifyIPConfiguration(string ipv4Address, string modifiedIPv4Address, string modifiedNetmask);
		void DeleteNetworkFilter(string driverName);
		IConfigNetworkFilter GetNetworkFilterByDriver(string driverName);
		IConfigNetworkFilter[] GetAllNetworkFilters();
		IConfigIPv4Configuration[] IPv4Configurations { get; }
		string FriendlyName { get; set; }
		string Driver { get; set; }
		string Ipv4Address { get; set; }
		string Netmask { get; set; }
		bool Enabled { get; set; }
		bool LinkStatus { get; set; }
		NetworkInterface.SpeedDuplexType SpeedDuplex { get; set; }
		uint ReceiveIdealProcessor { get; set; }
		uint InterruptIdealProcessor { get; set; }
		string Gateway { get; set; }
		string PciBusLocation { get; set; }
		uint InterruptPriority { get; set; }
		uint Mtu { get; set; }
		string Ipv6Address { get; set; }
		uint Ipv6Prefix { get; set; }
		uint ReceivePriority { get; set; }
		NetworkInterface.InterruptType Interrupt { get; set; }
		uint NumReceiveBuffers { get; set; }
		uint NumTransmitBuffers { get; set; }
		string DeviceInstanceID { get; set; }
		uint MaxPacketSize { get; set; }
		uint TransmitCompletePriority { get; set; }
		uint TransmitCompleteIdealProcessor { get; set; }
		uint NumberReceiveQueues { get; set; }
		uint NumberTransmitQueues { get; set; }
		uint DefaultReceiveQueue { get; set; }
		bool SupportTCPIP { get; set; }
	}
}
