using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// RecentRuntimeHosts has no initializer and stays null until assigned. The other members
    /// default to local connection, role "Api" and an empty language.
    /// </summary>
    public class ScopeSettings : ISettings
    {
        /// <summary>
        /// List of IPs or names of recently selected Runtime hosts 
        /// </summary>
        public List<string> RecentRuntimeHosts { get; set; }
        public bool IsConnectToLocalByDefault { get; set; } = true;
        public int DefaultLocalRuntimeInstance { get; set; }
        public int DefaultRemoteRuntimeInstance { get; set; }

        public string DefaultUserRole { get; set; } = "Api";
        /// <summary>
        /// 语言
        /// </summary>
        public string Language { get; set; } = string.Empty;
    }
}
