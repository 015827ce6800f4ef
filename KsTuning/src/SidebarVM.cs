/*
 * Backs the sidebar: it shows the subsystem's EtherCAT state, the runtime connection over OPC UA,
 * and opens the options window. EcatState and the two tooltips are computed on each read, from
 * SubsystemInfo.State and the OPC UA connection. The constructor raises change notifications for
 * EcatState and EcatConnectionTooltip whenever State changes. When the OPC UA connection comes up,
 * a callout flag is shown for 2.5 seconds. The connect command either starts a remote-runtime
 * connection through the runtime connector or, after a Yes, disconnects.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System.Threading.Tasks;

namespace KsTuning
{
    public class SidebarVM : ValidatableViewModel
    {
        private readonly IRuntimeConnector _runtimeConnector;

        public SidebarVM(
            IModules modules,
            IFunctionEnablingState functionEnablingState,
            FunctionSelection functionsVM,
            ProjectUI projectUI,
            ISubsystemModel subsystemInfo,
            IOpcUaConnection opcUaConnection,
            IRuntimeConnector runtimeConnector
            )
        {
            ProjectUI = projectUI;
            SubsystemInfo = subsystemInfo;
            // Both properties have no backing field and read State directly, so each State change
            // has to announce both of them for the view to re-read them.
            SubsystemInfo.DoWhenPropertyChanged(() => { RaisePropertyChanged(nameof(EcatState)); RaisePropertyChanged(nameof(EcatConnectionTooltip)); }, nameof(SubsystemInfo.State));
            FunctionEnablingState = functionEnablingState;
            Modules = modules;
            FunctionSelection = functionsVM;
            // Taken from Locator, not from the constructor arguments.
            ConnectionSettingsVM = Locator.ConnectionSettingsVM;
            OpcUaConnection = opcUaConnection;
            _runtimeConnector = runtimeConnector;

            // When IsConnected changes to true, the callout is shown and hidden again after 2500
            // ms. A disconnect during the delay does not cut the wait short. A reconnect during
            // the delay starts a second timer, and the first timer to finish hides the callout
            // early.
            OpcUaConnection.DoWhenPropertyChanged(async () =>
            {
                if (!OpcUaConnection.IsConnected)
                {
                    return;
                }

                IsRuntimeConnectedCalloutVisible = true;

                await Task.Delay(2500);

                IsRuntimeConnectedCalloutVisible = false;
            }, nameof(OpcUaConnection.IsConnected));
        }

        public IOpcUaConnection OpcUaConnection { get; }
        public FunctionSelection FunctionSelection { get; }
        public IFunctionEnablingState FunctionEnablingState { get; }
        public ISubsystemModel SubsystemInfo { get; }
        public IModules Modules { get; }
        public ConnectionSettingsVM ConnectionSettingsVM { get; }
        public ProjectUI ProjectUI { get; }
        private RelayCommand _settingsCommand;
        /// <summary>
        /// Opens OptionsView modally, owned by Application.Current.MainWindow; ShowDialog blocks
        /// until it closes.
        /// </summary>
        public RelayCommand SettingsCommand => _settingsCommand ?? (_settingsCommand = new RelayCommand(
              () =>
              {
                  var window = new OptionsView();
                  window.Owner = Application.Current.MainWindow;
                  window.ShowDialog();
              }));

        public string EcatConnectionTooltip
        {
            get
            {
                // Offline and OP get fixed connect and disconnect texts. Every other state has its
                // translated name formatted into CLICK_TO_SWITCH_TO_OP.
                switch (SubsystemInfo.State)
                {
                    case EthercatState.ecatOffline:
                        return LAN.KINGSTAR_IS_NOT_CONNECTED_TO_HW + Environment.NewLine + LAN.CLICK_TO_CONNECT;
                    case EthercatState.ecatOP:
                        return LAN.KINGSTAR_IS_CONNECTED_TO_HW + Environment.NewLine + LAN.CLICK_TO_DISCONNECT;
                    default:
                        return string.Format(LAN.CLICK_TO_SWITCH_TO_OP, SubsystemInfo.State.ToTranslation());
                }
            }
        }

        /// <summary>
        /// Short text for State, computed on every read and refreshed through the State
        /// notification set up in the constructor.
        /// </summary>
        public string EcatState
        {
            get { return SubsystemInfo.State.ToAbbreviation(); }
        }

        /// <summary>
        /// Checked in order: not connected, then local runtime, otherwise remote, with
        /// ConnectedHost filled into the format string.
        /// </summary>
        public string RuntimeConnectionTooltip
        {
            get
            {
                if (!OpcUaConnection.IsConnected)
                {
                    return LAN.NO_RUNTIME_CONNECTION + Environment.NewLine + LAN.CLICK_TO_CONNECT;
                }

                if (OpcUaConnection.IsLocalRuntimeConnected)
                {
                    return LAN.CONNECTED_TO_LOCAL_RUNTIME + Environment.NewLine + LAN.CLICK_TO_DISCONNECT;
                }

                return string.Format(LAN.CONNECTED_TO_RMOTE_RUNTIME, OpcUaConnection.ConnectedHost) + Environment.NewLine + LAN.CLICK_TO_DISCONNECT;
            }
        }

        private RelayCommand _opcUaconnectCommand;
        /// <summary>
        /// When not connected, the runtime connector's dialog handles the whole connection. When
        /// connected, any answer other than Yes leaves the connection open.
        /// </summary>
        public RelayCommand OpcUaConnectCommand => _opcUaconnectCommand ?? (_opcUaconnectCommand = new RelayCommand(
              () =>
              {
                  if (!OpcUaConnection.IsConnected)
                  {
                      _runtimeConnector.ConnectToRemoteRuntimeWithDialog();
                  }
                  else
                  {
                      var result = KMessageBox.Show(Locator.MainWindow, LAN.DISCONNECT_FROM_OPC_QUESTION, MessageBoxButton.YesNo);
                      if (result != MessageBoxResult.Yes)
                      {
                          return;
                      }
                      OpcUaConnection.Disconnect();
                  }
              }));

        /// <summary>
        /// The setter is private; only the timer set up in the constructor changes this flag, and
        /// it raises a notification only on a real change.
        /// </summary>
        public bool IsRuntimeConnectedCalloutVisible
        {
            get => _isRuntimeConnectedCalloutVisible;
            private set
            {
                if (_isRuntimeConnectedCalloutVisible == value) return;
                _isRuntimeConnectedCalloutVisible = value;
                RaisePropertyChanged(nameof(IsRuntimeConnectedCalloutVisible));
            }
        }

        private bool _isRuntimeConnectedCalloutVisible;
    }
}
