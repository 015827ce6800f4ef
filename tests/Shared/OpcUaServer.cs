using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Configuration;
using RennoLix.KINGSTAR.OpcUa.Server;

namespace RennoLix.Tests
{
    /// <summary>
    /// 017's server, from the KingstarServer.Config.xml beside the tests, listening on one loopback port: a free one,
    /// or the one the code under test names (62567), which is awaited for a few seconds while another process holds
    /// it. Its management service for the local API clients takes a free port (ManagementServicePort), and its users
    /// come from Mono's HKLM, whose folder MONO_REGISTRY_PATH names (read once a process).
    /// </summary>
    public sealed class OpcUaServer : IDisposable
    {
        private const string Configuration = @"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration";

        /// <summary>
        /// How long a client's call waits for its reply, set once connected as the programs set their
        /// OpcuaOperationTimeoutInMs; the API's own 100 ms are less than a busy machine's server may take.
        /// </summary>
        public const int OperationTimeout = 60000;

        public readonly int Port;
        private ApplicationInstance _application;

        public OpcUaServer() : this(FreePort())
        {
        }

        public OpcUaServer(int port)
        {
            Port = port;
            _application = new ApplicationInstance { ApplicationType = ApplicationType.Server, ConfigSectionName = "KingstarServer" };
            _application.LoadApplicationConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingstarServer.Config.xml"), false).Wait();
            _application.ApplicationConfiguration.ServerConfiguration.BaseAddresses.Clear();
            _application.ApplicationConfiguration.ServerConfiguration.BaseAddresses.Add("opc.tcp://localhost:" + port + "/RennoLix/KINGSTAR/OpcUa/Server");
            for (int attempt = 1; ; attempt++)
            {
                RuntimeMachine.WaitUntil(() => IsFree(port), TimeSpan.FromSeconds(10));
                // Each attempt gives the management service a port that is free now.
                Registry.SetValue(Configuration, "ManagementServicePort", FreePort());
                var server = new KingstarServer();
                try
                {
                    _application.Start(server).Wait();
                    return;
                }
                catch (AggregateException) when (attempt < 10)
                {
                    server.Stop(); // another process took the port meanwhile
                }
            }
        }

        /// <summary>Turns anonymous logins off and enables each user with its password: name, password, name, password, ...</summary>
        public static void Users(params string[] namesAndPasswords)
        {
            Registry.SetValue(Configuration, "anonymous_enable", 0);
            for (int i = 0; i < namesAndPasswords.Length; i += 2)
            {
                Registry.SetValue(Configuration, namesAndPasswords[i] + "_enable", 1);
                Registry.SetValue(Configuration, namesAndPasswords[i] + "_password", KingstarServer.ComputeSha256Hash(namesAndPasswords[i + 1]));
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool IsFree(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                listener.Start();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }

        public void Dispose()
        {
            _application.Stop();
            _application = null;
        }
    }
}
