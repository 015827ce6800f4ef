/*
 * Exposes a few RTX subsystem, server console and network settings for binding, and creates or
 * deletes RTX network interfaces with fixed parameter sets. Whether a subsystem or network restart
 * is needed is cached in IsRestartSubsystemOrNetworkNeeded, computed once at construction and then
 * about every second on a background task until an OnAppClosingMessage clears the loop flag.
 * Setters write straight through to the wrapped configuration objects and raise notifications only
 * when the value differs.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class RtxConfigurator : PropertyChangedBase, IRtxConfigurator
    {
        /// <summary>
        /// Identifier string passed to Network.CreateNetworkInterface when creating the virtual
        /// interface.
        /// </summary>
        private const string RTX64VitualNicDeviceIdent = @"root\RtxMini6_a";

        private readonly Subsystem _configSubsystem;
        private readonly ServerConsole _serverConsole;
        private readonly Network _network;

        /// <summary>
        /// Loop condition of the polling task; once cleared on app closing, the loop ends after its
        /// current delay.
        /// </summary>
        private bool _updateRestartStatusPeriodically;

        public RtxConfigurator(Subsystem subsystem, ServerConsole serverConsole, Network network)
        {
            this._configSubsystem = subsystem;
            this._serverConsole = serverConsole;
            this._network = network;

            // Only re-raises the notification; the cached value changes only when
            // updateIsRestartSubsystemNeeded runs, at the latest on the next poll.
            this._configSubsystem.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "RestartNeeded")
                {
                    RaisePropertyChanged(nameof(IsRestartSubsystemOrNetworkNeeded));
                }
            };

            _updateRestartStatusPeriodically = true;

            Messenger.Default.Register<OnAppClosingMessage>(this, _ =>
              {
                  _updateRestartStatusPeriodically = false;
              });

            updateIsRestartSubsystemNeeded();
            Task.Run(async () =>
            {
                while (_updateRestartStatusPeriodically)
                {
                    updateIsRestartSubsystemNeeded();
                    await Task.Delay(1000);
                }
            });
        }

        public uint HalTimerPeriod
        {
            get { return _configSubsystem.HALTimerPeriod; }
            set
            {
                if (HalTimerPeriod == value)
                {
                    return;
                }

                _configSubsystem.HALTimerPeriod = value;
                // A new timer period can require a restart, so the flag is notified here; its
                // cached value is refreshed by the next poll.
                RaisePropertyChanged(nameof(IsRestartSubsystemOrNetworkNeeded));
                RaisePropertyChanged(nameof(HalTimerPeriod));
            }
        }

        public bool DisplayServerConsoleUserInterface
        {
            get { return _serverConsole.DisplayUserInterface; }
            set
            {
                if (DisplayServerConsoleUserInterface == value)
                {
                    return;
                }
                _serverConsole.DisplayUserInterface = value;
                RaisePropertyChanged(nameof(DisplayServerConsoleUserInterface));
            }
        }

        public bool NetworkVerbose
        {
            get { return _network.Verbose; }
            set
            {
                if (NetworkVerbose == value)
                {
                    return;
                }
                _network.Verbose = value;
                RaisePropertyChanged(nameof(NetworkVerbose));
            }
        }

        private bool _isRestartSubsystemNeeded = false;
        public bool IsRestartSubsystemOrNetworkNeeded
        {
            get { return _isRestartSubsystemNeeded; }
            private set
            {
                if (_isRestartSubsystemNeeded == value)
                {
                    return;
                }
                _isRestartSubsystemNeeded = value;
                RaisePropertyChanged(nameof(IsRestartSubsystemOrNetworkNeeded));
            }
        }

        private void updateIsRestartSubsystemNeeded()
        {
            // For the subsystem only RestartKind.SUBSYSTEM counts; with any other kind the result
            // is true only if the NAL or TCP/IP stack reports a needed restart.
            IsRestartSubsystemOrNetworkNeeded = _configSubsystem.RestartNeeded == RestartKind.SUBSYSTEM || _network.NALStack.RestartNeeded || _network.TCPIPStack.RestartNeeded;
        }

        /// <summary>
        /// Wraps Network.CreateNetworkInterface, passing the four caller values and fixed settings
        /// for every other parameter, and returns the created interface.
        /// </summary>
        public IConfigNetworkInterface CreateNetworkInterface(string name, string driverDllPath, string deviceInstanceID, string pciBusLocation)
        {
            return _network.CreateNetworkInterface(
                    name,
                    driverDllPath,
                    false,
                    null,
                    null,
                    deviceInstanceID,
                    0u,
                    0u,
                    true,
                    "0.0.0.0",
                    pciBusLocation,
                    64u,
                    1500u,
                    "Auto",
                    64u,
                    63u,
                    NetworkInterface.InterruptType.MSI,
                    256u,
                    256u,
                    1514u,
                    0u,
                    1u,
                    1u,
                    62u,
                    0u
                );
        }

        /// <summary>
        /// Removes the interface with the given name through Network.
        /// </summary>
        public void DeleteNetworkInterface(string name)
        {
            _network.DeleteNetworkInterface(name);
        }

        public void CreateVirtualNetworkInterface()
        {
            // Unlike CreateNetworkInterface, this supplies a fixed IPv4 address and netmask pair
            // and does not return the created interface; the name comes from
            // GetUniqueRtxFriendlyName with the driver file name as its base.
            var name = _network.GetUniqueRtxFriendlyName("RtVirtualNic.Rtdll");

            _network.CreateNetworkInterface(
                name,
                "RtVirtualNic.Rtdll",
                true,
                new IPv4AddressNetMaskPair[]
                {
                    new IPv4AddressNetMaskPair("192.168.100.50", "255.255.255.0")
                },
                RTX64VitualNicDeviceIdent,
                0u,
                0u,
                true,
                "0.0.0.0",
                "0;0;0",
                64u,
                1500u,
                "Auto",
                64u,
                63u,
                NetworkInterface.InterruptType.MSI,
                256u,
                256u,
                1514u,
                0u,
                1u,
                1u,
                62u,
                0u
                );

        }
    }
}
