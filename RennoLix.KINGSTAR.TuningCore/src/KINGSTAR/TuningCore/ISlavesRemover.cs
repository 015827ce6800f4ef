/*
 * Contract for deleting a given axis or I/O module entry.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlavesRemover
	{
		void DeleteAxis(AxisCamp axis);

		void DeleteIO(IoCamp io);
	}
}
