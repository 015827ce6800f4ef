/*
 * Base for view models that refresh their shown values from a live connection. It is added to the
 * updatables repository while visible and removed when hidden. It also listens for messenger
 * notices of EtherCAT disconnect start and end and of app close. Subclasses implement
 * UpdateUiValuesAsync and can check IsNoNeedToUpdateOnlineValues to skip work.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 可在线更新界面值的VM基类
    /// 断开EtherCAT或关闭应用时不再更新
    /// </summary>
    public abstract class OnlineValuesUpdatableViewModel : ValidatableViewModel, IUiValuesAsyncUpdatable
    {
        private readonly IUiUpdatablesRepository _uiUpdatablesRepository;
        private bool _isDisconnectingFromEtherCAT;
        private bool _isClosingApp;

        public abstract Task UpdateUiValuesAsync(CancellationToken token);

        public OnlineValuesUpdatableViewModel(IUiUpdatablesRepository uiUpdatablesRepository)
        {
            // Closing is one-way, since no message shown clears IsClosingApp. The disconnect flag
            // is reset when DisconnectingEtherCATEnded arrives.
            Messenger.Default.Register<OnDisconnectingEtherCAT>(this, (_) =>
            {
                IsDisconnectingFromEtherCAT = true;
            });
            Messenger.Default.Register<DisconnectingEtherCATEnded>(this, (_) =>
            {
                IsDisconnectingFromEtherCAT = false;
            });
            Messenger.Default.Register<KsTuningClosingMessage>(this, (_) =>
            {
                IsClosingApp = true;
            });
            this._uiUpdatablesRepository = uiUpdatablesRepository;
        }

        /// <summary>
        /// 是否无需更新在线值
        /// </summary>
        protected bool IsNoNeedToUpdateOnlineValues
        {
            // True if any one condition holds, e.g. visible and not disconnecting but closing
            // gives true.
            get { return IsClosingApp || IsDisconnectingFromEtherCAT || !IsVisible; }
        }

        public override void OnVisible()
        {
            // Adding on show and removing on hide keeps the repository to visible instances, as
            // long as show and hide calls alternate.
            this._uiUpdatablesRepository.Add(this);
        }

        public override Task OnHidden()
        {
            this._uiUpdatablesRepository.Remove(this);
            return Task.CompletedTask;
        }

        private bool IsDisconnectingFromEtherCAT
        {
            get { return _isDisconnectingFromEtherCAT; }
            set
            {
                if (_isDisconnectingFromEtherCAT == value)
                {
                    return;
                }
                _isDisconnectingFromEtherCAT = value;
                // The combined property is derived from this flag, so its change is raised too;
                // IsClosingApp does the same.
                RaisePropertyChanged(nameof(IsNoNeedToUpdateOnlineValues));
                RaisePropertyChanged(nameof(IsDisconnectingFromEtherCAT));
            }
        }

        private bool IsClosingApp
        {
            get { return _isClosingApp; }
            set
            {
                if (_isClosingApp == value)
                {
                    return;
                }
                _isClosingApp = value;
                RaisePropertyChanged(nameof(IsNoNeedToUpdateOnlineValues));
                RaisePropertyChanged(nameof(IsClosingApp));
            }
        }
    }
}
