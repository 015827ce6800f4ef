using KsLanguage;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Lets other machines reach the PLC runtime behind the real-time virtual adapter: Windows
    /// forwards the PLC's device-link port from all its addresses to the adapter's address
    /// (netsh interface portproxy) and lets it through its firewall.
    /// </summary>
    public class RemoteAccess
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The port the PLC runtime's device link listens on.
        /// </summary>
        public const int PLC_DEVICE_LINK_PORT = 5040;
        private const string FIREWALL_RULE_NAME = "KINGSTAR PLC remote access";

        private readonly Application _application;
        private readonly IKMessageBoxService _kMessageBoxService;

        public RemoteAccess(Application application, IKMessageBoxService kMessageBoxService)
        {
            _application = application;
            _kMessageBoxService = kMessageBoxService;
        }

        /// <summary>
        /// Forwards the port to the given address; a failure is shown once it is known.
        /// </summary>
        public void EnableRemoteAccess(string rtVnicIp)
        {
            Task.Run(() =>
            {
                try
                {
                    setProxy(rtVnicIp);
                    runNetsh($"advfirewall firewall delete rule name=\"{FIREWALL_RULE_NAME}\"");
                    if (runNetsh($"advfirewall firewall add rule name=\"{FIREWALL_RULE_NAME}\" dir=in action=allow protocol=TCP localport={PLC_DEVICE_LINK_PORT}").exitCode != 0)
                    {
                        throw new Exception("Adding the firewall rule failed.");
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    _application.Dispatcher.InvokeAsync(() => _kMessageBoxService.ShowDialogue(LAN.KINGSTAR_PLC_REMOTE_ACCESS_SETUP_FAILED, e.Message));
                }
            });
        }

        /// <summary>
        /// Where the port is forwarded already, points it at the given address, which the virtual
        /// adapter may have changed since. Nothing is forwarded that was not before.
        /// </summary>
        public void UpdateProxyPorts(string rtVnicIp)
        {
            Task.Run(() =>
            {
                try
                {
                    var current = getProxyConnectAddress();
                    if (current != null && current != rtVnicIp)
                    {
                        setProxy(rtVnicIp);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                }
            });
        }

        private static void setProxy(string connectAddress)
        {
            var (exitCode, output) = runNetsh($"interface portproxy add v4tov4 listenport={PLC_DEVICE_LINK_PORT} listenaddress=0.0.0.0 connectport={PLC_DEVICE_LINK_PORT} connectaddress={connectAddress}");
            if (exitCode != 0)
            {
                throw new Exception(output);
            }
        }

        /// <summary>
        /// The address the port is forwarded to, from the table "netsh interface portproxy show
        /// v4tov4" prints (listen address, listen port, connect address, connect port a line), or
        /// null when it is not forwarded.
        /// </summary>
        private static string getProxyConnectAddress()
        {
            var output = runNetsh("interface portproxy show v4tov4").output;
            foreach (var line in output.Split('\n'))
            {
                var columns = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length == 4 && columns[1] == PLC_DEVICE_LINK_PORT.ToString())
                {
                    return columns[2];
                }
            }
            return null;
        }

        private static (int exitCode, string output) runNetsh(string arguments)
        {
            var startInfo = new ProcessStartInfo("netsh", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(startInfo))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }
    }
}
