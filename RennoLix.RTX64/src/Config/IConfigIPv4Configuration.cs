/*
 * Declares one settable IPv4 address and netmask pair, both held as strings.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigIPv4Configuration
	{
		string IPv4Address { get; set; }
		string Netmask { get; set; }
	}
}
