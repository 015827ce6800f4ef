/*
 * Declares a WCF duplex contract. Clients call IWcfService to register or drop their callback,
 * push user directory lists, report a destroyed instance and send heartbeats. The service calls
 * back through IAction with one-way notifications.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Local;
using System.Collections.Generic;
using System.ServiceModel;

namespace RennoLix.KINGSTAR.Local.Api
{
    public interface IAction
    {
        /// <summary>
        /// One-way, so the sender does not wait for the client to process the notification.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnUserDirectoriesUpdated(IList<ulong> directories);

        [OperationContract(IsOneWay = true)]
        void OnDestroy(int Instance);
    }

    [ServiceContract(CallbackContract = typeof(IAction))]
    public interface IWcfService
    {
        [OperationContract]
        void RegisterCallback();

        [OperationContract]
        void DeleteCallback();

        [OperationContract]
        void UpdateUserDirectories(IList<ulong> Dirs);

        [OperationContract]
        void NotifyDestroy(int Instance);

        [OperationContract]
        void Heartbeat();
    }
}
