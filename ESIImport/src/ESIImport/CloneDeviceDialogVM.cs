/*
 * Backs a dialog for cloning a device description: it pre-fills four hex text fields (vendor,
 * product code, revision, serial) from the source device, attaches a hex-unsigned rule to each,
 * and exposes each parsed value alongside its text. ConfirmCloning then checks the parsed vendor,
 * product and revision against the owner's import list. It sets IsConfirmedToClone only when no
 * device matches those values and the vendor is already present.
 */
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class CloneDeviceDialogVM : ValidatableViewModelBase
    {
        private readonly IImportListOwner _importListOwner;
        private readonly DeviceType _device;

        public CloneDeviceDialogVM(
            IImportListOwner importListOwner,
            DeviceType device, 
            uint vendorId)
        {
            _importListOwner = importListOwner;
            _device = device;

            DeviceInfo = string.Format(LAN.CLONE_DEVICE, _device.Name, device.Type.RevisionNo);

            VendorInput = vendorId.ToUiHexText();            
            // Each field gets its own hex rule, keyed by the property name that its setter later
            // passes to ValidateCaller.
            Validator.AddRule(nameof(VendorInput), () => RuleResultHelper.AssertUintHex(VendorInput));
            ProductInput = device.Type.ProductCode.ToUiHexText();
            Validator.AddRule(nameof(ProductInput), () => RuleResultHelper.AssertUintHex(ProductInput));

            // The revision is proposed as one above the source's, so the untouched defaults differ
            // from the source device's own revision; e.g. revision 0x10 is offered as 0x11.
            RevisionInput = (device.Type.RevisionNo + 1).ToUiHexText();
            Validator.AddRule(nameof(RevisionInput), () => RuleResultHelper.AssertUintHex(RevisionInput));

            SerialInput = device.Type.SerialNo.ToUiHexText();
            Validator.AddRule(nameof(SerialInput), () => RuleResultHelper.AssertUintHex(SerialInput));
        }

        private string _vendorInput;
        public string VendorInput
        {
            get => _vendorInput;
            set
            {
                // Unchanged text returns early, so no notifications or validation run.
                if (string.Equals(_vendorInput, value))
                {
                    return;
                }

                _vendorInput = value;
                // The parsed value is derived from this text, so its change is announced too.
                RaisePropertyChanged(nameof(VendorInputVal));
                RaisePropertyChanged(nameof(VendorInput));
                Validator.ValidateCaller(nameof(VendorInput));
            }
        }

        /// <summary>
        /// Yields null when the text is not hex, and null makes every equality test in
        /// ConfirmCloning false.
        /// </summary>
        public uint? VendorInputVal => VendorInput.ToUintFromUiHex();

        private string _productInput;
        public string ProductInput
        {
            get => _productInput;
            set
            {
                if (string.Equals(_productInput, value))
                {
                    return;
                }

                _productInput = value;
                RaisePropertyChanged(nameof(ProductInputVal));
                RaisePropertyChanged(nameof(ProductInput));
                Validator.ValidateCaller(nameof(ProductInput));
            }
        }

        public uint? ProductInputVal => ProductInput.ToUintFromUiHex();

        private string _revisionInput;
        public string RevisionInput
        {
            get => _revisionInput;
            set
            {
                if (string.Equals(_revisionInput, value))
                {
                    return;
                }

                _revisionInput = value;
                RaisePropertyChanged(nameof(RevisionInputVal));
                RaisePropertyChanged(nameof(RevisionInput));
                Validator.ValidateCaller(nameof(RevisionInput));
            }
        }

        public uint? RevisionInputVal => RevisionInput.ToUintFromUiHex();

        private string _serialInput;
        public string SerialInput
        {
            get => _serialInput;
            set
            {
                if (string.Equals(_serialInput, value))
                {
                    return;
                }

                _serialInput = value;
                RaisePropertyChanged(nameof(SerialInputVal));
                RaisePropertyChanged(nameof(SerialInput));
                Validator.ValidateCaller(nameof(SerialInput));
            }
        }

        public uint? SerialInputVal => SerialInput.ToUintFromUiHex();

        public string DeviceInfo { get; }

        private bool _isConfirmedToClone;
        public bool IsConfirmedToClone
        {
            get => _isConfirmedToClone;
            private set
            {
                if (_isConfirmedToClone == value)
                {
                    return;
                }

                _isConfirmedToClone = value;
                RaisePropertyChanged(nameof(IsConfirmedToClone));
            }
        }

        public bool ConfirmCloning()
        {
            // A duplicate is any device whose product code and revision equal the entered ones,
            // inside an import entry whose vendor ID equals the entered vendor. Because the
            // entered values are nullable, unparsable input compares unequal and never counts as a
            // duplicate.
            var alreadyExists = _importListOwner.ImportList.Any(
                ecatInfo => ecatInfo.Devices.Any(
                    a => ecatInfo.Vendor.Id == VendorInputVal
                        && a.Type.ProductCode == ProductInputVal
                        && a.Type.RevisionNo == RevisionInputVal));
            if (alreadyExists)
            {
                System.Windows.MessageBox.Show(LAN.DEV_ALREADY_EXISTS);
                return false;
            }

            // Cloning is allowed only into a vendor already present in the import list, so a
            // vendor absent from every entry fails here even when the product is new. An
            // unparsable vendor also fails here, since null matches no ID.
            var vendorExists = _importListOwner.ImportList.
                FirstOrDefault(a => a.Vendor.Id == VendorInputVal) != null;
            if (!vendorExists)
            {
                System.Windows.MessageBox.Show($"Vendor ID {VendorInputVal} does not exist in the current database");
                return false;
            }

            // Reached only after both checks pass; nothing in this class resets the flag to false.
            IsConfirmedToClone = true;
            return true;
        }
    }
}
