/*
 * Acts as the top-level view model of the main window. It receives the model, channel owner, chart
 * and recorder through its constructor, opens the group and Y-axis editor dialogs, starts the
 * runtime connection and runs the shutdown sequence. Its title follows the runtime connection
 * info.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace RennoLix.KINGSTAR.Scope
{
    public class MainWindowVM : ValidatableViewModelBase
    {
        private readonly IRuntimeConnector _runtimeConnector;
        private readonly IOpcUaConnection _opcUaConnection;
        private readonly RuntimeConnectionInfo _runtimeConnectionInfo;

        private IKsModel _ksModel;
        private IChannelsOwner _channelsOwner;
        private ChannelsOwnerVM _channelsOwnerVM;
        private ISciChartVM _sciChartVM;
        private IRecorderVM _recorderVM;

        public MainWindowVM(IKsModel ksModel, IChannelsOwner manager, ChannelsOwnerVM managerVM, ISciChartVM chartVM, IRecorderVM recorderVM, IRuntimeConnector runtimeConnector,
            IOpcUaConnection opcUaConnection, RuntimeConnectionInfo runtimeConnectionInfo)
        {
            KsModel = ksModel;
            ChannelsOwnerVM = managerVM;
            ChannelsOwner = manager;
            SciChartVM = chartVM;
            RecorderVM = recorderVM;
            _runtimeConnector = runtimeConnector;
            _opcUaConnection = opcUaConnection;
            _runtimeConnectionInfo = runtimeConnectionInfo;
            // Any property change on the connection info, not only KingStarInstance, makes the
            // title refresh.
            _runtimeConnectionInfo.PropertyChanged += (o, e) => RaisePropertyChanged(nameof(Title));
        }

        #region Public Properties

        public IKsModel KsModel
        {
            get { return _ksModel; }
            private set
            {
                if (Equals(_ksModel, value)) return;
                _ksModel = value;
                RaisePropertyChanged("KsModel");
            }
        }

        public IChannelsOwner ChannelsOwner
        {
            get { return _channelsOwner; }
            private set
            {
                if (Equals(_channelsOwner, value)) return;
                _channelsOwner = value;
                // EditGroupsCommand reads ChannelsOwner and ChannelsOwnerVM only when it runs, so
                // this notification just prompts bindings to re-query the same cached command.
                RaisePropertyChanged("EditGroupsCommand");
                RaisePropertyChanged("ChannelsOwner");
            }
        }

        public ChannelsOwnerVM ChannelsOwnerVM
        {
            get { return _channelsOwnerVM; }
            private set
            {
                if (Equals(_channelsOwnerVM, value)) return;
                _channelsOwnerVM = value;
                RaisePropertyChanged("EditGroupsCommand");
                RaisePropertyChanged("ChannelsOwnerVM");
            }
        }

        public ISciChartVM SciChartVM
        {
            get { return _sciChartVM; }
            private set
            {
                if (Equals(_sciChartVM, value)) return;
                _sciChartVM = value;
                RaisePropertyChanged("SciChartVM");
            }
        }

        public IRecorderVM RecorderVM
        {
            get { return _recorderVM; }
            private set
            {
                if (Equals(_recorderVM, value)) return;
                _recorderVM = value;
                RaisePropertyChanged("RecorderVM");
            }
        }

        private RelayCommand _editGroupsCommand;
        public RelayCommand EditGroupsCommand
        {
            get
            {
                return _editGroupsCommand ??
                    (_editGroupsCommand = new RelayCommand(
                        () =>
                        {
                            // Each run creates a fresh editor view model and a modal dialog owned
                            // by the main window. ShowDialog blocks until the dialog closes.
                            var vm = new GroupEditorVM(ChannelsOwner, ChannelsOwnerVM);
                            var editor = new GroupEditor() { DataContext = vm, Owner = Application.Current.MainWindow };
                            editor.ShowDialog();
                        }));
            }
        }

        private RelayCommand _editYAxesCommand;
        public RelayCommand EditYAxesCommand
        {
            get
            {
                return _editYAxesCommand ??
                    (_editYAxesCommand = new RelayCommand(() =>
                    {
                        // Opened modally over the main window; no DataContext is set here.
                        var editor = new YAxesEditor() { Owner = Application.Current.MainWindow };
                        editor.ShowDialog();
                    }));
            }
        }

        #endregion

        public void Initialize()
        {
            // The initial connection is left entirely to the runtime connector.
            _runtimeConnector.ConnectToRemoteRuntimeWithDialog();
        }

        /// <summary>
        /// Order matters here. Connection settings are copied into the user settings before those
        /// are saved, and the OPC UA link is closed before the closing message goes out. The final
        /// sleep blocks the calling thread for ChannelRowVM.UPDATE_ROLLOVER_VALUES_INTERVAL.
        /// </summary>
        public void MainWindowClosing()
        {
            _runtimeConnectionInfo.SaveTo(new ConnectionUserSettings(App.SettingsManager.Settings));
            App.SettingsManager.SaveUserSettings();

            _opcUaConnection.Disconnect();

            Messenger.Default.Send(new MainWindowClosingMessage());
            System.Threading.Thread.Sleep(ChannelRowVM.UPDATE_ROLLOVER_VALUES_INTERVAL); // wait to close task io exceptions occur on async methods of ks core api
        }

        /// <summary>
        /// For instance 2 the title is "2", the translated scope name, then the translated
        /// master-instance word and 2 in parentheses. An instance of 0 or below shows the scope
        /// name alone.
        /// </summary>
        public string Title => _runtimeConnectionInfo.KingStarInstance > 0 ? $"{_runtimeConnectionInfo.KingStarInstance} {KsLanguage.LAN.KINGSTAR_SCOPE} ({ KsLanguage.LAN.MASTER_INSTANCE} {_runtimeConnectionInfo.KingStarInstance})" : KsLanguage.LAN.KINGSTAR_SCOPE;
    }
}
