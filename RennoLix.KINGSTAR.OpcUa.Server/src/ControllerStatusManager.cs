/*
 * Tracks whether the RTX64 subsystem, up to 16 KINGSTAR runtime instances and the PLC are running,
 * and publishes each change through the server's TrowEvent. The RTX message bus handlers either
 * set the subsystem flag directly or call CheckStatus, which probes named real-time mutexes to
 * work out instance and PLC state. The three state properties publish only when their value
 * changes, so repeated checks with the same outcome raise nothing. Runtime instance 0 also drives
 * the RuntimeStarted and RuntimeStopped events, and any instance that stops triggers a destroy
 * notification on the server's WCF service.
 */
using System;
using System.Collections.Generic;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.Control;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    public class ControllerStatusManager
    {
        /// <summary>
        /// Number of runtime instances tracked; it sizes _ksStarted and bounds every probe loop.
        /// </summary>
        private const int MaxRuntime = 16;

        KingstarServer _server;
        RtxMessageBus _rtxMessageBus;
        bool _rtxBooted;
        bool _rtxStarted;
        /// <summary>
        /// One flag per runtime instance, pre-filled with false in the constructor so SetKsStarted
        /// can index it directly.
        /// </summary>
        IList<bool> _ksStarted;
        bool _plcStarted;

        public event EventHandler RuntimeStarted;
        public event EventHandler RuntimeStopped;

        public ControllerStatusManager(KingstarServer server)
        {
            _server = server;

            RtxBooted = RennoLix.RTX64.Utility.Utility.IsRTX64BootConfiguration();

            _rtxMessageBus = new RtxMessageBus();
            _rtxMessageBus.ProcessStarted += _rtxMessageBus_ProcessStarted;
            _rtxMessageBus.ProcessTerminated += _rtxMessageBus_ProcessTerminated;
            _rtxMessageBus.SubsystemStarted += _rtxMessageBus_SubsystemStarted;
            _rtxMessageBus.SubsystemStopped += _rtxMessageBus_SubsystemStopped;

            _ksStarted = new List<bool>();
            for (int i = 0; i < MaxRuntime; i++)
            {
                _ksStarted.Add(false);
            }

            // Reads the current subsystem state once, so RtxStarted is correct before any bus
            // event arrives.
            CheckRtxState();
        }

        private void CheckRtxState()
        {
            Subsystem rtxSubsystem = new Subsystem();

            RtxStarted = (rtxSubsystem.State == SubsystemState.STARTED);
        }

        private void _rtxMessageBus_SubsystemStopped(object sender, EventArgs e)
        {
            RtxStarted = false;
        }

        private void _rtxMessageBus_SubsystemStarted(object sender, EventArgs e)
        {
            RtxStarted = true;
        }
 
        private void _rtxMessageBus_ProcessTerminated(object sender, EventArgs e)
        {
            CheckStatus();
        }

        private void _rtxMessageBus_ProcessStarted(object sender, EventArgs e)
        {
            CheckStatus();
        }

        /// <summary>
        /// Takes the client manager lock and then CreationLock; other code that locks both must use
        /// the same order to avoid deadlock. When RTX is stopped it closes PLC and runtime sessions
        /// and clears every flag. Otherwise polling starts only once a status session exists, and
        /// because LinkedToRtx is then latched true, later calls keep polling even after that
        /// session is gone.
        /// </summary>
        public void CheckStatus()
        {
            lock (_server.ClientManager)
            {
                lock (_server.CreationLock)
                {
                    if (!RtxStarted)
                    {
                        _server.ClientManager.ClosePlcSessions();
                        _server.ClientManager.CloseRuntimeSessions();
                        for (int i = 0; i < MaxRuntime; i++)
                        {
                            SetKsStarted(i, false);
                        }
                        PlcStarted = false;
                        return;
                    }
                }
                if (!_server.ClientManager.HasStatusSession && !_server.LinkedToRtx)
                {
                    return;
                }
                _server.LinkedToRtx = true;
                for (int i = 0; i < MaxRuntime; i++)
                {
                    // Instance 0 uses the bare mutex name and instance n appends "_n", so instance
                    // 3 probes "KsRuntimeSingleton_3".
                    string prefix = "";
                    if (i > 0)
                    {
                        prefix = "_" + i;
                    }
                    RTMutex mutexKsStarted = new RTMutex(false, "KsRuntimeSingleton" + prefix);
                    // A zero-timeout wait that fails means another owner holds the named mutex,
                    // which is read as the instance running. If the wait succeeds, the mutex is
                    // released at once so the probe leaves it unowned.
                    bool waitKsStarted = mutexKsStarted.WaitOne(0);
                    if (waitKsStarted) mutexKsStarted.ReleaseMutex();
                    mutexKsStarted.Close();
                    mutexKsStarted.Dispose();

                    SetKsStarted(i, !waitKsStarted );
                }

                // The PLC is probed only while runtime 0 runs, after a one-second pause, with the
                // same held-mutex test on "KsLLexecSingleton"; otherwise it is reported stopped.
                bool plcStarted = false;
                if (_ksStarted[0])
                {
                    System.Threading.Thread.Sleep(1000);
                    RTMutex mutexPlcStarted = new RTMutex(false, "KsLLexecSingleton");
                    bool waitPlcStarted = mutexPlcStarted.WaitOne(0);
                    if (waitPlcStarted) mutexPlcStarted.ReleaseMutex();
                    mutexPlcStarted.Close();
                    mutexPlcStarted.Dispose();
                    plcStarted = !waitPlcStarted;
                }

                PlcStarted = plcStarted;
            }
        }

        public bool RtxBooted
        {
            get
            {
                return _rtxBooted;
            }
            private set
            {
                if (value == _rtxBooted) return;

                _rtxBooted = value;
            }
        }

        public bool RtxStarted
        {
            get
            {
                return _rtxStarted;
            }
            private set
            {
                if (value == _rtxStarted) return;

                _rtxStarted = value;
                _server.TrowEvent("RtxStarted", _rtxStarted);
            }
        }

        public IList<bool> KsStarted
        {
            get
            {
                return _ksStarted;
            }
        }

        /// <summary>
        /// Out-of-range indexes and unchanged values are ignored, so events fire only on real
        /// transitions. The published name is "Runtime" plus the index, for example
        /// "Runtime2Started".
        /// </summary>
        private void SetKsStarted(int index, bool value)
        {
            if (index < 0 || index >= _ksStarted.Count) return;
            if (_ksStarted[index] == value) return;

            _ksStarted[index] = value;
            _server.TrowEvent("Runtime" + index + "Started", _ksStarted[index]);
            if( index == 0)
            {
                if (value)
                {
                    RuntimeStarted?.Invoke(this, new EventArgs());
                }
                else
                {
                    RuntimeStopped?.Invoke(this, new EventArgs());
                }
            }
            // Every instance that goes to stopped, not just instance 0, is reported to the WCF
            // service with its index.
            if( !value) _server.wcfService.NotifyDestroy(index);
        }

        /// <summary>
        /// Probes one instance on demand with the same mutex test as CheckStatus, but without
        /// locking, without updating KsStarted and without raising events. Returns false while RTX
        /// is stopped.
        /// </summary>
        public bool IsKingstarStarted(int instanceId)
        {
            if (!RtxStarted) return false;

            string prefix = "";
            if (instanceId > 0)
            {
                prefix = "_" + instanceId;
            }
            RTMutex mutexKsStarted = new RTMutex(false, "KsRuntimeSingleton" + prefix);
            bool waitKsStarted = mutexKsStarted.WaitOne(0);
            if (waitKsStarted) mutexKsStarted.ReleaseMutex();
            mutexKsStarted.Close();
            mutexKsStarted.Dispose();

            return !waitKsStarted;
        }

        public bool PlcStarted
        {
            get
            {
                return _plcStarted;
            }
            private set
            {
                if (value == _plcStarted) return;

                _plcStarted = value;
                _server.TrowEvent("PlcStarted", _plcStarted);
            }
        }
    }
}
