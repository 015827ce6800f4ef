/*
 * Shows and changes the machine's startup settings: whether the control panel and the PLC runtime
 * have entries in the HKLM Run key, and whether a marker value in the KINGSTAR key makes OPC UA
 * start with the PLC. Getters read the registry on every access and setters write it and then
 * raise PropertyChanged. A monitor on the Run key re-announces ControlPanelAutoStart when the key
 * changes outside this class.
 */
using RennoLix.KINGSTAR.AppCore;
using Microsoft.Win32;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class StartupVM : PropertyChangedBase
    {
        private readonly RegistryMonitor.RegistryMonitor _monitor;

        public StartupVM()
        {
            IsLegayPlcOpcUaVisible = RegistryHelper.IsLegayPlcOpcUaVisibleOnUI();
            // Only ControlPanelAutoStart is refreshed by this monitor; PlcAutoStart is re-read
            // only when the view asks for it again.
            _monitor = new RegistryMonitor.RegistryMonitor(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            _monitor.RegChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(ControlPanelAutoStart));
            };
            _monitor.Start();
        }

        public bool ControlPanelAutoStart
        {
            get
            {
                // Checked by both entry name and expected command, the same pair that setStartRun
                // writes.
                return RegistryHelper.IsInMachineStartupRunKey("KINGSTAR_ControlPanel", KsRuntimeConstants.CONTROL_PANEL_PATH);
            }
            set
            {
                // Writes the registry only when the current registry state differs from the value.
                if (ControlPanelAutoStart == value)
                {
                    return;
                }
                setStartRun(value, "KINGSTAR_ControlPanel", KsRuntimeConstants.CONTROL_PANEL_PATH);
                RaisePropertyChanged(nameof(ControlPanelAutoStart));
            }
        }

        public bool PlcAutoStart
        {
            get
            {
                // The command is the KINGSTAR path followed by " start-plcprocess"; the same
                // string is used for both the check and the write.
                return RegistryHelper.IsInMachineStartupRunKey("KINGSTAR_PlcRuntime", KsRuntimeConstants.KINGSTAR_PATH + " start-plcprocess");
            }
            set
            {
                if (PlcAutoStart == value)
                {
                    return;
                }
                setStartRun(value, "KINGSTAR_PlcRuntime", KsRuntimeConstants.KINGSTAR_PATH + " start-plcprocess");
                RaisePropertyChanged(nameof(PlcAutoStart));
            }
        }

        public bool OpcUaAutoStartWithPlc
        {
            get
            {
                return RegistryHelper.IsStartOpcUaWithPlcRegExists();
            }
            set
            {
                // The setting is the presence of the value, which is stored with empty data.
                // PropertyChanged is raised even when nothing was written, so bindings re-read the
                // registry.
                if (value != OpcUaAutoStartWithPlc)
                {
                    if (value)
                    {
                        RegistryHelper.GetKingstarKey(true).SetValue("OpcUaAutoStartWithPlc", "");
                    }
                    else
                    {
                        RegistryHelper.GetKingstarKey(true).DeleteValue("OpcUaAutoStartWithPlc");
                    }
                }
                RaisePropertyChanged(nameof(OpcUaAutoStartWithPlc));
            }
        }

        /// <summary>
        /// Opens the Run key writable on each call. True adds or overwrites the entry; false
        /// deletes it, and the false argument makes a missing entry not an error.
        /// </summary>
        private static void setStartRun(bool startRun, string regName, string regValue)
        {
            var subKey = RegistryHelper.GetMachineStartupRunKey(true);
            if (startRun)
            {
                subKey.SetValue(regName, regValue);
            }
            else
            {
                subKey.DeleteValue(regName, false);
            }
            subKey.Close();
            subKey.Dispose();
        }

        public bool IsLegayPlcOpcUaVisible { get; }
    }
}
