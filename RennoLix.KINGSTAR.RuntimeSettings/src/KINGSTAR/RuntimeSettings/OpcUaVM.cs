using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;
using System.Security.Cryptography;
using System.Text;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The users the KINGSTAR OPC UA server accepts, from HKLM\SOFTWARE\RennoLix\KINGSTAR\Configuration:
    /// anonymous access (anonymous_enable) and the full, api and hmi roles, each with &lt;role&gt;_enable
    /// (DWORD 1 or 0) and &lt;role&gt;_password (the password's SHA-256 hash in lower-case hex).
    /// </summary>
    public class OpcUaVM : PropertyChangedBase
    {
        public const string ROLE_ANONYMOUS = "anonymous";
        public const string ROLE_FULL = "full";
        public const string ROLE_API = "api";
        public const string ROLE_HMI = "hmi";

        public bool IsAnonymousEnabled { get => isEnabled(ROLE_ANONYMOUS); set => setEnabled(ROLE_ANONYMOUS, value, nameof(IsAnonymousEnabled)); }
        public bool IsFullEnabled { get => isEnabled(ROLE_FULL); set => setEnabled(ROLE_FULL, value, nameof(IsFullEnabled)); }
        public bool IsApiEnabled { get => isEnabled(ROLE_API); set => setEnabled(ROLE_API, value, nameof(IsApiEnabled)); }
        public bool IsHmiEnabled { get => isEnabled(ROLE_HMI); set => setEnabled(ROLE_HMI, value, nameof(IsHmiEnabled)); }

        /// <summary>
        /// Stores the role's new password; an empty one leaves the role without password, which
        /// the server refuses.
        /// </summary>
        public void SetPassword(string role, string password)
        {
            using (var key = openConfigurationKey(true))
            {
                key.SetValue(role + "_password", string.IsNullOrEmpty(password) ? "" : hash(password), RegistryValueKind.String);
            }
        }

        private static string hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                var result = new StringBuilder();
                foreach (var b in sha.ComputeHash(Encoding.UTF8.GetBytes(password)))
                {
                    result.Append(b.ToString("x2"));
                }
                return result.ToString();
            }
        }

        private static bool isEnabled(string role)
        {
            using (var key = openConfigurationKey(false))
            {
                return key?.GetValue(role + "_enable") is int enable && enable == 1;
            }
        }

        private void setEnabled(string role, bool value, string propertyName)
        {
            using (var key = openConfigurationKey(true))
            {
                key.SetValue(role + "_enable", value ? 1 : 0, RegistryValueKind.DWord);
            }
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// For writing, the key is created when missing.
        /// </summary>
        private static RegistryKey openConfigurationKey(bool writable)
        {
            var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            return writable ? root.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration", true) : root.OpenSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration");
        }
    }
}
