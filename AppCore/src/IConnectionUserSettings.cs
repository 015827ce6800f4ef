/*
 * Stored connection preferences: default local and remote instance numbers, the default user role,
 * a local-by-default flag and recent hosts.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IConnectionUserSettings
	{
		int DefaultLocalRuntimeInstance { get; set; }
		int DefaultRemoteRuntimeInstance { get; set; }
		string DefaultUserRole { get; set; }
		bool IsConnectToLocalByDefault { get; set; }
		List<string> RecentRuntimeHosts { get; set; }
	}
}
