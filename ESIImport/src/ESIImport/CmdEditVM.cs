/*
 * Edits one CoE init command through four settings (comment, object index, subindex and data).
 * Each setting is created with a validation rule, loaded from the command, and bound to a text
 * input property whose callback writes new values back onto the command. Command data is shown as
 * a "#x"-prefixed uppercase hex string and converted back to bytes on write. The shared command
 * list passed in lets the item report its position and whether it is last.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class CmdEditVM : InputErrorRevertableVM, IMovableItems
    {
        private readonly IList _allCommands;

        public CmdEditVM(ICoEInitCmd cmd, IList allCommands)
        {
            Model = cmd;
            _allCommands = allCommands;

            // Comments longer than 1000 characters fail validation.
            Name = Setting<KString>.CreateStringSetting(
                nameof(Name),
                (input) => RuleResultHelper.AssertStringLength(input, 1000));
            Name.SetConfigAndInput(new KString { Value = cmd.Comment });
            BindSetting(Name, nameof(NameInput), (newValue) => cmd.Comment = newValue.Value);

            ObjectIndex = Setting<uint>.CreateHexUintSetting(
                nameof(ObjectIndex),
                (input) => RuleResultHelper.AssertUintHex(input));
            ObjectIndex.SetConfigAndInput(cmd.Index);
            BindSetting(ObjectIndex, nameof(ObjectIndexInput), (newValue) => cmd.Index = newValue);

            SubIndex = Setting<uint>.CreateHexUintSetting(
                nameof(SubIndex),
                (input) => RuleResultHelper.AssertUintHex(input));
            SubIndex.SetConfigAndInput(cmd.SubIndex);
            BindSetting(SubIndex, nameof(SubIndexInput), (newValue) => cmd.SubIndex = newValue);

            Data = Setting<KString>.CreateStringSetting(
                nameof(Data),
                (input) => RuleResultHelper.AssertHexWithoutLengthLimit(input, false));
            // Bytes {0x0A, 0xBC} show as "#x0ABC", while an empty data list shows as an empty
            // string rather than a bare prefix.
            Data.SetConfigAndInput(new KString
            {
                Value = cmd.CommandData.Any() ? "#x" + ByteListToString(cmd.CommandData) : ""
            });
            BindSetting(Data, nameof(DataInput), (newValue) =>
            {
                // Clearing the text stores an empty byte collection rather than null.
                if (string.IsNullOrEmpty(newValue.Value))
                {
                    cmd.CommandData = new ObservableCollection<byte>();
                    return;
                }

                // Drops the two-character prefix before parsing the remaining hex digits.
                var actualHex = newValue.Value.Substring("#x".Length);
                cmd.CommandData = new ObservableCollection<byte>(StringToByteArray(actualHex));
            });

            Settings = this.GetSettings();
        }

        public ICoEInitCmd Model { get; }

        public Setting<KString> Name { get; }
        private string _nameInput;
        public string NameInput
        {
            get => _nameInput;
            set
            {
                if (string.Equals(_nameInput, value))
                {
                    return;
                }

                _nameInput = value;
                RaisePropertyChanged(nameof(NameInput));
            }
        }

        public Setting<uint> ObjectIndex { get; }
        private string _objectIndexInput;
        public string ObjectIndexInput
        {
            get => _objectIndexInput;
            set
            {
                if (string.Equals(_objectIndexInput, value))
                {
                    return;
                }

                _objectIndexInput = value;
                RaisePropertyChanged(nameof(ObjectIndexInput));
            }
        }

        public Setting<uint> SubIndex { get; }
        private string _subIndexInput;
        public string SubIndexInput
        {
            get => _subIndexInput;
            set
            {
                if (string.Equals(_subIndexInput, value))
                {
                    return;
                }

                _subIndexInput = value;
                RaisePropertyChanged(nameof(SubIndexInput));
            }
        }

        public Setting<KString> Data { get; }
        private string _dataInput;
        public string DataInput
        {
            get => _dataInput;
            set
            {
                if (string.Equals(_dataInput, value))
                {
                    return;
                }

                _dataInput = value;
                RaisePropertyChanged(nameof(DataInput));
            }
        }

        public int GetIndex()
        {
            // Position in the shared list, or -1 when this item is not in it.
            return _allCommands.IndexOf(this);
        }

        /// <summary>
        /// If the item is absent, -1 + 1 is 0, so this is true only for an empty list.
        /// </summary>
        public bool IsLastItem => GetIndex() + 1 == _allCommands.Count;

        private static string ByteListToString(System.Collections.Generic.IList<byte> bytes)
        {
            // Two uppercase hex digits per byte, so the capacity is exact.
            StringBuilder hex = new StringBuilder(bytes.Count * 2);
            foreach (byte b in bytes)
            {
                hex.AppendFormat("{0:X2}", b);
            }

            return hex.ToString();
        }

        private static byte[] StringToByteArray(string hex)
        {
            // Odd-length text gets a leading zero so that digits pair from the right; e.g. "ABC"
            // becomes "0ABC" and yields {0x0A, 0xBC}.
            if (hex.Length % 2 == 1)
            {
                hex = '0' + hex;
            }

            int numberChars = hex.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return bytes;
        }

        public override string ToString()
        {
            // The comment input text serves as the display string.
            return NameInput;
        }
    }
}
