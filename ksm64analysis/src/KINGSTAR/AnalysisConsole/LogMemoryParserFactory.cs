/*
 * Creates a LogMemoryParser over a stream, combining the log selection maps for the memory type
 * with an EntryParser that reads the same stream.
 */
using RennoLix.KINGSTAR.Base;
using GalaSoft.MvvmLight.Ioc;
using System.Collections.Generic;
using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogMemoryParserFactory : ILogMemoryParserFactory
    {
        public ILogMemoryParser Create(Stream logMemory, LogMemoryType type)
        {
            var logSelectionMaps = SimpleIoc.Default.GetInstance<ILogSelectionContainer>().GetLogSelectionMaps(type);
            // Here user logs are read only for LogMemoryType.User and no entries buffer is given;
            // the other overload lets the caller choose both.
            var entryParser      = new EntryParser(logMemory, type == LogMemoryType.User, entriesBuffer: null);
            return new LogMemoryParser(logMemory, logSelectionMaps, entryParser);
        }

        public ILogMemoryParser Create(Stream logMemory, LogMemoryType type, Queue<LogEntry> entriesBuffer, bool readUserLogs)
        {
            var logSelectionMaps = SimpleIoc.Default.GetInstance<ILogSelectionContainer>().GetLogSelectionMaps(type);
            var entryParser      = new EntryParser(logMemory, readUserLogs, entriesBuffer);
            return new LogMemoryParser(logMemory, logSelectionMaps, entryParser);
        }
    }
}
