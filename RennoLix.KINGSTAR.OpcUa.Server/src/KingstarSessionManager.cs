/*
 * Tracks which OPC UA sessions belong to four groups (PLC, API, user variable and status). It
 * tells the server through TrowEvent when a group goes from empty to in use, or back to empty. API
 * and user variable sessions count together as one runtime group, so "RuntimeSessions" fires on
 * the first session of either and again after the last session of both. Adding a session may also
 * set the server's LinkedToRtx flag and, for status, start a status check. The Close methods ask
 * the OPC UA server to close the sessions and then drain the lists, so the closing events still
 * fire.
 */
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Server;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	public class KingstarSessionManager
	{
		private KingstarServer _server;
		private IServerInternal _serverInternal;
		/// <summary>
		/// Session ids per group. The Contains checks in every Add and Remove keep each list free
		/// of duplicates, so each count equals the number of distinct sessions.
		/// </summary>
		private IList<NodeId> PlcSessions = new List<NodeId>();
		private IList<NodeId> ApiSessions = new List<NodeId>();
		private IList<NodeId> UserVariableSessions = new List<NodeId>();
		private IList<NodeId> StatusSessions = new List<NodeId>();

		public KingstarSessionManager(KingstarServer server, IServerInternal serverInternal)
		{
			_server = server;
			_serverInternal = serverInternal;
		}

		/// <summary>
		/// Access is decided by the identity's DisplayName alone, with exact, case-sensitive
		/// matches. "full" and "local" pass all three checks, "api" passes only this one, and "hmi"
		/// and "Anonymous" pass only the HMI check.
		/// </summary>
		public static bool HasApiAccess(IUserIdentity user)
		{
			return user.DisplayName == "api" || user.DisplayName == "full" || user.DisplayName == "local";
		}

		public static bool HasHmiAccess(IUserIdentity user)
		{
			return user.DisplayName == "hmi" || user.DisplayName == "Anonymous" || user.DisplayName == "full" || user.DisplayName == "local";
		}

		public static bool HasManagementAccess(IUserIdentity user)
		{
			return user.DisplayName == "full" || user.DisplayName == "local";
		}

		public bool HasPlcSession => PlcSessions.Count > 0;

		/// <summary>
		/// The runtime group covers both API and user variable sessions.
		/// </summary>
		public bool HasRuntimeSession => ApiSessions.Count > 0 || UserVariableSessions.Count > 0;

		public bool HasStatusSession => StatusSessions.Count > 0;


		public void AddPlcSession(NodeId session)
		{
			if (PlcSessions.Contains(session))
			{
				return;
			}

			PlcSessions.Add(session);

			// A count of 1 right after adding means the list was empty before, so the event is
			// raised once per change from empty to in use, not once per session.
			if (PlcSessions.Count == 1)
			{
				_server.TrowEvent("PlcSessions", true);
			}
		}

		public void RemovePlcSession(NodeId session)
		{
			if (!PlcSessions.Contains(session))
			{
				return;
			}

			PlcSessions.Remove(session);

			if (PlcSessions.Count == 0)
			{
				_server.TrowEvent("PlcSessions", false);
			}
		}

		public void AddApiSession(NodeId session)
		{
			if (ApiSessions.Contains(session))
			{
				return;
			}

			ApiSessions.Add(session);

			// Example: an API session added with no user variable sessions gives counts 1 and 0,
			// so the event fires. A later user variable session then sees an API count of 1 and
			// raises nothing, which keeps a single true event for the shared runtime group.
			if (ApiSessions.Count == 1 && UserVariableSessions.Count == 0)
			{
				_server.LinkedToRtx = true;
				_server.TrowEvent("RuntimeSessions", true);
			}
		}

		public void RemoveApiSession(NodeId session)
		{
			if (!ApiSessions.Contains(session))
			{
				return;
			}

			ApiSessions.Remove(session);

			// False is raised only once both runtime lists are empty.
			if (ApiSessions.Count == 0 && UserVariableSessions.Count == 0)
			{
				_server.TrowEvent("RuntimeSessions", false);
			}
		}

		public void AddUserVariableSession(NodeId session)
		{
			if (UserVariableSessions.Contains(session))
			{
				return;
			}

			UserVariableSessions.Add(session);

			if (ApiSessions.Count == 0 && UserVariableSessions.Count == 1)
			{
				_server.LinkedToRtx = true;
				_server.TrowEvent("RuntimeSessions", true);
			}
		}

		public void RemoveUserVariableSession(NodeId session)
		{
			if (!UserVariableSessions.Contains(session))
			{
				return;
			}

			UserVariableSessions.Remove(session);

			if (ApiSessions.Count == 0 && UserVariableSessions.Count == 0)
			{
				_server.TrowEvent("RuntimeSessions", false);
			}
		}

		public void AddStatusSession(NodeId session)
		{
			if (StatusSessions.Contains(session))
			{
				return;
			}

			StatusSessions.Add(session);

			// LinkedToRtx is set only if StatusManager reports that RTX has started. The status
			// check runs after monitoring is reported as enabled.
			if (StatusSessions.Count == 1)
			{
				if (_server.StatusManager.RtxStarted)
				{
					_server.LinkedToRtx = true;
				}

				_server.TrowEvent("MonitoringEnabled", true);
				_server.StatusManager.CheckStatus();
			}
		}

		public void RemoveStatusSession(NodeId session)
		{
			if (!StatusSessions.Contains(session))
			{
				return;
			}

			StatusSessions.Remove(session);

			if (StatusSessions.Count == 0)
			{
				_server.TrowEvent("MonitoringEnabled", false);
			}
		}

		/// <summary>
		/// Each remove does nothing for lists that do not hold the id, so a session of any kind can
		/// be passed. Every group it belonged to may raise its own closing event.
		/// </summary>
		public void RemoveSession(NodeId session)
		{
			RemovePlcSession(session);
			RemoveApiSession(session);
			RemoveUserVariableSession(session);
			RemoveStatusSession(session);
		}

		public void ClosePlcSessions()
		{
			// Without a session manager, no session is closed and the lists are left unchanged.
			if (_serverInternal.SessionManager == null)
			{
				return;
			}

			foreach (var session in _serverInternal.SessionManager.GetSessions())
			{
				if (PlcSessions.Contains(session.Id))
				{
					_serverInternal.CloseSession(_serverInternal.DefaultSystemContext.OperationContext, session.Id, true);
				}
			}


			// Draining through RemovePlcSession, rather than clearing the list, empties it even of
			// ids the server did not report. It also raises the false event once, when the last id
			// goes.
			while (PlcSessions.Count > 0)
			{
				RemovePlcSession(PlcSessions[0]);
			}
		}

		public void CloseRuntimeSessions()
		{
			if (_serverInternal.SessionManager == null)
			{
				return;
			}

			foreach (var session in _serverInternal.SessionManager.GetSessions())
			{
				if (ApiSessions.Contains(session.Id) || UserVariableSessions.Contains(session.Id))
				{
					_serverInternal.CloseSession(_serverInternal.DefaultSystemContext.OperationContext, session.Id, true);
				}
			}

			// The API list is drained first. The false event fires during this loop only if no
			// user variable sessions remain; otherwise it fires when the user variable list
			// reaches zero.
			while (ApiSessions.Count > 0)
			{
				RemoveApiSession(ApiSessions[0]);
			}

			while (UserVariableSessions.Count > 0)
			{
				RemoveUserVariableSession(UserVariableSessions[0]);
			}
		}

		public void RemoveStatusSessions()
		{
			// The early return for an already empty list prevents a second false event.
			if (!HasStatusSession)
			{
				return;
			}

			// Status tracking is cleared without closing any session, and a single
			// MonitoringEnabled false follows.
			StatusSessions.Clear();
			_server.TrowEvent("MonitoringEnabled", false);
		}
	}
}
