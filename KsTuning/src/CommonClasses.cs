using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Class containing the static general methods
    /// used for comparing devices
    /// </summary>
    public static class DeviceMatcher
    {
        /// <summary>
        /// True only when the full comparison, including the I/O length check, is Identical. A null
        /// on either side yields None and therefore false.
        /// </summary>
        public static bool IsMatched(IModuleComparisonInfo slave1, IModuleComparisonInfo slave2)
        {
            return CompareFoundAndSavedDevices(slave1, slave2).Result == MatchResult.Identical;
        }

        //1) Try first to go into this loop only in the case where the device is an IO device.
        //Since the comparison function compares the input length and output length only,
        //it may return a type Different correspond to the condition where the master input length
        //is bigger then the input length number of bit in the database. This may potentially result in
        //the access to a non-allowed memory location.
        //Because this check should be done only for the case where the match result is identical,
        //we must verify that the match result is Identical before since it may not be the cas otherwise.
        //We must verify whether the module is a IO module as well since only IO module have an InputLength
        //and an OutputLength.

        //2) The purpose of this function is to check whether the identified IO modules match
        //the database configuration. If the identified modules have less input bit or less output bit
        //then is configuration predefined in the KsConfigDatabase, then this would correspond
        //to a device mismatch, otherwise control command and control monitoring will not work
        //since a too small chunk of data will be copied for command and less monitoring data will be
        //transferred by the hardware.

        //3) The following are example how the input and ouput length are defined.
        //IO Input: the slave process data input is read by the master
        //IO Output: the slave process data output is written by the master

        /// <summary>
        /// Compares the specified devices and if needs returns a message with details about the comparison. 
        /// </summary>
        /// <param name="found">The found device.</param>
        /// <param name="saved">The saved device. A device defined in the database.</param>
        public static MatchResultInfo CompareFoundAndSavedDevices(IModuleComparisonInfo found, IModuleComparisonInfo saved)
        {
            // Hardware identity is compared first; the length check below only ever narrows an
            // Identical result.
            var result = compareByCommonHardwareInfo(found, saved);
            // `as` gives null for modules that are not I/O modules, which skips the length check.
            // PairSlave implements the I/O interface, so PairSlave pairs always get the check.
            IIoModuleComparisonInfo foundIo = found as IIoModuleComparisonInfo;
            IIoModuleComparisonInfo savedIo = saved as IIoModuleComparisonInfo;
            if ((result.Result == MatchResult.Identical) &&
                (foundIo != null) && (savedIo != null)) //Only identical IO modules are checked for their length. See comments
            {
                //if found input data length is smaller OR found output data length is smaller, then like the comparison result in lower than Identical.
                if (foundIo.InputLength < savedIo.InputLength || foundIo.OutputLength < savedIo.OutputLength)
                {
                    // This returns a new result whose tooltip replaces the identical-hardware
                    // message.
                    return new MatchResultInfo { Result = MatchResult.Different, Tooltip = LAN.FOUND_IO_LENGTH_SMALLER };
                }
            }
            return result;
        }
        
        /// <summary>
        /// Compares the specified slaves by common hardware information (vendor Id, product code, EtherCAT alias).
        /// </summary>
        /// <param name="slave1">The slave1.</param>
        /// <param name="slave2">The slave2.</param>
        private static MatchResultInfo compareByCommonHardwareInfo(IModuleComparisonInfo slave1, IModuleComparisonInfo slave2)
        {
            MatchResultInfo result = new MatchResultInfo();

            // With a null argument, Result is None and Tooltip stays null.
            if (slave1 == null || slave2 == null)
            {
                result.Result = MatchResult.None;
            }
            else if (slave1.VendorId == slave2.VendorId
            && slave1.ProductCode == slave2.ProductCode
            && slave1.EthercatAlias == slave2.EthercatAlias)
            {
                result.Result = MatchResult.Identical;
                result.Tooltip = LAN.VENDOR_PRODUCT_ALIAS_ADDR_IDENTICAL;
            }
            else if (slave1.VendorId == slave2.VendorId
               && slave1.ProductCode == slave2.ProductCode)
            {
                result.Result = MatchResult.Different;
                result.Tooltip = LAN.ALIAS_ADDR_DIFFERENT;
            }
            else
            {
                result.Result = MatchResult.Different;
                result.Tooltip = LAN.VENDOR_PRODUCT_DIFFERENT;
            }

            return result;
        }

        /// <summary>
        /// Checks if modules are both in the identical index and identical match result
        /// </summary>
        public static bool CheckIfModulesMatch(List<IModuleComparisonInfo> moduleList, List<IModuleComparisonInfo> moduleDataList)
        {
            // Lists of different length never match. Two empty lists match. A null list throws.
            if (moduleList.Count != moduleDataList.Count) return false;
            for (int i = 0; i < moduleList.Count; i++)
            {
                // The comparison is by position, so both lists must be in the same order. The same
                // devices in a different order fail, because both the Index and the hardware must
                // agree at each position.
                if ((moduleList[i].Index != moduleDataList[i].Index) || !IsMatched(moduleList[i], moduleDataList[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Class containing the results obtained when comparing devices.
    /// </summary>
    public class MatchResultInfo
    {
        /// <summary>
        /// Result starts at the enum's zero value and Tooltip at null until they are set.
        /// </summary>
        public MatchResult Result { get; set; }
        public string Tooltip { get; set; }
    }

    /// <summary>
    /// Base class for a general object that pairs an original device with devices found in an EtherCAT network.
    /// This base class does not include a reference to a physical EtherCAT device.
    /// </summary>
    /// <seealso cref="ValidatableViewModelBase" />
    /// <seealso cref="RennoLix.KINGSTAR.Class.IModuleComparisonInfo" />
    public abstract class PairSlave : ValidatableViewModelBase, IIoModuleComparisonInfo, IEditableObject
    {
        /// <summary>
        /// Gets the original EtherCAT address.
        /// </summary>
        public int OriginalIndex
        {
            get { return __originalIndex; }
            set
            {
                if (__originalIndex == value) return;
                __originalIndex = value;
                // Index and IsReordered are both derived from OriginalIndex, so their
                // notifications are raised here too.
                RaisePropertyChanged(() => Index);
                RaisePropertyChanged(() => IsReordered);
                RaisePropertyChanged(() => OriginalIndex);
            }
        }
        private int __originalIndex;

        #region Module Comparison Info

        /// <summary>
        /// Gets the EtherCAT address
        /// </summary>
        public int Index
        {
            // Index has no storage of its own and always mirrors OriginalIndex.
            get { return OriginalIndex; }
        }

        /// <summary>
        /// Gets the alias.
        /// </summary>
        public UInt16 EthercatAlias
        {
            get { return __alias; }
            set
            {
                if (__alias == value) return;
                __alias = value;
                RaisePropertyChanged(() => EthercatAlias);
            }
        }
        private UInt16 __alias;

        /// <summary>
        /// Gets a value indicating whether this is an axis.
        /// </summary>
        public bool IsAxis
        {
            get { return __IsAxis; }
            set
            {
                if (__IsAxis == value) return;
                __IsAxis = value;
                RaisePropertyChanged(() => IsAxis);
            }
        }
        private bool __IsAxis;

        #endregion Module Comparison Info

        /// <summary>
        /// Gets or sets the parent (the original).
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public IPair Parent
        {
            get { return __parent; }
            set
            {
                if (Equals(__parent, value)) return;
                __parent = value;
                // IsReordered depends on Parent, so it is re-raised when the parent reference
                // changes. A later change to Parent.Index is not observed here.
                RaisePropertyChanged(() => IsReordered);
                RaisePropertyChanged(() => Parent);
            }
        }
        private IPair __parent;

        /// <summary>
        /// Gets a value indicating whether the slave moved.
        /// Return false, if the parent (the original) could not be identified.
        /// </summary>
        public bool IsReordered
        {
            // With no parent this is false. Otherwise it is true when the indices differ:
            // OriginalIndex 3 with Parent.Index 5 gives true.
            get { return Parent!=null && this.OriginalIndex != Parent.Index; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is locked.
        /// </summary>
        public bool IsLocked
        {
            get { return __isLocked; }
            set
            {
                if (__isLocked == value) return;
                __isLocked = value;
                RaisePropertyChanged(() => IsLocked);
            }
        }
        private bool __isLocked;

        /// <summary>
        /// Gets or sets the (original) custom name input.
        /// </summary>
        public string CustomNameInput
        {
            get { return _customNameInput; }
            set
            {
                if (_customNameInput == value) return;
                // The raw input is stored even when it is invalid, so the text box keeps what the
                // user typed.
                _customNameInput = value;
                // The validator reads the property, so the field must already hold the new value
                // at this point.
                var result = Validator.ValidateCaller("CustomNameInput");
                if (result.IsValid)
                {
                    // CustomName changes only on valid input, so it always holds the last accepted
                    // name.
                    CustomName = value;
                }
            }
        }
        protected string _customNameInput;

        /// <summary>
        /// Gets the hint text appearing inside the custom name input text box.
        /// </summary>
        public virtual string CustomNameInputTextBoxHintText
        {
            get { return LAN.CUSTOM_NAME_NO_SEMICOLOM; }
        }

        /// <summary>
        /// Gets or sets the name of the custom.
        /// </summary>
        public string CustomName
        {
            get { return _customName; }
            set
            {
                // The static string.Equals handles null on either side. Null and empty are treated
                // as different values.
                if (string.Equals(_customName, value)) return;
                _customName = value;
                RaisePropertyChanged(() => IsCustomNameNotEmpty);
                RaisePropertyChanged(() => CustomName);
                // This writes the field, not the CustomNameInput setter, so it skips re-validation
                // and cannot recurse back into CustomName.
                this._customNameInput = value;
            }
        }
        private string _customName;


        /// <summary>
        /// Gets a value indicating whether the slave has hardware info (vendor id and product code).
        /// </summary>
        public bool HasHardwareInfo
        {
            // True if any one of the four values is nonzero. For example, VendorId 2 with all
            // others 0 gives true; all four at 0 gives false.
            get { return (VendorId != 0) || (ProductCode != 0) || (RevisionNumber != 0) || (SerialNumber != 0); }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return __name; }
            set
            {
                if (string.Equals(__name, value)) return;
                __name = value;
                RaisePropertyChanged(() => IsNameVisible);
                RaisePropertyChanged(() => Name);
            }
        }
        private string __name;

        /// <summary>
        /// Gets the vendor identifier.
        /// </summary>
        public UInt32 VendorId
        {
            get { return __vendorId; }
            set
            {
                if (__vendorId == value) return;
                __vendorId = value;
                // HasHardwareInfo is derived from this value, so it is re-raised as well. The same
                // applies to the other three hardware fields.
                RaisePropertyChanged(() => HasHardwareInfo);
                RaisePropertyChanged(() => VendorId);
            }
        }
        private UInt32 __vendorId;

        /// <summary>
        /// Gets the product code.
        /// </summary>
        public UInt32 ProductCode
        {
            get { return __productCode; }
            set
            {
                if (__productCode == value) return;
                __productCode = value;
                RaisePropertyChanged(() => HasHardwareInfo);
                RaisePropertyChanged(() => ProductCode);
            }
        }
        private UInt32 __productCode;

        /// <summary>
        /// Gets the device revision number.
        /// </summary>
        /// <value>
        /// The device revision number.
        /// </value>
        public UInt32 RevisionNumber
        {
            get { return __revisionNumber; }
            set
            {
                if (__revisionNumber == value) return;
                __revisionNumber = value;
                RaisePropertyChanged(() => HasHardwareInfo);
                RaisePropertyChanged(() => RevisionNumber);
            }
        }
        private UInt32 __revisionNumber;


        /// <summary>
        /// Gets the device serial number.
        /// </summary>
        public UInt32 SerialNumber
        {
            get { return __serialNumber; }
            set
            {
                if (__serialNumber == value) return;
                __serialNumber = value;
                RaisePropertyChanged(() => HasHardwareInfo);
                RaisePropertyChanged(() => SerialNumber);
            }
        }
        private UInt32 __serialNumber;

        /// <summary>
        /// Gets the device ID as it is internally used. KingStar - not available for non-KINGSTAR
        /// </summary>
        public UInt32 SlaveId
        {
            get { return __slaveId; }
            set
            {
                if (__slaveId == value) return;
                __slaveId = value;
                RaisePropertyChanged(() => SlaveId);
            }
        }
        private UInt32 __slaveId;

        /// <summary>
        /// Gets the size of the input memory area of the device (in bits).
        /// </summary>
        public UInt32 InputLengthInBit
        {
            get { return __inputLengthInBits; }
            set
            {
                if (__inputLengthInBits == value) return;
                __inputLengthInBits = value;
                // InputLength returns this same bit count, so the InputLength notification is
                // raised as well.
                RaisePropertyChanged(() => InputLength);
                RaisePropertyChanged(() => InputLengthInBit);
            }
        }
        private UInt32 __inputLengthInBits;

        /// <summary>
        /// Gets the size of the output memory area of the device (in bits).
        /// </summary>
        public UInt32 OutputLengthInBit
        {
            get { return __outputLengthInBits; }
            set
            {
                if (__outputLengthInBits == value) return;
                __outputLengthInBits = value;
                RaisePropertyChanged(() => OutputLength);
                RaisePropertyChanged(() => OutputLengthInBit);
            }
        }
        private UInt32 __outputLengthInBits;

        /// <summary>
        /// Gets the input data length.
        /// </summary>
        public UInt32 InputLength
        {
            // This returns bits, not bytes, so DeviceMatcher compares lengths in bits for this
            // class.
            get { return InputLengthInBit; }
        }

        /// <summary>
        /// Gets the output data length.
        /// </summary>
        public UInt32 OutputLength
        {
            get { return OutputLengthInBit; }
        }

        /// <summary>
        /// Gets a value indicating whether the device name is not empty.
        /// </summary>
        public bool IsNameVisible
        {
            // Null or empty gives false.
            get { return !String.IsNullOrEmpty(this.Name); }
        }

        /// <summary>
        /// Gets a value indicating whether custom name is not empty.
        /// </summary>
        public bool IsCustomNameNotEmpty
        {
            get { return !String.IsNullOrEmpty(this.CustomName); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is vendor product visible.
        /// </summary>
        public bool IsVendorProductVisible
        {
            get { return __IsVendorProductVisible; }
            set
            {
                if (__IsVendorProductVisible == value) return;
                __IsVendorProductVisible = value;
                RaisePropertyChanged(() => IsVendorProductVisible);
            }
        }
        private bool __IsVendorProductVisible;


        /// <summary>
        /// Gets or sets a value indicating whether this instance is EtherCAT alias visible.
        /// </summary>
        public bool IsEthercatAliasVisible
        {
            get { return __IsEthercatAliasVisible; }
            set
            {
                if (__IsEthercatAliasVisible == value) return;
                __IsEthercatAliasVisible = value;
                RaisePropertyChanged(() => IsEthercatAliasVisible);
            }
        }
        private bool __IsEthercatAliasVisible;

        /// <summary>
        /// Gets or sets whether IO length UI should be displayed.
        /// </summary>
        public bool IsIoLengthVisible
        {
            get { return __IsIoLengthVisible; }
            set
            {
                if (__IsIoLengthVisible == value) return;
                __IsIoLengthVisible = value;
                RaisePropertyChanged(() => IsIoLengthVisible);
            }
        }
        private bool __IsIoLengthVisible;

        /// <summary>
        /// Gets or sets whether CustomName is editable
        /// </summary>
        public bool IsCustomNameEditable
        {
            get { return __IsCustomNameEditable; }
            set
            {
                if (__IsCustomNameEditable == value) return;
                __IsCustomNameEditable = value;
                RaisePropertyChanged(() => IsCustomNameEditable);
            }
        }
        private bool __IsCustomNameEditable;

        public virtual bool IsNewlyCreated
        {
            get { return __IsNewlyCreated; }
            set
            {
                if (__IsNewlyCreated == value) return;
                __IsNewlyCreated = value;
                RaisePropertyChanged(() => IsNewlyCreated);
            }
        }
        private bool __IsNewlyCreated;

        /// <summary>
        /// Gets a value indicating whether the variable name saved in database
        /// should be delegated to the device custom name showed in the UI.
        /// </summary>
        /// <remarks>
        /// <c>true</c> if it should get the name from variable name that set in KsConfig.
        /// <c>false</c> if it should get the name from custom name.
        /// </remarks>
        public virtual bool IsDisplayVariableNameAsCustomName { get; }


        #region IEditableObject

        /// <summary>
        /// Nothing is snapshotted here. CancelEdit restores from CustomName, which already holds
        /// the last accepted value.
        /// </summary>
        public void BeginEdit()
        {

        }

        public virtual void CancelEdit()
        {
            // Reverts the input to the last accepted name. Because this goes through the setter,
            // validation reruns on the restored value.
            this.CustomNameInput = this.CustomName;
        }

        /// <summary>
        /// Nothing needs to be committed: valid input was already applied to CustomName as it was
        /// typed.
        /// </summary>
        public void EndEdit()
        {
            
        }

        #endregion IEditableObject
    }
}
