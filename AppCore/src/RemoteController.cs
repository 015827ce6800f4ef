/*
 * Wraps a Controller for remote use. Connect opens the OPC UA session on Port, then records Host,
 * whether the requested runtime instance is already running, and whether RTX was booted. Database
 * and license calls forward to the controller; the timestamp and license reads run on the thread
 * pool and turn FileNotFoundException into null.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.OpcUa.Management;
using System.Collections.Generic;
using System.IO;

namespace RennoLix.KINGSTAR.AppCore
{
    public class RemoteController : IRemoteController
    {
        private readonly Controller _controller;
        /// <summary>
        /// Keyed by runtime instance id; it is refilled on each Connect with the state of the one
        /// instance that was checked.
        /// </summary>
        public Dictionary<int, bool> IsKsAlreadyExistOnConnected { get; private set; } = new Dictionary<int, bool>();

        public RemoteController(Controller controller)
        {
            _controller = controller;
        }

        public string Host { get; private set; }

        /// <summary>
        /// The port of the controller's OPC UA server; 62567 unless set.
        /// </summary>
        public int Port { get; set; } = 62567;

        public async Task Connect(string host, OpcUa.UserRole user, string password, int runtimeInstanceToCheckExistance)
        {
            // Cleared first, so after a failed connect it stays empty and after a successful one
            // it holds exactly one entry.
            IsKsAlreadyExistOnConnected.Clear();
            // The server path is fixed. Host is set only after the connection succeeds.
            await _controller.Connect(host, user, password, Port, "RennoLix/KINGSTAR/OpcUa/Server");
            Host = host;

            // for remote connections we want to inform the user 
            // if a remote kingstar instance already runs

            IsKsAlreadyExistOnConnected.Add(runtimeInstanceToCheckExistance, _controller.Control.IsKingstarStarted(runtimeInstanceToCheckExistance));

            // A snapshot taken at connect time, unlike Connected and RuntimeVersion, which read
            // the controller on each access.
            RtxBooted = _controller.Control.RtxBooted;
        }

        public void Disconnect()
        {
            _controller.Disconnect();
        }

        public Task ReadDatabase(string remoteDBName, string localDBPath)
        {

            return _controller.FileManager.ReadDatabase(remoteDBName, localDBPath);
        }

        public async Task<long?> GetDatabaseTimestamp(string name)
        {
            // ConfigureAwait(false) lets the continuation run off the caller's synchronization
            // context.
            return await Task.Run<long?>(() =>
            {
                try
                {
                    return _controller.FileManager.GetDatabaseTimestamp(name);
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
            })
            .ConfigureAwait(false);
        }

        public async Task<KsLicenseInfo> GetKingstarLicenses(int InstanceId)
        {
            return await Task.Run(() =>
            {
                try
                {
                    return _controller.Configuration.GetKingstarLicenses(InstanceId);
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
            })
            .ConfigureAwait(false);
        }

        public bool Connected => _controller.Connected;

        public bool RtxBooted { get; private set; }

        public Version RuntimeVersion => _controller.Control.RuntimeVersion;

        public Controller Controller => _controller;
    }
}
