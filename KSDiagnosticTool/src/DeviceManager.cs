/*
 * Keeps the diagnostic view's model of the master and its slave devices, and tracks which node is
 * selected. Each poll result goes through UpdateMasterAndSlaves. It copies the master values,
 * builds new slave records, and compares them with the current list to decide what the topology
 * view must redraw. It then updates the two index-aligned slave lists on the UI dispatcher.
 * Selection events and State changes of the master or the selected slave raise change notices for
 * the derived non-OP message properties.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace DiagnosticTool
{
    public class DeviceManager : PropertyChangedBase, IDeviceManager
    {
        private readonly IDispatcherInvoker _dispatcherInvoker;

        public SmartCollection<DeviceDetails> SlaveDeviceDetailsList { get; } = new SmartCollection<DeviceDetails>();
        public MasterInfo MasterInfo { get; } = new MasterInfo();

        public DeviceManager(IDispatcherInvoker dispatcherInvoker,INotifyNodeSelection notifyNodeSelection)
        {
            _dispatcherInvoker = dispatcherInvoker;

            // Only a Device node selects a slave record, matched by address, and the result is
            // null if no record matches. Any other node type clears the slave selection, and only
            // a Master node sets IsMasterSelected to true.
            notifyNodeSelection.DeviceSelected += data =>
            {
                IsMasterSelected = data.Type == NodeType.Master;
                SelectedDeviceDetails = data.Type == NodeType.Device 
                    ? SlaveDeviceDetailsList.FirstOrDefault(a=>a.Address == data.Address) 
                    : null;
            };

            // Only State feeds the derived message properties, so other master changes are ignored
            // here.
            MasterInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(MasterInfo.State)) 
                    return;

                RaisePropertyChanged(nameof(IsNonOpMessageVisible));
                RaisePropertyChanged(nameof(NonOpMessage));
            };
        }

        private SmartCollection<IDeviceInfo> _slaveDevices = new SmartCollection<IDeviceInfo>();
        public SmartCollection<IDeviceInfo> SlaveDevices
        {
            get => _slaveDevices;
            private set
            {
                if (Equals(_slaveDevices, value))
                    return;

                _slaveDevices = value;
                RaisePropertyChanged();
            }
        }

        private DeviceDetails _selectedDeviceDetails;
        public DeviceDetails SelectedDeviceDetails
        {
            get => _selectedDeviceDetails;
            set
            {
                // The handler moves from the old record to the new one, so only the currently
                // selected record's State changes refresh the non-OP message. The dependent
                // properties are raised because each of them reads SelectedDeviceDetails.
                if (_selectedDeviceDetails == value) 
                    return;

                if (_selectedDeviceDetails != null)
                {
                    _selectedDeviceDetails.PropertyChanged -= SelectedDeviceDetails_PropertyChanged;
                }

                _selectedDeviceDetails = value;
                RaisePropertyChanged(nameof(IsSlaveDeviceSelected));
                RaisePropertyChanged(nameof(IsNonOpMessageVisible));
                RaisePropertyChanged(nameof(NonOpMessage));
                RaisePropertyChanged(nameof(NonOpInfoText));
                RaisePropertyChanged(nameof(SelectedDeviceDetails));

                if (_selectedDeviceDetails != null)
                {
                    _selectedDeviceDetails.PropertyChanged += SelectedDeviceDetails_PropertyChanged;
                }
            }
        }

        void SelectedDeviceDetails_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(DeviceDetails.State))
                return;

            RaisePropertyChanged(nameof(IsNonOpMessageVisible));
            RaisePropertyChanged(nameof(NonOpMessage));
        }

        public bool IsSlaveDeviceSelected => SelectedDeviceDetails != null;

        /// <summary>
        /// Starts true, so before any selection the master's state drives the non-OP message.
        /// </summary>
        private bool _isMasterSelected = true;
        public bool IsMasterSelected
        {
            get => _isMasterSelected;
            private set
            {
                if (_isMasterSelected == value) 
                    return;

                _isMasterSelected = value;
                RaisePropertyChanged(nameof(IsNonOpMessageVisible));
                RaisePropertyChanged(nameof(NonOpMessage));
                RaisePropertyChanged(nameof(NonOpInfoText));
                RaisePropertyChanged(nameof(IsMasterSelected));
            }
        }

        public async Task<DeviceUpdateSummary> UpdateMasterAndSlaves(SubsystemDiagnostics2 diag)
        {
            var masterChanged = false;

            // The temporary handler turns any PropertyChanged raised by the assignments below into
            // a flag. It is removed right after, so later master changes don't touch this local.
            PropertyChangedEventHandler handler = (sender, e) => { masterChanged = true; };

            MasterInfo.PropertyChanged += handler;
            MasterInfo.VendorId = diag.VendorId;
            MasterInfo.ProductCode = diag.ProductCode;
            MasterInfo.RevisionNo = diag.RevisionNo;
            MasterInfo.SerialNo = diag.SerialNo;
            MasterInfo.State = diag.SubsystemState;
            MasterInfo.CyclicPacketLost = diag.CyclicPacketLost;
            MasterInfo.AcyclicPacketLost = diag.AcyclicPacketLost;
            MasterInfo.PropertyChanged -= handler;

            var newSlaves = diag.Slaves.Select(slave=> DeviceDetails.Create(slave.SlaveIndex,slave) ).ToList();

            // The slave list may only grow between polls. A shorter result throws before either
            // list is changed, though the master values above are already applied.
            if (newSlaves.Count < SlaveDeviceDetailsList.Count)
            {
                throw new Exception("Slave count is less than before");
            }

            // Counts are compared first, so SequenceEqual only runs on equal lengths. A full
            // redraw is needed when slaves were added or when any position's expected connections
            // differ.
            var result = new DeviceUpdateSummary
            {
                IsTopologyTreeRedrawingNeeded = newSlaves.Count > SlaveDeviceDetailsList.Count
                                                || !newSlaves.SequenceEqual(SlaveDeviceDetailsList, (a, b) => a.IsExpectConnectionSameAs(b)),
            };

            // Without a full redraw, slaves are compared position by position against the
            // still-unchanged current list. For example, if slave 2 of 3 changes state, only its
            // address is listed, and address 0 is added when the master changed.
            if (!result.IsTopologyTreeRedrawingNeeded)
            {
                for (var i = 0; i < SlaveDeviceDetailsList.Count; i++)
                {
                    if(!newSlaves[i].IsConnectedSameAs(SlaveDeviceDetailsList[i]) 
                        ||!newSlaves[i].IsErrorsSameAs(SlaveDeviceDetailsList[i])
                        || newSlaves[i].State != SlaveDeviceDetailsList[i].State)
                    {
                        result.DevicesInTopologyNeedRedrawing.Add(newSlaves[i].Address);
                    }
                }

                if(masterChanged)
                    result.DevicesInTopologyNeedRedrawing.Add(0);
            }

            // The collections are updated on the dispatcher only after the comparison, because the
            // comparison needs the old values.
            await _dispatcherInvoker.InvokeAsync(() => UpdateUiLists(newSlaves));

            return result;
        }

        public async Task ClearSlaveDevices()
        {
            // Both lists are cleared together so they stay index-aligned, and the next update then
            // treats every slave as new.
            await _dispatcherInvoker.InvokeAsync(() =>
            {
                SlaveDeviceDetailsList.Clear();
                SlaveDevices.Clear();
            });
        }

        /// <summary>
        /// Relies on SlaveDevices having the same length and order as SlaveDeviceDetailsList.
        /// Existing entries are updated in place with SetBy and the rest are appended. For example,
        /// with 2 current and 4 new devices, indices 0 and 1 are updated and indices 2 and 3 are
        /// added.
        /// </summary>
        private void UpdateUiLists(List<DeviceDetails> newDevices)
        {
            for (var i = 0; i < SlaveDeviceDetailsList.Count; i++)
            {
                SlaveDeviceDetailsList[i].SetBy(newDevices[i]);
                SlaveDevices[i].SetBy(newDevices[i]);
            }

            for (var i = SlaveDeviceDetailsList.Count; i < newDevices.Count; i++)
            {
                SlaveDeviceDetailsList.Add(newDevices[i]);
                SlaveDevices.Add(new DeviceInfo(newDevices[i]));
            }
        }

        /// <summary>
        /// With the master selected, this depends on the master state. Otherwise a selected slave
        /// must exist and be outside OP, and with nothing selected it is false.
        /// </summary>
        public bool IsNonOpMessageVisible =>
            IsMasterSelected
                ? MasterInfo.State != EthercatState.ecatOP
                : IsSlaveDeviceSelected && SelectedDeviceDetails.State != EthercatState.ecatOP;

        public string NonOpMessage =>
            IsMasterSelected
                ? string.Format(LAN.MASTER_IN_NONOP_STATE_DATA_LIMITED, MasterInfo.State.ToTranslation())
                : (IsSlaveDeviceSelected
                    ? string.Format(LAN.DEV_IN_NONOP_STATE_DATA_LIMITED, SelectedDeviceDetails.State.ToTranslation())
                    : "");

        /// <summary>
        /// An offline slave gets its own note, any other selected slave state gets the general
        /// non-OP note, and no selection gives an empty string.
        /// </summary>
        public string NonOpInfoText =>
            IsMasterSelected
                ? LAN.FRAME_LOST_AVAILABLE_IN_OP :
                IsSlaveDeviceSelected
                    ? SelectedDeviceDetails.State == EthercatState.ecatOffline
                        ? LAN.OFFLINE_DATA_NOTE
                        : LAN.NON_OP_DATA_NOTE
                    : "";
    }

    public class DeviceUpdateSummary
    {
        public bool IsTopologyTreeRedrawingNeeded { set; get; }

        /// <summary>
        /// Addresses of slaves that need redrawing, with 0 added when the master changed.
        /// </summary>
        public List<ushort> DevicesInTopologyNeedRedrawing { get; } = new List<ushort>();

    }
}
