// Stand-in for the OPC UA stack (not served here): the server side. A StandardServer listens on the
// opc.tcp base address of its configuration, keeps sessions whose user the ImpersonateUser hook
// checks, and serves translate, read, method calls and event subscriptions from the node
// trees its node managers build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Opc.Ua.Server
{
    public enum RequestType { CreateSession, ActivateSession, CloseSession, Browse, TranslateBrowsePathsToNodeIds, Read, Call, CreateSubscription, CreateMonitoredItems }

    public class ServerProperties
    {
        public string ManufacturerName { get; set; }
        public string ProductName { get; set; }
        public string ProductUri { get; set; }
        public string SoftwareVersion { get; set; }
        public string BuildNumber { get; set; }
        public DateTime BuildDate { get; set; }
    }

    public class ServerDiagnosticsSummaryDataType
    {
        public uint RejectedRequestsCount { get; set; }
        public uint SecurityRejectedRequestsCount { get; set; }
    }

    public interface IServerInternal
    {
        NamespaceTable NamespaceUris { get; }
        SessionManager SessionManager { get; }
        MasterNodeManager NodeManager { get; }
        SubscriptionManager SubscriptionManager { get; }
        ServerSystemContext DefaultSystemContext { get; }
        object DiagnosticsWriteLock { get; }
        ServerDiagnosticsSummaryDataType ServerDiagnostics { get; }
        /// <summary>Sends the event to every monitored item that watches its source or the Server object.</summary>
        void ReportEvent(BaseEventState e);
        /// <summary>Ends the session: the node managers' SessionClosing runs, its subscriptions go.</summary>
        void CloseSession(OperationContext context, NodeId sessionId, bool deleteSubscriptions);
    }

    internal sealed class ServerCore : IServerInternal
    {
        public ServerCore(ApplicationConfiguration configuration)
        {
            NamespaceUris.Append(configuration.ApplicationUri ?? "urn:" + Utils.GetHostName() + ":" + configuration.ApplicationName);
            DefaultSystemContext = new ServerSystemContext(this);
            SubscriptionManager = new SubscriptionManager(this);
        }

        public NamespaceTable NamespaceUris { get; } = new NamespaceTable();
        public SessionManager SessionManager { get; } = new SessionManager();
        public MasterNodeManager NodeManager { get; set; }
        public SubscriptionManager SubscriptionManager { get; }
        public ServerSystemContext DefaultSystemContext { get; }
        public object DiagnosticsWriteLock { get; } = new object();
        public ServerDiagnosticsSummaryDataType ServerDiagnostics { get; } = new ServerDiagnosticsSummaryDataType();

        public void ReportEvent(BaseEventState e) => SubscriptionManager.ReportEvent(e);

        public void CloseSession(OperationContext context, NodeId sessionId, bool deleteSubscriptions)
        {
            if (SessionManager.Remove(sessionId) == null) return;
            NodeManager.SessionClosing(context, sessionId, deleteSubscriptions);
            if (deleteSubscriptions) SubscriptionManager.SessionClosed(sessionId);
        }
    }

    public class ServerSystemContext : ISystemContext
    {
        internal ServerSystemContext(IServerInternal server) { NamespaceUris = server.NamespaceUris; }

        public NodeId SessionId => OperationContext?.SessionId;
        public IUserIdentity UserIdentity => OperationContext?.UserIdentity;
        public NamespaceTable NamespaceUris { get; private set; }
        public INodeIdFactory NodeIdFactory { get; set; }
        /// <summary>The request being served; null in the server's default context.</summary>
        public OperationContext OperationContext { get; private set; }

        internal ServerSystemContext Copy(OperationContext context)
        {
            var copy = (ServerSystemContext)MemberwiseClone();
            copy.OperationContext = context;
            return copy;
        }
    }

    public class OperationContext
    {
        internal OperationContext(Session session, RequestType requestType) { Session = session; RequestType = requestType; }

        public Session Session { get; }
        public RequestType RequestType { get; }
        public NodeId SessionId => Session?.Id;
        public IUserIdentity UserIdentity => Session?.Identity;
        public StringTable StringTable { get; } = new StringTable();
    }

    public class Session
    {
        internal Session(NodeId id, string sessionName, double timeout)
        {
            Id = id;
            SessionName = sessionName;
            AuthenticationToken = new NodeId(Guid.NewGuid().ToString("N"), 0);
            Timeout = timeout;
            LastContact = DateTime.UtcNow;
        }

        public NodeId Id { get; }
        public string SessionName { get; }
        public IUserIdentity Identity { get; internal set; }
        internal NodeId AuthenticationToken { get; }
        internal double Timeout { get; }
        internal DateTime LastContact { get; set; }
        /// <summary>The connection events are pushed on; a reconnect rebinds it.</summary>
        internal ServerConnection Connection { get; set; }
    }

    public class ImpersonateEventArgs : EventArgs
    {
        internal ImpersonateEventArgs(UserIdentityToken newIdentity) { NewIdentity = newIdentity; }

        public UserIdentityToken NewIdentity { get; }
        /// <summary>A bad result refuses the login; the client gets its status code.</summary>
        public ServiceResult IdentityValidationError { get; set; }
        /// <summary>The identity the session gets; by default one made from the token.</summary>
        public IUserIdentity Identity { get; set; }
    }

    public delegate void ImpersonateEventHandler(Session session, ImpersonateEventArgs args);

    public class SessionManager
    {
        private readonly Dictionary<NodeId, Session> m_sessions = new Dictionary<NodeId, Session>();
        private int m_lastId;

        public event ImpersonateEventHandler ImpersonateUser;

        public IList<Session> GetSessions() { lock (m_sessions) return m_sessions.Values.ToList(); }

        internal Session CreateSession(ServerConnection connection, string sessionName, double timeout, UserIdentityToken token)
        {
            var session = new Session(new NodeId((uint)Interlocked.Increment(ref m_lastId) + 1000, 1), sessionName, timeout) { Connection = connection };
            var args = new ImpersonateEventArgs(token);
            // ImpersonateUser is raised here, when the session is created; in the real stack it is
            // raised while the session is activated.
            ImpersonateUser?.Invoke(session, args);
            if (ServiceResult.IsBad(args.IdentityValidationError))
            {
                throw new ServiceResultException(args.IdentityValidationError);
            }
            session.Identity = args.Identity ?? new UserIdentity(token);
            lock (m_sessions) m_sessions[session.AuthenticationToken] = session;
            return session;
        }

        internal Session Find(NodeId authenticationToken)
        {
            lock (m_sessions) return authenticationToken != null && m_sessions.TryGetValue(authenticationToken, out Session session) ? session : null;
        }

        internal Session Remove(NodeId sessionId)
        {
            lock (m_sessions)
            {
                Session session = m_sessions.Values.FirstOrDefault(s => s.Id == sessionId);
                if (session != null) m_sessions.Remove(session.AuthenticationToken);
                return session;
            }
        }
    }

    public class NodeHandle
    {
        public NodeId NodeId { get; set; }
        public bool Validated { get; set; }
        public NodeState Node { get; set; }
    }

    public interface INodeManager
    {
        void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences);
        void DeleteAddressSpace();
        object GetManagerHandle(NodeId nodeId);
        void SessionClosing(OperationContext context, NodeId sessionId, bool deleteSubscriptions);
    }

    /// <summary>
    /// A node manager whose nodes live in PredefinedNodes, looked up through GetManagerHandle and
    /// ValidateNode so that a subclass decides which ids it serves.
    /// </summary>
    public class CustomNodeManager2 : INodeManager, INodeIdFactory, IDisposable
    {
        private int m_lastId;

        protected CustomNodeManager2(IServerInternal server, ApplicationConfiguration configuration)
        {
            Server = server;
            SystemContext = new ServerSystemContext(server) { NodeIdFactory = this };
            NamespaceIndexes = new ushort[0];
        }

        public IServerInternal Server { get; }
        public ServerSystemContext SystemContext { get; }
        public object Lock { get; } = new object();
        protected Dictionary<NodeId, NodeState> PredefinedNodes { get; } = new Dictionary<NodeId, NodeState>();
        public ushort[] NamespaceIndexes { get; private set; }
        public ushort NamespaceIndex => NamespaceIndexes[0];

        /// <summary>Registers the URIs in the server's namespace table; NamespaceIndexes follows their order.</summary>
        protected void SetNamespaces(params string[] namespaceUris)
        {
            NamespaceIndexes = namespaceUris.Select(u => Server.NamespaceUris.GetIndexOrAppend(u)).ToArray();
        }

        public virtual NodeId New(ISystemContext context, NodeState node)
        {
            return new NodeId((uint)Interlocked.Increment(ref m_lastId), NamespaceIndex);
        }

        public virtual void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            lock (Lock) LoadPredefinedNodes(SystemContext, externalReferences);
        }

        public virtual void DeleteAddressSpace()
        {
            lock (Lock) PredefinedNodes.Clear();
        }

        protected virtual NodeStateCollection LoadPredefinedNodes(ISystemContext context) => new NodeStateCollection();

        protected void LoadPredefinedNodes(ISystemContext context, IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            foreach (NodeState node in LoadPredefinedNodes(context)) AddPredefinedNode(context, node);
        }

        /// <summary>Adds the node and its whole subtree; a node without an id gets one from the factory.</summary>
        protected virtual void AddPredefinedNode(ISystemContext context, NodeState node)
        {
            if (node.NodeId == null) node.NodeId = (context.NodeIdFactory ?? this).New(context, node);
            lock (Lock) PredefinedNodes[node.NodeId] = node;
            foreach (BaseInstanceState child in node.Children) AddPredefinedNode(context, child);
        }

        /// <summary>Makes the node a source of events that clients may subscribe to.</summary>
        protected void AddRootNotifier(NodeState notifier)
        {
            // Only the node's EventNotifier bit is set; the real AddRootNotifier also links the
            // node to the Server object with an inverse HasNotifier reference.
            if (notifier is BaseObjectState o) o.EventNotifier |= EventNotifiers.SubscribeToEvents;
        }

        public virtual void SessionClosing(OperationContext context, NodeId sessionId, bool deleteSubscriptions) { }

        protected bool IsNodeIdInNamespace(NodeId nodeId) => nodeId != null && NamespaceIndexes.Contains(nodeId.NamespaceIndex);

        public object GetManagerHandle(NodeId nodeId) => GetManagerHandle(SystemContext, nodeId, null);

        protected virtual NodeHandle GetManagerHandle(ServerSystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {
            lock (Lock)
            {
                if (!IsNodeIdInNamespace(nodeId) || !PredefinedNodes.TryGetValue(nodeId, out NodeState node)) return null;
                return new NodeHandle { NodeId = nodeId, Validated = true, Node = node };
            }
        }

        protected virtual NodeState ValidateNode(ServerSystemContext context, NodeHandle handle, IDictionary<NodeId, NodeState> cache)
        {
            return handle?.Node;
        }

        internal NodeState FindNode(NodeId nodeId)
        {
            NodeHandle handle = GetManagerHandle(SystemContext, nodeId, null);
            return handle == null ? null : ValidateNode(SystemContext, handle, null);
        }

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// Joins the node managers: the Objects folder holds the references they register, and every
    /// other node is looked up in the manager that owns it.
    /// </summary>
    public class MasterNodeManager
    {
        private readonly IServerInternal m_server;
        private readonly Dictionary<NodeId, List<IReference>> m_external = new Dictionary<NodeId, List<IReference>>();

        /// <summary>
        /// The configuration and dynamicNamespaceUri are ignored, and no core or diagnostics node
        /// manager is made, so the Objects folder and the Server object are answered by id and name
        /// alone. The real master node manager builds node managers that serve them as full nodes.
        /// </summary>
        public MasterNodeManager(IServerInternal server, ApplicationConfiguration configuration, string dynamicNamespaceUri, params INodeManager[] additionalManagers)
        {
            m_server = server;
            NodeManagers = (additionalManagers ?? new INodeManager[0]).ToList();
        }

        public IList<INodeManager> NodeManagers { get; }

        internal void Startup()
        {
            var external = new Dictionary<NodeId, IList<IReference>>();
            foreach (INodeManager manager in NodeManagers) manager.CreateAddressSpace(external);
            foreach (var pair in external) m_external[pair.Key] = pair.Value.ToList();
        }

        internal void Shutdown()
        {
            foreach (INodeManager manager in NodeManagers)
            {
                manager.DeleteAddressSpace();
                (manager as IDisposable)?.Dispose();
            }
        }

        internal void SessionClosing(OperationContext context, NodeId sessionId, bool deleteSubscriptions)
        {
            foreach (INodeManager manager in NodeManagers)
            {
                try { manager.SessionClosing(context, sessionId, deleteSubscriptions); }
                catch (Exception e) { Utils.LogError(e, "SessionClosing of {0} failed.", manager); }
            }
        }

        private static bool IsCoreNode(NodeId nodeId) => nodeId == ObjectIds.ObjectsFolder || nodeId == ObjectIds.Server;

        internal NodeState Find(NodeId nodeId, out CustomNodeManager2 owner)
        {
            foreach (CustomNodeManager2 manager in NodeManagers.OfType<CustomNodeManager2>())
            {
                NodeState node = manager.FindNode(nodeId);
                if (node != null) { owner = manager; return node; }
            }
            owner = null;
            return null;
        }

        private ReferenceDescription Describe(NodeId referenceTypeId, NodeId targetId)
        {
            NodeState target = Find(targetId, out _);
            string coreName = targetId == ObjectIds.ObjectsFolder ? "Objects" : targetId == ObjectIds.Server ? "Server" : null;
            return new ReferenceDescription
            {
                ReferenceTypeId = referenceTypeId,
                NodeId = targetId,
                BrowseName = target?.BrowseName ?? coreName,
                DisplayName = target?.DisplayName ?? coreName,
                NodeClass = target?.NodeClass ?? (coreName != null ? NodeClass.Object : NodeClass.Unspecified),
            };
        }

        /// <summary>The node's children and the references set on it or registered for it; null for an unknown node.</summary>
        private List<ReferenceDescription> GetReferences(NodeId nodeId, BrowseDirection direction)
        {
            NodeState node = Find(nodeId, out _);
            if (node == null && !IsCoreNode(nodeId)) return null;
            var references = new List<ReferenceDescription>();
            if (node != null && direction != BrowseDirection.Inverse)
            {
                foreach (BaseInstanceState child in node.Children) references.Add(Describe(child.ReferenceTypeId ?? ReferenceTypeIds.HasComponent, child.NodeId));
            }
            IEnumerable<IReference> set = node?.References ?? Enumerable.Empty<IReference>();
            if (m_external.TryGetValue(nodeId, out List<IReference> registered)) set = set.Concat(registered);
            foreach (IReference reference in set)
            {
                if (direction == BrowseDirection.Both || reference.IsInverse == (direction == BrowseDirection.Inverse))
                {
                    references.Add(Describe(reference.ReferenceTypeId, ExpandedNodeId.ToNodeId(reference.TargetId, null)));
                }
            }
            return references;
        }

        public void Browse(OperationContext context, ViewDescription view, uint maxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new BrowseResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            foreach (BrowseDescription description in nodesToBrowse)
            {
                List<ReferenceDescription> references = GetReferences(description.NodeId, description.BrowseDirection);
                var result = new BrowseResult { StatusCode = references == null ? StatusCodes.BadNodeIdUnknown : StatusCodes.Good };
                // A nonzero limit cuts the list short and gives no continuation point. The view
                // and the description's reference type, node class and result mask filters are
                // ignored. The real Browse applies those filters and hands back a continuation
                // point for the rest.
                if (references != null) result.References.AddRange(maxReferencesPerNode > 0 ? references.Take((int)maxReferencesPerNode) : references);
                results.Add(result);
            }
        }

        public void Read(OperationContext context, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection values, out DiagnosticInfoCollection diagnosticInfos)
        {
            values = new DataValueCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            // maxAge and timestampsToReturn are ignored and no timestamps are set, where the real
            // Read stamps the values it returns.
            foreach (ReadValueId item in nodesToRead)
            {
                // The server state is always the fixed value 0, whatever the server is doing; the
                // real server reports its current state here.
                if (item.NodeId == VariableIds.Server_ServerStatus_State && item.AttributeId == Attributes.Value)
                {
                    values.Add(new DataValue { Value = 0 });
                    continue;
                }
                NodeState node = Find(item.NodeId, out CustomNodeManager2 owner);
                if (node == null)
                {
                    values.Add(new DataValue { StatusCode = StatusCodes.BadNodeIdUnknown });
                }
                else if (item.AttributeId == Attributes.Value && node is BaseVariableState variable)
                {
                    values.Add(variable.ReadValue(owner.SystemContext.Copy(context)));
                }
                else if (item.AttributeId == Attributes.BrowseName || item.AttributeId == Attributes.DisplayName)
                {
                    values.Add(new DataValue { Value = item.AttributeId == Attributes.BrowseName ? (object)node.BrowseName : node.DisplayName });
                }
                else
                {
                    // Only the Value, BrowseName and DisplayName attributes are served; the real
                    // Read also returns attributes such as NodeId, NodeClass and DataType.
                    values.Add(new DataValue { StatusCode = StatusCodes.BadAttributeIdInvalid });
                }
            }
        }

        /// <summary>Follows the path's names one forward reference at a time from the starting node.</summary>
        internal BrowsePathResult Translate(BrowsePath path)
        {
            var result = new BrowsePathResult();
            NodeId current = path.StartingNode;
            if (GetReferences(current, BrowseDirection.Forward) == null) { result.StatusCode = StatusCodes.BadNodeIdUnknown; return result; }
            if (path.RelativePath == null || path.RelativePath.Elements.Count == 0) { result.StatusCode = StatusCodes.BadNothingToDo; return result; }
            foreach (RelativePathElement element in path.RelativePath.Elements)
            {
                // A name is matched against every reference in the chosen direction, whatever its
                // ReferenceTypeId and IncludeSubtypes say, and only the first match is followed.
                // The real translation honours the element's reference type and can return several
                // targets.
                ReferenceDescription next = GetReferences(current, element.IsInverse ? BrowseDirection.Inverse : BrowseDirection.Forward)?
                    .FirstOrDefault(r => element.TargetName != null && element.TargetName.Equals(r.BrowseName));
                if (next == null) { result.StatusCode = StatusCodes.BadNoMatch; return result; }
                current = ExpandedNodeId.ToNodeId(next.NodeId, null);
            }
            result.Targets.Add(new BrowsePathTarget { TargetId = current });
            return result;
        }

        internal ServiceResult Call(OperationContext context, NodeId objectId, NodeId methodId, IList<object> inputArguments, out IList<object> outputArguments)
        {
            outputArguments = null;
            var method = Find(methodId, out CustomNodeManager2 owner) as MethodState;
            if (method == null) return StatusCodes.BadMethodInvalid;
            if (Find(objectId, out _) == null) return StatusCodes.BadNodeIdUnknown;
            if (method.Parent?.NodeId != objectId) return StatusCodes.BadMethodInvalid;
            return method.Call(owner.SystemContext.Copy(context), inputArguments, out outputArguments);
        }

        /// <summary>The node and its parents, for matching an event's source against watched notifiers.</summary>
        internal HashSet<NodeId> GetAncestors(NodeId nodeId)
        {
            var ids = new HashSet<NodeId>();
            for (NodeState node = nodeId == null ? null : Find(nodeId, out _); node != null; node = (node as BaseInstanceState)?.Parent)
            {
                if (node.NodeId != null) ids.Add(node.NodeId);
            }
            return ids;
        }

        internal bool IsEventNotifier(NodeId nodeId)
        {
            return nodeId == ObjectIds.Server || Find(nodeId, out _) is BaseObjectState o && (o.EventNotifier & EventNotifiers.SubscribeToEvents) != 0;
        }
    }

    /// <summary>Event subscriptions: each monitored item names a notifier node and the fields it wants.</summary>
    public class SubscriptionManager
    {
        private readonly IServerInternal m_server;
        private readonly Dictionary<uint, Session> m_subscriptions = new Dictionary<uint, Session>();
        private readonly List<Item> m_items = new List<Item>();
        private uint m_lastId, m_lastItemId;

        private sealed class Item
        {
            public Session Session;
            public uint SubscriptionId, ClientHandle;
            public NodeId NodeId;
            public string[] Fields;
        }

        internal SubscriptionManager(IServerInternal server) { m_server = server; }

        internal uint CreateSubscription(Session session)
        {
            lock (m_subscriptions)
            {
                m_subscriptions[++m_lastId] = session;
                return m_lastId;
            }
        }

        public void CreateMonitoredItems(OperationContext context, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            lock (m_subscriptions)
            {
                if (!m_subscriptions.TryGetValue(subscriptionId, out Session owner) || owner != context.Session)
                {
                    throw new ServiceResultException(StatusCodes.BadSubscriptionIdInvalid);
                }
            }
            results = new MonitoredItemCreateResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            foreach (MonitoredItemCreateRequest request in itemsToCreate)
            {
                NodeId nodeId = request.ItemToMonitor?.NodeId;
                var filter = request.RequestedParameters?.Filter as EventFilter;
                uint status = StatusCodes.Good;
                // Only event items are accepted, meaning the EventNotifier attribute with an
                // EventFilter. A request to watch an attribute's value gets BadNotSupported, where
                // the real server samples and reports value changes.
                if (request.ItemToMonitor?.AttributeId != Attributes.EventNotifier || filter == null) status = StatusCodes.BadNotSupported;
                else if (nodeId != ObjectIds.Server && m_server.NodeManager.Find(nodeId, out _) == null) status = StatusCodes.BadNodeIdUnknown;
                else if (!m_server.NodeManager.IsEventNotifier(nodeId)) status = StatusCodes.BadAttributeIdInvalid;

                var result = new MonitoredItemCreateResult { StatusCode = status };
                if (status == StatusCodes.Good)
                {
                    lock (m_items)
                    {
                        m_items.Add(new Item
                        {
                            Session = context.Session, SubscriptionId = subscriptionId, NodeId = nodeId,
                            ClientHandle = request.RequestedParameters.ClientHandle,
                            Fields = filter.SelectClauses.Select(c => c.BrowsePath.LastOrDefault()?.Name).ToArray(),
                        });
                        result.MonitoredItemId = ++m_lastItemId;
                    }
                }
                results.Add(result);
            }
        }

        internal void ReportEvent(BaseEventState e)
        {
            HashSet<NodeId> sources = m_server.NodeManager.GetAncestors(e.GetField(BrowseNames.SourceNode) as NodeId);
            List<Item> items;
            lock (m_items) items = m_items.Where(i => i.NodeId == ObjectIds.Server || sources.Contains(i.NodeId)).ToList();
            foreach (Item item in items)
            {
                object[] fields = item.Fields.Select(name => e.GetField(name)).ToArray();
                // Events go out at once on the session's connection, with no publishing interval,
                // queue or Publish request as in the real subscription model. Those reported while
                // the session has no connection are dropped.
                item.Session.Connection?.Push(new object[] { item.SubscriptionId, item.ClientHandle, fields });
            }
        }

        internal void SessionClosed(NodeId sessionId)
        {
            lock (m_items) m_items.RemoveAll(i => i.Session.Id == sessionId);
            lock (m_subscriptions)
            {
                foreach (uint id in m_subscriptions.Where(p => p.Value.Id == sessionId).Select(p => p.Key).ToList()) m_subscriptions.Remove(id);
            }
        }
    }

    internal sealed class ServerConnection
    {
        private readonly StandardServer m_server;
        private readonly Channel m_channel;

        public ServerConnection(StandardServer server, TcpClient client)
        {
            m_server = server;
            m_channel = new Channel(client);
            new Thread(ReadLoop) { IsBackground = true, Name = "OPC UA stand-in connection" }.Start();
        }

        private void ReadLoop()
        {
            try
            {
                object[] message;
                while ((message = m_channel.Receive()) != null)
                {
                    // A thread per request: a handler may block for long (a command's wait)
                    // without holding up the keep-alives and calls behind it.
                    object[] request = message;
                    new Thread(() => m_server.Process(this, request)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
            m_server.ConnectionClosed(this);
            Close();
        }

        /// <summary>A reply that cannot be encoded is answered with the encoding error instead.</summary>
        public void Reply(uint id, uint status, string message, object[] body)
        {
            try { m_channel.Send(id, status, message, body); }
            catch (ServiceResultException e) { try { m_channel.Send(id, e.StatusCode, e.Message, null); } catch { } }
            catch (Exception) { }
        }

        public void Push(object[] body) => Reply(0, StatusCodes.Good, null, body);

        public void Close() => m_channel.Dispose();
    }

    public class StandardServer : IDisposable
    {
        private ServerCore m_core;
        private TcpListener m_listener;
        private Timer m_watchdog;
        private readonly List<ServerConnection> m_connections = new List<ServerConnection>();

        protected IServerInternal ServerInternal => m_core;

        /// <summary>
        /// Builds the address space, runs OnServerStarted, then accepts clients on the first opc.tcp
        /// base address (loopback only when its host is localhost).
        /// </summary>
        public virtual void Start(ApplicationConfiguration configuration)
        {
            // Only the first opc.tcp base address is opened; the real server listens on every
            // configured base address.
            string url = configuration.ServerConfiguration?.BaseAddresses.FirstOrDefault(a => a.StartsWith("opc.tcp://", StringComparison.OrdinalIgnoreCase));
            if (url == null) throw new ServiceResultException(StatusCodes.BadConfigurationError, "The configuration has no opc.tcp base address.");
            var uri = new Uri(url);

            m_core = new ServerCore(configuration);
            LoadServerProperties(); // what the server says of itself; the stand-in's protocol carries none of it
            m_core.NodeManager = CreateMasterNodeManager(m_core, configuration);
            m_core.NodeManager.Startup();

            m_listener = new TcpListener(uri.IsLoopback ? IPAddress.Loopback : IPAddress.Any, uri.Port);
            m_listener.Start();
            OnServerStarted(m_core);
            new Thread(AcceptLoop) { IsBackground = true, Name = "OPC UA stand-in listener" }.Start();
            m_watchdog = new Timer(CloseExpiredSessions, null, 1000, 1000);
        }

        public virtual void Stop()
        {
            m_watchdog?.Dispose();
            m_listener?.Stop();
            lock (m_connections)
            {
                foreach (ServerConnection connection in m_connections) connection.Close();
                m_connections.Clear();
            }
            if (m_core == null) return;
            foreach (Session session in m_core.SessionManager.GetSessions())
            {
                m_core.CloseSession(m_core.DefaultSystemContext.OperationContext, session.Id, true);
            }
            m_core.NodeManager.Shutdown();
        }

        public void Dispose() => Stop();

        protected virtual MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new MasterNodeManager(server, configuration, null);
        }

        protected virtual ServerProperties LoadServerProperties() => new ServerProperties();

        protected virtual void OnServerStarted(IServerInternal server) { }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (m_connections) m_connections.Add(new ServerConnection(this, client));
            }
        }

        internal void ConnectionClosed(ServerConnection connection)
        {
            lock (m_connections) m_connections.Remove(connection);
            foreach (Session session in m_core.SessionManager.GetSessions().Where(s => s.Connection == connection)) session.Connection = null;
        }

        /// <summary>A session not heard from (a request or keep-alive) within its timeout is closed.</summary>
        private void CloseExpiredSessions(object state)
        {
            foreach (Session session in m_core.SessionManager.GetSessions())
            {
                // The requested timeout is held between fixed bounds of 10 seconds and one hour.
                // The real server takes its bounds from the configuration's minimum and maximum
                // session timeout.
                if ((DateTime.UtcNow - session.LastContact).TotalMilliseconds > Math.Min(Math.Max(session.Timeout, 10000), 3600000))
                {
                    m_core.CloseSession(m_core.DefaultSystemContext.OperationContext, session.Id, true);
                }
            }
        }

        internal void Process(ServerConnection connection, object[] message)
        {
            uint id = 0;
            try
            {
                id = (uint)message[0];
                var header = new RequestHeader { AuthenticationToken = (NodeId)message[2] };
                connection.Reply(id, StatusCodes.Good, null, Dispatch(connection, (string)message[1], header, (object[])message[3] ?? new object[0]));
            }
            catch (ServiceResultException e)
            {
                connection.Reply(id, e.StatusCode, e.Result.LocalizedText?.Text, null);
            }
            catch (Exception e)
            {
                connection.Reply(id, StatusCodes.BadUnexpectedError, e.Message, null);
            }
        }

        private object[] Dispatch(ServerConnection connection, string service, RequestHeader header, object[] body)
        {
            switch (service)
            {
                case "GetEndpoints":
                    // The endpoint URL the client sent is echoed back, instead of the list of
                    // endpoint descriptions a real GetEndpoints returns.
                    return new object[] { (string)body[0] };

                case "CreateSession":
                {
                    UserIdentityToken token = (int)body[2] == 1
                        ? new UserNameIdentityToken { UserName = (string)body[3], DecryptedPassword = (string)body[4] }
                        : (UserIdentityToken)new AnonymousIdentityToken();
                    Session session = m_core.SessionManager.CreateSession(connection, (string)body[0], (double)body[1], token);
                    return new object[] { session.Id, session.AuthenticationToken, m_core.NamespaceUris.ToArray() };
                }

                case "ActivateSession":
                    // No new identity token is read or checked on activation here; the call only
                    // binds the session to the connection it came on.
                    ValidateRequest(header, RequestType.ActivateSession).Session.Connection = connection;
                    return null;

                case "CloseSession":
                {
                    OperationContext context = ValidateRequest(header, RequestType.CloseSession);
                    m_core.CloseSession(context, context.SessionId, true);
                    return null;
                }

                case "Read":
                {
                    var nodes = new ReadValueIdCollection();
                    nodes.AddRange(((object[])body[0]).Cast<object[]>().Select(n => new ReadValueId { NodeId = (NodeId)n[0], AttributeId = (uint)n[1] }));
                    Read(header, 0, TimestampsToReturn.Both, nodes, out DataValueCollection values, out _);
                    return new object[] { values.Select(v => (object)new object[] { v.Value, v.StatusCode.Code }).ToArray() };
                }

                case "TranslateBrowsePathsToNodeIds":
                {
                    ValidateRequest(header, RequestType.TranslateBrowsePathsToNodeIds);
                    var results = new List<object>();
                    foreach (object[] p in ((object[])body[0]).Cast<object[]>())
                    {
                        var path = new BrowsePath { StartingNode = (NodeId)p[0], RelativePath = new RelativePath() };
                        path.RelativePath.Elements.AddRange(((QualifiedName[])p[1]).Select(n => new RelativePathElement { TargetName = n }));
                        BrowsePathResult r = m_core.NodeManager.Translate(path);
                        results.Add(new object[] { r.StatusCode.Code, r.Targets.Select(t => ExpandedNodeId.ToNodeId(t.TargetId, null)).ToArray() });
                    }
                    return new object[] { results.ToArray() };
                }

                case "Call":
                {
                    OperationContext context = ValidateRequest(header, RequestType.Call);
                    ServiceResult result = m_core.NodeManager.Call(context, (NodeId)body[0], (NodeId)body[1], (object[])body[2], out IList<object> outputs);
                    if (ServiceResult.IsBad(result)) throw new ServiceResultException(result);
                    return new object[] { outputs?.ToArray() ?? new object[0] };
                }

                case "CreateSubscription":
                    return new object[] { m_core.SubscriptionManager.CreateSubscription(ValidateRequest(header, RequestType.CreateSubscription).Session) };

                case "CreateMonitoredItems":
                {
                    var items = new MonitoredItemCreateRequestCollection();
                    foreach (object[] item in ((object[])body[1]).Cast<object[]>())
                    {
                        EventFilter filter = null;
                        if (item[3] is string[] fields)
                        {
                            filter = new EventFilter();
                            foreach (string field in fields) filter.AddSelectClause(ObjectTypeIds.BaseEventType, field);
                        }
                        items.Add(new MonitoredItemCreateRequest
                        {
                            ItemToMonitor = new ReadValueId { NodeId = (NodeId)item[0], AttributeId = (uint)item[1] },
                            RequestedParameters = new MonitoringParameters { ClientHandle = (uint)item[2], Filter = filter },
                        });
                    }
                    CreateMonitoredItems(header, (uint)body[0], TimestampsToReturn.Both, items, out MonitoredItemCreateResultCollection results, out _);
                    return new object[] { results.Select(r => (object)new object[] { r.StatusCode.Code, r.MonitoredItemId }).ToArray() };
                }
            }
            throw new ServiceResultException(StatusCodes.BadServiceUnsupported, service);
        }

        public virtual ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            OperationContext context = ValidateRequest(requestHeader, RequestType.Browse);
            try
            {
                if (nodesToBrowse == null || nodesToBrowse.Count == 0) throw new ServiceResultException(StatusCodes.BadNothingToDo);
                ServerInternal.NodeManager.Browse(context, view, requestedMaxReferencesPerNode, nodesToBrowse, out results, out diagnosticInfos);
                return CreateResponse(requestHeader, context.StringTable);
            }
            finally { OnRequestComplete(context); }
        }

        public virtual ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            OperationContext context = ValidateRequest(requestHeader, RequestType.Read);
            try
            {
                if (nodesToRead == null || nodesToRead.Count == 0) throw new ServiceResultException(StatusCodes.BadNothingToDo);
                ServerInternal.NodeManager.Read(context, maxAge, timestampsToReturn, nodesToRead, out results, out diagnosticInfos);
                return CreateResponse(requestHeader, context.StringTable);
            }
            finally { OnRequestComplete(context); }
        }

        public virtual ResponseHeader CreateMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            OperationContext context = ValidateRequest(requestHeader, RequestType.CreateMonitoredItems);
            try
            {
                if (itemsToCreate == null || itemsToCreate.Count == 0) throw new ServiceResultException(StatusCodes.BadNothingToDo);
                ServerInternal.SubscriptionManager.CreateMonitoredItems(context, subscriptionId, timestampsToReturn, itemsToCreate, out results, out diagnosticInfos);
                return CreateResponse(requestHeader, context.StringTable);
            }
            finally { OnRequestComplete(context); }
        }

        /// <summary>Finds the session the request's token names and notes that it is alive.</summary>
        protected OperationContext ValidateRequest(RequestHeader requestHeader, RequestType requestType)
        {
            Session session = m_core.SessionManager.Find(requestHeader?.AuthenticationToken);
            if (session == null) throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
            session.LastContact = DateTime.UtcNow;
            return new OperationContext(session, requestType);
        }

        protected ResponseHeader CreateResponse(RequestHeader requestHeader, StringTable stringTable)
        {
            // The request header and string table are ignored; the real CreateResponse also fills
            // in the timestamp and echoes the request handle.
            return new ResponseHeader { ServiceResult = StatusCodes.Good };
        }

        protected static bool IsSecurityError(uint statusCode)
        {
            return statusCode == StatusCodes.BadUserAccessDenied || statusCode == StatusCodes.BadIdentityTokenRejected
                || statusCode == StatusCodes.BadSessionIdInvalid || statusCode == StatusCodes.BadAccessDenied;
        }

        /// <summary>
        /// The exception is returned unchanged; the real server translates its text into the
        /// session's preferred locales.
        /// </summary>
        protected virtual ServiceResultException TranslateException(OperationContext context, ServiceResultException e) => e;

        /// <summary>Called when a request ends; the stand-in keeps no per-request state.</summary>
        protected virtual void OnRequestComplete(OperationContext context) { }
    }
}
