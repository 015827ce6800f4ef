/*
 * Drives the OPC UA connection dialog. The window collects host, instance number, user role and
 * password, and its view model validates them, works out whether Connect is enabled and runs the
 * connection. Connect first copies the choices into the shared RuntimeConnectionInfo. Then, under
 * a progress window, it connects to the controller, runs an optional caller callback and connects
 * to the KINGSTAR subsystem. The window closes with a true DialogResult only when Connect reports
 * success, and it refuses to close while IsConnecting is set.
 */
using System;
using System.Net.Sockets;
using MvvmValidation;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.OpcUa.Management;
using System.Management;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using RennoLix.KINGSTAR.OpcUa;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AppCore
{
    public partial class OpcUaConnectionDialog : Window
    {
        public OpcUaConnectionDialog()
        {
            InitializeComponent();
            // Focus is set once the view model arrives, because VM reads DataContext. In remote
            // mode an empty host box gets focus, otherwise the password box does; nothing is
            // focused when local is checked.
            DataContextChanged += (s, e) =>
            {
                if (!VM.IsConnectToLocalChecked)
                {
                    if (string.IsNullOrEmpty(VM.Host))
                    {
                        HostName.Focus();
                    }
                    else
                    {
                        Password.Focus();
                    }
                }
            };
        }

        /// <summary>
        /// The cast throws InvalidCastException if DataContext holds any other type; a null
        /// DataContext yields null, and the member access that follows then throws.
        /// </summary>
        private OpcUaConnectionDialogVM VM => (OpcUaConnectionDialogVM)DataContext;

        /// <summary>
        /// The password is read from the PasswordBox at click time. On a false result the dialog
        /// stays open so the user can try again.
        /// </summary>
        private async void Connect_Click(object sender, RoutedEventArgs e)
        {
            if (await VM.Connect(Password.Password))
            {
                DialogResult = true;
                Close();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (VM.IsConnecting)
            {   // do not close until connect has finished.
                e.Cancel = true;
            }
        }
    }

    /// <summary>
    /// View model behind the dialog; it takes its starting values from RuntimeConnectionInfo and
    /// writes the user's choices back into that same object when Connect runs.
    /// </summary>
    public class OpcUaConnectionDialogVM : ValidatableViewModelBase
    {
        private readonly IOpcUaConnection _opcUaConnection;
        private readonly Func<Task> _onControllerConnected;
        private readonly string _onControllerConnectedTaskDesc;
        private readonly RuntimeConnectionInfo _runtimeConnectionInfo;
        private readonly IProgressWindow _progressWindow;
        private readonly IKMessageBoxService _kMessageBoxService;

        public OpcUaConnectionDialogVM(
            RuntimeConnectionInfo runtimeConnectionInfo,
            IKsRuntimeDetector ksRuntimeDetector,
            IOpcUaConnection opcUaConnection,
            IProgressWindow progressWindow,
            IKMessageBoxService kMessageBoxService,
            Func<Task> onControllerConnected = null,
            string onControllerConnectedTaskDesc = null)
        {
            // SelectedHost starts at the most recent host, or null when the list is empty, in
            // which case Host falls back to NewHostInput.
            RecentHosts = runtimeConnectionInfo.RecentOpcUaServerHosts;
            SelectedHost = RecentHosts.FirstOrDefault();

            LocalInstanceInput = runtimeConnectionInfo.KingStarLocalInstance.ToString();
            RemoteInstanceInput = runtimeConnectionInfo.KingStarRemoteInstance.ToString();

            // The rule checks the parsed value: "64" parses but breaks the 0 to 63 range, so
            // HasErrors turns true and IsConnectEnabled turns false.
            Validator.ActivateRule(nameof(LocalInstanceInput), () =>
                RuleResultHelper.AssertBetween_andNotNull(LocalInstanceInputVal, 0, 63, IncludeLimit.MinAndMax));

            Validator.ActivateRule(nameof(RemoteInstanceInput), () =>
            RuleResultHelper.AssertBetween_andNotNull(RemoteInstanceInputVal, 0, 63, IncludeLimit.MinAndMax));

            // IsConnectEnabled depends on HasErrors, so every change of HasErrors re-announces it.
            this.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(IsConnectEnabled)), nameof(HasErrors));


            // DefaultUserRole must be Api or Full, the only items UserRolesValues yields; any
            // other value makes First throw.
            SelectedUserRole = UserRolesValues.First(b => (UserRole)b.Value == runtimeConnectionInfo.DefaultUserRole);

            // Without an installed runtime, the multiple-instances query is skipped and local mode
            // starts unchecked, whatever the saved default says.
            IsRuntimeInstalled = ksRuntimeDetector.IsKsRuntimeInstalled();
            IsMultipleInstancesConfigured = IsRuntimeInstalled && ksRuntimeDetector.IsMultipleInstancesConfigured();
            IsConnectToLocalChecked = IsRuntimeInstalled && runtimeConnectionInfo.IsConnectLocalByDefault;

            _runtimeConnectionInfo = runtimeConnectionInfo;
            _opcUaConnection = opcUaConnection;
            _onControllerConnected = onControllerConnected;
            _onControllerConnectedTaskDesc = onControllerConnectedTaskDesc;
            _progressWindow = progressWindow;
            _kMessageBoxService = kMessageBoxService;
        }

        // Host Name

        public IEnumerable<string> RecentHosts { get; }

        string _selectedHost;

        public string SelectedHost
        {
            get => _selectedHost;
            set
            {
                // The ordinal comparison skips notifications when the text is unchanged. Host and
                // IsConnectEnabled are re-announced because both are derived from this value.
                if (string.Equals(_selectedHost, value, StringComparison.Ordinal))
                {
                    return;
                }
                _selectedHost = value;
                RaisePropertyChanged(nameof(Host));
                RaisePropertyChanged(nameof(IsConnectEnabled));
                RaisePropertyChanged(nameof(SelectedHost));
            }
        }

        private string _newHostInput;
        public string NewHostInput
        {
            get => _newHostInput;
            set
            {
                if (string.Equals(_newHostInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _newHostInput = value;
                RaisePropertyChanged(nameof(Host));
                RaisePropertyChanged(nameof(IsConnectEnabled));
                RaisePropertyChanged(nameof(NewHostInput));
            }
        }

        /// <summary>
        /// A non-empty SelectedHost wins. For example, SelectedHost null with NewHostInput "plc1"
        /// gives "plc1".
        /// </summary>
        public string Host => !string.IsNullOrEmpty(SelectedHost) ? SelectedHost : NewHostInput;


        /// <summary>
        /// Example: in remote mode with Host "plc1", remote box "5" and no errors, the result is
        /// true, and clearing Host makes it false. In local mode only the local box must parse, and
        /// Host is not checked.
        /// </summary>
        public bool IsConnectEnabled => HasErrors ? false :
                                        IsConnectToLocalChecked ? LocalInstanceInputVal != null :
                                        RemoteInstanceInputVal != null && !string.IsNullOrEmpty(Host);

        // Local/Remote Instance Input

        private string _localInstanceInput;
        public string LocalInstanceInput
        {
            get => _localInstanceInput;
            set
            {
                if (string.Equals(_localInstanceInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _localInstanceInput = value;
                RaisePropertyChanged(nameof(LocalInstanceInputVal));
                RaisePropertyChanged(nameof(IsConnectEnabled));
                RaisePropertyChanged(nameof(InstanceInputVal));
                RaisePropertyChanged(nameof(LocalInstanceInput));
            }
        }

        /// <summary>
        /// Recomputed on every read from the text through ToInt; a null result counts as not ready
        /// for IsConnectEnabled.
        /// </summary>
        public int? LocalInstanceInputVal => LocalInstanceInput.ToInt();

        private string _remoteInstanceInput;
        public string RemoteInstanceInput
        {
            get => _remoteInstanceInput;
            set
            {
                if (string.Equals(_remoteInstanceInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _remoteInstanceInput = value;
                RaisePropertyChanged(nameof(RemoteInstanceInputVal));
                RaisePropertyChanged(nameof(IsConnectEnabled));
                RaisePropertyChanged(nameof(InstanceInputVal));
                RaisePropertyChanged(nameof(RemoteInstanceInput));
            }
        }

        public int? RemoteInstanceInputVal => RemoteInstanceInput.ToInt();

        /// <summary>
        /// Reads .Value on the box for the current mode, so it throws when that box has no number;
        /// IsConnectEnabled is false in exactly that case.
        /// </summary>
        public int InstanceInputVal => IsConnectToLocalChecked ? LocalInstanceInputVal.Value : RemoteInstanceInputVal.Value;

        // Checkboxes
        bool _isRuntimeInstalled;
        public bool IsRuntimeInstalled
        {
            get => _isRuntimeInstalled;
            private set
            {
                if (_isRuntimeInstalled == value)
                {
                    return;
                }
                _isRuntimeInstalled = value;
                RaisePropertyChanged(nameof(IsRuntimeInstalled));
            }
        }

        bool _isMultipleInstancesConfigured;
        public bool IsMultipleInstancesConfigured
        {
            get => _isMultipleInstancesConfigured;
            private set
            {
                if (_isMultipleInstancesConfigured == value)
                {
                    return;
                }
                _isMultipleInstancesConfigured = value;
                RaisePropertyChanged(nameof(IsMultipleInstancesConfiguredAndConnectedToLocalChecked));
                RaisePropertyChanged(nameof(IsMultipleInstancesConfigured));
            }
        }
        bool _isConnectoToLocalChecked;
        public bool IsConnectToLocalChecked
        {
            get => _isConnectoToLocalChecked;
            set
            {
                if (_isConnectoToLocalChecked == value)
                {
                    return;
                }
                // Switching mode changes which box InstanceInputVal and IsConnectEnabled read, so
                // both are re-announced.
                _isConnectoToLocalChecked = value;
                RaisePropertyChanged(nameof(IsConnectEnabled));
                RaisePropertyChanged(nameof(InstanceInputVal));
                RaisePropertyChanged(nameof(IsMultipleInstancesConfiguredAndConnectedToLocalChecked));
                RaisePropertyChanged(nameof(IsConnectToLocalChecked));
            }
        }

        /// <summary>
        /// True only when the runtime reports multiple instances and local mode is chosen; both
        /// input setters raise this property.
        /// </summary>
        public bool IsMultipleInstancesConfiguredAndConnectedToLocalChecked => IsMultipleInstancesConfigured && IsConnectToLocalChecked;

        // user roles

        public IEnumerable<BindingItem> UserRolesValues
        {
            get
            {
                // Each enumeration yields new BindingItem objects, so any matching against them
                // relies on BindingItem.Equals.
                yield return new BindingItem { Value = UserRole.Api, Text = UserRole.Api.ToTranslation() };
                yield return new BindingItem { Value = UserRole.Full, Text = UserRole.Full.ToTranslation() };
            }
        }

        BindingItem _selectedUserRole;
        public BindingItem SelectedUserRole
        {
            get => _selectedUserRole;
            set
            {
                if (_selectedUserRole.Equals(value))
                {
                    return;
                }

                _selectedUserRole = value;
                RaisePropertyChanged(nameof(SelectedUserRoleVal));
                RaisePropertyChanged(nameof(SelectedUserRole));
            }
        }

        UserRole SelectedUserRoleVal => (UserRole)SelectedUserRole.Value;

        /// <summary>
        /// Settings are written into RuntimeConnectionInfo before connecting, so they are kept even
        /// when the connection then fails. The returned bool is whatever InvokeWithErrorHandling
        /// reports for the wrapped work.
        /// </summary>
        public async Task<bool> Connect(string password)
        {
            var connectionErrorHandler = new ConnectionErrorHandler(_kMessageBoxService);
            return await connectionErrorHandler.InvokeWithErrorHandling(async () =>
            {
                UpdateRuntimeConnectionInfo();
                await ConnectCore(password);
            });
        }

        // -----------------------------------------------------------------------
        //                               PRIVATE
        // -----------------------------------------------------------------------

        // If we connect to Remote and a KS instance is already running
        // we get a warning after the login was successfull

        bool _isConnecting;
        /// <summary>
        /// True only while ConnectCore runs; the window's Closing handler reads it to block
        /// closing.
        /// </summary>
        public bool IsConnecting
        {
            get => _isConnecting;
            private set
            {
                if (_isConnecting == value)
                {
                    return;
                }
                _isConnecting = value;
                RaisePropertyChanged(nameof(IsConnecting));
            }
        }

        /// <summary>
        /// The steps run in a fixed order: controller login, then the optional caller callback with
        /// its own progress text, then the KINGSTAR subsystem connection. The login warning is
        /// shown only after all three succeed. An exception skips the warning, while the finally
        /// block and the using block still reset IsConnecting and dispose the progress window.
        /// </summary>
        private async Task ConnectCore(string password)
        {
            var connectMessage = IsConnectToLocalChecked ? KsLanguage.LAN.CONNECTING_TO_LOCAL : string.Format(KsLanguage.LAN.CONNECT_TO_HOST, Host);

            using (var progress = _progressWindow.Show(connectMessage))
            {
                IsConnecting = true;
                try
                {
                    // Connect To OPC UA
                    var warning = await _opcUaConnection.ConnectToController(Host, ConnectionUserRole, password, InstanceInputVal);
                    if(_onControllerConnectedTaskDesc != null)
                    {
                        progress.SetMessage(_onControllerConnectedTaskDesc);
                    }
                    // A null callback becomes a completed task, so the await needs no separate
                    // null branch.
                    await (_onControllerConnected?.Invoke() ?? Task.CompletedTask);
                    // Restores the connect text, which the callback description may have replaced.
                    progress.SetMessage(connectMessage);
                    await _opcUaConnection.ConnectToKsSubsystem(Host, InstanceInputVal, ConnectionUserRole, password);
                    if (!string.IsNullOrEmpty(warning))
                    {
                        _kMessageBoxService.ShowDialogue(warning);
                    }
                }
                finally
                {
                    IsConnecting = false;
                }
            }
        }

        private void UpdateRuntimeConnectionInfo()
        {
            // Host and role are stored only for remote connections, because local mode connects as
            // UserRole.Local regardless of the role selection.
            _runtimeConnectionInfo.IsConnectLocalByDefault = IsConnectToLocalChecked;
            if (!IsConnectToLocalChecked)
            {
                _runtimeConnectionInfo.AddRecentHost(Host);
                _runtimeConnectionInfo.DefaultUserRole = SelectedUserRoleVal;
            }
            // Both boxes are read with .Value whichever mode is chosen, so each must hold a number
            // here or this throws before any connection is tried.
            _runtimeConnectionInfo.KingStarLocalInstance = LocalInstanceInputVal.Value;
            _runtimeConnectionInfo.KingStarRemoteInstance = RemoteInstanceInputVal.Value;
        }

        UserRole ConnectionUserRole => IsConnectToLocalChecked ? UserRole.Local : SelectedUserRoleVal;
    }
}
