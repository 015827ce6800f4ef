/*
 * Selects a node from selection data supplied by the caller.
 */
namespace DiagnosticTool
{
    public interface INodeSelector
    {
        void SelectNode(DeviceSelectionData deviceSelectionData);
    }
}
