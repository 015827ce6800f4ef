using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;
using RennoLix.RTX64.RTAPI.Diagnostics;

namespace RennoLix.KINGSTAR.OpcUa.Server.Tests
{
    /// <summary>
    /// The server started as Program.Main starts it, from the shipped configuration with a free loopback
    /// port and the certificate stores in a temp folder, which also holds the real-time subsystem's
    /// stand-in (started, its launch.txt running the EtherCAT runtime's stand-in for KSruntime.rtss),
    /// %KINGSTARDir% and the registry (MONO_REGISTRY_PATH) with the users' settings.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ks-opcua-server-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        private readonly ApplicationInstance _application;

        public ServerFixture()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "ks", "bin"));
            File.WriteAllText(Path.Combine(Dir, "ks", "bin", "KSruntime.rtss"), "");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", Dir);
            Environment.SetEnvironmentVariable("KINGSTARDir", Path.Combine(Dir, "ks"));
            File.WriteAllLines(Path.Combine(Dir, "subsystem.txt"), new[] { "State=STARTED", "NAL=Started" });
            File.WriteAllText(Path.Combine(Dir, "launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            File.WriteAllLines(Path.Combine(Dir, "ksbus.txt"), new[] { "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539 resolution=131072" });
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration"))
            {
                key.SetValue("anonymous_enable", 0, RegistryValueKind.DWord);
                foreach (string user in new[] { "full", "api", "hmi" })
                {
                    key.SetValue(user + "_enable", 1, RegistryValueKind.DWord);
                    key.SetValue(user + "_password", KingstarServer.ComputeSha256Hash(user + "pw"));
                }
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration", "ManagementServicePort", ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();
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

        public void Dispose()
        {
            _application.Stop();
            foreach (RTProcess process in RTProcess.EnumerateProcesses())
                try { process.Kill(); } catch (RennoLix.RTX64.RTX64Exception) { } // it may end on its own meanwhile
            // The server's message-bus listener keeps running in this process: it is sent to the default
            // state folder before this one goes.
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("KINGSTARDir", null);
            Thread.Sleep(200);
            Directory.Delete(Dir, true);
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
