/*
 * Mirrors a controller's runtime state over an OPC UA session and exposes a few management
 * commands. Every server call goes through LockExecute, which uses GetNodeId to resolve the
 * Control object and a named method under API/Management/Control, invokes the method, and turns
 * failures into KsError values through a factory the caller supplies. Initialize and OnConnection
 * poll status flags into properties, ProcessEvent updates them from severity-900 events, and each
 * property setter raises PropertyChanged only on a real change. The two started flags are read
 * lazily: while monitoring is off, their getters refresh once after a connection and otherwise
 * report false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Opc.Ua;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.OpcUa.Management
{
    public class ControllerControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the Session and the Connected flag; LockExecute clears Connected when node
        /// resolution fails.
        /// </summary>
        private Controller _controller;
        private bool linkedToRtx = false;
        private bool rtxBooted = false;
        private bool rtxStarted = false;
        public int Instance;
        private bool kingstarStarted = false;
        private bool plcStarted = false;
        private bool hasPlcClients = false;
        private bool hasRuntimeClients = false;
        /// <summary>
        /// Version string from GetKingstarVersion, stored by OnConnection and parsed on each
        /// RuntimeVersion read.
        /// </summary>
        private string _license = "";
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only stores the controller; no server call happens until Initialize or OnConnection
        /// runs.
        /// </summary>
        internal ControllerControl(Controller controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Each read goes through a property setter, so a value that differs from the false default
        /// raises PropertyChanged. A failed read leaves that property unchanged.
        /// </summary>
        internal void Initialize()
        {
            KsReturn<bool> res = GetStatus("RtxLinked", 0);
            if (res.ErrorId == KsError.errNoError)
                LinkedToRtx = res.Value;

            res = GetStatus("RtxBooted", 0);
            if (res.ErrorId == KsError.errNoError)
                RtxBooted = res.Value;

            res = GetStatus("RtxStarted", 0);
            if (res.ErrorId == KsError.errNoError)
                RtxStarted = res.Value;

            res = GetStatus("KingstarStarted", 0);
            if (res.ErrorId == KsError.errNoError)
                KingstarStarted = res.Value;

            res = GetStatus("PlcStarted", 0);
            if (res.ErrorId == KsError.errNoError)
                PlcStarted = res.Value;
        }

        IList<NodeId> GetNodeId(string function)
        {
            // A new NamespaceTable already holds the standard namespace at index 0, so the
            // appended URI becomes index 1, which the "1:" prefixes refer to. Parse then maps that
            // URI to the server's own namespace index.
            NamespaceTable namespaceTable = new NamespaceTable();
            namespaceTable.Append("http://www.kingstar.com/");
            BrowsePathCollection browsePaths = new BrowsePathCollection
            {
                new BrowsePath
                {
                    RelativePath = RelativePath.Parse("1:API/1:Management/1:Control",
                        _controller.Session.TypeTree, namespaceTable, _controller.Session.NamespaceUris),
                    StartingNode = ObjectIds.ObjectsFolder
                },
                new BrowsePath
                {
                    RelativePath = RelativePath.Parse("1:API/1:Management/1:Control/1:"+function,
                        _controller.Session.TypeTree, namespaceTable, _controller.Session.NamespaceUris),
                    StartingNode = ObjectIds.ObjectsFolder
                }
            };

            // Both paths are translated in one service call; results come back in the same order
            // as browsePaths.
            _controller.Session.TranslateBrowsePathsToNodeIds
                (null, browsePaths, out var results, out var diagnosticInfos);

            // These throw when the result or diagnostic counts do not match the request.
            // LockExecute catches that.
            ClientBase.ValidateResponse(results, browsePaths);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);
            // The order matters because Session.Call takes the object id first and the method id
            // second. A path with no targets makes Targets[0] throw, which LockExecute also
            // catches.
            return new List<NodeId>
            {
                ExpandedNodeId.ToNodeId(results[0].Targets[0].TargetId, _controller.Session.NamespaceUris),
                ExpandedNodeId.ToNodeId(results[1].Targets[0].TargetId, _controller.Session.NamespaceUris)
            };
        }

        /// <summary>
        /// Checks the connection, resolves nodes, calls the server method, and maps every failure
        /// to a KsError through resultCreator. Only readOutputs turns a successful reply into the
        /// typed result.
        /// </summary>
        private T LockExecute<T>(
            string Function,
            Func<object[]> writeInputs,
            Func<IList<object>, T> readOutputs,
            Func<KsError, T> resultCreator)
        {
            // Checked first so no round trip is attempted while the controller is already known to
            // be disconnected.
            if (!_controller.Connected)
                return resultCreator(KsError.errOpcDisconnected);

            IList<NodeId> nodeId = null;
            try
            {
                nodeId = GetNodeId(Function);
            }
            catch
            {
                // Any failure to resolve the nodes is treated as a lost connection. Clearing the
                // flag makes later calls return at the check above without contacting the server.
                _controller.Connected = false;
                return resultCreator(KsError.errOpcDisconnected);
            }

            IList<object> outputs;
            try
            {
                // writeInputs may return null for methods that take no arguments.
                object[] inputs = writeInputs.Invoke();
                outputs = _controller.Session.Call(nodeId[0], nodeId[1], inputs);
            }
            catch (ServiceResultException e)
            {
                // Per the mapping below, these three status codes become access denied,
                // disconnected and timeout. Any other service status becomes
                // errOpcServiceException.
                if (e.StatusCode == 0x801F_0000)
                {
                    return resultCreator(KsError.errOpcUserAccessDenied);
                }
                else if (e.StatusCode == 0x80B1_0000)
                {
                    return resultCreator(KsError.errOpcDisconnected);
                }
                else if (e.StatusCode == 0x800A_0000)
                {
                    return resultCreator(KsError.errOpcTimeout);
                }
                else
                {
                    return resultCreator(KsError.errOpcServiceException);
                }
            }
            catch
            {
                // Any non-service exception from building inputs or calling the method is reported
                // as errFailed.
                return resultCreator(KsError.errFailed);
            }

            if (outputs == null)
            {
                return resultCreator(KsError.errUnexpectedData);
            }

            // readOutputs runs outside the try blocks, so a cast failure inside it reaches the
            // caller as an exception.
            return readOutputs(outputs);
        }

        /// <summary>
        /// Sends the feature name and instance id and reads the first output as a bool. For
        /// example, GetStatus("PlcStarted", 0) answered with [true] yields KsReturn(errNoError,
        /// true).
        /// </summary>
        private KsReturn<bool> GetStatus(string Feature, int InstanceId) => LockExecute
        (
            Function: "GetStatus",
            writeInputs: delegate ()
            {
                return new object[] { Feature, InstanceId };
            },
            readOutputs: delegate (IList<object> outputArguments)
            {
                return new KsReturn<bool>
                (
                    KsError.errNoError,
                    (bool)outputArguments[0]
                );
            },
            resultCreator: delegate (KsError ksErr)
            {
                return new KsReturn<bool>(ksErr);
            }
        );

        /// <summary>
        /// Takes no inputs and ignores the outputs, so the result is errNoError on success or the
        /// mapped error code.
        /// </summary>
        private KsError CloseAllPlcSessions() => LockExecute
        (
            Function: "CloseAllPlcSessions",
            writeInputs: delegate ()
            {
                return null;
            },
            readOutputs: delegate (IList<object> outputArguments)
            {
                return KsError.errNoError;
            },
            resultCreator: delegate (KsError ksErr)
            {
                return ksErr;
            }
        );

        /// <summary>
        /// Same shape as CloseAllPlcSessions, for runtime sessions.
        /// </summary>
        private KsError CloseAllRuntimeSessions() => LockExecute
        (
            Function: "CloseAllRuntimeSessions",
            writeInputs: delegate ()
            {
                return null;
            },
            readOutputs: delegate (IList<object> outputArguments)
            {
                return KsError.errNoError;
            },
            resultCreator: delegate (KsError ksErr)
            {
                return ksErr;
            }
        );

        /// <summary>
        /// Same shape, but the server method it calls is named UnloadRtx64.
        /// </summary>
        private KsError UnloadRtx() => LockExecute
        (
            Function: "UnloadRtx64",
            writeInputs: delegate ()
            {
                return null;
            },
            readOutputs: delegate (IList<object> outputArguments)
            {
                return KsError.errNoError;
            },
            resultCreator: delegate (KsError ksErr)
            {
                return ksErr;
            }
        );

        /// <summary>
        /// Casts the first output to string.
        /// </summary>
        private KsReturn<String> GetKingstarVersion() => LockExecute
        (
            Function: "GetKingstarVersion",
            writeInputs: delegate ()
            {
                return null;
            },
            readOutputs: delegate (IList<object> outputArguments)
            {
                return new KsReturn<String>
                (
                    KsError.errNoError,
                    (string)outputArguments[0]
                );
            },
            resultCreator: delegate (KsError ksErr)
            {
                return new KsReturn<String>(ksErr);
            }
        );

        public bool LinkedToRtx
        {
            get
            {
                return linkedToRtx;
            }
            // The equality guard limits PropertyChanged to real transitions; the other setters
            // follow the same pattern.
            private set
            {
                if (linkedToRtx == value)
                    return;
                linkedToRtx = value;
                OnPropertyChanged();
            }
        }

        public bool RtxBooted
        {
            get
            {
                return rtxBooted;
            }
            private set
            {
                if (rtxBooted == value)
                    return;
                rtxBooted = value;
                OnPropertyChanged();
            }
        }

        public bool RtxStarted
        {
            get
            {
                return rtxStarted;
            }
            private set
            {
                if (rtxStarted == value)
                    return;
                rtxStarted = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When true, the started getters return their cached fields without calling the server.
        /// </summary>
        private bool _monitoringEnabled = false;
        /// <summary>
        /// Set by OnConnection; cleared by the first lazy getter refresh or by any
        /// MonitoringEnabled change.
        /// </summary>
        private bool _initialRead = false;

        public bool KingstarStarted
        {
            get
            {
                if (_monitoringEnabled)
                    return kingstarStarted;
                // Example: after OnConnection with monitoring off, the first read calls GetStatus
                // twice, turns monitoring on and returns the fresh value. The next read then
                // returns the cached field. With neither flag set, the getter returns false
                // without calling the server.
                if (_initialRead)
                {
                    _initialRead = false;
                    //
                    // Read one more time in case the node events are missed while attribute was not initialized.
                    //
                    _monitoringEnabled = true;
                    KsReturn<bool> res = GetStatus("KingstarStarted", 0);
                    if (res.ErrorId == KsError.errNoError)
                        KingstarStarted = res.Value;
                    res = GetStatus("PlcStarted", 0);
                    if (res.ErrorId == KsError.errNoError)
                        PlcStarted = res.Value;
                    return kingstarStarted;
                }
                return false;
            }
            private set
            {
                if (kingstarStarted == value)
                    return;
                kingstarStarted = value;
                OnPropertyChanged();
            }
        }

        public bool PlcStarted
        {
            get
            {
                if (_monitoringEnabled)
                    return plcStarted;
                // Same one-time refresh as in KingstarStarted. Whichever getter runs first
                // consumes _initialRead and refreshes both flags.
                if (_initialRead)
                {
                    _initialRead = false;
                    //
                    // Read one more time in case the node events are missed while attribute was not initialized.
                    //
                    _monitoringEnabled = true;
                    KsReturn<bool> res = GetStatus("KingstarStarted", 0);
                    if (res.ErrorId == KsError.errNoError)
                        KingstarStarted = res.Value;
                    res = GetStatus("PlcStarted", 0);
                    if (res.ErrorId == KsError.errNoError)
                        PlcStarted = res.Value;
                    return plcStarted;
                }
                return false;
            }
            private set
            {
                if (plcStarted == value)
                    return;
                plcStarted = value;
                OnPropertyChanged();
            }
        }

        public bool HasPlcClients
        {
            get
            {
                return hasPlcClients;
            }
            private set
            {
                if (hasPlcClients == value)
                    return;
                hasPlcClients = value;
                OnPropertyChanged();
            }
        }

        public bool HasRuntimeClients
        {
            get
            {
                return hasRuntimeClients;
            }
            private set
            {
                if (hasRuntimeClients == value)
                    return;
                hasRuntimeClients = value;
                OnPropertyChanged();
            }
        }

        public Version RuntimeVersion
        {
            get
            {
                // Parsed on every access. Version's constructor throws on a string it cannot
                // parse, and callers see that exception.
                return new Version(_license);
            }
        }

        public bool MonitoringEnabled
        {
            get
            {
                return _monitoringEnabled;
            }
            private set
            {
                if (_monitoringEnabled == value)
                    return;
                // Enabling clears _initialRead because the full refresh happens right here instead
                // of in a getter.
                if (value)
                {
                    _monitoringEnabled = true;
                    _initialRead = false;
                    KsReturn<bool> res = GetStatus("KingstarStarted", 0);
                    if (res.ErrorId == KsError.errNoError)
                        KingstarStarted = res.Value;
                    res = GetStatus("PlcStarted", 0);
                    if (res.ErrorId == KsError.errNoError)
                        PlcStarted = res.Value;
                }
                else
                {
                    // The cached started values stay in their fields, but the getters report false
                    // until another OnConnection arms a refresh.
                    _monitoringEnabled = false;
                    _initialRead = false;
                }
                // Raised after the refresh, so listeners already see the updated started flags.
                OnPropertyChanged();
            }
        }

        internal void OnConnection()
        {
            // Armed first so the started getters can refresh lazily if the eager reads below are
            // skipped.
            _initialRead = true;
            KsReturn<bool> res = GetStatus("RtxBooted", 0);
            if (res.ErrorId == KsError.errNoError)
                RtxBooted = res.Value;
            res = GetStatus("LinkedToRtx", 0);
            if (res.ErrorId == KsError.errNoError)
                LinkedToRtx = res.Value;
            res = GetStatus("RtxStarted", 0);
            if (res.ErrorId == KsError.errNoError)
                RtxStarted = res.Value;

            res = GetStatus("MonitoringEnabled", 0);
            // Assigned to the field directly, so MonitoringEnabled raises no notification here.
            if (res.ErrorId == KsError.errNoError)
                _monitoringEnabled = res.Value;
            KsReturn<String> res2 = GetKingstarVersion();
            // Value is stored even when the call failed.
            _license = res2.Value;

            res = GetStatus("PlcSessions", 0);
            if (res.ErrorId == KsError.errNoError)
                HasPlcClients = res.Value;
            res = GetStatus("RuntimeSessions", 0);
            if (res.ErrorId == KsError.errNoError)
                HasRuntimeClients = res.Value;

            // The started flags are read eagerly only when monitoring is on or the controller is
            // linked. Otherwise their getters refresh on first access.
            if (_monitoringEnabled ||
                LinkedToRtx)
            {
                res = GetStatus("KingstarStarted", 0);
                if (res.ErrorId == KsError.errNoError)
                    KingstarStarted = res.Value;
                res = GetStatus("PlcStarted", 0);
                if (res.ErrorId == KsError.errNoError)
                    PlcStarted = res.Value;
            }
        }

        /// <summary>
        /// A negative id is rejected before any server call. The result is returned directly and
        /// does not update KingstarStarted.
        /// </summary>
        public bool IsKingstarStarted(int instanceId)
        {
            if (instanceId < 0)
            {
                throw new KsException(KsError.errUnexpectedData);
            }
            else
            {
                KsReturn<bool> ret = GetStatus("KingstarStarted", instanceId);

                if (ret.ErrorId != KsError.errNoError)
                    throw new KsException(ret.ErrorId);

                return ret.Value;
            }
        }

        public void CloseAllRuntimeConnections()
        {
            // Converts the error-code result into a KsException; the same applies to the two
            // wrappers below.
            KsError err = CloseAllRuntimeSessions();
            if (err != KsError.errNoError)
                throw new KsException(err);
        }

        public void CloseAllPlcConnections()
        {
            KsError err = CloseAllPlcSessions();
            if (err != KsError.errNoError)
                throw new KsException(err);
        }

        public void UnloadRtx64()
        {
            KsError err = UnloadRtx();
            if (err != KsError.errNoError)
                throw new KsException(err);

            // Re-reads the link state after a successful unload. A failed re-read leaves
            // LinkedToRtx unchanged and does not throw.
            KsReturn<bool> ret = GetStatus("LinkedToRtx", 0);
            if (ret.ErrorId == KsError.errNoError)
                LinkedToRtx = ret.Value;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void ProcessEvent(UInt16 Severity, string Source, Int32 Value)
        {
            // Events with any other severity are ignored.
            if (Severity != 900)
                return;

            // Only a value of 1 sets a flag; 0, 2 or any other value clears it. Unknown sources
            // are ignored.
            switch (Source)
            {
                case "LinkedToRtx":
                    LinkedToRtx = Value == 1;
                    break;
                case "RtxStarted":
                    RtxStarted = Value == 1;
                    break;
                // The event source name differs from the property it drives.
                case "Runtime0Started":
                    KingstarStarted = Value == 1;
                    break;
                case "PlcStarted":
                    PlcStarted = Value == 1;
                    break;
                case "MonitoringEnabled":
                    // Routed through the setter, so enabling monitoring triggers the status
                    // refresh.
                    MonitoringEnabled = Value == 1;
                    break;
                case "PlcSessions":
                    HasPlcClients = Value == 1;
                    break;
                case "RuntimeSessions":
                    HasRuntimeClients = Value == 1;
                    break;
            }
        }
    }
}
