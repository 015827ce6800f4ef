/*
 * Rebuilds an ESI object tree from a flat DAT byte buffer made of records, each an 8-byte header
 * (UInt32 total length, UInt16 type, UInt16 level) followed by a payload. BytesToClass walks the
 * records in order, reads the first one with a caller-supplied root reader, and hands every later
 * record to a handler picked by type from ReaderDictionary, or to ESIDataSwitchReader when the
 * type is not mapped. All handlers share one object stack indexed by level: a record's parent is
 * the object last stored one level up, and a handler that creates an object stores it at its own
 * level so deeper records attach to it. Array records put an empty collection on the object
 * already at their own level, and item records one level deeper add to that collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ESIParser;
using System.IO;
using System.Collections.Generic;
using System;

namespace ESIBase
{
    using static ESIDataDefinitions;

    public static class ESIDataReader
    {
        /// <summary>
        /// Maps a record type to its handler; handlers come both from this class and from
        /// ESIDataKSReader, and any type missing here falls through to ESIDataSwitchReader.Read in
        /// BytesToClass.
        /// </summary>
        private static readonly Dictionary<DataType, ReaderDelegate> ReaderDictionary = new Dictionary<DataType, ReaderDelegate>()
        {
            {DataType.dataEtherCATInfoArray, ReadEtherCATInfoArray},
            {DataType.dataEtherCATInfo, ReadEtherCATInfo},
            {DataType.dataDescription, ReadDescription},
            {DataType.dataDevices, ReadDevices},
            {DataType.dataDeviceTypeArray, ReadDeviceTypeArray},
            {DataType.dataDeviceType, ReadDeviceType},
            {DataType.dataPhysicsTypeClass, ReadPhysicsType},
            {DataType.dataDeviceTypeAlternativeType, ReadDeviceTypeAlternativeType},
            {DataType.dataDeviceTypeDc, ReadDeviceTypeDc},
            {DataType.dataOpModeArray, ReadOpModeArray },
            {DataType.dataOpMode, ReadOpMode },
            {DataType.dataOpModeCycleTimeSync0, ReadOpModeCycleTimeSync0 },
            {DataType.dataCycleTimeSync1Class, ReadOpModeCycleTimeSync1 },
            {DataType.dataOpModeShiftTimeSync0Class, ReadOpModeShiftTimeSync0 },
            {DataType.dataAppliedEntry, ESIDataKSReader.ReadAppliedEntry },
            {DataType.dataAppliedEntryArray, ESIDataKSReader.ReadAppliedEntryArray },
            {DataType.dataCorrectedEntry, ESIDataKSReader.ReadCorrectedEntry },
            { DataType.dataCorrectedEntryArray, ESIDataKSReader.ReadCorrectedEntryArray },
            {DataType.dataSelectedEntry, ESIDataKSReader.ReadSelectedEntry },
            {DataType.dataSelectedEntryArray, ESIDataKSReader.ReadSelectedEntryArray },
            {DataType.dataKSAccessModeSm, ESIDataKSReader.ReadKSAccessModeSm },
            {DataType.dataKSProcessData, ESIDataKSReader.ReadKSProcessData },
            {DataType.dataKSSetting, ESIDataKSReader.ReadKSSetting },
            {DataType.dataKSSettingArray, ESIDataKSReader.ReadKSSettingArray },
            {DataType.dataKSSupportedEntryInfo, ESIDataKSReader.ReadKSSupportedEntryInfo },
            {DataType.dataKSSupportedEntryInfoArray, ESIDataKSReader.ReadKSSupportedEntryInfoArray },
            {DataType.dataKSVendorSpecificType, ESIDataKSReader.ReadKSVendorSpecificType },
            {DataType.dataKSDeviceInfo, ESIDataKSReader.ReadKSDeviceInfo },
            {DataType.dataKSModuleInfo, ESIDataKSReader.ReadKSModuleInfo },
            {DataType.dataKSPdo, ESIDataKSReader.ReadKSPdo },
            {DataType.dataKSPdoArray, ESIDataKSReader.ReadKSPdoArray },
            {DataType.dbDeviceAux, ESIDataKSReader.ReadDeviceAdditional },
            {DataType.dbDeviceAuxArray, ESIDataKSReader.ReadDeviceAdditionalArray },
            {DataType.dataKSMdpSettings, ESIDataKSReader.ReadKSMdpSettings },
            {DataType.dataModuleSettingsOverride, ESIDataKSReader.ReadModuleSettingsOverride },
            {DataType.dataModuleSettingsOverrideArray, ESIDataKSReader.ReadModuleSettingsOverrideArray },
            {DataType.dataFixedSlot, ESIDataKSReader.ReadFixedSlots },
            {DataType.dataFixedSlotArray, ESIDataKSReader.ReadFixedSlotsArray },
            {DataType.dataKSHexList, ESIDataKSReader.ReadKSHexList }
        };

        /// <summary>
        /// Shared handler shape. length counts the header plus payload, baseObject is
        /// objectStack[level - 1] and curObject is objectStack[level] as they were before the
        /// handler runs; the reader sits just past the header.
        /// </summary>
        private delegate void ReaderDelegate(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion);

        /// <summary>
        /// Reads an Int32 length prefix followed by that many characters, as used by
        /// ReadLongString.
        /// </summary>
        private static string ReadString(BinaryReader reader)
        {
            var len = reader.ReadInt32();
            // A negative prefix cannot be a length, so the whole read fails with
            // InvalidDataException instead of returning a string.
            if (len < 0)
            {
                throw new InvalidDataException("Invalid string length in DAT data.");
            }
            // The count is clamped to the bytes left in the stream, so a prefix of 10 with 4 bytes
            // remaining asks ReadChars for only 4.
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            return new string(reader.ReadChars((int)Math.Min(len, remaining)));
        }

        /// <summary>
        /// Convert a byte stream to an ESI based object.
        /// </summary>
        /// <param name="bytes">Byte stream to use to deserialize to an object.</param>
        /// <param name="rootType">Root object type, used to ensure correct root object deserialization.</param>
        /// <param name="readRootObject">Function used to deserialize the root object. These functions read the known
        /// number of bytes for their types and ensure that the reader offset is properly placed to the next object.</param>
        /// <param name="dbVersion">DAT database version. This is used for determining if some fields have been from
        /// the current DAT file.</param>
        /// <returns></returns>
        public static object BytesToClass(byte[] bytes, DataType rootType, Func<BinaryReader, object> readRootObject, uint dbVersion)
        {
            object baseObject = null;
            object result = null;
            // Using 0x100 is a magic number presumption. Minimal testing indicates that this will suffice.
            var objctStack = new object[0x100];
            List<DataType> allTypes = new List<DataType>();
            bool readRoot = true;
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Empty input never enters the loop, so BytesToClass returns null.
                    while (reader.BaseStream.Position < bytes.Length)
                    {
                        long objectStart = reader.BaseStream.Position;
                        // Header fields are read in fixed order: 4-byte length, 2-byte type,
                        // 2-byte level, 8 bytes in all.
                        uint curLength = reader.ReadUInt32();
                        DataType curType = (DataType)reader.ReadUInt16();
                        ushort curLevel = reader.ReadUInt16();
                        // The level indexes objectStack, so any level of 0x100 or more aborts the
                        // whole read with null.
                        if (curLevel >= objctStack.Length)
                        {
                            return null;
                        }
                        // A record shorter than a header or running past the buffer aborts
                        // everything; with a 100-byte buffer, a record at offset 90 claiming 16
                        // bytes ends at 106 and yields null.
                        if (curLength < HEADER_SIZE || objectStart + curLength > bytes.Length)
                        {
                            return null;
                        }
                        allTypes.Add(curType);
                        // At level 0 there is no parent slot, so baseObject keeps the value it had
                        // after the previous record.
                        if (curLevel > 0)
                            baseObject = objctStack[curLevel - 1];
                        object curObject = objctStack[curLevel];
                        // The very first object read should always be the base data object. If not
                        // read it first then bail.
                        if (readRoot)
                        {
                            if (curType != rootType)
                            {
                                return null;
                            }
                            // The root record must carry a payload for the root reader to consume;
                            // a header-only root yields null.
                            if (curLength <= HEADER_SIZE)
                            {
                                return null;
                            }
                            // The root reader consumes its own fields; the seek below moves to the
                            // next record however many bytes it read.
                            result = readRootObject.Invoke(reader);
                            // Storing the root at its level makes it the parent of level+1 records
                            // and the curObject of array records at the same level.
                            objctStack[curLevel] = result;
                            readRoot = false;
                        }
                        else if (ReaderDictionary.TryGetValue(curType, out var readDelegate))
                        {
                            readDelegate(curLength, curLevel, objctStack, baseObject, curObject, reader, dbVersion);
                        }
                        else
                        {
                            ESIDataSwitchReader.Read(curType, baseObject, curObject, objctStack, reader, curLength, curLevel, dbVersion);
                        }
                        // Always reset to the start of the next object so regardless on what has been read we go from there.
                        reader.BaseStream.Seek(objectStart + curLength, SeekOrigin.Begin);
                    }
                }
            }
            // The root object, now filled in by the handlers through the shared stack, or null
            // when no record was read.
            return result;
        }

        /// <summary>
        /// Root reader fitting the readRootObject parameter: three fields, UInt32 then two Int32,
        /// 12 bytes read in this order.
        /// </summary>
        public static object ReadKSDataHeader(BinaryReader reader)
        {
            return new KSDataHeader()
            {
                Version = reader.ReadUInt32(),
                NumDevices = reader.ReadInt32(),
                NumModules = reader.ReadInt32()
            };
        }

        /// <summary>
        /// Root reader fitting readRootObject that consumes a single UInt32 version.
        /// </summary>
        public static object ReadAdditional(BinaryReader reader)
        {
            return new AuxData()
            {
                Version = reader.ReadUInt32()
            };
        }

        private static void ReadEtherCATInfo(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            // A header-only record creates nothing and leaves objectStack[level] as it was, so any
            // children at level+1 attach to whatever object was last stored there.
            if (length <= HEADER_SIZE)
            {
                return;
            }
            EtherCATInfo curItem = new EtherCATInfo()
            {
                Version = reader.ReadLongString(),
                InfoReference = reader.ReadLongString()
            };
            ((KSDataHeader)baseObject).EtherCatInfoList.Add(curItem);
            // Pushing the new item makes it the parent of the following level+1 records such as
            // its Description.
            objectStack[level] = curItem;
        }

        private static void ReadEtherCATInfoArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            // The array record shares its owner's level, so curObject is the KSDataHeader itself;
            // EtherCATInfo records one level deeper then see that header as baseObject and add to
            // this list.
            var list = new List<EtherCATInfo>();
            ((KSDataHeader)curObject).EtherCatInfoList = list;
        }

        private static void ReadDescription(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            // Description has no payload fields here; it is created and pushed so that Devices
            // records can attach to it.
            var desc = new Description();
            ((EtherCATInfo)baseObject).Descriptions = desc;
            objectStack[level] = desc;
        }

        private static void ReadDevices(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            var devices = new Devices();
            ((Description)baseObject).Devices = devices;
            objectStack[level] = devices;
        }

        private static void ReadDeviceTypeArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            // Same pattern as the EtherCATInfo array: the list goes on the Devices object at this
            // level, and DeviceType records at level+1 add to it.
            var list = new ObservableCollection<DeviceType>();
            ((Devices)curObject).Device = list;
        }

        private static void ReadDeviceType(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }

            // The core reader is public so the same byte layout can be read outside this record
            // dispatch.
            DeviceType curItem = ReadDeviceTypeCore(reader);
            ((Devices)baseObject).Device.Add(curItem);
            objectStack[level] = curItem;
        }

        /// <summary>
        /// Reads one UInt32, one one-byte Boolean and seven length-prefixed strings in exactly this
        /// order; C# evaluates object initializers in textual order, so reordering the properties
        /// changes which bytes land in which field.
        /// </summary>
        public static DeviceType ReadDeviceTypeCore(BinaryReader reader)
        {
            return new DeviceType()
            {
                Crc32 = reader.ReadUInt32(),
                Invisible = reader.ReadBoolean(),
                Comment = reader.ReadLongString(),
                GroupType = reader.ReadLongString(),
                Image16x14 = reader.ReadLongString(),
                ImageData16x14 = reader.ReadLongString(),
                ImageFile16x14 = reader.ReadLongString(),
                Name = reader.ReadLongString(),
                URL = reader.ReadLongString()
            };
        }

        private static void ReadPhysicsType(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }

            var physicsType = new PhysicsTypeClass()
            {
                Physics = reader.ReadLongString(),
            };
            ((DeviceType)baseObject).PhysicsForDatSerialize = physicsType;
            objectStack[level] = physicsType;
        }

        private static void ReadDeviceTypeAlternativeType(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }
            // Payload is two UInt32 values (8 bytes) followed by one length-prefixed string.
            DeviceTypeAlternativeType curItem = new DeviceTypeAlternativeType()
            {
                ProductCode = reader.ReadUInt32(),
                RevisionNo = reader.ReadUInt32(),
                AlternativeType = reader.ReadLongString()
            };
            ((DeviceType)baseObject).AlternativeType = curItem;
            objectStack[level] = curItem;
        }

        private static void ReadDeviceTypeDc(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }
            // Five Booleans of one byte each, so the payload read is 5 bytes.
            DeviceTypeDc curItem = new DeviceTypeDc()
            {
                ExternalRefClock = reader.ReadBoolean(),
                PotentialReferenceClock = reader.ReadBoolean(),
                TimeLoopControlOnly = reader.ReadBoolean(),
                Unknown64Bit = reader.ReadBoolean(),
                UnknownFRMW = reader.ReadBoolean()
            };
            ((DeviceType)baseObject).Dc = curItem;
            objectStack[level] = curItem;
        }

        private static void ReadOpModeArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            // The list is attached to the DeviceTypeDc at this level; OpMode records one level
            // deeper add to it through ReadOpMode.
            var list = new ObservableCollection<OpMode>();
            ((DeviceTypeDc)curObject).OpMode = list;
        }

        private static void ReadOpMode(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }
            OpMode curItem = new OpMode()
            {
                AssignActivate = reader.ReadUInt32(),
                Desc = reader.ReadLongString(),
                Name = reader.ReadLongString()
            };
            // If the parent is DeviceTypeDc, this is the standard list of OpModes. but if its a KSDeviceInfo
            // then this opMode is the selected opMode so set is as such. Should never be anything but those
            // two cases.
            if (baseObject is DeviceTypeDc)
            {
                ((DeviceTypeDc)baseObject).OpMode.Add(curItem);
            }
            else
            {
                ((KSDeviceInfo)baseObject).SelectedOpMode = curItem;
            }
            // Pushed so that the sync timing records at level+1 can set themselves on this OpMode.
            objectStack[level] = curItem;
        }

        private static void ReadOpModeCycleTimeSync0(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }
            // Two Int32 values, 8 bytes, read as factor then cycle time.
            OpModeCycleTimeSync0 curItem = new OpModeCycleTimeSync0()
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync0 = reader.ReadInt32()
            };
            ((OpMode)baseObject).CycleTimeSync0 = curItem;
            objectStack[level] = curItem;
        }

        private static void ReadOpModeCycleTimeSync1(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }
            // Same two-Int32 layout as the Sync0 cycle time, stored on the parent OpMode's
            // CycleTimeSync1.
            CycleTimeSync1Class curItem = new CycleTimeSync1Class()
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync1 = reader.ReadInt32()
            };
            ((OpMode)baseObject).CycleTimeSync1 = curItem;
            objectStack[level] = curItem;
        }

        private static void ReadOpModeShiftTimeSync0(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader, uint dbVersion)
        {
            if (length <= HEADER_SIZE)
            {
                return;
            }
            // Payload is Int32, one-byte Boolean, then three Int32 values: 4 + 1 + 4 + 4 + 4 = 17
            // bytes.
            OpModeShiftTimeSync0Class curItem = new OpModeShiftTimeSync0Class()
            {
                Factor = reader.ReadInt32(),
                Input = reader.ReadBoolean(),
                InputDelayTime = reader.ReadInt32(),
                OutputDelayTime = reader.ReadInt32(),
                OpModeShiftTimeSync0 = reader.ReadInt32()
            };
            ((OpMode)baseObject).ShiftTimeSync0 = curItem;
            objectStack[level] = curItem;
        }

        /// <summary>
        /// Extension form so handlers here and in ESIDataKSReader can call reader.ReadLongString();
        /// it shares the length check and clamping of ReadString.
        /// </summary>
        public static string ReadLongString(this BinaryReader reader)
        {
            return ESIDataReader.ReadString(reader);
        }
    }
}
