/*
 * Keeps device databases fetched from the connected runtime in folders named by database kind and
 * remote timestamp. Finding a cached copy and fetching a new one both end in Use. Use records the
 * use with the usage recorder and then deletes folders of that kind the recorder no longer wants
 * kept. GetLastUsedRuntimeDBs reads those records back to pick the newest folder of each kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The device databases fetched from runtimes, cached locally as
    /// &lt;esidbDir&gt;/&lt;database name&gt;/&lt;remote timestamp&gt;/Database.esidb. At most
    /// maxIZDBCacheCount (maxUserDBCacheCount) databases of a kind are kept, the ones runtimes used
    /// last.
    /// </summary>
    public class DBRepository : IDBRepository
    {
        private readonly string _esidbDir;
        private readonly IRemoteDBAccess _remoteDbAccess;
        private readonly IDBUsageRecorder _usageRecorder;
        private readonly int _maxIZDBCacheCount;
        private readonly int _maxUserDBCacheCount;

        public DBRepository(string esidbDir, IRemoteDBAccess remoteDbAccess, IDBUsageRecorder usageRecorder, int maxIZDBCacheCount, int maxUserDBCacheCount)
        {
            _esidbDir = esidbDir;
            _remoteDbAccess = remoteDbAccess;
            _usageRecorder = usageRecorder;
            _maxIZDBCacheCount = maxIZDBCacheCount;
            _maxUserDBCacheCount = maxUserDBCacheCount;
        }

        public Task<long?> GetRemoteDBTimestamp(DBType dbType)
        {
            return _remoteDbAccess.GetDatabaseTimestamp(DBPaths.GetDBName(dbType));
        }

        public string FindAndUseCachedDB(DBType dbType, long runtimeDBUseTime, long remoteDBTimestamp)
        {
            // For example, timestamp 12345 maps to esidbDir\<database name>\12345.
            var dbDir = GetCacheDir(dbType, remoteDBTimestamp);
            // Only the esidb file counts: a folder without it is treated as not cached, and null
            // tells the caller to fetch.
            if (!File.Exists(DBPaths.GetESIDBFilePath(dbDir)))
                return null;

            Use(dbType, dbDir, runtimeDBUseTime);
            return dbDir;
        }

        public async Task<string> FetchAndUseDB(DBType dbType, long runtimeDBUseTime)
        {
            // The timestamp is read again here, so the folder is named after the runtime's current
            // timestamp. A runtime without this database raises FileNotFoundException.
            var remoteDBTimestamp = await GetRemoteDBTimestamp(dbType)
                ?? throw new FileNotFoundException("The runtime holds no such database", DBPaths.GetDBName(dbType));

            var dbDir = GetCacheDir(dbType, remoteDBTimestamp);
            // The database is read into the folder before Use runs, so the pruning that follows
            // sees the new folder.
            await _remoteDbAccess.ReadDatabase(DBPaths.GetDBName(dbType), dbDir);

            Use(dbType, dbDir, runtimeDBUseTime);
            return dbDir;
        }

        /// <summary>
        /// The database of each kind that a runtime used last.
        /// </summary>
        public Dictionary<DBType, string> GetLastUsedRuntimeDBs()
        {
            // Usages come back as the newest per host and kind; grouping again by kind keeps the
            // newest overall. A kind with no usage is missing from the result.
            return _usageRecorder.GetLatestUsages()
                .GroupBy(u => u.DBType)
                .ToDictionary(g => g.Key, g => g.OrderByDescending(u => u.RuntimeDBUseTime).First().DBPath);
        }

        private string GetCacheDir(DBType dbType, long remoteDBTimestamp)
        {
            return Path.Combine(_esidbDir, DBPaths.GetDBName(dbType), remoteDBTimestamp.ToString());
        }

        /// <summary>
        /// Records the use, then deletes the cached databases of that kind that are no longer kept.
        /// </summary>
        private void Use(DBType dbType, string dbDir, long runtimeDBUseTime)
        {
            _usageRecorder.AddUsage(_remoteDbAccess.Host, dbType, dbDir, runtimeDBUseTime);
            _usageRecorder.RemoveClosedToolDBUsages();

            // Each kind has its own limit: IZ devices use one count, user devices the other.
            var maxCount = dbType == DBType.IZDevices ? _maxIZDBCacheCount : _maxUserDBCacheCount;
            // Full paths compared case-insensitively let differently spelled paths to the same
            // folder match.
            var kept = new HashSet<string>(_usageRecorder.GetDBToKeep(dbType, maxCount).Select(Path.GetFullPath), StringComparer.OrdinalIgnoreCase);
            var kindDir = Path.Combine(_esidbDir, DBPaths.GetDBName(dbType));
            // Every subfolder not in the kept set is deleted with its contents. Example: limit 2
            // and usages newest A, then B, then C leaves A and B and deletes C.
            foreach (var cachedDir in Directory.GetDirectories(kindDir))
            {
                if (!kept.Contains(Path.GetFullPath(cachedDir)))
                    Directory.Delete(cachedDir, true);
            }
        }
    }
}
