using System.Management;

namespace WPFActivationUtilityGUI
{
    /// <summary>
    /// Calls back, on a WMI thread, when a device (such as a dongle) arrives or is removed.
    /// </summary>
    internal static class UsbWatcher
    {
        private static ManagementEventWatcher _watcher;

        public static void RegisterForUsbEvents(EventArrivedEventHandler callback)
        {
            UnRegisterForUsbEvents();
            // EventType 2 is arrival, 3 is removal.
            _watcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 OR EventType = 3"));
            _watcher.EventArrived += callback;
            _watcher.Start();
        }

        public static void UnRegisterForUsbEvents()
        {
            if (_watcher == null)
            {
                return;
            }
            _watcher.Stop();
            _watcher.Dispose();
            _watcher = null;
        }
    }
}
