/*
 * Builds a tree rooted at a master node from a list of slave devices.
 */
using System.Collections.Generic;

namespace DiagnosticTool
{
    public interface ITreeBuilder
    {
        MasterNode BuildTree(IList<IDeviceInfo> slaveDevices);
    }
}
