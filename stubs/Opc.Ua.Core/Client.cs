// Stand-in for the OPC UA stack (not served here): the client side. A Session holds one TCP
// connection to the server, calls methods, translates browse paths, keeps itself alive (reading
// the server's state), and hands pushed events to the monitored items of its subscriptions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua
{
    public class EventFieldList
    {
        public uint ClientHandle { get; set; }
        /// <summary>The values of the filter's select clauses, in their order.</summary>
        public VariantCollection EventFields { get; set; } = new VariantCollection();
    }
}

namespace Opc.Ua.Client
{
    public interface ISession
    {
        NodeId SessionId { get; }
        bool Connected { get; }
    }

    public class KeepAliveEventArgs : EventArgs
    {
        internal KeepAliveEventArgs(ServiceResult status) { Status = status; }

        /// <summary>Good while the server answers; the failure otherwise.</summary>
        public ServiceResult Status { get; }
    }

    public delegate void KeepAliveEventHandler(ISession session, KeepAliveEventArgs e);

    public static class CoreClientUtils
    {
        private const int DiscoveryTimeout = 15000;

        /// <summary>Asks the server at the URL for its endpoint; the stand-in's only one has no security.</summary>
        public static EndpointDescription SelectEndpoint(string discoveryUrl, bool useSecurity)
        {
            // useSecurity is ignored here. When it is true, the library picks the server endpoint
            // with the highest security level; when it is false, it picks one without security.
            using (ClientChannel channel = ClientChannel.Connect(discoveryUrl))
            {
                object[] reply = channel.Request("GetEndpoints", null, new object[] { discoveryUrl }, DiscoveryTimeout);
                return new EndpointDescription { EndpointUrl = (string)reply[0] };
            }
        }
    }

    public class Session : ISession, IDisposable
    {
        private readonly string m_url;
        private readonly string m_sessionName;
        private readonly uint m_sessionTimeout;
        private readonly List<Subscription> m_subscriptions = new List<Subscription>();
        private ClientChannel m_channel;
        private NodeId m_authenticationToken;
        private Timer m_keepAliveTimer;
        /// <summary>
        /// The interval is fixed in this stub. The library's session has a settable
        /// KeepAliveInterval, whose default is also 5000 ms.
        /// </summary>
        private readonly int m_keepAliveInterval = 5000;
        private volatile bool m_closed;

        private sealed class TypeTable : ITypeTable { }

        private Session(string url, string sessionName, uint sessionTimeout, IUserIdentity identity)
        {
            m_url = url;
            m_sessionName = sessionName;
            m_sessionTimeout = sessionTimeout;
            Identity = identity ?? new UserIdentity();
        }

        public NodeId SessionId { get; private set; }
        public IUserIdentity Identity { get; }
        public bool Connected => !m_closed && m_channel != null && m_channel.IsOpen;
        /// <summary>How long, in ms, a request waits for its response before BadRequestTimeout.</summary>
        public int OperationTimeout { get; set; }
        public NamespaceTable NamespaceUris { get; private set; }
        public ITypeTable TypeTree { get; } = new TypeTable();

        /// <summary>Raised after each keep-alive request, with a bad status when the server did not answer.</summary>
        public event KeepAliveEventHandler KeepAlive;
        public event EventHandler SessionClosing;

        /// <summary>
        /// Connects to the endpoint and opens a session for the identity (anonymous when null). A
        /// refused user fails with the status code the server's ImpersonateUser set.
        /// </summary>
        public static Task<Session> Create(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, bool updateBeforeConnect, bool checkDomain, string sessionName, uint sessionTimeout, IUserIdentity identity, IList<string> preferredLocales)
        {
            // updateBeforeConnect, checkDomain and preferredLocales are ignored in this stub. The
            // library uses them to refresh the endpoint from the server, to check the host names
            // in the server certificate and to set the session's locales.
            return Task.Run(() =>
            {
                var session = new Session(endpoint.Description.EndpointUrl, sessionName, sessionTimeout, identity)
                {
                    OperationTimeout = endpoint.Configuration?.OperationTimeout ?? configuration.TransportQuotas.OperationTimeout,
                };
                session.Open();
                return session;
            });
        }

