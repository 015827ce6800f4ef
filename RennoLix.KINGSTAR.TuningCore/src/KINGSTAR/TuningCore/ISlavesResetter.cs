/*
 * Contract for clearing axes, I/O modules or both, or resetting from online modules.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlavesResetter
	{
		void ResetByOnlineModules();
		void Clear();
		void ClearAxes();
		void ClearIoModules();
	}
}
