/*
 * Exposes one stream each for the status, trace and user log buffers.
 */
using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ILogMemoryContainer
  {
    Stream KsStatusBuffer { get; }
    Stream KsTraceBuffer { get; }
    Stream KsUserBuffer { get; }
  }
}
