/*
 * Callback contract that the WCF service calls one-way on registered clients, carrying directory
 * lists and destroy notices.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	public interface IAction
	{
		[OperationContract(IsOneWay = true)]
		void OnUserDirectoriesUpdated(IList<ulong> directories);

		[OperationContract(IsOneWay = true)]
		void OnDestroy(int Instance);
	}
}
