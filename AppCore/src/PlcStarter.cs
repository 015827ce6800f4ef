/*
 * Starts the PLC runtime in checked steps and reports any failure as a message string instead of
 * an exception. Start first sets IsStarting and calls the callback. It then starts the TCP/IP
 * stack and requires both licenses, an enabled virtual NIC and a successful ping of that NIC's
 * IPv4 address. Only then does it launch the runtime process and poll the caller's existence
 * check. An exception thrown along the way is logged and turned into the returned message. Once
 * the try block or its handler finishes, IsStarting is cleared and the callback runs again. A null
 * result means success.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Threading.Tasks;

    public class PlcStarter : IPlcStarter
    {
        public bool IsStarting { get; private set; }
        private readonly IRtAsyncOperator _rtxAsyncOperator;
        private readonly IRtNetwork _network;
        private readonly ILicenseInfoOwner _licenseOwner;

        public PlcStarter(IRtAsyncOperator rtxAsyncOperator, IRtNetwork network, ILicenseInfoOwner licenseOwner)
        {
            _rtxAsyncOperator = rtxAsyncOperator;
            _network = network;
            _licenseOwner = licenseOwner;
        }

        /// <summary>
        /// The callback is called once before the work and once after it, so a UI can read
        /// IsStarting both times.
        /// </summary>
        public async Task<string> Start(Func<bool> checkIfPlcExists, Action onStartingChanged = null)
        {
            IsStarting = true;
            onStartingChanged?.Invoke();
            string errorMessage = null;
            try
            {
                // This starts before the license checks, so it runs even when a later check fails.
                await _rtxAsyncOperator.StartTcpipStack();

                var vNic = _network.InternalNetwork.GetFirstVirtualNic();
                // A missing virtual NIC counts as not enabled, which also keeps the ping below
                // from seeing a null.
                bool isVNicEnabled = vNic != null && vNic.Enabled;

                // Without the PLC license nothing later runs and the runtime is not launched.
                if (!_licenseOwner.LicenseInfo.IsPLCLicensed)
                {
                    errorMessage = KsLanguage.LAN.PLC_LICENSE_IS_REQUIRED;
                }
                else if (!_licenseOwner.LicenseInfo.IsFieldBusLicensed)
                {
                    errorMessage = KsLanguage.LAN.FIELDBUS_LICENSE_IS_REQUIRED;
                }
                else if (!isVNicEnabled)
                {
                    errorMessage = KsLanguage.LAN.UNABLE_START_PLC_VIRTUAL_NIC_NOT_ENABLED;
                }
                else if (!(await pingAsync(vNic.Ipv4Address)))
                {
                    // When the ping fails, the message asks for a real-time system restart if the
                    // NAL reports that one is needed, and otherwise says the virtual NIC is not
                    // working.
                    errorMessage = _network.IsNalRestartNeeded
                        ? KsLanguage.LAN.RESTART_REAL_TIME_SYS_AND_TRY_AGAIN
                        : KsLanguage.LAN.VIRTUAL_NIC_NOT_WORKING;
                }
                else
                {
                    await ProcessHelper.RunProcessAsync(
                        KsRuntimeConstants.RtssRun_path,
                        $"\"{KsRuntimeConstants.LLExec_RTX64_rtss_path}\" -wp \"{KsRuntimeConstants.PLC_Bin_Dir}\" -f \"{KsRuntimeConstants.LLExec_RTX64_conf_path}\" -rem"
                    );

                    // Polls every 100 ms, at most 60 times (about six seconds). Retry reaching 60
                    // is reported as a timeout.
                    var Retry = 0;
                    while (!checkIfPlcExists() && Retry < 60)
                    {
                        await Task.Delay(100);
                        ++Retry;
                    }

                    if (Retry == 60)
                    {
                        errorMessage = KsLanguage.LAN.OPERATION_TIMED_OUT;
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToString());
                errorMessage = ErrorMessageFormatter.GetErrorMessage(exception);
            }

            IsStarting = false;
            onStartingChanged?.Invoke();
            return errorMessage;
        }

        /// <summary>
        /// Runs the blocking Ping.Send on a thread-pool task. An address that does not parse
        /// throws, and Start's catch turns that into the message.
        /// </summary>
        private static async Task<bool> pingAsync(string ipAddress)
        {
            bool result = false;
            await Task.Run(() =>
            {
                using (var pingSender = new Ping())
                {
                    var reply = pingSender.Send(IPAddress.Parse(ipAddress));
                    result = reply.Status == IPStatus.Success;
                }
            });
            return result;
        }

        private static readonly log4net.ILog _logger =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
