/*
 * Wraps an OPC UA client session to a KINGSTAR server and exposes server-side methods as typed
 * calls. The constructor loads the client configuration and certificate, and Connect then builds a
 * session under a user identity. Each remote call goes through LockExecute, which takes a lock,
 * sets Executing and runs ExecuteSingle. ExecuteSingle resolves the object and method NodeIds
 * through GetNodeId, calls the method, maps OPC UA status codes to KsError values and tells
 * LockExecute whether to retry. Keep-alive failures, session closing and some failed calls clear
 * Connected and dispose the shared Session, which blocks further calls until Connect runs again.
 */
namespace RennoLix.KINGSTAR.OpcUa.Api
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Opc.Ua;
    using Opc.Ua.Client;
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Api;

    public partial class Api : IApi, IApiInternal
    {
        /// <summary>
        /// Client configuration taken from the application instance in the constructor; Connect
        /// uses it for endpoint and session creation.
        /// </summary>
        internal ApplicationConfiguration m_configuration;
        //
        // Private Fields
        //
        private static bool DebugOpc = false;
        /// <summary>
        /// Serializes DisposeSessionAndSetToNull so that unsubscribing, closing, disposing and
        /// nulling Session happen as one step.
        /// </summary>
        private object m_sessionLock = new Object();
        /// <summary>
        /// Operation timeout in milliseconds. The constructor sets it to 600000, and ExecuteSingle
        /// overwrites it with the session's current timeout before each call so it can restore that
        /// value afterwards.
        /// </summary>
        private int m_sessionTimeout;

        /// <summary>
        /// Backing field for Connected; write through the property so ConnectedChanged is raised.
        /// </summary>
        private bool m_connected;
        /// <summary>
        /// True while LockExecute runs a call; Session_KeepAlive ignores keep-alive results during
        /// that time.
        /// </summary>
        private bool Executing;

        /// <summary>
        /// Current OPC UA session, or null before Connect or after DisposeSessionAndSetToNull.
        /// </summary>
        public Session Session { get; private set; }

        /// <summary>
        /// Identity built by Connect from the chosen UserRole and passed to Session.Create.
        /// </summary>
        internal Opc.Ua.IUserIdentity UserIdentity { get; set; }

        /// <summary>
        /// Setting this changes the live session's OperationTimeout only when that timeout still
        /// equals the stored value. If ExecuteSingle has temporarily raised it, only the stored
        /// value changes.
        /// </summary>
        internal int SessionTimeout
        {
            get
            {
                return m_sessionTimeout;
            }
            set
            {
                if (Session != null)
                {
                    if (m_sessionTimeout == Session.OperationTimeout)
                    {
                        Session.OperationTimeout = value;
                    }
                }

                m_sessionTimeout = value;
            }
        }

        /// <summary>
        /// Raised only when Connected actually changes value, not on every assignment.
        /// </summary>
        public event Action ConnectedChanged;

        public bool Connected
        {
            get
            {
                return m_connected;
            }
            internal set
            {
                // Skipping equal values keeps repeated false assignments from the error paths from
                // firing ConnectedChanged more than once.
                if (m_connected == value)
                {
                    return;
                }

                m_connected = value;

                ConnectedChanged?.Invoke();
            }
        }

        /// <summary>
        /// Lock object for LockExecute, so only one remote call runs at a time.
        /// </summary>
        private object ExecuteLock = new Object();

        /// <summary>
        /// Builds the client application instance, loads or creates its certificate and stores the
        /// configuration. Both month arguments go to CertificateCreator to decide when the
        /// certificate is recreated.
        /// </summary>
        public Api(ushort defaultCertificateLifeTimeInMonths = 120, ushort certificateRecreationThresholdInMonths = 60)
        {
            Connected = false;

            // Configuration
            var m_application = new Opc.Ua.Configuration.ApplicationInstance()
            {
                ApplicationType = ApplicationType.Client,
                ConfigSectionName = @"KingstarClient",
            };

            // Looks for KingstarClient.config.xml in the directory of the running executable. If
            // it exists, the configuration section named KingstarClient is loaded; otherwise the
            // library's default client configuration is used.
            if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + @"\KingstarClient.config.xml"))
            {

                // load the application configuration.

                m_application.LoadApplicationConfiguration(false).Wait();
            }
            else
            {
                m_application.LoadDefaultClientApplicationConfiguration();
            }

            //Create new certificate if needed
            CertificateCreator.RecreateCertificateIfNotValid(m_application, defaultCertificateLifeTimeInMonths, certificateRecreationThresholdInMonths);

            // check the application certificate.
            m_application.CheckApplicationInstanceCertificate(false, 0).Wait();

            // The certificate has been checked before this point, so the stored configuration
            // carries the final certificate settings.
            m_configuration = m_application.ApplicationConfiguration;

            // 10 * 1000 * 60 = 600000 ms. Connect treats this exact value as "never changed" and
            // then uses 100 ms instead.
            m_sessionTimeout = 10 * 1000 * 60 ;
        }

        public async Task<bool> Connect(string serverUrl, UserRole user, string user_pasword, int port = 62567, string path = @"RennoLix/KINGSTAR/OpcUa/Server")
        {
            // When already marked connected, Linked runs a real remote call. If that call fails,
            // the error paths clear Connected and the code below reconnects.
            if (Connected)
            {
                Linked();
                if (Connected == true)
                {
                    return true;
                }
            }

            // These two roles return false here, before any identity or session is built.
            if (user == UserRole.Anonymous || user == UserRole.Hmi)
            {
                return false;
            }

            string url = serverUrl;
            // A null password becomes an empty string before it goes into a UserIdentity.
            string pass = user_pasword ?? "";

            switch (user)
            {
                case UserRole.Anonymous:
                    {
                        UserIdentity = null;
                        break;
                    }
                case UserRole.Local:
                    {
                        string name = "";
                        try
                        {
                            // Local login reads the password from the machine-level
                            // KINGSTARLocalKey environment variable; any failure to read it is
                            // ignored, and name keeps its earlier value.
                            name = System.Environment.GetEnvironmentVariable("KINGSTARLocalKey", EnvironmentVariableTarget.Machine);
                        }
                        catch
                        {
                        }

                        UserIdentity = new Opc.Ua.UserIdentity("local", name);

                        // Local login always targets localhost and ignores serverUrl.
                        url = "localhost";
                        break;
                    }
                case UserRole.Api:
                    {
                        UserIdentity = new Opc.Ua.UserIdentity("api", pass);
                        break;
                    }
                case UserRole.Hmi:
                    {
                        UserIdentity = new Opc.Ua.UserIdentity("hmi", pass);
                        break;
                    }
                case UserRole.Full:
                    {
                        UserIdentity = new Opc.Ua.UserIdentity("full", pass);
                        break;
                    }
            }

            EndpointDescription endpointDescription = null;
            Exception endpointException = null;

            // Runs endpoint selection on a worker thread with three passes. Once a pass succeeds
            // the later passes do nothing, and if all three fail, endpointException holds the last
            // error.
            await Task.Run(() =>
            {
                //try multiple times to deal with fast restart of the opc-server
                for (int i = 0; i < 3; i++)
                {
                    if (endpointDescription == null)
                    {
                        try
                        {
                            endpointDescription = CoreClientUtils.SelectEndpoint("opc.tcp://" + url + ":" + port + "/" + path, true);
                        }
                        catch (Exception ex)
                        {
                            endpointException = ex;
                        }
                    }
                }
            }).ConfigureAwait(false);

            // Throws the captured exception rather than returning false when no endpoint could be
            // selected.
            if (endpointDescription == null)
            {
                throw endpointException;
            }

            // Wraps the selected endpoint with settings from the loaded configuration; the null
            // first argument means no endpoint collection.
            EndpointConfiguration endpointConfiguration = EndpointConfiguration.Create(m_configuration);
            ConfiguredEndpoint endpoint = new ConfiguredEndpoint(null, endpointDescription, endpointConfiguration);

            // Creates the session with the configuration's application name and channel lifetime
            // and with the chosen identity.
            var session = await Session.Create(m_configuration, endpoint, false, false, m_configuration.ApplicationName,
                (uint)m_configuration.TransportQuotas.ChannelLifetime, UserIdentity, null).ConfigureAwait(false);

            Session = session;
            if (Session == null || Session.Connected != true)
            {
                return false;
            }

            // A custom timeout set through SessionTimeout before connecting is applied; otherwise
            // the session starts with 100 ms, which ExecuteSingle later raises to at least 10 ms
            // or to a requested value.
            if (m_sessionTimeout != 10 * 1000 * 60)
            {
                Session.OperationTimeout = m_sessionTimeout;
            }
            else
            {
                Session.OperationTimeout = 100;
            }

            // These handlers clear Connected when the server closes the session or keep-alive
            // reports a bad status.
            Session.SessionClosing += Session_SessionClosing;
            Session.KeepAlive += Session_KeepAlive;

            Connected = true;

            return true;
        }

        /// <summary>
        /// Drops the connection when a keep-alive for the current session reports a bad status. It
        /// checks the session id so that events from an older session do not tear down a newer one.
        /// </summary>
        private void Session_KeepAlive(ISession session, KeepAliveEventArgs e)
        {
            // During a call the session may be slow to answer keep-alives, so failures are ignored
            // while LockExecute holds the lock.
            if (Executing)
            {
                return;
            }

            if (ServiceResult.IsBad(e.Status))
            {
                if (session.SessionId == Session?.SessionId)
                {
                    if (DebugOpc)
                    {
                        Console.WriteLine($"Session_KeepAlive: {e.Status}");
                    }

                    Connected = false;

                    DisposeSessionAndSetToNull();
                }
            }
        }

        /// <summary>
        /// Unsubscribes both handlers before Close so the closing event from this session does not
        /// come back into this class.
        /// </summary>
        internal void DisposeSessionAndSetToNull()
        {
            lock (m_sessionLock)
            {
                if (Session != null)
                {
                    Session.SessionClosing -= Session_SessionClosing;
                    Session.KeepAlive -= Session_KeepAlive;
                    Session.Close();
                    Session.Dispose();

                    Session = null;
                }
            }
        }

        /// <summary>
        /// Only marks the client disconnected; the Session object itself is disposed elsewhere.
        /// </summary>
        private void Session_SessionClosing(object sender, EventArgs e)
        {
            if (DebugOpc)
            {
                Console.WriteLine("Session_SessionClosing");
            }

            Connected = false;
        }

        /// <summary>
        /// Marks the client disconnected first, so ConnectedChanged fires even if disposal fails or
        /// hangs; any exception from disposal is swallowed.
        /// </summary>
        public void Disconnect()
        {
            if (DebugOpc)
            {
                Console.WriteLine("Disconnect");
            }

            Connected = false;

            //If Session is locked by slow connection, ignore it
            try
            {
                DisposeSessionAndSetToNull();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resolves two NodeIds: index 0 is the API/Fieldbus object and index 1 is the method named
        /// by function under it. Session.Call needs them in that order.
        /// </summary>
        private IList<NodeId> GetNodeId(string function)
        {
            // A local namespace table whose index 1 is the KINGSTAR URI. RelativePath.Parse maps
            // the "1:" prefixes through it onto the server's own namespace indexes.
            var nmspTable = new NamespaceTable();
            nmspTable.Append("http://www.kingstar.com/");

            var browsePaths = new BrowsePathCollection();

            // Both browse paths start at the standard Objects folder.
            var API = new BrowsePath
            {
                RelativePath = RelativePath.Parse($"1:API/1:Fieldbus", Session.TypeTree, nmspTable, Session.NamespaceUris),
                StartingNode = Opc.Ua.ObjectIds.ObjectsFolder
            };
            browsePaths.Add(API);

            var FUNCTION = new BrowsePath
            {
                RelativePath = RelativePath.Parse($"1:API/1:Fieldbus/1:{function}", Session.TypeTree, nmspTable, Session.NamespaceUris),
                StartingNode = Opc.Ua.ObjectIds.ObjectsFolder
            };
            browsePaths.Add(FUNCTION);

            BrowsePathResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;

            // Translates both paths in one request; a failed response or diagnostics throw, and
            // ExecuteSingle catches that.
            Session.TranslateBrowsePathsToNodeIds(null, browsePaths, out results, out diagnosticInfos);
            ClientBase.ValidateResponse(results, browsePaths);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);

            // Takes the first target of each path and converts it to a NodeId against the
            // session's namespace table.
            return new List<NodeId>()
            {
                ExpandedNodeId.ToNodeId(results[0].Targets[0].TargetId, Session.NamespaceUris),
                ExpandedNodeId.ToNodeId(results[1].Targets[0].TargetId, Session.NamespaceUris),
            };
        }

        /// <summary>
        /// Reads 11 output arguments by position: handle, value length, sync latch count, seven
        /// status flags in order from done to error, then the error id as an int cast to KsError.
        /// </summary>
        internal KsCommandStatus ParseCommandStatus(IList<object> outputArguments)
        {
            return new KsCommandStatus(
                           handle: (ulong)outputArguments[0],
                           valueLength: (int)outputArguments[1],
                           inSyncLatch: (int)outputArguments[2],
                           done: (bool)outputArguments[3],
                           inSync: (bool)outputArguments[4],
                           inVelocity: (bool)outputArguments[5],
                           busy: (bool)outputArguments[6],
                           active: (bool)outputArguments[7],
                           commandAborted: (bool)outputArguments[8],
                           error: (bool)outputArguments[9],
                           errorId: (KsError)(int)outputArguments[10]
                       );
        }

        /// <summary>
        /// Calls a single remote ExecuteSingle procedure
        /// </summary>
        private KeyValuePair<bool, T> ExecuteSingle<T>(string Function,
                    Func<string, IList<NodeId>> getNodeId,
                    Func<object[]> writeInputs,
                    Func<IList<object>, T> readOutputs,
                    Func<KsError, T> resultCreator,
                    int OperationTimeout)
        {
            // Checked again because LockExecute's retries can run after an earlier attempt has
            // cleared Connected.
            if (!Connected)
            {
                return new KeyValuePair<bool, T>(false, resultCreator(KsError.errOpcDisconnected));
            }

            IList<NodeId> nodeIds = null;

            // Saves the session's current timeout so each exit path can restore it. Example:
            // session at 100 ms and OperationTimeout 5000 gives 5000 ms for this call, then 100 ms
            // again.
            m_sessionTimeout = Session.OperationTimeout;
            // A requested timeout only ever raises the session timeout; 0 or a smaller value
            // leaves it unchanged.
            if (OperationTimeout > 0 && OperationTimeout > Session.OperationTimeout)
            {
                Session.OperationTimeout = OperationTimeout;
            }

            // Floors the timeout at 10 ms for the call.
            if (Session.OperationTimeout < 10)
            {
                Session.OperationTimeout = 10;
            }

            try
            {
                // Lookup failures are sorted by type: a BadRequestTimeout status maps to
                // errNoLicense, other service errors drop the session, and any other exception
                // maps to errOpcServiceException.
                nodeIds = getNodeId(Function);
            }
            catch (ServiceResultException ex)
            {
                if (DebugOpc)
                {
                    Console.WriteLine($"NodeId missing service result {Function}:{ex.Message}");
                }

                if (ex.StatusCode == StatusCodes.BadRequestTimeout)
                {
                    return new KeyValuePair<bool, T>(false, resultCreator(KsError.errNoLicense));
                }
                else
                {
                    if(Session != null)
                    {
                        Session.OperationTimeout = m_sessionTimeout;
                    }

                    // Any other service error during lookup clears Connected and disposes the
                    // session, so later calls return errOpcDisconnected until Connect runs again.
                    Connected = false;
                    DisposeSessionAndSetToNull();

                    return new KeyValuePair<bool, T>(false, resultCreator(KsError.errOpcDisconnected));
                }
            }
            catch (Exception ex)
            {
                if (DebugOpc)
                {
                    Console.WriteLine($"NodeId missing other {Function}:{ex.Message}");
                }

                if (Session != null)
                {
                    Session.OperationTimeout = m_sessionTimeout;
                }

                return new KeyValuePair<bool, T>(false, resultCreator(KsError.errOpcServiceException));
            }

            // The boolean Key returned from here tells LockExecute whether to try the call again;
            // Value is the result built by readOutputs or resultCreator.
            try
            {
                var inputArguments = writeInputs();

                // Invokes the method on the object using the two NodeIds from GetNodeId.
                var results = Session.Call(nodeIds[0], nodeIds[1], inputArguments);

                if (Session != null)
                {
                    Session.OperationTimeout = m_sessionTimeout;
                }

                // A null result maps to errUnexpectedData; otherwise readOutputs turns the output
                // arguments into T, with Key false so no retry follows.
                if (results == null)
                {
                    return new KeyValuePair<bool, T>(false, resultCreator(KsError.errUnexpectedData));
                }
                else
                {
                    return new KeyValuePair<bool, T>(false, readOutputs(results));
                }
            }
            catch (ServiceResultException ex)
            {
                if (DebugOpc)
                {
                    Console.WriteLine($"Call service result:{Function} {ex.Message}: {ex.StatusCode}");
                }

                // Access denied and timeout both map to errNoLicense, and no data maps to
                // errNoMemory; none of these retry.
                if (ex.StatusCode == StatusCodes.BadUserAccessDenied)
                {
                    return new KeyValuePair<bool, T>(false, resultCreator(KsError.errNoLicense));
                }
                else if (ex.StatusCode == StatusCodes.BadNoDataAvailable)
                {
                    return new KeyValuePair<bool, T>(false, resultCreator(KsError.errNoMemory));
                }
                else if (ex.StatusCode == StatusCodes.BadTimeout)
                {
                    return new KeyValuePair<bool, T>(false, resultCreator(KsError.errNoLicense));
                }
                else if (ex.StatusCode == StatusCodes.BadSecureChannelClosed)
                {
                    // On a closed secure channel the session reconnects and the call is flagged
                    // for retry.
                    if (Session != null)
                    {
                        Session.Reconnect();
                    }

                    return new KeyValuePair<bool, T>(true, resultCreator(KsError.errOpcDisconnected));
                }
                else if (ex.StatusCode == StatusCodes.BadNodeIdUnknown)
                {
                    // An unknown NodeId is also retried, giving the server time to expose the
                    // method again.
                    return new KeyValuePair<bool, T>(true, resultCreator(KsError.errOpcDisconnected));
                }
                else
                {
                    return new KeyValuePair<bool, T>(false, resultCreator(KsError.errOpcDisconnected));
                }
            }
            catch (Exception ex)
            {
                if (DebugOpc)
                {
                    Console.WriteLine("Call other:" + Function + " " + ex.Message);
                }

                if (Session != null)
                {
                    Session.OperationTimeout = m_sessionTimeout;
                }

                return new KeyValuePair<bool, T>(false, resultCreator(KsError.errOpcServiceException));
            }
        }

        /// <summary>
        /// Lock execution to prevent mutliple simultaneous requests (needed for old server)
        /// Retried three times before giving up
        /// </summary>
        internal T LockExecute<T>(string methodName,
                    Func<string, IList<NodeId>> GetNodeId,
                    Func<object[]> getInputArguments,
                    Func<IList<object>, T> getOutput,
                    Func<KsError, T> getError,
                    int OperationTimeout = 0)
        {
            // Returns through getError without taking the lock when not connected.
            if (!Connected)
            {
                return getError(KsError.errOpcDisconnected);
            }

            // Holds the lock across all attempts, so the retry delays also block other callers.
            lock (ExecuteLock)
            {
                // Suppresses keep-alive disconnects while the call and its retries run.
                Executing = true;

                var result = ExecuteSingle(methodName, GetNodeId, getInputArguments, getOutput, getError, OperationTimeout);

                // At most three retries after the first attempt, four calls in all, each retry 100
                // ms after the previous one; the loop stops at the first result whose Key is
                // false.
                for (int i = 0; i < 3; i++)
                {
                    if (result.Key == false)
                    {
                        break;
                    }

                    Task.Delay(100).Wait();

                    result = ExecuteSingle(methodName, GetNodeId, getInputArguments, getOutput, getError, OperationTimeout);
                }

                // Cleared only on a normal return; an exception thrown from the callbacks leaves
                // Executing true.
                Executing = false;

                return result.Value;
            }
        }

        /// <summary>
        /// Takes no input arguments; output 0 is the error code and output 1 the flag.
        /// </summary>
        public KsReturn<bool> SubsystemIsRunning()
        {
            return LockExecute("SubsystemIsRunning", GetNodeId,
                    () =>
                    {
                        return null;
                    },
                    outputArguments =>
                    {
                        return new KsReturn<bool>(
                           error: (KsError)(int)outputArguments[0],
                           value: (bool)outputArguments[1]
                       );
                    },
                    ksErr =>
                    {
                        return new KsReturn<bool>(ksErr);
                    });
        }

        /// <summary>
        /// Same shape as SubsystemIsRunning; Connect uses it to test whether an existing session
        /// still works.
        /// </summary>
        public KsReturn<bool> Linked()
        {
            return LockExecute("Linked", GetNodeId,
                    () =>
                    {
                        return null;
                    },
                    outputArguments =>
                    {
                        return new KsReturn<bool>(
                           error: (KsError)(int)outputArguments[0],
                           value: (bool)outputArguments[1]
                       );
                    },
                    ksErr =>
                    {
                        return new KsReturn<bool>(ksErr);
                    });
        }

        KsReturn<SubsystemConfiguration> IApiInternal.GetSubsystemConfiguration()
        {
            return LockExecute("GetSubsystemConfiguration", GetNodeId,
            () =>
            {
                return null;
            },
            outputArguments =>
            {
                // On a server error only the error code is returned and the byte block is not
                // parsed.
                if ((int)outputArguments[0] != (int)KsError.errNoError)
                {
                    return new KsReturn<SubsystemConfiguration>(error: (KsError)(int)outputArguments[0]);
                }

                var data = new SubsystemConfiguration();

                data.TimeStamp = ((ulong)outputArguments[1]);
                // Output 3 is a little-endian byte block on usual platforms; it opens with an
                // 8-byte double cycle time, and 4-byte ints follow from offset 8.
                data.Cycle = BitConverter.ToDouble((Byte[])outputArguments[3], 0);
                // Each flag is a 4-byte int where only the value 1 counts as true; 0, 2 or -1 all
                // give false.
                data.ServerLog = BitConverter.ToInt32((Byte[])outputArguments[3], 8) == 1 ? true : false;
                data.AutoRestart = BitConverter.ToInt32((Byte[])outputArguments[3], 12) == 1 ? true : false;
                data.AutoRepair = BitConverter.ToInt32((Byte[])outputArguments[3], 16) == 1 ? true : false;
                data.AutoConfig = BitConverter.ToInt32((Byte[])outputArguments[3], 20) == 1 ? true : false;
                data.Dc = BitConverter.ToInt32((Byte[])outputArguments[3], 24) == 1 ? true : false;
                data.DcCheck = BitConverter.ToInt32((Byte[])outputArguments[3], 28) == 1 ? true : false;
                data.DcMasterShift = BitConverter.ToInt32((Byte[])outputArguments[3], 32) == 1 ? true : false;
                data.Redundancy = BitConverter.ToInt32((Byte[])outputArguments[3], 36) == 1 ? true : false;
                data.HotConnect = BitConverter.ToInt32((Byte[])outputArguments[3], 40) == 1 ? true : false;
                // Offset 44 holds an enum value rather than a flag, so it is cast directly.
                data.AccessMode = (KsAccessMode)BitConverter.ToInt32((Byte[])outputArguments[3], 44);
                data.AxisInput = BitConverter.ToInt32((Byte[])outputArguments[3], 48) == 1 ? true : false;
                data.AxisOutput = BitConverter.ToInt32((Byte[])outputArguments[3], 52) == 1 ? true : false;
                data.SecondEncoder = BitConverter.ToInt32((Byte[])outputArguments[3], 56) == 1 ? true : false;
                data.TorqueOffset = BitConverter.ToInt32((Byte[])outputArguments[3], 60) == 1 ? true : false;
                data.SyncControlMode = BitConverter.ToInt32((Byte[])outputArguments[3], 64) == 1 ? true : false;
                data.ActualVelocity = BitConverter.ToInt32((Byte[])outputArguments[3], 68) == 1 ? true : false;
                data.ActualTorque = BitConverter.ToInt32((Byte[])outputArguments[3], 72) == 1 ? true : false;
                data.ActualCurrent = BitConverter.ToInt32((Byte[])outputArguments[3], 76) == 1 ? true : false;
                data.FollowingError = BitConverter.ToInt32((Byte[])outputArguments[3], 80) == 1 ? true : false;
                data.TouchProbe = BitConverter.ToInt32((Byte[])outputArguments[3], 84) == 1 ? true : false;
                data.MaxTorque = BitConverter.ToInt32((Byte[])outputArguments[3], 88) == 1 ? true : false;
                data.MaxCurrent = BitConverter.ToInt32((Byte[])outputArguments[3], 92) == 1 ? true : false;
                data.ProfilePosition = BitConverter.ToInt32((Byte[])outputArguments[3], 96) == 1 ? true : false;
                data.ShutdownHandler = BitConverter.ToInt32((Byte[])outputArguments[3], 100) == 1 ? true : false;
                data.BulkSynchronization = BitConverter.ToInt32((Byte[])outputArguments[3], 104) == 1 ? true : false;
                data.Alias = BitConverter.ToInt32((Byte[])outputArguments[3], 108) == 1 ? true : false;

                // Three counts at offsets 112, 116 and 120 end the block, so it must be at least
                // 124 bytes long.
                data.ConfiguredAxisCount = BitConverter.ToInt32((Byte[])outputArguments[3], 112);
                data.ConfiguredIoCount = BitConverter.ToInt32((Byte[])outputArguments[3], 116);
                data.ConfiguredModuleCount = BitConverter.ToInt32((Byte[])outputArguments[3], 120);

                return new KsReturn<SubsystemConfiguration>(
                   error: (KsError)(int)outputArguments[0],
                   value: data);
            },
            ksErr =>
            {
                return new KsReturn<SubsystemConfiguration>(ksErr);
            });
        }

        KsReturn<IList<McTriggerSource>> IApiInternal.GetTriggers()
        {
            return LockExecute("GetTriggers", GetNodeId,
            () =>
            {
                return null;
            },
            outputArguments =>
            {
                var data = new List<McTriggerSource>();

                // Output 1 is the record count and output 2 an array of byte arrays, one per
                // trigger; a count of 0 gives an empty list.
                var count = (int)outputArguments[1];
                for (int i = 0; i < count; i++)
                {
                    var item = new McTriggerSource();
                    // Each 40-byte record: int source type at 0, int type at 4, double value at 8,
                    // 64-bit handle at 16, then ints for index at 24, bit offset at 28, data type
                    // at 32 and variable at 36.
                    item.SourceType = (McTriggerSourceType)BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 0);
                    item.Type = (McTriggerType)BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 4);
                    // The double value starts at offset 8, after two ints.
                    item.Value = BitConverter.ToDouble(((byte[][])outputArguments[2])[i], 8);
                    item.SourceHandle = BitConverter.ToUInt64(((byte[][])outputArguments[2])[i], 16);
                    item.SourceIndex = BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 24);
                    item.SourceBitOffset = BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 28);
                    item.DataType = (KsLogDataType)BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 32);
                    item.Variable = (McTriggerVariableType)BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 36);
                    data.Add(item);
                }

                return new KsReturn<IList<McTriggerSource>>(
                   error: (KsError)(int)outputArguments[0],
                   value: data);
            },
            ksErr =>
            {
                return new KsReturn<IList<McTriggerSource>>(ksErr);
            });
        }

        KsReturn<IList<KeyValuePair<ulong, int[]>>> IApiInternal.GetGroupsConfiguration()
        {
            return LockExecute("GetGroupsConfiguration", GetNodeId,
            () =>
            {
                return null;
            },
            outputArguments =>
            {
                var data = new List<KeyValuePair<ulong, int[]>>();

                var count = (int)outputArguments[1];
                for (int i = 0; i < count; i++)
                {
                    // Each group record is an 8-byte handle followed by 64 ints, 264 bytes in all.
                    var item = new KeyValuePair<ulong, int[]>(BitConverter.ToUInt64(((byte[][])outputArguments[2])[i], 0), new int[64]);
                    for (int j = 0; j < 64; j++)
                    {
                        // Int j sits at 8 + 4j, so j = 63 reads bytes 260 to 263, the end of the
                        // record.
                        item.Value[j] = BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 8 + (4 * j));
                    }

                    data.Add(item);
                }

                return new KsReturn<IList<KeyValuePair<ulong, int[]>>>(
                    error: (KsError)(int)outputArguments[0],
                    value: data);
            },
            ksErr =>
            {
                return new KsReturn<IList<KeyValuePair<ulong, int[]>>>(ksErr);
            });
        }
    }
}
