using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.AnalysisConsole;
using Xunit;

namespace ksm64analysis.Tests
{
    /// <summary>
    /// The reading rules of the log memory's ring, on a memory whose slots the test fills in the layout the
    /// runtime writes: a 64-byte header (write index at 52, read index at 56), then 10000 slots of 416 bytes.
    /// </summary>
    [Collection("console")]
    public class LogMemoryTests
    {
        private readonly MemoryStream _memory = new MemoryStream(new byte[LogMemoryConstants.DBGMSG_OFFSET + LogMemoryConstants.MAX_MESSAGES * LogMemoryConstants.DEBUG_MESSAGE_SIZE]);

        private void WriteSlot(int index, DateTime utcTime, string text)
        {
            var slot = new byte[LogMemoryConstants.DEBUG_MESSAGE_SIZE];
            slot[0] = 1;
            BitConverter.GetBytes((int)DbgMsgType.dbgStatus).CopyTo(slot, 8);
            BitConverter.GetBytes(utcTime.Ticks - 504911232000000000).CopyTo(slot, 16);
            Encoding.Unicode.GetBytes(text).CopyTo(slot, 32);
            _memory.Seek(LogMemoryConstants.DBGMSG_OFFSET + index * LogMemoryConstants.DEBUG_MESSAGE_SIZE, SeekOrigin.Begin);
            _memory.Write(slot, 0, slot.Length);
        }

        private int ReadIndex()
        {
            var bytes = new byte[4];
            _memory.Seek(LogMemoryConstants.READIDX_OFFSET, SeekOrigin.Begin);
            _memory.Read(bytes, 0, 4);
            return BitConverter.ToInt32(bytes, 0);
        }

        [Fact]
        public void EntriesAreReadInRingOrderUpToTheTimeLimitAndTheRestIsLeftForTheNextRead()
        {
            DateTime now = DateTime.UtcNow;
            WriteSlot(9998, now.AddSeconds(-3), "first");
            WriteSlot(9999, now.AddSeconds(-2), "second");
            WriteSlot(0, now.AddSeconds(-1), "third");
            WriteSlot(1, now.AddSeconds(10), "later");

            // The parser finds the oldest unread entry itself, wherever the read index was left.
            var parser = new LogMemoryParserFactory().Create(_memory, LogMemoryType.Status);
            List<LogEntry> first = parser.ParseEntries(now);

            Assert.Equal(new[] { "first", "second", "third" }, first.Select(e => e.RawMessage));
            Assert.Equal(1, ReadIndex());
            Assert.Equal("later", parser.ParseEntries(now.AddSeconds(20)).Single().RawMessage);
            Assert.Empty(parser.ParseEntries(DateTime.MaxValue));
        }
    }
}
