/*
 * Handlers that rebuild KINGSTAR extension objects from a binary ESI data stream, all with one
 * shared signature. Element readers skip records no longer than the header; otherwise they read
 * fixed fields in stored order, attach the new object to baseObject and record it in
 * objectStack[level]. Array readers read no bytes; they prepare the collection on curObject that
 * the following element records fill. Fields added in later formats are read only when dbVersion
 * is high enough, so older files still parse.
 */
using System.IO;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
	public static class ESIDataKSReader
	{
		public static void ReadAppliedEntry(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			// A record no longer than the header has nothing to read: no entry is created and
			// objectStack[level] keeps its previous value. Every element reader below starts with
			// the same guard.
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// Five 4-byte integers (20 bytes) are read in stored order. Version 2 appends Name and
			// version 3 appends DataType, each as a long string, so a version-1 record ends after
			// BitLen.
			AppliedEntry appliedEntry = new AppliedEntry()
			{
				Entry = (KSSupportedEntry)reader.ReadInt32(),
				Index = reader.ReadUInt32(),
				SubIndex = reader.ReadUInt32(),
				Offset = reader.ReadInt32(),
				BitLen = reader.ReadInt32()
			};
			if (dbVersion >= 2U)
				appliedEntry.Name = ESIDataReader.ReadLongString(reader);
			if (dbVersion >= 3U)
				appliedEntry.DataType = ESIDataReader.ReadLongString(reader);
			KSPdo ksPdo = (KSPdo)baseObject;
			// Entries go to the array opened most recently. ReadAppliedEntryArray sets the flags
			// in the order applied, manual, default, so Default is tested first. For example,
			// after two arrays IsManualEntriesRead is true and IsDefaultEntriesRead is false, so
			// entries land in ManualEntries.
			if (ksPdo.IsDefaultEntriesRead)
				ksPdo.DefaultEntries.Add(appliedEntry);
			else if (ksPdo.IsManualEntriesRead)
				ksPdo.ManualEntries.Add(appliedEntry);
			else
				ksPdo.AppliedEntries.Add(appliedEntry);
			objectStack[level] = appliedEntry;
		}

		public static void ReadAppliedEntryArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			KSPdo ksPdo = (KSPdo)curObject;
			// Successive arrays on the same PDO fill different lists: the first creates
			// AppliedEntries, the second ManualEntries, and the third and any later one
			// DefaultEntries. Each creation replaces any earlier list of that kind.
			if (!ksPdo.IsAppliedEntriesRead)
			{
				ksPdo.AppliedEntries = new SmartCollection<AppliedEntry>();
				ksPdo.IsAppliedEntriesRead = true;
			}
			else if (!ksPdo.IsManualEntriesRead)
			{
				ksPdo.ManualEntries = new SmartCollection<AppliedEntry>();
				ksPdo.IsManualEntriesRead = true;
			}
			else
			{
				ksPdo.DefaultEntries = new SmartCollection<AppliedEntry>();
				ksPdo.IsDefaultEntriesRead = true;
			}
		}

		public static void ReadCorrectedEntry(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
		}

		public static void ReadCorrectedEntryArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
		}

		public static void ReadSelectedEntry(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
		}

		public static void ReadSelectedEntryArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
		}

		public static void ReadKSAccessModeSm(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// Seven 4-byte integers (28 bytes) are read, and the result replaces any AccessModeSm
			// already set on the parent PDO.
			KSAccessModeSm ksAccessModeSm = new KSAccessModeSm()
			{
				P = reader.ReadInt32(),
				V = reader.ReadInt32(),
				T = reader.ReadInt32(),
				PV = reader.ReadInt32(),
				VP = reader.ReadInt32(),
				PVT = reader.ReadInt32(),
				VPT = reader.ReadInt32()
			};
			((KSPdo)baseObject).AccessModeSm = ksAccessModeSm;
			objectStack[level] = ksAccessModeSm;
		}

		public static void ReadKSProcessData(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// A version-1 payload is 14 bytes: an Int32 type, two booleans and two UInt32 values.
			// Version 2 adds 17 bytes (three Int32s, a boolean and one more Int32), for 31 in all.
			KSProcessData ksProcessData = new KSProcessData()
			{
				Type = (PdoConfigType)reader.ReadInt32(),
				PdoConfigByRuntime = reader.ReadBoolean(),
				PdoAssignByRuntime = reader.ReadBoolean(),
				TxPdoForApiType = reader.ReadUInt32(),
				RxPdoForApiType = reader.ReadUInt32()
			};
			if (dbVersion >= 2U)
			{
				ksProcessData.InputSmForApiType = reader.ReadInt32();
				ksProcessData.OutputSmForApiType = reader.ReadInt32();
				ksProcessData.PdoEntryAlignmentInBit = reader.ReadInt32();
				ksProcessData.PdoFixed8Bytes = reader.ReadBoolean();
				ksProcessData.PdoMaximumBytes = reader.ReadInt32();
			}
			((KSDeviceInfo)baseObject).ProcessData = ksProcessData;
			objectStack[level] = ksProcessData;
		}

		public static void ReadKSSetting(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// Key and value are two long strings. The owner can be any IAdditionalSettingsOwner,
			// and its AdditionalSettings list must be non-null; ReadKSSettingArray creates that
			// list.
			KSSetting ksSetting = new KSSetting()
			{
				Key = ESIDataReader.ReadLongString(reader),
				Value = ESIDataReader.ReadLongString(reader)
			};
			((IAdditionalSettingsOwner)baseObject).AdditionalSettings.Add(ksSetting);
			objectStack[level] = ksSetting;
		}

		public static void ReadKSSettingArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			((IAdditionalSettingsOwner)curObject).AdditionalSettings = new SmartCollection<KSSetting>();
		}

		public static void ReadKSSupportedEntryInfo(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// The payload is 16 bytes: an Int32 entry kind, UInt32 index and subindex, and an
			// Int32 bit length.
			KSSupportedEntryInfo supportedEntryInfo = new KSSupportedEntryInfo()
			{
				Entry = (KSSupportedEntry)reader.ReadInt32(),
				Index = reader.ReadUInt32(),
				SubIndex = reader.ReadUInt32(),
				BitLen = reader.ReadInt32()
			};
			KSProcessData ksProcessData = (KSProcessData)baseObject;
			// Entries go to AvailableKSEntries until a second supported-entry array has been
			// opened on this process data, and to AvailableKSEntriesForAllAxes after that.
			if (!ksProcessData.IsReadingAvailableKSEntriesForAllAxesStarted)
				ksProcessData.AvailableKSEntries.Add(supportedEntryInfo);
			else
				ksProcessData.AvailableKSEntriesForAllAxes.Add(supportedEntryInfo);
			objectStack[level] = supportedEntryInfo;
		}

		public static void ReadKSSupportedEntryInfoArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			KSProcessData ksProcessData = (KSProcessData)curObject;
			// The first array creates AvailableKSEntries. Any later array only raises the flag and
			// creates no list, so AvailableKSEntriesForAllAxes must already be non-null for
			// entries to be added to it.
			if (ksProcessData.AvailableKSEntries == null)
				ksProcessData.AvailableKSEntries = new SmartCollection<KSSupportedEntryInfo>();
			else
				ksProcessData.IsReadingAvailableKSEntriesForAllAxesStarted = true;
		}

		public static void ReadKSVendorSpecificType(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			KSVendorSpecificType vendorSpecificType = new KSVendorSpecificType()
			{
				VendorSpecific = ESIDataReader.ReadLongString(reader)
			};
			// The vendor-specific block belongs to either a device or a module. For any other
			// parent it is attached to nothing, but it is still stored in objectStack.
			if (baseObject is DeviceType)
				((DeviceType)baseObject).VendorSpecific = vendorSpecificType;
			else if (baseObject is ModuleType)
				((ModuleType)baseObject).VendorSpecific = vendorSpecificType;
			objectStack[level] = vendorSpecificType;
		}

		public static void ReadKSDeviceInfo(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// The layout is fixed at 62 bytes plus the display name: ten booleans and thirteen
			// 4-byte values, with no version-gated fields. Reads must follow the stored order
			// exactly.
			KSDeviceInfo ksDeviceInfo = new KSDeviceInfo()
			{
				IsDrive = reader.ReadBoolean(),
				DisplayName = ESIDataReader.ReadLongString(reader),
				MinimumCycleTime = reader.ReadInt32(),
				CycleTimeInterval = reader.ReadInt32(),
				DefaultResolution = reader.ReadInt32(),
				IsResolutionObjectSupported = reader.ReadBoolean(),
				ResolutionObjectIndex = reader.ReadUInt32(),
				ResolutionObjectSubIndex = reader.ReadUInt32(),
				ResolutionObjectBitLen = reader.ReadInt32(),
				DriveChannelCount = reader.ReadInt32(),
				SlotObjectIndexIncrement = reader.ReadUInt32(),
				SlotPdoIndexIncrement = reader.ReadUInt32(),
				DownloadModuleAddressList = reader.ReadBoolean(),
				DownloadModuleIdentList = reader.ReadBoolean(),
				DownloadModuleIdentListUsingCompleteAccess = reader.ReadBoolean(),
				IsPositiveOverTravelSupported = reader.ReadBoolean(),
				IsNegativeOverTravelSupported = reader.ReadBoolean(),
				PotOffset = reader.ReadInt32(),
				NotOffset = reader.ReadInt32(),
				IsPotInverted = reader.ReadBoolean(),
				IsNotInverted = reader.ReadBoolean(),
				MotionProtocol = (MotionProtocol)reader.ReadInt32(),
				IsModularDeviceProfileType = reader.ReadBoolean(),
				ModularDeviceProfileType = (ModularDeviceProfileType)reader.ReadInt32()
			};
			((KSVendorSpecificType)baseObject).KSDeviceInfo = ksDeviceInfo;
			objectStack[level] = ksDeviceInfo;
		}

		public static void ReadKSModuleInfo(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// This uses the device-info layout without the cycle-time, slot-increment,
			// download-list and modular-profile fields. That leaves six booleans and ten 4-byte
			// values, 46 bytes plus the display name.
			KSModuleInfo ksModuleInfo = new KSModuleInfo()
			{
				IsDrive = reader.ReadBoolean(),
				DisplayName = ESIDataReader.ReadLongString(reader),
				InputLength = reader.ReadInt32(),
				OutputLength = reader.ReadInt32(),
				DefaultResolution = reader.ReadInt32(),
				IsResolutionObjectSupported = reader.ReadBoolean(),
				ResolutionObjectIndex = reader.ReadUInt32(),
				ResolutionObjectSubIndex = reader.ReadUInt32(),
				ResolutionObjectBitLen = reader.ReadInt32(),
				DriveChannelCount = reader.ReadInt32(),
				IsPositiveOverTravelSupported = reader.ReadBoolean(),
				IsNegativeOverTravelSupported = reader.ReadBoolean(),
				PotOffset = reader.ReadInt32(),
				NotOffset = reader.ReadInt32(),
				IsPotInverted = reader.ReadBoolean(),
				IsNotInverted = reader.ReadBoolean(),
				MotionProtocol = (MotionProtocol)reader.ReadInt32()
			};
			((KSVendorSpecificType)baseObject).KSModuleInfo = ksModuleInfo;
			objectStack[level] = ksModuleInfo;
		}

		public static void ReadKSPdo(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// A version-1 payload is 22 bytes plus the name. Versions 2 and 3 each append one
			// boolean, ExcludedFromDriveChannel and then Mandatory.
			KSPdo ksPdo = new KSPdo()
			{
				Index = reader.ReadUInt32(),
				Fixed = reader.ReadBoolean(),
				Name = ESIDataReader.ReadLongString(reader),
				DefaultSm = reader.ReadInt32(),
				ManualSm = reader.ReadInt32(),
				MaxEntryCount = reader.ReadInt32(),
				CorrectedBitLen = reader.ReadInt32(),
				Virtual = reader.ReadBoolean()
			};
			if (dbVersion >= 2U)
				ksPdo.ExcludedFromDriveChannel = reader.ReadBoolean();
			if (dbVersion >= 3U)
				ksPdo.Mandatory = reader.ReadBoolean();
			// Until the second PDO array creates TxPdo, every PDO goes to RxPdo; after that, all
			// go to TxPdo.
			if (((KSProcessData)baseObject).TxPdo == null)
				((KSProcessData)baseObject).RxPdo.Add(ksPdo);
			else
				((KSProcessData)baseObject).TxPdo.Add(ksPdo);
			objectStack[level] = ksPdo;
		}

		public static void ReadKSPdoArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			// The first array creates RxPdo and the second creates TxPdo; a third array on the
			// same process data changes nothing.
			if (((KSProcessData)curObject).RxPdo == null)
				((KSProcessData)curObject).RxPdo = new SmartCollection<KSPdo>();
			else if (((KSProcessData)curObject).TxPdo == null)
				((KSProcessData)curObject).TxPdo = new SmartCollection<KSPdo>();
		}

		public static void ReadDeviceAdditional(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// The record holds only the device identity: vendor, product code and revision, 12
			// bytes in all.
			DeviceAux deviceAux = new DeviceAux()
			{
				Vendor = reader.ReadUInt32(),
				ProductCode = reader.ReadUInt32(),
				RevisionNo = reader.ReadUInt32()
			};
			((AuxData)baseObject).DeviceAuxes.Add(deviceAux);
			objectStack[level] = deviceAux;
		}

		public static void ReadDeviceAdditionalArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			((AuxData)curObject).DeviceAuxes = new System.Collections.ObjectModel.ObservableCollection<DeviceAux>();
		}

		public static void ReadKSMdpSettings(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// A single boolean is read, and the result replaces any MdpSettings already on the
			// device info.
			KSMdpSettings ksMdpSettings = new KSMdpSettings()
			{
				AllSlotsAreFixed = reader.ReadBoolean()
			};
			((KSDeviceInfo)baseObject).MdpSettings = ksMdpSettings;
			objectStack[level] = ksMdpSettings;
		}

		public static void ReadModuleSettingsOverride(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// Two UInt32 idents (8 bytes) are appended to the list that
			// ReadModuleSettingsOverrideArray created.
			ModuleSettingsOverride settingsOverride = new ModuleSettingsOverride()
			{
				TargetModuleIdent = reader.ReadUInt32(),
				SettingsModuleIdent = reader.ReadUInt32()
			};
			((KSMdpSettings)baseObject).ModuleSettingsOverrides.Add(settingsOverride);
			objectStack[level] = settingsOverride;
		}

		public static void ReadModuleSettingsOverrideArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			((KSMdpSettings)curObject).ModuleSettingsOverrides = new SmartCollection<ModuleSettingsOverride>();
		}

		public static void ReadFixedSlots(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// Two UInt32 values (8 bytes) are appended to the list that ReadFixedSlotsArray
			// created.
			FixedSlot fixedSlot = new FixedSlot()
			{
				SlotId = reader.ReadUInt32(),
				ModuleIdent = reader.ReadUInt32()
			};
			((KSMdpSettings)baseObject).FixedSlots.Add(fixedSlot);
			objectStack[level] = fixedSlot;
		}

		public static void ReadFixedSlotsArray(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			((KSMdpSettings)curObject).FixedSlots = new SmartCollection<FixedSlot>();
		}

		public static void ReadKSHexList(
		  uint length,
		  int level,
		  object[] objectStack,
		  object baseObject,
		  object curObject,
		  BinaryReader reader,
		  uint dbVersion)
		{
			if ((long)length <= ESIDataDefinitions.HEADER_SIZE)
				return;
			// The hex list is kept as one long string and is not parsed here; it becomes the PDO's
			// ExcludePdos.
			KSHexList ksHexList = new KSHexList()
			{
				Values = ESIDataReader.ReadLongString(reader)
			};
			((KSPdo)baseObject).ExcludePdos = ksHexList;
			objectStack[level] = ksHexList;
		}
	}
}
