/*
 * Offers supported IO type names, optionally limited by bit size, and holds the chosen name with
 * change notification for the type selector dialog.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning.RennoTo
{
    public class IoVarTypeSelectorVM : ValidatableViewModel
    {
        public IoVarTypeSelectorVM(int? acceptableTypeBitSizeLimit)
        {
            _acceptableTypeSizeLimit = acceptableTypeBitSizeLimit;
            // First() throws if no supported type fits the limit. Otherwise the first allowed type
            // is preselected.
            SelectedType = this.AvailableTypes.First();
        }

        public IEnumerable<string> AvailableTypes
        {
            get
            {
                // The list is rebuilt on every read. With a limit of 8, any type whose GetBitSize
                // exceeds 8 is dropped, and a null limit keeps every supported type.
                return IEC_Type_Helper.GetSupportedIoType()
                    .Where(a =>
                    {
                        if (!_acceptableTypeSizeLimit.HasValue)
                        {
                            return true;
                        }

                        return a.GetBitSize() <= _acceptableTypeSizeLimit;
                    })
                    .Select(a => a.ToString());
            }
        }

        private string _selectedType;

        public string SelectedType
        {
            get { return _selectedType; }
            set
            {
                // Assigning the same string, or null over null, raises no PropertyChanged event.
                if (string.Equals(_selectedType, value))
                {
                    return;
                }

                _selectedType = value;
                RaisePropertyChanged(nameof(SelectedType));
            }
        }

        private readonly int? _acceptableTypeSizeLimit;
    }
}
