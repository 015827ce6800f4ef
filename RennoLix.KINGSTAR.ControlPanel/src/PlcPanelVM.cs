/*
 * Backs the PLC panel and exposes the PLC state, starter, stopper, code and OPC UA objects. It
 * switches the PLC between started and stopped. It keeps an error flag that is true when the PLC
 * reports Started while the TCP/IP stack is not running. Stopping asks for confirmation when
 * EtherCAT is connected and PLC code is executing. Starting may also start OPC UA when a registry
 * setting is present.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class PlcPanelVM : PropertyChangedBase
    {
        public IPlcState PlcState { get; }
        public IPlcStarter PlcStarter { get; }
        public IPlcStopper PlcStopper { get; }
        public IPlcCode PlcCode { get; }
        public IPlcOpcUA PlcOpcUA { get; }
        private readonly IKsState _ksState;
        private readonly IRtxStatusCache _rtxStatusCache;
        private readonly ISwitchingCounter _switchingCounter;
        private readonly IKMessageBoxService _kMessageBoxService;

        public PlcPanelVM(
            IKsState ksState,
            IRtxStatusCache rtxStatusCache,
            IPlcState plcState,
            IPlcStarter plcStarter,
            IPlcStopper plcStopper,
            IPlcCode plcCode,
            IPlcOpcUA plcOpcUA,
            ISwitchingCounter switchingCounter,
            IKMessageBoxService kMessageBoxService)
        {
            _ksState = ksState;
            _rtxStatusCache = rtxStatusCache;
            this.PlcState = plcState;
            this.PlcStarter = plcStarter;
            this.PlcStopper = plcStopper;
            this.PlcCode = plcCode;
            this.PlcOpcUA = plcOpcUA;
            _switchingCounter = switchingCounter;
            _kMessageBoxService = kMessageBoxService;

            // Computed once before subscribing, then again only when IsTcpipStackStarted or the
            // PLC State changes.
            updateIsError();
            _rtxStatusCache.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_rtxStatusCache.IsTcpipStackStarted))
                {
                    updateIsError();
                }
            };
            this.PlcState.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(PlcState.State))
                {
                    updateIsError();
                }
            };

        }

        public async Task SwitchPlcState(ExeCondition condition)
        {

            await _switchingCounter.Execute(condition, async () =>
            {
                // Only Started and Stopped lead anywhere; Starting or Stopping makes the lambda
                // return true without doing anything.
                if (PlcState.State == ToggleState.Started)
                {
                    // The warning appears only when EtherCAT is connected and code is executing;
                    // Cancel returns false and leaves the PLC running, and any other answer goes
                    // on to stop it.
                    if (_ksState.IsConnected && PlcCode.IsPlcCodeStateExecuting
                        && _kMessageBoxService.ShowDialogue(KsLanguage.LAN.STOP_PLC_WARN_ETHERCAT,
                            System.Windows.MessageBoxButton.OKCancel)
                            == System.Windows.MessageBoxResult.Cancel)
                    {
                        return false;
                    }
                    await PlcStopper.StopPlc(ExeCondition.Always);
                }
                else if (PlcState.State == ToggleState.Stopped)
                {
                    // OPC UA is started after StartPlc returns, whatever its result, when
                    // RegistryHelper.IsStartOpcUaWithPlcRegExists reports the setting.
                    await PlcStarter.StartPlc(ExeCondition.Always);
                    if (RegistryHelper.IsStartOpcUaWithPlcRegExists())
                    {
                        await PlcOpcUA.StartOpcUA(ExeCondition.Always);
                    }
                }
                return true;
            });
        }

        private bool _isError;
        public bool IsError
        {
            get { return _isError; }
            private set
            {
                if (_isError == value)
                    return;
                _isError = value;
                // PlcErrorMessage is derived from IsError, so it is raised with it.
                RaisePropertyChanged(nameof(PlcErrorMessage));
                RaisePropertyChanged(nameof(IsError));
            }
        }

        public string PlcErrorMessage => IsError ? KsLanguage.LAN.TCPIP_STACK_NOT_RUNNING : null;
        private void updateIsError()
        {
            // Example: Started with IsTcpipStackStarted false gives true; any other PLC state
            // gives false.
            IsError = PlcState.State == ToggleState.Started
                && _rtxStatusCache.IsTcpipStackStarted == false;
        }

    }
}
