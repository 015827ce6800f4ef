/*
 * Edits the modular device profile settings of one device. These cover whether it is modular,
 * which is stored in the shared SlotsModel, which profile type it uses, and its fixed-slot and
 * settings-override lists. The profile choice is a BindingItem from MdpProtocols. A
 * property-changed hook writes each new selection back to device.ModularDeviceProfileType. Turning
 * modular mode on or off resets the choice to Standard or None and refreshes the offered list,
 * which leaves out None while modular.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class MdpSettingsVM : PropertyChangedBase
    {
        private readonly SlotsModel _slotsModel;
        private BindingItem _selectedMdpProtocol;

        /// <summary>
        /// SetSelectedMdp runs before the hook is registered, so the initial selection is not
        /// written back to the device. The hook captures the device parameter, not the Device
        /// property set afterwards.
        /// </summary>
        public MdpSettingsVM(KSDeviceInfo device, SlotsModel slotsModel, IIsDriveInfo isDriveInfo)
        {
            IsDriveInfo = isDriveInfo;
            _slotsModel = slotsModel;
            // The device's stored type must appear in MdpProtocols. If the slots model is modular
            // while the device type is None, First in SetSelectedMdp throws.
            SetSelectedMdp(device.ModularDeviceProfileType);
            this.DoWhenPropertyChanged(
                () =>
                {
                    device.ModularDeviceProfileType = SelectedMdpProtocolValue;
                },
                nameof(SelectedMdpProtocol));
            Device = device;
        }

        public IIsDriveInfo IsDriveInfo { get; }

        public bool IsModularDeviceProfile
        {
            get
            {
                return _slotsModel.IsModularDeviceProfile;
            }
            set
            {
                // Only a real change resets the selection. The notifications below are raised
                // either way, so the protocol list rebinds.
                if (_slotsModel.IsModularDeviceProfile != value)
                {
                    _slotsModel.IsModularDeviceProfile = value;
                    // MdpProtocols already sees the new flag here, so Standard must be in the
                    // filtered list. Turning modular on replaces any chosen type with Standard;
                    // turning it off sets None, and the hook stores that on the device.
                    SetSelectedMdp(value ? ModularDeviceProfileType.Standard : ModularDeviceProfileType.None);
                }

                RaisePropertyChanged(nameof(MdpProtocols));
                RaisePropertyChanged(nameof(IsModularDeviceProfile));
            }
        }

        public BindingItem SelectedMdpProtocol
        {
            get { return _selectedMdpProtocol; }
            set
            {
                // Same item means no notification and no write-back through the hook.
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedMdpProtocol, value))
                {
                    return;
                }

                _selectedMdpProtocol = value;
                RaisePropertyChanged(nameof(SelectedMdpProtocolValue));
                RaisePropertyChanged(nameof(SelectedMdpProtocol));
            }
        }

        public ModularDeviceProfileType SelectedMdpProtocolValue
        {
            // Casts the selected item's Value back to the enum. It relies on a selection being
            // set, which the constructor always does.
            get { return (ModularDeviceProfileType) SelectedMdpProtocol.Value; }
        }

        public IEnumerable<BindingItem> MdpProtocols
        {
            get
            {
                // Builds a new sequence on each read in enum declaration order. Items are compared
                // through their Value, not by reference.
                var protocols = Enum.GetValues(typeof (ModularDeviceProfileType))
                    .OfType<ModularDeviceProfileType>();
                if (!IsModularDeviceProfile)
                {
                    return protocols.Select(a => a.ToBindingItem());
                }

                return from p in protocols
                    where p != ModularDeviceProfileType.None
                        select p.ToBindingItem();
            }
        }

        public KSDeviceInfo Device { get; }

        private void SetSelectedMdp(ModularDeviceProfileType value)
        {
            // First throws when no offered item has this value, for example None while modular.
            SelectedMdpProtocol = MdpProtocols.First(a => (ModularDeviceProfileType) a.Value == value);
        }

        public void AddFixedSlot(uint slot, uint moduleIdent)
        {
            // Keeps FixedSlots ordered by SlotId by inserting before the first larger id. With ids
            // 1 and 5, adding 3 gives 1, 3, 5, and adding 9 appends. An equal id lands after the
            // existing one, since duplicates are not rejected here.
            var slots = Device.MdpSettings.FixedSlots;
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].SlotId > slot)
                {
                    slots.Insert(
                        i,
                        new FixedSlot()
                        {
                            SlotId = slot,
                            ModuleIdent = moduleIdent
                        });
                    return;
                }
            }

            slots.Add(
                new FixedSlot()
                {
                    SlotId = slot,
                    ModuleIdent = moduleIdent
                });
        }

        public void AddSettingsOverride(uint targetModuleIdent, uint settingsModuleIdent)
        {
            // Appended at the end with no ordering or duplicate check.
            Device.MdpSettings.ModuleSettingsOverrides.Add(
                new ModuleSettingsOverride()
                {
                    TargetModuleIdent = targetModuleIdent,
                    SettingsModuleIdent = settingsModuleIdent
                });
        }

        private RelayCommand<FixedSlot> _removefixedSlotCommand;

        public RelayCommand<FixedSlot> RemoveFixedSlotCommand
        {
            get
            {
                // Created on first read and cached, so bindings always get the same command
                // instance.
                return _removefixedSlotCommand
                    ?? (_removefixedSlotCommand = new RelayCommand<FixedSlot>(
                    slot =>
                    {
                        // Removes the row object passed as the command parameter.
                        Device.MdpSettings.FixedSlots.Remove(slot);
                    }));
            }
        }

        private RelayCommand<ModuleSettingsOverride> _removeOverrideCommand;

        public RelayCommand<ModuleSettingsOverride> RemoveOverrideCommand
        {
            get
            {
                return _removeOverrideCommand
                    ?? (_removeOverrideCommand = new RelayCommand<ModuleSettingsOverride>(
                                                  moduleOverride =>
                                                  {
                                                      // Removes the override row passed as the command
                                                      // parameter.
                                                      Device.MdpSettings.ModuleSettingsOverrides.Remove(moduleOverride);
                                                  }));
            }
        }
    }
}
