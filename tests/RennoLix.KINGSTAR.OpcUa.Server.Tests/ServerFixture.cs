using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;
using RennoLix.Tests;

namespace RennoLix.KINGSTAR.OpcUa.Server.Tests
{
    /// <summary>
    /// The server started as Program.Main starts it, from the shipped configuration with a free loopback
    /// port and the certificate stores in the state folder of the real-time subsystem's stand-in (started, its
    /// launch.txt running the EtherCAT runtime's stand-in for KSruntime.rtss), which is also %KINGSTARDir% and
    /// holds the registry (MONO_REGISTRY_PATH) with the users' settings.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly RuntimeMachine _machine = new RuntimeMachine("ks-opcua-server", "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539 resolution=131072");
        public readonly string Url;
        private readonly ApplicationInstance _application;

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            OpcUaServer.Users("full", "fullpw", "api", "apipw", "hmi", "hmipw");
            int port = OpcUaServer.FreePort();
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration", "ManagementServicePort", OpcUaServer.FreePort());
            string config = Path.Combine(Dir, "KingstarServer.Config.xml");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingstarServer.Config.xml"))
                .Replace("62567", port.ToString()).Replace("%CommonApplicationData%", Dir));
            Url = "opc.tcp://localhost:" + port + "/RennoLix/KINGSTAR/OpcUa/Server";

            _application = new ApplicationInstance { ApplicationType = ApplicationType.Server, ConfigSectionName = "KingstarServer" };
            _application.LoadApplicationConfiguration(config, false).Wait();
            CertificateCreator.RecreateCertificateIfNotValid(_application, 60, 1);
            _application.CheckApplicationInstanceCertificate(false, 0).Wait();
            _application.Start(new KingstarServer()).Wait();
        }

        /// <summary>The state folder, which is also %KINGSTARDir% and holds the registry and the certificate stores.</summary>
        public string Dir => _machine.Dir;

        public void Dispose()
        {
            _application.Stop();
            // The server's message-bus listener keeps running in this process: it is sent to the default
            // state folder as this one goes.
            _machine.Dispose();
        }

        /// <summary>A session as the user (anonymous when null); a refused login throws the server's status.</summary>
        public Session Connect(string user, string password)
        {
            var endpoint = new ConfiguredEndpoint(null, new EndpointDescription { EndpointUrl = Url }, null);
            return Session.Create(new ApplicationConfiguration(), endpoint, false, false, "test", 60000,
                user == null ? new UserIdentity() : new UserIdentity(user, password), null).GetAwaiter().GetResult();
        }

        /// <summary>The node at the browse path from the Objects folder (e.g. "HMI/PLC").</summary>
        public static NodeId Find(Session session, string path)
        {
            var table = new NamespaceTable();
            table.Append("http://www.kingstar.com/");
            var paths = new BrowsePathCollection { new BrowsePath { StartingNode = ObjectIds.ObjectsFolder, RelativePath = RelativePath.Parse("1:" + path.Replace("/", "/1:"), session.TypeTree, table, session.NamespaceUris) } };
            session.TranslateBrowsePathsToNodeIds(null, paths, out BrowsePathResultCollection results, out _);
            return results[0].Targets.Count == 0 ? null : ExpandedNodeId.ToNodeId(results[0].Targets[0].TargetId, session.NamespaceUris);
        }

        /// <summary>Calls the method of the folder (e.g. "API/Fieldbus", "Create") found by browse path, as the clients do.</summary>
        public static IList<object> Call(Session session, string folder, string method, params object[] args)
        {
            return session.Call(Find(session, folder), Find(session, folder + "/" + method), args);
        }
    }
}
