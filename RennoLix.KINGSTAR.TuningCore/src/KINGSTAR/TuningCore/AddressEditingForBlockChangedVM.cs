/*
 * View model for choosing a new Modbus address after the current one is found occupied in a block.
 * The user edits the text property AddressInput, and one validation rule checks it: first that it
 * is a number in the Modbus address range, then that the space validator has no error for the
 * block and bit size. Only input that passes the rule is copied into Address, so Address holds the
 * last accepted value. It stays null until some input passes, and the cancel command sets it back
 * to null.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AddressEditingForBlockChangedVM : ValidatableViewModel
    {
        private readonly ModbusBlock _block;
        private readonly IModbusSpaceValidator _spaceValidator;

        public AddressEditingForBlockChangedVM(ModbusBlock block, int currentAddress, int variableBitSize, IModbusSpaceValidator spaceValidator)
        {
            _block = block;

            // Only the space validator is null-checked; a null block is not rejected here.
            _spaceValidator = spaceValidator ?? throw new ArgumentNullException();


            // The range check returns early on failure, so the space validator is never called
            // with a null or out-of-range address. Any non-empty string it returns is added as an
            // error.
            Validator.AddRule(nameof(AddressInput),
               () =>
               {
                   var result = RuleResultHelper.AssertBetween_andNotNull(AddressInputVal, ModbusSlaveVar.MODBUS_ADDRESS_MIN, ModbusSlaveVar.MODBUS_ADDRESS_MAX);
                   if (result.HasError())
                       return result;

                   var error = _spaceValidator.Validate(_block, AddressInputVal.Value, variableBitSize);
                   if (!string.IsNullOrEmpty(error))
                   {
                       result.AddError(error);
                   }
                   return result;
               });

            // Set once the rule is in place, so an occupied starting address does not become the
            // Address.
            AddressInput = currentAddress.ToString();

            Validator.Validate(nameof(AddressInput));
        }

        public string Message
        {
            // The block is cast to int and formatted into the localized occupied-address text.
            get { return string.Format(LAN.CURRENT_ADDRESS_OCCUPIED, (int)_block); }
        }



        private int? _addressValue;
        /// <summary>
        /// 仅内部使用，不进行验证
        /// </summary>
        public int? Address
        {
            get { return _addressValue; }
            set
            {
                // Skipping equal values avoids raising a change notice when nothing changed.
                if (_addressValue == value)
                    return;
                _addressValue = value;
                RaisePropertyChanged(nameof(Address));
            }
        }

        private string _address;

        public string AddressInput
        {
            get { return _address; }
            set
            {
                if(string.Equals(_address, value))
                    return;

                _address = value;
                // AddressInputVal is computed from the text, so its change is raised together with
                // AddressInput.
                RaisePropertyChanged(nameof(AddressInputVal)); 
                RaisePropertyChanged(nameof(AddressInput)); 

                // Invalid input leaves Address at its previous value.
                if (Validator.ValidateCaller(nameof(AddressInput)).IsValid)
                {
                    Address = AddressInputVal;
                }

            }
        }


        public int? AddressInputVal
        {
            get { return AddressInput.ToInt(); }
           
        }



        private RelayCommand _cancelCommand;

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand(
                    () =>
                    {
                        // Setting Address to null lets whoever reads Address after the dialog tell
                        // a cancel from a chosen address.
                        Address = null;
                    }));
            }
        }
    }
}
