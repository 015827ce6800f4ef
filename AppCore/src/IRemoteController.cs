/*
 * Remote controller access built on database access: connect with host, role, password and
 * instance, disconnect, and read boot and version state. It also exposes a per-instance existence
 * map and fetches license info per instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OpcUa = RennoLix.KINGSTAR.OpcUa;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IRemoteController : IRemoteDBAccess
	{
		Task Connect(string host, OpcUa.UserRole user, string password, int runtimeInstanceToCheckExistance);
		void Disconnect();

		bool Connected { get; }
		Dictionary<int, bool> IsKsAlreadyExistOnConnected { get; }
		bool RtxBooted { get; }
		Version RuntimeVersion { get; }
        Task<OpcUa.Management.KsLicenseInfo> GetKingstarLicenses(int InstanceId);
        OpcUa.Management.Controller Controller { get; }
	}
}
