/*
 * Low-level access to one log memory ring. It reads the header indices and each slot's used flag
 * and timestamp, clears used flags, and steps indices around the ring. Slot i starts at 64 + i *
 * 416 bytes. Every call seeks the shared stream before reading or writing, so calls from different
 * threads must not interleave.
 */
using System;
using System.IO;
using static RennoLix.KINGSTAR.AnalysisConsole.LogMemoryConstants;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogMemoryBasicParser
    {
        public readonly Stream _logMemory;

        private readonly byte[] isUsedbuff = new byte[4];
        private readonly byte[] intbuff = new byte[4];
        private readonly byte[] doublebuff = new byte[8];

        public LogMemoryBasicParser(Stream logMemory)
        {
            _logMemory = logMemory;
        }

        public DateTime ReadTime(int index)
        {
            _logMemory.Seek(TIMESTAMP_OFFSET + index * DEBUG_MESSAGE_SIZE, SeekOrigin.Begin);
            _logMemory.Read(doublebuff, 0, 8);

            // A DateTime built from ticks has Kind Unspecified, although the value is UTC.
            return new DateTime(EntryParser.GetUtcTicks(doublebuff));
        }

        public bool IsIndexUsed(int index)
        {
            _logMemory.Seek(DBGMSG_OFFSET + index * DEBUG_MESSAGE_SIZE, SeekOrigin.Begin);
            // Only the first of the four flag bytes decides: any nonzero value there counts as
            // used.
            _logMemory.Read(isUsedbuff, 0, 4);

            // used
            return isUsedbuff[0] != NOT_USED_BYTE_0;
        }

        public int GetIndexToRead()
        {
            _logMemory.Seek(READIDX_OFFSET, SeekOrigin.Begin);
            _logMemory.Read(intbuff, 0, 4);

            return BitConverter.ToInt32(intbuff, 0);
        }

        public int GetIndexToWrite()
        {
            _logMemory.Seek(WRITE_OFFSET, SeekOrigin.Begin);
            _logMemory.Read(intbuff, 0, 4);

            return BitConverter.ToInt32(intbuff, 0);
        }

        /// <summary>
        /// チャンネルメモリのDBGMSGの index 番目（0-9,999）を未使用にする
        /// </summary>
        public void WriteIndexUsedToFalse(int index)
        {
            _logMemory.Seek(DBGMSG_OFFSET + index * DEBUG_MESSAGE_SIZE, SeekOrigin.Begin);
            // Writes all four flag bytes as zero.
            _logMemory.Write(LogMemoryConstants.NOT_USED_BYTES, 0, 4);
        }

        /// <summary>
        /// Indices are not range-checked. For example, 9999 gives 0 and 41 gives 42.
        /// </summary>
        public int GetNextIndex(int index)
        {
            // 最大値の9999 は 0  に（ring structure: up to MAX_MESSAGES-1 (9999) and reset to 0）
            return (index != MAX_MESSAGES - 1)
                ? index + 1
                : 0;
        }

        public int GetPreviousIndex(int index)
        {
            // 最小値の0 は 9999 に（ring structure: up to MAX_MESSAGES-1 (9999) and reset to 0）
            return index != 0
                ? index - 1
                : MAX_MESSAGES - 1;
        }

        public void SetIndexToRead(int Idx)
        {
            _logMemory.Seek(READIDX_OFFSET, SeekOrigin.Begin);
            // Written in the machine's byte order through BitConverter, the same order
            // GetIndexToRead reads back.
            _logMemory.Write(BitConverter.GetBytes(Idx), 0, 4);
        }
    }
}
