/*
 * Rebuilds an object tree from a flat sequence of binary records. Each record is an 8-byte header
 * (32-bit total length, 16-bit type, 16-bit nesting level) followed by a payload. BytesToClass
 * reads the first record with a caller-supplied root reader such as ReadKSDataHeader or
 * ReadAdditional. It hands each later record to a handler from ReaderDictionary, or to
 * ESIDataSwitchReader for types not listed. A 256-slot array keeps the latest object at each
 * level: a handler gets the object one level up as its parent and the object at its own level as
 * the owner of any collection it creates.
 */
using ESIParser;
using ESIBase;
using System;
using System.Collections.Generic;
using System.IO;

namespace ESIBase43
{
    public static class ESIDataReader
    {
        /// <summary>
        /// Reads a 32-bit character count, then that many characters in the reader's encoding. A
        /// count of zero gives an empty string, and a negative count is passed unchanged to
        /// ReadChars.
        /// </summary>
        static string ReadString(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            // The cap compares a character count with remaining bytes, so it bounds reads only
            // where each character takes at least one byte. For example, a count of 100 with 40
            // bytes left reads at most 40 characters.
            if (length > 0 && reader.BaseStream.CanSeek)
            {
                long remaining = Math.Max(0L, reader.BaseStream.Length - reader.BaseStream.Position);
                length = (int)Math.Min(length, remaining);
            }
            return new string(reader.ReadChars(length));
        }

        /// <summary>
        /// Returns the root, or null when the first record has the wrong type or no payload, a
        /// level reaches 256, or a length is below the header size. Records must arrive in tree
        /// order, parents before children and array records before their items.
        /// </summary>
        public static object BytesToClass(byte[] bytes, ESIDataDefinitions.DataType rootType, Func<BinaryReader, object> readRootObject)
        {
            object result = null;
            object rootObject = null;

            object[] tempObjects = new object[256];
            List<ESIDataDefinitions.DataType> dataTypes = new List<ESIDataDefinitions.DataType>();

            // Only the first record is read as the root; every later record goes through the
            // handlers.
            bool isLoadingRootObject = true;
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    // A header needs 8 bytes, so fewer bytes left at the end would make the header
                    // read throw rather than end the loop.
                    while (reader.BaseStream.Position < bytes.Length)
                    {
                        // Read header
                        long headerPosition = reader.BaseStream.Position;
                        // Length counts the header as well as the payload, as the seek at the end
                        // of the loop shows.
                        uint length = reader.ReadUInt32();
                        ESIDataDefinitions.DataType type = (ESIDataDefinitions.DataType)reader.ReadUInt16();
                        ushort level = reader.ReadUInt16();

                        dataTypes.Add(type);

                        // Stops before the level indexes past the end of tempObjects.
                        if (level >= tempObjects.Length)
                        {
                            return null;
                        }

                        // A length shorter than the header cannot advance past this record.
                        if (length < ESIDataDefinitions.HEADER_SIZE)
                        {
                            return null;
                        }

                        // Parent lookup for handlers. At level 0, result is not reset and keeps
                        // the value from the previous record, which is null only until some deeper
                        // record has been read.
                        if (level > 0)
                        {
                            result = tempObjects[level - 1];
                        }

                        // The object already at this level. Handlers receive it as curObject,
                        // while their baseObject parameter receives result, the parent.
                        var baseObject = tempObjects[level];

                        // Read data
                        if (isLoadingRootObject)
                        {
                            // The first record must match the expected root type, so reading a
                            // buffer with the wrong root type gives null instead of a mismatched
                            // tree.
                            if (type != rootType)
                            {
                                return null;
                            }

                            if (length <= ESIDataDefinitions.HEADER_SIZE)
                            {
                                return null;
                            }
                            // The root reader consumes only the root's own fields. Storing the
                            // result at its level, normally 0, makes it the parent of level-1
                            // records and the owner of its array records.
                            rootObject = readRootObject(reader);
                            tempObjects[level] = rootObject;

                            isLoadingRootObject = false;
                        }
                        else
                        {
                            if (ReaderDictionary.TryGetValue(type, out var readerFunc))
                            {
                                // Arguments go in the delegate's order: length, level, stack,
                                // parent, same-level object, reader.
                                readerFunc(length, level, tempObjects, result, baseObject, reader);
                            }
                            else
                            {
                                // Types missing from ReaderDictionary go here, with the same
                                // values in a different argument order.
                                ESIDataSwitchReader.Read(type, result, baseObject, tempObjects, reader, length, level);
                            }
                        }

                        // Check position is correct
                        reader.BaseStream.Seek(headerPosition + length, SeekOrigin.Begin);
                    }
                }
            }

