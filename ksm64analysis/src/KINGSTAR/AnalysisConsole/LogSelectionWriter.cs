/*
 * Writes the log filters into the header of a shared-memory stream. A 4-byte message-type/category
 * map sits at offset 0 and a 4-byte source/severity map at offset 4. Five 8-byte index filters
 * follow at offsets 8, 16, 24, 32 and 40 for slaves, modules, axes, groups and cams, ending at
 * byte 48. The stream must be seekable and writable.
 */
using System;
using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class LogSelectionWriter
    {
        /// <summary>
        /// Set the Message Type and Category to KingStar run-time by shared memory
        /// </summary>
        public static void WriteLogSelection(ILogSelectionMaps selectionMaps, Stream logMemory)
        {
            WriteMessageTypeOrCategoryMap(selectionMaps.MessageTypeMap, logMemory);
            WriteSourceOrSeverityMap(selectionMaps.SourceMap, logMemory);
            WriteIndexFilter(8, selectionMaps.SlaveIndexes, logMemory);
            WriteIndexFilter(16, selectionMaps.ModuleIndexes, logMemory);
            WriteIndexFilter(24, selectionMaps.AxisIndexes, logMemory);
            WriteIndexFilter(32, selectionMaps.GroupIndexes, logMemory);
            WriteIndexFilter(40, selectionMaps.CamIndexes, logMemory);
        }

        /// <summary>
        /// Only the two 32-bit maps are zeroed; the index filters at offsets 8 to 47 keep their
        /// last values.
        /// </summary>
        public static void ClearLogSelection(Stream logMemory)
        {
            WriteMessageTypeOrCategoryMap(0, logMemory);
            WriteSourceOrSeverityMap(0, logMemory);
        }

        private static void WriteMessageTypeOrCategoryMap(uint map, Stream logMemory)
        {
            logMemory.Seek(0, SeekOrigin.Begin);
            // BitConverter uses the machine's byte order, so the runtime reading this memory must
            // share that order.
            logMemory.Write(BitConverter.GetBytes(map), 0, 4);
        }

        private static void WriteSourceOrSeverityMap(uint map, Stream logMemory)
        {
            logMemory.Seek(4, SeekOrigin.Begin);
            logMemory.Write(BitConverter.GetBytes(map), 0, 4);
        }

        // Save index selection to shared memory
        private static void WriteIndexFilter(int offset, ulong filter, Stream logMemory)
        {
            logMemory.Seek(offset, SeekOrigin.Begin);
            logMemory.Write(BitConverter.GetBytes(filter), 0, 8);
        }
    }
}
