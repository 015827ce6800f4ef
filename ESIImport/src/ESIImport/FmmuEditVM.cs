/*
 * Wraps one ESI DeviceTypeFmmu entry for editing. The constructor picks the BindingItem that
 * matches the entry's FmmuType, or the first enum value when the entry has none. It then
 * subscribes so that each later change of SelectedFmmuType writes the enum name into fmmu.Fmmu.
 * Every item shares the list of all items, so it can tell whether its Index is the last one. The
 * extension class turns FmmuType values into the translated choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;
using Action = System.Action;
using System.Collections.Concurrent;

namespace ESIImport
{
    public class FmmuEditVM : ValidatableViewModelBase, IMovableItems
    {
        /// <summary>
        /// Only its Count is read, to decide IsLastItem.
        /// </summary>
        private readonly SmartCollection<FmmuEditVM> _allFmmus;


        public FmmuEditVM(int index, DeviceTypeFmmu fmmu, SmartCollection<FmmuEditVM> allFmmus)
        {
            Index = index;
            _allFmmus = allFmmus;
            EsiFmmu = fmmu;

            // A missing type throws in debug or unit-test runs; otherwise the first enum value is
            // used.
            if (!fmmu.FmmuType.HasValue)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                SelectedFmmuType = FmmuTypes.First();
            }
            else
            {
                // First finds a match because ToBindingItem below stores the enum value itself as
                // Value.
                SelectedFmmuType = FmmuTypes.First(a => (FmmuType) a.Value == fmmu.FmmuType.GetValueOrDefault() && fmmu.FmmuType != null);
            }

            //update esi file on change
            // ReSharper disable once ExplicitCallerInfoArgument
            this.DoWhenPropertyChanged(() => fmmu.Fmmu = SelectedFmmuTypeValue.ToString(), nameof(SelectedFmmuType));
        }

        //-------------------------------------------------------------------------------------
        // PROPERTIES
        public int Index { get => _index; set { if (_index == value) return; _index = value; RaisePropertyChanged(nameof(IsLastItem)); RaisePropertyChanged(nameof(Index)); } }
        public DeviceTypeFmmu EsiFmmu { get; }
        public BindingItem SelectedFmmuType
        {
            get => _selectedFmmuType;
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedFmmuType, value)) return;
                _selectedFmmuType = value;
                RaisePropertyChanged(nameof(SelectedFmmuTypeValue));
                RaisePropertyChanged(nameof(SelectedFmmuType));
            }
        }

        public FmmuType SelectedFmmuTypeValue => (FmmuType) SelectedFmmuType.Value;

        /// <summary>
        /// Builds fresh BindingItem instances on every read, in enum declaration order, so the
        /// fallback above picks the first declared FmmuType.
        /// </summary>
        public IEnumerable<BindingItem> FmmuTypes => Enum.GetValues(typeof(FmmuType)).OfType<FmmuType>().Select(a => a.ToBindingItem());

        //-------------------------------------------------------------------------------------
        // METHODS
        public int GetIndex()
        {
            return Index;
        }

        /// <summary>
        /// With three items indexed 0 to 2, only Index 2 gives 2 + 1 == 3. The Index setter raises
        /// IsLastItem too, because this value depends on it.
        /// </summary>
        public bool IsLastItem => GetIndex() + 1 == _allFmmus.Count;
        private BindingItem _selectedFmmuType;
        private int _index;
    }

    public static class FmTypeExtensions
    {
        public static string ToTranslation(this FmmuType value)
        {
            switch (value)
            {
                case FmmuType.Inputs:
                    return LAN.ESI_INPUTS;
                case FmmuType.Outputs:
                    return LAN.ESI_OUTPUTS;
                case FmmuType.MBoxState:
                    return LAN.ESI_MAILBOX_INPUT_STATUS;
                default:
                    // Unknown values throw in debug or unit-test runs; otherwise the enum name
                    // becomes the text.
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static BindingItem ToBindingItem(this FmmuType value)
        {
            return new BindingItem
                   {
                           Text = value.ToTranslation(),
                           Value = value,
                           ToolTip = value.ToTranslation()
                   };
        }
    }
}
