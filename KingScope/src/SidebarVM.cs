/*
 * View model for the sidebar. It mirrors the current zoom/pan target into a display text, a
 * channel flag and a selected channel. It reports the EtherCAT and runtime connection states as
 * tooltips and offers commands to connect or disconnect the runtime and to open the options
 * dialog. The constructor wires it to change notifications from the zoom/pan manager, the runtime
 * connection and the main model, so these values refresh without polling. It also checks that
 * every user-variable channel still names a variable that exists.
 */
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace RennoLix.KINGSTAR.Scope {
    public class SidebarVM : ViewModelBase {
        private readonly IZoomPanTargetManager _zoomPanTargetManager;
        private readonly IRuntimeConnector _runtimeConnector;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly IChannelsOwner _manager;
        private readonly IUserVariables _userVariables;

        public SidebarVM(IChannelsOwner manager, MainWindowVM mainVM, IXAxisInfo xAxisInfo,
            IUserVariables userVariables, IZoomPanTargetManager zoomPanTargetManager,
            IOpcUaConnection opcUaConnection, IRuntimeConnector runtimeConnector,
            IKMessageBoxService kMessageBoxService, IKsRuntimeDetector ksRuntimeDetector) {
            _manager = manager;
            MainVM = mainVM;
            XAxisInfo = xAxisInfo;
            _userVariables = userVariables;
            _zoomPanTargetManager = zoomPanTargetManager;
            // Installation is checked once here; IsRuntimeInstalled never changes afterwards.
            IsRuntimeInstalled = ksRuntimeDetector.IsKsRuntimeInstalled();

            // Called before subscribing so the target values are correct from the start, not only
            // after the first change.
            UpdateYTarget();
            _zoomPanTargetManager.PropertyChanged += (s, e) => {
                if (e.PropertyName == nameof(_zoomPanTargetManager.ZoomPanTarget))
                    UpdateYTarget();
            };

            OpcUaConnection = opcUaConnection;
            // On each IsConnected change that leaves the connection up, the callout shows for 2500
            // ms and then hides; a change to disconnected leaves the callout as it is.
            OpcUaConnection.DoWhenPropertyChanged(async () => {
                if (!OpcUaConnection.IsConnected) return;

                IsRuntimeConnectedCalloutVisible = true;
                await Task.Delay(2500);
                IsRuntimeConnectedCalloutVisible = false;
            }, nameof(OpcUaConnection.IsConnected));
            // The tooltips follow the EtherCAT link and the runtime connection.
            mainVM.KsModel.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(EcatConnectionTooltip)), nameof(IKsModel.IsEcatLinkStarted));
            OpcUaConnection.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(RuntimeConnectionTooltip)),
                nameof(OpcUaConnection.IsConnected), nameof(OpcUaConnection.IsLocalRuntimeConnected), nameof(OpcUaConnection.ConnectedHost));
            _runtimeConnector = runtimeConnector;
            _kMessageBoxService = kMessageBoxService;
        }

        private void UpdateYTarget() {
            var zoomPanTarget = _zoomPanTargetManager.ZoomPanTarget;
            // A null target means all Y axes share zoom and pan, shown as "All"; otherwise the
            // target's display id is shown.
            YTargetText = zoomPanTarget == null ? "All" : zoomPanTarget.IdForDisplay;
            IsChannelZoomPanTarget = zoomPanTarget?.IsChannel ?? false;
            if (zoomPanTarget == null) return;
            // A channel target becomes the selected channel, while a group target selects the
            // first channel of the owner's list. With no target, the selection is kept as it was.
            SelectedChannel = zoomPanTarget.IsChannel ? (Channel) zoomPanTarget : _manager.Channels[0];
        }

        public IOpcUaConnection OpcUaConnection { get; }

        private IXAxisInfo _xAxisInfo;
        public IXAxisInfo XAxisInfo {
            get { return _xAxisInfo; }
            private set {
                if (Equals(_xAxisInfo, value)) {
                    return;
                }

                _xAxisInfo = value;
                RaisePropertyChanged("XAxisInfo");
            }
        }

        private MainWindowVM _mainVM;
        public MainWindowVM MainVM {
            get { return _mainVM; }
            private set {
                if (Equals(_mainVM, value)) {
                    return;
                }

                _mainVM = value;
                // EcatConnectionTooltip reads through MainVM, so it must be raised again whenever
                // MainVM changes.
                RaisePropertyChanged(nameof(EcatConnectionTooltip));
                RaisePropertyChanged("MainVM");
            }
        }

        private string _yTargetText;
        public string YTargetText {
            get { return _yTargetText; }
            set {
                if (string.Equals(_yTargetText, value, StringComparison.Ordinal)) {
                    return;
                }

                _yTargetText = value;
                RaisePropertyChanged("YTargetText");
            }
        }

        private bool _isChannelZoomPanTarget;
        public bool IsChannelZoomPanTarget {
            get { return _isChannelZoomPanTarget; }
            set {
                if (_isChannelZoomPanTarget == value) {
                    return;
                }

                _isChannelZoomPanTarget = value;
                RaisePropertyChanged("IsChannelZoomPanTarget");
            }
        }

        private Channel _selectedChannel;
        public Channel SelectedChannel {
            get { return _selectedChannel; }
            set {
                if (Equals(_selectedChannel, value)) {
                    return;
                }

                _selectedChannel = value;
                RaisePropertyChanged("SelectedChannel");
            }
        }

        /// <summary>
        /// Passing null to the manager makes all Y axes the target, which UpdateYTarget shows as
        /// "All".
        /// </summary>
        internal void SetAllYAxesAsZoomPanTarget() {
            _zoomPanTargetManager.ChangeZoomPanTarget(null);
        }

        public bool CheckUserVariableChannels()
        {
            // Collects the user-variable info of every channel logged as a user variable, deleted
            // ones included, since no IsDeleted filter applies here.
            var definedUserVariables = _manager.Channels.Where(d => d.LogType == LogType.UserVariable).Select(d => d.UserVariableInfo);
            var currentVars = _userVariables.GetUserVariables();
            var notExistPocVariable = definedUserVariables.Where(d => !currentVars.ContainsVariable(d));
            // Each missing variable gets its own message showing its index and name in quotes, and
            // the check then returns false. It returns true when every variable was found,
            // including when there are none.
            if (notExistPocVariable.Count() > 0)
            {
                foreach (var item in notExistPocVariable)
                    KMessageBox.Show(WindowLocator.MainWindow, string.Format(LAN.USER_VAR_NOT_EXIST, string.Format("\"{0} {1}\"", item.Index, item.Name)));
                return false;
            }
            return true;
        }

        public string EcatConnectionTooltip {
            get {
                // A null connected text gives an empty tooltip; the disconnected text adds a
                // second line saying recording is disabled.
                if (MainVM.KsModel.IsEcatLinkStarted)
                    return $"{LAN.KINGSTAR_IS_CONNECTED_TO_HW ?? ""}";
                else
                    return $"{LAN.KINGSTAR_IS_NOT_CONNECTED_TO_HW}{Environment.NewLine}{LAN.RECORDING_IS_DISABLED}";
            }
        }

        public string RuntimeConnectionTooltip {
            get {
                // Three cases, in order: not connected, connected to the local runtime, or
                // connected to a remote host whose name is inserted into the text; each case ends
                // with a click hint.
                if (!OpcUaConnection.IsConnected)
                    return $"{LAN.NO_RUNTIME_CONNECTION}{Environment.NewLine}{LAN.CLICK_TO_CONNECT}";

                if (OpcUaConnection.IsLocalRuntimeConnected)
                    return $"{LAN.CONNECTED_TO_LOCAL_RUNTIME}{Environment.NewLine}{LAN.CLICK_TO_DISCONNECT}";

                return string.Format(LAN.CONNECTED_TO_RMOTE_RUNTIME, OpcUaConnection.ConnectedHost) + Environment.NewLine + LAN.CLICK_TO_DISCONNECT;
            }
        }

        /// <summary>
        /// A plain pass-through; this class raises no change notification for it.
        /// </summary>
        public bool IsOpcUaConnected => OpcUaConnection.IsConnected;

        private RelayCommand _opcUaconnectCommand;
        public RelayCommand OpcUaConnectCommand {
            get {
                return _opcUaconnectCommand ?? (_opcUaconnectCommand = new RelayCommand(
                    () => {
                        // One command toggles the connection: when it is down, it opens the
                        // remote-runtime connect dialog; when it is up, it disconnects only after
                        // the user answers Yes.
                        if (!OpcUaConnection.IsConnected) {
                            _runtimeConnector.ConnectToRemoteRuntimeWithDialog();
                        } else {
                            if (_kMessageBoxService.ShowDialogue(LAN.DISCONNECT_FROM_OPC_QUESTION, MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

                            OpcUaConnection.Disconnect();
                        }
                    }));
            }
        }


        private bool _isRuntimeConnectedCalloutVisible;
        public bool IsRuntimeConnectedCalloutVisible {
            get { return _isRuntimeConnectedCalloutVisible; }
            private set {
                if (_isRuntimeConnectedCalloutVisible == value) {
                    return;
                }

                _isRuntimeConnectedCalloutVisible = value;
                RaisePropertyChanged(nameof(IsRuntimeConnectedCalloutVisible));
            }
        }

        public bool IsRuntimeInstalled { get; }

        private RelayCommand _SettingsCommandCommand;
        public RelayCommand SettingsCommand {
            get {
                return _SettingsCommandCommand ?? (_SettingsCommandCommand = new RelayCommand(
                    () => { new OptionsView() { Owner = Application.Current.MainWindow }.ShowDialog(); }));
            }
        }
    }
}
