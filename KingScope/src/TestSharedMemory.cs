using System.IO;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The log memory without a runtime: a zeroed memory of the runtime's log size, read and
    /// written like the shared memory it stands for.
    /// </summary>
    public class TestSharedMemory : MemoryStream
    {
        public TestSharedMemory()
        {
            SetLength(LogMemoryInfo.MAX_LOG_MEMORY_SIZE_FOR_UNLIMITED_LOG);
        }
    }
}
