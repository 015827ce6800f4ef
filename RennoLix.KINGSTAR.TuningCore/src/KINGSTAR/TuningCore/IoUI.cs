/*
 * UI node for one I/O device. It watches the device's index and alias, and also its length node
 * while the device is not prohibited. A change to the Prohibited setting re-runs this choice, so
 * the length node is added or dropped.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 单个总线上的IO UI
    /// </summary>
    public class IoUI: UiNode
    {
        public IoUI(IIoConfig ioConfig):base(null)
        {
            // Created before WatchIO, which passes it in as a child.
            this.IoLengthUI = new IoLengthUI(ioConfig);            
            WatchIO(ioConfig);
            ioConfig.Prohibited.ConfigChanged += (object s,SettingConfigChangedEventArgs e) =>
            {
                WatchIO(ioConfig);
            };
        }

        private void WatchIO(IIoConfig ioConfig)
        {
            if(!ioConfig.Prohibited.ConfigValue)
                this.WatchChildren(this.IoLengthUI, ioConfig.Index, ioConfig.Alias);
            else
                this.WatchChildren(ioConfig.Index, ioConfig.Alias);
        }

        private IoLengthUI _ioLengthUi;

        public IoLengthUI IoLengthUI
        {
            get => _ioLengthUi;
            private set
            {
                if (Equals(_ioLengthUi, value)) return;
                _ioLengthUi = value;
                RaisePropertyChanged(nameof(IoLengthUI));
            }
        }
    }
}
