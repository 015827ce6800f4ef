/*
 * Holds one choice among the Modbus blocks B0, B1, B3 and B4 for a selection view. The choice is
 * exposed both as a nullable SelectedBlock and as four radio-style booleans derived from it.
 * Changing SelectedBlock re-raises every boolean, so setting one flag true clears the others in
 * the bound view. CancelCommand empties the choice to null, which reads as all flags false.
 * SupportedTypes lists the supported IO types joined by " ," for display.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class BlockSelectionVM : PropertyChangedBase
    {
        public BlockSelectionVM(ModbusBlock initialBlock)
        {
            SelectedBlock = initialBlock;
        }

        public string SupportedTypes => string.Join(" ,", IEC_Type_Helper.GetSupportedIoType().Select(a => a.ToString()));

        private ModbusBlock? _selectedBlock;
        public ModbusBlock? SelectedBlock
        {
            get { return _selectedBlock; }
            set
            {
                // Nullable Equals treats null and null as equal, so setting the same block, or
                // null again, raises nothing.
                if (_selectedBlock.Equals(value))
                    return;

                _selectedBlock = value;

                RaisePropertyChanged(nameof(B0Selected));
                RaisePropertyChanged(nameof(B1Selected));
                RaisePropertyChanged(nameof(B3Selected));
                RaisePropertyChanged(nameof(B4Selected));
                RaisePropertyChanged(nameof(SelectedBlock));
            }
        }

        public bool B0Selected
        {
            get { return (SelectedBlock == ModbusBlock.B0); }
            set
            {
                if (B0Selected == value)
                    return;

                // Setting a flag false only re-notifies it and leaves SelectedBlock as it is; a
                // choice is cleared only by picking another block or by CancelCommand.
                if (value)
                    SelectedBlock = ModbusBlock.B0;
                RaisePropertyChanged(nameof(B0Selected));
            }
        }

        public bool B1Selected
        {
            get { return (SelectedBlock == ModbusBlock.B1); }
            set
            {
                if (B1Selected == value)
                    return;

                if (value)
                    SelectedBlock = ModbusBlock.B1;
                RaisePropertyChanged(nameof(B1Selected));
            }
        }

        public bool B3Selected
        {
            get { return (SelectedBlock == ModbusBlock.B3); }
            set
            {
                if (B3Selected == value)
                    return;

                if (value)
                    SelectedBlock = ModbusBlock.B3;
                RaisePropertyChanged(nameof(B3Selected));
            }
        }

        public bool B4Selected
        {
            get { return (SelectedBlock == ModbusBlock.B4); }
            set
            {
                if (B4Selected == value)
                    return;

                if (value)
                    SelectedBlock = ModbusBlock.B4;
                RaisePropertyChanged(nameof(B4Selected));
            }
        }


        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            // Created on first read and reused after that; running it sets SelectedBlock to null.
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => SelectedBlock = null)); }
        }
    }
}
