/*
 * Checks that RuntimeSubsystemContainer recovers from a factory that fails. A first
 * CreateNewSubsystem whose factory throws lets the exception out to the caller. A retry for the
 * same instance then builds a client for that instance. The stub factory returns no subsystem and
 * a client that only records its instance number.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.OpcUa;
using Xunit;

namespace AppCore.Tests
{
    public class RuntimeSubsystemContainerTests
    {
        [Fact]
        public void ASwitchRetriedAfterTheFactoryFailedCreatesTheNewInstance()
        {
            var factory = new Factory();
            var container = new RuntimeSubsystemContainer(factory);

            factory.Fails = true;
            // With Fails set, the call must pass on the factory's InvalidOperationException rather
            // than swallow it.
            Assert.Throws<InvalidOperationException>(() => container.CreateNewSubsystem(1));

            factory.Fails = false;
            // The retry for the same instance 1 must reach the factory again, and the client the
            // container then exposes carries that instance number.
            container.CreateNewSubsystem(1);
            Assert.Equal(1, ((Client)container.SubsystemOpcUaClient).Instance);
        }

        // Makes one client per instance, or fails as a subsystem whose creation throws.
        private class Factory : ISubsystemFactory
        {
            public bool Fails;

            public (ISubsystem, ISubsystemOpcUaClient) CreateSubsystem(int runtimeInstance)
            {
                if (Fails)
                {
                    throw new InvalidOperationException();
                }
                return (null, new Client { Instance = runtimeInstance });
            }
        }

        private class Client : ISubsystemOpcUaClient
        {
            public int Instance;

            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

            public Task Connect(string serverUrl, UserRole user, string user_pasword, int port = 62567, string path = "RennoLix/KINGSTAR/OpcUa/Server") => Task.CompletedTask;

            public void Disconnect() { }

            public bool Connected => false;

            public bool Initialized => false;

            public int OperationTimeout { get; set; }
        }
    }
}
