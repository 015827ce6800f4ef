using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using ESIBase;
using log4net;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Records which device database each runtime used, in DBUsage.xml in the database cache folder,
    /// so that the databases in use are kept and the newest is found again at the next start.
    /// </summary>
    public class DBUsageRecorder : IDBUsageRecorder
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(List<RuntimeDBUsage>));

        private readonly string _usageFilePath;
        private readonly object _lock = new object();

        public DBUsageRecorder(string esidbDir)
        {
            _usageFilePath = Path.Combine(esidbDir, "DBUsage.xml");
        }

        public void AddUsage(string host, DBType dbType, string dbPath, long runtimeDBUseTime)
        {
            lock (_lock)
            {
                var usages = Read();
                usages.Add(new RuntimeDBUsage { Host = host, DBType = dbType, DBPath = dbPath, RuntimeDBUseTime = runtimeDBUseTime });
                Write(usages);
            }
        }

        /// <summary>
        /// A runtime on a host is replaced by the next one created there, so only the newest usage
        /// of each host and database kind stays.
        /// </summary>
        public void RemoveClosedToolDBUsages()
        {
            lock (_lock)
            {
                Write(GetLatestUsages());
            }
        }

        public List<RuntimeDBUsage> GetLatestUsages()
        {
            lock (_lock)
            {
                return Read()
                    .GroupBy(u => new { u.Host, u.DBType })
                    .Select(g => g.OrderByDescending(u => u.RuntimeDBUseTime).First())
                    .ToList();
            }
        }

        public IEnumerable<string> GetDBToKeep(DBType dbType, int maxDBCacheCount)
        {
            lock (_lock)
            {
                return Read()
                    .Where(u => u.DBType == dbType)
                    .OrderByDescending(u => u.RuntimeDBUseTime)
                    .Select(u => u.DBPath)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Take(maxDBCacheCount)
                    .ToList();
            }
        }

        /// <summary>
        /// A missing or unreadable file counts as no usage recorded.
        /// </summary>
        private List<RuntimeDBUsage> Read()
        {
            if (!File.Exists(_usageFilePath))
                return new List<RuntimeDBUsage>();
            try
            {
                using (var stream = File.OpenRead(_usageFilePath))
                    return (List<RuntimeDBUsage>)_serializer.Deserialize(stream);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                return new List<RuntimeDBUsage>();
            }
        }

        private void Write(List<RuntimeDBUsage> usages)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_usageFilePath));
            using (var stream = File.Create(_usageFilePath))
                _serializer.Serialize(stream, usages);
        }
    }
}
