/*
 * Contract that turns a flat list of device records into a master-rooted tree.
 */
using System.Collections.Generic;

namespace DiagnosticTool
{
    public interface ITreeBuilder
    {
        MasterNode BuildTree(IList<IDeviceInfo> slaveDevices);
    }
}
