/*
 * Exposes three mailbox protocols of a parsed device description as bindable booleans. A protocol
 * counts as supported exactly when its element object exists on the device's mailbox. Setting a
 * flag creates or clears that element directly on the wrapped device, so the device object is the
 * only state.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class MailboxModel: PropertyChangedBase
    {
        private readonly DeviceType _device;

        public MailboxModel(DeviceType device)
        {
            _device = device;
        }
        
        /// <summary>
        /// Enabling creates the mailbox container if it is missing, then adds the AoE element.
        /// Disabling removes only the AoE element and leaves the mailbox, even when it ends up
        /// empty. The getter tolerates a null device, but the setter dereferences it when enabling.
        /// </summary>
        public bool IsAoeSupported
        {
            get { return _device?.Mailbox?.AoE != null; }
            set
            {
                // The early return keeps repeated writes of the same value from raising a change
                // notification.
                if (IsAoeSupported == value) return;
                if (value)
                {
                    if (_device.Mailbox == null)
                        _device.Mailbox = new DeviceTypeMailbox();
                    if (_device.Mailbox.AoE == null)
                        _device.Mailbox.AoE = new AoE();
                }
                else if (_device.Mailbox?.AoE != null)
                    _device.Mailbox.AoE = null;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Follows the same create-or-clear pattern as the AoE flag, applied to the EoE element.
        /// </summary>
        public bool IsEoeSupported
        {
            get { return _device?.Mailbox?.EoE != null; }
            set
            {
                if (IsEoeSupported == value) return;
                if (value)
                {
                    if (_device.Mailbox == null)
                        _device.Mailbox = new DeviceTypeMailbox();
                    if (_device.Mailbox.EoE == null)
                        _device.Mailbox.EoE = new EoE();
                }
                else if (_device.Mailbox?.EoE != null)
                    _device.Mailbox.EoE = null;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Follows the same pattern again for the FoE element: the mailbox is created on demand and
        /// left in place when the flag is cleared.
        /// </summary>
        public bool IsFoeSupported
        {
            get { return _device?.Mailbox?.FoE != null; }
            set
            {
                if (IsFoeSupported == value) return;
                if (value)
                {
                    if (_device.Mailbox == null)
                        _device.Mailbox = new DeviceTypeMailbox();
                    if (_device.Mailbox.FoE == null)
                        _device.Mailbox.FoE = new FoE();
                }
                else if (_device.Mailbox?.FoE != null)
                    _device.Mailbox.FoE = null;
                RaisePropertyChanged();
            }
        }    
    }
}
