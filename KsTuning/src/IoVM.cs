/*
 * Presents one I/O module to the UI in the same shape as the axis view model. Through BindProperty
 * it mirrors the model's online state and the config's index and name, and it reduces the module
 * to a DeviceState. It has no commands or button flags of its own.
 */
using System;

namespace KsTuning
{
    public class IoVM : ModuleVM
    {
        private readonly IIoModel _io;

        public IoVM(IIoModel io, IIoConfig ioConfig) : base(ioConfig.Index)
        {
            _io = io;
            ModuleConfig = ioConfig;
            Module = io;

            this.BindProperty(io, "IsOnline", "IsOnline");
            this.BindProperty(io, "IsOffline", "IsOffline");
            this.BindProperty(ioConfig, "IndexConfigVal", "Index");
            this.BindProperty(ioConfig, "CustomNameConfigVal", "CustomName");

            // DeviceState reads only IsOffline and IsOperating, so those two are the only sources
            // named for it.
            this.LinkChanedNotification(_io, new [] {"IsOffline", "IsOperating"}, "DeviceState");
        }

        public override bool IsAxis => false;

        private bool _isOnline__;

        public override bool IsOnline
        {
            get { return _isOnline__; }
            protected set
            {
                // The equality guard stops a repeated bound value from raising PropertyChanged
                // again.
                if (_isOnline__ == value) return;
                _isOnline__ = value;
                RaisePropertyChanged();
            }
        }

        private bool _isOffline__;

        public override bool IsOffline
        {
            get { return _isOffline__; }
            protected set
            {
                if (_isOffline__ == value) return;
                _isOffline__ = value;
                RaisePropertyChanged();
            }
        }

        private int _index__;

        public override int Index
        {
            get { return _index__; }
            protected set
            {
                if (_index__ == value) return;
                _index__ = value;
                RaisePropertyChanged();
            }
        }

        private string _customName__;

        public override string CustomName
        {
            get { return _customName__; }
            protected set
            {
                if (String.Equals(_customName__, value, StringComparison.Ordinal)) return;
                _customName__ = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Offline takes priority over everything else. Otherwise IsOperating alone picks PoweredOn
        /// or PoweredOff, so an I/O module never reports Alarming or Running.
        /// </summary>
        public override DeviceState DeviceState
        {
            get
            {
                if (_io.IsOffline) return KsTuning.DeviceState.Offline;

                return _io.IsOperating ? KsTuning.DeviceState.PoweredOn : KsTuning.DeviceState.PoweredOff;
            }
        }
    }
}
