using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The licence flags this program is started with. False until the start sets it from the
    /// argument the control panel passes; a change is announced with LicenseChangedMessage.
    /// </summary>
    public class LicenseStatus : PropertyChangedBase, ILicenseStatus
    {
        /// <summary>
        /// The control panel starts this program with one argument, its licence cache's
        /// cable-redundancy flag ("True" or "False"); anything else, or no argument, is false.
        /// </summary>
        public static bool IsCableRedundancyLicensedIn(string[] startArgs)
        {
            return startArgs.Length > 0 && bool.TryParse(startArgs[0], out var licensed) && licensed;
        }

        private bool _isCableRedundancyLicensed;

        public bool IsCableRedundancyLicensed
        {
            get => _isCableRedundancyLicensed;
            set
            {
                if (_isCableRedundancyLicensed == value)
                {
                    return;
                }
                _isCableRedundancyLicensed = value;
                RaisePropertyChanged(nameof(IsCableRedundancyLicensed));
                Messenger.Default.Send(new LicenseChangedMessage());
            }
        }
    }
}
