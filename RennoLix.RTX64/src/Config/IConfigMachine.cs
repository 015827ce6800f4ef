/*
 * Declares read-only host facts: host name, physical memory size and logical core count.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigMachine
	{
		string Hostname { get; }
		ulong PhysicalMemory { get; }
		uint NumberLogicalCores { get; }
	}
}
