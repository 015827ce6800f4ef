/*
 * Record handlers that ESIDataReader.BytesToClass looks up in its ReaderDictionary, each turning
 * one binary record's payload into part of a KS device description tree. An item handler reads its
 * payload fields in a fixed order and attaches the new object to the parent passed as baseObject,
 * which is the object held one level up. It then stores the object in objectStack at its own level
 * so that deeper records attach to it. An Array handler reads no payload and creates an empty
 * collection on curObject, the object already held at the same level; it has to run before the
 * item records that add to that collection.
 */
using ESIParser;
using ESIBase;
using System.IO;

namespace ESIBase43
{
    public static class ESIDataKSReader
    {
        public static void ReadAppliedEntry(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            // A record no longer than its header has no payload. Returning here creates nothing
            // and leaves objectStack[level] holding the object stored there earlier, so any deeper
            // records that follow attach to that older object.
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // C# evaluates object initializers top to bottom, so this order is the byte layout:
            // five 4-byte values, 20 payload bytes in all.
            var data = new AppliedEntry
            {
                Entry = (KSSupportedEntry)reader.ReadInt32(),
                Index = reader.ReadUInt32(),
                SubIndex = reader.ReadUInt32(),
                Offset = reader.ReadInt32(),
                BitLen = reader.ReadInt32(),    
            };
            ((KSPdo)baseObject).AppliedEntries.Add(data);

            // Child records one level deeper find this entry as their parent through this slot.
            objectStack[level] = data;
        }
        /// <summary>
        /// ReadAppliedEntry adds to AppliedEntries, so this record must come before them. A second
        /// array record replaces the collection and drops the entries already read.
        /// </summary>
        public static void ReadAppliedEntryArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            ((KSPdo)curObject).AppliedEntries = new RennoLix.KINGSTAR.AppCore.SmartCollection<AppliedEntry>();
        }

