using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Opc.Ua.Client;
using RennoLix.KINGSTAR.Base;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Server.Tests
{
    [Collection("OPC UA server")]
    public class RuntimeLifecycleTests
    {
        private readonly ServerFixture _server;

        public RuntimeLifecycleTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TheServerFollowsTheSubsystemAndTheRuntimeThroughTheirEvents()
        {
            var rtx = new RennoLix.RTX64.Control.Subsystem();
            using (Session full = _server.Connect("full", "fullpw"))
            using (Session api = _server.Connect("api", "apipw"))
            {
                rtx.StopForce();
                RuntimeMachine.WaitUntil(() => !(bool)ServerFixture.Call(full, "API/Management/Control", "GetStatus", "RtxStarted", 0)[0]);

                // Create answers once the server has seen the subsystem start; Destroy once it has seen the runtime end.
                rtx.Start();
                Assert.Equal((int)KsError.errNoError, ServerFixture.Call(api, "API/Fieldbus", "Create", 0, 1)[0]);
                Assert.True((bool)ServerFixture.Call(full, "API/Management/Control", "GetStatus", "KingstarStarted", 0)[0]);
                Assert.Equal((int)KsError.errNoError, ServerFixture.Call(api, "API/Fieldbus", "Destroy")[0]);
                Assert.False((bool)ServerFixture.Call(full, "API/Management/Control", "GetStatus", "KingstarStarted", 0)[0]);
            }
        }

        /// <summary>How many times this process maps the runtime's command memory: once for each link that sends commands through it.</summary>
        private int CommandMemoryMappings()
        {
            string memory = Path.Combine(_server.Dir, "rtobjects", "KsCmdMemory.shm");
            return File.ReadAllLines("/proc/self/maps").Count(line => line.Contains(memory));
        }

        [Fact]
        public void AClosingApiSessionLetsGoOfItsRuntimeLinkAtOnce()
        {
            Session api = _server.Connect("api", "apipw");
            Assert.Equal((int)KsError.errNoError, ServerFixture.Call(api, "API/Fieldbus", "Create", 0, 1)[0]);
            // This session's link, and those of other tests' sessions that the server still keeps.
            int links = CommandMemoryMappings();

            Stopwatch closing = Stopwatch.StartNew();
            api.Close();
            Assert.InRange(closing.Elapsed.TotalSeconds, 0, 10);
            Assert.Equal(links - 1, CommandMemoryMappings());
        }
    }
}
