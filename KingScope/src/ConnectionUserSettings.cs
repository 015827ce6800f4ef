/*
 * Exposes the saved ScopeSettings through IConnectionUserSettings, so connection code can read and
 * change connection defaults without knowing the settings type; each property passes straight
 * through, with no copying or checks of its own.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope { 
    internal class ConnectionUserSettings : IConnectionUserSettings {
        /// <summary>
        /// Held by reference, so writes made here are seen by every other holder of the same
        /// ScopeSettings object.
        /// </summary>
        private readonly ScopeSettings settings;
        internal ConnectionUserSettings(ScopeSettings settings) {
            this.settings = settings;
        }

        public int DefaultLocalRuntimeInstance {
            get => settings.DefaultLocalRuntimeInstance;
            set => settings.DefaultLocalRuntimeInstance = value;
        }
        public int DefaultRemoteRuntimeInstance {
            get => settings.DefaultRemoteRuntimeInstance;
            set => settings.DefaultRemoteRuntimeInstance = value;
        }
        public string DefaultUserRole {
            get => settings.DefaultUserRole;
            set => settings.DefaultUserRole = value;
        }
        public bool IsConnectToLocalByDefault {
            get => settings.IsConnectToLocalByDefault;
            set => settings.IsConnectToLocalByDefault = value;
        }
        public List<string> RecentRuntimeHosts {
            get => settings.RecentRuntimeHosts;
            set => settings.RecentRuntimeHosts = value;
        }
    } 
} 
