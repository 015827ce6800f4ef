/*
 * Opens the three KINGSTAR log buffers as shared memory streams when constructed, each under a
 * name suffixed with the configured instance number.
 */
#region

using System.IO;
using RennoLix.RTX64.RTAPI.IO;

#endregion

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// A class to group the shared memory streams holding the KS status, user and trace logs.
    /// </summary>
    public class LogMemoryContainer : ILogMemoryContainer
    {
        #region Constructor

        public LogMemoryContainer()
        {
            KsStatusBuffer = CreateLogMemory("KsStatusBuffer");
            KsUserBuffer = CreateLogMemory("KsUserBuffer");
            KsTraceBuffer = CreateLogMemory("KsTraceBuffer");
        }

        #endregion


        #region Interface ILogMemoryContainer

        public Stream KsStatusBuffer { get; }
        public Stream KsUserBuffer { get; }
        public Stream KsTraceBuffer { get; }

        #endregion


        private static RTSharedMemory CreateLogMemory(string sharedMemoryName)
        {
            // Instance 0 uses the bare name; instance 2, for example, opens "KsTraceBuffer_2".
            string instance = AppConfig.KingStarInstance == 0 ? "" : string.Format("_{0}", AppConfig.KingStarInstance);
            // All three buffers are opened with the same fixed size.
            return new RTSharedMemory(4160064, sharedMemoryName + instance);
        }
    }
}
