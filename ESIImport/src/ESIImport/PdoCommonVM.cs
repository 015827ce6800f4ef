/*
 * Keeps the PDO configuration type chosen in the UI and the one held by the CoE model in step, and
 * exposes the choices and their translated descriptions. PdoConfigTypeValues turns the model's
 * available types into binding items through ToBindingItem. A selection made in the UI is written
 * to the model. A change made in the model is checked against the available types and selected
 * again in the UI. The three support flags are mirrored from the model by the sync helpers, and
 * PdoConfigTypeExtensions supplies the display text for each type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using PropertyChanged;

namespace ESIImport
{
    [AddINotifyPropertyChangedInterface]
    public class PdoCommonVM : ValidatableViewModelBase
    {
        readonly ICoeModel _coeModel;

        /// <summary>
        /// True if PDO assignment and configuration related options should be enabled.
        /// </summary>
        public bool IsPdoAssignmentSupported { get; set; }

        /// <summary>
        /// True if PDO configuration related options should be enabled.
        /// </summary>
        public bool IsPdoConfigurationSupported { get; set; }

        /// <summary>
        /// The recommendation of using CoE based among others. 
        /// </summary>
        public bool IsCoeSupported { get; private set; }

        /// <summary>
        /// Each enumeration projects the model's current list again, so it builds new BindingItem
        /// objects every time it is read.
        /// </summary>
        public IEnumerable<BindingItem> PdoConfigTypeValues =>
            _coeModel.AvailablePdoConfigTypes.Select(a => a.ToBindingItem());

        /// <summary>
        /// PdoConfigType supported by the device.
        /// </summary>
        PdoConfigType[] AvailablePdoConfigTypes =>
            PdoConfigTypeValues.Select(a => (PdoConfigType)a.Value).ToArray();

        /// <summary>
        /// Stays null until the constructor's first UpdateSelectedPdoConfigType call assigns it.
        /// </summary>
        BindingItem _selectedPdoConfigType;
        public BindingItem SelectedPdoConfigType
        {
            get => _selectedPdoConfigType;
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedPdoConfigType, value))
                    return;

                // SelectedPdoConfigTypeValue and PdoConfigTypeDescription are derived from this
                // field, so they are notified as well.
                _selectedPdoConfigType = value;
                RaisePropertyChanged(nameof(SelectedPdoConfigTypeValue));
                RaisePropertyChanged(nameof(PdoConfigTypeDescription));
                RaisePropertyChanged(nameof(SelectedPdoConfigType));
            }
        }

        /// <summary>
        /// The current PdoConfigType selected by the user.
        /// </summary>
        public PdoConfigType SelectedPdoConfigTypeValue => (PdoConfigType)SelectedPdoConfigType.Value;

        /// <summary>
        /// If the model holds API while only Default and Manual are available, this throws with the
        /// message "\"API\" PDO configuration type is not supported. Supported PdoConfigTypes are
        /// \"Default,Manual\"". Single then finds exactly one matching item, and the setter's
        /// equality check decides whether any notifications follow.
        /// </summary>
        public void UpdateSelectedPdoConfigType()
        {
            // Make sure the current type is supported.
            if (!AvailablePdoConfigTypes.Contains(_coeModel.SelectedPdoConfigType))
                throw new Exception($"\"{_coeModel.SelectedPdoConfigType}\" PDO configuration type is not supported. " +
                                    $"Supported PdoConfigTypes are \"{string.Join(",", AvailablePdoConfigTypes)}\"");

            // Force change UI.
            SelectedPdoConfigType = PdoConfigTypeValues.Single(a => (PdoConfigType)a.Value == _coeModel.SelectedPdoConfigType);
        }

        public PdoCommonVM(ICoeModel coeModel)
        {
            _coeModel = coeModel;
            // This handler is registered before the initial UpdateSelectedPdoConfigType call, so
            // that first selection is also pushed back to the model. A model change and the UI
            // selection then meet in the setter's equality guard.
            this.DoWhenPropertyChanged(
                () => _coeModel.SelectedPdoConfigType = SelectedPdoConfigTypeValue,
                nameof(SelectedPdoConfigType));

            // Reflect external changes to GUI.
            UpdateSelectedPdoConfigType();
            coeModel.DoWhenPropertyChanged(() => UpdateSelectedPdoConfigType(),
                nameof(_coeModel.SelectedPdoConfigType));

            // When supported PdoConfigTypes were changed (like after loading a new ESI file), the related lists should be updated accordingly.
            coeModel.DoWhenPropertyChanged(
                () => RaisePropertyChanged(nameof(PdoConfigTypeValues)),
                nameof(coeModel.AvailablePdoConfigTypes));

            // The following are all synchronized directly without calculation, thus they should be able to use sync or two-way-sync
            this.SyncFromSource(nameof(IsCoeSupported), coeModel, nameof(IsCoeSupported));
            // IsCoeSupported has a private setter and is only mirrored from the model. These two
            // flags have public setters and use Sync instead.
            this.Sync(nameof(IsPdoAssignmentSupported), coeModel, nameof(IsPdoAssignmentSupported));
            this.Sync(nameof(IsPdoConfigurationSupported), coeModel, nameof(IsPdoConfigurationSupported));
        }

        public string PdoConfigTypeDescription
        {
            get
            {
                // This reads SelectedPdoConfigType.Value directly, so it depends on a selection
                // already existing, which the constructor sets up or else throws.
                switch (SelectedPdoConfigTypeValue)
                {
                    case PdoConfigType.AccessMode:
                        return KsLanguage.LAN.ACCESS_MODE_PDO_TYPE_DESC;
                    case PdoConfigType.API:
                        return KsLanguage.LAN.ETHERCAT_API_PDO_TYPE_DESC;
                    case PdoConfigType.Default:
                        return KsLanguage.LAN.DEFAULT_PDO_TYPE_DESC;
                    case PdoConfigType.Manual:
                        return KsLanguage.LAN.MANUAL_PDO_TYPE_DESC;
                    default:
                        // For an unlisted type, debug and unit-test runs are expected to fail
                        // here, and any other run falls back to an empty description.
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        return "";
                }
            }
        }
    }

    public static class PdoConfigTypeExtensions
    {
        /// <summary>
        /// Text is the localized name and Value is the enum itself, which AvailablePdoConfigTypes
        /// and SelectedPdoConfigTypeValue cast back.
        /// </summary>
        public static BindingItem ToBindingItem(this PdoConfigType value)
        {
            return new BindingItem
            {
                Text = value.ToTranslation(),
                Value = value,
            };
        }

        public static string ToTranslation(this PdoConfigType value)
        {
            string translation;
            switch (value)
            {
                case PdoConfigType.Default:
                    translation = KsLanguage.LAN.PDO_TYPE_DEFAULT;
                    break;
                case PdoConfigType.Manual:
                    translation = KsLanguage.LAN.PDO_TYPE_MANUAL;
                    break;
                case PdoConfigType.API:
                    translation = KsLanguage.LAN.PDO_TYPE_API;
                    break;
                case PdoConfigType.AccessMode:
                    translation = KsLanguage.LAN.PDO_TYPE_ACCESS_MODE;
                    break;
                default:
                    // An unlisted value falls back to its enum name from ToString, so the UI still
                    // shows something.
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    translation = value.ToString();
                    break;
            }

            return translation;
        }
    }
}
