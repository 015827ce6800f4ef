/*
 * Wraps the RTX64 configuration Network object and guards its stack-state queries and interface
 * listing with the shared RtApiLock. Access failures show up in the constructor. If creating the
 * Network fails type initialization because access was denied, the user sees a message box and the
 * process exits with code 1. Any other initialization failure is rethrown to the caller.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using RennoLix.RTX64.Config;
    using KsLanguage;
    using System;
    using System.Reflection;
    using System.Windows;

    public class RtNetwork : IRtNetwork
    {
        private readonly RtApiLock _rtxApiLock;
        public Network InternalNetwork { get; }

        public RtNetwork(RtApiLock rtxApiLock)
        {
            try
            {
                InternalNetwork = new Network();
            }
            catch (TypeInitializationException exception)
            {
                _logger.Error(exception);
                // A type initializer failure arrives wrapped in a TypeInitializationException, so
                // the inner exception is what decides which case this is.
                if (exception.InnerException is UnauthorizedAccessException)
                {
                    ShowPreventStart();

                    // Environment.Exit ends the process, so in this case the constructor never
                    // returns.
                    System.Environment.Exit(1);
                }
                else
                {
                    throw;
                }
            }

            // The lock is stored only after the Network exists. Every guarded method below depends
            // on it.
            _rtxApiLock = rtxApiLock;
        }

        // Tells the user that the control panel may not start: access to the real-time network was refused.
        private static void ShowPreventStart()
        {
            MessageBox.Show(LAN.APP_PREVENT_CONTROL_PANEL_START, LAN.KINGSTAR_CONTROL_PANEL, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public bool GetIsNalStarted()
        {
            lock (_rtxApiLock.Lock)
            {
                return InternalNetwork.NALStack.Started;
            }
        }

        public bool GetIsTcpipStackStarted()
        {
            lock (_rtxApiLock.Lock)
            {
                return InternalNetwork.TCPIPStack.Started;
            }
        }

        /// <summary>
        /// Unlike the queries above, this property reads the flag without taking the lock.
        /// </summary>
        public bool IsNalRestartNeeded => InternalNetwork.NALStack.RestartNeeded;

        public IConfigNetworkInterface[] GetAllNetworkInterfaces()
        {
            lock (_rtxApiLock.Lock)
            {
                // Returns the Network's interface array as it is. The lock covers only the call
                // that fetches it.
                return InternalNetwork.GetAllNetworkInterfaces();
            }
        }
        private static readonly log4net.ILog _logger =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