            // The whole tree hangs off this object. Without the root record it would still be
            // null.
            return rootObject;
        }

        /// <summary>
        /// Root reader for KSDataHeader: version, device count and module count, 12 bytes.
        /// EtherCatInfoList is created later by an array record at the root's level.
        /// </summary>
        public static object ReadKSDataHeader(BinaryReader reader)
        {
            return new KSDataHeader
            {
                Version = reader.ReadUInt32(),
                NumDevices = reader.ReadInt32(),
                NumModules = reader.ReadInt32(),
            };
        }

        /// <summary>
        /// Root reader for AuxData, taking only a 4-byte version. DeviceAuxes comes from a later
        /// array record.
        /// </summary>
        public static object ReadAdditional(BinaryReader reader)
        {
            return new AuxData()
            {
                Version = reader.ReadUInt32(),
            };
        }

        /// <summary>
        /// Reads version and info reference strings and adds the result to the KSDataHeader root,
        /// which is this record's parent.
        /// </summary>
        private static void ReadEtherCATInfo(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }

            EtherCATInfo result = new EtherCATInfo();

            result.Version = (reader.ReadLongString());

            result.InfoReference = (reader.ReadLongString());

            ((KSDataHeader)baseObject).EtherCatInfoList.Add(result);

            objectStack[level] = result;
        }

        /// <summary>
        /// Replaces the root's EtherCatInfoList, so it must come before the EtherCATInfo records at
        /// level 1.
        /// </summary>
        private static void ReadEtherCATInfoArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            List<EtherCATInfo> result = new List<EtherCATInfo>();
            ((KSDataHeader)curObject).EtherCatInfoList = result;
        }

        /// <summary>
        /// Has no length check and reads no payload, so a Description is created even for a
        /// header-only record. It replaces any Description already set on the parent EtherCATInfo.
        /// </summary>
        private static void ReadDescription(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            Description result = new Description();
            ((EtherCATInfo)baseObject).Descriptions = result;

            objectStack[level] = result;
        }

        /// <summary>
        /// Like ReadDescription: always creates a Devices container, replaces the parent's, and
        /// stores it so the device type array and items can find it.
        /// </summary>
        private static void ReadDevices(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            Devices result = new Devices();
            ((Description)baseObject).Devices = result;

            objectStack[level] = result;
        }

        /// <summary>
        /// Creates the Device collection on the Devices object at this level, which ReadDeviceType
        /// then adds to.
        /// </summary>
        private static void ReadDeviceTypeArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            System.Collections.ObjectModel.ObservableCollection<DeviceType> result = new System.Collections.ObjectModel.ObservableCollection<DeviceType>();
            ((Devices)curObject).Device = result;
        }

        private static void ReadDeviceType(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }

            var result = ReadDeviceTypeCore(reader);

            ((Devices)baseObject).Device.Add(result);

            objectStack[level] = result;
        }

        /// <summary>
        /// Public so the same layout can be read outside the record loop: a 32-bit CRC, a one-byte
        /// boolean, then seven length-prefixed strings.
        /// </summary>
        public static DeviceType ReadDeviceTypeCore(BinaryReader reader)
        {
            return new DeviceType()
            {
                Crc32 = reader.ReadUInt32(),
                Invisible = reader.ReadBoolean(),
                Comment = reader.ReadLongString(),
                GroupType = reader.ReadLongString(),
                Image16x14 = (reader.ReadLongString()),
                ImageData16x14 = reader.ReadLongString(),
                ImageFile16x14 = (reader.ReadLongString()),
                Name = reader.ReadLongString(),
                URL = reader.ReadLongString(),
            };
        }

        /// <summary>
        /// One length-prefixed string, assigned to the DeviceType parent's PhysicsForDatSerialize.
        /// </summary>
        private static void ReadPhysicsType(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            PhysicsTypeClass result = new PhysicsTypeClass
            {
                Physics = reader.ReadLongString()
            };
            ((DeviceType)baseObject).PhysicsForDatSerialize = result;

            objectStack[level] = result;
        }

        /// <summary>
        /// Two 32-bit values followed by a string; a later record of this type overwrites the
        /// parent's AlternativeType.
        /// </summary>
        private static void ReadDeviceTypeAlternativeType(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            var result = new DeviceTypeAlternativeType
            {
                ProductCode = reader.ReadUInt32(),
                RevisionNo = reader.ReadUInt32(),
                AlternativeType = reader.ReadLongString(),
            };
            ((DeviceType)baseObject).AlternativeType = result;

            objectStack[level] = result;
        }

        /// <summary>
        /// Five one-byte booleans, 5 payload bytes.
        /// </summary>
        private static void ReadDeviceTypeDc(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            var result = new DeviceTypeDc
            {
                ExternalRefClock = reader.ReadBoolean(),
                PotentialReferenceClock = reader.ReadBoolean(),
                TimeLoopControlOnly = reader.ReadBoolean(),
                Unknown64Bit = reader.ReadBoolean(),
                UnknownFRMW = reader.ReadBoolean()
            };
            ((DeviceType)baseObject).Dc = result;

            objectStack[level] = result;
        }

        /// <summary>
        /// Must run on the DeviceTypeDc before its OpMode records, which call Add on this
        /// collection.
        /// </summary>
        private static void ReadOpModeArray(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            System.Collections.ObjectModel.ObservableCollection<OpMode> result = new System.Collections.ObjectModel.ObservableCollection<OpMode>();
            ((DeviceTypeDc)curObject).OpMode = result;
        }

        private static void ReadOpMode(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            var result = new OpMode
            {
                AssignActivate = reader.ReadUInt32(),
                Desc = reader.ReadLongString(),
                Name = reader.ReadLongString(),
            };
            // An OpMode under a DeviceTypeDc joins its list. Under any other parent it is cast to
            // KSDeviceInfo and becomes its single SelectedOpMode, and a parent of a third type
            // fails that cast.
            if (baseObject is DeviceTypeDc)
            {
                ((DeviceTypeDc)baseObject).OpMode.Add(result);
            }
            else
            {
                ((KSDeviceInfo)baseObject).SelectedOpMode = result;
            }

            objectStack[level] = result;
        }

        private static void ReadOpModeCycleTimeSync0(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // Factor then cycle time, 8 bytes, set on the parent OpMode.
            var result = new OpModeCycleTimeSync0
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync0 = reader.ReadInt32()
            };
            ((OpMode)baseObject).CycleTimeSync0 = result;

            objectStack[level] = result;
        }

        private static void ReadOpModeCycleTimeSync1(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // Same 8-byte layout as Sync0, stored in the parent OpMode's CycleTimeSync1.
            CycleTimeSync1Class result = new CycleTimeSync1Class
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync1 = reader.ReadInt32()
            };
            ((OpMode)baseObject).CycleTimeSync1 = result;

            objectStack[level] = result;
        }

        private static void ReadOpModeShiftTimeSync0(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE)
            {
                return;
            }
            // 17 payload bytes: a 32-bit factor, a one-byte boolean, then three 32-bit values.
            var result = new OpModeShiftTimeSync0Class
            {
                Factor = reader.ReadInt32(),
                Input = reader.ReadBoolean(),
                InputDelayTime = reader.ReadInt32(),
                OutputDelayTime = reader.ReadInt32(),
                OpModeShiftTimeSync0 = reader.ReadInt32()
            };
            ((OpMode)baseObject).ShiftTimeSync0 = result;

            objectStack[level] = result;
        }

        /// <summary>
        /// Extension form of ReadString, used as reader.ReadLongString() here and as
        /// ESIDataReader.ReadLongString(reader) in ESIDataKSReader.
        /// </summary>
        public static string ReadLongString(this BinaryReader reader)
        {
            return ReadString(reader);
        }

        /// <summary>
        /// Shared signature for every dictionary handler: record length, level, object stack,
        /// parent, same-level object, reader.
        /// </summary>
        delegate void ReaderDelegate(uint length, int level, object[] objectStack, object baseObject, object curObject, BinaryReader reader);
        /// <summary>
        /// Built with index initializers, so a type listed twice would keep its last handler
        /// without any error. Entries cover handlers from both this class and ESIDataKSReader.
        /// </summary>
        static readonly Dictionary<ESIDataDefinitions.DataType, ReaderDelegate> ReaderDictionary = new Dictionary<ESIDataDefinitions.DataType, ReaderDelegate>
        {
            [ESIDataDefinitions.DataType.dataEtherCATInfoArray] = ReadEtherCATInfoArray,
            [ESIDataDefinitions.DataType.dataEtherCATInfo] = ReadEtherCATInfo,
            [ESIDataDefinitions.DataType.dataDescription] = ReadDescription,
            [ESIDataDefinitions.DataType.dataDevices] = ReadDevices,
            [ESIDataDefinitions.DataType.dataDeviceTypeArray] = ReadDeviceTypeArray,
            [ESIDataDefinitions.DataType.dataDeviceType] = ReadDeviceType,
            [ESIDataDefinitions.DataType.dataPhysicsTypeClass] = ReadPhysicsType,
            [ESIDataDefinitions.DataType.dataDeviceTypeAlternativeType] = ReadDeviceTypeAlternativeType,
            [ESIDataDefinitions.DataType.dataDeviceTypeDc] = ReadDeviceTypeDc,
            [ESIDataDefinitions.DataType.dataOpModeArray] = ReadOpModeArray,
            [ESIDataDefinitions.DataType.dataOpMode] = ReadOpMode,
            [ESIDataDefinitions.DataType.dataOpModeCycleTimeSync0] = ReadOpModeCycleTimeSync0,
            [ESIDataDefinitions.DataType.dataCycleTimeSync1Class] = ReadOpModeCycleTimeSync1,
            [ESIDataDefinitions.DataType.dataOpModeShiftTimeSync0Class] = ReadOpModeShiftTimeSync0,

            [ESIDataDefinitions.DataType.dataAppliedEntry] = ESIDataKSReader.ReadAppliedEntry,
            [ESIDataDefinitions.DataType.dataAppliedEntryArray] = ESIDataKSReader.ReadAppliedEntryArray,
            [ESIDataDefinitions.DataType.dataCorrectedEntry] = ESIDataKSReader.ReadCorrectedEntry,
            [ESIDataDefinitions.DataType.dataCorrectedEntryArray] = ESIDataKSReader.ReadCorrectedEntryArray,
            [ESIDataDefinitions.DataType.dataSelectedEntry] = ESIDataKSReader.ReadSelectedEntry,
            [ESIDataDefinitions.DataType.dataSelectedEntryArray] = ESIDataKSReader.ReadSelectedEntryArray,
            [ESIDataDefinitions.DataType.dataKSAccessModeSm] = ESIDataKSReader.ReadKSAccessModeSm,
            [ESIDataDefinitions.DataType.dataKSProcessData] = ESIDataKSReader.ReadKSProcessData,
            [ESIDataDefinitions.DataType.dataKSSetting] = ESIDataKSReader.ReadKSSetting,
            [ESIDataDefinitions.DataType.dataKSSettingArray] = ESIDataKSReader.ReadKSSettingArray,
            [ESIDataDefinitions.DataType.dataKSSupportedEntryInfo] = ESIDataKSReader.ReadKSSupportedEntryInfo,
            [ESIDataDefinitions.DataType.dataKSSupportedEntryInfoArray] = ESIDataKSReader.ReadKSSupportedEntryInfoArray,
            [ESIDataDefinitions.DataType.dataKSVendorSpecificType] = ESIDataKSReader.ReadKSVendorSpecificType,
            [ESIDataDefinitions.DataType.dataKSDeviceInfo] = ESIDataKSReader.ReadKSDeviceInfo,
            [ESIDataDefinitions.DataType.dataKSModuleInfo] = ESIDataKSReader.ReadKSModuleInfo,
            [ESIDataDefinitions.DataType.dataKSPdo] = ESIDataKSReader.ReadKSPdo,
            [ESIDataDefinitions.DataType.dataKSPdoArray] = ESIDataKSReader.ReadKSPdoArray,
            [ESIDataDefinitions.DataType.dbDeviceAux] = ESIDataKSReader.ReadDeviceAdditional,
            [ESIDataDefinitions.DataType.dbDeviceAuxArray] = ESIDataKSReader.ReadDeviceAdditionalArray,
        };

    }
}
