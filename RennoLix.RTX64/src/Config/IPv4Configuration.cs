/*
 * Holds one address and netmask pair of a network interface and applies each change to that
 * interface before storing it.
 */
namespace RennoLix.RTX64.Config
{
	/// <summary>
	/// One IPv4 address and netmask of a network interface; setting either changes the interface.
	/// </summary>
	public class IPv4Configuration : IConfigIPv4Configuration
	{
		private readonly NetworkInterface _networkInterface;
		private string _ipv4Address;
		private string _netmask;

		internal IPv4Configuration(NetworkInterface networkInterface, string ipv4Address, string netmask)
		{
			_networkInterface = networkInterface;
			_ipv4Address = ipv4Address;
			_netmask = netmask;
		}

		public string IPv4Address
		{
			get { return _ipv4Address; }
			set
			{
				// The interface gets the old address, the new address and the current netmask. The
				// field changes only after that call returns, so if the call throws, the stored
				// address stays as it was.
				_networkInterface.ModifyIPConfiguration(_ipv4Address, value, _netmask);
				_ipv4Address = value;
			}
		}

		public string Netmask
		{
			get { return _netmask; }
			set
			{
				// The current address is passed as both the old and the new one, so only the
				// netmask changes.
				_networkInterface.ModifyIPConfiguration(_ipv4Address, _ipv4Address, value);
				_netmask = value;
			}
		}
	}
}
