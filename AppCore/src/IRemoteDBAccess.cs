/*
 * Copies a named remote database to a local path and reads its nullable timestamp.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IRemoteDBAccess
	{
        Task ReadDatabase(string remoteDBName, string localDBPath);
        Task<long?> GetDatabaseTimestamp(string name);
		string Host { get; }
	}
}
