using System;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// A device's EtherCAT state as its page shows it, and the request to move the slave to
    /// another state; a refused request is reported in a message box.
    /// </summary>
    public class SlaveState : PropertyChangedBase
    {
        private readonly ISlave _slave;
        private readonly IWindowService _windowService;

        public SlaveState(ISlave slave, IWindowService windowService)
        {
            _slave = slave;
            _windowService = windowService;
            if (_slave != null)
            {
                _slave.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(ISlave.State))
                    {
                        RaisePropertyChanged(nameof(State));
                    }
                };
            }

            RequestStateCommand = new RelayCommand<EthercatState>(async state =>
            {
                try
                {
                    await _slave.RequestState(state).WaitAsync();
                }
                catch (Exception e)
                {
                    _windowService.KMessageBoxService.ShowDialogue(e.Message);
                }
            }, state => _slave != null);
        }

        /// <summary>
        /// Offline when there is no slave on the bus.
        /// </summary>
        public EthercatState State => _slave?.State ?? EthercatState.ecatOffline;

        public RelayCommand<EthercatState> RequestStateCommand { get; }
    }
}
