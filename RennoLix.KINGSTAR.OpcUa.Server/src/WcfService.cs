/*
 * WCF duplex service that lets clients register a callback per session and relays directory
 * updates and destroy notices from one client to every other registered client. Callbacks are kept
 * in a list keyed by channel session id, and a callback that throws while being notified is
 * removed.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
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

	public class WcfService : IWcfService
	{
		IList<KeyValuePair<string, IAction>> Callbacks;

		public WcfService()
		{
			Callbacks = new List<KeyValuePair<string, IAction>>();
		}

		public void UpdateUserDirectories(IList<ulong> Dirs)
		{
			string id = OperationContext.Current.Channel.SessionId;
			int i = 0;

			// The sender's own session is skipped. When a callback throws, it is removed and i is
			// not advanced, because RemoveAt shifts the next entry into slot i.
			while (i < Callbacks.Count)
			{
				if (Callbacks[i].Key != id)
				{
					try
					{
						Callbacks[i].Value.OnUserDirectoriesUpdated(Dirs);
						i++;
					}
					catch
					{
						Callbacks.RemoveAt(i);
					}
				}
				else
				{
					i++;
				}
						
			}
		}

		public void NotifyDestroy(int Instance)
		{
			// Returns without notifying when there is no operation context or channel to take the
			// sender's id from.
			if (OperationContext.Current == null)
				return;

			if (OperationContext.Current.Channel == null)
				return;
			string id = OperationContext.Current.Channel.SessionId;
			int i = 0;

			while (i < Callbacks.Count)
			{
				if (Callbacks[i].Key != id)
				{
					try
					{
						Callbacks[i].Value.OnDestroy(Instance);
						i++;
					}
					catch
					{
						Callbacks.RemoveAt(i);
					}
				}
				else
				{
					i++;
				}

			}
		}

		public void RegisterCallback()
		{
			// There is no duplicate check, so registering twice from one session adds two entries
			// and that client receives each notice from others twice.
			Callbacks.Add(new KeyValuePair<string, IAction>(OperationContext.Current.Channel.SessionId, OperationContext.Current.GetCallbackChannel<IAction>()));
			
		}

		public void DeleteCallback()
		{
			string id = OperationContext.Current.Channel.SessionId;
			int i = 0;

			// Removes every entry for the caller's session, duplicates included.
			while (i < Callbacks.Count)
			{
				if (Callbacks[i].Key  == id)
				{
					Callbacks.RemoveAt(i);
				}
				else
				{
					i++;
				}
						
			}
		}

		public void Heartbeat()
		{
		}
	}
}
