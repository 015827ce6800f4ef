/*
 * Holds the current tree and the selected index. It rebuilds the tree from an update summary, the
 * slave list and master info, or removes it. The window redraws the whole tree when MasterNode
 * changes and redraws single nodes on NodeRedrawNeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DiagnosticTool
{
    public interface ITreeManager : INotifyPropertyChanged
    {
        MasterNode MasterNode { get; }
        int SelectedIndex { get; set; }
        List<NodeTextInfo> NodeTextInfos { get; }
        void UpdateTree(
            DeviceUpdateSummary deviceUpdateSummary,
            IList<IDeviceInfo> slaveDevices,
            MasterInfo masterInfo);
        void RemoveTree();
        event Action<List<NodeDrawingInfo>> NodeRedrawNeeded;
    }
}
