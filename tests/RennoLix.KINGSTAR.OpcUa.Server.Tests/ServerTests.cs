using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Client;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Server.Tests
{
    /// <summary>
    /// Binding ServerFixture to this collection gives every class tagged "OPC UA server" one shared
    /// server instance, and xUnit runs those classes one after another instead of in parallel.
    /// </summary>
    [CollectionDefinition("OPC UA server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    [Collection("OPC UA server")]
    public class ServerTests
    {
        private readonly ServerFixture _server;

        public ServerTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Reads repeatedly until done accepts the value or RuntimeMachine.Patience runs out,
        /// sleeping 100 ms between reads. It returns the last value either way, so on a timeout the
        /// caller's assertion fails showing that value.
        /// </summary>
        private static T Poll<T>(Func<T> read, Func<T, bool> done)
        {
            T value = read();
            for (DateTime until = DateTime.UtcNow + RuntimeMachine.Patience; !done(value) && DateTime.UtcNow < until; value = read())
                Thread.Sleep(100);
            return value;
        }

        [Fact]
        public void LoginsAreCheckedAgainstTheRegistrysUsers()
        {
            using (Session session = _server.Connect("full", "fullpw"))
                Assert.True(session.Connected);

            // A wrong password and an unknown user both fail with the same status, so the server's
            // answer does not reveal which check failed.
            Assert.Equal(StatusCodes.BadIdentityTokenRejected, Assert.Throws<ServiceResultException>(() => _server.Connect("full", "wrong")).StatusCode);
            Assert.Equal(StatusCodes.BadIdentityTokenRejected, Assert.Throws<ServiceResultException>(() => _server.Connect("nobody", "fullpw")).StatusCode);
            // anonymous_enable is 0
            Assert.Equal(StatusCodes.BadIdentityTokenRejected, Assert.Throws<ServiceResultException>(() => _server.Connect(null, null)).StatusCode);
        }

        [Fact]
        public void MethodsAreKeptFromUsersWithoutAccess()
        {
            using (Session hmi = _server.Connect("hmi", "hmipw"))
            using (Session api = _server.Connect("api", "apipw"))
            {
                // Each role is refused outside its own area: hmi cannot reach the fieldbus, api
                // cannot reach user management, and hmi cannot read the controller status.
                Assert.Equal(StatusCodes.BadUserAccessDenied, Assert.Throws<ServiceResultException>(() => ServerFixture.Call(hmi, "API/Fieldbus", "GetStatus")).StatusCode);
                Assert.Equal(StatusCodes.BadUserAccessDenied, Assert.Throws<ServiceResultException>(() => ServerFixture.Call(api, "API/Management/UserManagement", "GetUserList")).StatusCode);
                Assert.Equal(StatusCodes.BadUserAccessDenied, Assert.Throws<ServiceResultException>(() => ServerFixture.Call(hmi, "API/Management/Control", "GetStatus", "RtxBooted", 0)).StatusCode);
                // The controller's status and version, which the clients read as they connect, answer the API role.
                Assert.IsType<bool>(ServerFixture.Call(api, "API/Management/Control", "GetStatus", "RtxBooted", 0)[0]);
                Assert.IsType<string>(ServerFixture.Call(api, "API/Management/Control", "GetKingstarVersion")[0]);
            }
        }

        [Fact]
        public void FieldbusAndMotionCallsReachTheRuntime()
        {
            using (Session session = _server.Connect("api", "apipw"))
            using (Session full = _server.Connect("full", "fullpw"))
            {
                Assert.Equal((int)KsError.errNoError, ServerFixture.Call(session, "API/Fieldbus", "Create", 0, 1)[0]);
                Assert.False((bool)ServerFixture.Call(session, "API/Fieldbus", "Start")[9]);
                // The status's first Int32 is the EtherCAT state, so polling continues until the
                // bus reports OP.
                byte[] status = Poll(() => (byte[])ServerFixture.Call(session, "API/Fieldbus", "GetStatus")[1], s => BitConverter.ToInt32(s, 0) == (int)EthercatState.ecatOP);
                Assert.Equal(new[] { (int)EthercatState.ecatOP, 2, 0, 1 }, new[] { 0, 8, 12, 16 }.Select(offset => BitConverter.ToInt32(status, offset)));
                // The controller's status probes the runtime's singleton mutex.
                Assert.True((bool)ServerFixture.Call(full, "API/Management/Control", "GetStatus", "KingstarStarted", 0)[0]);

                Assert.True((bool)ServerFixture.Call(session, "API/Motion", "PowerAxis", 0, true, true, true)[3]);
                IList<object> move = ServerFixture.Call(session, "API/Motion", "MoveAxisAbsolute", 0, 100.0, 1000.0, 10000.0, 10000.0, 0.0, (int)McDirection.mcPositiveDirection, (int)McBufferMode.mcAborting);
                Assert.False((bool)move[9]);
                // Reaching the target takes time in the runtime, so the actual position is polled
                // until it equals 100.
                Assert.Equal(100.0, Poll(() => (double)ServerFixture.Call(session, "API/Motion", "GetAxisPosition", 0, (int)McSource.mcActualValue)[1], p => p == 100.0));
            }
        }

        [Fact]
        public void ADestroyedRuntimeIsAnnouncedToTheOtherLocalClients()
        {
            // Both register with the server's management service (net.tcp://localhost:62568/KingstarService) on Create.
            var destroying = new Local.Api.Api();
            var other = new Local.Api.Api();
            Assert.Equal(KsError.errNoError, destroying.Create(0, 1));
            Assert.Equal(KsError.errNoError, other.Create(0, 1));
            // The client's link is private, so reflection reads the CmdMemory field to see whether
            // OnDestroy has cleared it.
            FieldInfo commandMemory = typeof(Local.Api.Api).GetField("CmdMemory", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(KsError.errNoError, destroying.Destroy());

            // The server's NotifyDestroy calls the other client's OnDestroy, which unlinks it.
            Assert.Null(Poll(() => commandMemory.GetValue(other), memory => memory == null));
            destroying.Dispose();
            other.Dispose();
        }

        [Fact]
        public void AStoppedServerLetsGoOfItsManagementServicePort()
        {
            const string configuration = @"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration";
            // The shared fixture's server was started with this registry port, so its value is
            // saved here and written back in finally before any other test reads it.
            object used = Registry.GetValue(configuration, "ManagementServicePort", null);
            int port = OpcUaServer.FreePort();
            Registry.SetValue(configuration, "ManagementServicePort", port);
            try
            {
                // A server that is only constructed and then stopped must leave nothing bound to
                // the port. If it still held the port, the TcpListener.Start below would throw.
                new KingstarServer().Stop();
            }
            finally
            {
                Registry.SetValue(configuration, "ManagementServicePort", used);
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listener.Stop();
        }

        [Fact]
        public void FilesAreWrittenAndReadBackUnderTheKingstarFolder()
        {
            byte[] data = Encoding.ASCII.GetBytes("axis 1 parameters");
            using (Session session = _server.Connect("full", "fullpw"))
            {
                // The backslash path is relative to the KINGSTAR bin folder, so the file appears
                // under Dir/bin/User Files.
                ulong handle = (ulong)ServerFixture.Call(session, "API/Management/FileOperations", "OpenFile", @"User Files\axis.txt", (int)FileMode.Create)[0];
                ServerFixture.Call(session, "API/Management/FileOperations", "WriteFile", handle, data.Length, data);
                ServerFixture.Call(session, "API/Management/FileOperations", "CloseFile", handle);
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(_server.Dir, "bin", "User Files", "axis.txt")));

                handle = (ulong)ServerFixture.Call(session, "API/Management/FileOperations", "OpenFile", @"User Files\axis.txt", (int)FileMode.Open)[0];
                // ReadFile returns the byte count in its first output and a buffer in its second.
                // The buffer can be longer than the count because 1000 bytes were asked for, so
                // only the first count bytes are compared.
                IList<object> read = ServerFixture.Call(session, "API/Management/FileOperations", "ReadFile", handle, 1000);
                Assert.Equal(data, ((byte[])read[1]).Take((int)read[0]));
                ServerFixture.Call(session, "API/Management/FileOperations", "CloseFile", handle);
                // The server's hash is SHA-512 over the file content and is returned in the second
                // output.
                Assert.Equal(SHA512.Create().ComputeHash(data), (byte[])ServerFixture.Call(session, "API/Management/FileOperations", "GetFileHash", @"User Files\axis.txt")[1]);

                ServerFixture.Call(session, "API/Management/FileOperations", "DeleteFile", @"User Files\axis.txt", true);
                // The file is already gone, so a second delete fails with BadNotFound instead of
                // passing silently.
                Assert.Equal(StatusCodes.BadNotFound, Assert.Throws<ServiceResultException>(
                    () => ServerFixture.Call(session, "API/Management/FileOperations", "DeleteFile", @"User Files\axis.txt", true)).StatusCode);
            }
        }

        [Fact]
        public void AChangedPasswordIsTheOneLoginsNeed()
        {
            using (Session session = _server.Connect("full", "fullpw"))
            {
                // The new password is sent already hashed with KingstarServer.ComputeSha256Hash,
                // and the login with the plain "newpw" is then accepted.
                ServerFixture.Call(session, "API/Management/UserManagement", "SetUserPassword", "hmi", KingstarServer.ComputeSha256Hash("newpw"));
                try
                {
                    using (Session hmi = _server.Connect("hmi", "newpw"))
                        Assert.True(hmi.Connected);
                    Assert.Throws<ServiceResultException>(() => _server.Connect("hmi", "hmipw"));

                    ServerFixture.Call(session, "API/Management/UserManagement", "SetUserEnable", "hmi", false);
                    Assert.Throws<ServiceResultException>(() => _server.Connect("hmi", "newpw"));
                    Assert.Equal(new[] { 1, 3 }, (int[])ServerFixture.Call(session, "API/Management/UserManagement", "GetUserList")[1]);
                }
                finally
                {
                    // The server is shared, and MethodsAreKeptFromUsersWithoutAccess logs in as
                    // hmi with "hmipw", so hmi's password and enabled state are restored even when
                    // an assertion fails.
                    ServerFixture.Call(session, "API/Management/UserManagement", "SetUserPassword", "hmi", KingstarServer.ComputeSha256Hash("hmipw"));
                    ServerFixture.Call(session, "API/Management/UserManagement", "SetUserEnable", "hmi", true);
                }
            }
        }
    }
}
