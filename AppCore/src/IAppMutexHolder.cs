/*
 * A contract with one method that acquires a mutex, or shows an existing window and exits.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public interface IAppMutexHolder
	{
		void AcquireMutexOrShowExistingWindowAndExit();
	}
}
