using System;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// The sync signals that the device's selected DC operation mode generates: bits 8 to 10 of its
    /// AssignActivate word.
    /// </summary>
    public class DcModel
    {
        private const uint SyncSignalBits = 0x0700;
        private readonly KSDeviceInfo _ksDevice;

        public DcModel(KSDeviceInfo ksDevice)
        {
            _ksDevice = ksDevice;
        }

        /// <summary>
        /// Bits that name no SyncEventsGeneration read as None. Setting it replaces only those bits
        /// of the selected mode, which is created when the device has none.
        /// </summary>
        public SyncEventsGeneration SyncSignalGenerationStatus
        {
            get
            {
                var bits = (int)((_ksDevice.SelectedOpMode?.AssignActivate ?? 0) & SyncSignalBits);
                return Enum.IsDefined(typeof(SyncEventsGeneration), bits) ? (SyncEventsGeneration)bits : SyncEventsGeneration.None;
            }
            set
            {
                if (_ksDevice.SelectedOpMode == null)
                    _ksDevice.SelectedOpMode = new OpMode();
                var opMode = _ksDevice.SelectedOpMode;
                opMode.AssignActivate = (opMode.AssignActivate & ~SyncSignalBits) | (uint)value;
            }
        }
    }
}
