/*
 * Owns the current topology tree and keeps the tree view's selected index in step with the
 * external node selector, in both directions. UpdateTree either rebuilds the whole tree and its
 * drawing data when the topology changed, or refreshes only state and errors. In the refresh case
 * it raises NodeRedrawNeeded with the drawing infos of the affected devices. Selection flows out
 * through a PropertyChanged handler on SelectedIndex, and comes in through DeviceSelected events
 * that set SelectedIndex.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DiagnosticTool
{
    public class TreeManager : PropertyChangedBase, ITreeManager
    {
        public event Action<List<NodeDrawingInfo>> NodeRedrawNeeded;

        private readonly ITreeBuilder _treeBuilder;

        private MasterNode _masterNode;
        private TreeDrawingData _treeDrawingData;
        private int _selectedIndex = 0;

        public MasterNode MasterNode
        {
            get => _masterNode;
            private set
            {
                if(Equals(_masterNode,value))
                {
                    return;
                }

                _masterNode = value;
                RaisePropertyChanged(nameof(MasterNode));
            }
        }

        /// <summary>
        /// (Not MasterNode) model which has the information for the topology tree, need to cache the selected items & remove/edit a few of them each cycle
        /// </summary>
        TreeDrawingData TreeDrawingData
        {
            get => _treeDrawingData;
            set
            {
                if (Equals(_treeDrawingData, value))
                {
                    return;
                }

                _treeDrawingData = value;
                // NodeTextInfos is derived from this value, so its notification is raised here.
                RaisePropertyChanged(nameof(NodeTextInfos));
                RaisePropertyChanged(nameof(TreeDrawingData));
            }
        }

        /// <summary>
        /// This builds a new list on every read, in drawing-info order, and is null while no tree
        /// exists.
        /// </summary>
        public List<NodeTextInfo> NodeTextInfos => TreeDrawingData?.NodeDrawingInfos.Select(a=> a.NodeTextInfo).ToList();


        /// <summary>
        /// Selected index on the treeview, to select a device when the window shown on the front
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if(_selectedIndex == value)
                {
                    return;
                }

                _selectedIndex = value;
                RaisePropertyChanged(nameof(SelectedIndex));
            }
        }



        public TreeManager(ITreeBuilder treeBuilder, INodeSelector nodeSelector, INotifyNodeSelection notifyNodeSelection)
        {
            _treeBuilder = treeBuilder;


            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SelectedIndex))
                {
                    // An index of -1 can come from FindIndex below when no node matches. It is
                    // reported as no selection.
                    if(NodeTextInfos ==  null || SelectedIndex == -1)
                    {
                        nodeSelector.SelectNode(new DeviceSelectionData() { Type = NodeType.None });
                    }
                    else
                    {
                        // Index 3, for example, selects the fourth text info, sending its node
                        // type and address to the selector.
                        nodeSelector.SelectNode(new DeviceSelectionData() { Type = NodeTextInfos[SelectedIndex].Type, Address = NodeTextInfos[SelectedIndex].Address });
                    }
                }
            };


            // If SelectNode leads back to this event, the equal-value check in the SelectedIndex
            // setter stops the cycle, because the index is already set.
            notifyNodeSelection.DeviceSelected += (DeviceSelectionData data) =>
            {
                if(data.Type == NodeType.None)
                {
                    return;
                }

                //Master
                if (data.Type == NodeType.Master)
                {
                    // Index 0 is treated as the master's entry in the tree list.
                    SelectedIndex = 0;
                    return;
                }

                //Device
                if (data.Type == NodeType.Device && NodeTextInfos != null)
                {
                    SelectedIndex = NodeTextInfos.FindIndex(a => a.Address == data.Address);
                }
            };
        }

        public void UpdateTree(DeviceUpdateSummary deviceUpdateSummary, IList<IDeviceInfo> slaveDevices, MasterInfo masterInfo)
        {

            if (deviceUpdateSummary.IsTopologyTreeRedrawingNeeded)
            {
                //Topology change has been detected, redraw the tree
                MasterNode masterNode = _treeBuilder.BuildTree(slaveDevices);

                TreeDrawingData treeDrawingData = NodeDrawingInfoSetter.SetDrawingInfo(masterNode, masterInfo);

                // TreeDrawingData is set before MasterNode, so the NodeTextInfos notification
                // already reflects the new tree when MasterNode changes.
                TreeDrawingData = treeDrawingData;
                MasterNode = masterNode;
            }
            else
            {
                //Reuse data of the current tree, and update just state & error

                NodeStateForDrawingSetter.SetNodeAndLineStateForDrawing(MasterNode, masterInfo);

                // Each device listed as needing redrawing is looked up in DeviceDrawingInfos, and
                // all of its related node and line infos are flattened into one list.
                List<NodeDrawingInfo> changedNodes = deviceUpdateSummary.DevicesInTopologyNeedRedrawing
                                                             .SelectMany(a => TreeDrawingData.DeviceDrawingInfos[a].AllDrawingInfoRelatedToThisDevice)
                                                             .ToList();
                
                NodeRedrawNeeded?.Invoke(changedNodes);
            }
        }

        public void RemoveTree()
        {
            // After this, NodeTextInfos is null, and the next SelectedIndex change selects
            // nothing.
            MasterNode = null;
            TreeDrawingData = null;
        }
    }
}
