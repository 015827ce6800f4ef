/*
 * Keeps a cached, observable view of the RTX subsystem. It tracks the simple state, whether NAL
 * and the TCP/IP stack are started, and whether the KINGSTAR and PLC mutexes are held. Subsystem
 * start, stop and error events set SimpleState directly. Process start and end events re-read NAL
 * and TCP/IP and record the time. A background thread wakes every
 * KsRtProcesses.UPDATE_CYCLE_TIME_IN_MS and re-checks the mutexes, under the shared process-update
 * lock, only within the configured windows after the last process start or end.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Threading;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class RtxStatusCache : PropertyChangedBase, IRtxStatusCache, IKsPlcMutex
    {
        /// <summary>
        /// In this method we begin a loop that will update the status
        /// of the MutexOccupied variables every 150 ms for a while
        /// after a process started or terminated.
        /// Only MutexOccupied will change in the loop.
        /// Nal and Tcpip will be updated with the specified events.
        /// </summary>

        public RtxStatusCache(IRtxMessageBus rtxMessageBus, IRtxErrorDetector rtxErrorDetector, IRtControlSubsystem controlSubsystem, IRtNetwork network, IRtAsyncOperator rtxOperator, UpdateKsProcessesLock updateKsProcessesLock)
        {
            _rtxMessageBus = rtxMessageBus;
            _rtxErrorDetector = rtxErrorDetector;
            _controlSubsystem = controlSubsystem;
            _network = network;
            _rtxOperator = rtxOperator;
            _updateKsProcessesLock = updateKsProcessesLock;

            // The initial value is only Started or Stopped; Error is reached only through the
            // error detector event.
            SimpleState = _controlSubsystem.GetState() == RennoLix.RTX64.Control.SubsystemState.STARTED ? SimpleRtxState.Started : SimpleRtxState.Stopped;
            updateNalAndTcpip();
            // The mutexes are checked once at construction, whatever the detection windows say.
            updateKsProcesses();

            // These handlers run on the threads that raise the events, which are the message bus
            // and error detector background threads.
            _rtxMessageBus.SubsystemStarted += (s, e) =>
            {
                SimpleState = SimpleRtxState.Started;
            };

            _rtxMessageBus.SubsystemStopped += (s, e) =>
            {
                SimpleState = SimpleRtxState.Stopped;
            };

            _rtxErrorDetector.SubsystemError += (s, e) =>
            {
                SimpleState = SimpleRtxState.Error;
            };

            _rtxMessageBus.ProcessStarted += (s, e) =>
            {
                updateNalAndTcpip();
            };

            _rtxMessageBus.ProcessTerminated += (s, e) =>
            {
                updateNalAndTcpip();
            };

            // The recorded times open the detection windows that the polling thread tests.
            _rtxMessageBus.ProcessStarted += (s, e) =>
            {
                _lastProcessStartTime = DateTime.Now;
            };

            _rtxMessageBus.ProcessTerminated += (s, e) =>
            {
                _lastProcessEndTime = DateTime.Now;
            };

            _updateProcessesPeriodically = true;

            Messenger.Default.Register<OnAppClosingMessage>(this, _ =>
            {
                _updateProcessesPeriodically = false;
            });

            new Thread(() =>
            {
                while (_updateProcessesPeriodically)
                {
                    Thread.Sleep(KsRtProcesses.UPDATE_CYCLE_TIME_IN_MS);
                    // The lock object comes from the injected UpdateKsProcessesLock, so other code
                    // holding it delays these checks.
                    lock (_updateKsProcessesLock.Lock)
                    {
                        var now = DateTime.Now;

                        // Example: with a five-second start window, a process started three
                        // seconds ago triggers a re-check, but one started six seconds ago does
                        // not unless the end window still applies. Before any process event both
                        // times are DateTime.MinValue, so no check runs.
                        if ((now - _lastProcessStartTime <= AppConfig.RtProcessStartedMutexDetectionTime)
                            || (now - _lastProcessEndTime <= AppConfig.RtProcessEndedMutexDetectionTime))
                        {
                            updateKsProcesses();
                        }
                    }
                }
            })
            { IsBackground = true }.Start();
        }

        private void updateKsProcesses()
        {
            // When the subsystem is not STARTED, both flags become false without probing the
            // mutexes; GetStateEx is called separately for each flag.
            IsKsMutexOccupied = _controlSubsystem.GetStateEx() == RennoLix.RTX64.Control.SubsystemState.STARTED ? checkIfKsMutexOccupied() : false;
            IsPlcMutexOccupied = _controlSubsystem.GetStateEx() == RennoLix.RTX64.Control.SubsystemState.STARTED ? checkIfPlcMutexOccupied() : false;
        }

        private void updateNalAndTcpip()
        {
            // The two reads are serialized, because the constructor and bus events can call this
            // from different threads.
            lock (_updateStatusLock)
            {
                IsNalStarted = _network.GetIsNalStarted();
                IsTcpipStackStarted = _network.GetIsTcpipStackStarted();
            }
        }


        private SimpleRtxState _simpleState;

        public SimpleRtxState SimpleState
        {
            get => _simpleState;
            private set
            {
                if (_simpleState == value)
                {
                    return;
                }

                _simpleState = value;
                RaisePropertyChanged(nameof(SimpleState));
            }
        }

        private bool _isNalStarted;

        public bool IsNalStarted
        {
            get => _isNalStarted;
            private set
            {
                if (_isNalStarted == value)
                {
                    return;
                }

                _isNalStarted = value;
                RaisePropertyChanged(nameof(IsNalStarted));
            }
        }

        private bool _isTcpipStackStarted;

        public bool IsTcpipStackStarted
        {
            get => _isTcpipStackStarted;
            private set
            {
                if (_isTcpipStackStarted == value)
                {
                    return;
                }

                _isTcpipStackStarted = value;
                RaisePropertyChanged(nameof(IsTcpipStackStarted));
            }
        }

        private bool _isKsMutexOccupied;

        public bool IsKsMutexOccupied
        {
            get => _isKsMutexOccupied;
            private set
            {
                if (_isKsMutexOccupied == value)
                {
                    return;
                }

                _isKsMutexOccupied = value;
                RaisePropertyChanged(nameof(IsKsMutexOccupied));
            }
        }

        private bool _isPlcMutexOccupied;

        public bool IsPlcMutexOccupied
        {
            get => _isPlcMutexOccupied;
            private set
            {
                if (_isPlcMutexOccupied == value)
                {
                    return;
                }

                _isPlcMutexOccupied = value;
                RaisePropertyChanged(nameof(IsPlcMutexOccupied));
            }
        }

        private readonly object _updateStatusLock = new object();

        private bool checkIfKsMutexOccupied()
        {
            // The probe tries a zero-timeout acquire. Success means nobody held the mutex, so it
            // is released at once and the method returns false; failure returns true.
            var ksMutex = new RTMutex(false, RennoLix.KINGSTAR.AppCore.AppConstants.GetKsMutexName(AppConfig.KingStarInstance));
            bool result = ksMutex.WaitOne(0);

            if (result)
            {
                ksMutex.ReleaseMutex();
            }

            ksMutex.Close();
            ksMutex.Dispose();
            return !result;
        }

        private bool checkIfPlcMutexOccupied()
        {
            // Same probe as above, using a fixed mutex name.
            var plcMutex = new RTMutex(false, "KsLLexecSingleton");
            var result = plcMutex.WaitOne(0);

            if (result)
            {
                plcMutex.ReleaseMutex();
            }

            plcMutex.Close();
            plcMutex.Dispose();

            return !result;
        }

        private readonly IRtxMessageBus _rtxMessageBus;

        private readonly IRtxErrorDetector _rtxErrorDetector;

        private readonly IRtControlSubsystem _controlSubsystem;

        private readonly IRtNetwork _network;

        private readonly IRtAsyncOperator _rtxOperator;

        private readonly UpdateKsProcessesLock _updateKsProcessesLock;

        /// <summary>
        /// Cleared by the OnAppClosingMessage handler; the polling loop notices after its current
        /// sleep.
        /// </summary>
        private bool _updateProcessesPeriodically;

        private DateTime _lastProcessStartTime;

        private DateTime _lastProcessEndTime;
    }
}
