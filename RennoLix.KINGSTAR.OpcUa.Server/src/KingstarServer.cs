/*
 * Runs an OPC UA server on top of the SDK's StandardServer and hosts a WCF service beside it in
 * the same process. The constructor opens the WCF host. The SDK then calls
 * CreateMasterNodeManager, which builds the session manager, the status manager and the single
 * custom node manager. OnServerStarted hooks user validation and publishes a fresh random
 * machine-level key. Browse, Read and CreateMonitoredItems follow the standard request pipeline
 * (validate, delegate, respond, count rejections, complete) and add session tracking in
 * ClientManager, and Browse also hides folders from users without rights. LinkedToRtx, UnloadRtApi
 * and TrowEvent share the link flag and report each change of it as an OPC UA event.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Server;
using System.ServiceModel;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using RennoLix.RTX64.Control;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    public class KingstarServer : StandardServer
    {
        /// <summary>
        /// Assigned only in CreateMasterNodeManager, so it stays null until the SDK starts the
        /// server; TrowEvent checks for that, while Browse, CreateMonitoredItems and UnloadRtApi
        /// assume it is set.
        /// </summary>
        private KingstarNodeManager _nodeManager;
        /// <summary>
        /// The one service object that the host serves to every WCF client, because the host is
        /// built around this instance.
        /// </summary>
        public WcfService wcfService;
        private ServiceHost wcfHost;
        public object CreationLock = new object();
        /// <summary>
        /// Backing field for LinkedToRtx; change it only through the property so that an event is
        /// raised.
        /// </summary>
        private bool _linkedToRtx = false;

        /// <summary>
        /// TrowEvent puts the State value into EventId as the bytes of an int.
        /// </summary>
        public enum KingstarEventIds : int {   State = 1 }

        /// <summary>
        /// Null until CreateMasterNodeManager runs; UnloadRtApi also locks on this object.
        /// </summary>
        public KingstarSessionManager ClientManager { get; private set; }

        public ControllerStatusManager StatusManager { get; private set; }



        public KingstarServer()
        {
            wcfService = new WcfService();
            // The host listens on a net.tcp endpoint on the local machine, at the port that the
            // management-service API reports; if that call or Open below throws, the exception
            // leaves the constructor.
            wcfHost = new ServiceHost(wcfService, new Uri("net.tcp://localhost:" + RennoLix.KINGSTAR.Local.Api.Api.GetManagementServicePortNumber()));
            wcfHost.AddServiceEndpoint(typeof(IWcfService), new NetTcpBinding(), "KingstarService");
            // Must be set before Open, because a host built around an existing service instance
            // needs Single instance mode.
            wcfHost.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            wcfHost.Open();
        }

        ~KingstarServer()
        {
            // The finalizer only covers a server that was never disposed; it runs on the GC
            // thread at an unknown time.
            if (wcfHost != null)
            {
                // Close can throw on a faulted host; Abort then tears it down without waiting.
                try { wcfHost.Close(); } catch { wcfHost.Abort(); }
            }
        }

        public override void Stop()
        {
            // The OPC UA side stops first, then the WCF host; setting the field to null stops a
            // second Stop or the finalizer from closing it again.
            base.Stop();
            if (wcfHost != null)
            {
                try { wcfHost.Close(); } catch { wcfHost.Abort(); }
                wcfHost = null;
            }
        }

        /// <summary>
        /// Creates the node managers for the server.
        /// </summary>
        /// <remarks>
        /// This method allows the sub-class create any additional node managers which it uses. The SDK
        /// always creates a CoreNodeManager which handles the built-in nodes defined by the specification.
        /// Any additional NodeManagers are expected to handle application specific nodes.
        /// </remarks>

        protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            // Created here rather than in the constructor because the SDK calls this during
            // startup, when ServerInternal is available to the session manager.
            ClientManager = new KingstarSessionManager(this, ServerInternal);
            StatusManager = new ControllerStatusManager(this);

            Utils.Trace("Creating the Node Managers.");
            var nodeManagers = new List<INodeManager>();
            _nodeManager = new KingstarNodeManager(this, server, configuration);
            nodeManagers.Add(_nodeManager);

            return new MasterNodeManager(server, configuration, null, nodeManagers.ToArray());
        }

        protected override ServerProperties LoadServerProperties()
        {
            // These values are what clients see in the server's build information; the version,
            // build number and date come from the assembly.
            var profile = new ServerProperties
            {
                ManufacturerName = "RennoLix",
                ProductName = "KINGSTAR OPC UA Server",
                ProductUri = "http://www.motion-server.example",
                SoftwareVersion = Utils.GetAssemblySoftwareVersion(),
                BuildNumber = Utils.GetAssemblyBuildNumber(),
                BuildDate = Utils.GetAssemblyTimestamp()
            };

            return profile;
        }

        protected override void OnServerStarted(IServerInternal server)
        {
            base.OnServerStarted(server);
            // From now on every session activation goes through SessionManager_ImpersonateUser,
            // which decides whether the identity is accepted.
            server.SessionManager.ImpersonateUser += SessionManager_ImpersonateUser;
            // Each start makes a new key: the 32 random bytes become 64 hex characters once
            // BitConverter's dashes are removed (for example "0A-FF" becomes "0AFF"). The
            // Machine-level variable replaces the key from any earlier start, so the "local"
            // user's password changes every run, and writing it needs rights to the system
            // environment.
            byte[] keyBytes = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(keyBytes);
            }
            System.Environment.SetEnvironmentVariable("KINGSTARLocalKey", BitConverter.ToString(keyBytes).Replace("-", ""), EnvironmentVariableTarget.Machine);
        }


        /// <summary>
        /// Returns the digest as 64 lowercase hex characters; the password values in the registry
        /// must use the same lowercase form, because the comparison with them is an ordinal string
        /// match.
        /// </summary>
        public static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// A login is accepted only if the handler leaves IdentityValidationError unset. If the
        /// configuration subkey is missing, key is null and key.GetValue throws; the anonymous
        /// branch then denies access and the named-user branches reject the token. The "local"
        /// branch never reads the key.
        /// </summary>
        private void SessionManager_ImpersonateUser(Opc.Ua.Server.Session session, ImpersonateEventArgs args)
        {
            var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                            .OpenSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration");

            // The type match is exact, so a subclass of either token type falls through to the
            // final else and is denied.
            if (args.NewIdentity.GetType() == typeof(AnonymousIdentityToken))
            {
                try
                {
                    // Anonymous access needs the value to be an integer equal to 1; a missing
                    // value unboxes null and a string value fails the cast, and both exceptions
                    // lead to BadUserAccessDenied.
                    if ((int)key.GetValue("anonymous_enable") != 1)
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                }
                catch (Exception)
                {
                    args.IdentityValidationError = StatusCodes.BadUserAccessDenied;
                    return;
                }
            }
            else if (args.NewIdentity.GetType() == typeof(UserNameIdentityToken))
            {
                UserNameIdentityToken user = args.NewIdentity as UserNameIdentityToken;
                // An empty name is denied before any name comparison; the name matches below are
                // case-sensitive.
                if (String.IsNullOrEmpty(user.UserName))
                {
                    args.IdentityValidationError = StatusCodes.BadUserAccessDenied;
                    return;
                }

                // The "local" password must equal the hex key that OnServerStarted wrote, read
                // again from the machine environment at each login, so only a process that can
                // read that variable can log in as this user.
                if (user.UserName == "local")
                {
                    string passwd = null;
                    try
                    {
                        passwd = Environment.GetEnvironmentVariable("KINGSTARLocalKey", EnvironmentVariableTarget.Machine);
                    }
                    catch
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                        return;
                    }

                    if (String.IsNullOrEmpty(passwd) || user.DecryptedPassword != passwd)
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                    return;
                }

                // Each named account uses the same three steps: its *_enable value must be the
                // integer 1, its *_password value must be non-empty, and the SHA-256 hex of the
                // supplied password must equal that stored text. Any exception in a step rejects
                // the token.
                if (user.UserName == "full")
                {
                    try
                    {
                        if ((int)key.GetValue("full_enable") != 1)
                        {
                            args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                            return;
                        }
                    }
                    catch
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                        return;
                    }

                    string passwd = null;
                    try
                    {
                        passwd = key.GetValue("full_password")?.ToString();
                        if (passwd == null || passwd.Length == 0)
                        {
                            args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                            return;
                        }
                    }
                    catch
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                        return;
                    }

                    if (ComputeSha256Hash(user.DecryptedPassword) != passwd)
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                    return;
                }

                // Same steps as "full", using the api_* values.
                if (user.UserName == "api")
                {
                    try
                    {
                        if ((int)key.GetValue("api_enable") != 1)
                        {
                            args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                            return;
                        }
                    }
                    catch
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                        return;
                    }

                    string passwd = null;
                    try
                    {
                        passwd = key.GetValue("api_password")?.ToString();
                        if (passwd == null || passwd.Length == 0)
                        {
                            args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                            return;
                        }
                    }
                    catch
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                        return;
                    }

                    if (ComputeSha256Hash(user.DecryptedPassword) != passwd)
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                    return;
                }

                // Same steps as "full", using the hmi_* values.
                if (user.UserName == "hmi")
                {
                    try
                    {
                        if ((int)key.GetValue("hmi_enable") != 1)
                        {
                            args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                            return;
                        }
                    }
                    catch
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                        return;
                    }

                    string passwd = null;
                    try
                    {
                        passwd = key.GetValue("hmi_password")?.ToString();
                        if (passwd == null || passwd.Length == 0)
                        {
                            args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                            return;
                        }
                    }
                    catch
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                        return;
                    }

                    if (ComputeSha256Hash(user.DecryptedPassword) != passwd)
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                    return;
                }

                // OPC-UA user declined
                args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                return;
            }
            else
            {
                // IdentityTokenType is not recognized
                args.IdentityValidationError = StatusCodes.BadUserAccessDenied;
                return;
            }
        }

        public override ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = null;
            diagnosticInfos = null;

            // create context.
            Opc.Ua.Server.OperationContext context = null;

            // A validation failure leaves this method before the try block, so OnRequestComplete
            // and the rejection counters below are not run for it.
            try { context = ValidateRequest(requestHeader, RequestType.Browse); }
            catch (Exception exc) { throw exc; }

            try
            {
                // Check if any Node
				if (nodesToBrowse == null || nodesToBrowse.Count == 0)
					throw new ServiceResultException(Opc.Ua.StatusCodes.BadNothingToDo);

                // When OpcDa is null, browsing neither triggers a runtime load nor records PLC
                // sessions.
                if (_nodeManager.OpcDa != null)
                {
                    for (int ctr = 0; ctr < nodesToBrowse.Count; ctr++)
                    {
                        // very not good to try to manage the rt application in here but... sine die, for now it stay that way..
                        if (nodesToBrowse[ctr].NodeId == _nodeManager.OpcDa.userFolder.NodeId && LinkedToRtx == false)
                            _nodeManager.OpcDa.TryLoadRtApi();

                        // This runs before the node manager call, so the session is recorded even
                        // if the browse itself then fails.
                        if (nodesToBrowse[ctr].NodeId == _nodeManager.OpcDa.plcFolder.NodeId)
                            // track clients with PLC access
                            ClientManager.AddPlcSession(context.SessionId);

                    }
                }


                // call the node manager.
                ServerInternal.NodeManager.Browse(
                    context,
                    view,
                    requestedMaxReferencesPerNode,
                    nodesToBrowse,
                    out results,
                    out diagnosticInfos);

                // Results come back in the same order as nodesToBrowse, so ctr indexes both. For
                // Objects folder browses, the first reference whose display name is "HMI" or "API"
                // is removed when the user lacks that right, which hides the folder from that
                // user.
                for(int ctr = 0; ctr < nodesToBrowse.Count; ctr++)
                {
                    if(nodesToBrowse[ctr].NodeId ==  Opc.Ua.ObjectIds.ObjectsFolder)
                    {
                        if (!KingstarSessionManager.HasHmiAccess(context.UserIdentity)) {
                            int index = results[ctr].References.FindIndex(x => x.DisplayName.Text == "HMI");
                            if(index >= 0) { results[ctr].References.RemoveAt(index); }
                        }
                        if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)){
                            int index = results[ctr].References.FindIndex(x => x.DisplayName.Text == "API");
                            if (index >= 0) { results[ctr].References.RemoveAt(index); }
                        }

                    }
                }


                return CreateResponse(requestHeader, context.StringTable);
            }
            catch (ServiceResultException e)
            {
                // The SDK's own counters are updated the same way, under its diagnostics lock, so
                // server diagnostics include rejections from these overrides.
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(e.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }

                throw TranslateException(context, e);
            }
            finally
            {
                // Runs on success and failure alike, so the request is always marked complete once
                // validation succeeds.
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = null;
            diagnosticInfos = null;

            Opc.Ua.Server.OperationContext context = null;

            try { context = ValidateRequest(requestHeader, RequestType.Read); }
            catch (Exception exc) { throw exc; }

            try
            {
                // Check if any value to read
				if ((nodesToRead == null) || (nodesToRead.Count == 0))
					throw new ServiceResultException(Opc.Ua.StatusCodes.BadNothingToDo);

                ServerInternal.NodeManager.Read(context, 
                    maxAge, 
                    timestampsToReturn, 
                    nodesToRead, 
                    out results, 
                    out diagnosticInfos);

                // Any BadNodeIdUnknown result marks the session as both a user-variable session
                // and a PLC session; each unknown result repeats the pair of calls.
                for (int ctr = 0; ctr < results.Count; ctr++)
                { 
                    if (results[ctr].StatusCode == StatusCodes.BadNodeIdUnknown)
                    {
                        ClientManager.AddUserVariableSession(context.SessionId);
                        ClientManager.AddPlcSession(context.SessionId);
                    }
                }

                return CreateResponse(requestHeader, context.StringTable);
            }
            catch (ServiceResultException e)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(e.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }

                throw TranslateException(context, e);

            }
            finally
            {
                OnRequestComplete(context);
            }
        }


		/// <summary>
		/// Creates one or more monitored items used to subscribe to values.
		/// </summary>
		/// <remarks>
        /// This method add a client str when it creates the variable monitoring object
		/// </remarks>
		/// <param name="requestHeader">The request header that identifies the session.</param>
		/// <param name="subscriptionId">The id of the subscription used to report changes.</param>
        /// <param name="timestampsToReturn">The timestamp to return.</param>
        /// <param name="itemsToCreate">The monitored items to cerate.</param>
		/// <param name="results">The results of the create item request.</param>
		/// <param name="diagnosticInfos">The diagnostics associated with the results.</param>
		/// <returns>The standard response header.</returns>
		public override ResponseHeader CreateMonitoredItems(
			RequestHeader requestHeader,
			uint subscriptionId,
			TimestampsToReturn timestampsToReturn,
			MonitoredItemCreateRequestCollection itemsToCreate,
			out MonitoredItemCreateResultCollection results,
			out DiagnosticInfoCollection diagnosticInfos) {


            results = null;
			diagnosticInfos = null;

			// create context.
			Opc.Ua.Server.OperationContext context = null;

            try { context = ValidateRequest(requestHeader, RequestType.CreateMonitoredItems); }
            catch (Exception exc) { throw exc; }
            

            try
			{
				// check if any items.
				if (itemsToCreate == null || itemsToCreate.Count == 0) {
					throw new ServiceResultException(Opc.Ua.StatusCodes.BadNothingToDo);
				}

				// call the subscription manager.
				ServerInternal.SubscriptionManager.CreateMonitoredItems(
					context,
					subscriptionId,
					timestampsToReturn,
					itemsToCreate,
					out results,
					out diagnosticInfos);

                // This runs after the subscription manager, whatever the per-item result. It looks
                // only at namespace index 2 nodes whose handle wraps a DataItemState with no
                // parent; for those the session is recorded.
                for (int ctr = 0; ctr < itemsToCreate.Count; ctr++){

                    if (itemsToCreate[ctr].ItemToMonitor.NodeId.NamespaceIndex == 2)
                    {
                        // track clients having subscription and track Node subscription
                        object objectToWrite = _nodeManager.GetManagerHandle(itemsToCreate[ctr].ItemToMonitor.NodeId);

                        try
                        {
                            // If the handle is not a NodeHandle or its node is not a
                            // DataItemState, the `as` casts yield null and the dereference throws.
                            // The empty catch then skips that item.
                            if ((((objectToWrite as NodeHandle).Node) as DataItemState).Parent == null)
                            {
                                ClientManager.AddUserVariableSession(context.SessionId); 
                                ClientManager.AddPlcSession(context.SessionId); 
                            }
                        }
                        catch { }
                    }
                }

                return CreateResponse(requestHeader, context.StringTable);

			}

			catch (ServiceResultException e) 
			{
				lock (ServerInternal.DiagnosticsWriteLock)
				{
					ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

					if (IsSecurityError(e.StatusCode))
					{
						ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
					}
				}

				throw TranslateException(context, e);
			} 
            finally { OnRequestComplete(context); }
		}

        /// <summary>
        /// Setting the current value again does nothing; a real change, for example false to true,
        /// raises one LinkedToRtx event with Progress 1.
        /// </summary>
        public bool LinkedToRtx{
            get
            {
                return _linkedToRtx; 
            }
            set
            {
                if (value == _linkedToRtx)
                    return;

                _linkedToRtx = value;

                TrowEvent("LinkedToRtx", _linkedToRtx);

            }
        }

        public void UnloadRtApi(NodeId session)
        {
            // Locking on ClientManager serializes unloads. Sessions and node-manager state are
            // released first, and the collection plus finalizer wait let released objects finalize
            // before the runtime subsystem is unloaded. The flag then goes to false, which raises
            // the event.
            lock (ClientManager)
            {
                ClientManager.CloseRuntimeSessions();
                ClientManager.RemoveStatusSessions();
                _nodeManager.UnloadRtApi();

                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                Subsystem sub = new Subsystem();
                sub.UnloadRtapi();
                sub.Dispose();
                LinkedToRtx = false;
            }
        }

        /// <summary>
        /// Reports a named boolean state as a ProgressEventState with high severity. It returns
        /// without an event until the node manager and its management node exist, and it swallows
        /// failures, so the LinkedToRtx setter never throws from here.
        /// </summary>
        internal void TrowEvent(string Name, bool State)
        {
            if (_nodeManager == null || _nodeManager.ManagementNodeId == null)
            {
                return;
            }

            try
            {
                ProgressEventState Event = new ProgressEventState(null);

                Event.Initialize(
                    ServerInternal.DefaultSystemContext,
                    null,
                    EventSeverity.High,
                    new LocalizedText(Name));

                Event.SetChildValue(ServerInternal.DefaultSystemContext, BrowseNames.SourceName, (object)Name, false);
                Event.SetChildValue(ServerInternal.DefaultSystemContext, BrowseNames.SourceNode, _nodeManager.ManagementNodeId, false);
                // EventId holds the bytes of the int value of KingstarEventIds.State; Progress
                // carries the state as 1 or 0.
                Event.SetChildValue(ServerInternal.DefaultSystemContext, BrowseNames.EventId, (object)BitConverter.GetBytes(((int)KingstarEventIds.State)), false);
                Event.SetChildValue(ServerInternal.DefaultSystemContext, BrowseNames.Progress, (State ? 1 : 0), false);
                ServerInternal.ReportEvent(Event);
                Console.WriteLine(String.Format("Sent Event: {0}: {1}", Name, State));
            }
            catch { } // Can happen when crashing a lot
        }
    }

}
