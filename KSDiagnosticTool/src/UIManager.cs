/*
 * Drives the diagnostic screen from each new subsystem snapshot. UpdateUI first awaits the device
 * manager's merge of the snapshot, then rebuilds the tree from its result, then lets five
 * error-row managers recompute their tables from the same slave device details. Each manager's
 * Rows collection is watched so the matching tab title, which shows a row count, is re-announced
 * to the UI whenever rows change. ClearUI empties everything by feeding the row managers an empty
 * sequence, and the search text installs a filter on the default view of the device details list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

using log4net;
using System.Windows.Data;
using System.Collections.Specialized;

namespace DiagnosticTool
{
    public class UIManager : PropertyChangedBase, IUIManager
    {
        private readonly INodeSelector _nodeSelector;
        private string _searchInput;

        public UIManager(INodeSelector nodeSelector, IDeviceManager deviceManager, ITreeManager treeManager, 
            IErrorRowManager<ErrorCounterRow, object> errorCounterManager, IErrorRowManager<ErrorCodeRow, object> errorCodeManager,
            IErrorRowManager<StateMismatchRow, EthercatState> stateMismatchManager, IErrorRowManager<OfflineRow, object> offlineRowManager, IErrorRowManager<PortDisconnectedRow, object> portDisconnectedRowManager)
        {
            _nodeSelector = nodeSelector;
            DeviceManager = deviceManager;
            TreeManager = treeManager;
            ErrorCounterManager = errorCounterManager;
            ErrorCodeManager = errorCodeManager;
            StateMismatchManager = stateMismatchManager;
            OfflineRowManager = offlineRowManager;
            PortDisconnectedRowManager = portDisconnectedRowManager;

            // These handlers make the view re-read each title after its Rows change, since a
            // title's count is computed on read and has no change notification of its own.
            ErrorCounterManager.Rows.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
            {
                RaisePropertyChanged(nameof(ErrorCounterTitle));
            };

            ErrorCodeManager.Rows.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
            {
                RaisePropertyChanged(nameof(ErrorCodeTitle));
            };

            StateMismatchManager.Rows.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
            {
                RaisePropertyChanged(nameof(StateMismatchTitle));
            };

            OfflineRowManager.Rows.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
            {
                RaisePropertyChanged(nameof(OfflineTitle));
            };

            PortDisconnectedRowManager.Rows.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
            {
                RaisePropertyChanged(nameof(PortDisconnectedTitle));
            };
        }

        public ITreeManager TreeManager { get; }
        public IDeviceManager DeviceManager { get; }
        public IErrorRowManager<ErrorCounterRow, object> ErrorCounterManager { get; }
        public IErrorRowManager<ErrorCodeRow, object> ErrorCodeManager { get; }
        public IErrorRowManager<StateMismatchRow, EthercatState> StateMismatchManager { get; }
        public IErrorRowManager<OfflineRow, object> OfflineRowManager { get; }
        public IErrorRowManager<PortDisconnectedRow, object> PortDisconnectedRowManager { get; }

        public async Task UpdateUI(SubsystemDiagnostics2 diag)
        {
            // Devices must be updated before the tree and rows, because both read the device
            // manager's state that this call just refreshed.
            DeviceUpdateSummary updateSummary = await DeviceManager.UpdateMasterAndSlaves(diag);

            TreeManager.UpdateTree(updateSummary, DeviceManager.SlaveDevices, DeviceManager.MasterInfo);

            SmartCollection<DeviceDetails> deviceDetails = DeviceManager.SlaveDeviceDetailsList;

            ErrorCounterManager.UpdateRows(deviceDetails, null);
            ErrorCodeManager.UpdateRows(deviceDetails, null);
            // Only the state-mismatch rows get extra input: the subsystem state the slaves are
            // compared against; the other managers take null.
            StateMismatchManager.UpdateRows(deviceDetails, diag.SubsystemState);

            OfflineRowManager.UpdateRows(deviceDetails, null);
            PortDisconnectedRowManager.UpdateRows(deviceDetails, null);
        }

        public void ClearUI()
        {
            TreeManager.RemoveTree();
            DeviceManager.ClearSlaveDevices();

            // An empty sequence is passed rather than a separate clear call, so each manager
            // computes no rows and its title falls back to the bare label.
            ErrorCounterManager.UpdateRows(Enumerable.Empty<DeviceDetails>(), null);
            ErrorCodeManager.UpdateRows(Enumerable.Empty<DeviceDetails>(), null);
            // No subsystem state remains after a clear, so the enum's default value is passed.
            StateMismatchManager.UpdateRows(Enumerable.Empty<DeviceDetails>(), default(EthercatState));

            OfflineRowManager.UpdateRows(Enumerable.Empty<DeviceDetails>(), null);
            PortDisconnectedRowManager.UpdateRows(Enumerable.Empty<DeviceDetails>(), null);
        }

        public void SelectDevice(ushort deviceAddress)
        {
            // Selection goes through the shared node selector, so the tree and other views
            // subscribed to it follow the chosen device.
            _nodeSelector.SelectNode(new DeviceSelectionData
            {
                Address = deviceAddress,
                Type = NodeType.Device
            });
        }

        public string AllDevicesSearchInput 
        {
            get
            {
                return _searchInput;
            }
            set
            {
                // Setting the same text again does nothing, so the filter is not reinstalled and
                // the view is not refreshed for nothing.
                if (_searchInput != value)
                {
                    _searchInput = value;
                    RaisePropertyChanged(nameof(AllDevicesSearchInput));
                    // Assigning Filter on the default view makes the collection view refresh at
                    // once. The lambda reads the _searchInput field when it runs, not a captured
                    // copy.
                    CollectionViewSource.GetDefaultView(DeviceManager.SlaveDeviceDetailsList).Filter = (obj) =>
                    {
                        if (obj is DeviceDetails deviceDetails)
                        {
                            // Case-insensitive substring match over six fields, so "10" matches
                            // address 10, address 1001 or any serial containing 10; an empty
                            // search text matches every device.
                            return 
                            deviceDetails.Name.IndexOf(_searchInput, StringComparison.OrdinalIgnoreCase) >= 0
                            || deviceDetails.Address.ToString().IndexOf(_searchInput, StringComparison.OrdinalIgnoreCase) >= 0
                            || deviceDetails.VendorIdText.IndexOf(_searchInput, StringComparison.OrdinalIgnoreCase) >= 0
                            || deviceDetails.ProductCodeText.IndexOf(_searchInput, StringComparison.OrdinalIgnoreCase) >= 0
                            || deviceDetails.RevisionNoText.IndexOf(_searchInput, StringComparison.OrdinalIgnoreCase) >= 0
                            || deviceDetails.SerialNo.ToString().IndexOf(_searchInput, StringComparison.OrdinalIgnoreCase) >= 0;
                        }
                        // Items that are not DeviceDetails are always hidden.
                        return false;
                    };
                }
            }
        }

        public string ErrorCounterTitle
        {
            get
            {
                // Shows the count only when rows exist, for example the tab label followed by "
                // (3)"; with no rows just the label appears.
                return ErrorCounterManager.Rows.Any()
                    ? $"{KsLanguage.LAN.ERROR_COUNTER_TAB} ({ErrorCounterManager.Rows.Count})"
                    : KsLanguage.LAN.ERROR_COUNTER_TAB;
            }
        }

        public string ErrorCodeTitle
        {
            get
            {
                return ErrorCodeManager.Rows.Any()
                    ? $"{KsLanguage.LAN.ERROR_CODE_TAB} ({ErrorCodeManager.Rows.Count})"
                    : KsLanguage.LAN.ERROR_CODE_TAB;
            }
        }
        public string StateMismatchTitle
        {
            get
            {
                return StateMismatchManager.Rows.Any()
                    ? $"{KsLanguage.LAN.STATE_MISMATCH_TAB} ({StateMismatchManager.Rows.Count})"
                    : KsLanguage.LAN.STATE_MISMATCH_TAB;
            }
        }

        public string OfflineTitle 
        {
            get
            {
                return OfflineRowManager.Rows.Any()
                    ? $"{KsLanguage.LAN.OFFLINE_TAB} ({OfflineRowManager.Rows.Count})"
                    : KsLanguage.LAN.OFFLINE_TAB;
            }
        }

        public string PortDisconnectedTitle
        {
            get
            {
                return PortDisconnectedRowManager.Rows.Any()
                    ? $"{KsLanguage.LAN.PORT_DISCONNECTED_TAB} ({PortDisconnectedRowManager.Rows.Count})"
                    : KsLanguage.LAN.PORT_DISCONNECTED_TAB;
            }
        }
    }
}
