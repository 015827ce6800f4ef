/*
 * Edits the advanced part of an imported device: the PDI and physics strings on the device model,
 * the motion protocol, and the device's sync manager and FMMU lists. Each list is mirrored into a
 * collection of edit rows. The constructor fills these rows, and change handlers on the source
 * lists keep them in step. Add and remove calls change only the source lists and leave the rows to
 * those handlers. The sort methods work the other way, writing the row order back into indexes and
 * the device lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using ESIBase;
using KsLanguage;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class AdvancedSettingsVM : PropertyChangedBase
    {
        public MdpSettingsVM MdpSettingsVM { get; }
        public IIsDriveSetter IsDriveSetter { get; }
        readonly DeviceModel _deviceModel;
        readonly DeviceType _esiDevice;
        readonly ISmOwner _smOwner;

        public AdvancedSettingsVM(KSDeviceInfo device, IIsDriveSetter isDriveSetter, DeviceModel deviceModel,
            ISmOwner smOwner, DeviceType esiDevice, MdpSettingsVM mdpSettingsVM)
        {
            PdiTypes = DeviceModel.PdiLookUp.Values.ToSmartCollection();
            PhysicsTypes = new SmartCollection<string> {"YY", "YKY", "KK", ""};

            Sms = new SmartCollection<SmEditVM>();
            Fmmus = new SmartCollection<FmmuEditVM>();

            MdpSettingsVM = mdpSettingsVM;
            _smOwner = smOwner;
            IsDriveSetter = isDriveSetter;
            _deviceModel = deviceModel;
            _esiDevice = esiDevice;

            // Sets the initial selection before the write-back below is registered; once
            // registered, a change of SelectedMotionProtocol copies its enum value into
            // device.MotionProtocol.
            SetSelectedMotionProtocol(device.MotionProtocol);
            this.DoWhenPropertyChanged(() => {
                device.MotionProtocol = SelectedMotionProtocolValue;
            }, nameof(SelectedMotionProtocol));

            // Appends the device's current value when it is not among the offered choices, so the
            // selection binding can still show it, e.g. a physics string outside the fixed four.
            if (!PhysicsTypes.Contains(deviceModel.Physics))
                PhysicsTypes.Add(deviceModel.Physics);

            if (!PdiTypes.Contains(deviceModel.Pdi))
                PdiTypes.Add(deviceModel.Pdi);

            // Rows are created in ascending Index order, and each row is given the Sms collection
            // it belongs to.
            _smOwner.Sms.OrderBy(a => a.Index).Select(sm => new SmEditVM(sm, Sms)).ForEach(editVM => Sms.Add(editVM));
            _smOwner.Sms.ItemAddedRemoved += (s, e) => {
                foreach (var sm in e.NewItems)
                    Sms.Add(new SmEditVM(sm, Sms));

                var r = Sms.Where(sm => e.OldItems.Contains(sm.SmModel)).ToList();
                Sms.RemoveRange(r);
            };

            var i = 0;
            foreach (var fmmu in esiDevice.Fmmu.Get())
            {
                Fmmus.Add(new FmmuEditVM(i, fmmu, Fmmus));
                i++;
            }

            esiDevice.Fmmu.CollectionChanged += (s, e) =>
            {
                // A Move event listing the FMMU as both new and old would add a row for it and
                // then remove every row holding it. SortFmmusByEditVMs moves items, so skipping
                // Move keeps Fmmus intact and in the order it already has.
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
                    return;
                // NewItems and OldItems can be null depending on the action, so both are guarded;
                // a new row takes the FMMU's current position in the device list as its index.
                foreach (var fmmu in e.NewItems?.Cast<DeviceTypeFmmu>() ?? Enumerable.Empty<DeviceTypeFmmu>())
                    Fmmus.Add(new FmmuEditVM(_esiDevice.Fmmu.IndexOf(fmmu), fmmu, Fmmus));

                var r = Fmmus.Where(f => e.OldItems?.Contains(f.EsiFmmu) == true).ToList();
                Fmmus.RemoveRange(r);
            };
        }

        public string SelectedPdi
        {
            get { return _deviceModel.Pdi; }
            set
            {
                // Ordinal comparison, so a value differing only in case still counts as a change
                // and is written to the device model.
                if (string.Equals(SelectedPdi, value, StringComparison.Ordinal))
                    return;

                _deviceModel.Pdi = value;
                RaisePropertyChanged();
            }
        }

        public SmartCollection<string> PdiTypes { get; }
        public string SelectedPhysics
        {
            get { return _deviceModel.Physics; }
            set
            {
                if (string.Equals(SelectedPhysics, value, StringComparison.Ordinal))
                    return;

                _deviceModel.Physics = value;
                RaisePropertyChanged();
            }
        }

        public SmartCollection<string> PhysicsTypes { get; }
        BindingItem _selectedMotionProtocol;
        public BindingItem SelectedMotionProtocol
        {
            get { return _selectedMotionProtocol; }
            set
            {
                // The derived SelectedMotionProtocolValue is announced together with the
                // selection, because it is computed from it.
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedMotionProtocol, value))
                    return;

                _selectedMotionProtocol = value;

                RaisePropertyChanged(nameof(SelectedMotionProtocolValue));
                RaisePropertyChanged();
            }
        }

        public MotionProtocol SelectedMotionProtocolValue => (MotionProtocol) SelectedMotionProtocol.Value;

        public IEnumerable<BindingItem> MotionProtocols => Enum.GetValues(typeof(MotionProtocol))
                .OfType<MotionProtocol>()
                .Select(a => a.ToBindingItem());

        void SetSelectedMotionProtocol(MotionProtocol value)
        {
            // Throws InvalidOperationException when value matches no defined MotionProtocol
            // member, for example a number cast to the enum.
            SelectedMotionProtocol = MotionProtocols.First(a => (MotionProtocol) a.Value == value);
        }

        public SmartCollection<SmEditVM> Sms { get; }

        /// <summary>
        /// Copies each row's position into SmModel.Index, then moves each device sync manager to
        /// the position of its Index. Example: rows [B, A] over device list [A, B] give B.Index 0
        /// and A.Index 1; B moves from 1 to 0, and A then stays at 1.
        /// </summary>
        public void SortSmsByEditVMs()
        {
            foreach (SmEditVM sm in Sms)
                sm.SmModel.Index = Sms.IndexOf(sm);

            var index = 0;
            foreach (var sm in _smOwner.Sms.OrderBy(a => a.Index).Select(a => a.DeviceSm).ToList())
            {
                _esiDevice.Sm.Move(_esiDevice.Sm.IndexOf(sm), index);
                index++;
            }

            Messenger.Default.Send(new SmIndexesChangedMessage { SmOwner = _smOwner });
        }

        public void AddSm()
        {
            // A new sync manager starts as enabled Inputs. Its edit row appears through the
            // owner's ItemAddedRemoved handler, not here.
            _esiDevice.Sm.Add(new DeviceTypeSm { Sm = SmType.Inputs.ToString(), Enable = 1 });
        }

        RelayCommand<object> _removeSmCommand;
        public RelayCommand<object> RemoveSmCommand =>
            _removeSmCommand ?? (_removeSmCommand = new RelayCommand<object>(arg =>
            {
                // The sync manager is removed only after a Yes answer; the argument must be an
                // SmEditVM or the cast throws.
                if (System.Windows.MessageBox.Show(LAN.PDO_WILL_BE_UNASSIGNED_QUESTION, LAN.WARNING,
                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) ==
                    System.Windows.MessageBoxResult.Yes)
                {
                    _esiDevice.Sm.Remove(((SmEditVM) arg).SmModel.DeviceSm);
                }
            }));

        public SmartCollection<FmmuEditVM> Fmmus { get; }

        /// <summary>
        /// Follows the same two steps as for sync managers, but the index is stored on the row
        /// itself. Each Move raised here is ignored by the constructor's CollectionChanged handler.
        /// </summary>
        public void SortFmmusByEditVMs()
        {
            foreach (FmmuEditVM f in Fmmus)
                f.Index = Fmmus.IndexOf(f);

            var index = 0;
            foreach (var f in Fmmus.OrderBy(a => a.Index).Select(a => a.EsiFmmu).ToList())
            {
                _esiDevice.Fmmu.Move(_esiDevice.Fmmu.IndexOf(f), index);
                index++;
            }
        }

        public void AddFmmu()
        {
            // New FMMUs start as Inputs. The row is added by the Fmmu list's
            // ItemAddedRemoved handler.
            _esiDevice.Fmmu.Add(new DeviceTypeFmmu { Fmmu = FmmuType.Inputs.ToString() });
        }

        RelayCommand<object> _removeFmmuCommand;
        /// <summary>
        /// Removes without asking; the CollectionChanged handler on the device FMMU list then drops
        /// the matching row.
        /// </summary>
        public RelayCommand<object> RemoveFmmuCommand =>
            _removeFmmuCommand ?? (_removeFmmuCommand = new RelayCommand<object>(arg => { _esiDevice.Fmmu.Remove(((FmmuEditVM) arg).EsiFmmu); }));
    }
}
