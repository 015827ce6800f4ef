/*
 * Drives the KINGSTAR subsystem's lifecycle for the UI and exposes its State and ConnectionState.
 * Start, Stop and Disconnect each run the matching blocking IKsApi call on a dedicated thread and
 * return translated error text, or null on success. updateStates recomputes both properties at
 * construction, whenever the API or the mutex source raises PropertyChanged, and before and after
 * each operation. Three in-progress flags override the observed values while a call is pending.
 * Exceptions inside an operation are logged and returned as message text instead of being thrown.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using KsLanguage;
using log4net;
using log4net.Appender;
using log4net.Core;
using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Reflection;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class KingstarSystem : PropertyChangedBase, IKingstarSystem
    {
        private static readonly log4net.ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IKsApi _ksApi;
        private readonly IKsPlcMutex _ksPlcMutex;
        private readonly IKMessageBoxService _kMessageBoxService;

        /// <summary>
        /// Each flag is set only while its operation runs, and updateStates gives these flags
        /// priority over what the mutex and the API report.
        /// </summary>
        private bool _isStarting;
        private bool _isStopping;
        private bool _isDisconnecting;

        public KingstarSystem(IKsApi ksApi, IKsPlcMutex ksPlcMutex, IKMessageBoxService kMessageBoxService)
        {
            _ksApi = ksApi;
            _ksPlcMutex = ksPlcMutex;
            _kMessageBoxService = kMessageBoxService;

            updateStates();
            _ksApi.PropertyChanged += (s, e) => updateStates();
            _ksPlcMutex.PropertyChanged += (s, e) => updateStates();
        }

        /// <summary>
        /// Starting wins over Stopping. Otherwise State follows the KINGSTAR mutex, where held
        /// means Started. This can run on whatever thread raised PropertyChanged, including KsApi's
        /// poll thread.
        /// </summary>
        private void updateStates()
        {
            if (_isStarting)
            {
                State = KingstarState.Starting;
            }
            else if (_isStopping)
            {
                State = KingstarState.Stopping;
            }
            else
            {
                State = _ksPlcMutex.IsKsMutexOccupied ? KingstarState.Started : KingstarState.Stopped;
            }

            ConnectionState = _isDisconnecting ? EcatConnectionState.Disconnecting : _ksApi.ConnectionState;
        }

        public async Task<string> Start()
        {
            _isStarting = true;
            updateStates();

            // The worker thread writes this value, and Join makes that write visible before it is
            // read below.
            string error = null;

            try
            {
                // The blocking Create runs on its own thread. Joining it inside Task.Run keeps the
                // awaiting caller free. An exception on that thread would end the process, so it is
                // kept and thrown again after the join, into the catch below.
                ExceptionDispatchInfo threadError = null;
                Thread t = new Thread(() =>
                {
                    try
                    {
                        KsError ksError = _ksApi.Create();
                        // errNoError maps to null, so a null result means success; any other code
                        // becomes translated text that keeps the raw value.
                        error = ksError == KsError.errNoError ? null : TranslationHelper.ToTranslationWithOriginalValue(ksError);
                    }
                    catch (Exception ex)
                    {
                        threadError = ExceptionDispatchInfo.Capture(ex);
                    }
                });
                t.Start();
                await Task.Run(() => t.Join());
                // Rethrows with the original stack trace, so the catch below logs and formats it
                // like any other failure.
                threadError?.Throw();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                error = ErrorMessageFormatter.GetErrorMessage(ex);
            }
            _isStarting = false;

            updateStates();
            return error;
        }

        public async Task<(string, CancelAction)> Stop()
        {
            _isStopping = true;
            updateStates();

            string error = null;
            // Nothing in this method changes this value, so Stop always returns
            // CancelAction.False.
            CancelAction cancel = CancelAction.False;

            try
            {
                ExceptionDispatchInfo threadError = null;
                Thread t = new Thread(() =>
                {
                    try
                    {
                        KsError ksError = _ksApi.Destroy();
                        error = ksError == KsError.errNoError ? null : TranslationHelper.ToTranslationWithOriginalValue(ksError);
                    }
                    catch (Exception ex)
                    {
                        threadError = ExceptionDispatchInfo.Capture(ex);
                    }
                });
                t.Start();
                await Task.Run(() => t.Join());
                threadError?.Throw();

                // ensure ecat master has quit
                for (int i = 0; i < 10; i++)
                {
                    await Task.Delay(50);
                    if (!_ksPlcMutex.IsKsMutexOccupied)
                        break;
                }

                // If the mutex is still held after up to 10 checks 50 ms apart (about half a
                // second), the timeout text replaces any error Destroy returned.
                if (_ksPlcMutex.IsKsMutexOccupied)
                {
                    error = LAN.OPERATION_TIMED_OUT;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                error = ErrorMessageFormatter.GetErrorMessage(ex);
            }
            _isStopping = false;

            updateStates();
            return (error, cancel);
        }

        public async Task<string> Disconnect()
        {
            // This flag affects only ConnectionState; State still follows the mutex.
            _isDisconnecting = true;
            updateStates();

            string error = null;
            try
            {
                ExceptionDispatchInfo threadError = null;
                Thread t = new Thread(() =>
                {
                    try
                    {
                        KsError ksError = _ksApi.Disconnect();
                        error = ksError == KsError.errNoError ? null : TranslationHelper.ToTranslationWithOriginalValue(ksError);
                    }
                    catch (Exception ex)
                    {
                        threadError = ExceptionDispatchInfo.Capture(ex);
                    }
                });
                t.Start();
                await Task.Run(() => t.Join());
                threadError?.Throw();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                error = ErrorMessageFormatter.GetErrorMessage(ex);
            }
            _isDisconnecting = false;

            updateStates();
            return error;
        }

        /// <summary>
        /// The setter raises PropertyChanged only on a real change, so repeated updateStates calls
        /// with the same result notify no one.
        /// </summary>
        private KingstarState _state;
        public KingstarState State
        {
            get { return _state; }
            private set
            {
                if (_state == value) return;
                _state = value; RaisePropertyChanged();
            }
        }

        private EcatConnectionState _connectionState;
        public EcatConnectionState ConnectionState
        {
            get { return _connectionState; }
            private set
            {
                if (_connectionState == value) return;
                _connectionState = value; RaisePropertyChanged();
            }
        }

    }
}
