/*
 * Asynchronously gets a description for a module bit by module type, index and bit offset.
 */
using System.Threading.Tasks;

namespace KsTuning
{
	public interface ISwitchHelper
	{
		Task<string> GetDesc(ModuleType type, int index, int bitOffset);
	}
}
