/*
 * Stands in for a controller connection when there is no runtime to reach. Both connect methods
 * throw NotSupportedException, the disconnect methods do nothing, every status flag reads false,
 * the host is an empty string, and the client, API and controller are null.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;

namespace KsTuning.Test
{
    /// <summary>
    /// The connection of the LogicLab plug-in, which works on the project alone: there is no
    /// controller or runtime to reach, so it never connects.
    /// </summary>
    public class TestOpcUaConnection : PropertyChangedBase, IOpcUaConnection
    {
        /// <summary>
        /// This method is not async, so the exception is thrown at the call itself, before any task
        /// exists to await.
        /// </summary>
        public Task<string> ConnectToController(string serverUrl, UserRole user, string user_pasword, int runtimeInstanceToCheckExistance)
            => throw new NotSupportedException("No runtime connection is made from LogicLab.");

        public Task ConnectToKsSubsystem(string serverUrl, int runtimeInstance, UserRole user, string user_pasword)
            => throw new NotSupportedException("No runtime connection is made from LogicLab.");

        public void Disconnect() { }

        public void DisconnectController() { }

        public bool IsConnected => false;
        public bool IsLocalRuntimeConnected => false;
        public bool IsRemoteRuntimeConnected => false;
        public string ConnectedHost => string.Empty;

        /// <summary>
        /// These are null rather than empty objects, so any member access on them throws
        /// NullReferenceException.
        /// </summary>
        public ISubsystemOpcUaClient SubsystemClient => null;
        public Api Api => null;
        public Controller Controller => null;

        /// <summary>
        /// The empty accessors discard every handler, so subscribing keeps no reference and the
        /// event never fires.
        /// </summary>
        public event Action OnDisconnectedUnexpectedly { add { } remove { } }
    }
}
