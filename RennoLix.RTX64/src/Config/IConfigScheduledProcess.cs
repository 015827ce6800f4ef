/*
 * Declares one scheduled process: file, parameters, memory sizes, ideal processor, affinity mask
 * and read-only process ID, with methods to delete it or reorder it.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigScheduledProcess
	{
		string FileName { get; set; }
		string Parameters { get; set; }
		uint MSpaceInitialSize { get; set; }
		uint MSpaceExpandSize { get; set; }
		uint IdealProcessor { get; set; }
		ulong AffinityMask { get; set; }
		uint ProcessID { get; }
		void Delete();
		void SetNewOrder(int order);
	}
}
