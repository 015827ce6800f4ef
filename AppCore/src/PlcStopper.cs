/*
 * Stops the PLC by running the dev-link executable with the first virtual NIC's IPv4 address, then
 * polls the caller's existence check until the PLC is gone. If any step throws or polling times
 * out, it falls back to killing the RTSS process and returns that kill's error text; otherwise it
 * returns null. IsStopping and the optional callback bracket the whole operation.
 */
using RennoLix.RTX64.Config;
using RennoLix.RTX64.RTAPI.Diagnostics;
using System;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.RTX64;
using KsLanguage;
using log4net;
using System.Reflection;

namespace RennoLix.KINGSTAR.AppCore
{
    public interface IPlcStopper
    {
        bool IsStopping { get; }
        Task<string> Stop(Func<bool> checkIfPlcExists, Action onStoppingChanged = null);
    }

    public class PlcStopper : IPlcStopper
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRtNetwork _network;

        public PlcStopper(IRtNetwork network)
        {
            _network = network;
        }

        public bool IsStopping { get; private set; }

        public async Task<string> Stop(Func<bool> checkIfPlcExists, Action onStoppingChanged = null)
        {
            IsStopping = true;
            onStoppingChanged?.Invoke();
            string error = null;
            try
            {
                var networkInfo = await _network.InternalNetwork.GetFirstVirtualNicAsync();
                await ProcessHelper.RunProcessAsync(KsRuntimeConstants.PLC_DEV_LINK_EXE_PATH, networkInfo.Ipv4Address);
                // Polls every 100 ms. After 101 delays waitTime reaches 10100, which exceeds 10000
                // and throws, about ten seconds in.
                int waitTime = 0;
                while (checkIfPlcExists())
                {
                    await Task.Delay(100);
                    waitTime += 100;
                    if (waitTime > 10000)
                    {
                        throw new Exception(LAN.OPERATION_TIMED_OUT);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                // The original exception is only logged; the caller receives an error only if the
                // forced kill also fails.
                var exceptio = await killPlcProcess();
                if (!string.IsNullOrEmpty(exceptio))
                {
                    error = exceptio;
                }
            }
            IsStopping = false;
            onStoppingChanged?.Invoke();
            return error;
        }

        private static async Task<string> killPlcProcess()
        {
            try
            {
                await Task.Run(() =>
                {
                    // Null entries are filtered out first. SingleOrDefault throws when more than
                    // one process matches, and that exception is caught below and returned as a
                    // message.
                    var rtssProcess = RTProcess.EnumerateProcesses().Where(b => b != null).SingleOrDefault(b => b.ProcessName.Contains(KsRuntimeConstants.LLExec_RTX64_rtss_path));
                    if (rtssProcess != null)
                    {
                        rtssProcess.Kill();
                    }
                });
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return ErrorMessageFormatter.GetErrorMessage(e);
            }
            return null;
        }
    }
}
