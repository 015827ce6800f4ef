/*
 * Holds the device description data read from a default database file and a user database file.
 * The constructor loads the last used pair at once, and calling InitializeWithDownloadedDBs again
 * replaces ESI.
 */
using ESIBase;
using System;
using System.Reflection;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ESIDataRepository : IESIDataRepository, IESIData
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ESIDataRepository(IDBGetter dbGetter)
        {
            var DBs = dbGetter.GetLastUsedDBs();
            
            InitializeWithDownloadedDBs(DBs[DBType.IZDevices], DBs[DBType.UserDevices]);
        }
        public DefaultAndUserDBData ESI { get; private set; }

        public void InitializeWithDownloadedDBs(string izDBPath, string userDBPath)
        {
            try
            {
                ESI = ESIDatabaseReader.ReadDefaultAndUserDB(izDBPath, userDBPath);
            }
            catch(Exception e)
            {
                _logger.Error(e.ToString());
                AppCore.KDebugger.ThrowExceptionIfDebugOrUnitTest();
                // If execution gets here after a read failure, ESI becomes an empty object instead
                // of staying null or keeping the old data.
                ESI = new DefaultAndUserDBData();
            }
        }


    }
}
