/*
 * Wraps the slot-related settings of a device info object as bindable properties. Each write goes
 * straight through to the device info and raises a notification only when the value actually
 * changes. The model also re-raises DriveChannelCount whenever the drive-info source reports a
 * change to IsDrive, so bound views refresh the channel count.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class SlotsModel: PropertyChangedBase
    {
        private readonly KSDeviceInfo _ksDevice;

        public SlotsModel(IIsDriveInfo isDriveInfo, KSDeviceInfo kSDevice)
        {
            _ksDevice = kSDevice;
            // The handler ignores all other property names. The subscription keeps this model
            // reachable for as long as isDriveInfo lives.
            isDriveInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(isDriveInfo.IsDrive))
                    RaisePropertyChanged(nameof(DriveChannelCount));
            };
        }
        
        public bool IsModularDeviceProfile
        {
            get { return _ksDevice.IsModularDeviceProfileType; }
            set
            {
                if (IsModularDeviceProfile == value) return;
                _ksDevice.IsModularDeviceProfileType = value;
                RaisePropertyChanged();
            }
        }

        public uint IndexIncrement
        {
            get { return _ksDevice.SlotObjectIndexIncrement; }
            set
            {
                if (IndexIncrement == value) return;
                _ksDevice.SlotObjectIndexIncrement = value;
                RaisePropertyChanged();
            }
        }

        public uint PDOIncrement
        {
            get { return _ksDevice.SlotPdoIndexIncrement; }
            set
            {
                if (PDOIncrement == value) return;
                _ksDevice.SlotPdoIndexIncrement = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Its own notification fires only on a changed value, while the IsDrive handler above
        /// raises it independently.
        /// </summary>
        public int DriveChannelCount
        {
            get { return _ksDevice.DriveChannelCount; }
            set
            {
                if (DriveChannelCount == value) return;
                _ksDevice.DriveChannelCount = value;
                RaisePropertyChanged();
            }
        }
    }
}
