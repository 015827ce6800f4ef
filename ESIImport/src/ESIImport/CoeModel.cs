/*
 * Presents a device description's CoE mailbox settings as bindable properties and keeps the
 * process data configuration type consistent with them. The CoE, complete access and SDO info
 * flags have no fields of their own: they are read from and written to _device.Mailbox.CoE, and
 * enabling one of them creates that object, while disabling CoE removes it. The PDO assignment and
 * configuration flags are held in fields. A PropertyChanged handler copies them to the device and
 * revalidates SelectedPdoConfigType, which lives in the shared KSProcessData. Turning CoE off
 * clears both PDO flags while _isUpdatingFromCoE is set, and a drive flag change on _isDriveInfo
 * also revalidates the type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class CoeModel : PropertyChangedBase, ICoeModel
    {
        private readonly IIsDriveInfo _isDriveInfo;
        private readonly DeviceType _device;
        private readonly KSProcessData _processData;

        public CoeModel(DeviceType device, KSProcessData processData, IIsDriveInfo isDriveInfo)
        {
            _device = device;
            _processData = processData;
            _isDriveInfo = isDriveInfo;

            // Set before any handler is subscribed, so these initial values cause no writeback to
            // the device.
            IsPdoAssignmentSupported = device.Mailbox?.CoE?.PdoAssign == true;
            IsPdoConfigurationSupported = device.Mailbox?.CoE?.PdoConfig == true;

            PropertyChanged += (s, e) =>
            {
                // Set while the IsCoeSupported reaction clears both PDO flags one after the other.
                // Without this check the writeback would run with one flag cleared and the other
                // not, just after CoE was removed; the reaction runs the writeback once itself
                // instead.
                if (_isUpdatingFromCoE)
                {
                    return;
                }

                switch (e.PropertyName)
                {
                    case nameof(IsPdoAssignmentSupported):
                    case nameof(IsPdoConfigurationSupported):
                        UpdateWhenSupportStatusChanged();
                        break;
                }
            };

            // When CoE is removed, Mailbox.CoE is already null, so the writeback finds both flags
            // false and no CoE object and changes nothing on the device. The call still
            // revalidates the selected type.
            this.DoWhenPropertyChanged(() =>
                {
                    _isUpdatingFromCoE = true;
                    if (!IsCoeSupported)
                    {
                        IsPdoAssignmentSupported = false;
                        IsPdoConfigurationSupported = false;
                        UpdateWhenSupportStatusChanged();
                    }

                    _isUpdatingFromCoE = false;
                }, nameof(IsCoeSupported));

            // Whether the device is a drive is an input to the valid config types, so a change
            // there can reset SelectedPdoConfigType.
            _isDriveInfo.DoWhenPropertyChanged(UpdatePdoConfigTypeValues, nameof(_isDriveInfo.IsDrive));
        }

        private bool _isUpdatingFromCoE;

        /// <summary>
        /// The device flags are written first, so the config type check that follows sees the state
        /// the device now holds.
        /// </summary>
        private void UpdateWhenSupportStatusChanged()
        {
            UpdatePdoAssignAndPdoConfig();
            UpdatePdoConfigTypeValues();
        }

        public bool IsCoeSupported
        {
            // There is no backing field: CoE counts as supported when the device has a CoE object.
            get { return _device?.Mailbox?.CoE != null; }
            set
            {
                // Disabling CoE while init commands exist needs confirmation. On Cancel the setter
                // returns before changing anything or raising any notification; on OK all of
                // DefaultAndUserInitCmds is cleared.
                if (!value && _device.KS.DefaultAndUserInitCmds.Any())
                {
                    var hasConfirmed = MessageBox.Show(LAN.REMOVE_INIT_CMDS_WARNING, LAN.WARNING, MessageBoxButton.OKCancel);
                    if (hasConfirmed == MessageBoxResult.Cancel)
                    {
                        return;
                    }

                    _device.KS.DefaultAndUserInitCmds.Clear();
                }

                if (value)
                {
                    // Existing Mailbox and CoE objects are kept, so enabling CoE again leaves
                    // their flags intact.
                    _device.Mailbox = _device.Mailbox ?? new DeviceTypeMailbox();
                    _device.Mailbox.CoE = _device.Mailbox.CoE ?? new CoE();
                }
                else if(_device.Mailbox?.CoE != null)
                {
                    // Dropping the CoE object clears complete access, SDO info and both PDO flags
                    // at once, which is why the dependent properties are raised below.
                    _device.Mailbox.CoE = null;
                }

                RaisePropertyChanged(nameof(IsCoeSupported));
                RaisePropertyChanged(nameof(IsCoeCompleteAccessSupported));
                RaisePropertyChanged(nameof(IsCoeSdoInfoSupported));
            }
        }

        public bool IsCoeCompleteAccessSupported
        {
            get { return _device?.Mailbox?.CoE?.CompleteAccess == true; }
            set
            {
                if (IsCoeCompleteAccessSupported == value)
                {
                    return;
                }

                if (value)
                {
                    // The flag lives on the CoE object, so CoE is turned on first. That path shows
                    // no dialog, because the dialog only guards disabling, and afterwards
                    // Mailbox.CoE is non-null for the write below.
                    if (!IsCoeSupported)
                    {
                        IsCoeSupported = true;
                    }

                    _device.Mailbox.CoE.CompleteAccess = true;
                }
                else
                {
                    if (_device?.Mailbox?.CoE?.CompleteAccess == true)
                    {
                        _device.Mailbox.CoE.CompleteAccess = false;
                    }
                }

                // All three are raised because CoE support may have changed along with this flag.
                RaisePropertyChanged(nameof(IsCoeSupported));
                RaisePropertyChanged(nameof(IsCoeSdoInfoSupported));
                RaisePropertyChanged(nameof(IsCoeCompleteAccessSupported));
            }
        }

        public bool IsCoeSdoInfoSupported
        {
            get { return _device?.Mailbox?.CoE?.SdoInfo == true; }
            set
            {
                if (IsCoeSdoInfoSupported == value)
                {
                    return;
                }

                // Same pattern as complete access: enabling may first create the CoE object
                // through IsCoeSupported.
                if (value)
                {
                    if (!IsCoeSupported)
                    {
                        IsCoeSupported = true;
                    }

                    _device.Mailbox.CoE.SdoInfo = true;
                }
                else
                {
                    if (_device?.Mailbox?.CoE?.SdoInfo == true)
                    {
                        _device.Mailbox.CoE.SdoInfo = false;
                    }
                }

                RaisePropertyChanged(nameof(IsCoeSupported));
                RaisePropertyChanged(nameof(IsCoeCompleteAccessSupported));
                RaisePropertyChanged(nameof(IsCoeSdoInfoSupported));
            }
        }

        public bool IsPdoAssignmentSupported
        {
            get => _isPdoAssignmentSupported;
            set
            {
                if (_isPdoAssignmentSupported == value)
                {
                    return;
                }

                _isPdoAssignmentSupported = value;
                // AvailablePdoConfigTypes is computed from this flag. The notification under this
                // property's own name is the one that triggers the constructor's writeback
                // handler.
                RaisePropertyChanged(nameof(AvailablePdoConfigTypes));
                RaisePropertyChanged(nameof(IsPdoAssignmentSupported));
            }
        }

        public bool IsPdoConfigurationSupported
        {
            get => _isPdoConfigurationSupported;
            set
            {
                if (_isPdoConfigurationSupported == value)
                {
                    return;
                }

                _isPdoConfigurationSupported = value;
                RaisePropertyChanged(nameof(AvailablePdoConfigTypes));
                // Also raised because IsPdoEntriesSelectionByUserAllowed depends on this flag.
                RaisePropertyChanged(nameof(IsPdoEntriesSelectionByUserAllowed));
                RaisePropertyChanged(nameof(IsPdoConfigurationSupported));
            }
        }

        private bool _isPdoAssignmentSupported;
        private bool _isPdoConfigurationSupported;


        /// <summary>
        /// Recomputed on every read from both PDO flags and the drive flag; nothing is cached.
        /// </summary>
        public IEnumerable<PdoConfigType> AvailablePdoConfigTypes => 
            KSProcessData.GetSupportedPdoConfigTypes(IsPdoAssignmentSupported, IsPdoConfigurationSupported, _isDriveInfo.IsDrive);

        public PdoConfigType SelectedPdoConfigType
        {
            // Stored in the shared KSProcessData, so other holders of the same object see the
            // selection.
            get => _processData.Type;
            set
            {
                if (SelectedPdoConfigType == value)
                {
                    return;
                }

                _processData.Type = value;
                RaisePropertyChanged(nameof(IsPdoEntriesSelectionByUserAllowed));
                RaisePropertyChanged(nameof(SelectedPdoConfigType));
            }
        }

        /// <summary>
        /// True only when PDO configuration is supported and the API type is selected.
        /// </summary>
        public bool IsPdoEntriesSelectionByUserAllowed => IsPdoConfigurationSupported
                                                          && SelectedPdoConfigType ==
                                                          PdoConfigType.API;
        


        private void UpdatePdoAssignAndPdoConfig()
        {
            // Example: configuration on and assignment off prepares the CoE object through
            // Utils.CreateMailboxCoeIfNull, then writes PdoConfig true and PdoAssign false.
            if (IsPdoConfigurationSupported || IsPdoAssignmentSupported)
            {
                Utils.CreateMailboxCoeIfNull(_device);
                _device.Mailbox.CoE.PdoConfig = IsPdoConfigurationSupported;
                _device.Mailbox.CoE.PdoAssign = IsPdoAssignmentSupported;
            }
            else if(_device.Mailbox?.CoE != null)
            {
                // With both off, the flags are cleared on an existing CoE object, but no object is
                // created or removed.
                _device.Mailbox.CoE.PdoConfig = false;
                _device.Mailbox.CoE.PdoAssign = false;
            }
        }

        private void UpdatePdoConfigTypeValues()
        {
            bool IsValid(PdoConfigType configType)
            {
                return KSProcessData.IsValidType(configType, IsPdoAssignmentSupported, IsPdoConfigurationSupported, _isDriveInfo.IsDrive);
            }

            // Raised before the check, so the list of choices refreshes even when the selection
            // stays.
            RaisePropertyChanged(nameof(AvailablePdoConfigTypes));

            // A selection that is no longer allowed falls back to Default, which is always allowed.
            if (!IsValid(SelectedPdoConfigType))
            {
                // Goes through the setter, so _processData.Type is written and the dependent
                // properties are notified.
                SelectedPdoConfigType = PdoConfigType.Default;
            }
        }
    }
}
