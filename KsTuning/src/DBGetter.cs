using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ESIBase;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Finds the device databases the hardware list reads: those of the connected runtime (cached,
    /// or fetched when the cache lacks the runtime's version), else those a runtime used last, else
    /// the databases installed with KINGSTAR.
    /// </summary>
    public class DBGetter : IDBGetter
    {
        private static readonly DBType[] DBTypes = { DBType.IZDevices, DBType.UserDevices };

        private readonly IDBRepository _dbRepository;

        public DBGetter(IDBRepository dbRepository)
        {
            _dbRepository = dbRepository;
        }

        /// <summary>
        /// A kind of database the runtime does not hold maps to null.
        /// </summary>
        public async Task<Dictionary<DBType, string>> GetDBsForConnectedRuntime()
        {
            var runtimeDBUseTime = DateTime.Now.Ticks;
            var dbs = new Dictionary<DBType, string>();
            foreach (var dbType in DBTypes)
            {
                var remoteDBTimestamp = await _dbRepository.GetRemoteDBTimestamp(dbType);
                dbs[dbType] = remoteDBTimestamp == null
                    ? null
                    : _dbRepository.FindAndUseCachedDB(dbType, runtimeDBUseTime, remoteDBTimestamp.Value)
                      ?? await _dbRepository.FetchAndUseDB(dbType, runtimeDBUseTime);
            }
            return dbs;
        }

        public Dictionary<DBType, string> GetLastUsedDBs()
        {
            var dbs = _dbRepository.GetLastUsedRuntimeDBs();
            foreach (var dbType in DBTypes)
            {
                if (!dbs.ContainsKey(dbType))
                {
                    var installedDir = DBPaths.GetDBDir(dbType, DBPaths.DEFAULT_ESI_DATABASES_DIR);
                    dbs[dbType] = Directory.Exists(installedDir) ? installedDir : null;
                }
            }
            return dbs;
        }
    }
}