        /// <summary>
        /// Same early return and parent rules as ReadAppliedEntry. The payload also holds a
        /// length-prefixed name, so its size varies.
        /// </summary>
        public static void ReadCorrectedEntry(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // Unlike AppliedEntry, Entry comes after index, subindex and name here. Offset and
            // BitLen close the record.
            var data = new CorrectedEntry
            {
                Index = reader.ReadUInt32(),
                SubIndex = reader.ReadUInt32(),
                Name = ESIDataReader.ReadLongString(reader),
                Entry = (KSSupportedEntry)reader.ReadInt32(),
                Offset = reader.ReadInt32(),
                BitLen = reader.ReadInt32()      
            };

            ((KSPdo)baseObject).EntriesCorrection.Add(data);

            objectStack[level] = data;
        }
        /// <summary>
        /// Must come before the CorrectedEntry records that fill EntriesCorrection on the same
        /// KSPdo.
        /// </summary>
        public static void ReadCorrectedEntryArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            ((KSPdo)curObject).EntriesCorrection = new RennoLix.KINGSTAR.AppCore.SmartCollection<CorrectedEntry>();
        }

        public static void ReadSelectedEntry(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if( length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // Layout is two 32-bit indexes, a length-prefixed name and a 32-bit Entry, with no
            // offset or bit length.
            var data = new SelectedEntry
            {
                Index = reader.ReadUInt32(),
                SubIndex = reader.ReadUInt32(),
                Name = ESIDataReader.ReadLongString(reader),
                Entry = (KSSupportedEntry)reader.ReadInt32(),
            };
            ((KSPdo)baseObject).EntriesSelection.Add(data);

            objectStack[level] = data;
        }
        /// <summary>
        /// Creates the list that ReadSelectedEntry adds to. Any earlier list on this KSPdo is
        /// replaced.
        /// </summary>
        public static void ReadSelectedEntryArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            ((KSPdo)curObject).EntriesSelection = new RennoLix.KINGSTAR.AppCore.SmartCollection<SelectedEntry>();
        }

        /// <summary>
        /// The parent KSPdo holds a single access mode, so a second record of this type overwrites
        /// the first rather than adding to it.
        /// </summary>
        public static void ReadKSAccessModeSm(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // Seven 32-bit integers, 28 payload bytes, read in declaration order.
            var data = new KSAccessModeSm
            {
                P = reader.ReadInt32(),
                V = reader.ReadInt32(),
                T =reader.ReadInt32(),
                PV = reader.ReadInt32(),
                VP = reader.ReadInt32(),
                PVT = reader.ReadInt32(),
                VPT = reader.ReadInt32(),
            };
            ((KSPdo)baseObject).AccessModeSm = data;
            

            objectStack[level] = data;
        }

        /// <summary>
        /// Attaches to a KSDeviceInfo parent. Its AvailableKSEntries, RxPdo and TxPdo collections
        /// come from later array records at this same level.
        /// </summary>
        public static void ReadKSProcessData(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // 14 payload bytes: a 32-bit type, two one-byte booleans (ReadBoolean consumes a
            // single byte), then two 32-bit values.
            var data = new KSProcessData
            {
                Type = (PdoConfigType)reader.ReadInt32(),
                PdoConfigByRuntime = reader.ReadBoolean(),
                PdoAssignByRuntime = reader.ReadBoolean(),
                TxPdoForApiType = reader.ReadUInt32(),
                RxPdoForApiType = reader.ReadUInt32()            
            };
            ((KSDeviceInfo)baseObject).ProcessData = data;
            // Stored so that its supported-entry and PDO records, one level deeper, can reach it
            // as their parent.
            objectStack[level] = data;
        }

        /// <summary>
        /// Key and value are each a 32-bit count followed by characters, so the payload length
        /// varies with the text.
        /// </summary>
        public static void ReadKSSetting(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            var data = new KSSetting
            {
                Key = ESIDataReader.ReadLongString(reader),
                Value = ESIDataReader.ReadLongString(reader),
            };
            ((KSDeviceInfo)baseObject).AdditionalSettings.Add(data);

            objectStack[level] = data;
        }
        /// <summary>
        /// Must come before ReadKSSetting adds settings, or the Add has no collection to use.
        /// </summary>
        public static void ReadKSSettingArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            ((KSDeviceInfo)curObject).AdditionalSettings = new RennoLix.KINGSTAR.AppCore.SmartCollection<KSSetting>();
        }

        public static void ReadKSSupportedEntryInfo(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // 16 payload bytes: Entry, Index, SubIndex and BitLen, each 4 bytes.
            var data = new KSSupportedEntryInfo
            {
                Entry = (KSSupportedEntry)reader.ReadInt32(),
                Index = reader.ReadUInt32(),
                SubIndex = reader.ReadUInt32(),
                BitLen = reader.ReadInt32(),
            };
            ((KSProcessData)baseObject).AvailableKSEntries.Add(data);

            objectStack[level] = data;
        }
        /// <summary>
        /// Creates the AvailableKSEntries list on the KSProcessData at this level, replacing any
        /// earlier one.
        /// </summary>
        public static void ReadKSSupportedEntryInfoArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            ((KSProcessData)curObject).AvailableKSEntries = new RennoLix.KINGSTAR.AppCore.SmartCollection<KSSupportedEntryInfo>();
        }

        /// <summary>
        /// Attaches to either a DeviceType or a ModuleType parent.
        /// </summary>
        public static void ReadKSVendorSpecificType(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            var data = new KSVendorSpecificType
            {
                VendorSpecific = ESIDataReader.ReadLongString(reader),
            };
            if (baseObject is DeviceType)
            {
                ((DeviceType)baseObject).VendorSpecific = data;
            }
            else if (baseObject is ModuleType)
            {
                ((ModuleType)baseObject).VendorSpecific = data;
            }

            objectStack[level] = data;
        }

        public static void ReadKSDeviceInfo(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // The display name string comes second, so every field after it sits at an offset that
            // depends on the name length. Booleans take one byte and the other fields take four.
            var data = new KSDeviceInfo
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
                ModularDeviceProfileType = (ModularDeviceProfileType)reader.ReadInt32(),              
            };
            ((KSVendorSpecificType)baseObject).KSDeviceInfo = data;
            // Kept at this level so that settings, process data and a selected OpMode one level
            // deeper attach here.
            objectStack[level] = data;
        }

        /// <summary>
        /// Leading layout matches KSDeviceInfo, but input and output lengths replace the cycle-time
        /// fields. The slot increments, module-list flags and modular profile fields are absent.
        /// </summary>
        public static void ReadKSModuleInfo(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            var data = new KSModuleInfo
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
                MotionProtocol = (MotionProtocol)reader.ReadInt32(),          
            };
            ((KSVendorSpecificType)baseObject).KSModuleInfo = data;

            objectStack[level] = data;
        }

        public static void ReadKSPdo(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            var data = new KSPdo
            {
                Index = reader.ReadUInt32(),
                Fixed = reader.ReadBoolean(),
                Name = ESIDataReader.ReadLongString(reader),
                DefaultSm = reader.ReadInt32(),
                ManualSm = reader.ReadInt32(),
                MaxEntryCount = reader.ReadInt32(),
                CorrectedBitLen = reader.ReadInt32(),
                Virtual = reader.ReadBoolean(),          
            };
            // TxPdo stays null until the second PDO array record runs, so PDO records between the
            // first and second array records go to RxPdo. Those after the second go to TxPdo.
            if (((KSProcessData)baseObject).TxPdo == null)
            {
                ((KSProcessData)baseObject).RxPdo.Add(data);
            }
            else
            {
                ((KSProcessData)baseObject).TxPdo.Add(data);
            }

            objectStack[level] = data;
        }
        /// <summary>
        /// The first array record for a KSProcessData creates RxPdo, the second creates TxPdo, and
        /// any later one changes nothing. For example, the sequence array, pdo, pdo, array, pdo
        /// puts two PDOs in RxPdo and one in TxPdo.
        /// </summary>
        public static void ReadKSPdoArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (((KSProcessData)curObject).RxPdo == null)
            {
                ((KSProcessData)curObject).RxPdo = new RennoLix.KINGSTAR.AppCore.SmartCollection<KSPdo>();
            }
            else
            {
                if (((KSProcessData)curObject).TxPdo == null)
                {
                    ((KSProcessData)curObject).TxPdo = new RennoLix.KINGSTAR.AppCore.SmartCollection<KSPdo>();
                }
            }
        }

        public static void ReadDeviceAdditional(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // Three 32-bit values, 12 payload bytes, added to the DeviceAuxes of the AuxData root
            // that ReadAdditional built.
            var data = new DeviceAux
            {
                Vendor = reader.ReadUInt32(),
                ProductCode = reader.ReadUInt32(),
                RevisionNo = reader.ReadUInt32(),

            };
            ((AuxData)baseObject).DeviceAuxes.Add(data);

            objectStack[level] = data;
        }
        /// <summary>
        /// Runs at the AuxData's own level, before the item records at the next level fill it.
        /// </summary>
        public static void ReadDeviceAdditionalArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            ((AuxData)curObject).DeviceAuxes = new System.Collections.ObjectModel.ObservableCollection<DeviceAux>();
        }
    }
}
