/*
 * Tracks whether the online help site can be reached and opens help topics for the task manager.
 * Registration starts a background check and runs it again whenever Windows reports a change in
 * network availability. The check requests the help URL read from the registry, going through a
 * proxy if environment variables name one, and stores the result in a static flag that other code
 * reads. Help topics open off the UI thread, and any failure is reported back through the main
 * window's dispatcher.
 */
namespace RTX64TaskManager
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Security;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using RennoLix.RTX64;
    using RennoLix.RTX64.Utility;
    using Microsoft.Win32;
    using Rtx64Utility = RennoLix.RTX64.Utility.Utility;

    internal class Help
    {
        /// <summary>
        /// Cached help URL, filled on the first read of Rtx64HelpUrl.
        /// </summary>
        private static string _rtx64HelpUrl;

        private static string Rtx64HelpUrl
        {
            get
            {
                // An empty cached value counts as not yet read, so the registry is read again on
                // the next access.
                if (!string.IsNullOrEmpty(_rtx64HelpUrl))
                    return _rtx64HelpUrl;

                _rtx64HelpUrl = RTX64Registry.ReadRegistry(Registry.LocalMachine, @"SOFTWARE\RennoLix\RTX64", "HelpUrl").ToString();
                return _rtx64HelpUrl;
            }
        }

        private static string Rtx64Common
        {
            get
            {
                // The process environment variable takes precedence; the registry copy of the
                // machine environment is used only when the variable is missing or whitespace.
                string rtx64Common = Environment.GetEnvironmentVariable("RTX64Common");
                if (string.IsNullOrWhiteSpace(rtx64Common))
                    rtx64Common = GetRtx64CommonRegValue();

                return rtx64Common;
            }
        }

        private static string GetRtx64CommonRegValue()
        {
            // The 64-bit registry view is opened explicitly so the 64-bit hive is read whatever
            // the bitness of the process; a missing key or value yields an empty string.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var env = key.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
                return env != null ? (string)env.GetValue("RTX64Common", string.Empty) : string.Empty;
        }

        /// <summary>
        /// Sets the bool state of Help.HaveNetworkConnection.
        /// </summary>
        private static void UpDateNetworkConnectivity()
        {
            // With no network interface up, no request is attempted and the flag is cleared at
            // once.
            if (NetworkInterface.GetIsNetworkAvailable() == false)
            {
                HaveNetworkConnection = false;
                return;
            }

            var webRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(Rtx64HelpUrl));
            WebResponse webResponse = null;

            try
            {
                string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");

                // Check if we need to use a proxy server
                if (string.IsNullOrEmpty(proxy) == false)
                {
                    string credentials = Environment.GetEnvironmentVariable("HTTP_PROXY_CREDENTIALS");

                    var webProxy = new WebProxy { Address = new Uri("http://" + proxy) };
                    if (string.IsNullOrEmpty(credentials) == false)
                    {
                        // Credentials are expected as user:password, and with no colon none are
                        // set; only the first two pieces are used, so "user:pw:x" gives the
                        // password "pw".
                        string[] items = credentials.Split(new[] { ':' });
                        if (items.Length > 1)
                        {
                            var passwordChars = new SecureString();
                            foreach (char passwordChar in items[1])
                            {
                                passwordChars.AppendChar(passwordChar);
                            }

                            webProxy.Credentials = new NetworkCredential(items[0], passwordChars);
                        }
                    }

                    webRequest.Proxy = webProxy;
                }

                webResponse = webRequest.GetResponse();

                Stream dataStream = webResponse.GetResponseStream();
                if (dataStream != null)
                {
                    using (var sr = new StreamReader(dataStream, Encoding.UTF8))
                    {
                        string responseText = sr.ReadToEnd();
                        // A non-empty page without the marker clears the flag, while an empty body
                        // leaves it as it was.
                        if (string.IsNullOrEmpty(responseText) == false)
                        {
                            // If it contains the typical MadCap start-up screen then we are connected to the Internet.
                            HaveNetworkConnection = responseText.Contains("MadCap.Utilities.Url");
                        }
                    }
                }

                webResponse.Close();
            }
            catch (Exception)
            {
                // Any failure, such as a timeout or an HTTP error status thrown by GetResponse,
                // leaves HaveNetworkConnection unchanged.
                webResponse?.Close();
            }
        }

        /// <summary>
        /// Register to receive events about changes to network availability, and force the first check of connectivity.
        /// </summary>
        public static void RegisterForNetworkConnectivity()
        {
            // Each availability change runs the check again on a thread-pool task, which the async
            // handler awaits.
            NetworkChange.NetworkAvailabilityChanged += async delegate (object sender, NetworkAvailabilityEventArgs args)
            {
                await Task.Factory.StartNew(UpDateNetworkConnectivity);
            };

            // The first check starts without being awaited, so HaveNetworkConnection reads false
            // until it completes.
            Task.Factory.StartNew(UpDateNetworkConnectivity);
        }

        public static bool HaveNetworkConnection { get; set; }

        public static void LaunchHelp(string topic)
        {
            Task.Run(() =>
            {
                // The topic opens on a background task so the UI stays responsive; the error box
                // is marshalled to the main window's dispatcher because that window owns it.
                if (Rtx64Utility.OpenRuntimeHelpTopic(topic) == false)
                    MainWindow.This.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show((Window)MainWindow.This, Rtx64Utility.OpenHelpTopicFailureMessage,
                            MainWindow.This.Title ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                    });

            });
        }


    }
}