        private void Open()
        {
            m_channel = Connect();
            var user = Identity.GetIdentityToken() as UserNameIdentityToken;
            object[] reply;
            try
            {
                reply = m_channel.Request("CreateSession", null, new object[] { m_sessionName, (double)m_sessionTimeout, user != null ? 1 : 0, user?.UserName, user?.DecryptedPassword }, OperationTimeout);
            }
            catch
            {
                m_channel.Dispose();
                throw;
            }
            SessionId = (NodeId)reply[0];
            m_authenticationToken = (NodeId)reply[1];
            NamespaceUris = new NamespaceTable((string[])reply[2]);
            m_keepAliveTimer = new Timer(OnKeepAlive, null, m_keepAliveInterval, Timeout.Infinite);
        }

        private ClientChannel Connect()
        {
            ClientChannel channel = ClientChannel.Connect(m_url);
            channel.Notification = OnNotification;
            return channel;
        }

        internal object[] Request(string service, object[] body, int timeout = 0)
        {
            ClientChannel channel = m_channel;
            if (m_closed || channel == null) throw new ServiceResultException(StatusCodes.BadSessionIdInvalid, "The session is closed.");
            return channel.Request(service, m_authenticationToken, body, timeout > 0 ? timeout : OperationTimeout);
        }

        /// <summary>Calls the method of the object; a bad result from the server is thrown.</summary>
        public IList<object> Call(NodeId objectId, NodeId methodId, params object[] args)
        {
            object[] reply = Request("Call", new object[] { objectId, methodId, args });
            return new List<object>((object[])reply[0]);
        }

        public ResponseHeader TranslateBrowsePathsToNodeIds(RequestHeader requestHeader, BrowsePathCollection browsePaths, out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // Only each element's target name is sent; the reference type and the inverse and
            // subtype flags are dropped in this stub, whereas the library sends whole relative
            // paths. The request header is ignored, and the response header and diagnostics come
            // back empty.
            object[] paths = browsePaths.Select(p => (object)new object[] { p.StartingNode, p.RelativePath.Elements.Select(e => e.TargetName).ToArray() }).ToArray();
            object[] reply = Request("TranslateBrowsePathsToNodeIds", new object[] { paths });
            results = new BrowsePathResultCollection();
            foreach (object[] r in ((object[])reply[0]).Cast<object[]>())
            {
                var result = new BrowsePathResult { StatusCode = (uint)r[0] };
                result.Targets.AddRange(((NodeId[])r[1]).Select(t => new BrowsePathTarget { TargetId = t }));
                results.Add(result);
            }
            diagnosticInfos = new DiagnosticInfoCollection();
            return new ResponseHeader();
        }

        /// <summary>Reads the server's state; any failure is reported to KeepAlive as a bad status.</summary>
        private void OnKeepAlive(object state)
        {
            if (m_closed) return;
            ServiceResult status = ServiceResult.Good;
            try
            {
                object[] node = { VariableIds.Server_ServerStatus_State, Attributes.Value };
                var value = (object[])((object[])Request("Read", new object[] { new object[] { node } }, Math.Max(OperationTimeout, m_keepAliveInterval))[0])[0];
                status = new ServiceResult((uint)value[1]);
            }
            catch (ServiceResultException e)
            {
                status = e.Result;
            }
            catch (Exception e)
            {
                status = new ServiceResult(StatusCodes.BadUnexpectedError, e.Message);
            }
            if (m_closed) return;
            try { KeepAlive?.Invoke(this, new KeepAliveEventArgs(status)); }
            catch (Exception e) { Utils.LogError(e, "A KeepAlive handler failed."); }
            if (!m_closed) m_keepAliveTimer?.Change(m_keepAliveInterval, Timeout.Infinite);
        }

        /// <summary>Opens a new connection and reattaches it to this session; fails when the server no longer has it.</summary>
        public void Reconnect()
        {
            m_channel?.Dispose();
            ClientChannel channel = Connect();
            try
            {
                channel.Request("ActivateSession", m_authenticationToken, new object[0], OperationTimeout);
            }
            catch
            {
                channel.Dispose();
                throw;
            }
            m_channel = channel;
        }

        public bool AddSubscription(Subscription subscription)
        {
            lock (m_subscriptions)
            {
                if (m_subscriptions.Contains(subscription)) return false;
                m_subscriptions.Add(subscription);
            }
            subscription.Session = this;
            return true;
        }

        private void OnNotification(object[] body)
        {
            Subscription subscription;
            lock (m_subscriptions) subscription = m_subscriptions.FirstOrDefault(s => s.Id == (uint)body[0]);
            subscription?.Deliver((uint)body[1], (object[])body[2]);
        }

