/*
 * A visual that draws a whole tree from its master node or redraws single nodes.
 */
namespace DiagnosticTool
{
    public interface ITopologyVisualHost
    {
        void DrawTree(MasterNode masterNode);
        void UpdateNode(NodeDrawingInfo nodeDrawingInfo);
    }
}
