/*
 * Exposes device-level settings of a DeviceType as bindable properties that read from and write
 * straight into the device object, so the model keeps no state of its own. Each setter returns
 * early on an unchanged value and raises its notification only after writing. IsDrive also serves
 * other models through IIsDriveInfo. Pdi translates the first EEPROM config byte to and from a
 * display name through PdiLookUp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class DeviceModel : PropertyChangedBase, IIsDriveInfo, IIsDriveSetter
    {
        private readonly DeviceType _device;

        public DeviceModel(DeviceType device)
        {
            _device = device;
        }

        public bool IsDrive
        {
            get { return _device.KS.IsDrive; }
            set
            {
                if (IsDrive == value)
                {
                    return;
                }

                _device.KS.IsDrive = value;
                RaisePropertyChanged(nameof(IsDrive));
            }
        }

        public bool MustUseLrwCommand
        {
            // Stored inverted: true here means UseLrdLwr is false on the device type, and setting
            // it writes the negation.
            get { return !_device.Type.UseLrdLwr; }
            set
            {
                if (MustUseLrwCommand == value)
                {
                    return;
                }

                _device.Type.UseLrdLwr = !value;
                RaisePropertyChanged(nameof(MustUseLrwCommand));
            }
        }

        public string Physics
        {
            get { return _device.PhysicsForDatSerialize.Physics; }
            set
            {
                // Ordinal comparison, so a change only in letter case still counts as a new value.
                if (string.Equals(Physics, value, StringComparison.Ordinal))
                {
                    return;
                }

                _device.PhysicsForDatSerialize.Physics = value;
                RaisePropertyChanged(nameof(Physics));
            }
        }

        public string Pdi
        {
            // Empty when there is no EEPROM, no config data or an empty list. Otherwise only the
            // first byte is shown, as its table name or as ToHexString text when the byte has no
            // entry.
            get { return _device?.Eeprom?.ConfigData?.Count > 0 ? GetPdiName(_device.Eeprom.ConfigData.First()) : ""; }
            set
            {
                // Compared against the display form, so entering the name currently shown does
                // nothing.
                if (string.Equals(Pdi, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Makes sure index 0 exists before the write. Only that byte is changed, and any
                // further config bytes are kept.
                AddOneEepromConfigDataIfEmpty(_device);
                SetEepromConfigDataByPdi(value, _device);

                RaisePropertyChanged(nameof(Pdi));
            }
        }

        /// <summary>
        /// Keys are single bytes. The table is public and static, so every instance and any outside
        /// reader share it.
        /// </summary>
        public static readonly Dictionary<byte, string> PdiLookUp = new Dictionary<byte, string>
        {
            { 0x0000, "Interface deactivated (no PDI)" },
            { 0x0001, "4 Digital Input" },
            { 0x0002, "4 Digital Output" },
            { 0x0003, "2 Digital Input and 2 Digital Output" },
            { 0x0004, "Digital I/O" },
            { 0x0005, "SPI Slave" },
            { 0x0007, "EtherCAT Bridge (port 3)" },
            { 0x0008, "16 Bit asynchronous Microcontroller interface" },
            { 0x0009, "8 Bit asynchronous Microcontroller interface" },
            { 0x000A, "16 Bit synchronous Microcontroller interface" },
            { 0x000B, "8 Bit synchronous Microcontroller interface" },
            { 0x000C, "16 Bit multiplexed asynchronous Microcontroller interface" },
            { 0x000D, "8 Bit multiplexed asynchronous Microcontroller interface" },
            { 0x0010, "32 Digital Input and 0 Digital Output" },
            { 0x0011, "24 Digital Input and 8 Digital Output" },
            { 0x0012, "16 Digital Input and 16 Digital Output" },
            { 0x0013, "8 Digital Input and 24 Digital Output" },
            { 0x0014, "0 Digital Input and 32 Digital Output" },
            { 0x0080, "On-chip bus" }
        };

        private static string GetPdiName(byte data)
        {
            return PdiLookUp.TryGetValue(data, out var name) ? name : data.ToHexString();
        }

        private static void AddOneEepromConfigDataIfEmpty(DeviceType dev)
        {
            // Each level is created only when missing, so EEPROM data that is already present
            // stays in place.
            if (dev.Eeprom == null)
            {
                dev.Eeprom = new EepromType();
            }

            if (dev.Eeprom.ConfigData == null)
            {
                dev.Eeprom.ConfigData = new ObservableCollection<byte>();
            }

            if (dev.Eeprom.ConfigData.Count == 0)
            {
                // A zero byte is added so the caller can write ConfigData[0] without an index
                // check.
                dev.Eeprom.ConfigData.Add(0);
            }
        }

        private static void SetEepromConfigDataByPdi(string pdiName, DeviceType dev)
        {
            bool Contains(KeyValuePair<byte, string> entry)
            {
                // Matches by substring, so a name that is only part of an entry picks the first
                // entry containing it, for example "Digital I/O" matches the entry whose key is
                // 0x0004. Decimal text is never matched by name; it is read as a number below.
                return !pdiName.All(char.IsDigit) && entry.Value.Contains(pdiName);
            }

            // This is a deferred query: Any and First each run the match, and First takes the
            // earliest matching entry in the dictionary's enumeration.
            var comboPdi = PdiLookUp.Where(Contains);
            if (comboPdi.Any())
            {
                dev.Eeprom.ConfigData[0] = comboPdi.First().Key;
            }
            else
            {
                // Text that matches no name, including pure digits, is parsed by ReadHexDecValue
                // and narrowed to a byte by the cast.
                dev.Eeprom.ConfigData[0] = (byte)pdiName.ReadHexDecValue();
            }
        }
    }
}
