/*
 * Builds the tree of subsystem settings that the pages bind to. Each of the four areas is a node
 * made from the same subsystem config and parented to this node. EtherCatUI holds the config's
 * EtherCAT settings as Setting objects, and each node hands its children to WatchChildren so the
 * parent can follow them.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The subsystem's settings as the pages show them: EtherCAT, axis data, devices and the
    /// real-time settings, each a node whose differences and input errors add up here.
    /// </summary>
    public class SubsystemUI : UiNode
    {
        public SubsystemUI(IUiNode parent, ISubsystemConfig config) : base(parent)
        {
            EtherCatUI = new EtherCatUI(this, config);
            AxisSettingsUI = new AxisSettingsUI(this, config);
            DeviceSettingsUI = new DeviceSettingsUI(this, config);
            Rtx64SettingsUI = new Rtx64SettingsUI(this, config);

            // This call has to come after all four assignments, because until then the properties
            // are still null.
            WatchChildren(EtherCatUI, AxisSettingsUI, DeviceSettingsUI, Rtx64SettingsUI);
        }

        public EtherCatUI EtherCatUI { get; }

        public AxisSettingsUI AxisSettingsUI { get; }

        public DeviceSettingsUI DeviceSettingsUI { get; }

        public Rtx64SettingsUI Rtx64SettingsUI { get; }
    }

    /// <summary>
    /// The EtherCAT network settings.
    /// </summary>
    public class EtherCatUI : UiNode
    {
        public EtherCatUI(IUiNode parent, ISubsystemConfig config) : base(parent)
        {
            // Each property takes the setting the config exposes for that field, so changes made
            // through this node act on the config's own Setting objects.
            ConnectionTimeoutSecond = config.ConnectionTimeoutSecond;
            Cycle = config.Cycle;
            AutoRestart = config.AutoRestart;
            AutoRepair = config.AutoRepair;
            Dc = config.Dc;
            DcMasterShift = config.DcMasterShift;
            DcCheck = config.DcCheck;
            HotConnect = config.HotConnect;
            Redundancy = config.Redundancy;
            Alias = config.Alias;

            // The ten settings listed here match the ten properties below; keep the two lists in
            // step when a setting is added or removed.
            WatchChildren(ConnectionTimeoutSecond, Cycle, AutoRestart, AutoRepair, Dc, DcMasterShift, DcCheck, HotConnect, Redundancy, Alias);
        }

        public Setting<int> ConnectionTimeoutSecond { get; }

        public Setting<double> Cycle { get; }

        public Setting<bool> AutoRestart { get; }

        public Setting<bool> AutoRepair { get; }

        public Setting<bool> Dc { get; }

        public Setting<bool> DcMasterShift { get; }

        public Setting<bool> DcCheck { get; }

        public Setting<bool> HotConnect { get; }

        public Setting<bool> Redundancy { get; }

        public Setting<bool> Alias { get; }
    }
}
