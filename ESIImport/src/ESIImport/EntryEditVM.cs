/*
 * Edits one applied PDO entry through text settings for name, object index, sub-index, bit length
 * and data type. Each setting is validated, and BindSetting gets a callback that writes the taken
 * value back into the model. A variable-mapping selection and a data-type selection are kept in
 * step with the model and the type text. Any change to the type text re-checks the bit length
 * against the fixed length of the named type. The editor sits in a shared list, which gives it a
 * position and is handed on to copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;

namespace ESIImport
{
    public class EntryEditVM : InputErrorRevertableVM, IMovableItems
    {
        /// <summary>
        /// This list is shared with the sibling editors. GetIndex and IsLastItem read positions
        /// from it.
        /// </summary>
        private readonly IList<EntryEditVM> _allEntries;
        /// <summary>
        /// Only mappings whose hard-coded Dir equals this direction are offered in
        /// VariableMappingValues.
        /// </summary>
        private readonly PdoDir _dir;

        public EntryEditVM(PdoDir dir, AppliedEntry entry, IList<EntryEditVM> allEntries)
        {
            this._dir        = dir;
            this.Model       = entry;
            this._allEntries = allEntries;

            // Single throws unless exactly one offered mapping equals Model.Entry, so the model's
            // entry must belong to this direction.
            this.SelectedVariableMapping =
                this.VariableMappingValues.Single(a => a.Value == this.Model.Entry);

            // Re-selects the mapping and refreshes VariableMapping when Model.Entry changes
            // elsewhere, such as in CopySettings, ResetByEntry or the selection setter.
            this.Model.DoWhenPropertyChanged(
                () =>
                {
                    this.SelectedVariableMapping =
                        this.VariableMappingValues.Single(a => a.Value == this.Model.Entry);

                    this.RaisePropertyChanged(nameof(this.VariableMapping));
                },
                nameof(AppliedEntry.Entry)
            );

            this.Name = Setting<KString>.CreateStringSetting(nameof(this.Name), input => RuleResultHelper.AssertStringLength(input, 1000));
            // The setting is seeded from the model before it is bound.
            this.Name.SetConfigAndInput(new KString { Value = entry.Name });


            this.BindSetting(this.Name, nameof(this.NameInput), newValue => entry.Name            = newValue.Value);
            // Index and sub-index text is checked as hexadecimal.
            this.ObjectIndex = Setting<uint>.CreateHexUintSetting(nameof(this.ObjectIndex), input => RuleResultHelper.AssertUintHex(input));
            this.ObjectIndex.SetConfigAndInput(entry.Index);
            this.BindSetting(this.ObjectIndex, nameof(this.ObjectIndexInput), newValue => entry.Index    = newValue);
            this.SubIndex = Setting<uint>.CreateHexUintSetting(nameof(this.SubIndex), input => RuleResultHelper.AssertUintHex(input));
            this.SubIndex.SetConfigAndInput(entry.SubIndex);
            this.BindSetting(this.SubIndex, nameof(this.SubIndexInput), newValue => entry.SubIndex   = newValue);
            this.BitLen = Setting<int>.CreateIntSetting(
                nameof(this.BitLen),
                input =>
                {
                    // Text that ToInt cannot read as a number fails here, before any type check.
                    if (input.ToInt() == null) return RuleResultHelper.AssertNotNull(input.ToInt());

                    // Reads the typed DataTypeInput rather than the taken DataType, so the check
                    // follows what is on screen. Names that are not recognized give Other.
                    var typeOption = GetTypeByName(this.DataTypeInput);

                    // A named type fixes the length. With "UINT" typed, any length other than
                    // UINT's attribute bit length gives an error that names the required length.
                    if (typeOption != PdoEntryTypeOption.Other)
                    {
                        var result = new RuleResult();
                        if (input.ToInt() != typeOption.GetBitLength())
                        {
                            result.AddError(string.Format("The bit length of {0} should be {1}", typeOption, typeOption.GetBitLength()));
                        }
                        return result;
                    }

                    // Only Other allows a free length, from 0 to 10000000 with both limits
                    // included.
                    return RuleResultHelper.AssertBetween_andNotNull(
                        input.ToInt(),
                        0,
                        10000000,
                        IncludeLimit.MinAndMax
                    );
                }
            );
            this.BitLen.SetConfigAndInput(this.Model.BitLen);
            // This writes through Model, while the other bindings write through entry, which is
            // the same object.
            this.BindSetting(this.BitLen, nameof(this.BitLenInput), newValue => this.Model.BitLen = newValue);
            // A length the type refused is taken once the type allows it (8 typed under UINT, then
            // USINT), with no new text: the entry follows the taken length too.
            this.BitLen.ConfigChanged += (s, e) => this.Model.BitLen = this.BitLen.ConfigValue;
            this.DataType = Setting<KString>.CreateStringSetting(nameof(this.DataType), input => RuleResultHelper.AssertStringLength(input, 100));
            this.DataType.SetConfigAndInput(new KString { Value = entry.DataType });
            this.BindSetting(this.DataType, nameof(this.DataTypeInput), newValue => entry.DataType = newValue.Value);
            // Retyping the data type re-runs the bit-length rule, so a length refused under the
            // old type can now be taken and a length taken under it can now fail.
            this.DoWhenPropertyChanged(() => this.BitLen.ValidateInputAndSetToConfig(), nameof(this.DataTypeInput));

            // Picks the matching type option from the starting text without rewriting that text.
            this.InitSelectedTypeByTypeText(this.DataTypeInput);
            // IndexSubIndex is built from the taken values, so it is refreshed only when one of
            // them changes.
            this.ObjectIndex.ConfigChanged += (s, e) => this.RaisePropertyChanged(nameof(this.IndexSubIndex));
            this.SubIndex.ConfigChanged += (s, e) => this.RaisePropertyChanged(nameof(this.IndexSubIndex));
            // Runs last, after every setting property has been assigned.
            Settings = TextSettingsOwnerHelper.GetSettings(this);
        }

        public AppliedEntry Model { get; }

        public string VariableMapping => this.Model.Entry.ToTranslation();

        /// <summary>
        /// Built fresh on each read, in enum order. Unsupported values show the NONE text but keep
        /// their value, so the model's entry can still be matched.
        /// </summary>
        public IEnumerable<BindingItem<KSSupportedEntry>> VariableMappingValues =>
            EnumHelper.GetEnumValues<KSSupportedEntry>()
                .Where(a => a.GetHardCodedInfo().Dir == this._dir)
                .OrderBy(a => a)
                .Select(
                    e =>
                        new BindingItem<KSSupportedEntry>(e.IsSupported() ? e.ToTranslation() : LAN.NONE, e, null)
                );

        private BindingItem<KSSupportedEntry> _selectedVariableMapping;

        public BindingItem<KSSupportedEntry> SelectedVariableMapping
        {
            get => this._selectedVariableMapping;
            set
            {
                if (Equals(this._selectedVariableMapping, value)) return;

                this._selectedVariableMapping = value;
                this.RaisePropertyChanged(nameof(this.SelectedVariableMapping));
                // Writing Model.Entry fires the model handler set up in the constructor, which
                // re-selects the mapping and raises VariableMapping.
                this.Model.Entry              = value.Value;
            }
        }

        /// <summary>
        /// The index is shown as its UI hex text. X2 pads the sub-index to two hex digits, so
        /// sub-index 1 shows as "01".
        /// </summary>
        public string IndexSubIndex => $"{this.ObjectIndex.ConfigValue.ToUiHexText()}:{this.SubIndex.ConfigValue:X2}";

        public string IndexSubIndexTooltip => LAN.INDEX_WITH_COLON + " " + this.ObjectIndex.ConfigValue.ToUiHexText() + Environment.NewLine +
               LAN.SUB_INDEX_WITH_COLON                            + " " + this.SubIndex.ConfigValue.ToUiHexText();

        public Setting<KString> Name { get; }

        private string _nameInput;

        public string NameInput
        {
            get => this._nameInput;
            set
            {
                if (string.Equals(this._nameInput, value, StringComparison.Ordinal)) return;
                this._nameInput = value;
                this.RaisePropertyChanged(nameof(this.NameInput));
            }
        }

        public Setting<uint> ObjectIndex { get; }

        private string _objectIndexInput;

        public string ObjectIndexInput
        {
            get => this._objectIndexInput;
            set
            {
                if (string.Equals(this._objectIndexInput, value, StringComparison.Ordinal)) return;
                this._objectIndexInput = value;
                this.RaisePropertyChanged(nameof(this.ObjectIndexInput));
            }
        }

        public Setting<uint> SubIndex { get; }

        private string _subIndexInput;

        public string SubIndexInput
        {
            get => this._subIndexInput;
            set
            {
                if (string.Equals(this._subIndexInput, value, StringComparison.Ordinal)) return;
                this._subIndexInput = value;
                this.RaisePropertyChanged(nameof(this.SubIndexInput));
            }
        }

        public Setting<int> BitLen { get; }

        private string _bitLenInput;

        public string BitLenInput
        {
            get => this._bitLenInput;
            set
            {
                if (string.Equals(this._bitLenInput, value, StringComparison.Ordinal)) return;
                this._bitLenInput = value;
                this.RaisePropertyChanged(nameof(this.BitLenInput));
            }
        }

        public Setting<KString> DataType { get; }

        private string _dataTypeInput;

        public string DataTypeInput
        {
            get => this._dataTypeInput;
            set
            {
                // Typing here does not move SelectedType. Only InitSelectedTypeByTypeText maps
                // text back to a selection.
                if (string.Equals(this._dataTypeInput, value, StringComparison.Ordinal)) return;
                this._dataTypeInput = value;
                this.RaisePropertyChanged(nameof(this.DataTypeInput));
            }
        }

        /// <summary>
        /// Built fresh on each read. Other shows the localized OTHER text, every other option shows
        /// its enum name, and each carries a tooltip.
        /// </summary>
        public IEnumerable<BindingItem<PdoEntryTypeOption>> TypeOptions =>
            EnumHelper.GetEnumValues<PdoEntryTypeOption>()
                .Select(
                    type => new BindingItem<PdoEntryTypeOption>(
                        type == PdoEntryTypeOption.Other
                            ? LAN.OTHER
                            : type.ToString(),
                        type,
                        GetTooltip(type)
                    )
                );

        private BindingItem<PdoEntryTypeOption> _selectedType;
        /// <summary>
        /// Cleared only while InitSelectedTypeByTypeText chooses a type from existing text, so that
        /// choosing does not replace the typed text.
        /// </summary>
        private bool _resetDataTypeInputWhenSelectedTypeChange = true;

        public BindingItem<PdoEntryTypeOption> SelectedType
        {
            get => this._selectedType;
            set
            {
                if (Equals(this._selectedType, value)) return;
                this._selectedType = value;
                this.RaisePropertyChanged(nameof(this.IsOtherDataType));
                this.RaisePropertyChanged(nameof(this.SelectedType));
                if (this._resetDataTypeInputWhenSelectedTypeChange)
                {
                    // Choosing a named type writes its name as the type text. Choosing Other
                    // clears the text so a custom type can be typed.
                    this.DataTypeInput = value.Value == PdoEntryTypeOption.Other
                        ? ""
                        : value.Value.ToString();
                }

                // Re-checks the bit length against the new type. This also covers choices that
                // leave DataTypeInput unchanged and so raise no text change.
                this.BitLen.ValidateInputAndSetToConfig();
            }
        }

        public bool IsOtherDataType => this.SelectedType.Value == PdoEntryTypeOption.Other;

        private static string GetTooltip(PdoEntryTypeOption value)
        {
            switch (value)
            {
                case PdoEntryTypeOption.REAL:   return LAN.SINGLE_TOOLTIP;
                case PdoEntryTypeOption.LREAL:  return LAN.DOUBLE_TOOLTIP;
                case PdoEntryTypeOption.BOOL:   return LAN.BOOL_TOOLTIP;
                case PdoEntryTypeOption.BIT:    return LAN.BIT_TOOLTIP;
                case PdoEntryTypeOption.BIT1:   return LAN.BIT1_TOOLTIP;
                case PdoEntryTypeOption.BIT8:   return LAN.BIT8_TOOLTIP;
                case PdoEntryTypeOption.BITARR8:   return LAN.BITARR8_TOOLTIP;
                case PdoEntryTypeOption.BITARR16:   return LAN.BITARR16_TOOLTIP;
                case PdoEntryTypeOption.BITARR32:   return LAN.BITARR32_TOOLTIP;
                case PdoEntryTypeOption.SINT:   return LAN.SBYTE_TOOLTIP;
                case PdoEntryTypeOption.INT:    return LAN.INT16_TOOLTIP;
                case PdoEntryTypeOption.INT24:    return LAN.INT24_TOOLTIP;
                case PdoEntryTypeOption.DINT:   return LAN.INT32_TOOLTIP;
                case PdoEntryTypeOption.LINT:   return LAN.INT64_TOOLTIP;
                case PdoEntryTypeOption.USINT:   return LAN.BYTE_TOOLTIP;
                case PdoEntryTypeOption.UINT:   return LAN.UINT16_TOOLTIP;
                case PdoEntryTypeOption.UINT24:   return LAN.UINT24_TOOLTIP;
                case PdoEntryTypeOption.UDINT:  return LAN.UINT32_TOOLTIP;
                case PdoEntryTypeOption.ULINT:  return LAN.UINT64_TOOLTIP;
                case PdoEntryTypeOption.Other: return LAN.OTHER;
                default:
                    // Values without a case go through the debugger helper and then fall back to
                    // their enum name.
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Gives -1 when this editor is not in the shared list.
        /// </summary>
        public int GetIndex() =>
            this._allEntries.IndexOf(this);

        /// <summary>
        /// When the editor is absent, GetIndex is -1, so this is true only for an empty list.
        /// </summary>
        public bool IsLastItem => this.GetIndex() + 1 == this._allEntries.Count;

        public override string ToString() =>
            this.NameInput;

        /// <summary>
        /// The copy wraps a copied model and shares the same direction and list, but it is not
        /// added to the list here.
        /// </summary>
        public EntryEditVM Copy() =>
            new EntryEditVM(this._dir, this.Model.Copy(), this._allEntries);

        /// <summary>
        /// Copies only the input texts and the mapping, so each value passes through its own
        /// setting. DataTypeInput is set before BitLenInput, so later bit-length checks see the
        /// copied type. Unlike ResetByEntry, SelectedType is not re-derived.
        /// </summary>
        public void CopySettings(EntryEditVM editVM)
        {
            this.NameInput          = editVM.NameInput;
            this.DataTypeInput      = editVM.DataTypeInput;
            this.ObjectIndexInput   = editVM.ObjectIndexInput;
            this.SubIndexInput      = editVM.SubIndexInput;
            this.BitLenInput        = editVM.BitLenInput;
            this.Model.Entry        = editVM.Model.Entry;
        }

        /// <summary>
        /// Loads a PDO entry as text: index and sub-index in UI hex, bit length in decimal. The
        /// type option is re-selected before the bit length is set, so the length is checked
        /// against the loaded type.
        /// </summary>
        public void ResetByEntry(PdoEntryVM entry)
        {
            this.NameInput        = entry.Name;
            this.DataTypeInput    = entry.DataType;
            this.InitSelectedTypeByTypeText(this.DataTypeInput);
            this.ObjectIndexInput = entry.Index.ToUiHexText();
            this.SubIndexInput    = entry.SubIndex.ToUiHexText();
            this.BitLenInput      = entry.BitLen.ToString();
            this.Model.Entry      = entry.Entry;
        }

        private void InitSelectedTypeByTypeText(string typeText)
        {
            // Text that does not parse, or that parses as Other, selects the Other option.
            BindingItem<PdoEntryTypeOption> GetSelectedType(string typeName)
            {
                var type = GetTypeByName(typeName);
                return this.TypeOptions.Single(a => a.Value == type);
            }

            // Stops the SelectedType setter from overwriting DataTypeInput, so a custom type name
            // survives when Other is selected.
            this._resetDataTypeInputWhenSelectedTypeChange = false;
            this.SelectedType                              = GetSelectedType(typeText);
            this._resetDataTypeInputWhenSelectedTypeChange = true;
        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive: "UINT" gives UINT, while "uint" or an empty string
        /// gives Other.
        /// </summary>
        private static PdoEntryTypeOption GetTypeByName(string typeName) =>
            Enum.TryParse<PdoEntryTypeOption>(typeName, out var type) && type != PdoEntryTypeOption.Other
                ? type
                : PdoEntryTypeOption.Other;
    }
}
