/*
 * Rebuilds a device description object tree from a binary record stream, one record per call. Read
 * switches on the record kind and reads that record's body fields directly from the BinaryReader.
 * It then creates the matching model object, hangs it on the parent it was given and usually
 * stores it in the shared objectStack slot for its level, where deeper records find it. Array
 * records only put a fresh list on their owner, and element records then append to it, so the
 * stream has to deliver parents before children and arrays before their elements. A few record
 * kinds also depend on dbVersion or on how many sibling arrays came before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static ESIBase.ESIDataDefinitions;

namespace ESIBase
{
    /// <summary>
    /// Maps one decoded record of the binary device description format onto the object tree. Each
    /// case builds the object for its record type, reads that record's fields in a fixed order and
    /// attaches the result to a parent. The order of the Read calls in every case is the wire
    /// layout: reordering, adding or dropping a read shifts every later field of the record.
    /// </summary>
    public static class ESIDataSwitchReader
    {
        #region Read
        /// <summary>
        /// classType selects the record kind. baseObject is the parent the new object attaches to,
        /// and curObject is the object whose list property an Array record creates. objectStack is
        /// indexed by level and holds the object that deeper records will treat as their parent.
        /// length is the record size including its header.
        /// </summary>
        public static void Read(DataType classType, object baseObject, object curObject, object[] objectStack, BinaryReader reader, uint length, ushort level, uint dbVersion = 0)
        {
            // Any record type without a case falls through with nothing read and nothing attached,
            // so the caller has to position the stream past it.
            switch (classType)
            {
                // The first five fields are read in declaration order. Input is a single byte read
                // by ReadBoolean, where any non-zero value is true.
                case DataType.dataShiftTimeSync1Class:
                {
                    // A record no longer than HEADER_SIZE has no body. No object is built and
                    // objectStack[level] is left as it was, so children of an empty record attach
                    // to whatever that slot already holds.
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // length is used only to tell an empty body from a non-empty one. The
                        // reads below consume exactly the fields listed, whatever length says, so
                        // with a non-empty body 17 bytes are taken: four Int32 values of 4 bytes
                        // and one Boolean byte. The parent cast runs only after all reads. With a
                        // wrong parent type the stream has already moved past the body when
                        // InvalidCastException is thrown, and a stream that ends mid-body throws
                        // EndOfStreamException before anything is attached.
                        ESIParser.ShiftTimeSync1Class obj = new ESIParser.ShiftTimeSync1Class();
                        obj.Factor = reader.ReadInt32();
                        obj.Input = reader.ReadBoolean();
                        obj.InputDelayTime = reader.ReadInt32();
                        obj.OutputDelayTime = reader.ReadInt32();
                        obj.ShiftTimeSync1 = reader.ReadInt32();

                        ((ESIParser.OpMode)baseObject).ShiftTimeSync1 = obj;
                        // Storing the object at its own level makes it the parent for records one
                        // level deeper.
                        objectStack[level] = obj;
                    }
                    break;
                }

                // Array records read nothing from the stream. They only create an empty list on
                // curObject, and the element records that follow Add into that list through
                // baseObject. If the Array record is missing, that Add throws a null reference
                // exception.
                case DataType.dataOpModeSmArray:
                {
                    // The list is built without any length test and is not stored on objectStack.
                    // A second OpModeSmArray record for the same OpMode assigns a new empty list,
                    // and the elements added under the first list are then no longer reachable
                    // through Sm.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.OpModeSm> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.OpModeSm>();
                    ((ESIParser.OpMode)curObject).Sm = obj;
                    break;
                }

                case DataType.dataOpModeSm:
                {
                    // HEADER_SIZE comes from ESIDataDefinitions through the using static
                    // directive. A length equal to it counts as empty, just like a smaller one, so
                    // only a record with at least one body byte gets an object.
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is two Int32 values, No then SyncType, 8 bytes in all. Elements
                        // are appended, so list order follows stream order. Storing the element at
                        // its level makes it the OpModeSm that the CycleTime, Pdo and ShiftTime
                        // records cast their baseObject to.
                        ESIParser.OpModeSm obj = new ESIParser.OpModeSm();
                        obj.No = reader.ReadInt32();
                        obj.SyncType = reader.ReadInt32();

                        ((ESIParser.OpMode)baseObject).Sm.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataOpModeSmCycleTime:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Factor comes before CycleTime, giving an 8-byte body. OpModeSm holds a
                        // single CycleTime, so a second CycleTime record under the same element
                        // replaces the first one.
                        ESIParser.OpModeSmCycleTime obj = new ESIParser.OpModeSmCycleTime();
                        obj.Factor = reader.ReadInt32();
                        obj.CycleTime = reader.ReadInt32();

                        ((ESIParser.OpModeSm)baseObject).CycleTime = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataOpModeSmPdo:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is a single 4-byte UInt32. Because it is read unsigned, values
                        // above Int32.MaxValue come back unchanged instead of turning negative.
                        ESIParser.OpModeSmPdo obj = new ESIParser.OpModeSmPdo();
                        obj.Pdo = reader.ReadUInt32();

                        ((ESIParser.OpModeSm)baseObject).Pdo = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataOpModeSmShiftTime:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // MinAfterSync comes before ShiftTime, both Int32, so the body is 8 bytes.
                        // This case and the two above all cast baseObject to OpModeSm, so they
                        // only work as children of an OpModeSm record.
                        ESIParser.OpModeSmShiftTime obj = new ESIParser.OpModeSmShiftTime();
                        obj.MinAfterSync = reader.ReadInt32();
                        obj.ShiftTime = reader.ReadInt32();

                        ((ESIParser.OpModeSm)baseObject).ShiftTime = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataEepromType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The wire order is the BootStrap block, ByteSize, the ConfigData block
                        // and the Data block. For example, a BootStrap count of 3 takes 4 + 3 = 7
                        // bytes and ByteSize takes 4 more. Counts of 0 for ConfigData and Data
                        // take 4 bytes each, so the body is 19 bytes.
                        ESIParser.EepromType obj = new ESIParser.EepromType();

                        // Each byte block is a signed 32-bit count followed by that many bytes. A
                        // count of zero or less reads no bytes and yields an empty collection,
                        // never null. ReadBytes returns fewer bytes than asked at end of stream
                        // instead of throwing.
                        int bootStrapLength = reader.ReadInt32();
                        // The > 0 test also keeps a negative count away from ReadBytes, which
                        // throws ArgumentOutOfRangeException for negative values. A negative count
                        // therefore uses only its own 4 bytes and gives an empty collection.
                        if (bootStrapLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(bootStrapLength);
                            obj.BootStrap = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.BootStrap = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        // ByteSize sits between the first two blocks. It is stored as read and is
                        // not compared with any of the block counts.
                        obj.ByteSize = reader.ReadInt32();
                        int configDataLength = reader.ReadInt32();
                        if (configDataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(configDataLength);
                            obj.ConfigData = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.ConfigData = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();

                        ((ESIParser.DeviceType)baseObject).Eeprom = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataEepromTypeCategoryArray:
                {
                    // The Category list goes on the EepromType passed as curObject, while category
                    // elements Add through baseObject. Both arguments must therefore refer to the
                    // same EepromType for the elements to land in this list. A repeated array
                    // record replaces the list.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.EepromTypeCategory> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.EepromTypeCategory>();
                    ((ESIParser.EepromType)curObject).Category = obj;
                    break;
                }

                case DataType.dataEepromTypeCategory:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The fields are CatNo, a counted Data block, DataString, DataUDINT and
                        // DataUINT. With CatNo followed by a count of 2 and two bytes, Data holds
                        // those 2 bytes and the string starts 10 bytes into the body. DataUDINT
                        // and DataUINT are both read with ReadInt32, 4 bytes each.
                        ESIParser.EepromTypeCategory obj = new ESIParser.EepromTypeCategory();
                        obj.CatNo = reader.ReadInt32();
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        // Strings use ESIDataReader.ReadLongString, so their encoding, including
                        // any length prefix, is defined there and has to match what the writer
                        // produced.
                        obj.DataString = ESIDataReader.ReadLongString(reader);
                        obj.DataUDINT = reader.ReadInt32();
                        obj.DataUINT = reader.ReadInt32();

                        ((ESIParser.EepromType)baseObject).Category.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataVendorSpecificType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser.VendorSpecificType obj = new ESIParser.VendorSpecificType();

                        // The string is read before any parent test. A parent that matches none of
                        // the types below still consumes it, so the next record starts at the
                        // right place.
                        obj.VendorSpecific = ESIDataReader.ReadLongString(reader);

                        // The same VendorSpecific record can hang under several parent types. A
                        // parent not in this list silently drops the object, although it is still
                        // pushed on objectStack.
                        if (baseObject is ESIParser.DeviceTypeESC)
                            ((ESIParser.DeviceTypeESC)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser.DeviceTypeMailbox)
                            ((ESIParser.DeviceTypeMailbox)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser.DeviceTypeProfileType)
                            ((ESIParser.DeviceTypeProfileType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser.EepromType)
                            ((ESIParser.EepromType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser.GroupType)
                            ((ESIParser.GroupType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser.InfoType)
                            ((ESIParser.InfoType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser.ProfileType)
                            ((ESIParser.ProfileType)baseObject).VendorSpecific = obj;

                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeESC:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is four UInt32 values, 16 bytes, assigned in the order Reg0108,
                        // Reg0400, Reg0410, Reg0420. All four have the same width, so swapping two
                        // reads would store one value in the other's field with no error.
                        ESIParser.DeviceTypeESC obj = new ESIParser.DeviceTypeESC();

                        obj.Reg0108 = reader.ReadUInt32();
                        obj.Reg0400 = reader.ReadUInt32();
                        obj.Reg0410 = reader.ReadUInt32();
                        obj.Reg0420 = reader.ReadUInt32();

                        ((ESIParser.DeviceType)baseObject).ESC = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeFmmuArray:
                {
                    // Like every array case, this one creates the list even when length is at or
                    // below HEADER_SIZE, because array cases have no body test. A repeated record
                    // replaces DeviceType.Fmmu with a new empty list.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.DeviceTypeFmmu> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.DeviceTypeFmmu>();
                    ((ESIParser.DeviceType)curObject).Fmmu = obj;
                    break;
                }

                case DataType.dataDeviceTypeFmmu:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body holds 9 fixed bytes (one Boolean byte, then Sm and Su as Int32)
                        // followed by a long string. That trailing string goes into the element's
                        // own Fmmu property, which is separate from the DeviceType.Fmmu list the
                        // element is appended to.
                        ESIParser.DeviceTypeFmmu obj = new ESIParser.DeviceTypeFmmu();

                        obj.OpOnly = reader.ReadBoolean();
                        obj.Sm = reader.ReadInt32();
                        obj.Su = reader.ReadInt32();
                        obj.Fmmu = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceType)baseObject).Fmmu.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeHideType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // ProductCode (UInt32), ProductRevision (string), RevisionNo (UInt32),
                        // Type (string). Strings and integers alternate, so where RevisionNo
                        // starts depends on how many bytes ProductRevision took.
                        ESIParser.DeviceTypeHideType obj = new ESIParser.DeviceTypeHideType();

                        obj.ProductCode = reader.ReadUInt32();
                        obj.ProductRevision = ESIDataReader.ReadLongString(reader);
                        obj.RevisionNo = reader.ReadUInt32();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceType)baseObject).HideType = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // IdentificationAdo (4 bytes) and IdentificationReg134 (1 byte) come
                        // before the StationAliasSupported string. Once stored at its level, this
                        // object is what the DeviceFeature, Electrical, EtherCATController,
                        // Mailbox, StateMachine, ExecutionUnit and Port records cast to as their
                        // parent or list owner.
                        ESIParser.InfoType obj = new ESIParser.InfoType();

                        obj.IdentificationAdo = reader.ReadUInt32();
                        obj.IdentificationReg134 = reader.ReadBoolean();
                        obj.StationAliasSupported = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceType)baseObject).Info = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceFeature:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is three strings in the order Description, Name, Value.
                        // InfoType holds a single DeviceFeature, so each further DeviceFeature
                        // record replaces the previous one. Because it also takes over the stack
                        // slot, a following Register record attaches to the newest feature.
                        ESIParser.DeviceFeature obj = new ESIParser.DeviceFeature();

                        obj.Description = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Value = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.InfoType)baseObject).DeviceFeature = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceFeatureRegister:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // BitMask is read unsigned, while Length and StartAddress are read signed.
                        // Each takes 4 bytes, for a 12-byte body.
                        ESIParser.DeviceFeatureRegister obj = new ESIParser.DeviceFeatureRegister();

                        obj.BitMask = reader.ReadUInt32();
                        obj.Length = reader.ReadInt32();
                        obj.StartAddress = reader.ReadInt32();

                        ((ESIParser.DeviceFeature)baseObject).Register = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataElectrical:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is only EBusCurrent, a 4-byte Int32. If a record carries more
                        // bytes than that, they are not read here.
                        ESIParser.Electrical obj = new ESIParser.Electrical();

                        obj.EBusCurrent = reader.ReadInt32();

                        ((ESIParser.InfoType)baseObject).Electrical = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataEtherCATController:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // DpramSize, FmmuCount and SmCount are three Int32 values, 12 bytes. The
                        // counts are stored as read and are not checked against how many Fmmu or
                        // Sm records actually arrive.
                        ESIParser.EtherCATController obj = new ESIParser.EtherCATController();

                        obj.DpramSize = reader.ReadInt32();
                        obj.FmmuCount = reader.ReadInt32();
                        obj.SmCount = reader.ReadInt32();

                        ((ESIParser.InfoType)baseObject).EtherCATController = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataExecutionUnitArray:
                {
                    // The ExecutionUnit list goes on the InfoType passed as curObject. A second
                    // array record for the same InfoType replaces it with a new empty list.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.ExecutionUnit> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.ExecutionUnit>();
                    ((ESIParser.InfoType)curObject).ExecutionUnit = obj;
                    break;
                }

                case DataType.dataExecutionUnit:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // RxDelay and TxDelay take 8 bytes before the Type string. Units are
                        // appended in stream order.
                        ESIParser.ExecutionUnit obj = new ESIParser.ExecutionUnit();

                        obj.RxDelay = reader.ReadInt32();
                        obj.TxDelay = reader.ReadInt32();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.InfoType)baseObject).ExecutionUnit.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                // This type is always created, even with an empty body, and has no fields of its
                // own. It exists so its child records have a parent to attach to.
                case DataType.dataInfoTypeMailbox:
                {
                    // Nothing is read here and length is not consulted. Any body bytes the record
                    // carries are still in the stream after this call returns.
                    ESIParser.InfoTypeMailbox obj = new ESIParser.InfoTypeMailbox();

                    ((ESIParser.InfoType)baseObject).Mailbox = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataInfoTypeMailboxTimeout:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // RequestTimeout is read before ResponseTimeout, 8 bytes in all. The cast
                        // to InfoTypeMailbox succeeds because the mailbox container above is
                        // always created and stored at its level.
                        ESIParser.InfoTypeMailboxTimeout obj = new ESIParser.InfoTypeMailboxTimeout();

                        obj.RequestTimeout = reader.ReadInt32();
                        obj.ResponseTimeout = reader.ReadInt32();

                        ((ESIParser.InfoTypeMailbox)baseObject).Timeout = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataPortArray:
                {
                    // The Port list goes on the InfoType passed as curObject, and the Port
                    // elements below Add through baseObject.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.Port> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.Port>();
                    ((ESIParser.InfoType)curObject).Port = obj;
                    break;
                }

                case DataType.dataPort:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is two strings (Connector, Label), then three Int32 values
                        // (PhysicalPhyAddr, RxDelay, TxDelay, 12 bytes), then the Type string.
                        // Where the integer block starts depends on the encoded size of both
                        // leading strings.
                        ESIParser.Port obj = new ESIParser.Port();

                        obj.Connector = ESIDataReader.ReadLongString(reader);
                        obj.Label = ESIDataReader.ReadLongString(reader);
                        obj.PhysicalPhyAddr = reader.ReadInt32();
                        obj.RxDelay = reader.ReadInt32();
                        obj.TxDelay = reader.ReadInt32();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.InfoType)baseObject).Port.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                // Like the mailbox container above, this is created even without a body so that
                // Behavior and Timeout records have a parent.
                case DataType.dataInfoTypeStateMachine:
                {
                    ESIParser.InfoTypeStateMachine obj = new ESIParser.InfoTypeStateMachine();

                    ((ESIParser.InfoType)baseObject).StateMachine = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataInfoTypeStateMachineBehavior:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is four Boolean bytes, one per start transition, in the order
                        // shown.
                        ESIParser.InfoTypeStateMachineBehavior obj = new ESIParser.InfoTypeStateMachineBehavior();

                        obj.StartToInit = reader.ReadBoolean();
                        obj.StartToPreop = reader.ReadBoolean();
                        obj.StartToSafeop = reader.ReadBoolean();
                        obj.StartToSafeopNoSync = reader.ReadBoolean();

                        ((ESIParser.InfoTypeStateMachine)baseObject).Behavior = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataStateMachineTimeout:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is four Int32 values, 16 bytes, read as BackToInitTimeout,
                        // BackToSafeopTimeout, PreopTimeout, SafeopOpTimout. All share one width,
                        // so only their position tells them apart.
                        ESIParser.StateMachineTimeout obj = new ESIParser.StateMachineTimeout();

                        obj.BackToInitTimeout = reader.ReadInt32();
                        obj.BackToSafeopTimeout = reader.ReadInt32();
                        obj.PreopTimeout = reader.ReadInt32();
                        obj.SafeopOpTimout = reader.ReadInt32();

                        ((ESIParser.InfoTypeStateMachine)baseObject).Timeout = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeMailbox:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is one Boolean byte. This object becomes the parent that the
                        // AoE, CoE, EoE, FoE, SoE and VoE records cast their baseObject to.
                        ESIParser.DeviceTypeMailbox obj = new ESIParser.DeviceTypeMailbox();

                        obj.DataLinkLayer = reader.ReadBoolean();

                        ((ESIParser.DeviceType)baseObject).Mailbox = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataAoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is three Boolean bytes, read in the order AdsRouter,
                        // GenerateOwnNetId, InitializeOwnNetId.
                        ESIParser.AoE obj = new ESIParser.AoE();

                        obj.AdsRouter = reader.ReadBoolean();
                        obj.GenerateOwnNetId = reader.ReadBoolean();
                        obj.InitializeOwnNetId = reader.ReadBoolean();

                        ((ESIParser.DeviceTypeMailbox)baseObject).AoE = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataAoEInitCmdArray:
                {
                    // The InitCmd list goes on the AoE passed as curObject. A repeated array
                    // record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.AoEInitCmd> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.AoEInitCmd>();
                    ((ESIParser.AoE)curObject).InitCmd = obj;
                    break;
                }

                case DataType.dataAoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is a Comment string, a counted Data block and a Transition
                        // string. With a Data count of 0, Transition starts right after the 4-byte
                        // count.
                        ESIParser.AoEInitCmd obj = new ESIParser.AoEInitCmd();

                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.Transition = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.AoE)baseObject).InitCmd.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataCoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Two Boolean bytes, DS402Channels (Int32), the EdsFile string, then five
                        // Boolean bytes: 6 fixed bytes before the string and 5 after it. Stored at
                        // its level, the CoE is the owner that the InitCmd, Object and
                        // KSCoEInitCmd records look for.
                        ESIParser.CoE obj = new ESIParser.CoE();

                        obj.CompleteAccess = reader.ReadBoolean();
                        obj.DiagHistory = reader.ReadBoolean();
                        obj.DS402Channels = reader.ReadInt32();
                        obj.EdsFile = ESIDataReader.ReadLongString(reader);
                        obj.PdoAssign = reader.ReadBoolean();
                        obj.PdoConfig = reader.ReadBoolean();
                        obj.PdoUpload = reader.ReadBoolean();
                        obj.SdoInfo = reader.ReadBoolean();
                        obj.SegmentedSdo = reader.ReadBoolean();

                        ((ESIParser.DeviceTypeMailbox)baseObject).CoE = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // One record type serves three targets. Under CoE it always replaces InitCmd.
                // Under KSDeviceInfo the first occurrence fills DefaultAndUserInitCmds and the
                // second fills ProcessDataInitCmds, so the two lists are told apart only by the
                // order in which they arrive. A third occurrence is ignored. Any other curObject
                // type throws on the cast.
                case DataType.dataKSCoEInitCmdArray:
                    // The null tests read the owner's current state. A KSDeviceInfo that already
                    // holds DefaultAndUserInitCmds before its first array record arrives therefore
                    // sends that first record to ProcessDataInitCmds.
                    if (curObject is ESIParser.CoE)
                        ((ESIParser.CoE)curObject).InitCmd = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser.KSCoEInitCommand>();
                    else if (((ESIParser.KSDeviceInfo)curObject).DefaultAndUserInitCmds == null)
                        ((ESIParser.KSDeviceInfo)curObject).DefaultAndUserInitCmds = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser.KSCoEInitCommand>();
                    else if (((ESIParser.KSDeviceInfo)curObject).ProcessDataInitCmds == null)
                        ((ESIParser.KSDeviceInfo)curObject).ProcessDataInitCmds = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser.KSCoEInitCommand>();
                    break;
                case DataType.dataKSCoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The fields are AccessMode (Int32), three Boolean bytes, Comment
                        // (string), Index and SubIndex (UInt32), Transition (string): 7 fixed
                        // bytes before Comment and 8 between the two strings. Trace for a
                        // KSDeviceInfo: array, command A, command B, array, command C puts A and B
                        // in DefaultAndUserInitCmds and C in ProcessDataInitCmds.
                        ESIParser.KSCoEInitCommand obj = new ESIParser.KSCoEInitCommand();

                        obj.AccessMode = reader.ReadInt32();
                        obj.CompleteAccess = reader.ReadBoolean();
                        obj.Fixed = reader.ReadBoolean();
                        obj.OverwrittenByModule = reader.ReadBoolean();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Index = reader.ReadUInt32();
                        obj.SubIndex = reader.ReadUInt32();
                        obj.Transition = ESIDataReader.ReadLongString(reader);
                        // This mirrors the array case above. While ProcessDataInitCmds is still
                        // null, commands go to DefaultAndUserInitCmds. Once the second array
                        // record has been seen, every later command goes to ProcessDataInitCmds.
                        if (baseObject is ESIParser.CoE)
                            ((ESIParser.CoE)baseObject).InitCmd.Add(obj);
                        else if (((ESIParser.KSDeviceInfo)baseObject).ProcessDataInitCmds == null)
                            ((ESIParser.KSDeviceInfo)baseObject).DefaultAndUserInitCmds.Add(obj);
                        else ((ESIParser.KSDeviceInfo)baseObject).ProcessDataInitCmds.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataCoEInitCmdData:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // AdaptAutomatically (Boolean) comes before a counted Data block. With a
                        // count of 4 the body is 1 + 4 + 4 = 9 bytes. The object attaches to a
                        // KSCoEInitCommand or a ModuleMailboxCoEInitCmd and is stored at its level
                        // in either case, including when neither matches.
                        ESIParser.CoEInitCmdData obj = new ESIParser.CoEInitCmdData();

                        obj.AdaptAutomatically = reader.ReadBoolean();
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();

                        if (baseObject is ESIParser.KSCoEInitCommand)
                            ((ESIParser.KSCoEInitCommand)baseObject).Data = obj;
                        else if (baseObject is ESIParser.ModuleMailboxCoEInitCmd)
                            ((ESIParser.ModuleMailboxCoEInitCmd)baseObject).Data = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // The list is attached only when the parent is CoE. Under any other parent it is
                // created and discarded, and a following CoEObject record would then fail on the
                // cast or on a null list.
                case DataType.dataCoEObjectArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.CoEObject> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.CoEObject>();
                    if (curObject is ESIParser.CoE)
                        ((ESIParser.CoE)curObject).Object = obj;
                    break;
                }

                case DataType.dataCoEObject:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Comment (string), a counted Data block, then Index and SubIndex as
                        // Int32, 8 bytes. Index and SubIndex are read signed here, while the
                        // KSCoEInitCmd case reads its Index and SubIndex with ReadUInt32. Each
                        // case has to match its own writer.
                        ESIParser.CoEObject obj = new ESIParser.CoEObject();

                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.Index = reader.ReadInt32();
                        obj.SubIndex = reader.ReadInt32();

                        ((ESIParser.CoE)baseObject).Object.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataEoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is three Boolean bytes, read in the order IP, MAC, TimeStamp.
                        ESIParser.EoE obj = new ESIParser.EoE();

                        obj.IP = reader.ReadBoolean();
                        obj.MAC = reader.ReadBoolean();
                        obj.TimeStamp = reader.ReadBoolean();

                        ((ESIParser.DeviceTypeMailbox)baseObject).EoE = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataEoEInitCmdArray:
                {
                    // The InitCmd list goes on the EoE passed as curObject. A repeated array
                    // record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.EoEInitCmd> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.EoEInitCmd>();
                    ((ESIParser.EoE)curObject).InitCmd = obj;
                    break;
                }

                case DataType.dataEoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The layout is the AoE init command layout plus a trailing Type Int32:
                        // Comment, counted Data, Transition, Type.
                        ESIParser.EoEInitCmd obj = new ESIParser.EoEInitCmd();

                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.Transition = ESIDataReader.ReadLongString(reader);
                        obj.Type = reader.ReadInt32();

                        ((ESIParser.EoE)baseObject).InitCmd.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataFoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The whole body is the single FoEData string.
                        ESIParser.FoE obj = new ESIParser.FoE();

                        obj.FoEData = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceTypeMailbox)baseObject).FoE = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // One string-array record type fills two properties, picked by curObject type:
                // DiagFile on SoE and DictionaryFile on a device profile. Under any other type the
                // list is dropped.
                case DataType.dataStringArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<string> obj = new System.Collections.ObjectModel.ObservableCollection<string>();
                    if (curObject is ESIParser.SoE)
                        ((ESIParser.SoE)curObject).DiagFile = obj;
                    else 
                    if (curObject is ESIParser.DeviceTypeProfileType)
                        ((ESIParser.DeviceTypeProfileType)curObject).DictionaryFile = obj;
                    break;
                }

                case DataType.dataSoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // ChannelCount (Int32) then DriveFollowsBit3Support (Boolean), 5 bytes.
                        // Stored at its level, the SoE is the owner that its DiagFile string
                        // array, the string records, the DiagnosticsType container and the InitCmd
                        // records cast to.
                        ESIParser.SoE obj = new ESIParser.SoE();

                        obj.ChannelCount = reader.ReadInt32();
                        obj.DriveFollowsBit3Support = reader.ReadBoolean();

                        ((ESIParser.DeviceTypeMailbox)baseObject).SoE = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataEnumInfoTypeArray:
                {
                    // When all three enum lists are already set, a further array record is built
                    // and dropped. Later enum entries then keep going to DiagType.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.EnumInfoType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.EnumInfoType>();
                    // A DiagnosticsType receives up to three enum lists in a fixed order:
                    // DiagReaction first, then DiagReset, then DiagType. Which list a record
                    // becomes depends only on how many came before it.
                    if (curObject is ESIParser.DiagnosticsType)
                    {
                        if (((ESIParser.DiagnosticsType)curObject).DiagReaction == null)
                        ((ESIParser.DiagnosticsType)curObject).DiagReaction = obj;
                        else if (((ESIParser.DiagnosticsType)curObject).DiagReset == null)
                            ((ESIParser.DiagnosticsType)curObject).DiagReset = obj;
                        else if (((ESIParser.DiagnosticsType)curObject).DiagType == null)
                            ((ESIParser.DiagnosticsType)curObject).DiagType = obj;
                    }
                    else if (curObject is ESIParser.DataTypeType)
                        ((ESIParser.DataTypeType)curObject).EnumInfo = obj;
                    break;
                }

                // This is created without a body check. It attaches to SoE, a device profile or a
                // module profile and stays on objectStack as the parent for DiagMessage and enum
                // records.
                case DataType.dataDiagnosticsType:
                {
                    // Under a ProfileType the container is appended to DiagMessages, so several
                    // can coexist. Under SoE or a device profile it is assigned, and a later
                    // container replaces the earlier one.
                    ESIParser.DiagnosticsType obj = new ESIParser.DiagnosticsType();
                    if (baseObject is ESIParser.SoE)
                        ((ESIParser.SoE)baseObject).DiagMessages = obj;
                    else if (baseObject is ESIParser.DeviceTypeProfileType)
                        ((ESIParser.DeviceTypeProfileType)baseObject).DiagMessages = obj;
                    else if (baseObject is ESIParser.ProfileType)
                        ((ESIParser.ProfileType)baseObject).DiagMessages.Add(obj);
                    objectStack[level] = obj;
                    break;
                }

                // Each DiagMessage replaces the single DiagMessage property, so when several
                // arrive only the last one stays attached.
                case DataType.dataDiagMessage:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is four strings (Description, Hint, Info, MessageText) followed
                        // by TextId as UInt32. The newest message is also the object the
                        // CauseRemedyArray, CauseRemedy and Flags records see at this level.
                        ESIParser.DiagMessage obj = new ESIParser.DiagMessage();

                        obj.Description = ESIDataReader.ReadLongString(reader);
                        obj.Hint = ESIDataReader.ReadLongString(reader);
                        obj.Info = ESIDataReader.ReadLongString(reader);
                        obj.MessageText = ESIDataReader.ReadLongString(reader);
                        obj.TextId = reader.ReadUInt32();

                        ((ESIParser.DiagnosticsType)baseObject).DiagMessage = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataCauseRemedyArray:
                {
                    // The list belongs to the DiagMessage passed as curObject. Each message
                    // therefore needs its own array record before its CauseRemedy entries.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.CauseRemedy> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.CauseRemedy>();
                    ((ESIParser.DiagMessage)curObject).CauseRemedy = obj;
                    break;
                }

                case DataType.dataCauseRemedy:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is three strings: Idx, Cause, Remedy. Idx is stored as the text
                        // read and is not parsed into a number.
                        ESIParser.CauseRemedy obj = new ESIParser.CauseRemedy();

                        obj.Idx = ESIDataReader.ReadLongString(reader);
                        obj.Cause = ESIDataReader.ReadLongString(reader);
                        obj.Remedy = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DiagMessage)baseObject).CauseRemedy.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDiagMessageFlags:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // DiagClass (string) comes before DiagReaction, DiagReset and DiagType as
                        // Int32 values, 12 bytes. These integers are fields of the flags object
                        // and are separate from the enum lists with the same names on
                        // DiagnosticsType.
                        ESIParser.DiagMessageFlags obj = new ESIParser.DiagMessageFlags();

                        obj.DiagClass = ESIDataReader.ReadLongString(reader);
                        obj.DiagReaction = reader.ReadInt32();
                        obj.DiagReset = reader.ReadInt32();
                        obj.DiagType = reader.ReadInt32();

                        ((ESIParser.DiagMessage)baseObject).Flags = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataEnumInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is Comment (string), Enum (Int32), Text (string).
                        ESIParser.EnumInfoType obj = new ESIParser.EnumInfoType();

                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Enum = reader.ReadInt32();
                        obj.Text = ESIDataReader.ReadLongString(reader);

                        // Enum entries under a DiagnosticsType go into the list whose array
                        // record came last.
                        if (baseObject is ESIParser.DiagnosticsType)
                        {
                            // If no enum array has arrived yet for this container, all three lists
                            // are null, the ?? chain yields null and the Add throws
                            // NullReferenceException. Trace: after two enum array records,
                            // DiagReaction and DiagReset are set and DiagType is null, so entries
                            // go to DiagReset.
                            var diagnostics = (ESIParser.DiagnosticsType)baseObject;
                            (diagnostics.DiagType ?? diagnostics.DiagReset ?? diagnostics.DiagReaction).Add(obj);
                        }
                        else if (baseObject is ESIParser.DataTypeType)
                            ((ESIParser.DataTypeType)baseObject).EnumInfo.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataSoEInitCmdArray:
                {
                    // The InitCmd list goes on the SoE passed as curObject. A repeated array
                    // record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.SoEInitCmd> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.SoEInitCmd>();
                    ((ESIParser.SoE)curObject).InitCmd = obj;
                    break;
                }

                // Unlike its sibling cases, this command is not stored on objectStack. Children of
                // an SoEInitCmd would attach to the object previously held at this level.
                case DataType.dataSoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Comment, counted Data, IDN (Int32), Transition. Here IDN sits between
                        // the data block and Transition, whereas in the AoE and EoE commands
                        // Transition follows the data block directly.
                        ESIParser.SoEInitCmd obj = new ESIParser.SoEInitCmd();

                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.IDN = reader.ReadInt32();
                        obj.Transition = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.SoE)baseObject).InitCmd.Add(obj);
                    }
                    break;
                }

                case DataType.dataVoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The whole body is the single VoEData string.
                        ESIParser.VoE obj = new ESIParser.VoE();

                        obj.VoEData = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceTypeMailbox)baseObject).VoE = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // Profile lists attach either to DeviceType.Profile or to
                // DeviceAux.DeviceProfiles. The element case below uses the same type test, so
                // both must agree on the parent.
                case DataType.dataDeviceTypeProfileTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.DeviceTypeProfileType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.DeviceTypeProfileType>();
                    if (curObject is ESIParser.DeviceType)
                        ((ESIParser.DeviceType)curObject).Profile = obj;
                    else if (curObject is DeviceAux)
                        ((DeviceAux)curObject).DeviceProfiles = obj;
                    break;
                }

                case DataType.dataDeviceTypeProfileType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // ProfileNo and Channel (8 bytes), the Profile string, AddInfo and
                        // ChannelCount (8 bytes), then the DiagFile string. This DiagFile is one
                        // string; the DictionaryFile list on the same object is filled separately
                        // by string-array and string records.
                        ESIParser.DeviceTypeProfileType obj = new ESIParser.DeviceTypeProfileType();

                        obj.ProfileNo = reader.ReadInt32();
                        obj.Channel = reader.ReadInt32();
                        obj.Profile = ESIDataReader.ReadLongString(reader);
                        obj.AddInfo = reader.ReadInt32();
                        obj.ChannelCount = reader.ReadInt32();
                        obj.DiagFile = ESIDataReader.ReadLongString(reader);

                        // A parent that is neither a DeviceType nor a DeviceAux leaves the profile
                        // unattached. It is still stored at its level, so its children build on an
                        // object nothing refers to.
                        if (baseObject is ESIParser.DeviceType)
                            ((ESIParser.DeviceType)baseObject).Profile.Add(obj);
                        else if (baseObject is DeviceAux)
                            ((DeviceAux)baseObject).DeviceProfiles.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataChannelInfoArray:
                {
                    // The ChannelInfo list goes on the device profile passed as curObject. A
                    // repeated array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.ChannelInfo> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.ChannelInfo>();
                    ((ESIParser.DeviceTypeProfileType)curObject).ChannelInfo = obj;
                    break;
                }

                case DataType.dataChannelInfo:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // OverwrittenByModule (Boolean), then ProfileNo and AddInfo (Int32), then
                        // DisplayName: 9 fixed bytes before the string.
                        ESIParser.ChannelInfo obj = new ESIParser.ChannelInfo();

                        obj.OverwrittenByModule = reader.ReadBoolean();
                        obj.ProfileNo = reader.ReadInt32();
                        obj.AddInfo = reader.ReadInt32();
                        obj.DisplayName = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceTypeProfileType)baseObject).ChannelInfo.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                // Dictionary containers are created even when empty so their DataTypes, Objects
                // and UnitTypes records have a parent.
                case DataType.dataDictionaryType:
                {
                    // Under a parent that is neither profile kind, the dictionary is only stored
                    // at its level. Its DataTypes, Objects and UnitTypes children then fill a
                    // dictionary that no profile references.
                    ESIParser.DictionaryType obj = new ESIParser.DictionaryType();

                    if (baseObject is ESIParser.DeviceTypeProfileType)
                        ((ESIParser.DeviceTypeProfileType)baseObject).Dictionary = obj;
                    else if (baseObject is ESIParser.ProfileType)
                        ((ESIParser.ProfileType)baseObject).Dictionary = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataDictionaryTypeDataTypes:
                {
                    // It reads nothing and has no body test. It is stored at its level so that the
                    // DataTypeType array record can use it as curObject.
                    ESIParser.DictionaryTypeDataTypes obj = new ESIParser.DictionaryTypeDataTypes();

                    ((ESIParser.DictionaryType)baseObject).DataTypes = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataDataTypeTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.DataTypeType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.DataTypeType>();
                    ((ESIParser.DictionaryTypeDataTypes)curObject).DataType = obj;
                    break;
                }

                case DataType.dataDataTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Index (UInt32), Name, BitSize (Int32), Comment, BaseType. Stored at its
                        // level, it is the parent for the ArrayInfo, Properties, SubItem, Xml and
                        // EnumInfo records.
                        ESIParser.DataTypeType obj = new ESIParser.DataTypeType();

                        obj.Index = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.BitSize = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.BaseType = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DictionaryTypeDataTypes)baseObject).DataType.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataArrayInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Elements then LBound, both Int32, 8 bytes. A second ArrayInfo record
                        // under the same data type replaces the first.
                        ESIParser.ArrayInfoType obj = new ESIParser.ArrayInfoType();

                        obj.Elements = reader.ReadInt32();
                        obj.LBound = reader.ReadInt32();

                        ((ESIParser.DataTypeType)baseObject).ArrayInfo = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // Properties attaches to a data type or an object definition. Property records
                // under it Add to its list, but under a SubItemType a Property replaces the single
                // property instead.
                case DataType.dataProperties:
                {
                    ESIParser.Properties obj = new ESIParser.Properties();

                    if (baseObject is ESIParser.DataTypeType)
                        ((ESIParser.DataTypeType)baseObject).Properties = obj;
                    else if (baseObject is ESIParser.ObjectType)
                        ((ESIParser.ObjectType)baseObject).Properties = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataPropertyTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.PropertyType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.PropertyType>();
                    ((ESIParser.Properties)curObject).Property = obj;
                    break;
                }

                case DataType.dataPropertyType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is three strings: Desc, Name, Value. Under Properties, the Add
                        // needs the PropertyTypeArray record to have set Property first.
                        ESIParser.PropertyType obj = new ESIParser.PropertyType();

                        obj.Desc = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Value = ESIDataReader.ReadLongString(reader);

                        if (baseObject is ESIParser.Properties)
                            ((ESIParser.Properties)baseObject).Property.Add(obj);
                        else if (baseObject is ESIParser.SubItemType)
                            ((ESIParser.SubItemType)baseObject).Property = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataSubItemTypeArray:
                {
                    // The SubItem list goes on the DataTypeType passed as curObject. A repeated
                    // array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.SubItemType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.SubItemType>();
                    ((ESIParser.DataTypeType)curObject).SubItem = obj;
                    break;
                }

                case DataType.dataSubItemType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // BitOffs and BitSize (8 bytes), Comment, a counted DefaultData block,
                        // DefaultString, DefaultValue (UInt32), DisplayName, MaxValue then
                        // MinValue (UInt32), Name, SubIdx (UInt32), Type. MaxValue comes before
                        // MinValue on the wire, so swapping the two reads would exchange the
                        // limits without any error.
                        ESIParser.SubItemType obj = new ESIParser.SubItemType();

                        obj.BitOffs = reader.ReadInt32();
                        obj.BitSize = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.DefaultData = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.DefaultData = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.DefaultString = ESIDataReader.ReadLongString(reader);
                        obj.DefaultValue = reader.ReadUInt32();
                        obj.DisplayName = ESIDataReader.ReadLongString(reader);
                        obj.MaxValue = reader.ReadUInt32();
                        obj.MinValue = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.SubIdx = reader.ReadUInt32();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DataTypeType)baseObject).SubItem.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataSubItemTypeFlags:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Attribute (UInt32), Backup (Int32), the Category, PdoMapping and
                        // SafetyMapping strings, then Setting (Int32). Stored at its level, it is
                        // where an AccessType record below attaches.
                        ESIParser.SubItemTypeFlags obj = new ESIParser.SubItemTypeFlags();

                        obj.Attribute = reader.ReadUInt32();
                        obj.Backup = reader.ReadInt32();
                        obj.Category = ESIDataReader.ReadLongString(reader);
                        obj.PdoMapping = ESIDataReader.ReadLongString(reader);
                        obj.SafetyMapping = ESIDataReader.ReadLongString(reader);
                        obj.Setting = reader.ReadInt32();

                        ((ESIParser.SubItemType)baseObject).Flags = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataAccessType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is three strings: ReadRestrictions, WriteRestrictions, Access,
                        // with Access read last.
                        ESIParser.AccessType obj = new ESIParser.AccessType();

                        obj.ReadRestrictions = ESIDataReader.ReadLongString(reader);
                        obj.WriteRestrictions = ESIDataReader.ReadLongString(reader);
                        obj.Access = ESIDataReader.ReadLongString(reader);

                        // The access record is shared by sub-item flags and object flags. Under
                        // any other parent it is built but not attached.
                        if (baseObject is ESIParser.SubItemTypeFlags)
                            ((ESIParser.SubItemTypeFlags)baseObject).Access = obj;
                        else if (baseObject is ESIParser.ObjectTypeFlags)
                            ((ESIParser.ObjectTypeFlags)baseObject).Access = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataXmlType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser.XmlType obj = new ESIParser.XmlType();

                        obj.Xml = ESIDataReader.ReadLongString(reader);

                        // Xml payloads can belong to a sub-item, a data type or an object
                        // definition. The first type that matches wins.
                        if (baseObject is ESIParser.SubItemType)
                            ((ESIParser.SubItemType)baseObject).Xml = obj;
                        else if (baseObject is ESIParser.DataTypeType)
                            ((ESIParser.DataTypeType)baseObject).Xml = obj;
                        else if (baseObject is ESIParser.ObjectType)
                            ((ESIParser.ObjectType)baseObject).Xml = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDictionaryTypeObjects:
                {
                    // It is always created and reads nothing. It casts baseObject to
                    // DictionaryType, so it has to sit directly below a dictionary record.
                    ESIParser.DictionaryTypeObjects obj = new ESIParser.DictionaryTypeObjects();

                    ((ESIParser.DictionaryType)baseObject).Objects = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataObjectTypeArray:
                {
                    // The Object list goes on the DictionaryTypeObjects passed as curObject. A
                    // repeated array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.ObjectType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.ObjectType>();
                    ((ESIParser.DictionaryTypeObjects)curObject).Object = obj;
                    break;
                }

                case DataType.dataObjectType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // BitSize (Int32) then the Comment, Name and Type strings. Stored at its
                        // level, it is the parent for the Flags, Index, Info, Properties and Xml
                        // records.
                        ESIParser.ObjectType obj = new ESIParser.ObjectType();

                        obj.BitSize = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DictionaryTypeObjects)baseObject).Object.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectTypeFlags:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The layout follows SubItemTypeFlags but adds SdoAccess after
                        // SafetyMapping and a Transition string after Setting. The two flag
                        // layouts are therefore not interchangeable.
                        ESIParser.ObjectTypeFlags obj = new ESIParser.ObjectTypeFlags();

                        obj.Attribute = reader.ReadUInt32();
                        obj.Backup = reader.ReadInt32();
                        obj.Category = ESIDataReader.ReadLongString(reader);
                        obj.PdoMapping = ESIDataReader.ReadLongString(reader);
                        obj.SafetyMapping = ESIDataReader.ReadLongString(reader);
                        obj.SdoAccess = ESIDataReader.ReadLongString(reader);
                        obj.Setting = reader.ReadInt32();
                        obj.Transition = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.ObjectType)baseObject).Flags = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectTypeIndex:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Three Boolean bytes then Index as UInt32, a 7-byte body.
                        ESIParser.ObjectTypeIndex obj = new ESIParser.ObjectTypeIndex();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.OverwrittenByModule = reader.ReadBoolean();
                        obj.Index = reader.ReadUInt32();

                        ((ESIParser.ObjectType)baseObject).Index = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Worked example with counts 2, 0 and 1: 4 + 2 bytes for DefaultData, then
                        // DefaultString, 4 for DefaultValue, DisplayName, 4 + 0 for MaxData, 4 for
                        // MaxValue, 4 + 1 for MinData, 4 for MinValue and 4 for Unit. That is 31
                        // fixed bytes around the two strings.
                        ESIParser.ObjectInfoType obj = new ESIParser.ObjectInfoType();

                        // DefaultData, MaxData and MinData each carry their own count prefix and
                        // are interleaved with the string and integer fields in this exact order.
                        int defaultData = reader.ReadInt32();
                        if (defaultData > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(defaultData);
                            obj.DefaultData = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.DefaultData = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.DefaultString = ESIDataReader.ReadLongString(reader);
                        obj.DefaultValue = reader.ReadUInt32();
                        obj.DisplayName = ESIDataReader.ReadLongString(reader);
                        int maxData = reader.ReadInt32();
                        if (maxData > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(maxData);
                            obj.MaxData = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.MaxData = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.MaxValue = reader.ReadUInt32();
                        int minData = reader.ReadInt32();
                        if (minData > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(minData);
                            obj.MinData = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.MinData = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.MinValue = reader.ReadUInt32();
                        obj.Unit = reader.ReadUInt32();

                        // Object info attaches to either an ObjectType or an
                        // ObjectInfoTypeSubItem, so sub-items can nest their own info records.
                        if (baseObject is ESIParser.ObjectType)
                            ((ESIParser.ObjectType)baseObject).Info = obj;
                        else if (baseObject is ESIParser.ObjectInfoTypeSubItem)
                            ((ESIParser.ObjectInfoTypeSubItem)baseObject).Info = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectInfoTypeSubItemArray:
                {
                    // The SubItem list goes on the ObjectInfoType passed as curObject. A repeated
                    // array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.ObjectInfoTypeSubItem> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.ObjectInfoTypeSubItem>();
                    ((ESIParser.ObjectInfoType)curObject).SubItem = obj;
                    break;
                }

                case DataType.dataObjectInfoTypeSubItem:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Only Name is read. A sub-item's nested info comes as its own
                        // ObjectInfoType record, which finds this sub-item through its baseObject.
                        ESIParser.ObjectInfoTypeSubItem obj = new ESIParser.ObjectInfoTypeSubItem();

                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.ObjectInfoType)baseObject).SubItem.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDictionaryTypeUnitTypes:
                {
                    // It is always created and stored at its level so that the UnitTypeType array
                    // record can use it as curObject.
                    ESIParser.DictionaryTypeUnitTypes obj = new ESIParser.DictionaryTypeUnitTypes();

                    ((ESIParser.DictionaryType)baseObject).UnitTypes = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataUnitTypeTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.UnitTypeType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.UnitTypeType>();
                    ((ESIParser.DictionaryTypeUnitTypes)curObject).UnitType = obj;
                    break;
                }

                case DataType.dataUnitTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Index (UInt32), Name, NotationIndex (UInt32), Symbol.
                        ESIParser.UnitTypeType obj = new ESIParser.UnitTypeType();

                        obj.Index = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.NotationIndex = reader.ReadUInt32();
                        obj.Symbol = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DictionaryTypeUnitTypes)baseObject).UnitType.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                // For a DeviceType the first PDO array becomes RxPdo and the second becomes TxPdo.
                // For a ModuleType the order is RxPdo, then SafetyParaMapping, then TxPdo. The
                // stream has to emit them in exactly that order.
                case DataType.dataPdoTypeArray:
                {
                    // Once every slot on the owner is set, a further array record creates a list
                    // that is dropped. For a DeviceType this happens from the third array record
                    // on, and for a ModuleType from the fourth.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.PdoType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.PdoType>();
                    if (curObject is ESIParser.DeviceType)
                    {
                        if (((ESIParser.DeviceType)curObject).RxPdo == null)
                            ((ESIParser.DeviceType)curObject).RxPdo = obj;
                        else if (((ESIParser.DeviceType)curObject).TxPdo == null)
                            ((ESIParser.DeviceType)curObject).TxPdo = obj;
                    }
                    else if (curObject is ESIParser.ModuleType)
                    {
                        if (((ESIParser.ModuleType)curObject).RxPdo == null)
                            ((ESIParser.ModuleType)curObject).RxPdo = obj;
                        else if (((ESIParser.ModuleType)curObject).SafetyParaMapping == null)
                            ((ESIParser.ModuleType)curObject).SafetyParaMapping = obj;
                        else if (((ESIParser.ModuleType)curObject).TxPdo == null)
                            ((ESIParser.ModuleType)curObject).TxPdo = obj;
                    }
                    break;
                }

                case DataType.dataPdoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Sm (Int32), Name, Fixed and Mandatory (Booleans), ExcludedSm (Int32),
                        // Virtual (Boolean): 4 bytes before Name and 7 after it. With dbVersion 3
                        // or higher, 5 more bytes follow. A dbVersion that does not match the
                        // stream therefore shifts every later field by 5 bytes.
                        ESIParser.PdoType obj = new ESIParser.PdoType();

                        obj.Sm = reader.ReadInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Fixed = reader.ReadBoolean();
                        obj.Mandatory = reader.ReadBoolean();
                        obj.ExcludedSm = reader.ReadInt32();
                        obj.Virtual = reader.ReadBoolean();
                        // Version 3 files also hold the module merge fields.
                        if (dbVersion >= 3)
                        {
                            obj.OverwrittenByModule = reader.ReadBoolean();
                            obj.KSFromSlotIndex = reader.ReadInt32();
                        }

                        // Elements go to RxPdo until TxPdo exists, and then to TxPdo. For a
                        // module, PDOs that arrive after SafetyParaMapping is created but before
                        // TxPdo go to SafetyParaMapping.
                        if (baseObject is ESIParser.DeviceType)
                        {
                            // Device trace: array, P1, P2, array, P3 puts P1 and P2 in RxPdo and
                            // P3 in TxPdo.
                            if (((ESIParser.DeviceType)baseObject).TxPdo == null)
                                ((ESIParser.DeviceType)baseObject).RxPdo.Add(obj);
                            else ((ESIParser.DeviceType)baseObject).TxPdo.Add(obj);
                        }
                        else if (baseObject is ESIParser.ModuleType)
                        {
                            // The tests run from the newest list backwards. Module trace: array,
                            // P1, array, P2, array, P3 gives RxPdo holding P1, SafetyParaMapping
                            // holding P2 and TxPdo holding P3.
                            if (((ESIParser.ModuleType)baseObject).TxPdo != null)
                                ((ESIParser.ModuleType)baseObject).TxPdo.Add(obj);
                            else if (((ESIParser.ModuleType)baseObject).SafetyParaMapping != null)
                                ((ESIParser.ModuleType)baseObject).SafetyParaMapping.Add(obj);
                            else ((ESIParser.ModuleType)baseObject).RxPdo.Add(obj);
                        }
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeEntryArray:
                {
                    // The Entry list goes on the PdoType passed as curObject. A repeated array
                    // record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.PdoTypeEntry> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.PdoTypeEntry>();
                    ((ESIParser.PdoType)curObject).Entry = obj;
                    break;
                }

                case DataType.dataPdoTypeEntry:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // BitLen (Int32), Comment, SubIndex (UInt32), Name. Stored at its level,
                        // the entry is what the DataType and Index records below attach to.
                        ESIParser.PdoTypeEntry obj = new ESIParser.PdoTypeEntry();

                        obj.BitLen = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.SubIndex = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.PdoType)baseObject).Entry.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeEntryDataType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is three strings read in the order DScale, SwapData, DataType.
                        ESIParser.PdoTypeEntryDataType obj = new ESIParser.PdoTypeEntryDataType();

                        obj.DScale = ESIDataReader.ReadLongString(reader);
                        obj.SwapData = ESIDataReader.ReadLongString(reader);
                        obj.DataType = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.PdoTypeEntry)baseObject).DataType = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeIndex:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Two Boolean bytes then Index as UInt32, a 6-byte body.
                        ESIParser.PdoTypeIndex obj = new ESIParser.PdoTypeIndex();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.Index = reader.ReadUInt32();

                        // The same index record serves both a PDO and a single PDO entry, and the
                        // parent type decides which Index property is set.
                        if (baseObject is ESIParser.PdoTypeEntry)
                            ((ESIParser.PdoTypeEntry)baseObject).Index = obj;
                        else if (baseObject is ESIParser.PdoType)
                            ((ESIParser.PdoType)baseObject).Index = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeExcludeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.PdoTypeExclude> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.PdoTypeExclude>();
                    ((ESIParser.PdoType)curObject).Exclude = obj;
                    break;
                }

                case DataType.dataPdoTypeExclude:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Two Boolean bytes then Exclude as UInt32, 6 bytes, appended to the PDO's
                        // Exclude list.
                        ESIParser.PdoTypeExclude obj = new ESIParser.PdoTypeExclude();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.Exclude = reader.ReadUInt32();

                        ((ESIParser.PdoType)baseObject).Exclude.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeSlots:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Two Boolean bytes, the DownloadModuleListTransition and IdentifyModuleBy
                        // strings, then MaxSlotCount and MaxSlotGroupCount (UInt32) and three
                        // Int32 increments: 2 bytes before the strings and 20 after them.
                        ESIParser.DeviceTypeSlots obj = new ESIParser.DeviceTypeSlots();

                        obj.DownloadModuleAddressList = reader.ReadBoolean();
                        obj.DownloadModuleIdentList = reader.ReadBoolean();
                        obj.DownloadModuleListTransition = ESIDataReader.ReadLongString(reader);
                        obj.IdentifyModuleBy = ESIDataReader.ReadLongString(reader);
                        obj.MaxSlotCount = reader.ReadUInt32();
                        obj.MaxSlotGroupCount = reader.ReadUInt32();
                        obj.SlotGroupIndexIncrement = reader.ReadInt32();
                        obj.SlotIndexIncrement = reader.ReadInt32();
                        obj.SlotPdoIncrement = reader.ReadInt32();

                        ((ESIParser.DeviceType)baseObject).Slots = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataSlotTypeArray:
                {
                    // The Slot list goes on the DeviceTypeSlots passed as curObject. A repeated
                    // array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.SlotType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.SlotType>();
                    ((ESIParser.DeviceTypeSlots)curObject).Slot = obj;
                    break;
                }

                case DataType.dataSlotType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // MaxInstances then MinInstances (UInt32, Max first), five Int32 values,
                        // then the TreeView, Image16x14, ImageData16x14 and ImageFile16x14
                        // strings: 28 fixed bytes before four strings.
                        ESIParser.SlotType obj = new ESIParser.SlotType();

                        obj.MaxInstances = reader.ReadUInt32();
                        obj.MinInstances = reader.ReadUInt32();
                        obj.SlotGroup = reader.ReadInt32();
                        obj.SlotGroupIndexIncrement = reader.ReadInt32();
                        obj.SlotGroupPdoIncrement = reader.ReadInt32();
                        obj.SlotIndexIncrement = reader.ReadInt32();
                        obj.SlotPdoIncrement = reader.ReadInt32();
                        obj.TreeView = ESIDataReader.ReadLongString(reader);
                        
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);
                        // Name is present only from dbVersion 3 on. Below that it is not read and
                        // keeps whatever value the new SlotType started with.
                        if (dbVersion >= 3)
                            obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceTypeSlots)baseObject).Slot.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleClass:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Class (string), the three image strings, Name (string), then VendorId
                        // (UInt32). Five strings come before the only fixed-width field.
                        ESIParser.ModuleClass obj = new ESIParser.ModuleClass();

                        obj.Class = ESIDataReader.ReadLongString(reader);
                        
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);

                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.VendorId = reader.ReadUInt32();

                        ((ESIParser.SlotType)baseObject).ModuleClass = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleIdent:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Default then Ident, 8 bytes. The single ModuleIdent property ends up
                        // holding the last ident read, while ModuleIdentList keeps every one in
                        // order. This switch never assigns ModuleIdentList, so the Add uses the
                        // list the SlotType already holds.
                        ESIParser.ModuleIdent obj = new ESIParser.ModuleIdent();

                        obj.Default = reader.ReadUInt32();
                        obj.Ident = reader.ReadUInt32();

                        ((ESIParser.SlotType)baseObject).ModuleIdent = obj;
                        ((ESIParser.SlotType)baseObject).ModuleIdentList.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataSlotGroupDataArray:
                {
                    // The SlotGroupData list goes on the DeviceTypeSlots passed as curObject. A
                    // repeated array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.SlotGroupData> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.SlotGroupData>();
                    ((ESIParser.DeviceTypeSlots)curObject).SlotGroupData = obj;
                    break;
                }

                case DataType.dataSlotGroupData:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // SlotGroup (UInt32) then the ImageData16x14, ImageFile16x14 and Name
                        // strings. Unlike SlotType and ModuleClass there is no Image16x14 string
                        // here.
                        ESIParser.SlotGroupData obj = new ESIParser.SlotGroupData();

                        obj.SlotGroup = reader.ReadUInt32();
                        
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);

                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceTypeSlots)baseObject).SlotGroupData.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataSlotSelectionsArray:
                {
                    // The SlotSelections list goes on the DeviceTypeSlots passed as curObject. A
                    // repeated array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.SlotSelections> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.SlotSelections>();
                    ((ESIParser.DeviceTypeSlots)curObject).SlotSelections = obj;
                    break;
                }

                case DataType.dataSlotSelections:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // ModuleIdent (UInt32) then Name.
                        ESIParser.SlotSelections obj = new ESIParser.SlotSelections();

                        obj.ModuleIdent = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceTypeSlots)baseObject).SlotSelections.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                // Here the device Sm list is a SmartCollection rather than an
                // ObservableCollection, so code consuming DeviceType.Sm sees that type.
                case DataType.dataDeviceTypeSmArray:
                {
                    RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser.DeviceTypeSm> obj = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser.DeviceTypeSm>();
                    ((ESIParser.DeviceType)curObject).Sm = obj;
                    break;
                }

                case DataType.dataDeviceTypeSm:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Seven UInt32 values and eight Boolean bytes, interleaved in the order
                        // shown, make 36 fixed bytes. The Sm string comes last, after Watchdog.
                        ESIParser.DeviceTypeSm obj = new ESIParser.DeviceTypeSm();

                        obj.ControlByte = reader.ReadUInt32();
                        obj.DefaultSize = reader.ReadUInt32();
                        obj.DependOnInputState = reader.ReadBoolean();
                        obj.Enable = reader.ReadUInt32();
                        obj.FixedAssignment = reader.ReadBoolean();
                        obj.FrameRepeatSupport = reader.ReadBoolean();
                        obj.MaxSize = reader.ReadUInt32();
                        obj.MinSize = reader.ReadUInt32();
                        obj.OneByteMode = reader.ReadUInt32();
                        obj.OpOnly = reader.ReadBoolean();
                        obj.SeparateFrame = reader.ReadBoolean();
                        obj.SeparateSu = reader.ReadBoolean();
                        obj.StartAddress = reader.ReadUInt32();
                        obj.Virtual = reader.ReadBoolean();
                        obj.Watchdog = reader.ReadBoolean();
                        obj.Sm = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceType)baseObject).Sm.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeSuArray:
                {
                    // The Su list goes on the DeviceType passed as curObject. A repeated array
                    // record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.DeviceTypeSu> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.DeviceTypeSu>();
                    ((ESIParser.DeviceType)curObject).Su = obj;
                    break;
                }

                case DataType.dataDeviceTypeSu:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Four Boolean bytes then the Su string.
                        ESIParser.DeviceTypeSu obj = new ESIParser.DeviceTypeSu();

                        obj.DependOnInputState = reader.ReadBoolean();
                        obj.FrameRepeatSupport = reader.ReadBoolean();
                        obj.SeparateFrame = reader.ReadBoolean();
                        obj.SeparateSu = reader.ReadBoolean();
                        obj.Su = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceType)baseObject).Su.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeSubDevice:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // PreviousDevice and PreviousPortNo (Int32), ProductCode and RevisionNo
                        // (UInt32), 16 bytes, then the SubDevice string. DeviceType holds one
                        // SubDevice, so a later record replaces it.
                        ESIParser.DeviceTypeSubDevice obj = new ESIParser.DeviceTypeSubDevice();

                        obj.PreviousDevice = reader.ReadInt32();
                        obj.PreviousPortNo = reader.ReadInt32();
                        obj.ProductCode = reader.ReadUInt32();
                        obj.RevisionNo = reader.ReadUInt32();
                        obj.SubDevice = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceType)baseObject).SubDevice = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The three Check strings come first, then DownloadModuleList (Boolean),
                        // ModulePdoGroup (Int32), ProductCode, RevisionNo and SerialNo (UInt32)
                        // and TcCfgModeSafeOp (Boolean), 18 fixed bytes in all. After those come
                        // TcSmClass, one UseLrdLwr byte and the Type string.
                        ESIParser.DeviceTypeType obj = new ESIParser.DeviceTypeType();

                        obj.CheckProductCode = ESIDataReader.ReadLongString(reader);
                        obj.CheckRevisionNo = ESIDataReader.ReadLongString(reader);
                        obj.CheckSerialNo = ESIDataReader.ReadLongString(reader);
                        obj.DownloadModuleList = reader.ReadBoolean();
                        obj.ModulePdoGroup = reader.ReadInt32();
                        obj.ProductCode = reader.ReadUInt32();
                        obj.RevisionNo = reader.ReadUInt32();
                        obj.SerialNo = reader.ReadUInt32();
                        obj.TcCfgModeSafeOp = reader.ReadBoolean();
                        obj.TcSmClass = ESIDataReader.ReadLongString(reader);
                        obj.UseLrdLwr = reader.ReadBoolean();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.DeviceType)baseObject).Type = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // Groups and Modules containers hang directly off Description and are created
                // without a body check, so their lists can be attached to them.
                case DataType.dataGroups:
                {
                    ESIParser.Groups obj = new ESIParser.Groups();

                    ((ESIParser.Description)baseObject).Groups = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataGroupTypeArray:
                {
                    // The Group list goes on the Groups container passed as curObject. A repeated
                    // array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.GroupType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.GroupType>();
                    ((ESIParser.Groups)curObject).Group = obj;
                    break;
                }

                case DataType.dataGroupType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // SortOrder (Int32), then six strings: Comment, Image16x14,
                        // ImageData16x14, ImageFile16x14, Name, Type.
                        ESIParser.GroupType obj = new ESIParser.GroupType();

                        obj.SortOrder = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.Groups)baseObject).Group.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataParentGroupType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The body is one string, stored as text. It is not matched against any
                        // GroupType here.
                        ESIParser.ParentGroupType obj = new ESIParser.ParentGroupType();

                        obj.ParentGroup = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.GroupType)baseObject).ParentGroup = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataModules:
                {
                    // It casts baseObject to Description, the same parent as Groups, and reads
                    // nothing.
                    ESIParser.Modules obj = new ESIParser.Modules();

                    ((ESIParser.Description)baseObject).Modules = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataModuleTypeArray:
                {
                    // The Module list goes on the Modules container passed as curObject. A
                    // repeated array record replaces it.
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.ModuleType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.ModuleType>();
                    ((ESIParser.Modules)curObject).Module = obj;
                    break;
                }

                case DataType.dataModuleType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // The module body is read by ReadModuleTypeCore. The Mailbox, Type,
                        // Profile, DiagnosticsTypeArray and PDO array records that follow use the
                        // stored module as their parent.
                        ESIParser.ModuleType obj = ReadModuleTypeCore(reader);

                        ((ESIParser.Modules)baseObject).Module.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleTypeMailbox:
                {
                    // It is always created and reads nothing. It serves as the owner of the
                    // ModuleMailboxCoE list.
                    ESIParser.ModuleTypeMailbox obj = new ESIParser.ModuleTypeMailbox();

                    ((ESIParser.ModuleType)baseObject).Mailbox = obj;
                    objectStack[level] = obj;
                    break;
                }

                case DataType.dataModuleMailboxCoEArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.ModuleMailboxCoE> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.ModuleMailboxCoE>();
                    ((ESIParser.ModuleTypeMailbox)curObject).CoE = obj;
                    break;
                }

                case DataType.dataModuleMailboxCoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // EdsFile (string) first, then seven Boolean bytes. The Boolean order
                        // differs from the device CoE case: here SdoInfo comes before PdoAssign
                        // and ModuleOD is last, so the two layouts cannot be swapped.
                        ESIParser.ModuleMailboxCoE obj = new ESIParser.ModuleMailboxCoE();

                        obj.EdsFile = ESIDataReader.ReadLongString(reader);
                        obj.CompleteAccess = reader.ReadBoolean();
                        obj.PdoConfig = reader.ReadBoolean();
                        obj.PdoUpload = reader.ReadBoolean();
                        obj.SdoInfo = reader.ReadBoolean();
                        obj.PdoAssign = reader.ReadBoolean();
                        obj.SegmentedSdo = reader.ReadBoolean();
                        obj.ModuleOD = reader.ReadBoolean();

                        ((ESIParser.ModuleTypeMailbox)baseObject).CoE.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleMailboxCoEInitCmdArray:
                {
                    // This init command list is a SmartCollection, like the device Sm list. A
                    // repeated array record replaces it.
                    RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser.ModuleMailboxCoEInitCmd> obj = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser.ModuleMailboxCoEInitCmd>();
                    ((ESIParser.ModuleMailboxCoE)curObject).InitCmd = obj;
                    break;
                }

                case DataType.dataModuleMailboxCoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // CompleteAccess and Fixed (Booleans) then SubIndex (UInt32), 6 bytes.
                        // From dbVersion 3 on, the Transition and Comment strings follow. Index
                        // and Data arrive as their own child records and attach through the stack
                        // slot set here.
                        ESIParser.ModuleMailboxCoEInitCmd obj = new ESIParser.ModuleMailboxCoEInitCmd();

                        obj.CompleteAccess = reader.ReadBoolean();
                        obj.Fixed = reader.ReadBoolean();
                        obj.SubIndex = reader.ReadUInt32();
                        if (dbVersion >= 3)
                        {
                            obj.Transition = ESIDataReader.ReadLongString(reader);
                            obj.Comment = ESIDataReader.ReadLongString(reader);
                        }

                        ((ESIParser.ModuleMailboxCoE)baseObject).InitCmd.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleMailboxCoEInitCmdIndex:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Two Boolean bytes then Index as UInt32, 6 bytes, the same shape as the
                        // PDO index record.
                        ESIParser.ModuleMailboxCoEInitCmdIndex obj = new ESIParser.ModuleMailboxCoEInitCmdIndex();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.Index = reader.ReadUInt32();

                        ((ESIParser.ModuleMailboxCoEInitCmd)baseObject).Index = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataProfileType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // ProfileNo, AddInfo and ChannelCount (Int32, 12 bytes), then the DiagFile
                        // and DictionaryFile strings. Unlike the device profile, there is no
                        // Channel or Profile field, and DictionaryFile is a single string here.
                        ESIParser.ProfileType obj = new ESIParser.ProfileType();

                        obj.ProfileNo = reader.ReadInt32();
                        
                        obj.AddInfo = reader.ReadInt32();
                        obj.ChannelCount = reader.ReadInt32();

                        obj.DiagFile = ESIDataReader.ReadLongString(reader);

                        obj.DictionaryFile = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.ModuleType)baseObject).Profile = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataProfileTypeChannelInfo:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // OverwrittenByModule, AddInfo, DisplayName, ProfileNo. ProfileNo comes
                        // after the string here, whereas the device ChannelInfo case reads it
                        // before AddInfo.
                        ESIParser.ProfileTypeChannelInfo obj = new ESIParser.ProfileTypeChannelInfo();

                        obj.OverwrittenByModule = reader.ReadBoolean();
                        obj.AddInfo = reader.ReadInt32();
                        
                        obj.DisplayName = ESIDataReader.ReadLongString(reader);
                        obj.ProfileNo = reader.ReadInt32();

                        ((ESIParser.ProfileType)baseObject).ChannelInfo = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // ProfileType takes a whole list of diagnostics containers, which
                // dataDiagnosticsType above adds to.
                case DataType.dataDiagnosticsTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.DiagnosticsType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.DiagnosticsType>();
                    ((ESIParser.ProfileType)curObject).DiagMessages = obj;
                    break;
                }

                case DataType.dataModuleTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Type and ModuleClass (strings), ModuleIdent (UInt32), ModulePdoGroup
                        // (Int32).
                        ESIParser.ModuleTypeType obj = new ESIParser.ModuleTypeType();

                        obj.Type = ESIDataReader.ReadLongString(reader);
                        obj.ModuleClass = ESIDataReader.ReadLongString(reader);
                        obj.ModuleIdent = reader.ReadUInt32();
                        obj.ModulePdoGroup = reader.ReadInt32();
                        ((ESIParser.ModuleType)baseObject).Type = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                case DataType.dataVendorType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // FileVersion (Int32), the UniqueName, Comment and DescriptionURL strings,
                        // Id (UInt32), the three image strings, then Name and URL. The object
                        // attaches to the EtherCATInfo root.
                        ESIParser.VendorType obj = new ESIParser.VendorType();

                        obj.FileVersion = reader.ReadInt32();
                        obj.UniqueName = ESIDataReader.ReadLongString(reader);
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.DescriptionURL = ESIDataReader.ReadLongString(reader);
                        obj.Id = reader.ReadUInt32();
                        
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);
                        
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.URL = ESIDataReader.ReadLongString(reader);

                        ((ESIParser.EtherCATInfo)baseObject).Vendor = obj;
                        objectStack[level] = obj;
                    }
                    break;
                }

                // A bare string record reads exactly one long string and appends it to the DiagFile
                // of an SoE or the DictionaryFile of a device profile. It depends on the preceding
                // string-array record having created that list on the same owner.
                case DataType.dataString:
                    // There is no body test here. Any baseObject other than SoE is cast to
                    // DeviceTypeProfileType, and the cast runs before the string is read, so with
                    // an unexpected parent InvalidCastException is thrown before the string is
                    // consumed.
                    if (baseObject is ESIParser.SoE)
                        ((ESIParser.SoE)baseObject).DiagFile.Add(ESIDataReader.ReadLongString(reader));
                    else
                        ((ESIParser.DeviceTypeProfileType)baseObject).DictionaryFile.Add(ESIDataReader.ReadLongString(reader));
                    break;

                // Pdo groups Add into DeviceTypeSlots.ModulePdoGroup, so the ModulePdoGroupArray
                // record has to come first.
                case DataType.dataModulePdoGroup:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        // Alignment, TxPdo and RxPdo (Int32), 12 bytes, with TxPdo read before
                        // RxPdo.
                        ESIParser.ModulePdoGroup obj = new ESIParser.ModulePdoGroup();

                        obj.Alignment = reader.ReadInt32();
                        obj.TxPdo = reader.ReadInt32();
                        obj.RxPdo = reader.ReadInt32();

                        ((ESIParser.DeviceTypeSlots)baseObject).ModulePdoGroup.Add(obj);
                        objectStack[level] = obj;
                    }
                    break;
                }

                // The array record is handled after its element case in this switch, but the
                // stream order is what matters. This record has to arrive before any
                // ModulePdoGroup element.
                case DataType.dataModulePdoGroupArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser.ModulePdoGroup> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser.ModulePdoGroup>();
                    ((ESIParser.DeviceTypeSlots)curObject).ModulePdoGroup = obj;
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the body of a module type record (its own values, not its children) into a new
        /// module type; also the root reader when a single module is read back.
        /// </summary>
        public static ESIParser.ModuleType ReadModuleTypeCore(BinaryReader reader)
        {
            // The body is one Boolean byte then five strings: DcOpModeName, Image16x14,
            // ImageData16x14, ImageFile16x14, Name. No length or version is checked here, so the
            // caller must already know the body is non-empty. The module case in Read does this
            // with its HEADER_SIZE test.
            ESIParser.ModuleType obj = new ESIParser.ModuleType();

            obj.SRA_ParameterSupported = reader.ReadBoolean();
            
            obj.DcOpModeName = ESIDataReader.ReadLongString(reader);
            
            obj.Image16x14 = ESIDataReader.ReadLongString(reader);
            obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
            obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);
            obj.Name = ESIDataReader.ReadLongString(reader);
            return obj;
        }
        #endregion
    }
}
