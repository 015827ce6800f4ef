using System;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
    /// <summary>
    /// 017's server on a free loopback port, with its users in a temp HKLM (MONO_REGISTRY_PATH): full and
    /// api enabled with password "secret", anonymous disabled. The real-time subsystem's stand-in (started, with its
    /// network layer) keeps its state in the same temp folder.
    /// </summary>
    public class Server : IDisposable
    {
        public const string Password = "secret";
        private readonly RuntimeMachine _machine = new RuntimeMachine("opcua-tests");
        private readonly OpcUaServer _server;

        public Server()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _machine.PathOf("registry"));
            // The clients' certificate store (LocalApplicationData).
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _machine.Dir);
            OpcUaServer.Users("full", Password, "api", Password);
            _server = new OpcUaServer();
        }

        public int Port => _server.Port;

        /// <summary>The state folder, which is also %KINGSTARDir%: the server's files are under its bin folder.</summary>
        public string Dir => _machine.Dir;

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            _machine.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<Server>
    {
    }
}
