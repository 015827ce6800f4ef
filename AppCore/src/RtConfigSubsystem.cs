/*
 * Tells whether the RTX64 subsystem has been configured. It reads the Windows processor count and
 * treats either of two RTX64 exceptions as "not configured".
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using RennoLix.RTX64;
    using RennoLix.RTX64.Config;
    using System;
    using System.Reflection;

    public class RtConfigSubsystem : IRtConfigSubsystem
    {
        private readonly Subsystem _subsystem = new Subsystem();
        private static readonly log4net.ILog _logger =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool CheckIfConfigured()
        {
            try
            {
                // Reading the property is the test itself. The value is only logged.
                UInt32 windowsProcessors = _subsystem.WindowsProcessors;

                _logger.Info($"CheckIfConfigured WindowsProcessors: {windowsProcessors}");

                return true;
            }
            catch (RTX64Win32Exception)
            {
                _logger.Info($"CheckIfConfigured return false");

                return false;
            }
            catch (RTX64NotConfiguredException)
            {
                _logger.Info($"CheckIfConfigured return false");

                return false;
            }
        }

        /// <summary>
        /// This reads the value directly with no catch, so it can throw the same exceptions when
        /// the subsystem is not configured.
        /// </summary>
        public uint WindowsProcessors => _subsystem.WindowsProcessors;
    }
}
