using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    /// <summary>
    /// One ReadLogData answer: the log's trigger time and one byte array per channel (8 bytes a
    /// cycle). The time stamp is in DateTime ticks, as the server sends it.
    /// </summary>
    public class LogData
    {
        public LogData(long timeStamp)
        {
            try
            {
                TriggerUtcTime = new DateTime(timeStamp);
                TriggerLocalTime = new DateTime(timeStamp + TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Ticks);
            }
            catch
            {
                TriggerUtcTime = DateTime.UtcNow;
                TriggerLocalTime = DateTime.Now;
            }
        }

        public DateTime TriggerUtcTime { get; private set; }

        public DateTime TriggerLocalTime { get; private set; }

        public List<byte[]> Data { get; } = new List<byte[]>();
    }
}
