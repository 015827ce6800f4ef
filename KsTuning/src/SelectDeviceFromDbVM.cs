/*
 * Backs a picker that lets the user choose an EtherCAT device revision or module from the loaded
 * ESI data and add it offline as either axes or an IO, depending on the mode chosen at
 * construction. The constructor builds a vendor → category → device/revision or module tree into
 * Vendors. Setting SelectedItem re-raises every derived property. A PropertyChanged handler then
 * turns the new selection into a Candidate, proposes a valid CustomNameInput and refills AxisNames
 * before validation runs. OkCommand adds the offline items from that state and clears the
 * selection, while SearchInput rebuilds and prunes the tree on each change.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace KsTuning
{
    public class SelectDeviceFromDbVM : ValidatableViewModel
    {
        /// <summary>
        /// Fixed at construction: true lists only drives and adds axes, false lists non-drives plus
        /// modules and adds an IO.
        /// </summary>
        private readonly bool _forAxis;
        private readonly IVariableNameValidator _varNameValidator;
        private readonly IModulesAdder _modulesAdder;
        private readonly IESIData _esiData;
        private readonly IGlobalVariableNameChecker _nameChecker;
        private readonly IKMessageBoxService _messageBoxService;
        private readonly IAxisModeSelectDialogService _axisModeSelectDialogService;

        #region Construction

        public SelectDeviceFromDbVM(IESIData esiData, IGlobalVariableNameChecker nameChecker, IVariableNameValidator varNameValidator, IModulesAdder modulesAdder, bool forAxis, 
            IKMessageBoxService messageBoxService, IAxisModeSelectDialogService axisModeSelectDialogService)
        {
            _forAxis = forAxis;
            _esiData = esiData;
            _nameChecker = nameChecker;
            _varNameValidator = varNameValidator;
            _modulesAdder = modulesAdder;
            _messageBoxService = messageBoxService;
            _axisModeSelectDialogService = axisModeSelectDialogService;

            // The tree is built before the PropertyChanged subscription below, so filling Vendors
            // does not reach the selection handler.
            buildTree();

            // perform validation whenever user-defined input is updated
            Validator.AddRule(nameof(CustomNameInput),
                () =>
                {
                    // A single-axis candidate, or no candidate, validates just the typed name; a
                    // multi-axis drive validates every derived axis name instead.
                    if (!IsMultipleAxisDrive)
                        return _varNameValidator.ValidateNewName(CustomNameInput, null);
                    List<string> validationErrorMessages = new List<string>();
                    foreach (string name in AxisNames)
                    {
                        RuleResult result = _varNameValidator.ValidateNewName(name, null);
                        if (result.HasError())
                        {
                            // Only the first error per name is kept, suffixed with that name, e.g.
                            // "<error>: Drive_Axis2", and all such lines are joined with newlines
                            // into one rule result.
                            validationErrorMessages.Add(result.Errors.First() + ": " + name);
                        }
                    }
                    if (validationErrorMessages.Count > 0)
                    {
                        return RuleResultHelper.CreateResult(string.Join(Environment.NewLine, validationErrorMessages));
                    }
                    return new RuleResult();
                });

            // when candidate is selected, compute a valid variable name as its the initial
            // custom name input (prior to user editting it)
            PropertyChanged += SelectDeviceFromDbVM_PropertyChanged;
        }

        /// <summary>
        /// Runs synchronously inside RaisePropertyChanged, so AxisNames is refreshed before the
        /// CustomNameInput setter calls ValidateCaller, and the rule sees the current axis names.
        /// </summary>
        private void SelectDeviceFromDbVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedCandidate) && IsCandidateSelected)
            {
                // Set before CustomNameInput because both the name predicate below and the
                // validation rule branch on IsMultipleAxisDrive.
                IsMultipleAxisDrive = SelectedCandidate.AxisCount > 1;
                // The predicate accepts a candidate base name only if every name it would produce
                // passes the validator. For a two-axis drive, that means both "<name>_Axis1" and
                // "<name>_Axis2" must be valid, not just the base.
                CustomNameInput = VarNameHelper.ToValidVariableName(SelectedCandidate.FullName,
                    name => IsMultipleAxisDrive ? GetAxisNames(name).All(axisName => _varNameValidator.ValidateNewName(axisName, null).IsValid) : _varNameValidator.ValidateNewName(name, null).IsValid);
                // Assigning CustomNameInput already refilled AxisNames through the branch below,
                // unless the value was unchanged and the setter returned early; this reset covers
                // that case when the axis count differs.
                AxisNames.Reset(GetAxisNames(CustomNameInput));
            }
            if (e.PropertyName == nameof(CustomNameInput))
            {
                AxisNames.Reset(GetAxisNames(CustomNameInput));
            }
        }

        /// <summary>
        /// For AxisCount 1 the base name is returned as is. For 3 and base "Drv" it yields
        /// Drv_Axis1, Drv_Axis2, Drv_Axis3, numbered from 1. A count of 0 or less gives an empty
        /// list, as does no selection.
        /// </summary>
        private List<string> GetAxisNames(string baseName)
        {
            if (SelectedCandidate == null) return new List<string>();
            if (SelectedCandidate.AxisCount == 1)
            {
                return new List<string>() { baseName };
            }
            var results = new List<string>();
            for (int axisIndex = 0; axisIndex < SelectedCandidate.AxisCount; axisIndex++)
            {
                results.Add($"{baseName}{"_Axis"}{axisIndex + 1}");
            }
            return results;
        }

        #endregion

        #region  Setting Tree View

        /// <summary>Gets the item sources which contains device categories that will be showed on tree view.</summary>
        public ObservableCollection<VendorItem> Vendors
        {
            get { return mVendors; }
            set
            {
                // Reference or Equals check, so reassigning the same collection raises nothing.
                if (object.Equals(mVendors, value))
                    return;

                mVendors = value;
                RaisePropertyChanged(nameof(Vendors));
            }
        }

        /// <summary>1. Gets or sets the one of the selected item of tree view or table. 2. Category cannot be selected. 3. For device category, only revision can be selected, device cannot. </summary>
        public object SelectedItem
        {
            get { return mSelectedItem; }
            set
            {
                // Every property listed below is computed from mSelectedItem, so each is re-raised
                // here. Raising SelectedCandidate is what triggers the name proposal in the
                // PropertyChanged handler.
                if (object.Equals(mSelectedItem, value))
                    return;

                mSelectedItem = value;
                RaisePropertyChanged(nameof(SelectedDevice));
                RaisePropertyChanged(nameof(SelectedRevision));
                RaisePropertyChanged(nameof(IsRevisionSelected));
                RaisePropertyChanged(nameof(SelectedCandidate));
                RaisePropertyChanged(nameof(IsCandidateSelected));
                RaisePropertyChanged(nameof(IsOKButtonEnabled));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(SeletedModule));
                RaisePropertyChanged(nameof(IsModuleSelected));
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        public DeviceItem SelectedDevice
        {
            get { return SelectedItem as DeviceItem; }
        }

        /// <summary>
        /// Non-null only when the selected tree node is a module.
        /// </summary>
        public ModuleItem SeletedModule
        {
            get { return SelectedItem as ModuleItem; }
        }

        public bool IsModuleSelected
        {
            get { return SeletedModule != null; }
        }

        public RevisionItem SelectedRevision
        {
            get
            {
                // Selecting a device node stands for its first revision, so a device with no
                // revisions would make First throw.
                if (SelectedItem is RevisionItem revision)
                {
                    return revision;
                }
                else if (SelectedDevice != null)
                {
                    return SelectedDevice.Revisions.First();
                }
                return null;
            }
        }

        public bool IsRevisionSelected
        {
            get { return SelectedRevision != null; }
        }

        /// <summary>
        /// A new Candidate is built on every read, so each access reflects the current selection;
        /// revisions take precedence over modules.
        /// </summary>
        public Candidate SelectedCandidate
        {
            get
            {
                if (IsRevisionSelected)
                {
                    return new Candidate(SelectedRevision);
                }
                else if (IsModuleSelected)
                {
                    return new Candidate(SeletedModule);
                }
                return null;
            }
        }

        public bool IsCandidateSelected
        {
            get { return (SelectedCandidate != null); }
        }

        /// <summary>
        /// Prunes the freshly built tree in place. A vendor whose name or hexadecimal id contains
        /// the upper-cased text is kept whole; otherwise only matching slaves survive, and a vendor
        /// left empty is dropped. E.g. "1a" matches vendor id 0x1A2, since ToString("X") gives
        /// "1A2".
        /// </summary>
        private void filterTree(string searchText)
        {
            searchText = searchText.ToUpper();
            List<VendorItem> vendorsToRemove = new List<VendorItem>();
            foreach (VendorItem item in Vendors)
            {
                if (item.Name.ToUpper().Contains(searchText))
                    continue;

                if (item.VendorId.ToString("X").Contains(searchText))
                    continue;

                // buildTree adds at most one category of each kind per vendor, which keeps
                // SingleOrDefault from seeing duplicates.
                CategoryItem deviceCategory = item.Categories.SingleOrDefault(a => a.IsDeviceCategory);
                CategoryItem moduleCategory = item.Categories.SingleOrDefault(a => !a.IsDeviceCategory);

                removeUnmatchedSlaves(searchText, deviceCategory);
                removeUnmatchedSlaves(searchText, moduleCategory);

                if (item.IsEmpty)
                    vendorsToRemove.Add(item);
            }

            // Removal is deferred to a second pass because Vendors cannot be modified while it is
            // being enumerated.
            foreach (VendorItem vendor in vendorsToRemove)
            {
                Vendors.Remove(vendor);
            }
        }

        /// <summary>
        /// Matches slaves by upper-cased name or hexadecimal id; the caller has already upper-cased
        /// searchText. Removals are collected first for the same enumeration reason as above.
        /// </summary>
        private static void removeUnmatchedSlaves(string searchText, CategoryItem category)
        {
            if (category == null)
                return;

            List<ISlaveItem> slavesToRemove = new List<ISlaveItem>();
            foreach (ISlaveItem subItem in category.Slaves)
            {
                if (subItem.Name.ToUpper().Contains(searchText))
                    continue;

                if (subItem.Id.ToString("X").Contains(searchText))
                    continue;

                slavesToRemove.Add(subItem);
            }
            foreach (ISlaveItem slave in slavesToRemove)
            {
                category.Slaves.Remove(slave);
            }
        }

        private void buildTree()
        {
            // Clears the existing collection rather than replacing it, so bindings to Vendors keep
            // the same instance.
            Vendors.Clear();
            foreach (var esiVendor in _esiData.ESI.Vendors)
            {
                VendorItem vendorItem = new VendorItem(esiVendor.VendorId, esiVendor.Name);
                // Axis mode keeps only devices whose KS data marks them as drives; IO mode keeps
                // the rest.
                var devices = _forAxis ? esiVendor.Devices.Select(a => a.Device).Where(a => a.KS.IsDrive) : esiVendor.Devices.Select(a => a.Device).Where(a => !a.KS.IsDrive);
                // A device category is added only when the vendor has matching devices. In IO mode
                // the module category is added even when it is empty, and IsEmpty then decides
                // whether the vendor is listed.
                if (devices.Count() > 0)
                {
                    vendorItem.Categories.Add(CreateDeviceCategory(vendorItem, devices));
                }
                if (!_forAxis)
                {
                    vendorItem.Categories.Add(createModuleCategory(vendorItem, esiVendor.Modules.Select(a => a.Module)));
                }
                if (!vendorItem.IsEmpty)
                {
                    Vendors.Add(vendorItem);
                }
            }
        }

        /// <summary>
        /// One ModuleItem per ESI module, with the module ident used as its Id; modules carry no
        /// revisions.
        /// </summary>
        private static CategoryItem createModuleCategory(VendorItem parent, IEnumerable<ESIParser.ModuleType> modules)
        {
            CategoryItem moduleCategory = new CategoryItem(parent, LAN.ETHERCAT_MODULE, false);
            foreach (var module in modules)
            {
                ModuleItem item = new ModuleItem(moduleCategory)
                {
                    Name = module.Name,
                    Id = module.Type.ModuleIdent
                };
                moduleCategory.Slaves.Add(item);
            }
            return moduleCategory;
        }

        private CategoryItem CreateDeviceCategory(VendorItem parent, IEnumerable<ESIParser.DeviceType> devices)
        {
            CategoryItem deviceCategory = new CategoryItem(parent, LAN.ETHERCAT_DEVICE, true);
            // Devices sharing a product code collapse into one DeviceItem named after the first of
            // them. Each ESI entry in the group becomes one of its revisions; grouping is by the
            // code's string form.
            var sameProductCodeDeviceCollection = devices.GroupBy(a => a.Type.ProductCode.ToString());
            foreach (var sameProductCodeDevice in sameProductCodeDeviceCollection)
            {
                var device = sameProductCodeDevice.First();
                DeviceItem deviceItem = new DeviceItem(deviceCategory)
                {
                    Name = device.Name,
                    Id = device.Type.ProductCode
                };
                deviceCategory.Slaves.Add(deviceItem);
                foreach (var esiDevice in sameProductCodeDevice)
                {
                    RevisionItem revisionItem = new RevisionItem(deviceItem)
                    {
                        RevisionId = esiDevice.Type.RevisionNo,
                        Resolution = !_forAxis || esiDevice.KS.DefaultResolution <= 0 ? null : (uint?)esiDevice.KS.DefaultResolution
                    };
                    // Axis count is filled only in axis mode. In IO mode the revision keeps
                    // whatever default RevisionItem has.
                    if (_forAxis)
                        revisionItem.AxisCount = esiDevice.KS.DriveChannelCount;
                    deviceItem.Revisions.Add(revisionItem);
                }
            }
            return deviceCategory;
        }

        #endregion Setting Tree View

        #region Confirm Selection

        public bool IsOKButtonEnabled
        {
            // Requires both a passing validation state and a current selection.
            get { return !HasErrors && IsCandidateSelected; }
        }

        /// <summary>Gets or sets the user-specified custom name for the IO/Axis/Group (not intended to be used for other devices).</summary>
        public string CustomNameInput
        {
            get { return _customNameInput; }
            set
            {
                // Ordinal comparison, so a change in letter case alone still counts as a new value
                // and re-runs validation.
                if (string.Equals(_customNameInput, value, StringComparison.Ordinal))
                    return;

                _customNameInput = value;
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(CustomNameInput));
                // Runs after RaisePropertyChanged(CustomNameInput) has let the handler refresh
                // AxisNames; enablement is re-raised afterwards so it reflects the new HasErrors.
                Validator.ValidateCaller(nameof(CustomNameInput));
                RaisePropertyChanged(nameof(IsOKButtonEnabled));
            }
        }
        private bool _isMultipleAxisDrive = false;
        public bool IsMultipleAxisDrive
        {
            get { return _isMultipleAxisDrive; }
            private set
            {
                if (_isMultipleAxisDrive == value)
                    return;
                _isMultipleAxisDrive = value;
                RaisePropertyChanged(nameof(IsMultipleAxisDrive));
            }
        }

        public RelayCommand OkCommand
        {
            get
            {
                // The command is created once and cached; its body reads the selection and names
                // at execution time.
                return _OkCommand ?? (_OkCommand =
                    new RelayCommand(() =>
                    {

                        if (_forAxis)
                        {
                            // If the dialog is canceled, no axis is added, but the selection is
                            // still cleared below.
                            AxisModeSelectionInfo axisModeSelectionInfo = _axisModeSelectDialogService.ShowDialog(false);
                            if (!axisModeSelectionInfo.IsSelectionCanceled)
                            {
                                
                                // One offline axis is added per derived name, each with the same
                                // vendor, product, revision and resolution, and each axis then
                                // gets its own custom name.
                                foreach (string name in AxisNames)
                                {
                                    IModuleNameConfig axisConfig = _modulesAdder.AddOfflineAxis(
                                    axisModeSelectionInfo.AxisMode,
                                    SelectedCandidate.VendorId,
                                    SelectedCandidate.ProductId,
                                    SelectedCandidate.RevisionId,
                                    0,
                                    SelectedCandidate.Name,
                                    false,
                                    null,
                                    SelectedCandidate.Resolution).AxisConfig;
                                    axisConfig.CustomName.ConfigValue = name;
                                }                                
                            }                            
                        }
                        else
                        {
                            IoCamp ioCamp = _modulesAdder.AddOfflineIO(SelectedCandidate.VendorId,
                                                  SelectedCandidate.ProductId,
                                                  SelectedCandidate.RevisionId,
                                                  0,
                                                  SelectedCandidate.Name,
                                                  false,
                                                  null);

                            // IO mode ignores AxisNames and uses the typed name directly.
                            ioCamp.IoConfig.CustomName.ConfigValue = CustomNameInput;
                            IIoConfig ioConfig = ioCamp.IoConfig;
                            PdoEntries pdos = new PdoEntries();

                            // device pdos are based on vendor+product+revision, module pdos are based on vendor+product
                            if (IsRevisionSelected)
                            {
                                pdos = TuningEsiParser.GetPdoEntriesForDevice(
                                        ioConfig.VendorId.ConfigValue,
                                        ioConfig.ProductCode.ConfigValue,
                                        ioConfig.RevisionNumber.ConfigValue,
                                        _esiData.ESI);

                                PdoLoader.SetIoLengthByPdo(ioConfig, pdos);
                            }
                            else if (IsModuleSelected)
                            {
                                pdos = TuningEsiParser.GetPdoEntriesForModule(
                                        ioConfig.VendorId.ConfigValue,
                                        ioConfig.ProductCode.ConfigValue,
                                        _esiData.ESI);
                                PdoLoader.SetIoLengthByPdo(ioConfig, pdos);
                            }
                            else
                            {
                                // Reached when neither a revision nor a module is selected; pdos
                                // then stays the empty instance created above.
                                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                            }
                            // Creates the IO's process variables from the PDO entries, using the
                            // name checker and validator for their names and the message box
                            // service for messages.
                            PdoLoader.LoadPdoVariables(pdos, ioCamp.IO, (IModuleIoConfig)ioCamp.IoConfig, _nameChecker, _varNameValidator, _messageBoxService);
                        }
                        // Clearing the selection raises SelectedCandidate, but the handler skips a
                        // null candidate, so CustomNameInput and AxisNames keep their last values.
                        RemoveSelection();
                    }));
            }
        }

        public void RemoveSelection()
        {
            SelectedItem = null;
        }
        #endregion  Confirm Selection

        #region Search

        public string SelectDeviceForAdding
        {
            // Chooses the localized prompt that matches the picker mode.
            get => _forAxis ? LAN.SELECT_AXIS_FOR_ADDING : LAN.SELECT_IO_FOR_ADDING;
        }

        public string SelectDeviceFromDB
        {
            get => _forAxis ? LAN.SELECT_AXIS_FROM_DB : LAN.SELECT_IO_FROM_DB;
        }

        public string SearchInput
        {
            get { return _searchInput; }
            set
            {
                // Each change rebuilds the full tree before filtering, because filterTree removes
                // nodes destructively. Without the rebuild, a broader search could not bring back
                // nodes that an earlier, narrower search had removed.
                if (_searchInput == value)
                    return;
                _searchInput = value;
                RaisePropertyChanged(nameof(SearchInput));
                buildTree();
                filterTree(_searchInput);
            }
        }
        #endregion  Search

        #region Inner Class

        /// <summary>
        /// Flattened snapshot of a selection holding the identifiers needed to add an offline axis
        /// or IO.
        /// </summary>
        public class Candidate
        {
            public Candidate(RevisionItem item)
            {
                VendorId = item.VendorId;
                ProductId = item.ProductId;
                RevisionId = item.RevisionId;
                Name = item.Parent.Name;
                // Walks revision → device → category → vendor to reach the vendor name.
                VendorName = item.Parent.Parent.Parent.Name;
                Resolution = item.Resolution;
                AxisCount = item.AxisCount;
            }

            public Candidate(ModuleItem item)
            {
                // A module sits directly under a category, so its vendor is two parents up.
                // RevisionId is 0, while Resolution and AxisCount keep their defaults of null and
                // 0.
                VendorId = item.Parent.Parent.VendorId;
                ProductId = item.Id;
                RevisionId = 0;
                Name = item.Name;
                VendorName = item.Parent.Parent.Name;
            }

            public uint VendorId { get; set; }
            public uint ProductId { get; set; }
            public uint RevisionId { get; set; }
            public string Name { get; set; }
            public string VendorName { get; set; }

            /// <summary>
            /// Gets or sets Default resolution if exixts. (For Module, always DefaultResolution = null).
            /// </summary>
            public uint? Resolution { get; set; }
            public int AxisCount { get; set; }

            /// <summary>
            /// Vendor and item names joined by a space, e.g. "VendorA DriveX". This is the raw text
            /// from which the initial variable name is derived.
            /// </summary>
            public string FullName
            {
                get { return VendorName + " " + Name; }
            }
        }

        #endregion

        #region Property & Field

        /// <summary>
        /// Names actually used by OkCommand in axis mode, refilled whenever the selection or
        /// CustomNameInput changes; get-only, so bindings keep one instance.
        /// </summary>
        public SmartCollection<string> AxisNames { get; } = new SmartCollection<string>();
        private ObservableCollection<VendorItem> mVendors = new ObservableCollection<VendorItem>();

        /// <summary>Gets or sets the one of the selected item of tree view or table. [Caution] category can't be selected!!!
        /// For device category, only revision can be selected. device can't.
        /// </summary>
        private object mSelectedItem;

        private string _customNameInput;

        private RelayCommand _OkCommand;

        private string _searchInput;
        #endregion
    }
}
