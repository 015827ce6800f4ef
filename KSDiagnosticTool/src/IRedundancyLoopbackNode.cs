/*
 * A node whose redundancy loopback information can be read and replaced.
 */
namespace DiagnosticTool
{
    public interface IRedundancyLoopbackNode
    {
        RedundancyLoopbackInfo RedundancyLoopbackInfo { get; set; }
    }
}
