/*
 * Anything that carries the drawing information for its topology node.
 */
namespace DiagnosticTool
{
    public interface INodeDrawingInfoOwner 
    {
        NodeDrawingInfo NodeDrawingInfo { get; }
    }
}
