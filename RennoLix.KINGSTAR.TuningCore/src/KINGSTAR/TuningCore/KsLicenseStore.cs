/*
 * License store that reads the licenses of the KINGSTAR instance named in AppConfig and exposes
 * them through a change-notifying CurrentLicenses property. StartLicenseAutoUpdate does one
 * synchronous read and returns a completed task.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class KsLicenseStore : PropertyChangedBase, ILicenseStore
    {
        private LicenseInfo _currentLicenses = new LicenseInfo();
        public LicenseInfo CurrentLicenses
        {
            get => _currentLicenses;
            private set
            {
                // Equality is LicenseInfo's own, so re-reading unchanged licenses raises no
                // PropertyChanged.
                if (Equals(_currentLicenses, value))
                {
                    return;
                }
                _currentLicenses = value;
                RaisePropertyChanged(nameof(CurrentLicenses));
            }
        }

        /// <summary>
        /// Reads the licences once; they change only when the runtime restarts.
        /// </summary>
        public Task StartLicenseAutoUpdate()
        {
            UpdateCurrentLicenses();
            return Task.CompletedTask;
        }

        public void UpdateCurrentLicenses()
        {
            var KSLicenses = KsLicenseGetter.GetLicenses(AppConfig.KingStarInstance);
            // The raw licenses are turned into a LicenseInfo first, so the setter compares like
            // with like.
            CurrentLicenses = KSLicenses.ToLicenseInfo();
        }
    }
}
