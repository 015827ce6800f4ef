/*
 * Names of the log memory buffers and the byte layout of one ring. A 64-byte header holds the
 * selection masks and the read and write indices, followed by 10000 slots of 416 bytes, for 64 +
 * 10000 * 416 = 4,160,064 bytes in all.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class LogMemoryConstants
    {
        public const string KsStatusBufferName = @"KsStatusBuffer";
        public const string KsUserBufferName = @"KsUserBuffer";
        public const string KsTraceBufferName = @"KsTraceBuffer";
        public const string KsCategoryBufferName = @"KsCategoryBuffer";

        //------
        // Common
        public const int CHANNEL_HEADER_SIZE = 64;
        public const int DEBUG_MESSAGE_SIZE = 416;
        public const int RAW_MESSAGE_SIZE = 256;
        public const int DATA_SIZE = 128;

        //------
        // Header
        public const int MESSAGE_TYPE_MAP_OFFSET = 0;
        public const int SOURCE_MAP_OFFSET = 4;
        public const int SLAVE_INDEXES_OFFSET = 8;
        public const int MODULE_INDEXES_OFFSET = 16;
        public const int AXIS_INDEXES_OFFSET = 24;
        public const int GROUP_INDEXES_OFFSET = 32;
        public const int CAM_INDEXES_OFFSET = 40;

        public const int WRITE_OFFSET = 52;
        public const int READIDX_OFFSET = 56;

        //------
        // MESSAGE
        public const int DBGMSG_OFFSET = 64;
        /// <summary>
        /// The type field is 8 bytes into a slot, after the used flag at the slot start. The
        /// timestamp follows 8 bytes after the type field.
        /// </summary>
        public const int DBGMSGTYPE_OFFSET = 72;
        public const int TIMESTAMP_OFFSET = 80;
        public const int MAX_MESSAGES = 10000;

        public const int NOT_USED_BYTE_0 = 0;

        /// <summary>
        /// Four zero bytes, written to mark a slot unused.
        /// </summary>
        public static readonly byte[] NOT_USED_BYTES = System.BitConverter.GetBytes(0);
    }
}
