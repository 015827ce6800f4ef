using System;
using System.Threading.Tasks;
using Opc.Ua;
using Opc.Ua.Client;

namespace RennoLix.KINGSTAR.OpcUa.Management
{
    /// <summary>
    /// A session with a controller's OPC UA server for its management objects: Control (status and
    /// events), FileManager, Configuration (licences) and UserManager. Unlike the Api, any role may
    /// connect; the server decides what the role may call.
    /// </summary>
    public class Controller
    {
        private readonly ApplicationConfiguration m_configuration;

        /// <summary>The configuration and certificate are made as the API client makes them.</summary>
        public Controller(ushort defaultCertificateLifeTimeInMonths = 120, ushort certificateRecreationThresholdInMonths = 60)
            : this(new Api.Api(defaultCertificateLifeTimeInMonths, certificateRecreationThresholdInMonths).m_configuration, null)
        {
        }

        /// <summary>Works over a session that is already open (the Api's).</summary>
        public Controller(ApplicationConfiguration configuration, Session session)
        {
            m_configuration = configuration;
            Session = session;
            Connected = session != null && session.Connected;
            Control = new ControllerControl(this);
            FileManager = new FileManager(this);
            Configuration = new ControllerConfiguration(this);
            UserManager = new UserManager(this);
        }

        public Session Session { get; private set; }

        /// <summary>Cleared by Disconnect, a failed keep-alive, a closing session or a failed node lookup.</summary>
        public bool Connected { get; internal set; }

        public UserRole Role { get; private set; }

        public ControllerControl Control { get; }

        public FileManager FileManager { get; }

        public ControllerConfiguration Configuration { get; }

        public UserManager UserManager { get; }

        /// <summary>
        /// Opens a session as the role (Local reads the machine's local key and connects to this
        /// machine, as does a null serverUrl), subscribes to the server's events for Control and reads Control's state.
        /// Throws when the server cannot be reached or refuses the user.
        /// </summary>
        public async Task Connect(string serverUrl, UserRole user, string user_pasword, int port = 62567, string path = @"RennoLix/KINGSTAR/OpcUa/Server")
        {
            Disconnect();

            string url = serverUrl ?? "localhost";
            IUserIdentity identity = null;
            switch (user)
            {
                case UserRole.Local:
                    string key = "";
                    try
                    {
                        key = Environment.GetEnvironmentVariable("KINGSTARLocalKey", EnvironmentVariableTarget.Machine);
                    }
                    catch
                    {
                    }
                    identity = new UserIdentity("local", key);
                    url = "localhost";
                    break;
                case UserRole.Api:
                    identity = new UserIdentity("api", user_pasword ?? "");
                    break;
                case UserRole.Hmi:
                    identity = new UserIdentity("hmi", user_pasword ?? "");
                    break;
                case UserRole.Full:
                    identity = new UserIdentity("full", user_pasword ?? "");
                    break;
            }

            EndpointDescription endpointDescription = await Task.Run(() => CoreClientUtils.SelectEndpoint("opc.tcp://" + url + ":" + port + "/" + path, true)).ConfigureAwait(false);
            var endpoint = new ConfiguredEndpoint(null, endpointDescription, EndpointConfiguration.Create(m_configuration));
            Session = await Session.Create(m_configuration, endpoint, false, false, m_configuration.ApplicationName,
                (uint)m_configuration.TransportQuotas.ChannelLifetime, identity, null).ConfigureAwait(false);
            Session.KeepAlive += Session_KeepAlive;
            Session.SessionClosing += Session_SessionClosing;
            Role = user;

            var filter = new EventFilter();
            filter.AddSelectClause(ObjectTypeIds.BaseEventType, BrowseNames.Severity);
            filter.AddSelectClause(ObjectTypeIds.BaseEventType, BrowseNames.SourceName);
            filter.AddSelectClause(ObjectTypeIds.BaseEventType, BrowseNames.Progress);
            var item = new MonitoredItem { StartNodeId = ObjectIds.Server, AttributeId = Attributes.EventNotifier, Filter = filter };
            item.Notification += OnEvent;
            var subscription = new Subscription();
            subscription.AddItem(item);
            Session.AddSubscription(subscription);
            subscription.Create();

            Connected = true;
            Control.OnConnection();
        }

        public void Disconnect()
        {
            Connected = false;
            Session session = Session;
            Session = null;
            if (session != null)
            {
                session.KeepAlive -= Session_KeepAlive;
                session.SessionClosing -= Session_SessionClosing;
                try
                {
                    session.Close();
                    session.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnEvent(MonitoredItem item, MonitoredItemNotificationEventArgs e)
        {
            if (e.NotificationValue is EventFieldList fields && fields.EventFields.Count >= 3)
            {
                Control.ProcessEvent((ushort)fields.EventFields[0].Value, (string)fields.EventFields[1].Value, (int)fields.EventFields[2].Value);
            }
        }

        private void Session_KeepAlive(ISession session, KeepAliveEventArgs e)
        {
            if (ServiceResult.IsBad(e.Status) && session == Session)
            {
                Connected = false;
            }
        }

        private void Session_SessionClosing(object sender, EventArgs e)
        {
            Connected = false;
        }
    }
}
