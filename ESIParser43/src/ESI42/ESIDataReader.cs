/*
 * Rebuilds an object graph of EtherCAT device descriptions from a flat binary buffer of
 * length-prefixed records. BytesToClass walks the buffer one record at a time. Each record header
 * gives a byte length, a data type and a nesting level, and the level indexes a stack that holds
 * the latest object created at each depth, so a record's parent is the stack entry one level up.
 * Types listed in ReaderDictionary are decoded by the delegate readers at the end of the class and
 * the rest by the large switch; both read strings and byte blocks through ReadLength and
 * ReadLongString. After every record the stream is moved to the record's start plus its length,
 * and the KS header record that must come first is returned as the root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using ESIParser;

namespace ESI42
{
    /// <summary>
    /// Keeps no parsing state in static fields apart from the read-only dispatch table. The stack,
    /// the parent and current references and the result all live in locals of BytesToClass, so
    /// separate calls do not share parse state.
    /// </summary>
    public static class ESIDataReader
    {
        /// <summary>
        /// Maps record types to the delegate readers defined below the main method. BytesToClass
        /// checks this table before the switch, so a type listed here never reaches a switch case.
        /// A handler added here must follow the same rules as the switch: element readers attach to
        /// baseObject and store their object in objectStack[level], and collection readers attach
        /// to curObject and leave the stack alone.
        /// </summary>
        private static readonly Dictionary<ESIDataDefinitions.DataType, ReaderDelegate> ReaderDictionary =
            new Dictionary<ESIDataDefinitions.DataType, ReaderDelegate>
            {
                { ESIDataDefinitions.DataType.dataEtherCATInfoArray, ReadEtherCATInfoArray },
                { ESIDataDefinitions.DataType.dataEtherCATInfo, ReadEtherCATInfo },
                { ESIDataDefinitions.DataType.dataDescription, ReadDescription },
                { ESIDataDefinitions.DataType.dataDevices, ReadDevices },
                { ESIDataDefinitions.DataType.dataDeviceTypeArray, ReadDeviceTypeArray },
                { ESIDataDefinitions.DataType.dataDeviceType, ReadDeviceType },
                { ESIDataDefinitions.DataType.dataKSPdoConfiguration, ReadKSPdoConfiguration },
                { ESIDataDefinitions.DataType.dataPhysicsTypeClass, ReadPhysicsType },
                { ESIDataDefinitions.DataType.dataDeviceTypeAlternativeType, ReadDeviceTypeAlternativeType },
                { ESIDataDefinitions.DataType.dataDeviceTypeDc, ReadDeviceTypeDc },
                { ESIDataDefinitions.DataType.dataOpModeArray, ReadOpModeArray },
                { ESIDataDefinitions.DataType.dataOpMode, ReadOpMode },
                { ESIDataDefinitions.DataType.dataOpModeCycleTimeSync0, ReadOpModeCycleTimeSync0 },
                { ESIDataDefinitions.DataType.dataCycleTimeSync1Class, ReadOpModeCycleTimeSync1 },
                { ESIDataDefinitions.DataType.dataOpModeShiftTimeSync0Class, ReadOpModeShiftTimeSync0 }
            };

        /// <summary>
        /// Reads a 32-bit character count followed by that many characters, decoded with the
        /// reader's encoding. A BinaryReader built on a stream without an encoding argument decodes
        /// UTF-8. A count of zero gives an empty string. Example: the bytes 03 00 00 00 61 62 63
        /// yield "abc" and advance the stream by seven bytes.
        /// </summary>
        private static string ReadString(BinaryReader reader)
        {
            // The count is validated before any characters are read, so a count larger than the
            // data left in the buffer throws InvalidDataException instead of starting a large
            // read.
            var len = ReadLength(reader);
            // ReadChars counts characters, not bytes, so text with multi-byte UTF-8 characters
            // moves the stream forward by more than len bytes.
            var chars =new string(reader.ReadChars(len));
            return chars;
        }

        /// <summary>
        /// Reads a little-endian Int32 length prefix and rejects only values greater than the bytes
        /// left between the current position and the end of the stream. Zero and negative values
        /// are returned unchanged. The byte-block callers in the switch treat any value that is not
        /// positive as an empty collection and read nothing more.
        /// </summary>
        private static int ReadLength(BinaryReader reader)
        {
            var len = reader.ReadInt32();
            // Example: with a 100-byte buffer and the position at 90, a length of 10 passes and a
            // length of 11 throws. The limit is the end of the whole buffer, not the end of the
            // record being decoded.
            if (len > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                // The exception is not caught anywhere in this class, so it ends the whole
                // BytesToClass call and no partial graph is returned.
                throw new InvalidDataException("Length exceeds the remaining data.");
            }
            return len;
        }

		/// <summary>
		/// Parses the whole buffer and returns the KSDataHeader built from the first record, or
		/// null when the first record is not a KS header. Records must arrive in depth-first order:
		/// an object's record comes before its children, and a collection record comes before the
		/// elements added to it. Malformed input surfaces as exceptions and none is caught here.
		/// These are InvalidDataException from the checks, EndOfStreamException when a read passes
		/// the buffer end, and InvalidCastException or NullReferenceException when a parent has an
		/// unexpected type or its collection was never created. A null buffer throws from the
		/// MemoryStream constructor, and an empty buffer returns null.
		/// </summary>
		public static object BytesToClass(byte[] bytes)
        {
            // The object one level above the record being read, taken from stackObject. It is
            // refreshed only when the level is above zero, so a level-0 record still sees the
            // parent left from the previous record.
            object parentObject = null;
            // The object already stored at the record's own level. Collection records attach their
            // new collection to this object, because a collection record is written at the same
            // level as its owner while its elements sit one level deeper.
            object currentObject = null;
            // The root of the result. Only the KS header case sets it. It is passed by reference
            // to the delegate readers, but none of them assigns it.
            object returnObject = null;
            // Holds the most recent object created at each nesting level from 0 to 255. Element
            // records overwrite their own slot. Collection records do not, so the owner stays in
            // place for the elements that follow. Slots deeper than the current level are not
            // cleared when the parse climbs back to a shallower level.
            var stackObject = new object[256];
            var dataTypes = new List<ESIDataDefinitions.DataType>();
            // Only the very first record has its type checked. Any later KS header record is
            // handled like every other record and replaces returnObject.
            var firstBlock = true;

            using (var ms = new MemoryStream(bytes))
            {
                using (var reader = new BinaryReader(ms))
                {
                    // Continues while any byte remains. A trailing fragment shorter than a record
                    // header makes the header reads below throw EndOfStreamException.
                    while (reader.BaseStream.Position < bytes.Length)
                    {
                        // The offset where this record starts. Every record, whether decoded,
                        // skipped, empty or unknown, ends by seeking to this offset plus
                        // blockLength.
                        var curSeek = reader.BaseStream.Position;

                        // Header layout, read little-endian: UInt32 total length including the
                        // header itself, UInt16 data type, UInt16 nesting level. These reads
                        // consume eight bytes.
                        var blockLength = reader.ReadUInt32();
                        // The cast accepts any 16-bit value. A value with no dictionary entry and
                        // no switch case does nothing, and the seek at the bottom of the loop
                        // skips its payload.
                        var dataType = (ESIDataDefinitions.DataType) reader.ReadUInt16();
                        var dataLevel = reader.ReadUInt16();

                        // The level is used directly as an index into stackObject, so values of
                        // 256 and above are rejected before use. Example: level 255 is accepted
                        // and level 256 throws.
                        if (dataLevel >= stackObject.Length)
                        {
                            throw new InvalidDataException("Data level exceeds the supported nesting depth.");
                        }

                        // A length shorter than the header cannot advance past this record.
                        if (blockLength < ESIDataDefinitions.HEADER_SIZE)
                        {
                            throw new InvalidDataException("Block length is shorter than its header.");
                        }

                        // This check runs once. If the first record has any other type, the method
                        // returns null without throwing and reads nothing after it.
                        if (firstBlock)
                        {
                            if (dataType != ESIDataDefinitions.DataType.dataKSHeader)
                            {
                                return null;
                            }
                            firstBlock = false;
                        }

                        // Example: a record at level 3 takes its parent from slot 2 and its
                        // current object from slot 3. At level 0 no slot is read for the parent.
                        if (dataLevel > 0)
                        {
                            parentObject = stackObject[dataLevel - 1];
                        }

                        // For an element record this slot still holds the previous occupant of the
                        // level, often the previous sibling. The case below then replaces it with
                        // the new element.
                        currentObject = stackObject[dataLevel];

                        dataTypes.Add(dataType);

                        // Delegate readers take precedence over the switch. After one runs, the
                        // same seek to the record end is done here, and continue bypasses the
                        // switch.
                        if (ReaderDictionary.TryGetValue(dataType, out var readDelegate))
                        {
                            readDelegate(blockLength, dataLevel, stackObject, parentObject, currentObject, ref returnObject, reader);
                            // Seeking from the record start makes the next position independent of
                            // how many payload bytes the delegate actually consumed.
                            reader.BaseStream.Seek(curSeek + blockLength, SeekOrigin.Begin);
                            continue;
                        }

                        switch (dataType)
                        {
                            // Payload order is Factor, a one-byte Input flag, input delay, output
                            // delay and then the shift time. This matches
                            // ReadOpModeShiftTimeSync0, but the result goes to the parent OpMode's
                            // Sync1 property.
                            case ESIDataDefinitions.DataType.dataShiftTimeSync1Class:
                                // A record with no payload beyond its header creates nothing and
                                // leaves the stack slot untouched. Records one level deeper would
                                // then find whatever object that slot held before. The same guard
                                // appears in every case that reads payload.
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var shiftTimeSync1Class = new ShiftTimeSync1Class
                                {
                                    Factor = reader.ReadInt32(),
                                    Input = reader.ReadBoolean(),
                                    InputDelayTime = reader.ReadInt32(),
                                    OutputDelayTime = reader.ReadInt32(),
                                    ShiftTimeSync1 = reader.ReadInt32()
                                };
                                ((OpMode)parentObject).ShiftTimeSync1 = shiftTimeSync1Class;
                                // Stored at its own level so that records one level deeper can use
                                // it as their parent.
                                stackObject[dataLevel] = shiftTimeSync1Class;
                                break;
						// Collection record written at the OpMode's own level, so the OpMode is
						// currentObject here, not parentObject. It has no guard, reads no payload
						// and does not replace the stack slot. The OpModeSm records that follow at
						// the next level therefore still find the OpMode as their parent.
						case ESIDataDefinitions.DataType.dataOpModeSmArray:
                                var opModeSmArray = new ObservableCollection<OpModeSm>();
                                ((OpMode)currentObject).Sm = opModeSmArray;
                                break;
                            // Reads the sync manager number and the sync type, both as Int32, and
                            // appends the result to the Sm collection that the preceding array
                            // record put on the parent OpMode.
                            case ESIDataDefinitions.DataType.dataOpModeSm:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var opModeSm = new OpModeSm
                                {
                                    No = reader.ReadInt32(),
                                    SyncType = reader.ReadInt32()
                                };
                                ((OpMode)parentObject).Sm.Add(opModeSm);
                                stackObject[dataLevel] = opModeSm;
                                break;
                            // A child of an OpModeSm, one level below it. Factor is read before
                            // CycleTime, the same order used by the Sync0 cycle time reader.
                            case ESIDataDefinitions.DataType.dataOpModeSmCycleTime:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var opModeSmCycleTime = new OpModeSmCycleTime
                                {
                                    Factor = reader.ReadInt32(),
                                    CycleTime = reader.ReadInt32()
                                };
                                ((OpModeSm)parentObject).CycleTime = opModeSmCycleTime;
                                stackObject[dataLevel] = opModeSmCycleTime;
                                break;
                            // A single unsigned 32-bit value. The sync manager entry holds one Pdo
                            // object, not a collection, so a second record replaces the first.
                            case ESIDataDefinitions.DataType.dataOpModeSmPdo:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var opModeSmPdo = new OpModeSmPdo
                                {
                                    Pdo = reader.ReadUInt32()
                                };
                                ((OpModeSm)parentObject).Pdo = opModeSmPdo;
                                stackObject[dataLevel] = opModeSmPdo;
                                break;
                            // MinAfterSync comes before ShiftTime in the payload, and both are
                            // signed Int32 values.
                            case ESIDataDefinitions.DataType.dataOpModeSmShiftTime:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                            var opModeSmShiftTime = new OpModeSmShiftTime
                                {
                                    MinAfterSync = reader.ReadInt32(),
                                    ShiftTime = reader.ReadInt32()
                                };
                                ((OpModeSm)parentObject).ShiftTime = opModeSmShiftTime;
                                stackObject[dataLevel] = opModeSmShiftTime;
                                break;
                            // The payload holds three length-prefixed byte blocks with one Int32
                            // between the first two: BootStrap, ByteSize, ConfigData, Data. Each
                            // block length goes through ReadLength, so a block claiming more bytes
                            // than remain in the buffer aborts the parse.
                            case ESIDataDefinitions.DataType.dataEepromType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var et = new EepromType();
                                // blen is declared here and reused by every later case that reads
                                // a byte block, because all switch sections share one scope.
                                var blen = ReadLength(reader);
                                // A zero or negative length gives an empty collection and reads no
                                // bytes, so the next field starts right after the four-byte
                                // prefix. Example: the prefix 00 00 00 00 followed by the ByteSize
                                // value yields an empty BootStrap.
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    et.BootStrap = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    et.BootStrap = new ObservableCollection<byte>();
                                }
                                // ByteSize sits between the bootstrap and config blocks, so this
                                // reading order must match the writer's layout field for field.
                                et.ByteSize = reader.ReadInt32();
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    et.ConfigData = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    et.ConfigData = new ObservableCollection<byte>();
                                }
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    et.Data = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    et.Data = new ObservableCollection<byte>();
                                }
                                ((DeviceType)parentObject).Eeprom = et;
                                // Pushed on the stack so that category records one level deeper
                                // attach to this EEPROM object.
                                stackObject[dataLevel] = et;
                                break;
                            // A collection record at the EEPROM object's own level, placed after
                            // the case above has filled that slot.
                            case ESIDataDefinitions.DataType.dataEepromTypeCategoryArray:
                                var etCategoryArray = new ObservableCollection<EepromTypeCategory>();
                                ((EepromType)currentObject).Category = etCategoryArray;
                                break;
                            // Field order: category number, a byte block, a long string, then two
                            // Int32 values for DataUDINT and DataUINT. All of them are read
                            // whatever form of data the category actually uses.
                            case ESIDataDefinitions.DataType.dataEepromTypeCategory:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var etCategory = new EepromTypeCategory();
                                etCategory.CatNo = reader.ReadInt32();
                                // blen still holds the last length of an earlier case only as a
                                // variable. It is always overwritten here before use.
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    etCategory.Data = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    etCategory.Data = new ObservableCollection<byte>();
                                }
                                // The string follows the byte block directly, so a wrong block
                                // length would shift every later field.
                                etCategory.DataString = ReadLongString(reader);
                                etCategory.DataUDINT = reader.ReadInt32();
                                etCategory.DataUINT = reader.ReadInt32();
                                ((EepromType)parentObject).Category.Add(etCategory);
                                stackObject[dataLevel] = etCategory;
                                break;
                            // One long string, attached to whichever of the supported parent types
                            // the record sits under.
                            case ESIDataDefinitions.DataType.dataVendorSpecificType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var vendorSpecificType = new VendorSpecificType
                                {
                                    VendorSpecific = ReadLongString(reader)
                                };
                                // The type tests run in this order and the first match wins. A
                                // KSDeviceType parent is assigned through a DeviceType cast. If
                                // the parent matches none of the listed types, the object is left
                                // unattached but is still pushed on the stack below.
                                if (parentObject is KSDeviceType)
                                {
                                    ((DeviceType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is DeviceTypeESC)
                                {
                                    ((DeviceTypeESC)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is DeviceTypeMailbox)
                                {
                                    ((DeviceTypeMailbox)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is DeviceTypeProfileType)
                                {
                                    ((DeviceTypeProfileType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is EepromType)
                                {
                                    ((EepromType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is GroupType)
                                {
                                    ((GroupType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is InfoType)
                                {
                                    ((InfoType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is ModuleType)
                                {
                                    ((ModuleType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is KSModuleType)
                                {
                                    ((KSModuleType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                else if (parentObject is ProfileType)
                                {
                                    ((ProfileType)parentObject).VendorSpecific = vendorSpecificType;
                                }
                                // Pushed even when it was not attached, so any deeper record still
                                // finds it as its parent.
                                stackObject[dataLevel] = vendorSpecificType;
                                break;
                            // Four unsigned register values in the order Reg0108, Reg0400,
                            // Reg0410, Reg0420, attached as the parent device's single ESC object.
                            case ESIDataDefinitions.DataType.dataDeviceTypeESC:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeEsc = new DeviceTypeESC
                                {
                                    Reg0108 = reader.ReadUInt32(),
                                    Reg0400 = reader.ReadUInt32(),
                                    Reg0410 = reader.ReadUInt32(),
                                    Reg0420 = reader.ReadUInt32()
                                };
                                ((DeviceType)parentObject).ESC = deviceTypeEsc;
                                stackObject[dataLevel] = deviceTypeEsc;
                                break;
                            // Collection record at the device's level. Fmmu element records one
                            // level deeper append to this list.
                            case ESIDataDefinitions.DataType.dataDeviceTypeFmmuArray:
                                var deviceTypeFmmuArray = new ObservableCollection<DeviceTypeFmmu>();
                                ((DeviceType)currentObject).Fmmu = deviceTypeFmmuArray;
                                break;
                            // ReadBoolean consumes one byte, so Sm starts at payload offset 1 and
                            // Su at offset 5, with the Fmmu string's length prefix at offset 9.
                            case ESIDataDefinitions.DataType.dataDeviceTypeFmmu:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeFmmu = new DeviceTypeFmmu
                                {
                                    OpOnly = reader.ReadBoolean(),
                                    Sm = reader.ReadInt32(),
                                    Su = reader.ReadInt32(),
                                    Fmmu = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).Fmmu.Add(deviceTypeFmmu);
                                stackObject[dataLevel] = deviceTypeFmmu;
                                break;
                            // Numeric and string fields alternate: product code, revision string,
                            // revision number, type string.
                            case ESIDataDefinitions.DataType.dataDeviceTypeHideType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeHideType = new DeviceTypeHideType
                                {
                                    ProductCode = reader.ReadUInt32(),
                                    ProductRevision = ReadLongString(reader),
                                    RevisionNo = reader.ReadUInt32(),
                                    Type = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).HideType = deviceTypeHideType;
                                stackObject[dataLevel] = deviceTypeHideType;
                                break;
                            // The info block of a device. Its children are features, electrical
                            // data, controller sizes, execution units, mailbox, ports and state
                            // machine, each handled by a case that follows and each expecting this
                            // object one level above it.
                            case ESIDataDefinitions.DataType.dataInfoType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var infoType = new InfoType
                                {
                                    IdentificationAdo = reader.ReadUInt32(),
                                    IdentificationReg134 = reader.ReadBoolean(),
                                    StationAliasSupported = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).Info = infoType;
                                stackObject[dataLevel] = infoType;
                                break;
                            // Three strings in the order description, name, value. It is assigned
                            // as the single DeviceFeature of the parent InfoType, so a second
                            // feature record under the same info replaces the first.
                            case ESIDataDefinitions.DataType.dataDeviceFeature:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceFeature = new DeviceFeature
                                {
                                    Description = ReadLongString(reader),
                                    Name = ReadLongString(reader),
                                    Value = ReadLongString(reader)
                                };
                                ((InfoType)parentObject).DeviceFeature = deviceFeature;
                                stackObject[dataLevel] = deviceFeature;
                                break;
                            // A child of a DeviceFeature. The bit mask is read as unsigned, while
                            // length and start address are signed.
                            case ESIDataDefinitions.DataType.dataDeviceFeatureRegister:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceFeatureRegister = new DeviceFeatureRegister
                                {
                                    BitMask = reader.ReadUInt32(),
                                    Length = reader.ReadInt32(),
                                    StartAddress = reader.ReadInt32()
                                };
                                ((DeviceFeature)parentObject).Register = deviceFeatureRegister;
                                stackObject[dataLevel] = deviceFeatureRegister;
                                break;
                            // A single Int32 bus current, assigned to the parent InfoType.
                            case ESIDataDefinitions.DataType.dataElectrical:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var electrical = new Electrical
                                {
                                    EBusCurrent = reader.ReadInt32()
                                };
                                ((InfoType)parentObject).Electrical = electrical;
                                stackObject[dataLevel] = electrical;
                                break;
                            // Three Int32 values in the order DPRAM size, FMMU count, SM count.
                            case ESIDataDefinitions.DataType.dataEtherCATController:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var etherCatController = new EtherCATController
                                {
                                    DpramSize = reader.ReadInt32(),
                                    FmmuCount = reader.ReadInt32(),
                                    SmCount = reader.ReadInt32()
                                };
                                ((InfoType)parentObject).EtherCATController = etherCatController;
                                stackObject[dataLevel] = etherCatController;
                                break;
                            // Collection record at the InfoType's own level. The execution unit
                            // elements below append to it.
                            case ESIDataDefinitions.DataType.dataExecutionUnitArray:
                                var executionUnitArray = new ObservableCollection<ExecutionUnit>();
                                ((InfoType)currentObject).ExecutionUnit = executionUnitArray;
                                break;
                            // Both delays are read before the type string.
                            case ESIDataDefinitions.DataType.dataExecutionUnit:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var executionUnit = new ExecutionUnit
                                {
                                    RxDelay = reader.ReadInt32(),
                                    TxDelay = reader.ReadInt32(),
                                    Type = ReadLongString(reader)
                                };
                                ((InfoType)parentObject).ExecutionUnit.Add(executionUnit);
                                stackObject[dataLevel] = executionUnit;
                                break;
                            // A container with no payload, so it has no length guard and is always
                            // created and pushed. Its timeout child sits one level deeper.
                            case ESIDataDefinitions.DataType.dataInfoTypeMailbox:
                                var infoTypeMailbox = new InfoTypeMailbox();
                                ((InfoType)parentObject).Mailbox = infoTypeMailbox;
                                stackObject[dataLevel] = infoTypeMailbox;
                                break;
                            // Request timeout is read first, then response timeout.
                            case ESIDataDefinitions.DataType.dataInfoTypeMailboxTimeout:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var infoTypeMailboxTimeout = new InfoTypeMailboxTimeout
                                {
                                    RequestTimeout = reader.ReadInt32(),
                                    ResponseTimeout = reader.ReadInt32()
                                };
                                ((InfoTypeMailbox)parentObject).Timeout = infoTypeMailboxTimeout;
                                stackObject[dataLevel] = infoTypeMailboxTimeout;
                                break;
                            // Collection record at the InfoType's level for the port list.
                            case ESIDataDefinitions.DataType.dataPortArray:
                                var portArray = new ObservableCollection<Port>();
                                ((InfoType)currentObject).Port = portArray;
                                break;
                            // Two strings, three Int32 values, then a third string: connector,
                            // label, PHY address, receive delay, transmit delay, type.
                            case ESIDataDefinitions.DataType.dataPort:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var port = new Port
                                {
                                    Connector = ReadLongString(reader),
                                    Label = ReadLongString(reader),
                                    PhysicalPhyAddr = reader.ReadInt32(),
                                    RxDelay = reader.ReadInt32(),
                                    TxDelay = reader.ReadInt32(),
                                    Type = ReadLongString(reader)
                                };
                                ((InfoType)parentObject).Port.Add(port);
                                stackObject[dataLevel] = port;
                                break;
                            // A container with no payload, always created. The behavior and
                            // timeout records one level deeper attach to it.
                            case ESIDataDefinitions.DataType.dataInfoTypeStateMachine:
                                var infoTypeStateMachine = new InfoTypeStateMachine();
                                ((InfoType)parentObject).StateMachine = infoTypeStateMachine;
                                stackObject[dataLevel] = infoTypeStateMachine;
                                break;
                            // Four one-byte flags, so the payload is exactly four bytes.
                            case ESIDataDefinitions.DataType.dataInfoTypeStateMachineBehavior:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var infoTypeStateMachineBehavior = new InfoTypeStateMachineBehavior
                                {
                                    StartToInit = reader.ReadBoolean(),
                                    StartToPreop = reader.ReadBoolean(),
                                    StartToSafeop = reader.ReadBoolean(),
                                    StartToSafeopNoSync = reader.ReadBoolean()
                                };
                                ((InfoTypeStateMachine)parentObject).Behavior = infoTypeStateMachineBehavior;
                                stackObject[dataLevel] = infoTypeStateMachineBehavior;
                                break;
                            // Four Int32 timeouts, sixteen bytes of payload, assigned as the state
                            // machine's single Timeout object.
                            case ESIDataDefinitions.DataType.dataStateMachineTimeout:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var stateMachineTimeout = new StateMachineTimeout
                                {
                                    BackToInitTimeout = reader.ReadInt32(),
                                    BackToSafeopTimeout = reader.ReadInt32(),
                                    PreopTimeout = reader.ReadInt32(),
                                    SafeopOpTimout = reader.ReadInt32()
                                };
                                ((InfoTypeStateMachine)parentObject).Timeout = stateMachineTimeout;
                                stackObject[dataLevel] = stateMachineTimeout;
                                break;
                            // One flag. The protocol records AoE, CoE, EoE, FoE, SoE and VoE sit
                            // one level deeper and attach through this object.
                            case ESIDataDefinitions.DataType.dataDeviceTypeMailbox:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeMailbox = new DeviceTypeMailbox
                                {
                                    DataLinkLayer = reader.ReadBoolean()
                                };
                                ((DeviceType)parentObject).Mailbox = deviceTypeMailbox;
                                stackObject[dataLevel] = deviceTypeMailbox;
                                break;
                            // Three one-byte flags.
                            case ESIDataDefinitions.DataType.dataAoE:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var aoe = new AoE
                                {
                                    AdsRouter = reader.ReadBoolean(),
                                    GenerateOwnNetId = reader.ReadBoolean(),
                                    InitializeOwnNetId = reader.ReadBoolean()
                                };
                                ((DeviceTypeMailbox)parentObject).AoE = aoe;
                                stackObject[dataLevel] = aoe;
                                break;
                            // Collection record at the AoE object's own level.
                            case ESIDataDefinitions.DataType.dataAoEInitCmdArray:
                                var aoeInitCmdArray = new ObservableCollection<AoEInitCmd>();
                                ((AoE)currentObject).InitCmd = aoeInitCmdArray;
                                break;
                            // A comment string, a byte block and a transition string, read in that
                            // order.
                            case ESIDataDefinitions.DataType.dataAoEInitCmd:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var aoeInitCmd = new AoEInitCmd();
                                aoeInitCmd.Comment = ReadLongString(reader);
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    aoeInitCmd.Data = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    aoeInitCmd.Data = new ObservableCollection<byte>();
                                }
                                aoeInitCmd.Transition = ReadLongString(reader);
                                ((AoE)parentObject).InitCmd.Add(aoeInitCmd);
                                stackObject[dataLevel] = aoeInitCmd;
                                break;
                            // Two flags, an Int32 channel count, the EDS file string, then five
                            // flags; each flag takes one byte. Example: with an empty EDS string
                            // the payload is 1 + 1 + 4 + 4 + 5 = 15 bytes.
                            case ESIDataDefinitions.DataType.dataCoE:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var coE = new CoE
                                {
                                    CompleteAccess = reader.ReadBoolean(),
                                    DiagHistory = reader.ReadBoolean(),
                                    DS402Channels = reader.ReadInt32(),
                                    EdsFile = ReadLongString(reader),
                                    PdoAssign = reader.ReadBoolean(),
                                    PdoConfig = reader.ReadBoolean(),
                                    PdoUpload = reader.ReadBoolean(),
                                    SdoInfo = reader.ReadBoolean(),
                                    SegmentedSdo = reader.ReadBoolean()
                                };
                                ((DeviceTypeMailbox)parentObject).CoE = coE;
                                stackObject[dataLevel] = coE;
                                break;
                            // Collection record at the CoE object's own level for its init
                            // commands.
                            case ESIDataDefinitions.DataType.dataKSCoEInitCmdArray:
                                var koeInitCmdArray = new ObservableCollection<KSCoEInitCommand>();
                                ((CoE)currentObject).InitCmd = koeInitCmdArray;
                                break;
                            // Index and SubIndex are read as unsigned 32-bit values. The command's
                            // data block arrives as a separate CoEInitCmdData record one level
                            // deeper.
                            case ESIDataDefinitions.DataType.dataKSCoEInitCmd:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var ksCoeInitCmd = new KSCoEInitCommand
                                {
                                    AccessMode = reader.ReadInt32(),
                                    CompleteAccess = reader.ReadBoolean(),
                                    Fixed = reader.ReadBoolean(),
                                    OverwrittenByModule = reader.ReadBoolean(),
                                    Comment = ReadLongString(reader),
                                    Index = reader.ReadUInt32(),
                                    SubIndex = reader.ReadUInt32(),
                                    Transition = ReadLongString(reader)
                                };
                                ((CoE)parentObject).InitCmd.Add(ksCoeInitCmd);
                                stackObject[dataLevel] = ksCoeInitCmd;
                                break;
                            // A flag, then a byte block.
                            case ESIDataDefinitions.DataType.dataCoEInitCmdData:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var eoeInitCmdData = new CoEInitCmdData();
                                eoeInitCmdData.AdaptAutomatically = reader.ReadBoolean();
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    eoeInitCmdData.Data = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    eoeInitCmdData.Data = new ObservableCollection<byte>();
                                }
                                // The block is attached to a KSCoEInitCommand or a module mailbox
                                // init command. Under any other parent it is left unattached but
                                // still pushed on the stack.
                                if (parentObject is KSCoEInitCommand)
                                {
                                    ((KSCoEInitCommand)parentObject).Data = eoeInitCmdData;
                                }
                                else if (parentObject is ModuleMailboxCoEInitCmd)
                                {
                                    ((ModuleMailboxCoEInitCmd)parentObject).Data = eoeInitCmdData;
                                }
                                stackObject[dataLevel] = eoeInitCmdData;
                                break;
                            // The collection is attached only when the current object is a CoE.
                            // Under any other owner the new collection is dropped.
                            case ESIDataDefinitions.DataType.dataCoEObjectArray:
                                var coeObjectArray = new ObservableCollection<CoEObject>();
                                if (currentObject is CoE)
                                {
                                    ((CoE)currentObject).Object = coeObjectArray;
                                }
                                break;
                            // Comment, byte block, then index and sub-index as signed Int32
                            // values, unlike the unsigned ones in KSCoEInitCommand.
                            case ESIDataDefinitions.DataType.dataCoEObject:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var coeObject = new CoEObject();
                                coeObject.Comment = ReadLongString(reader);
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    coeObject.Data = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    coeObject.Data = new ObservableCollection<byte>();
                                }
                                coeObject.Index = reader.ReadInt32();
                                coeObject.SubIndex = reader.ReadInt32();
                                ((CoE)parentObject).Object.Add(coeObject);
                                stackObject[dataLevel] = coeObject;
                                break;
                            // Three one-byte flags.
                            case ESIDataDefinitions.DataType.dataEoE:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var eoe = new EoE
                                {
                                    IP = reader.ReadBoolean(),
                                    MAC = reader.ReadBoolean(),
                                    TimeStamp = reader.ReadBoolean()
                                };
                                ((DeviceTypeMailbox)parentObject).EoE = eoe;
                                stackObject[dataLevel] = eoe;
                                break;
                            // Collection record at the EoE object's own level.
                            case ESIDataDefinitions.DataType.dataEoEInitCmdArray:
                                var eoeInitCmdArray = new ObservableCollection<EoEInitCmd>();
                                ((EoE)currentObject).InitCmd = eoeInitCmdArray;
                                break;
                            // Same layout as the AoE init command, comment, byte block and
                            // transition, plus a trailing Int32 type.
                            case ESIDataDefinitions.DataType.dataEoEInitCmd:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var eoeInitCmd = new EoEInitCmd();
                                eoeInitCmd.Comment = ReadLongString(reader);
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    eoeInitCmd.Data = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    eoeInitCmd.Data = new ObservableCollection<byte>();
                                }
                                eoeInitCmd.Transition = ReadLongString(reader);
                                // The type is read after the transition string, so it is the last
                                // field of the payload.
                                eoeInitCmd.Type = reader.ReadInt32();
                                ((EoE)parentObject).InitCmd.Add(eoeInitCmd);
                                stackObject[dataLevel] = eoeInitCmd;
                                break;
                            // A single long string.
                            case ESIDataDefinitions.DataType.dataFoE:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var foe = new FoE
                                {
                                    FoEData = ReadLongString(reader)
                                };
                                ((DeviceTypeMailbox)parentObject).FoE = foe;
                                stackObject[dataLevel] = foe;
                                break;
                            // Collection record for plain strings. It becomes the SoE's DiagFile
                            // list or the device profile's DictionaryFile list, depending on the
                            // owner, and is dropped under any other owner. The dataString elements
                            // further down add to it.
                            case ESIDataDefinitions.DataType.dataStringArray:
                                var strArray = new ObservableCollection<string>();
                                if (currentObject is SoE)
                                {
                                    ((SoE)currentObject).DiagFile = strArray;
                                }
                                else if (currentObject is DeviceTypeProfileType)
                                {
                                    ((DeviceTypeProfileType)currentObject).DictionaryFile = strArray;
                                }
                                break;
                            // Channel count, then one flag.
                            case ESIDataDefinitions.DataType.dataSoE:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var soE = new SoE
                                {
                                    ChannelCount = reader.ReadInt32(),
                                    DriveFollowsBit3Support = reader.ReadBoolean()
                                };
                                ((DeviceTypeMailbox)parentObject).SoE = soE;
                                stackObject[dataLevel] = soE;
                                break;
                            // On a DiagnosticsType the three enum lists are filled in a fixed
                            // order: the first array record becomes DiagReaction, the second
                            // DiagReset, the third DiagType. A fourth finds all three set and is
                            // dropped. On a DataTypeType the list always becomes EnumInfo and
                            // replaces any earlier one.
                            case ESIDataDefinitions.DataType.dataEnumInfoTypeArray:
                                var enumArray = new ObservableCollection<EnumInfoType>();
                                if (currentObject is DiagnosticsType)
                                {
                                    if (((DiagnosticsType)currentObject).DiagReaction == null)
                                    {
                                        ((DiagnosticsType)currentObject).DiagReaction = enumArray;
                                    }
                                    else if (((DiagnosticsType)currentObject).DiagReset == null)
                                    {
                                        ((DiagnosticsType)currentObject).DiagReset = enumArray;
                                    }
                                    else if (((DiagnosticsType)currentObject).DiagType == null)
                                    {
                                        ((DiagnosticsType)currentObject).DiagType = enumArray;
                                    }
                                }
                                else if (currentObject is DataTypeType)
                                {
                                    ((DataTypeType)currentObject).EnumInfo = enumArray;
                                }
                                break;
                            // No payload and no guard. Under an SoE or a device profile it
                            // replaces the single DiagMessages object. Under a ProfileType it is
                            // appended to the DiagMessages collection created by the
                            // dataDiagnosticsTypeArray record.
                            case ESIDataDefinitions.DataType.dataDiagnosticsType:
                                var diagnosticsType = new DiagnosticsType();
                                if (parentObject is SoE)
                                {
                                    ((SoE)parentObject).DiagMessages = diagnosticsType;
                                }
                                else if (parentObject is DeviceTypeProfileType)
                                {
                                    ((DeviceTypeProfileType)parentObject).DiagMessages = diagnosticsType;
                                }
                                else if (parentObject is ProfileType)
                                {
                                    ((ProfileType)parentObject).DiagMessages.Add(diagnosticsType);
                                }
                                stackObject[dataLevel] = diagnosticsType;
                                break;
                            // Four strings, then an unsigned text id. A later DiagMessage under
                            // the same DiagnosticsType replaces this one.
                            case ESIDataDefinitions.DataType.dataDiagMessage:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var diagMessage = new DiagMessage
                                {
                                    Description = ReadLongString(reader),
                                    Hint = ReadLongString(reader),
                                    Info = ReadLongString(reader),
                                    MessageText = ReadLongString(reader),
                                    TextId = reader.ReadUInt32()
                                };
                                ((DiagnosticsType)parentObject).DiagMessage = diagMessage;
                                stackObject[dataLevel] = diagMessage;
                                break;
                            // Collection record at the DiagMessage's own level.
                            case ESIDataDefinitions.DataType.dataCauseRemedyArray:
                                var causeRemedyArray = new ObservableCollection<CauseRemedy>();
                                ((DiagMessage)currentObject).CauseRemedy = causeRemedyArray;
                                break;
                            // Three strings: index, cause, remedy.
                            case ESIDataDefinitions.DataType.dataCauseRemedy:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var causeRemedy = new CauseRemedy
                                {
                                    Idx = ReadLongString(reader),
                                    Cause = ReadLongString(reader),
                                    Remedy = ReadLongString(reader)
                                };
                                ((DiagMessage)parentObject).CauseRemedy.Add(causeRemedy);
                                stackObject[dataLevel] = causeRemedy;
                                break;
                            // The class string comes first, followed by three Int32 values for
                            // reaction, reset and type.
                            case ESIDataDefinitions.DataType.dataDiagMessageFlags:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var diagMessageFlags = new DiagMessageFlags
                                {
                                    DiagClass = ReadLongString(reader),
                                    DiagReaction = reader.ReadInt32(),
                                    DiagReset = reader.ReadInt32(),
                                    DiagType = reader.ReadInt32()
                                };
                                ((DiagMessage)parentObject).Flags = diagMessageFlags;
                                stackObject[dataLevel] = diagMessageFlags;
                                break;
                            // Comment, enum value and text.
                            case ESIDataDefinitions.DataType.dataEnumInfoType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var enumInfoType = new EnumInfoType
                                {
                                    Comment = ReadLongString(reader),
                                    Enum = reader.ReadInt32(),
                                    Text = ReadLongString(reader)
                                };
                                // Under a DiagnosticsType the element goes to the list created
                                // most recently: DiagType if set, otherwise DiagReset, otherwise
                                // DiagReaction. Example: after two array records, DiagReaction and
                                // DiagReset are set and DiagType is null, so the element lands in
                                // DiagReset. Each array record must therefore be followed by all
                                // of its elements before the next array record.
                                if (parentObject is DiagnosticsType)
                                {
                                    if (((DiagnosticsType)parentObject).DiagType != null)
                                    {
                                        ((DiagnosticsType)parentObject).DiagType.Add(enumInfoType);
                                    }
                                    else if (((DiagnosticsType)parentObject).DiagReset != null)
                                    {
                                        ((DiagnosticsType)parentObject).DiagReset.Add(enumInfoType);
                                    }
                                    else
                                    {
                                        ((DiagnosticsType)parentObject).DiagReaction.Add(enumInfoType);
                                    }
                                }
                                else if (parentObject is DataTypeType)
                                {
                                    ((DataTypeType)parentObject).EnumInfo.Add(enumInfoType);
                                }
                                stackObject[dataLevel] = enumInfoType;
                                break;
                            // Collection record at the SoE object's own level.
                            case ESIDataDefinitions.DataType.dataSoEInitCmdArray:
                                var soeInitCmdArray = new ObservableCollection<SoEInitCmd>();
                                ((SoE)currentObject).InitCmd = soeInitCmdArray;
                                break;
                            // Comment, byte block, IDN as Int32, then the transition string.
                            case ESIDataDefinitions.DataType.dataSoEInitCmd:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var soeInitCmd = new SoEInitCmd();
                                soeInitCmd.Comment = ReadLongString(reader);
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    soeInitCmd.Data = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    soeInitCmd.Data = new ObservableCollection<byte>();
                                }
                                soeInitCmd.IDN = reader.ReadInt32();
                                soeInitCmd.Transition = ReadLongString(reader);
                                ((SoE)parentObject).InitCmd.Add(soeInitCmd);
                                // The command is not stored in stackObject, so the slot at this
                                // level keeps its earlier occupant.
                                break;
                            // A single long string.
                            case ESIDataDefinitions.DataType.dataVoE:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var voe = new VoE
                                {
                                    VoEData = ReadLongString(reader)
                                };
                                ((DeviceTypeMailbox)parentObject).VoE = voe;
                                stackObject[dataLevel] = voe;
                                break;
                            // Collection record at the device's level for its profiles.
                            case ESIDataDefinitions.DataType.dataDeviceTypeProfileTypeArray:
                                var deviceTypeProfileTypeArray = new ObservableCollection<DeviceTypeProfileType>();
                                ((DeviceType)currentObject).Profile = deviceTypeProfileTypeArray;
                                break;
                            // Profile number, channel, profile string, add-info, channel count and
                            // diag file string, read in that order.
                            case ESIDataDefinitions.DataType.dataDeviceTypeProfileType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeProfileType = new DeviceTypeProfileType
                                {
                                    ProfileNo = reader.ReadInt32(),
                                    Channel = reader.ReadInt32(),
                                    Profile = ReadLongString(reader),
                                    AddInfo = reader.ReadInt32(),
                                    ChannelCount = reader.ReadInt32(),
                                    DiagFile = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).Profile.Add(deviceTypeProfileType);
                                stackObject[dataLevel] = deviceTypeProfileType;
                                break;
                            // Collection record at the profile's own level.
                            case ESIDataDefinitions.DataType.dataChannelInfoArray:
                                var channelInfoArray = new ObservableCollection<ChannelInfo>();
                                ((DeviceTypeProfileType)currentObject).ChannelInfo = channelInfoArray;
                                break;
                            // A one-byte flag, two Int32 values, then the display name.
                            case ESIDataDefinitions.DataType.dataChannelInfo:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var channelInfo = new ChannelInfo
                                {
                                    OverwrittenByModule = reader.ReadBoolean(),
                                    ProfileNo = reader.ReadInt32(),
                                    AddInfo = reader.ReadInt32(),
                                    DisplayName = ReadLongString(reader)
                                };
                                ((DeviceTypeProfileType)parentObject).ChannelInfo.Add(channelInfo);
                                stackObject[dataLevel] = channelInfo;
                                break;
                            // A container with no payload. It is attached to a device profile or a
                            // ProfileType and otherwise only pushed on the stack. Its DataTypes,
                            // Objects and UnitTypes sections are separate child records one level
                            // deeper.
                            case ESIDataDefinitions.DataType.dataDictionaryType:
                                var dictionaryType = new DictionaryType();
                                if (parentObject is DeviceTypeProfileType)
                                {
                                    ((DeviceTypeProfileType)parentObject).Dictionary = dictionaryType;
                                }
                                else if (parentObject is ProfileType)
                                {
                                    ((ProfileType)parentObject).Dictionary = dictionaryType;
                                }
                                stackObject[dataLevel] = dictionaryType;
                                break;
                            // A section container with no payload. It is assigned to the parent
                            // dictionary and becomes the owner of the data type list.
                            case ESIDataDefinitions.DataType.dataDictionaryTypeDataTypes:
                                var dictionaryTypeDataTypes = new DictionaryTypeDataTypes();
                                ((DictionaryType)parentObject).DataTypes = dictionaryTypeDataTypes;
                                stackObject[dataLevel] = dictionaryTypeDataTypes;
                                break;
                            // Collection record at the DataTypes section's own level.
                            case ESIDataDefinitions.DataType.dataDataTypeTypeArray:
                                var dataTypeTypeArray = new ObservableCollection<DataTypeType>();
                                ((DictionaryTypeDataTypes)currentObject).DataType = dataTypeTypeArray;
                                break;
                            // Base type, bit size, comment, unsigned index and name. Its array
                            // info, properties, enum info, sub items and XML arrive as child
                            // records.
                            case ESIDataDefinitions.DataType.dataDataTypeType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var dataTypeType = new DataTypeType
                                {
                                    BaseType = ReadLongString(reader),
                                    BitSize = reader.ReadInt32(),
                                    Comment = ReadLongString(reader),
                                    Index = reader.ReadUInt32(),
                                    Name = ReadLongString(reader)
                                };
                                ((DictionaryTypeDataTypes)parentObject).DataType.Add(dataTypeType);
                                stackObject[dataLevel] = dataTypeType;
                                break;
                            // Element count, then lower bound.
                            case ESIDataDefinitions.DataType.dataArrayInfoType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var arrayInfoType = new ArrayInfoType
                                {
                                    Elements = reader.ReadInt32(),
                                    LBound = reader.ReadInt32()
                                };
                                ((DataTypeType)parentObject).ArrayInfo = arrayInfoType;
                                stackObject[dataLevel] = arrayInfoType;
                                break;
                            // A container with no payload, attached to a DataTypeType or an
                            // ObjectType and pushed in either case.
                            case ESIDataDefinitions.DataType.dataProperties:
                                var properties = new Properties();
                                if (parentObject is DataTypeType)
                                {
                                    ((DataTypeType)parentObject).Properties = properties;
                                }
                                else if (parentObject is ObjectType)
                                {
                                    ((ObjectType)parentObject).Properties = properties;
                                }
                                stackObject[dataLevel] = properties;
                                break;
                            // Collection record at the Properties container's own level.
                            case ESIDataDefinitions.DataType.dataPropertyTypeArray:
                                var propertyTypeArray = new ObservableCollection<PropertyType>();
                                ((Properties)currentObject).Property = propertyTypeArray;
                                break;
                            // Three strings: description, name, value.
                            case ESIDataDefinitions.DataType.dataPropertyType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var propertyType = new PropertyType
                                {
                                    Desc = ReadLongString(reader),
                                    Name = ReadLongString(reader),
                                    Value = ReadLongString(reader)
                                };
                                // Under a Properties container the property is appended to the
                                // list. Under a SubItemType it becomes the single Property and
                                // replaces any earlier one.
                                if (parentObject is Properties)
                                {
                                    ((Properties)parentObject).Property.Add(propertyType);
                                }
                                else if (parentObject is SubItemType)
                                {
                                    ((SubItemType)parentObject).Property = propertyType;
                                }
                                stackObject[dataLevel] = propertyType;
                                break;
                            // Collection record at the DataTypeType's own level for its sub items.
                            case ESIDataDefinitions.DataType.dataSubItemTypeArray:
                                var subItemTypeArray = new ObservableCollection<SubItemType>();
                                ((DataTypeType)currentObject).SubItem = subItemTypeArray;
                                break;
                            // The longest element payload in the switch: two Int32 values,
                            // comment, default data block, default string, then unsigned values
                            // and strings in turn, ending with the type string. The read order
                            // must match the writer field for field.
                            case ESIDataDefinitions.DataType.dataSubItemType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var subItemType = new SubItemType();
                                subItemType.BitOffs = reader.ReadInt32();
                                subItemType.BitSize = reader.ReadInt32();
                                subItemType.Comment = ReadLongString(reader);
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    subItemType.DefaultData = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    subItemType.DefaultData = new ObservableCollection<byte>();
                                }
                                subItemType.DefaultString = ReadLongString(reader);
                                subItemType.DefaultValue = reader.ReadUInt32();
                                subItemType.DisplayName = ReadLongString(reader);
                                subItemType.MaxValue = reader.ReadUInt32();
                                subItemType.MinValue = reader.ReadUInt32();
                                subItemType.Name = ReadLongString(reader);
                                subItemType.SubIdx = reader.ReadUInt32();
                                subItemType.Type = ReadLongString(reader);
                                ((DataTypeType)parentObject).SubItem.Add(subItemType);
                                stackObject[dataLevel] = subItemType;
                                break;
                            // Unsigned attribute, Int32 backup, three strings, then an Int32
                            // setting.
                            case ESIDataDefinitions.DataType.dataSubItemTypeFlags:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var subItemTypeFlags = new SubItemTypeFlags
                                {
                                    Attribute = reader.ReadUInt32(),
                                    Backup = reader.ReadInt32(),
                                    Category = ReadLongString(reader),
                                    PdoMapping = ReadLongString(reader),
                                    SafetyMapping = ReadLongString(reader),
                                    Setting = reader.ReadInt32()
                                };
                                ((SubItemType)parentObject).Flags = subItemTypeFlags;
                                stackObject[dataLevel] = subItemTypeFlags;
                                break;
                            // Three strings: read restrictions, write restrictions, access.
                            case ESIDataDefinitions.DataType.dataAccessType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var accessType = new AccessType
                                {
                                    ReadRestrictions = ReadLongString(reader),
                                    WriteRestrictions = ReadLongString(reader),
                                    Access = ReadLongString(reader)
                                };
                                // The access object goes to either flags type. Under any other
                                // parent it is pushed but not attached.
                                if (parentObject is SubItemTypeFlags)
                                {
                                    ((SubItemTypeFlags)parentObject).Access = accessType;
                                }
                                else if (parentObject is ObjectTypeFlags)
                                {
                                    ((ObjectTypeFlags)parentObject).Access = accessType;
                                }
                                stackObject[dataLevel] = accessType;
                                break;
                            // A single long string.
                            case ESIDataDefinitions.DataType.dataXmlType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var xmlType = new XmlType
                                {
                                    Xml = ReadLongString(reader)
                                };
                                // The tests run in the order SubItemType, DataTypeType,
                                // ObjectType. An XML record under any other parent is dropped from
                                // the graph.
                                if (parentObject is SubItemType)
                                {
                                    ((SubItemType)parentObject).Xml = xmlType;
                                }
                                else if (parentObject is DataTypeType)
                                {
                                    ((DataTypeType)parentObject).Xml = xmlType;
                                }
                                else if (parentObject is ObjectType)
                                {
                                    ((ObjectType)parentObject).Xml = xmlType;
                                }
                                stackObject[dataLevel] = xmlType;
                                break;
                            // A section container with no payload, assigned to the parent
                            // dictionary as its Objects section.
                            case ESIDataDefinitions.DataType.dataDictionaryTypeObjects:
                                var dictionaryTypeObjects = new DictionaryTypeObjects();
                                ((DictionaryType)parentObject).Objects = dictionaryTypeObjects;
                                stackObject[dataLevel] = dictionaryTypeObjects;
                                break;
                            // Collection record at the Objects section's own level.
                            case ESIDataDefinitions.DataType.dataObjectTypeArray:
                                var objectTypeArray = new ObservableCollection<ObjectType>();
                                ((DictionaryTypeObjects)currentObject).Object = objectTypeArray;
                                break;
                            // Bit size, then comment, name and type strings.
                            case ESIDataDefinitions.DataType.dataObjectType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var objectType = new ObjectType
                                {
                                    BitSize = reader.ReadInt32(),
                                    Comment = ReadLongString(reader),
                                    Name = ReadLongString(reader),
                                    Type = ReadLongString(reader)
                                };
                                ((DictionaryTypeObjects)parentObject).Object.Add(objectType);
                                stackObject[dataLevel] = objectType;
                                break;
                            // The same layout as SubItemTypeFlags, with SdoAccess before Setting
                            // and a trailing Transition string.
                            case ESIDataDefinitions.DataType.dataObjectTypeFlags:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var objectTypeFlags = new ObjectTypeFlags
                                {
                                    Attribute = reader.ReadUInt32(),
                                    Backup = reader.ReadInt32(),
                                    Category = ReadLongString(reader),
                                    PdoMapping = ReadLongString(reader),
                                    SafetyMapping = ReadLongString(reader),
                                    SdoAccess = ReadLongString(reader),
                                    Setting = reader.ReadInt32(),
                                    Transition = ReadLongString(reader)
                                };
                                ((ObjectType)parentObject).Flags = objectTypeFlags;
                                stackObject[dataLevel] = objectTypeFlags;
                                break;
                            // Three one-byte flags, then the unsigned index, seven bytes in all.
                            case ESIDataDefinitions.DataType.dataObjectTypeIndex:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var objectTypeIndex = new ObjectTypeIndex
                                {
                                    DependOnSlot = reader.ReadBoolean(),
                                    DependOnSlotGroup = reader.ReadBoolean(),
                                    OverwrittenByModule = reader.ReadBoolean(),
                                    Index = reader.ReadUInt32()
                                };
                                ((ObjectType)parentObject).Index = objectTypeIndex;
                                stackObject[dataLevel] = objectTypeIndex;
                                break;
                            // Three byte blocks interleaved with values, in the order DefaultData,
                            // DefaultString, DefaultValue, DisplayName, MaxData, MaxValue,
                            // MinData, MinValue, Unit. Each block uses the same
                            // not-positive-means-empty rule as the EEPROM case.
                            case ESIDataDefinitions.DataType.dataObjectInfoType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var objectInfoType = new ObjectInfoType();
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    objectInfoType.DefaultData = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    objectInfoType.DefaultData = new ObservableCollection<byte>();
                                }
                                objectInfoType.DefaultString = ReadLongString(reader);
                                objectInfoType.DefaultValue = reader.ReadUInt32();
                                objectInfoType.DisplayName = ReadLongString(reader);
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    objectInfoType.MaxData = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    objectInfoType.MaxData = new ObservableCollection<byte>();
                                }
                                objectInfoType.MaxValue = reader.ReadUInt32();
                                blen = ReadLength(reader);
                                if (blen > 0)
                                {
                                    var ab = reader.ReadBytes(blen);
                                    objectInfoType.MinData = new ObservableCollection<byte>(ab);
                                }
                                else
                                {
                                    objectInfoType.MinData = new ObservableCollection<byte>();
                                }
                                objectInfoType.MinValue = reader.ReadUInt32();
                                objectInfoType.Unit = reader.ReadUInt32();
                                // An info block can belong to an ObjectType or to an
                                // ObjectInfoTypeSubItem. That allows nesting: an info, its sub
                                // item, and that sub item's own info one level deeper.
                                if (parentObject is ObjectType)
                                {
                                    ((ObjectType)parentObject).Info = objectInfoType;
                                }
                                else if (parentObject is ObjectInfoTypeSubItem)
                                {
                                    ((ObjectInfoTypeSubItem)parentObject).Info = objectInfoType;
                                }
                                stackObject[dataLevel] = objectInfoType;
                                break;
                            // Collection record at the ObjectInfoType's own level.
                            case ESIDataDefinitions.DataType.dataObjectInfoTypeSubItemArray:
                                var objectInfoTypeSubItemArray = new ObservableCollection<ObjectInfoTypeSubItem>();
                                ((ObjectInfoType)currentObject).SubItem = objectInfoTypeSubItemArray;
                                break;
                            // Only the name is read. The sub item's own Info arrives as a nested
                            // ObjectInfoType record.
                            case ESIDataDefinitions.DataType.dataObjectInfoTypeSubItem:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var objectInfoTypeSubItem = new ObjectInfoTypeSubItem
                                {
                                    Name = ReadLongString(reader)
                                };
                                ((ObjectInfoType)parentObject).SubItem.Add(objectInfoTypeSubItem);
                                stackObject[dataLevel] = objectInfoTypeSubItem;
                                break;
                            // A section container with no payload, assigned as the dictionary's
                            // UnitTypes.
                            case ESIDataDefinitions.DataType.dataDictionaryTypeUnitTypes:
                                var dictionaryTypeUnitTypes = new DictionaryTypeUnitTypes();
                                ((DictionaryType)parentObject).UnitTypes = dictionaryTypeUnitTypes;
                                stackObject[dataLevel] = dictionaryTypeUnitTypes;
                                break;
                            // Collection record at the UnitTypes section's own level.
                            case ESIDataDefinitions.DataType.dataUnitTypeTypeArray:
                                var unitTypeTypeArray = new ObservableCollection<UnitTypeType>();
                                ((DictionaryTypeUnitTypes)currentObject).UnitType = unitTypeTypeArray;
                                break;
                            // Unsigned index, name, unsigned notation index, then symbol.
                            case ESIDataDefinitions.DataType.dataUnitTypeType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var unitTypeType = new UnitTypeType
                                {
                                    Index = reader.ReadUInt32(),
                                    Name = ReadLongString(reader),
                                    NotationIndex = reader.ReadUInt32(),
                                    Symbol = ReadLongString(reader)
                                };
                                ((DictionaryTypeUnitTypes)parentObject).UnitType.Add(unitTypeType);
                                stackObject[dataLevel] = unitTypeType;
                                break;
                            // The first-null-slot rule of the enum lists also applies here. On a
                            // KSDeviceType the first array record becomes RxPdo and the second
                            // TxPdo. On a KSModuleType the order is RxPdo, SafetyParaMapping,
                            // TxPdo. A record beyond these finds every slot set and is dropped.
                            case ESIDataDefinitions.DataType.dataKSPdoTypeArray:
                                var ksPdoTypeArray = new ObservableCollection<KSPdoType>();
                                if (currentObject is KSDeviceType)
                                {
                                    if (((KSDeviceType)currentObject).RxPdo == null)
                                    {
                                        ((KSDeviceType)currentObject).RxPdo = ksPdoTypeArray;
                                    }
                                    else if (((KSDeviceType) currentObject).TxPdo == null)
                                    {
                                        ((KSDeviceType)currentObject).TxPdo = ksPdoTypeArray;
                                    }
                                }
                                else if (currentObject is KSModuleType)
                                {
                                    if (((KSModuleType)currentObject).RxPdo == null)
                                    {
                                        ((KSModuleType)currentObject).RxPdo = ksPdoTypeArray;
                                    }
                                    else if (((KSModuleType)currentObject).SafetyParaMapping == null)
                                    {
                                        ((KSModuleType)currentObject).SafetyParaMapping = ksPdoTypeArray;
                                    }
                                    else if (((KSModuleType)currentObject).TxPdo == null)
                                    {
                                        ((KSModuleType)currentObject).TxPdo = ksPdoTypeArray;
                                    }
                                }
                                break;
                            // Bit length, access mode, Sm, name, then the fixed and mandatory
                            // flags.
                            case ESIDataDefinitions.DataType.dataKSPdoType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var ksPdoType = new KSPdoType
                                {
                                    BitLen = reader.ReadInt32(),
                                    AccessMode = reader.ReadInt32(),
                                    Sm = reader.ReadInt32(),
                                    Name = ReadLongString(reader),
                                    Fixed = reader.ReadBoolean(),
                                    Mandatory = reader.ReadBoolean()
                                };
                                // The PDO goes to the most recently created list. Under a device,
                                // a null TxPdo means only RxPdo exists so far. Under a module,
                                // TxPdo is checked first and then SafetyParaMapping. Example: a
                                // module with RxPdo and SafetyParaMapping set and TxPdo null puts
                                // the PDO into SafetyParaMapping. The device branch tests for
                                // DeviceType and then casts to KSDeviceType, so any other
                                // DeviceType subtype makes that cast throw.
                                if (parentObject is DeviceType)
                                {
                                    if (((KSDeviceType)parentObject).TxPdo == null)
                                    {
                                        ((KSDeviceType)parentObject).RxPdo.Add(ksPdoType);
                                    }
                                    else
                                    {
                                        ((KSDeviceType)parentObject).TxPdo.Add(ksPdoType);
                                    }
                                }
                                else if (parentObject is KSModuleType)
                                {
                                    if (((KSModuleType)parentObject).TxPdo == null)
                                    {
                                        if (((KSModuleType)parentObject).SafetyParaMapping == null)
                                        {
                                            ((KSModuleType)parentObject).RxPdo.Add(ksPdoType);
                                        }
                                        else
                                        {
                                            ((KSModuleType)parentObject).SafetyParaMapping.Add(ksPdoType);
                                        }
                                    }
                                    else
                                    {
                                        ((KSModuleType)parentObject).TxPdo.Add(ksPdoType);
                                    }
                                }
                                stackObject[dataLevel] = ksPdoType;
                                break;
                            // The entry list goes to a KSPdoType as Entry or to a
                            // KSPdoConfiguration as PdoEntry. Any other owner drops it.
                            case ESIDataDefinitions.DataType.dataPdoTypeEntryArray:
                                var pdoTtypeEntryArray = new ObservableCollection<PdoTypeEntry>();
                                if (currentObject is KSPdoType)
                                {
                                    ((KSPdoType)currentObject).Entry = pdoTtypeEntryArray;
                                }
                                else if (currentObject is KSPdoConfiguration)
                                {
                                    ((KSPdoConfiguration)currentObject).PdoEntry = pdoTtypeEntryArray;
                                }
                                break;
                            // Bit length, comment, name, then unsigned sub-index.
                            case ESIDataDefinitions.DataType.dataPdoTypeEntry:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var pdoTypeEntry = new PdoTypeEntry
                                {
                                    BitLen = reader.ReadInt32(),
                                    Comment = ReadLongString(reader),
                                    Name = ReadLongString(reader),
                                    SubIndex = reader.ReadUInt32()
                                };
                                // Under a PDO or a PDO configuration the entry is appended to the
                                // list. Directly under a device it is matched by name instead.
                                if (parentObject is KSPdoType)
                                {
                                    ((KSPdoType)parentObject).Entry.Add(pdoTypeEntry);
                                }
                                else if (parentObject is KSPdoConfiguration)
                                {
                                    ((KSPdoConfiguration)parentObject).PdoEntry.Add(pdoTypeEntry);
                                }
                                else if (parentObject is KSDeviceType)
                                {
                                    // Directly under a device the entry is kept only if its name
                                    // equals one of four fixed names, compared case-insensitively
                                    // with the current culture. For example, "RESOLUTION" sets
                                    // Resolution. Each test is independent, and an entry matching
                                    // none is attached nowhere but is still pushed on the stack.
                                    if (string.Compare(pdoTypeEntry.Name, "Resolution", StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        ((KSDeviceType)parentObject).Resolution = pdoTypeEntry;
                                    }
                                    if (string.Compare(pdoTypeEntry.Name, "MaxPdoObjects", StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        ((KSDeviceType)parentObject).MaxPdoObjects = pdoTypeEntry;
                                    }
                                    if (string.Compare(pdoTypeEntry.Name, "Supported Axis Modes", StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        ((KSDeviceType)parentObject).SupportedAxisModes = pdoTypeEntry;
                                    }
                                    if (string.Compare(pdoTypeEntry.Name, "mop readonly", StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        ((KSDeviceType)parentObject).MopReadonly = pdoTypeEntry;
                                    }
                                }
                                stackObject[dataLevel] = pdoTypeEntry;
                                break;
                            // Three strings: scale, swap setting, data type.
                            case ESIDataDefinitions.DataType.dataPdoTypeEntryDataType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var pdoTypeEntryDataType = new PdoTypeEntryDataType
                                {
                                    DScale = ReadLongString(reader),
                                    SwapData = ReadLongString(reader),
                                    DataType = ReadLongString(reader)
                                };
                                ((PdoTypeEntry) parentObject).DataType = pdoTypeEntryDataType;
                                stackObject[dataLevel] = pdoTypeEntryDataType;
                                break;
                            // Two one-byte flags, then the unsigned index.
                            case ESIDataDefinitions.DataType.dataPdoTypeIndex:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var pdoTypeIndex = new PdoTypeIndex
                                {
                                    DependOnSlot = reader.ReadBoolean(),
                                    DependOnSlotGroup = reader.ReadBoolean(),
                                    Index = reader.ReadUInt32()
                                };
                                // The index belongs to an entry or to a whole PDO, depending on
                                // the parent. Under any other parent it is only pushed.
                                if (parentObject is PdoTypeEntry)
                                {
                                    ((PdoTypeEntry)parentObject).Index = pdoTypeIndex;
                                }
                                else if (parentObject is KSPdoType)
                                {
                                    ((KSPdoType)parentObject).Index = pdoTypeIndex;
                                }
                                stackObject[dataLevel] = pdoTypeIndex;
                                break;
                            // Collection record at the KSPdoType's own level for its exclusions.
                            case ESIDataDefinitions.DataType.dataPdoTypeExcludeArray:
                                var pdoTypeExcludeArray = new ObservableCollection<PdoTypeExclude>();
                                ((KSPdoType) currentObject).Exclude = pdoTypeExcludeArray;
                                break;
                            // Two flags, then the unsigned index of the excluded PDO.
                            case ESIDataDefinitions.DataType.dataPdoTypeExclude:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var pdoTypeExclude = new PdoTypeExclude
                                {
                                    DependOnSlot = reader.ReadBoolean(),
                                    DependOnSlotGroup = reader.ReadBoolean(),
                                    Exclude = reader.ReadUInt32()
                                };
                                ((KSPdoType)parentObject).Exclude.Add(pdoTypeExclude);
                                stackObject[dataLevel] = pdoTypeExclude;
                                break;
                            // Two flags, two strings, then five unsigned counts and increments.
                            case ESIDataDefinitions.DataType.dataDeviceTypeSlots:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeSlots = new DeviceTypeSlots
                                {
                                    DownloadModuleAddressList = reader.ReadBoolean(),
                                    DownloadModuleIdentList = reader.ReadBoolean(),
                                    DownloadModuleListTransition = ReadLongString(reader),
                                    IdentifyModuleBy = ReadLongString(reader),
                                    MaxSlotCount = reader.ReadUInt32(),
                                    MaxSlotGroupCount = reader.ReadUInt32(),
                                    SlotGroupIndexIncrement = reader.ReadUInt32(),
                                    SlotIndexIncrement = reader.ReadUInt32(),
                                    SlotPdoIncrement = reader.ReadUInt32()
                                };
                                ((DeviceType)parentObject).Slots = deviceTypeSlots;
                                stackObject[dataLevel] = deviceTypeSlots;
                                break;
                            // Collection record at the Slots object's own level.
                            case ESIDataDefinitions.DataType.dataSlotTypeArray:
                                var slotTypeArray = new ObservableCollection<SlotType>();
                                ((DeviceTypeSlots)currentObject).Slot = slotTypeArray;
                                break;
                            // Seven unsigned values, then four strings.
                            case ESIDataDefinitions.DataType.dataSlotType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var slotType = new SlotType
                                {
                                    MaxInstances = reader.ReadUInt32(),
                                    MinInstances = reader.ReadUInt32(),
                                    SlotGroup = reader.ReadUInt32(),
                                    SlotGroupIndexIncrement = reader.ReadUInt32(),
                                    SlotGroupPdoIncrement = reader.ReadUInt32(),
                                    SlotIndexIncrement = reader.ReadUInt32(),
                                    SlotPdoIncrement = reader.ReadUInt32(),
                                    TreeView = ReadLongString(reader),
                                    Image16x14 = ReadLongString(reader),
                                    ImageData16x14 = ReadLongString(reader),
                                    ImageFile16x14 = ReadLongString(reader)
                                };
                                ((DeviceTypeSlots)parentObject).Slot.Add(slotType);
                                stackObject[dataLevel] = slotType;
                                break;
                            // Five strings, then an unsigned vendor id, assigned to the parent
                            // SlotType.
                            case ESIDataDefinitions.DataType.dataModuleClass:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var moduleClass = new ModuleClass
                                {
                                    Class = ReadLongString(reader),
                                    Image16x14 = ReadLongString(reader),
                                    ImageData16x14 = ReadLongString(reader),
                                    ImageFile16x14 = ReadLongString(reader),
                                    Name = ReadLongString(reader),
                                    VendorId = reader.ReadUInt32()
                                };
                                ((SlotType)parentObject).ModuleClass = moduleClass;
                                stackObject[dataLevel] = moduleClass;
                                break;
                            // Default value first, then the ident.
                            case ESIDataDefinitions.DataType.dataModuleIdent:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var moduleIdent = new ModuleIdent
                                {
                                    Default = reader.ReadUInt32(),
                                    Ident = reader.ReadUInt32()
                                };
                                ((SlotType)parentObject).ModuleIdent = moduleIdent;
                                stackObject[dataLevel] = moduleIdent;
                                break;
                            // Collection record at the Slots object's own level for slot group
                            // data.
                            case ESIDataDefinitions.DataType.dataSlotGroupDataArray:
                                var slotGroupDataArray = new ObservableCollection<SlotGroupData>();
                                ((DeviceTypeSlots)currentObject).SlotGroupData = slotGroupDataArray;
                                break;
                            // Unsigned slot group number, then three strings.
                            case ESIDataDefinitions.DataType.dataSlotGroupData:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var slotGroupData = new SlotGroupData
                                {
                                    SlotGroup = reader.ReadUInt32(),
                                    ImageData16x14 = ReadLongString(reader),
                                    ImageFile16x14 = ReadLongString(reader),
                                    Name = ReadLongString(reader)
                                };
                                ((DeviceTypeSlots)parentObject).SlotGroupData.Add(slotGroupData);
                                stackObject[dataLevel] = slotGroupData;
                                break;
                            // Collection record at the Slots object's own level for slot
                            // selections.
                            case ESIDataDefinitions.DataType.dataSlotSelectionsArray:
                                var slotSelectionsArray = new ObservableCollection<SlotSelections>();
                                ((DeviceTypeSlots)currentObject).SlotSelections = slotSelectionsArray;
                                break;
                            // Unsigned module ident, then name.
                            case ESIDataDefinitions.DataType.dataSlotSelections:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var slotSelections = new SlotSelections
                                {
                                    ModuleIdent = reader.ReadUInt32(),
                                    Name = ReadLongString(reader)
                                };
                                ((DeviceTypeSlots)parentObject).SlotSelections.Add(slotSelections);
                                stackObject[dataLevel] = slotSelections;
                                break;
                            // Collection record at the device's level for its sync managers.
                            case ESIDataDefinitions.DataType.dataDeviceTypeSmArray:
                                var deviceTypeSmArray = new ObservableCollection<DeviceTypeSm>();
                                ((DeviceType)currentObject).Sm = deviceTypeSmArray;
                                break;
                            // Sixteen fields that mix seven four-byte unsigned values with eight
                            // one-byte flags and end with the Sm string. The fixed part is 7 × 4 +
                            // 8 × 1 = 36 bytes, so the string's length prefix starts at payload
                            // offset 36.
                            case ESIDataDefinitions.DataType.dataDeviceTypeSm:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeSm = new DeviceTypeSm
                                {
                                    ControlByte = reader.ReadUInt32(),
                                    DefaultSize = reader.ReadUInt32(),
                                    DependOnInputState = reader.ReadBoolean(),
                                    Enable = reader.ReadUInt32(),
                                    FixedAssignment = reader.ReadBoolean(),
                                    FrameRepeatSupport = reader.ReadBoolean(),
                                    MaxSize = reader.ReadUInt32(),
                                    MinSize = reader.ReadUInt32(),
                                    OneByteMode = reader.ReadUInt32(),
                                    OpOnly = reader.ReadBoolean(),
                                    SeparateFrame = reader.ReadBoolean(),
                                    SeparateSu = reader.ReadBoolean(),
                                    StartAddress = reader.ReadUInt32(),
                                    Virtual = reader.ReadBoolean(),
                                    Watchdog = reader.ReadBoolean(),
                                    Sm = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).Sm.Add(deviceTypeSm);
                                stackObject[dataLevel] = deviceTypeSm;
                                break;
                            // Collection record at the device's level for its sync units.
                            case ESIDataDefinitions.DataType.dataDeviceTypeSuArray:
                                var deviceTypeSuArray = new ObservableCollection<DeviceTypeSu>();
                                ((DeviceType)currentObject).Su = deviceTypeSuArray;
                                break;
                            // Four one-byte flags, then the Su string, whose prefix starts at
                            // payload offset 4.
                            case ESIDataDefinitions.DataType.dataDeviceTypeSu:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeSu = new DeviceTypeSu
                                {
                                    DependOnInputState = reader.ReadBoolean(),
                                    FrameRepeatSupport = reader.ReadBoolean(),
                                    SeparateFrame = reader.ReadBoolean(),
                                    SeparateSu = reader.ReadBoolean(),
                                    Su = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).Su.Add(deviceTypeSu);
                                stackObject[dataLevel] = deviceTypeSu;
                                break;
                            // Two signed Int32 values, two unsigned ones, then the sub-device
                            // string. A later record replaces this object on the parent device.
                            case ESIDataDefinitions.DataType.dataDeviceTypeSubDevice:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeSubDevice = new DeviceTypeSubDevice
                                {
                                    PreviousDevice = reader.ReadInt32(),
                                    PreviousPortNo = reader.ReadInt32(),
                                    ProductCode = reader.ReadUInt32(),
                                    RevisionNo = reader.ReadUInt32(),
                                    SubDevice = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).SubDevice = deviceTypeSubDevice;
                                stackObject[dataLevel] = deviceTypeSubDevice;
                                break;
                            // Collection record at the KSPdoType's own level for its assignment
                            // entries.
                            case ESIDataDefinitions.DataType.dataKSPdoAssignmentEntryArray:
                                var ksPdoAssignmentEntryArray = new ObservableCollection<KSPdoAssignmentEntry>();
                                ((KSPdoType)currentObject).AssignmentEntry = ksPdoAssignmentEntryArray;
                                break;
                            // Name, then offset and bit length as Int32 values.
                            case ESIDataDefinitions.DataType.dataKSPdoAssignmentEntry:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var ksPdoAssignmentEntry = new KSPdoAssignmentEntry
                                {
                                    Name = ReadLongString(reader),
                                    Offset = reader.ReadInt32(),
                                    BitLen = reader.ReadInt32()
                                };
                                ((KSPdoType)parentObject).AssignmentEntry.Add(ksPdoAssignmentEntry);
                                stackObject[dataLevel] = ksPdoAssignmentEntry;
                                break;
                            // Three check strings, a flag, the Int32 module PDO group, three
                            // unsigned identifiers, a flag, the class string, a flag and finally
                            // the type string.
                            case ESIDataDefinitions.DataType.dataDeviceTypeType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var deviceTypeType = new DeviceTypeType
                                {
                                    CheckProductCode = ReadLongString(reader),
                                    CheckRevisionNo = ReadLongString(reader),
                                    CheckSerialNo = ReadLongString(reader),
                                    DownloadModuleList = reader.ReadBoolean(),
                                    ModulePdoGroup = reader.ReadInt32(),
                                    ProductCode = reader.ReadUInt32(),
                                    RevisionNo = reader.ReadUInt32(),
                                    SerialNo = reader.ReadUInt32(),
                                    TcCfgModeSafeOp = reader.ReadBoolean(),
                                    TcSmClass = ReadLongString(reader),
                                    UseLrdLwr = reader.ReadBoolean(),
                                    Type = ReadLongString(reader)
                                };
                                ((DeviceType)parentObject).Type = deviceTypeType;
                                stackObject[dataLevel] = deviceTypeType;
                                break;
                            // A container with no payload, assigned to the parent Description as
                            // its Groups.
                            case ESIDataDefinitions.DataType.dataGroups:
                                var groups = new Groups();
                                ((Description)parentObject).Groups = groups;
                                stackObject[dataLevel] = groups;
                                break;
                            // Collection record at the Groups container's own level.
                            case ESIDataDefinitions.DataType.dataGroupTypeArray:
                                var groupTypeArray = new ObservableCollection<GroupType>();
                                ((Groups)currentObject).Group = groupTypeArray;
                                break;
                            // Sort order first, then six strings.
                            case ESIDataDefinitions.DataType.dataGroupType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var groupType = new GroupType
                                {
                                    SortOrder = reader.ReadInt32(),
                                    Comment = ReadLongString(reader),
                                    Image16x14 = ReadLongString(reader),
                                    ImageData16x14 = ReadLongString(reader),
                                    ImageFile16x14 = ReadLongString(reader),
                                    Name = ReadLongString(reader),
                                    Type = ReadLongString(reader)
                                };
                                ((Groups)parentObject).Group.Add(groupType);
                                stackObject[dataLevel] = groupType;
                                break;
                            // A single string, assigned to the parent group.
                            case ESIDataDefinitions.DataType.dataParentGroupType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var parentGroupType = new ParentGroupType
                                {
                                    ParentGroup = ReadLongString(reader)
                                };
                                ((GroupType)parentObject).ParentGroup = parentGroupType;
                                stackObject[dataLevel] = parentGroupType;
                                break;
                            // A container with no payload, assigned to the parent Description as
                            // its Modules.
                            case ESIDataDefinitions.DataType.dataModules:
                                var modules = new Modules();
                                ((Description)parentObject).Modules = modules;
                                stackObject[dataLevel] = modules;
                                break;
                            // This record and dataKSModuleTypeArray both assign a fresh collection
                            // to Modules.Module, so whichever comes later replaces the other's
                            // list.
                            case ESIDataDefinitions.DataType.dataModuleTypeArray:
                                var moduleTypeArray = new ObservableCollection<KSModuleType>();
                                ((Modules)currentObject).Module = moduleTypeArray;
                                break;
                            // Builds a KSModuleType from a shorter payload than the KS module
                            // record: a flag, then five strings, with no display name and no input
                            // or output lengths.
                            case ESIDataDefinitions.DataType.dataModuleType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var moduleType = new KSModuleType
                                {
                                    SRA_ParameterSupported = reader.ReadBoolean(),
                                    DcOpModeName = ReadLongString(reader),
                                    Image16x14 = ReadLongString(reader),
                                    ImageData16x14 = ReadLongString(reader),
                                    ImageFile16x14 = ReadLongString(reader),
                                    Name = ReadLongString(reader)
                                };
                                ((Modules)parentObject).Module.Add(moduleType);
                                stackObject[dataLevel] = moduleType;
                                break;
                            // Collection record at the Modules container's own level, of the same
                            // element type as the plain module array.
                            case ESIDataDefinitions.DataType.dataKSModuleTypeArray:
                                var ksModuleTypeArray = new ObservableCollection<KSModuleType>();
                                ((Modules)currentObject).Module = ksModuleTypeArray;
                                break;
                            // Display name, input and output lengths, then the same flag and five
                            // strings as the plain module record.
                            case ESIDataDefinitions.DataType.dataKSModuleType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var ksModuleType = new KSModuleType
                                {
                                    DisplayName = ReadLongString(reader),
                                    InputLength = reader.ReadInt32(),
                                    OutputLength = reader.ReadInt32(),
                                    SRA_ParameterSupported = reader.ReadBoolean(),
                                    DcOpModeName = ReadLongString(reader),
                                    Image16x14 = ReadLongString(reader),
                                    ImageData16x14 = ReadLongString(reader),
                                    ImageFile16x14 = ReadLongString(reader),
                                    Name = ReadLongString(reader)
                                };
                                ((Modules)parentObject).Module.Add(ksModuleType);
                                stackObject[dataLevel] = ksModuleType;
                                break;
                            // A container with no payload, assigned to the parent module. The CoE
                            // list below hangs from it.
                            case ESIDataDefinitions.DataType.dataModuleTypeMailbox:
                                var moduleTypeMailbox = new ModuleTypeMailbox();
                                ((KSModuleType)parentObject).Mailbox = moduleTypeMailbox;
                                stackObject[dataLevel] = moduleTypeMailbox;
                                break;
                            // Collection record at the module mailbox's own level.
                            case ESIDataDefinitions.DataType.dataModuleMailboxCoEArray:
                                var moduleMailboxCoEArray = new ObservableCollection<ModuleMailboxCoE>();
                                ((ModuleTypeMailbox)currentObject).CoE = moduleMailboxCoEArray;
                                break;
                            // A flag, the EDS string, then six flags.
                            case ESIDataDefinitions.DataType.dataModuleMailboxCoE:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var ksModuleMailboxCoE = new ModuleMailboxCoE
                                {
                                    CompleteAccess = reader.ReadBoolean(),
                                    EdsFile = ReadLongString(reader),
                                    ModuleOD = reader.ReadBoolean(),
                                    PdoAssign = reader.ReadBoolean(),
                                    PdoConfig = reader.ReadBoolean(),
                                    PdoUpload = reader.ReadBoolean(),
                                    SdoInfo = reader.ReadBoolean(),
                                    SegmentedSdo = reader.ReadBoolean()
                                };
                                ((ModuleTypeMailbox)parentObject).CoE.Add(ksModuleMailboxCoE);
                                stackObject[dataLevel] = ksModuleMailboxCoE;
                                break;
                            // Collection record at the module CoE object's own level.
                            case ESIDataDefinitions.DataType.dataModuleMailboxCoEInitCmdArray:
                                var moduleMailboxCoEInitCmdArray = new ObservableCollection<ModuleMailboxCoEInitCmd>();
                                ((ModuleMailboxCoE)currentObject).InitCmd = moduleMailboxCoEInitCmdArray;
                                break;
                            // Two flags, then the unsigned sub-index. The index and data arrive as
                            // child records.
                            case ESIDataDefinitions.DataType.dataModuleMailboxCoEInitCmd:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var moduleMailboxCoEInitCmd = new ModuleMailboxCoEInitCmd
                                {
                                    CompleteAccess = reader.ReadBoolean(),
                                    Fixed = reader.ReadBoolean(),
                                    SubIndex = reader.ReadUInt32()
                                };
                                ((ModuleMailboxCoE)parentObject).InitCmd.Add(moduleMailboxCoEInitCmd);
                                stackObject[dataLevel] = moduleMailboxCoEInitCmd;
                                break;
                            // Two flags, then the unsigned index, assigned to the parent init
                            // command.
                            case ESIDataDefinitions.DataType.dataModuleMailboxCoEInitCmdIndex:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var moduleMailboxCoEInitCmdIndex = new ModuleMailboxCoEInitCmdIndex
                                {
                                    DependOnSlot = reader.ReadBoolean(),
                                    DependOnSlotGroup = reader.ReadBoolean(),
                                    Index = reader.ReadUInt32()
                                };
                                ((ModuleMailboxCoEInitCmd)parentObject).Index = moduleMailboxCoEInitCmdIndex;
                                stackObject[dataLevel] = moduleMailboxCoEInitCmdIndex;
                                break;
                            // Three Int32 values, then two strings, assigned as the module's
                            // single Profile. Its dictionary, its DiagMessages list and its
                            // channel info arrive as child records.
                            case ESIDataDefinitions.DataType.dataProfileType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var profileType = new ProfileType
                                {
                                    ProfileNo = reader.ReadInt32(),
                                    AddInfo = reader.ReadInt32(),
                                    ChannelCount = reader.ReadInt32(),
                                    DiagFile = ReadLongString(reader),
                                    DictionaryFile = ReadLongString(reader),
                                };
                                ((KSModuleType)parentObject).Profile = profileType;
                                stackObject[dataLevel] = profileType;
                                break;
                            // A flag, an Int32, the display name, then ProfileNo. The order
                            // differs from the device ChannelInfo record, where ProfileNo comes
                            // second.
                            case ESIDataDefinitions.DataType.dataProfileTypeChannelInfo:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var profileTypeChannelInfo = new ProfileTypeChannelInfo
                                {
                                    OverwrittenByModule = reader.ReadBoolean(),
                                    AddInfo = reader.ReadInt32(),
                                    DisplayName = ReadLongString(reader),
                                    ProfileNo = reader.ReadInt32()
                                };
                                ((ProfileType)parentObject).ChannelInfo = profileTypeChannelInfo;
                                stackObject[dataLevel] = profileTypeChannelInfo;
                                break;
                            // Collection record at the ProfileType's own level. It creates the
                            // list that the DiagnosticsType case appends to for ProfileType
                            // parents.
                            case ESIDataDefinitions.DataType.dataDiagnosticsTypeArray:
                                var diagnosticsTypeArray = new ObservableCollection<DiagnosticsType>();
                                ((ProfileType)currentObject).DiagMessages = diagnosticsTypeArray;
                                break;
                            // Two strings, the unsigned module ident, then the Int32 PDO group.
                            case ESIDataDefinitions.DataType.dataModuleTypeType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var ksModuleTypeType = new ModuleTypeType
                                {
                                    Type = ReadLongString(reader),
                                    ModuleClass = ReadLongString(reader),
                                    ModuleIdent = reader.ReadUInt32(),
                                    ModulePdoGroup = reader.ReadInt32()
                                };
                                ((KSModuleType)parentObject).Type = ksModuleTypeType;
                                stackObject[dataLevel] = ksModuleTypeType;
                                break;
                            // The file version first, then strings around an unsigned id. It is
                            // attached to the parent EtherCATInfo, so it must sit one level below
                            // an EtherCAT info record.
                            case ESIDataDefinitions.DataType.dataVendorType:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var vendorType = new VendorType
                                {
                                    FileVersion = reader.ReadInt32(),
                                    UniqueName = ReadLongString(reader),
                                    Comment = ReadLongString(reader),
                                    DescriptionURL = ReadLongString(reader),
                                    Id = reader.ReadUInt32(),
                                    Image16x14 = ReadLongString(reader),
                                    ImageData16x14 = ReadLongString(reader),
                                    ImageFile16x14 = ReadLongString(reader),
                                    Name = ReadLongString(reader),
                                    URL = ReadLongString(reader)
                                };
                                ((EtherCATInfo)parentObject).Vendor = vendorType;
                                stackObject[dataLevel] = vendorType;
                                break;
                            // There is no length guard, so every string record reads a long
                            // string. Any parent that is not an SoE is cast to
                            // DeviceTypeProfileType, and the string is appended to the list from
                            // the dataStringArray record. The string itself is not pushed on the
                            // stack.
                            case ESIDataDefinitions.DataType.dataString:
                                if (parentObject is SoE)
                                {
                                    ((SoE)parentObject).DiagFile.Add(ReadLongString(reader));
                                }
                                else
                                {
                                    ((DeviceTypeProfileType)parentObject).DictionaryFile.Add(ReadLongString(reader));
                                }
                                break;
                            // The root record: version, device count and module count. Storing it
                            // in its slot lets the EtherCAT info array at the same level find it
                            // as curObject, and lets info records one level deeper find it as
                            // baseObject. A header with no payload leaves returnObject unset.
                            case ESIDataDefinitions.DataType.dataKSHeader:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var ksHeader = new KSDataHeader
                                {
                                    Version = reader.ReadUInt32(),
                                    NumDevices = reader.ReadInt32(),
                                    NumModules = reader.ReadInt32()
                                };
                                stackObject[dataLevel] = ksHeader;
                                // This is the value BytesToClass returns. A later header record
                                // would replace it.
                                returnObject = ksHeader;
                                break;
                            // Alignment, TxPdo and RxPdo counts, appended to the Slots object's
                            // list. The order of cases in the switch does not matter, only the
                            // order of the records.
                            case ESIDataDefinitions.DataType.dataModulePdoGroup:
                                if (blockLength <= ESIDataDefinitions.HEADER_SIZE) break;
                                var modulePdoGroup = new ModulePdoGroup
                                {
                                    Alignment = reader.ReadInt32(),
                                    TxPdo = reader.ReadInt32(),
                                    RxPdo = reader.ReadInt32()
                                };
                                ((DeviceTypeSlots)parentObject).ModulePdoGroup.Add(modulePdoGroup);
                                stackObject[dataLevel] = modulePdoGroup;
                                break;
                            // Collection record at the Slots object's own level for PDO groups.
                            case ESIDataDefinitions.DataType.dataModulePdoGroupArray:
                                var modulePdoGroupArray = new ObservableCollection<ModulePdoGroup>();
                                ((DeviceTypeSlots)currentObject).ModulePdoGroup = modulePdoGroupArray;
                                break;
                            // These types carry no object. The switch ignores them, and the seek
                            // below skips their payload as it does for any type without a case.
                            case ESIDataDefinitions.DataType.dataNone:
                                break;
                            case ESIDataDefinitions.DataType.dataByte:
                                break;
                            case ESIDataDefinitions.DataType.dataByteArray:
                                break;
                            case ESIDataDefinitions.DataType.dataInt:
                                break;
                            case ESIDataDefinitions.DataType.dataIntArray:
                                break;
                          }

                        // Runs for every switch outcome, including guarded empty records and
                        // unknown types, so each pass moves forward by at least the header length
                        // checked above. Example: a record at offset 40 with length 24 puts the
                        // next record at offset 64, even if its case read only 10 payload bytes.
                        reader.BaseStream.Seek(curSeek + blockLength, SeekOrigin.Begin);
                    }
                }
            }

            // Null if the buffer was empty or the first record was not a KS header. Otherwise it
            // is the header object with the whole graph hanging from it. Disposing the stream and
            // reader does not affect the returned objects.
            return returnObject;
        }

        /// <summary>
        /// The shared signature of the dispatch-table readers. It passes the record length, the
        /// nesting level, the level stack, the parent object (baseObject), the object already at
        /// the record's own level (curObject), the root by reference, and the reader positioned
        /// just after the header.
        /// </summary>
        private delegate void ReaderDelegate(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader);

        /// <summary>
        /// An element of the header's info list. It reads the version and info reference strings,
        /// appends to the list created by ReadEtherCATInfoArray, and becomes the parent of the
        /// description record one level deeper.
        /// </summary>
        private static void ReadEtherCATInfo(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            // An empty record returns without touching the stack, just like the guarded switch
            // cases.
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;
            var info = new EtherCATInfo
            {
                Version = ReadLongString(reader),
                InfoReference = ReadLongString(reader)
            };
            ((KSDataHeader)baseObject).EtherCatInfoList.Add(info);
            // Stored at its own level so that the Description and Vendor records one level deeper
            // attach to this info.
            objectStack[level] = info;
        }

        /// <summary>
        /// A collection record at the header's own level, so curObject must be the KSDataHeader. It
        /// creates a List rather than an ObservableCollection, and a second such record replaces
        /// the list.
        /// </summary>
        private static void ReadEtherCATInfoArray(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            var ksDataHeaderArray =
                new List<EtherCATInfo>();
            ((KSDataHeader)curObject).EtherCatInfoList = ksDataHeaderArray;
        }

        /// <summary>
        /// A container with no payload and no length check. It replaces the parent EtherCATInfo's
        /// Descriptions object and becomes the parent for the Devices, Groups and Modules records.
        /// </summary>
        private static void ReadDescription(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            var info = new Description();
            ((EtherCATInfo)baseObject).Descriptions = info;
            objectStack[level] = info;
        }

        /// <summary>
        /// A container with no payload, assigned to the parent Description. The device list is
        /// created on it by a following array record at this same level.
        /// </summary>
        private static void ReadDevices(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            var info = new Devices();
            ((Description)baseObject).Devices = info;
            objectStack[level] = info;
        }

        /// <summary>
        /// Creates the device list on the Devices object at the same level. The list holds only
        /// KSDeviceType elements.
        /// </summary>
        private static void ReadDeviceTypeArray(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            var deviceTypeArray = new ObservableCollection<KSDeviceType>();
            ((Devices)curObject).Device = deviceTypeArray;
        }

        /// <summary>
        /// Reads the device's fixed fields in wire order: the display name, seven Int32 motion and
        /// cycle values with a one-byte flag after the fifth, an unsigned CRC, an invisible flag,
        /// then seven strings. The device is appended to the Devices list.
        /// </summary>
        private static void ReadDeviceType(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var deviceType = new KSDeviceType
            {
                DisplayName = ReadLongString(reader),
                MinimumCycleTime = reader.ReadInt32(),
                CycleTimeInterval = reader.ReadInt32(),
                MotionProtocol = reader.ReadInt32(),
                PotOffset = reader.ReadInt32(),
                NotOffset = reader.ReadInt32(),
                OtReverse = reader.ReadBoolean(),
                DefaultResolution = reader.ReadInt32(),
                DefaultPitch = reader.ReadInt32(),
                Crc32 = reader.ReadUInt32(),
                Invisible = reader.ReadBoolean(),
                Comment = ReadLongString(reader),
                GroupType = ReadLongString(reader),
                Image16x14 = ReadLongString(reader),
                ImageData16x14 = ReadLongString(reader),
                ImageFile16x14 = ReadLongString(reader),
                Name = ReadLongString(reader),
                URL = ReadLongString(reader)
            };
            ((Devices)baseObject).Device.Add(deviceType);
            // Stored at its own level so that the device's child records one level deeper find it
            // as their parent. These include type, sync managers, FMMUs, EEPROM, info, mailbox, DC
            // and the PDO lists.
            objectStack[level] = deviceType;
        }

        /// <summary>
        /// A single string, assigned to the device's PhysicsForDatSerialize.
        /// </summary>
        private static void ReadPhysicsType(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var physics = new PhysicsTypeClass
            {
                Physics = ReadLongString(reader)
            };
            ((KSDeviceType)baseObject).PhysicsForDatSerialize = physics;
            objectStack[level] = physics;
        }

        /// <summary>
        /// Two unsigned PDO indices. The object becomes the owner of a PdoTypeEntry list at its own
        /// level, and the switch appends entries one level deeper to that list.
        /// </summary>
        private static void ReadKSPdoConfiguration(uint length, int level, object[] objectStack, object baseObject,
            object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var pdoConfiguration = new KSPdoConfiguration
            {
                RxPdoIndex = reader.ReadUInt32(),
                TxPdoIndex = reader.ReadUInt32()
            };
            ((KSDeviceType)baseObject).PdoConfiguration = pdoConfiguration;
            objectStack[level] = pdoConfiguration;
        }

        /// <summary>
        /// Unsigned product code and revision number, then the alternative type string.
        /// </summary>
        private static void ReadDeviceTypeAlternativeType(uint length, int level, object[] objectStack, object baseObject,
            object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var alternativeType = new DeviceTypeAlternativeType
            {
                ProductCode = reader.ReadUInt32(),
                RevisionNo = reader.ReadUInt32(),
                AlternativeType = ReadLongString(reader)
            };
            ((KSDeviceType)baseObject).AlternativeType = alternativeType;
            objectStack[level] = alternativeType;
        }

        /// <summary>
        /// Five one-byte flags, a five-byte payload. The object is the owner of the OpMode list,
        /// whose array record comes at this same level.
        /// </summary>
        private static void ReadDeviceTypeDc(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var deviceTypeDc = new DeviceTypeDc()
            {
                ExternalRefClock = reader.ReadBoolean(),
                PotentialReferenceClock = reader.ReadBoolean(),
                TimeLoopControlOnly = reader.ReadBoolean(),
                Unknown64Bit = reader.ReadBoolean(),
                UnknownFRMW = reader.ReadBoolean()
            };
            ((KSDeviceType)baseObject).Dc = deviceTypeDc;
            objectStack[level] = deviceTypeDc;
        }

        /// <summary>
        /// Collection record at the DC object's own level. OpMode records one level deeper append
        /// to it.
        /// </summary>
        private static void ReadOpModeArray(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            var opModeArray = new ObservableCollection<OpMode>();
            ((DeviceTypeDc)curObject).OpMode = opModeArray;
        }

        /// <summary>
        /// The unsigned assign-activate value, then description and name. The OpMode is the parent
        /// of the sync cycle and shift records and the owner of the Sm list.
        /// </summary>
        private static void ReadOpMode(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var opMode = new OpMode
            {
                AssignActivate = reader.ReadUInt32(),
                Desc = ReadLongString(reader),
                Name = ReadLongString(reader)
            };
            ((DeviceTypeDc)baseObject).OpMode.Add(opMode);
            objectStack[level] = opMode;
        }

        /// <summary>
        /// Factor, then cycle time, an eight-byte payload.
        /// </summary>
        private static void ReadOpModeCycleTimeSync0(uint length, int level, object[] objectStack, object baseObject, object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var cts = new OpModeCycleTimeSync0
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync0 = reader.ReadInt32()
            };
            ((OpMode)baseObject).CycleTimeSync0 = cts;
            objectStack[level] = cts;
        }

        /// <summary>
        /// The same eight-byte layout as Sync0, assigned to the OpMode's Sync1 cycle time.
        /// </summary>
        private static void ReadOpModeCycleTimeSync1(uint length, int level, object[] objectStack, object baseObject,
            object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var cts = new CycleTimeSync1Class
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync1 = reader.ReadInt32()
            };
            ((OpMode)baseObject).CycleTimeSync1 = cts;
            objectStack[level] = cts;
        }

        /// <summary>
        /// The same five-field layout as the Sync1 shift case in the switch: factor, a one-byte
        /// input flag, two delays and the shift time, 4 + 1 + 4 + 4 + 4 = 17 bytes.
        /// </summary>
        private static void ReadOpModeShiftTimeSync0(uint length, int level, object[] objectStack, object baseObject,
            object curObject,
            ref object theObject, BinaryReader reader)
        {
            if (length <= ESIDataDefinitions.HEADER_SIZE) return;

            var cts = new OpModeShiftTimeSync0Class
            {
                Factor = reader.ReadInt32(),
                Input = reader.ReadBoolean(),
                InputDelayTime = reader.ReadInt32(),
                OutputDelayTime = reader.ReadInt32(),
                OpModeShiftTimeSync0 = reader.ReadInt32()
            };
            ((OpMode)baseObject).ShiftTimeSync0 = cts;
            objectStack[level] = cts;
        }

        /// <summary>
        /// A public extension entry point for the length-prefixed string format. It adds nothing to
        /// ReadString, so it throws the same InvalidDataException for a count that exceeds the
        /// remaining buffer.
        /// </summary>
        public static string ReadLongString(this BinaryReader reader)

        {
            return ReadString(reader);
        }
    }
}
