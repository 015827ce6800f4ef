/*
 * Makes sure only one control panel runs per KINGSTAR instance. VerifyLaunch tries to take a named
 * system mutex without waiting. If that fails or throws, the new process asks the running one,
 * over a named-pipe service channel, to show its window. It then brings that window to the front
 * by its title and exits. The mutex is held in a public static field, which keeps it referenced
 * for the whole process.
 */
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.Reflection;
using System.ServiceModel;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public static class LaunchManager
    {
        /// <summary>
        /// The name includes the instance number, so separate KINGSTAR instances each get their own
        /// mutex and can run side by side.
        /// </summary>
        private static string MutextName => $"KINGSTAR_CONTROL_PANEL_MUTEX_{AppConfig.KingStarInstance}";
        public static System.Threading.Mutex SingleInstanceMutex;

        public static void VerifyLaunch()
        {
            VerifySingleInstance();
        }

        // trick to enable only one instance of control panel.
        private static void VerifySingleInstance()
        {
            try
            {
                SingleInstanceMutex = new System.Threading.Mutex(initiallyOwned: false, MutextName);

                // A zero timeout makes this a non-blocking test: false means another process
                // already owns the mutex.
                if (!SingleInstanceMutex.WaitOne(0))
                {
                    throw new Exception("Failed get mutex");
                }
            }
            catch (Exception)
            {
                ShowAnotherInstanceAndExit();
                Environment.Exit(0);
            }
        }

        private static void ShowAnotherInstanceAndExit()
        {
            try
            {
                var channel = CreateControlPanelChannel();
                channel.ShowWindow();
                ((ICommunicationObject)channel).Close();
                BringToFront();
            }
            catch (Exception)
            {
            }

            Environment.Exit(0);
        }

        private static IKingStarControlPanel CreateControlPanelChannel()
        {
            // The pipe uses security mode None, and the address must be the one the running
            // instance listens on, or the call fails and the exception is swallowed.
            ChannelFactory<IKingStarControlPanel> factory = new ChannelFactory<IKingStarControlPanel>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), new EndpointAddress(App.ControlPanelServiceFullAddress));
            return factory.CreateChannel();
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void BringToFront()
        {
            try
            {
                // FindWindow returns zero when no top-level window has exactly this title, and
                // then nothing is done.
                var hWnd = NativeMethods.FindWindow(null, MainWindowTitleGetter.GetTitle());
                if (hWnd == IntPtr.Zero)
                {
                    return;
                }

                NativeMethods.SetForegroundWindow2(hWnd);
                NativeMethods.ShowWindow2(hWnd, NativeMethods.ShowWindowCommands.Restore);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
            }
        }
    }
}
