using System;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.Scope.Tests
{
    /// <summary>
    /// The machine of the test run: Mono's HKLM (MONO_REGISTRY_PATH, read once a process) with user api and
    /// password "secret" for 017's server, and the real-time subsystem stand-in's state folder, started, whose
    /// launch.txt runs the EtherCAT runtime's stand-in with one axis for KSruntime.rtss.
    /// </summary>
    public class Machine : IDisposable
    {
        public const string Password = "secret";
        private readonly RuntimeMachine _machine = new RuntimeMachine("kingscope-tests", "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539 resolution=131072");

        public Machine()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _machine.PathOf("registry"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _machine.Dir);
            KsLanguage.LanManager.Initialize(KsLanguage.LanManager.SupportedLanguages.en_us);
            OpcUaServer.Users("api", Password);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            _machine.Dispose();
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine>
    {
    }

    /// <summary>
    /// The runtime the scope connects to: 017's server on a free port, and runtime instance 0. The scope's API and
    /// connection are made as its Locator makes them and connected through OpcUaConnection, as the connect dialog
    /// does; the connection names the port 62567, which another test run's server may hold, so the API is first
    /// connected to this server's port and the connection goes on over that session. Each call then waits for its
    /// reply as long as the scope's RuntimeConnector sets once connected.
    /// </summary>
    public class Runtime : IDisposable
    {
        /// <summary>The record's waits: intervals of 100 ms, 20 intervals waited for data, 5 of drift allowed.</summary>
        public static readonly ChartUpdateParam Param = new ChartUpdateParam
        {
            CHART_UPDATE_INTERVAL_IN_MS = 100,
            MAX_INTERVAL_WAITED_FOR_LOG_DATA = 20,
            ALLOWED_DRIFT_INTERVAL_COUNT = 5
        };

        /// <summary>Intervals of 100 cycles, a factor of the log ring's 6000000.</summary>
        public static readonly ChartUpdateInfo Interval = new ChartUpdateInfo(100, Param.ALLOWED_DRIFT_INTERVAL_COUNT, 100, 100 * 100);

        private readonly OpcUaServer _server = new OpcUaServer();

        public Runtime()
        {
            Api = new Api(120, 60);
            Connection = new OpcUaConnection(Api, new RemoteController(new Controller(120, 60)));
            Assert.True(Api.Connect("localhost", UserRole.Api, Machine.Password, _server.Port).Result);
            Api.Session.OperationTimeout = AppConfig.OpcuaOperationTimeoutInMs;
            Connection.ConnectToKsSubsystem("localhost", 0, UserRole.Api, Machine.Password).Wait();
        }

        public Api Api { get; }

        public OpcUaConnection Connection { get; }

        public void Dispose()
        {
            Connection.Disconnect();
            _server.Dispose();
            RuntimeMachine.EndRtssProcesses();
        }
    }
}
