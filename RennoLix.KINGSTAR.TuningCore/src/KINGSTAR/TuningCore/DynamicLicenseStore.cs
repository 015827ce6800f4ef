using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa.Management;
using log4net;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 从运行时读取的许可证
    /// </summary>
    public class DynamicLicenseStore : PropertyChangedBase, ILicenseStore
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRemoteController _remoteController;
        private readonly IOpcUaConnection _opcUaConnection;
        private readonly RuntimeConnectionInfo _runtimeConnectionInfo;
        /// <summary>
        /// Starts unlimited so that features stay open until the first read from the runtime
        /// completes.
        /// </summary>
        private LicenseInfo _currentLicenses = LicenseInfo.GetUnlimitedLicense();

        public DynamicLicenseStore(IRemoteController remoteController, IOpcUaConnection opcUaConnection, RuntimeConnectionInfo runtimeConnectionInfo)
        {
            this._remoteController = remoteController;
            this._opcUaConnection = opcUaConnection;
            this._runtimeConnectionInfo = runtimeConnectionInfo;
        }

        /// <summary>
        /// 当前许可证
        /// </summary>
        public LicenseInfo CurrentLicenses
        {
            get { return _currentLicenses; }
            private set
            {
                // Skips the change notification when the new licence equals the current one, so
                // reconnects that return the same licence do not refresh bindings.
                if (Equals(_currentLicenses, value))
                {
                    return;
                }
                _currentLicenses = value;
                RaisePropertyChanged(nameof(CurrentLicenses));
            }
        }

        public async Task StartLicenseAutoUpdate()
        {
            // The first read is awaited before the handler is attached, so callers see a settled
            // licence when this task completes.
            await UpdateCurrentLicenses();
            ((INotifyPropertyChanged)this._opcUaConnection).PropertyChanged += (object s, PropertyChangedEventArgs e) =>
            {
                // Re-reads on every change of IsConnected, both connect and disconnect; the
                // handler is never detached, so each call to this method adds another. The read
                // is waited for here, so the connect that raised IsConnected ends only after it:
                // the console lets go of the controller once connected, which would cut it off.
                // The raising thread (which may be the UI thread) is blocked for the read; the reply is
                // taken on another thread, so the wait cannot deadlock.
                if (e.PropertyName == "IsConnected")
                    UpdateCurrentLicenses().Wait();
            };
        }

        private async Task UpdateCurrentLicenses()
        {
            // While the controller is offline, the licence falls back to unlimited rather than
            // keeping the last value read.
            if (!this._remoteController.Connected)
            {
                this.CurrentLicenses = LicenseInfo.GetUnlimitedLicense();
                return;
            }

            try
            {
                var ksLicenseInfo = await this._remoteController.GetKingstarLicenses(this._runtimeConnectionInfo.KingStarInstance).ConfigureAwait(false);
                this.CurrentLicenses = ToLicenseInfo(ksLicenseInfo);
            }
            catch (Exception ex)
            {
                // In debug or unit-test runs the failure is raised here; otherwise it is logged
                // and the licence falls back to unlimited.
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                _logger.Error(ex);
                this.CurrentLicenses = LicenseInfo.GetUnlimitedLicense();
            }
        }

        /// <summary>
        /// Maps only the fields the runtime reports; CoreCount, HMI, vision, TCP and SDK flags keep
        /// their LicenseInfo defaults.
        /// </summary>
        private LicenseInfo ToLicenseInfo(KsLicenseInfo ksLicenseInfo)
        {
            return new LicenseInfo()
            {
                AxisCountInAxisPackage = ksLicenseInfo.Axes,
                IsCableRedundancyLicensed = ksLicenseInfo.Redundancy,
                IsFieldBusLicensed = ksLicenseInfo.Fieldbus,
                IsHighSpeedLicensed = ksLicenseInfo.HighSpeed,
                IsHotConnectLicensed = ksLicenseInfo.Hotconnect,
                IsMultiMasterLicensed = ksLicenseInfo.MultiInstance,
                IsPLCLicensed = ksLicenseInfo.PLC,
                MotionLevel = ksLicenseInfo.Motion
            };
        }
    }
}
