/*
 * Passes each connection choice straight through to the ConfigToolSettings object it is given.
 * Every read and write goes to that object, and nothing is cached here.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// The connection choices of the runtime connection dialog, kept in the tool's settings.
    /// </summary>
    public class ConnectionUserSettings : IConnectionUserSettings
    {
        private readonly ConfigToolSettings _settings;

        /// <summary>
        /// Settings is not checked for null, so a null value fails only at the first property
        /// access.
        /// </summary>
        public ConnectionUserSettings(ConfigToolSettings settings)
        {
            _settings = settings;
        }

        public int DefaultLocalRuntimeInstance
        {
            get => _settings.DefaultLocalRuntimeInstance;
            set => _settings.DefaultLocalRuntimeInstance = value;
        }

        public int DefaultRemoteRuntimeInstance
        {
            get => _settings.DefaultRemoteRuntimeInstance;
            set => _settings.DefaultRemoteRuntimeInstance = value;
        }

        public string DefaultUserRole
        {
            get => _settings.DefaultUserRole;
            set => _settings.DefaultUserRole = value;
        }

        public bool IsConnectToLocalByDefault
        {
            get => _settings.IsConnectToLocalByDefault;
            set => _settings.IsConnectToLocalByDefault = value;
        }

        /// <summary>
        /// Reading and assigning both go through the settings object's own list property.
        /// </summary>
        public List<string> RecentRuntimeHosts
        {
            get => _settings.RecentRuntimeHosts;
            set => _settings.RecentRuntimeHosts = value;
        }
    }
}
