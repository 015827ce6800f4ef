/*
 * Keeps the currently valid runtime license info and a flag telling whether the licenses cached in
 * the KINGSTAR subsystem disagree with it, raising property-change notifications for each. The
 * constructor loads both once. A background loop then polls every 100 ms until an app-closing
 * message arrives, but each poll re-reads licenses only on the first run or while the change
 * detector has queued change times. The subsystem cache is re-read whenever the PLC mutex
 * occupancy changes, and both paths recompute the mismatch flag.
 */
namespace RennoLix.KINGSTAR.ControlPanel
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using GalaSoft.MvvmLight.Messaging;
    using RennoLix.KINGSTAR.AppCore;
    using RennoLix.KINGSTAR.OpcUa.Management;
    using log4net;
    using static KsLanguage.LAN;

    public class LicenseCache : PropertyChangedBase, ILicenseCache
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IKsPlcMutex _ksPlcMutex;
        private readonly IRtLicenseChangeDetector _licenseChangeDetector;
        private bool _isUpdatingValidLicenses;
        private KsLicenseInfo _ksLicenseCache;
        private LicenseInfo _licenseInfo;
        /// <summary>
        /// Forces the first updateLicenseInfo call to read licenses even though the change queue is
        /// empty.
        /// </summary>
        private bool _initialUpdated;
        private bool _updatePeriodically;
        private bool _isLicensesCachedInKsSubsystemDifferent;

        public bool IsUpdatingValidLicenses
        {
            get
            {
                return _isUpdatingValidLicenses;
            }

            private set
            {
                if (_isUpdatingValidLicenses == value)
                {
                    return;
                }

                _isUpdatingValidLicenses = value;
                this.RaisePropertyChanged();
            }
        }

        public LicenseInfo LicenseInfo
        {
            get
            {
                return _licenseInfo;
            }

            private set
            {
                if (Equals(_licenseInfo, value))
                {
                    return;
                }

                _licenseInfo = value;
                // ValidLicensesMessage is computed from LicenseInfo, so its change is announced as
                // well; nothing is raised when the new value Equals the old one.
                this.RaisePropertyChanged(nameof(this.ValidLicensesMessage));
                this.RaisePropertyChanged();
            }
        }

        public LicenseCache(IKsPlcMutex ksPlcMutex)
        {
            _ksPlcMutex = ksPlcMutex;
            _licenseChangeDetector = new RtLicenseChangeDetector();
            _licenseChangeDetector.StartDetecting();

            // Runs before the first license read, so the mismatch flag is false here (LicenseInfo
            // is still null) until updateLicenseInfo recomputes it.
            updateKsLicenseInfo();
            _ksPlcMutex.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_ksPlcMutex.IsKsMutexOccupied))
                {
                    updateKsLicenseInfo();
                }
            };

            _updatePeriodically = true;
            this.updateLicenseInfo();
            // Sent after the synchronous first read, so receivers can already see a populated
            // LicenseInfo.
            Messenger.Default.Send(new LicenseUpdatedOnLaunch());
            Messenger.Default.Register<OnAppClosingMessage>(this, _ => _updatePeriodically = false);
            Task.Run(async () =>
            {
                while (_updatePeriodically)
                {
                    this.updateLicenseInfo();
                    await Task.Delay(100).ConfigureAwait(false);
                }
            });
        }

        private void updateKsLicenseInfo()
        {
            // Subsystem licenses are read only while the KINGSTAR mutex is occupied; otherwise the
            // cache is null, which makes the mismatch flag false.
            _ksLicenseCache = _ksPlcMutex.IsKsMutexOccupied ?
                KsLicenseGetter.GetLicenses(AppConfig.KingStarInstance) : null;

            IsLicensesCachedInKsSubsystemDifferent = getIsLicensesCachedInKsSubsystemDifferent();
        }

        private void updateLicenseInfo()
        {
            if (_initialUpdated && _licenseChangeDetector.LicenseChanges.Count == 0)
            {
                return;
            }

            IsUpdatingValidLicenses = true;
            _initialUpdated = true;
            // Drops only change times already in the past; a time 300 ms ahead stays queued, so
            // about three more polls re-read licenses before it is removed and polling goes idle
            // again.
            while (_licenseChangeDetector.LicenseChanges.Count > 0 &&
                DateTime.Now > _licenseChangeDetector.LicenseChanges.Peek())
            {
                _licenseChangeDetector.LicenseChanges.Dequeue();
            }

            try
            {
                LicenseInfo = RtLicenseGetter.GetValidLicenseInfo();
            }
            catch (Exception ex)
            {
                // A failed read replaces any earlier info with an empty LicenseInfo rather than
                // keeping it, and the exception is logged.
                LicenseInfo = new LicenseInfo();
                _logger.Error(ex.ToString());
            }

            // Raised even when the setter skipped because the new info Equals the old, so views
            // re-read the message after every refresh.
            this.RaisePropertyChanged(nameof(this.ValidLicensesMessage));

            IsUpdatingValidLicenses = false;
            IsLicensesCachedInKsSubsystemDifferent = getIsLicensesCachedInKsSubsystemDifferent();
        }

        private bool getIsLicensesCachedInKsSubsystemDifferent()
        {
            if (_ksLicenseCache == null || LicenseInfo == null)
            {
                return false;
            }

            return !_ksLicenseCache.IsLicenseMatched(LicenseInfo);
        }

        public string ValidLicensesMessage
        {
            get
            {
                var valid_license_message = LICENSING;
                if (LicenseInfo != null)
                {
                    // Puts a blank line after the LICENSING header, then each valid license on its
                    // own line.
                    valid_license_message += $"{Environment.NewLine}{Environment.NewLine}{string.Join(Environment.NewLine, LicenseInfo.ValidLicenses.ToList())}";
                }

                return valid_license_message;
            }
        }

        public bool IsLicensesCachedInKsSubsystemDifferent
        {
            get
            {
                return _isLicensesCachedInKsSubsystemDifferent;
            }

            private set
            {
                if (_isLicensesCachedInKsSubsystemDifferent == value)
                {
                    return;
                }

                _isLicensesCachedInKsSubsystemDifferent = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