        /// <summary>Raises SessionClosing, ends the session on the server and drops the connection.</summary>
        public StatusCode Close()
        {
            if (m_closed) return StatusCodes.Good;
            try { SessionClosing?.Invoke(this, EventArgs.Empty); } catch (Exception e) { Utils.LogError(e, "A SessionClosing handler failed."); }
            StatusCode result = StatusCodes.Good;
            try { Request("CloseSession", new object[0]); }
            catch (ServiceResultException e) { result = e.StatusCode; }
            Dispose();
            return result;
        }

        public void Dispose()
        {
            m_closed = true;
            m_keepAliveTimer?.Dispose();
            m_channel?.Dispose();
        }
    }

    public class Subscription
    {
        private readonly List<MonitoredItem> m_items = new List<MonitoredItem>();

        public Session Session { get; internal set; }
        /// <summary>The server's id; 0 until Create.</summary>
        public uint Id { get; private set; }
        public bool Created => Id != 0;
        public IList<MonitoredItem> MonitoredItems { get { lock (m_items) return m_items.ToList(); } }

        public void AddItem(MonitoredItem item)
        {
            lock (m_items) m_items.Add(item);
        }

        /// <summary>Creates the subscription on the server of the session it was added to, then its items.</summary>
        public void Create()
        {
            if (Session == null) throw new ServiceResultException(StatusCodes.BadInvalidState, "The subscription was not added to a session.");
            Id = (uint)Session.Request("CreateSubscription", new object[0])[0];
            ApplyChanges();
        }

        /// <summary>Creates the items not yet created; each item's Status tells whether the server took it.</summary>
        public void ApplyChanges()
        {
            // Items already created are not sent again, even if their settings changed. The
            // library's ApplyChanges also modifies and deletes items.
            List<MonitoredItem> pending = MonitoredItems.Where(i => !i.Created).ToList();
            if (!Created || pending.Count == 0) return;
            // Only the last browse name of each select clause is sent, without its namespace, its
            // type definition or the filter's where clause. The library sends the whole
            // EventFilter.
            object[] requests = pending.Select(i => (object)new object[]
            {
                i.StartNodeId, i.AttributeId, i.ClientHandle,
                (i.Filter as EventFilter)?.SelectClauses.Select(c => c.BrowsePath.LastOrDefault()?.Name).ToArray(),
            }).ToArray();
            object[] results = (object[])Session.Request("CreateMonitoredItems", new object[] { Id, requests })[0];
            for (int i = 0; i < pending.Count; i++)
            {
                uint status = (uint)((object[])results[i])[0];
                pending[i].Status = new ServiceResult(status);
                pending[i].Created = StatusCode.IsGood(status);
            }
        }

        internal void Deliver(uint clientHandle, object[] fields)
        {
            MonitoredItem item = MonitoredItems.FirstOrDefault(i => i.ClientHandle == clientHandle);
            if (item == null) return;
            var list = new EventFieldList { ClientHandle = clientHandle };
            list.EventFields.AddRange(fields.Select(f => new Variant(f)));
            item.RaiseNotification(list);
        }
    }

    public delegate void MonitoredItemNotificationEventHandler(MonitoredItem monitoredItem, MonitoredItemNotificationEventArgs e);

    public class MonitoredItemNotificationEventArgs : EventArgs
    {
        internal MonitoredItemNotificationEventArgs(object notificationValue) { NotificationValue = notificationValue; }

        /// <summary>An EventFieldList for an event item.</summary>
        public object NotificationValue { get; }
    }

    /// <summary>Watches a node's events (AttributeId = Attributes.EventNotifier with an EventFilter).</summary>
    public class MonitoredItem
    {
        private static int s_lastHandle;

        public MonitoredItem() { ClientHandle = (uint)Interlocked.Increment(ref s_lastHandle); }

        public uint ClientHandle { get; }
        public NodeId StartNodeId { get; set; }
        public uint AttributeId { get; set; } = Attributes.Value;
        public MonitoringFilter Filter { get; set; }
        public bool Created { get; internal set; }
        public ServiceResult Status { get; internal set; }

        public event MonitoredItemNotificationEventHandler Notification;

        internal void RaiseNotification(EventFieldList list) => Notification?.Invoke(this, new MonitoredItemNotificationEventArgs(list));
    }
}
