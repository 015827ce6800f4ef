/*
 * Owns the one Api object this process uses and serializes every use of it behind _apiLock. A
 * background thread checks the subsystem status every 150 ms while the main window is visible. It
 * reports Connected only when the KINGSTAR mutex is held, GetStatus succeeds and EtherCAT is in
 * OP. Create, Destroy and Disconnect block and are meant to run on a worker thread; Create and
 * Destroy also wait for the mutex to reach the expected state. When the mutex is released the Api
 * is disposed and cleared, and the next use creates a fresh one.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Api = RennoLix.KINGSTAR.Local.Api.Api;

namespace RennoLix.KINGSTAR.ControlPanel
{
    // This class ensures that there is only one instance of Api is being used in this process
    public sealed class KsApi : PropertyChangedBase, IKsApi
    {
        private static readonly log4net.ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every creation, use, disposal and clearing of _api happens under this lock.
        /// </summary>
        private readonly object _apiLock = new object();
        private IApi _api;

        private readonly IKsPlcMutex _ksPlcMutex;
        private readonly IMainWindowVisibility _mainWindowVisibility;
        private readonly UpdateConnectionStateLock _updateConnectionStateLock;

        /// <summary>
        /// Cleared by the app-closing message; the poll loop checks it before each pass.
        /// </summary>
        private bool _updateStatusPeriodically;

        private EcatConnectionState _connectionState;

        public KsApi(IKsPlcMutex ksPlcMutex, IMainWindowVisibility mainWindowVisibility, UpdateConnectionStateLock updateConnectionStateLock)
        {
            _ksPlcMutex = ksPlcMutex;
            _mainWindowVisibility = mainWindowVisibility;
            _updateConnectionStateLock = updateConnectionStateLock;

            // Only the KINGSTAR mutex matters here. On release the Api is disposed on the thread
            // pool rather than on the thread that raised the event.
            _ksPlcMutex.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_ksPlcMutex.IsKsMutexOccupied))
                {
                    if (!_ksPlcMutex.IsKsMutexOccupied)
                    {
                        // Api being disposed, it needs blocking wait
                        Task.Run(() =>
                        {
                            lock (_apiLock)
                            {
                                if (_api != null)
                                {
                                    try
                                    {
                                        ((Api)_api).Dispose();
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error(ex);
                                    }
                                    // Cleared even when Dispose throws, so the next user creates a
                                    // new Api.
                                    _api = null;
                                }
                            }
                        });
                    }
                }
            };

            _updateStatusPeriodically = true;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<OnAppClosingMessage>(this, _ =>
            {
                _updateStatusPeriodically = false;
            });
            // As a background thread it does not keep the process alive. Each check takes
            // UpdateConnectionStateLock and then _apiLock, in that order.
            new Thread(() =>
            {
                while (_updateStatusPeriodically)
                {
                    if (_mainWindowVisibility.GetIsVisible())
                    {
                        lock (_updateConnectionStateLock.Lock)
                        {
                            updateConnectionState();
                        }
                    }
                    // The 150 ms pause applies whether or not the window is visible.
                    Thread.Sleep(150);
                }

            })
            { IsBackground = true }.Start();
        }

        private void updateConnectionState()
        {
            // use _apiLock so that this cannot use the same Api object that other threads are using
            lock (_apiLock)
            {
                if (_ksPlcMutex.IsKsMutexOccupied)
                {
                    try
                    {
                        // Creates an Api on demand when the mutex is held but none exists, for
                        // example after the release handler cleared it.
                        if (_api == null)
                        {
                            _api = new Api();
                            _api.Create(AppConfig.KingStarInstance, RegistryHelper.GetAffinity(AppConfig.KingStarInstance));
                        }

                        SubsystemStatus subsystemStatus = new SubsystemStatus();
                        KsError ksError = _api.GetStatus(subsystemStatus, null);

                        // Both conditions are required: a successful GetStatus with the bus in any
                        // state other than ecatOP still reports Disconnected.
                        ConnectionState = ksError == KsError.errNoError && subsystemStatus.State == EthercatState.ecatOP ? EcatConnectionState.Connected : EcatConnectionState.Disconnected;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                        // Any failure discards the Api, so the next pass 150 ms later rebuilds it
                        // from scratch.
                        try
                        {
                            ((Api)_api).Dispose();
                        }
                        catch (Exception exDispose)
                        {
                            _logger.Error(exDispose);
                        }
                        _api = null;
                        ConnectionState = EcatConnectionState.Disconnected;
                    }
                }
                else
                {
                    ConnectionState = EcatConnectionState.Disconnected;
                }
            }
        }

        public EcatConnectionState ConnectionState
        {
            get { return _connectionState; }
            private set
            {
                if (_connectionState == value) return;
                _connectionState = value; RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Powers off every axis that is neither disabled nor locked and waits on each of those
        /// commands. It then stops the subsystem and returns the stop command's error id.
        /// </summary>
        public KsError Disconnect()
        {
            lock (_apiLock)
            {
                if (_api == null)
                {
                    _api = new Api();
                    _api.Create(AppConfig.KingStarInstance, RegistryHelper.GetAffinity(AppConfig.KingStarInstance));
                }

                SubsystemStatus subsystemStatus = new SubsystemStatus();

                _api.GetStatus(subsystemStatus, null);

                int axesCount = subsystemStatus.AxesCount;
                Motion motion = new Motion((Api)_api);
                for (int i = 0; i < axesCount; i++)
                {
                    // The count check skips axes without a state entry; with AxesCount 4 and three
                    // states, axis 3 is skipped.
                    if (subsystemStatus.AxesStates.Count() > i && subsystemStatus.AxesStates[i] != AxisState.axisDisabled && subsystemStatus.AxesStates[i] != AxisState.axisLocked)
                    {
                        KsCommandStatus cmd = motion.PowerAxis(i, false, false, false);
                        _api.WaitForCommand(1, false, cmd);
                    }
                }

                KsCommandStatus cmdStop = _api.Stop();
                KsCommandStatus waitResult = _api.WaitForCommand(10, true, cmdStop);
                return waitResult.ErrorId;
            }
        }

        /// <summary>
        /// Always replaces _api with a new Api, then waits up to 100 × 10 ms (1 s) for the mutex to
        /// become held. The create result is returned whether or not the mutex was taken.
        /// </summary>
        public KsError Create()
        {
            lock (_apiLock)
            {
                _api = new Api();
                KsError ksError = _api.Create(AppConfig.KingStarInstance, RegistryHelper.GetAffinity(AppConfig.KingStarInstance));

                for (int i = 0; i < 100; i++)
                {
                    if (_ksPlcMutex.IsKsMutexOccupied) break;
                    Thread.Sleep(10);
                }

                return ksError;
            }
        }

        /// <summary>
        /// Creates an Api first if none exists, so there is an object to destroy through. It clears
        /// _api right after Destroy and then waits up to 100 × 50 ms (5 s) for the mutex to be
        /// released, holding _apiLock the whole time, which also stalls the poll thread.
        /// </summary>
        public KsError Destroy()
        {
            lock (_apiLock)
            {
                if (_api == null)
                {
                    _api = new Api();
                    _api.Create(AppConfig.KingStarInstance, RegistryHelper.GetAffinity(AppConfig.KingStarInstance));
                }

                KsError ksError = _api.Destroy();
                _api = null;

                for (int i = 0; i < 100; i++)
                {
                    if (!_ksPlcMutex.IsKsMutexOccupied) break;
                    Thread.Sleep(50);
                }

                return ksError;
            }
        }
    }
}
