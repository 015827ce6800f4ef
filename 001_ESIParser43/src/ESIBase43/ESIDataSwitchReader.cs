using System;
using System.Collections.Generic;
using System.IO;
using static ESIBase43.ESIDataDefinitions;

namespace ESIBase43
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
        public static void Read(DataType classType, object baseObject, object curObject, object[] objectStack, BinaryReader reader, uint length, ushort level)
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
                        ESIParser43.ShiftTimeSync1Class obj = new ESIParser43.ShiftTimeSync1Class();
                        obj.Factor = reader.ReadInt32();
                        obj.Input = reader.ReadBoolean();
                        obj.InputDelayTime = reader.ReadInt32();
                        obj.OutputDelayTime = reader.ReadInt32();
                        obj.ShiftTimeSync1 = reader.ReadInt32();

                        ((ESIParser43.OpMode)baseObject).ShiftTimeSync1 = obj;
                        // Storing the object at its own level makes it the parent for records one
                        // level deeper.
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // Array records read nothing from the stream. They only create an empty list on
                // curObject, and the element records that follow Add into that list through
                // baseObject. If the Array record is missing, that Add throws a null reference
                // exception.
                case DataType.dataOpModeSmArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.OpModeSm> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.OpModeSm>();
                    ((ESIParser43.OpMode)curObject).Sm = obj;
                    break;
                }

                case DataType.dataOpModeSm:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.OpModeSm obj = new ESIParser43.OpModeSm();
                        obj.No = reader.ReadInt32();
                        obj.SyncType = reader.ReadInt32();

                        ((ESIParser43.OpMode)baseObject).Sm.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataOpModeSmCycleTime:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.OpModeSmCycleTime obj = new ESIParser43.OpModeSmCycleTime();
                        obj.Factor = reader.ReadInt32();
                        obj.CycleTime = reader.ReadInt32();

                        ((ESIParser43.OpModeSm)baseObject).CycleTime = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataOpModeSmPdo:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.OpModeSmPdo obj = new ESIParser43.OpModeSmPdo();
                        obj.Pdo = reader.ReadUInt32();

                        ((ESIParser43.OpModeSm)baseObject).Pdo = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataOpModeSmShiftTime:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.OpModeSmShiftTime obj = new ESIParser43.OpModeSmShiftTime();
                        obj.MinAfterSync = reader.ReadInt32();
                        obj.ShiftTime = reader.ReadInt32();

                        ((ESIParser43.OpModeSm)baseObject).ShiftTime = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataEepromType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.EepromType obj = new ESIParser43.EepromType();

                        // Each byte block is a signed 32-bit count followed by that many bytes. A
                        // count of zero or less reads no bytes and yields an empty collection,
                        // never null. ReadBytes returns fewer bytes than asked at end of stream
                        // instead of throwing.
                        int bootStrapLength = reader.ReadInt32();
                        if (bootStrapLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(bootStrapLength);
                            obj.BootStrap = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.BootStrap = new System.Collections.ObjectModel.ObservableCollection<byte>();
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

                        ((ESIParser43.DeviceType)baseObject).Eeprom = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataEepromTypeCategoryArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.EepromTypeCategory> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.EepromTypeCategory>();
                    ((ESIParser43.EepromType)curObject).Category = obj;
                    break;
                }

                case DataType.dataEepromTypeCategory:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.EepromTypeCategory obj = new ESIParser43.EepromTypeCategory();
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

                        ((ESIParser43.EepromType)baseObject).Category.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataVendorSpecificType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.VendorSpecificType obj = new ESIParser43.VendorSpecificType();

                        obj.VendorSpecific = ESIDataReader.ReadLongString(reader);

                        // The same VendorSpecific record can hang under several parent types. A
                        // parent not in this list silently drops the object, although it is still
                        // pushed on objectStack.
                        if (baseObject is ESIParser43.DeviceTypeESC)
                            ((ESIParser43.DeviceTypeESC)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser43.DeviceTypeMailbox)
                            ((ESIParser43.DeviceTypeMailbox)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser43.DeviceTypeProfileType)
                            ((ESIParser43.DeviceTypeProfileType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser43.EepromType)
                            ((ESIParser43.EepromType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser43.GroupType)
                            ((ESIParser43.GroupType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser43.InfoType)
                            ((ESIParser43.InfoType)baseObject).VendorSpecific = obj;
                        else if (baseObject is ESIParser43.ProfileType)
                            ((ESIParser43.ProfileType)baseObject).VendorSpecific = obj;

                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeESC:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeESC obj = new ESIParser43.DeviceTypeESC();

                        obj.Reg0108 = reader.ReadUInt32();
                        obj.Reg0400 = reader.ReadUInt32();
                        obj.Reg0410 = reader.ReadUInt32();
                        obj.Reg0420 = reader.ReadUInt32();

                        ((ESIParser43.DeviceType)baseObject).ESC = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeFmmuArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.DeviceTypeFmmu> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.DeviceTypeFmmu>();
                    ((ESIParser43.DeviceType)curObject).Fmmu = obj;
                    break;
                }

                case DataType.dataDeviceTypeFmmu:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeFmmu obj = new ESIParser43.DeviceTypeFmmu();

                        obj.OpOnly = reader.ReadBoolean();
                        obj.Sm = reader.ReadInt32();
                        obj.Su = reader.ReadInt32();
                        obj.Fmmu = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceType)baseObject).Fmmu.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeHideType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeHideType obj = new ESIParser43.DeviceTypeHideType();

                        obj.ProductCode = reader.ReadUInt32();
                        obj.ProductRevision = ESIDataReader.ReadLongString(reader);
                        obj.RevisionNo = reader.ReadUInt32();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceType)baseObject).HideType = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.InfoType obj = new ESIParser43.InfoType();

                        obj.IdentificationAdo = reader.ReadUInt32();
                        obj.IdentificationReg134 = reader.ReadBoolean();
                        obj.StationAliasSupported = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceType)baseObject).Info = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceFeature:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceFeature obj = new ESIParser43.DeviceFeature();

                        obj.Description = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Value = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.InfoType)baseObject).DeviceFeature = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceFeatureRegister:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceFeatureRegister obj = new ESIParser43.DeviceFeatureRegister();

                        obj.BitMask = reader.ReadUInt32();
                        obj.Length = reader.ReadInt32();
                        obj.StartAddress = reader.ReadInt32();

                        ((ESIParser43.DeviceFeature)baseObject).Register = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataElectrical:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.Electrical obj = new ESIParser43.Electrical();

                        obj.EBusCurrent = reader.ReadInt32();

                        ((ESIParser43.InfoType)baseObject).Electrical = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataEtherCATController:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.EtherCATController obj = new ESIParser43.EtherCATController();

                        obj.DpramSize = reader.ReadInt32();
                        obj.FmmuCount = reader.ReadInt32();
                        obj.SmCount = reader.ReadInt32();

                        ((ESIParser43.InfoType)baseObject).EtherCATController = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataExecutionUnitArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ExecutionUnit> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ExecutionUnit>();
                    ((ESIParser43.InfoType)curObject).ExecutionUnit = obj;
                    break;
                }

                case DataType.dataExecutionUnit:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ExecutionUnit obj = new ESIParser43.ExecutionUnit();

                        obj.RxDelay = reader.ReadInt32();
                        obj.TxDelay = reader.ReadInt32();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.InfoType)baseObject).ExecutionUnit.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // This type is always created, even with an empty body, and has no fields of its
                // own. It exists so its child records have a parent to attach to.
                case DataType.dataInfoTypeMailbox:
                {
                    ESIParser43.InfoTypeMailbox obj = new ESIParser43.InfoTypeMailbox();

                    ((ESIParser43.InfoType)baseObject).Mailbox = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataInfoTypeMailboxTimeout:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.InfoTypeMailboxTimeout obj = new ESIParser43.InfoTypeMailboxTimeout();

                        obj.RequestTimeout = reader.ReadInt32();
                        obj.ResponseTimeout = reader.ReadInt32();

                        ((ESIParser43.InfoTypeMailbox)baseObject).Timeout = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataPortArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.Port> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.Port>();
                    ((ESIParser43.InfoType)curObject).Port = obj;
                    break;
                }

                case DataType.dataPort:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.Port obj = new ESIParser43.Port();

                        obj.Connector = ESIDataReader.ReadLongString(reader);
                        obj.Label = ESIDataReader.ReadLongString(reader);
                        obj.PhysicalPhyAddr = reader.ReadInt32();
                        obj.RxDelay = reader.ReadInt32();
                        obj.TxDelay = reader.ReadInt32();
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.InfoType)baseObject).Port.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // Like the mailbox container above, this is created even without a body so that
                // Behavior and Timeout records have a parent.
                case DataType.dataInfoTypeStateMachine:
                {
                    ESIParser43.InfoTypeStateMachine obj = new ESIParser43.InfoTypeStateMachine();

                    ((ESIParser43.InfoType)baseObject).StateMachine = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataInfoTypeStateMachineBehavior:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.InfoTypeStateMachineBehavior obj = new ESIParser43.InfoTypeStateMachineBehavior();

                        obj.StartToInit = reader.ReadBoolean();
                        obj.StartToPreop = reader.ReadBoolean();
                        obj.StartToSafeop = reader.ReadBoolean();
                        obj.StartToSafeopNoSync = reader.ReadBoolean();

                        ((ESIParser43.InfoTypeStateMachine)baseObject).Behavior = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataStateMachineTimeout:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.StateMachineTimeout obj = new ESIParser43.StateMachineTimeout();

                        obj.BackToInitTimeout = reader.ReadInt32();
                        obj.BackToSafeopTimeout = reader.ReadInt32();
                        obj.PreopTimeout = reader.ReadInt32();
                        obj.SafeopOpTimout = reader.ReadInt32();

                        ((ESIParser43.InfoTypeStateMachine)baseObject).Timeout = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeMailbox:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeMailbox obj = new ESIParser43.DeviceTypeMailbox();

                        obj.DataLinkLayer = reader.ReadBoolean();

                        ((ESIParser43.DeviceType)baseObject).Mailbox = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataAoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.AoE obj = new ESIParser43.AoE();

                        obj.AdsRouter = reader.ReadBoolean();
                        obj.GenerateOwnNetId = reader.ReadBoolean();
                        obj.InitializeOwnNetId = reader.ReadBoolean();

                        ((ESIParser43.DeviceTypeMailbox)baseObject).AoE = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataAoEInitCmdArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.AoEInitCmd> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.AoEInitCmd>();
                    ((ESIParser43.AoE)curObject).InitCmd = obj;
                    break;
                }

                case DataType.dataAoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.AoEInitCmd obj = new ESIParser43.AoEInitCmd();

                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();
                        obj.Transition = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.AoE)baseObject).InitCmd.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataCoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.CoE obj = new ESIParser43.CoE();

                        obj.CompleteAccess = reader.ReadBoolean();
                        obj.DiagHistory = reader.ReadBoolean();
                        obj.DS402Channels = reader.ReadInt32();
                        obj.EdsFile = ESIDataReader.ReadLongString(reader);
                        obj.PdoAssign = reader.ReadBoolean();
                        obj.PdoConfig = reader.ReadBoolean();
                        obj.PdoUpload = reader.ReadBoolean();
                        obj.SdoInfo = reader.ReadBoolean();
                        obj.SegmentedSdo = reader.ReadBoolean();

                        ((ESIParser43.DeviceTypeMailbox)baseObject).CoE = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // One record type serves three targets. Under CoE it always replaces InitCmd.
                // Under KSDeviceInfo the first occurrence fills DefaultAndUserInitCmds and the
                // second fills ProcessDataInitCmds, so the two lists are told apart only by the
                // order in which they arrive. A third occurrence is ignored. Any other curObject
                // type throws on the cast.
                case DataType.dataKSCoEInitCmdArray:
                    if (curObject is ESIParser43.CoE)
                        ((ESIParser43.CoE)curObject).InitCmd = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser43.KSCoEInitCommand>();
                    else if (((ESIParser43.KSDeviceInfo)curObject).DefaultAndUserInitCmds == null)
                        ((ESIParser43.KSDeviceInfo)curObject).DefaultAndUserInitCmds = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser43.KSCoEInitCommand>();
                    else if (((ESIParser43.KSDeviceInfo)curObject).ProcessDataInitCmds == null)
                        ((ESIParser43.KSDeviceInfo)curObject).ProcessDataInitCmds = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser43.KSCoEInitCommand>();
                    break;
                case DataType.dataKSCoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.KSCoEInitCommand obj = new ESIParser43.KSCoEInitCommand();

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
                        if (baseObject is ESIParser43.CoE)
                            ((ESIParser43.CoE)baseObject).InitCmd.Add(obj);
                        else if (((ESIParser43.KSDeviceInfo)baseObject).ProcessDataInitCmds == null)
                            ((ESIParser43.KSDeviceInfo)baseObject).DefaultAndUserInitCmds.Add(obj);
                        else ((ESIParser43.KSDeviceInfo)baseObject).ProcessDataInitCmds.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataCoEInitCmdData:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.CoEInitCmdData obj = new ESIParser43.CoEInitCmdData();

                        obj.AdaptAutomatically = reader.ReadBoolean();
                        int dataLength = reader.ReadInt32();
                        if (dataLength > 0)
                        {
                            var knownTypesCollectionVariableX = reader.ReadBytes(dataLength);
                            obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>(knownTypesCollectionVariableX);
                        }
                        else obj.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();

                        if (baseObject is ESIParser43.KSCoEInitCommand)
                            ((ESIParser43.KSCoEInitCommand)baseObject).Data = obj;
                        else if (baseObject is ESIParser43.ModuleMailboxCoEInitCmd)
                            ((ESIParser43.ModuleMailboxCoEInitCmd)baseObject).Data = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // The list is attached only when the parent is CoE. Under any other parent it is
                // created and discarded, and a following CoEObject record would then fail on the
                // cast or on a null list.
                case DataType.dataCoEObjectArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.CoEObject> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.CoEObject>();
                    if (curObject is ESIParser43.CoE)
                        ((ESIParser43.CoE)curObject).Object = obj;
                    break;
                }

                case DataType.dataCoEObject:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.CoEObject obj = new ESIParser43.CoEObject();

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

                        ((ESIParser43.CoE)baseObject).Object.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataEoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.EoE obj = new ESIParser43.EoE();

                        obj.IP = reader.ReadBoolean();
                        obj.MAC = reader.ReadBoolean();
                        obj.TimeStamp = reader.ReadBoolean();

                        ((ESIParser43.DeviceTypeMailbox)baseObject).EoE = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataEoEInitCmdArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.EoEInitCmd> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.EoEInitCmd>();
                    ((ESIParser43.EoE)curObject).InitCmd = obj;
                    break;
                }

                case DataType.dataEoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.EoEInitCmd obj = new ESIParser43.EoEInitCmd();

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

                        ((ESIParser43.EoE)baseObject).InitCmd.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataFoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.FoE obj = new ESIParser43.FoE();

                        obj.FoEData = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceTypeMailbox)baseObject).FoE = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // One string-array record type fills two properties, picked by curObject type:
                // DiagFile on SoE and DictionaryFile on a device profile. Under any other type the
                // list is dropped.
                case DataType.dataStringArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<string> obj = new System.Collections.ObjectModel.ObservableCollection<string>();
                    if (curObject is ESIParser43.SoE)
                        ((ESIParser43.SoE)curObject).DiagFile = obj;
                    else 
                    if (curObject is ESIParser43.DeviceTypeProfileType)
                        ((ESIParser43.DeviceTypeProfileType)curObject).DictionaryFile = obj;
                    break;
                }

                case DataType.dataSoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.SoE obj = new ESIParser43.SoE();

                        obj.ChannelCount = reader.ReadInt32();
                        obj.DriveFollowsBit3Support = reader.ReadBoolean();

                        ((ESIParser43.DeviceTypeMailbox)baseObject).SoE = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataEnumInfoTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.EnumInfoType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.EnumInfoType>();
                    // A DiagnosticsType receives up to three enum lists in a fixed order:
                    // DiagReaction first, then DiagReset, then DiagType. Which list a record
                    // becomes depends only on how many came before it.
                    if (curObject is ESIParser43.DiagnosticsType)
                    {
                        if (((ESIParser43.DiagnosticsType)curObject).DiagReaction == null)
                        ((ESIParser43.DiagnosticsType)curObject).DiagReaction = obj;
                        else if (((ESIParser43.DiagnosticsType)curObject).DiagReset == null)
                            ((ESIParser43.DiagnosticsType)curObject).DiagReset = obj;
                        else if (((ESIParser43.DiagnosticsType)curObject).DiagType == null)
                            ((ESIParser43.DiagnosticsType)curObject).DiagType = obj;
                    }
                    else if (curObject is ESIParser43.DataTypeType)
                        ((ESIParser43.DataTypeType)curObject).EnumInfo = obj;
                    break;
                }

                // This is created without a body check. It attaches to SoE or a device profile and
                // stays on objectStack as the parent for DiagMessage and enum records.
                case DataType.dataDiagnosticsType:
                {
                    ESIParser43.DiagnosticsType obj = new ESIParser43.DiagnosticsType();
                    if (baseObject is ESIParser43.SoE)
                        ((ESIParser43.SoE)baseObject).DiagMessages = obj;
                    else if (baseObject is ESIParser43.DeviceTypeProfileType)
                        ((ESIParser43.DeviceTypeProfileType)baseObject).DiagMessages = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                // Each DiagMessage replaces the single DiagMessage property, so when several
                // arrive only the last one stays attached.
                case DataType.dataDiagMessage:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DiagMessage obj = new ESIParser43.DiagMessage();

                        obj.Description = ESIDataReader.ReadLongString(reader);
                        obj.Hint = ESIDataReader.ReadLongString(reader);
                        obj.Info = ESIDataReader.ReadLongString(reader);
                        obj.MessageText = ESIDataReader.ReadLongString(reader);
                        obj.TextId = reader.ReadUInt32();

                        ((ESIParser43.DiagnosticsType)baseObject).DiagMessage = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataCauseRemedyArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.CauseRemedy> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.CauseRemedy>();
                    ((ESIParser43.DiagMessage)curObject).CauseRemedy = obj;
                    break;
                }

                case DataType.dataCauseRemedy:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.CauseRemedy obj = new ESIParser43.CauseRemedy();

                        obj.Idx = ESIDataReader.ReadLongString(reader);
                        obj.Cause = ESIDataReader.ReadLongString(reader);
                        obj.Remedy = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DiagMessage)baseObject).CauseRemedy.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDiagMessageFlags:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DiagMessageFlags obj = new ESIParser43.DiagMessageFlags();

                        obj.DiagClass = ESIDataReader.ReadLongString(reader);
                        obj.DiagReaction = reader.ReadInt32();
                        obj.DiagReset = reader.ReadInt32();
                        obj.DiagType = reader.ReadInt32();

                        ((ESIParser43.DiagMessage)baseObject).Flags = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataEnumInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.EnumInfoType obj = new ESIParser43.EnumInfoType();

                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Enum = reader.ReadInt32();
                        obj.Text = ESIDataReader.ReadLongString(reader);

                        // Enum entries under a DiagnosticsType always go into DiagReaction,
                        // whichever of the three lists was created last. This depends on
                        // DiagReaction having been set by the first array record.
                        if (baseObject is ESIParser43.DiagnosticsType)
                            ((ESIParser43.DiagnosticsType)baseObject).DiagReaction.Add(obj);
                        else if (baseObject is ESIParser43.DataTypeType)
                            ((ESIParser43.DataTypeType)baseObject).EnumInfo.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataSoEInitCmdArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.SoEInitCmd> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.SoEInitCmd>();
                    ((ESIParser43.SoE)curObject).InitCmd = obj;
                    break;
                }

                // Unlike its sibling cases, this command is not stored on objectStack. Children of
                // an SoEInitCmd would attach to the object previously held at this level.
                case DataType.dataSoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.SoEInitCmd obj = new ESIParser43.SoEInitCmd();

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

                        ((ESIParser43.SoE)baseObject).InitCmd.Add(obj);
                    }
                    break;
                }

                case DataType.dataVoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.VoE obj = new ESIParser43.VoE();

                        obj.VoEData = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceTypeMailbox)baseObject).VoE = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // Profile lists attach either to DeviceType.Profile or to
                // DeviceAux.DeviceProfiles. The element case below uses the same type test, so
                // both must agree on the parent.
                case DataType.dataDeviceTypeProfileTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.DeviceTypeProfileType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.DeviceTypeProfileType>();
                    if (curObject is ESIParser43.DeviceType)
                        ((ESIParser43.DeviceType)curObject).Profile = obj;
                    else if (curObject is DeviceAux)
                        ((DeviceAux)curObject).DeviceProfiles = obj;
                    break;
                }

                case DataType.dataDeviceTypeProfileType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeProfileType obj = new ESIParser43.DeviceTypeProfileType();

                        obj.ProfileNo = reader.ReadInt32();
                        obj.Channel = reader.ReadInt32();
                        obj.Profile = ESIDataReader.ReadLongString(reader);
                        obj.AddInfo = reader.ReadInt32();
                        obj.ChannelCount = reader.ReadInt32();
                        obj.DiagFile = ESIDataReader.ReadLongString(reader);

                        if (baseObject is ESIParser43.DeviceType)
                            ((ESIParser43.DeviceType)baseObject).Profile.Add(obj);
                        else if (baseObject is DeviceAux)
                            ((DeviceAux)baseObject).DeviceProfiles.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataChannelInfoArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ChannelInfo> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ChannelInfo>();
                    ((ESIParser43.DeviceTypeProfileType)curObject).ChannelInfo = obj;
                    break;
                }

                case DataType.dataChannelInfo:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ChannelInfo obj = new ESIParser43.ChannelInfo();

                        obj.OverwrittenByModule = reader.ReadBoolean();
                        obj.ProfileNo = reader.ReadInt32();
                        obj.AddInfo = reader.ReadInt32();
                        obj.DisplayName = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceTypeProfileType)baseObject).ChannelInfo.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // Dictionary containers are created even when empty so their DataTypes, Objects
                // and UnitTypes records have a parent.
                case DataType.dataDictionaryType:
                {
                    ESIParser43.DictionaryType obj = new ESIParser43.DictionaryType();

                    if (baseObject is ESIParser43.DeviceTypeProfileType)
                        ((ESIParser43.DeviceTypeProfileType)baseObject).Dictionary = obj;
                    else if (baseObject is ESIParser43.ProfileType)
                        ((ESIParser43.ProfileType)baseObject).Dictionary = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataDictionaryTypeDataTypes:
                {
                    ESIParser43.DictionaryTypeDataTypes obj = new ESIParser43.DictionaryTypeDataTypes();

                    ((ESIParser43.DictionaryType)baseObject).DataTypes = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataDataTypeTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.DataTypeType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.DataTypeType>();
                    ((ESIParser43.DictionaryTypeDataTypes)curObject).DataType = obj;
                    break;
                }

                case DataType.dataDataTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DataTypeType obj = new ESIParser43.DataTypeType();

                        obj.BaseType = ESIDataReader.ReadLongString(reader);
                        obj.BitSize = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Index = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DictionaryTypeDataTypes)baseObject).DataType.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataArrayInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ArrayInfoType obj = new ESIParser43.ArrayInfoType();

                        obj.Elements = reader.ReadInt32();
                        obj.LBound = reader.ReadInt32();

                        ((ESIParser43.DataTypeType)baseObject).ArrayInfo = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // Properties attaches to a data type or an object definition. Property records
                // under it Add to its list, but under a SubItemType a Property replaces the single
                // property instead.
                case DataType.dataProperties:
                {
                    ESIParser43.Properties obj = new ESIParser43.Properties();

                    if (baseObject is ESIParser43.DataTypeType)
                        ((ESIParser43.DataTypeType)baseObject).Properties = obj;
                    else if (baseObject is ESIParser43.ObjectType)
                        ((ESIParser43.ObjectType)baseObject).Properties = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataPropertyTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.PropertyType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.PropertyType>();
                    ((ESIParser43.Properties)curObject).Property = obj;
                    break;
                }

                case DataType.dataPropertyType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.PropertyType obj = new ESIParser43.PropertyType();

                        obj.Desc = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Value = ESIDataReader.ReadLongString(reader);

                        if (baseObject is ESIParser43.Properties)
                            ((ESIParser43.Properties)baseObject).Property.Add(obj);
                        else if (baseObject is ESIParser43.SubItemType)
                            ((ESIParser43.SubItemType)baseObject).Property = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataSubItemTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.SubItemType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.SubItemType>();
                    ((ESIParser43.DataTypeType)curObject).SubItem = obj;
                    break;
                }

                case DataType.dataSubItemType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.SubItemType obj = new ESIParser43.SubItemType();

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

                        ((ESIParser43.DataTypeType)baseObject).SubItem.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataSubItemTypeFlags:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.SubItemTypeFlags obj = new ESIParser43.SubItemTypeFlags();

                        obj.Attribute = reader.ReadUInt32();
                        obj.Backup = reader.ReadInt32();
                        obj.Category = ESIDataReader.ReadLongString(reader);
                        obj.PdoMapping = ESIDataReader.ReadLongString(reader);
                        obj.SafetyMapping = ESIDataReader.ReadLongString(reader);
                        obj.Setting = reader.ReadInt32();

                        ((ESIParser43.SubItemType)baseObject).Flags = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataAccessType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.AccessType obj = new ESIParser43.AccessType();

                        obj.ReadRestrictions = ESIDataReader.ReadLongString(reader);
                        obj.WriteRestrictions = ESIDataReader.ReadLongString(reader);
                        obj.Access = ESIDataReader.ReadLongString(reader);

                        // The access record is shared by sub-item flags and object flags. Under
                        // any other parent it is built but not attached.
                        if (baseObject is ESIParser43.SubItemTypeFlags)
                            ((ESIParser43.SubItemTypeFlags)baseObject).Access = obj;
                        else if (baseObject is ESIParser43.ObjectTypeFlags)
                            ((ESIParser43.ObjectTypeFlags)baseObject).Access = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataXmlType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.XmlType obj = new ESIParser43.XmlType();

                        obj.Xml = ESIDataReader.ReadLongString(reader);

                        // Xml payloads can belong to a sub-item, a data type or an object
                        // definition. The first type that matches wins.
                        if (baseObject is ESIParser43.SubItemType)
                            ((ESIParser43.SubItemType)baseObject).Xml = obj;
                        else if (baseObject is ESIParser43.DataTypeType)
                            ((ESIParser43.DataTypeType)baseObject).Xml = obj;
                        else if (baseObject is ESIParser43.ObjectType)
                            ((ESIParser43.ObjectType)baseObject).Xml = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDictionaryTypeObjects:
                {
                    ESIParser43.DictionaryTypeObjects obj = new ESIParser43.DictionaryTypeObjects();

                    ((ESIParser43.DictionaryType)baseObject).Objects = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataObjectTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ObjectType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ObjectType>();
                    ((ESIParser43.DictionaryTypeObjects)curObject).Object = obj;
                    break;
                }

                case DataType.dataObjectType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ObjectType obj = new ESIParser43.ObjectType();

                        obj.BitSize = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DictionaryTypeObjects)baseObject).Object.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectTypeFlags:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ObjectTypeFlags obj = new ESIParser43.ObjectTypeFlags();

                        obj.Attribute = reader.ReadUInt32();
                        obj.Backup = reader.ReadInt32();
                        obj.Category = ESIDataReader.ReadLongString(reader);
                        obj.PdoMapping = ESIDataReader.ReadLongString(reader);
                        obj.SafetyMapping = ESIDataReader.ReadLongString(reader);
                        obj.SdoAccess = ESIDataReader.ReadLongString(reader);
                        obj.Setting = reader.ReadInt32();
                        obj.Transition = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.ObjectType)baseObject).Flags = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectTypeIndex:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ObjectTypeIndex obj = new ESIParser43.ObjectTypeIndex();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.OverwrittenByModule = reader.ReadBoolean();
                        obj.Index = reader.ReadUInt32();

                        ((ESIParser43.ObjectType)baseObject).Index = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectInfoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ObjectInfoType obj = new ESIParser43.ObjectInfoType();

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
                        if (baseObject is ESIParser43.ObjectType)
                            ((ESIParser43.ObjectType)baseObject).Info = obj;
                        else if (baseObject is ESIParser43.ObjectInfoTypeSubItem)
                            ((ESIParser43.ObjectInfoTypeSubItem)baseObject).Info = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataObjectInfoTypeSubItemArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ObjectInfoTypeSubItem> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ObjectInfoTypeSubItem>();
                    ((ESIParser43.ObjectInfoType)curObject).SubItem = obj;
                    break;
                }

                case DataType.dataObjectInfoTypeSubItem:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ObjectInfoTypeSubItem obj = new ESIParser43.ObjectInfoTypeSubItem();

                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.ObjectInfoType)baseObject).SubItem.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDictionaryTypeUnitTypes:
                {
                    ESIParser43.DictionaryTypeUnitTypes obj = new ESIParser43.DictionaryTypeUnitTypes();

                    ((ESIParser43.DictionaryType)baseObject).UnitTypes = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataUnitTypeTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.UnitTypeType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.UnitTypeType>();
                    ((ESIParser43.DictionaryTypeUnitTypes)curObject).UnitType = obj;
                    break;
                }

                case DataType.dataUnitTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.UnitTypeType obj = new ESIParser43.UnitTypeType();

                        obj.Index = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.NotationIndex = reader.ReadUInt32();
                        obj.Symbol = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DictionaryTypeUnitTypes)baseObject).UnitType.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // For a DeviceType the first PDO array becomes RxPdo and the second becomes TxPdo.
                // For a ModuleType the order is RxPdo, then SafetyParaMapping, then TxPdo. The
                // stream has to emit them in exactly that order.
                case DataType.dataPdoTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.PdoType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.PdoType>();
                    if (curObject is ESIParser43.DeviceType)
                    {
                        if (((ESIParser43.DeviceType)curObject).RxPdo == null)
                            ((ESIParser43.DeviceType)curObject).RxPdo = obj;
                        else if (((ESIParser43.DeviceType)curObject).TxPdo == null)
                            ((ESIParser43.DeviceType)curObject).TxPdo = obj;
                    }
                    else if (curObject is ESIParser43.ModuleType)
                    {
                        if (((ESIParser43.ModuleType)curObject).RxPdo == null)
                            ((ESIParser43.ModuleType)curObject).RxPdo = obj;
                        else if (((ESIParser43.ModuleType)curObject).SafetyParaMapping == null)
                            ((ESIParser43.ModuleType)curObject).SafetyParaMapping = obj;
                        else if (((ESIParser43.ModuleType)curObject).TxPdo == null)
                            ((ESIParser43.ModuleType)curObject).TxPdo = obj;
                    }
                    break;
                }

                case DataType.dataPdoType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.PdoType obj = new ESIParser43.PdoType();

                        obj.Sm = reader.ReadInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Fixed = reader.ReadBoolean();
                        obj.Mandatory = reader.ReadBoolean();
                        obj.ExcludedSm = reader.ReadInt32();
                        obj.Virtual = reader.ReadBoolean();

                        // Elements go to RxPdo until TxPdo exists, and then to TxPdo. For a
                        // module, PDOs that arrive after SafetyParaMapping is created but before
                        // TxPdo still land in RxPdo, never in SafetyParaMapping.
                        if (baseObject is ESIParser43.DeviceType)
                        {
                            if (((ESIParser43.DeviceType)baseObject).TxPdo == null)
                                ((ESIParser43.DeviceType)baseObject).RxPdo.Add(obj);
                            else ((ESIParser43.DeviceType)baseObject).TxPdo.Add(obj);
                        }
                        else if (baseObject is ESIParser43.ModuleType)
                        {
                            if (((ESIParser43.ModuleType)baseObject).TxPdo == null)
                                ((ESIParser43.ModuleType)baseObject).RxPdo.Add(obj);
                            else ((ESIParser43.ModuleType)baseObject).TxPdo.Add(obj);
                        }
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeEntryArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.PdoTypeEntry> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.PdoTypeEntry>();
                    ((ESIParser43.PdoType)curObject).Entry = obj;
                    break;
                }

                case DataType.dataPdoTypeEntry:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.PdoTypeEntry obj = new ESIParser43.PdoTypeEntry();

                        obj.BitLen = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.SubIndex = reader.ReadUInt32();

                        ((ESIParser43.PdoType)baseObject).Entry.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeEntryDataType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.PdoTypeEntryDataType obj = new ESIParser43.PdoTypeEntryDataType();

                        obj.DScale = ESIDataReader.ReadLongString(reader);
                        obj.SwapData = ESIDataReader.ReadLongString(reader);
                        obj.DataType = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.PdoTypeEntry)baseObject).DataType = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeIndex:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.PdoTypeIndex obj = new ESIParser43.PdoTypeIndex();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.Index = reader.ReadUInt32();

                        // The same index record serves both a PDO and a single PDO entry, and the
                        // parent type decides which Index property is set.
                        if (baseObject is ESIParser43.PdoTypeEntry)
                            ((ESIParser43.PdoTypeEntry)baseObject).Index = obj;
                        else if (baseObject is ESIParser43.PdoType)
                            ((ESIParser43.PdoType)baseObject).Index = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataPdoTypeExcludeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.PdoTypeExclude> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.PdoTypeExclude>();
                    ((ESIParser43.PdoType)curObject).Exclude = obj;
                    break;
                }

                case DataType.dataPdoTypeExclude:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.PdoTypeExclude obj = new ESIParser43.PdoTypeExclude();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.Exclude = reader.ReadUInt32();

                        ((ESIParser43.PdoType)baseObject).Exclude.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeSlots:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeSlots obj = new ESIParser43.DeviceTypeSlots();

                        obj.DownloadModuleAddressList = reader.ReadBoolean();
                        obj.DownloadModuleIdentList = reader.ReadBoolean();
                        obj.DownloadModuleListTransition = ESIDataReader.ReadLongString(reader);
                        obj.IdentifyModuleBy = ESIDataReader.ReadLongString(reader);
                        obj.MaxSlotCount = reader.ReadUInt32();
                        obj.MaxSlotGroupCount = reader.ReadUInt32();
                        obj.SlotGroupIndexIncrement = reader.ReadUInt32();
                        obj.SlotIndexIncrement = reader.ReadUInt32();
                        obj.SlotPdoIncrement = reader.ReadUInt32();

                        ((ESIParser43.DeviceType)baseObject).Slots = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataSlotTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.SlotType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.SlotType>();
                    ((ESIParser43.DeviceTypeSlots)curObject).Slot = obj;
                    break;
                }

                case DataType.dataSlotType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.SlotType obj = new ESIParser43.SlotType();

                        obj.MaxInstances = reader.ReadUInt32();
                        obj.MinInstances = reader.ReadUInt32();
                        obj.SlotGroup = reader.ReadUInt32();
                        obj.SlotGroupIndexIncrement = reader.ReadUInt32();
                        obj.SlotGroupPdoIncrement = reader.ReadUInt32();
                        obj.SlotIndexIncrement = reader.ReadUInt32();
                        obj.SlotPdoIncrement = reader.ReadUInt32();
                        obj.TreeView = ESIDataReader.ReadLongString(reader);
                        
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceTypeSlots)baseObject).Slot.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleClass:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModuleClass obj = new ESIParser43.ModuleClass();

                        obj.Class = ESIDataReader.ReadLongString(reader);
                        
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);

                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.VendorId = reader.ReadUInt32();

                        ((ESIParser43.SlotType)baseObject).ModuleClass = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleIdent:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModuleIdent obj = new ESIParser43.ModuleIdent();

                        obj.Default = reader.ReadUInt32();
                        obj.Ident = reader.ReadUInt32();

                        ((ESIParser43.SlotType)baseObject).ModuleIdent = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataSlotGroupDataArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.SlotGroupData> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.SlotGroupData>();
                    ((ESIParser43.DeviceTypeSlots)curObject).SlotGroupData = obj;
                    break;
                }

                case DataType.dataSlotGroupData:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.SlotGroupData obj = new ESIParser43.SlotGroupData();

                        obj.SlotGroup = reader.ReadUInt32();
                        
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);

                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceTypeSlots)baseObject).SlotGroupData.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataSlotSelectionsArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.SlotSelections> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.SlotSelections>();
                    ((ESIParser43.DeviceTypeSlots)curObject).SlotSelections = obj;
                    break;
                }

                case DataType.dataSlotSelections:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.SlotSelections obj = new ESIParser43.SlotSelections();

                        obj.ModuleIdent = reader.ReadUInt32();
                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceTypeSlots)baseObject).SlotSelections.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // Here the device Sm list is a SmartCollection rather than an
                // ObservableCollection, so code consuming DeviceType.Sm sees that type.
                case DataType.dataDeviceTypeSmArray:
                {
                    RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser43.DeviceTypeSm> obj = new RennoLix.KINGSTAR.AppCore.SmartCollection<ESIParser43.DeviceTypeSm>();
                    ((ESIParser43.DeviceType)curObject).Sm = obj;
                    break;
                }

                case DataType.dataDeviceTypeSm:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeSm obj = new ESIParser43.DeviceTypeSm();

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

                        ((ESIParser43.DeviceType)baseObject).Sm.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeSuArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.DeviceTypeSu> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.DeviceTypeSu>();
                    ((ESIParser43.DeviceType)curObject).Su = obj;
                    break;
                }

                case DataType.dataDeviceTypeSu:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeSu obj = new ESIParser43.DeviceTypeSu();

                        obj.DependOnInputState = reader.ReadBoolean();
                        obj.FrameRepeatSupport = reader.ReadBoolean();
                        obj.SeparateFrame = reader.ReadBoolean();
                        obj.SeparateSu = reader.ReadBoolean();
                        obj.Su = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceType)baseObject).Su.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeSubDevice:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeSubDevice obj = new ESIParser43.DeviceTypeSubDevice();

                        obj.PreviousDevice = reader.ReadInt32();
                        obj.PreviousPortNo = reader.ReadInt32();
                        obj.ProductCode = reader.ReadUInt32();
                        obj.RevisionNo = reader.ReadUInt32();
                        obj.SubDevice = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.DeviceType)baseObject).SubDevice = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataDeviceTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.DeviceTypeType obj = new ESIParser43.DeviceTypeType();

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

                        ((ESIParser43.DeviceType)baseObject).Type = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // Groups and Modules containers hang directly off Description and are created
                // without a body check, so their lists can be attached to them.
                case DataType.dataGroups:
                {
                    ESIParser43.Groups obj = new ESIParser43.Groups();

                    ((ESIParser43.Description)baseObject).Groups = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataGroupTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.GroupType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.GroupType>();
                    ((ESIParser43.Groups)curObject).Group = obj;
                    break;
                }

                case DataType.dataGroupType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.GroupType obj = new ESIParser43.GroupType();

                        obj.SortOrder = reader.ReadInt32();
                        obj.Comment = ESIDataReader.ReadLongString(reader);
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);
                        obj.Type = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.Groups)baseObject).Group.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataParentGroupType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ParentGroupType obj = new ESIParser43.ParentGroupType();

                        obj.ParentGroup = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.GroupType)baseObject).ParentGroup = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataModules:
                {
                    ESIParser43.Modules obj = new ESIParser43.Modules();

                    ((ESIParser43.Description)baseObject).Modules = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataModuleTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModuleType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModuleType>();
                    ((ESIParser43.Modules)curObject).Module = obj;
                    break;
                }

                case DataType.dataModuleType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModuleType obj = new ESIParser43.ModuleType();

                        obj.SRA_ParameterSupported = reader.ReadBoolean();
                        
                        obj.DcOpModeName = ESIDataReader.ReadLongString(reader);
                        
                        obj.Image16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageData16x14 = ESIDataReader.ReadLongString(reader);
                        obj.ImageFile16x14 = ESIDataReader.ReadLongString(reader);
                        obj.Name = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.Modules)baseObject).Module.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleTypeMailbox:
                {
                    ESIParser43.ModuleTypeMailbox obj = new ESIParser43.ModuleTypeMailbox();

                    ((ESIParser43.ModuleType)baseObject).Mailbox = obj;
                    objectStack[(int)level] = obj;
                    break;
                }

                case DataType.dataModuleMailboxCoEArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModuleMailboxCoE> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModuleMailboxCoE>();
                    ((ESIParser43.ModuleTypeMailbox)curObject).CoE = obj;
                    break;
                }

                case DataType.dataModuleMailboxCoE:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModuleMailboxCoE obj = new ESIParser43.ModuleMailboxCoE();

                        obj.CompleteAccess = reader.ReadBoolean();
                        obj.EdsFile = ESIDataReader.ReadLongString(reader);
                        obj.ModuleOD = reader.ReadBoolean();
                        obj.PdoAssign = reader.ReadBoolean();
                        obj.PdoConfig = reader.ReadBoolean();
                        obj.PdoUpload = reader.ReadBoolean();
                        obj.SdoInfo = reader.ReadBoolean();
                        obj.SegmentedSdo = reader.ReadBoolean();

                        ((ESIParser43.ModuleTypeMailbox)baseObject).CoE.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleMailboxCoEInitCmdArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModuleMailboxCoEInitCmd> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModuleMailboxCoEInitCmd>();
                    ((ESIParser43.ModuleMailboxCoE)curObject).InitCmd = obj;
                    break;
                }

                case DataType.dataModuleMailboxCoEInitCmd:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModuleMailboxCoEInitCmd obj = new ESIParser43.ModuleMailboxCoEInitCmd();

                        obj.CompleteAccess = reader.ReadBoolean();
                        obj.Fixed = reader.ReadBoolean();
                        obj.SubIndex = reader.ReadUInt32();

                        ((ESIParser43.ModuleMailboxCoE)baseObject).InitCmd.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataModuleMailboxCoEInitCmdIndex:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModuleMailboxCoEInitCmdIndex obj = new ESIParser43.ModuleMailboxCoEInitCmdIndex();

                        obj.DependOnSlot = reader.ReadBoolean();
                        obj.DependOnSlotGroup = reader.ReadBoolean();
                        obj.Index = reader.ReadUInt32();

                        ((ESIParser43.ModuleMailboxCoEInitCmd)baseObject).Index = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataProfileType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ProfileType obj = new ESIParser43.ProfileType();

                        obj.ProfileNo = reader.ReadInt32();
                        
                        obj.AddInfo = reader.ReadInt32();
                        obj.ChannelCount = reader.ReadInt32();

                        obj.DiagFile = ESIDataReader.ReadLongString(reader);

                        obj.DictionaryFile = ESIDataReader.ReadLongString(reader);

                        ((ESIParser43.ModuleType)baseObject).Profile = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataProfileTypeChannelInfo:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ProfileTypeChannelInfo obj = new ESIParser43.ProfileTypeChannelInfo();

                        obj.OverwrittenByModule = reader.ReadBoolean();
                        obj.AddInfo = reader.ReadInt32();
                        
                        obj.DisplayName = ESIDataReader.ReadLongString(reader);
                        obj.ProfileNo = reader.ReadInt32();

                        ((ESIParser43.ProfileType)baseObject).ChannelInfo = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // ProfileType takes a whole list of diagnostics containers, but
                // dataDiagnosticsType above only attaches to SoE or a device profile. Under a
                // ProfileType it never adds to this list.
                case DataType.dataDiagnosticsTypeArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.DiagnosticsType> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.DiagnosticsType>();
                    ((ESIParser43.ProfileType)curObject).DiagMessages = obj;
                    break;
                }

                case DataType.dataModuleTypeType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModuleTypeType obj = new ESIParser43.ModuleTypeType();

                        obj.Type = ESIDataReader.ReadLongString(reader);
                        obj.ModuleClass = ESIDataReader.ReadLongString(reader);
                        obj.ModuleIdent = reader.ReadUInt32();
                        obj.ModulePdoGroup = reader.ReadInt32();
                        ((ESIParser43.ModuleType)baseObject).Type = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                case DataType.dataVendorType:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.VendorType obj = new ESIParser43.VendorType();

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

                        ((ESIParser43.EtherCATInfo)baseObject).Vendor = obj;
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // A bare string record reads exactly one long string and always appends it to the
                // DictionaryFile of a device profile. It depends on the preceding string-array
                // record having created that list on the same profile.
                case DataType.dataString:
                    ((ESIParser43.DeviceTypeProfileType)baseObject).DictionaryFile.Add(ESIDataReader.ReadLongString(reader));
                    break;

                // Pdo groups Add into DeviceTypeSlots.ModulePdoGroup, so the ModulePdoGroupArray
                // record has to come first.
                case DataType.dataModulePdoGroup:
                {
                    if (length > HEADER_SIZE) //not empty class
                    {
                        ESIParser43.ModulePdoGroup obj = new ESIParser43.ModulePdoGroup();

                        obj.Alignment = reader.ReadInt32();
                        obj.TxPdo = reader.ReadInt32();
                        obj.RxPdo = reader.ReadInt32();

                        ((ESIParser43.DeviceTypeSlots)baseObject).ModulePdoGroup.Add(obj);
                        objectStack[(int)level] = obj;
                    }
                    break;
                }

                // The array record is handled after its element case in this switch, but the
                // stream order is what matters. This record has to arrive before any
                // ModulePdoGroup element.
                case DataType.dataModulePdoGroupArray:
                {
                    System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModulePdoGroup> obj = new System.Collections.ObjectModel.ObservableCollection<ESIParser43.ModulePdoGroup>();
                    ((ESIParser43.DeviceTypeSlots)curObject).ModulePdoGroup = obj;
                    break;
                }
            }
        }
        #endregion
    }
}
