/*
 * Holds the connection choices that persist between runs: recent hosts, local and remote instance
 * ids, the local-by-default flag and the default remote user role. Initialize loads them from user
 * settings and start arguments, the dialog view model updates them on each connect, and SaveTo
 * writes them back. KingStarInstance picks the local or remote id according to the flag, so the
 * setters of all three of its inputs raise its change notification as well.
 */
using System;
using System.Collections.Generic;
using RennoLix.KINGSTAR.OpcUa;
using System.Linq;

namespace RennoLix.KINGSTAR.AppCore
{
    public class RuntimeConnectionInfo : PropertyChangedBase, IRuntimeConnectionInstanceInfo
    {
        List<string> _recentOpcUaServerHosts = new List<string>();
        public IReadOnlyList<string> RecentOpcUaServerHosts
        {
            get => _recentOpcUaServerHosts.AsReadOnly();
            set
            {
                // The incoming sequence is copied, so later changes to the caller's list don't
                // leak in; null becomes an empty list.
                _recentOpcUaServerHosts = value == null ? new List<string>() : new List<string>(value);
                RaisePropertyChanged(nameof(RecentOpcUaServerHosts));
            }
        }

        public void AddRecentHost(string host)
        {
            // An empty host throws in debug or unit-test runs through KDebugger and is otherwise
            // ignored.
            if (string.IsNullOrEmpty(host))
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            // Moving an existing host to the front keeps entries unique, most recent first: adding
            // "b" to [a, b, c] gives [b, a, c].
            if (_recentOpcUaServerHosts.Contains(host))
            {
                _recentOpcUaServerHosts.Remove(host);
            }

            _recentOpcUaServerHosts.Insert(0, host);

            const int maxHostCount = 10;
            // One insert adds at most one entry, so a single removal of the last, oldest entry
            // brings a list of ten back to ten.
            if (_recentOpcUaServerHosts.Count > maxHostCount)
            {
                _recentOpcUaServerHosts.RemoveAt(_recentOpcUaServerHosts.Count - 1);
            }
        }

        bool _isConnectLocalByDefault;
        public bool IsConnectLocalByDefault
        {
            get => _isConnectLocalByDefault;
            set
            {
                if (_isConnectLocalByDefault == value)
                {
                    return;
                }
                _isConnectLocalByDefault = value;
                RaisePropertyChanged(nameof(KingStarInstance));
                RaisePropertyChanged(nameof(IsConnectLocalByDefault));
            }
        }

        UserRole _defaultUserRole;
        public UserRole DefaultUserRole
        {
            get => _defaultUserRole;
            set
            {
                if (_defaultUserRole == value)
                {
                    return;
                }
                _defaultUserRole = value;
                RaisePropertyChanged(nameof(DefaultUserRole));
            }
        }

        int _kingStarLocalInstance;
        public int KingStarLocalInstance
        {
            get => _kingStarLocalInstance;
            set
            {
                if (_kingStarLocalInstance == value)
                {
                    return;
                }
                _kingStarLocalInstance = value;
                RaisePropertyChanged(nameof(KingStarInstance));
                RaisePropertyChanged(nameof(KingStarLocalInstance));
            }
        }

        int _kingStarRemoteInstance;
        public int KingStarRemoteInstance
        {
            get => _kingStarRemoteInstance;
            set
            {
                if (_kingStarRemoteInstance == value)
                {
                    return;
                }
                _kingStarRemoteInstance = value;
                RaisePropertyChanged(nameof(KingStarInstance));
                RaisePropertyChanged(nameof(KingStarRemoteInstance));
            }
        }

        public int KingStarInstance => IsConnectLocalByDefault ? KingStarLocalInstance : KingStarRemoteInstance;

        public void Initialize(string[] startupArgs, IConnectionUserSettings userSettings)
        {
            RecentOpcUaServerHosts = userSettings.RecentRuntimeHosts?.Cast<string>().ToList();
            // An instance id given in the start arguments overrides the saved local default.
            KingStarLocalInstance = AppConstants.GetInstanceIdFromStartArgs(startupArgs) ?? userSettings.DefaultLocalRuntimeInstance;
            KingStarRemoteInstance = userSettings.DefaultRemoteRuntimeInstance;
            IsConnectLocalByDefault = userSettings.IsConnectToLocalByDefault;
            // A missing or unparseable role text falls back to Api.
            DefaultUserRole = Enum.TryParse(userSettings.DefaultUserRole, out UserRole tmpUserRole) ? tmpUserRole : UserRole.Api;
        }

        public void SaveTo(IConnectionUserSettings userSettings)
        {
            // A fresh collection replaces the stored one before copying, so hosts dropped from the
            // list don't linger in the settings.
            userSettings.RecentRuntimeHosts = new List<string>();
            userSettings.RecentRuntimeHosts.AddRange(RecentOpcUaServerHosts.ToArray());

            userSettings.DefaultLocalRuntimeInstance = KingStarLocalInstance;
            userSettings.DefaultRemoteRuntimeInstance = KingStarRemoteInstance;
            userSettings.IsConnectToLocalByDefault = IsConnectLocalByDefault;
            // Stored as the enum name, which Initialize parses back with Enum.TryParse.
            userSettings.DefaultUserRole = DefaultUserRole.ToString();
        }
    }

    /// <summary>
    /// Exposes only the instance id chosen by the local-by-default flag.
    /// </summary>
    public interface IRuntimeConnectionInstanceInfo
    {
        int KingStarInstance { get; }
    }
}
