/*
 * Converts a tree of ESI parser objects into a flat run of binary records and back. ToBytes calls
 * ClassToBytes recursively. Each object becomes an 8-byte header from WriteHeader, with its kind
 * taken from TypeToDataTypeDict, followed by its basic property values from WritePrimitiveType.
 * Its reference and collection properties become further records one level deeper. ToClass hands
 * the bytes to BytesToClass, which walks the records in order and passes each one to a
 * ReaderDictionary handler or to its switch. A per-level objectStack links each record to its
 * parent, so parents must precede their children and array records must precede their items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using static ESIImport.ESIParser;

namespace ESIImport
{
    /// <summary>
    /// Holds no instance state. The lookup tables are static, read-only fields, and each
    /// BytesToClass call builds its own objectStack and locals, so one parse keeps no record state
    /// for the next.
    /// </summary>
    public static class ESIDataFile
    {
        /// <summary>
        /// Parses bytes produced by ToBytes. Returns the KSDataHeader root, or null if the data
        /// does not start with a header record.
        /// </summary>
        public static object ToClass(this List<byte> bytes)
        {
            // List.ToArray copies the bytes into a new array, so BytesToClass reads from that copy
            // and the caller's list is left as it was. The result is the same as calling the array
            // overload with the list's contents.
            return BytesToClass(bytes.ToArray());
        }

        /// <summary>
        /// Same parse as the List overload, without the copy. The result is typed as object, so a
        /// caller that needs the tree casts it to KSDataHeader and has to handle null. Null comes
        /// back when the data does not begin with a header record, or when a header carries a
        /// length or level out of range.
        /// </summary>
        public static object ToClass(this byte[] bytes)
        {
            return BytesToClass(bytes);
        }

        /// <summary>
        /// Wire header, 8 bytes with the default sequential layout: Int32 Length, UInt16 Type,
        /// UInt16 Level. Length counts the header itself plus the payload.
        /// </summary>
        internal struct Header
        {
            /// <summary>
            /// Total byte count of the record, header included, so a record without payload has
            /// Length 8. The reader seeks to the record's start plus this value to find the next
            /// header, whatever its handler consumed.
            /// </summary>
            public int Length;
            /// <summary>
            /// DataType value stored in 16 bits. The enum's underlying type is uint, but it has 221
            /// members numbered 0 to 220, so every value fits.
            /// </summary>
            public ushort Type;
            /// <summary>
            /// Nesting depth of the record. The root written by ToBytes is at 0, and each child
            /// property is one deeper. Array records share their owner's level. BytesToClass
            /// accepts only values below 256.
            /// </summary>
            public ushort Level;

            /// <summary>
            /// Starts with a header-only length, which is what array records and null placeholders
            /// use. Types missing from TypeToDataTypeDict map to dataNone, the enum's zero value.
            /// </summary>
            public Header(int level, Type type)
            {
                // HeaderSize is 8. ClassToBytes later raises Length by the payload byte count for
                // object records, and by the text and prefix size for string items. Array and
                // placeholder headers are written unchanged.
                Length = HeaderSize;
                // The lookup matches the exact Type. Example: a property declared as
                // ObservableCollection<KSDeviceType> maps to dataDeviceTypeArray, while one
                // declared as List<KSDeviceType> finds no entry and gets dataNone.
                TypeToDataTypeDict.TryGetValue(type, out DataType dataType);
                // Narrowing from the uint enum to 16 bits. Example: dataKSHeader is 209 and is
                // stored as 0x00D1.
                Type = (ushort)dataType;
                // Cast to 16 bits. On the read side, BytesToClass rejects any level of 256 or more
                // before using it as an index.
                Level = (ushort)level;
            }
        }

        /// <summary>
        /// The numbering follows declaration order and is stored as a UInt16 in every record.
        /// Inserting or reordering members changes the meaning of existing files, so new kinds must
        /// be added at the end.
        /// </summary>
        internal enum DataType : uint
        {
            /// <summary>
            /// Value 0. It is what TryGetValue yields for an unmapped type, and ClassToBytes writes
            /// no header for an object of this kind. A record read with this kind falls into the
            /// empty case of the switch and is skipped by the seek.
            /// </summary>
            dataNone,
            /// <summary>
            /// From here on each element kind is directly followed by its Array kind, so element
            /// kinds have odd values and array kinds the next even value. Examples: dataByte is 1
            /// and dataByteArray is 2, dataString is 5 and dataStringArray is 6.
            /// </summary>
            dataByte,
            dataByteArray,
            dataInt,
            dataIntArray,
            dataString,
            dataStringArray,
            dataAccessType,
            dataAccessTypeArray,
            dataAoE,
            dataAoEArray,
            dataAoEInitCmd,
            dataAoEInitCmdArray,
            dataArrayInfoType,
            dataArrayInfoTypeArray,
            dataCauseRemedy,
            dataCauseRemedyArray,
            dataChannelInfo,
            dataChannelInfoArray,
            dataCoE,
            dataCoEArray,
            dataCoEInitCmd,
            dataCoEInitCmdArray,
            dataCoEInitCmdData,
            dataCoEInitCmdDataArray,
            dataCoEObject,
            dataCoEObjectArray,
            dataCycleTimeSync1Class,
            dataCycleTimeSync1ClassArray,
            dataDataTypeType,
            dataDataTypeTypeArray,
            dataDescription,
            dataDescriptionArray,
            dataDeviceFeature,
            dataDeviceFeatureArray,
            dataDeviceFeatureRegister,
            dataDeviceFeatureRegisterArray,
            dataDevices,
            dataDevicesArray,
            /// <summary>
            /// Value 39. It is written for KSDeviceType objects, since TypeToDataTypeDict maps that
            /// class to this kind, and its records are read by ReadDeviceType.
            /// </summary>
            dataDeviceType,
            dataDeviceTypeArray,
            dataDeviceTypeAlternativeType,
            dataDeviceTypeAlternativeTypeArray,
            dataDeviceTypeDc,
            dataDeviceTypeDcArray,
            dataDeviceTypeESC,
            dataDeviceTypeESCArray,
            dataDeviceTypeFmmu,
            dataDeviceTypeFmmuArray,
            dataDeviceTypeHideType,
            dataDeviceTypeHideTypeArray,
            dataDeviceTypeMailbox,
            dataDeviceTypeMailboxArray,
            dataDeviceTypeProfileType,
            dataDeviceTypeProfileTypeArray,
            dataDeviceTypeSlots,
            dataDeviceTypeSlotsArray,
            dataDeviceTypeSm,
            dataDeviceTypeSmArray,
            dataDeviceTypeSu,
            dataDeviceTypeSuArray,
            dataDeviceTypeSubDevice,
            dataDeviceTypeSubDeviceArray,
            dataDeviceTypeType,
            dataDeviceTypeTypeArray,
            dataDiagMessage,
            dataDiagMessageArray,
            dataDiagMessageFlags,
            dataDiagMessageFlagsArray,
            dataDiagnosticsType,
            dataDiagnosticsTypeArray,
            dataDictionaryType,
            dataDictionaryTypeArray,
            dataDictionaryTypeDataTypes,
            dataDictionaryTypeDataTypesArray,
            dataDictionaryTypeObjects,
            dataDictionaryTypeObjectsArray,
            dataDictionaryTypeUnitTypes,
            dataDictionaryTypeUnitTypesArray,
            dataEepromType,
            dataEepromTypeArray,
            dataEepromTypeCategory,
            dataEepromTypeCategoryArray,
            dataElectrical,
            dataElectricalArray,
            dataEnumInfoType,
            dataEnumInfoTypeArray,
            dataEoE,
            dataEoEArray,
            dataEoEInitCmd,
            dataEoEInitCmdArray,
            dataEtherCATController,
            dataEtherCATControllerArray,
            /// <summary>
            /// Value 93, and its array kind is 94. The array kind is mapped from
            /// List&lt;EtherCATInfo&gt; rather than from an ObservableCollection like the others.
            /// </summary>
            dataEtherCATInfo,
            dataEtherCATInfoArray,
            dataExecutionUnit,
            dataExecutionUnitArray,
            dataFoE,
            dataFoEArray,
            dataGroups,
            dataGroupsArray,
            dataGroupType,
            dataGroupTypeArray,
            dataInfoType,
            dataInfoTypeArray,
            dataInfoTypeMailbox,
            dataInfoTypeMailboxArray,
            dataInfoTypeMailboxTimeout,
            dataInfoTypeMailboxTimeoutArray,
            dataInfoTypeStateMachine,
            dataInfoTypeStateMachineArray,
            dataInfoTypeStateMachineBehavior,
            dataInfoTypeStateMachineBehaviorArray,
            dataModuleClass,
            dataModuleClassArray,
            dataModuleIdent,
            dataModuleIdentArray,
            dataModuleMailboxCoE,
            dataModuleMailboxCoEArray,
            dataModuleMailboxCoEInitCmd,
            dataModuleMailboxCoEInitCmdArray,
            dataModuleMailboxCoEInitCmdIndex,
            dataModuleMailboxCoEInitCmdIndexArray,
            dataModules,
            dataModulesArray,
            /// <summary>
            /// Value 125. BytesToClass still reads records of this kind, but builds a KSModuleType
            /// from them, just as it does for dataKSModuleType.
            /// </summary>
            dataModuleType,
            dataModuleTypeArray,
            dataModuleTypeMailbox,
            dataModuleTypeMailboxArray,
            dataModuleTypeType,
            dataModuleTypeTypeArray,
            dataObjectInfoType,
            dataObjectInfoTypeArray,
            dataObjectInfoTypeSubItem,
            dataObjectInfoTypeSubItemArray,
            dataObjectType,
            dataObjectTypeArray,
            dataObjectTypeFlags,
            dataObjectTypeFlagsArray,
            dataObjectTypeIndex,
            dataObjectTypeIndexArray,
            dataOpMode,
            dataOpModeArray,
            dataOpModeCycleTimeSync0,
            dataOpModeCycleTimeSync0Array,
            dataOpModeShiftTimeSync0Class,
            dataOpModeShiftTimeSync0ClassArray,
            dataOpModeSm,
            dataOpModeSmArray,
            dataOpModeSmCycleTime,
            dataOpModeSmCycleTimeArray,
            dataOpModeSmPdo,
            dataOpModeSmPdoArray,
            dataOpModeSmShiftTime,
            dataOpModeSmShiftTimeArray,
            dataParentGroupType,
            dataParentGroupTypeArray,
            dataPdoType,
            dataPdoTypeArray,
            dataPdoTypeEntry,
            dataPdoTypeEntryArray,
            dataPdoTypeEntryDataType,
            dataPdoTypeEntryDataTypeArray,
            dataPdoTypeExclude,
            dataPdoTypeExcludeArray,
            dataPdoTypeIndex,
            dataPdoTypeIndexArray,
            dataPhysicsTypeClass,
            dataPhysicsTypeClassArray,
            dataPort,
            dataPortArray,
            dataProfileType,
            dataProfileTypeArray,
            dataProfileTypeChannelInfo,
            dataProfileTypeChannelInfoArray,
            dataProperties,
            dataPropertiesArray,
            dataPropertyType,
            dataPropertyTypeArray,
            dataShiftTimeSync1Class,
            dataShiftTimeSync1ClassArray,
            dataSlotGroupData,
            dataSlotGroupDataArray,
            dataSlotSelections,
            dataSlotSelectionsArray,
            dataSlotType,
            dataSlotTypeArray,
            dataSoE,
            dataSoEArray,
            dataSoEInitCmd,
            dataSoEInitCmdArray,
            dataStateMachineTimeout,
            dataStateMachineTimeoutArray,
            dataSubItemType,
            dataSubItemTypeArray,
            dataSubItemTypeFlags,
            dataSubItemTypeFlagsArray,
            dataUnitTypeType,
            dataUnitTypeTypeArray,
            dataVendorSpecificType,
            dataVendorSpecificTypeArray,
            dataVendorType,
            dataVendorTypeArray,
            dataVoE,
            dataVoEArray,
            dataXmlType,
            dataXmlTypeArray,
            /// <summary>
            /// Value 207. The KS kinds and the module PDO group kinds follow the XmlType pair, and
            /// dataModulePdoGroupArray, the last member, is 220.
            /// </summary>
            dataKSPdoConfiguration,
            dataKSPdoConfigurationArray,
            /// <summary>
            /// Value 209. It is the only kind BytesToClass accepts as the first record, and the
            /// only one whose case sets the returned object. Example: a root whose payload is
            /// Version, NumDevices and NumModules (12 bytes) starts with the header bytes 14 00 00
            /// 00 D1 00 00 00 on a little-endian machine.
            /// </summary>
            dataKSHeader,
            dataKSHeaderArray,
            dataKSCoEInitCmd,
            dataKSCoEInitCmdArray,
            dataKSPdoType,
            dataKSPdoTypeArray,
            dataKSPdoAssignmentEntry,
            dataKSPdoAssignmentEntryArray,
            dataKSModuleType,
            dataKSModuleTypeArray,
            dataModulePdoGroup,
            dataModulePdoGroupArray,
        }

        /// <summary>
        /// Shape shared by the ReaderDictionary handlers. The parameters mirror what BytesToClass
        /// holds for each record: declared length, level, the objectStack, the parent from level -
        /// 1, the same-level owner, and the reader positioned just past the header. theObject is
        /// passed by ref so that a handler could replace the returned root, but none of the
        /// handlers here assign it.
        /// </summary>
        private delegate void ReaderDelegate(uint length, int level, object[] objectStack, object baseObject,
                    object curObject, ref object theObject,
                            BinaryReader reader);

        /// <summary>
        /// 8 for the Header struct. It is both the minimum valid record length and the marker for
        /// an empty record.
        /// </summary>
        private static readonly int HeaderSize = Marshal.SizeOf(typeof(Header));

        /// <summary>
        /// Consulted before the switch for every record. It covers the upper part of the tree, from
        /// the EtherCATInfo list down to the Devices list and single devices, plus the device's
        /// physics, PDO configuration, alternative type, DC and op mode records. Handlers read
        /// their own payload, and BytesToClass seeks past the record afterward.
        /// </summary>
        private static readonly Dictionary<DataType, ReaderDelegate> ReaderDictionary =
            new Dictionary<DataType, ReaderDelegate>()
            {
                {DataType.dataEtherCATInfoArray, ReadEtherCATInfoArray},
                {DataType.dataEtherCATInfo, ReadEtherCATInfo},
                {DataType.dataDescription, ReadDescription},
                {DataType.dataDevices, ReadDevices},
                {DataType.dataDeviceTypeArray, ReadDeviceTypeArray},
                {DataType.dataDeviceType, ReadDeviceType},
                {DataType.dataKSPdoConfiguration, ReadKSPdoConfiguration},
                {DataType.dataPhysicsTypeClass, ReadPhysicsType},
                {DataType.dataDeviceTypeAlternativeType, ReadDeviceTypeAlternativeType},
                {DataType.dataDeviceTypeDc, ReadDeviceTypeDc},
                {DataType.dataOpModeArray, ReadOpModeArray},
                {DataType.dataOpMode, ReadOpMode},
                {DataType.dataOpModeCycleTimeSync0, ReadOpModeCycleTimeSync0},
                {DataType.dataCycleTimeSync1Class, ReadOpModeCycleTimeSync1},
                {DataType.dataOpModeShiftTimeSync0Class, ReadOpModeShiftTimeSync0},
            };

        /// <summary>
        /// Maps runtime types to record kinds when writing. EtherCATInfo lists are mapped as List,
        /// and everything else as ObservableCollection. A property whose declared collection type
        /// is not listed gets dataNone and no header of its own.
        /// </summary>
        internal static readonly Dictionary<Type, DataType> TypeToDataTypeDict =
            new Dictionary<Type, DataType>()
            {
                {typeof(byte), DataType.dataByte},
                {typeof(ObservableCollection<byte>), DataType.dataByteArray},
                {typeof(int), DataType.dataInt},
                {typeof(ObservableCollection<int>), DataType.dataIntArray},
                {typeof(string), DataType.dataString},
                {typeof(ObservableCollection<string>), DataType.dataStringArray},
                {typeof(AccessType), DataType.dataAccessType},
                {typeof(ObservableCollection<AccessType>), DataType.dataAccessTypeArray},
                {typeof(AoE), DataType.dataAoE},
                {typeof(ObservableCollection<AoE>), DataType.dataAoEArray},
                {typeof(AoEInitCmd), DataType.dataAoEInitCmd},
                {typeof(ObservableCollection<AoEInitCmd>), DataType.dataAoEInitCmdArray},
                {typeof(ArrayInfoType), DataType.dataArrayInfoType},
                {typeof(ObservableCollection<ArrayInfoType>), DataType.dataArrayInfoTypeArray},
                {typeof(CauseRemedy), DataType.dataCauseRemedy},
                {typeof(ObservableCollection<CauseRemedy>), DataType.dataCauseRemedyArray},
                {typeof(ChannelInfo), DataType.dataChannelInfo},
                {typeof(ObservableCollection<ChannelInfo>), DataType.dataChannelInfoArray},
                {typeof(CoE), DataType.dataCoE},
                {typeof(ObservableCollection<CoE>), DataType.dataCoEArray},
                {typeof(CoEInitCmd), DataType.dataCoEInitCmd},
                {typeof(ObservableCollection<CoEInitCmd>), DataType.dataCoEInitCmdArray},
                {typeof(CoEInitCmdData), DataType.dataCoEInitCmdData},
                {typeof(ObservableCollection<CoEInitCmdData>), DataType.dataCoEInitCmdDataArray},
                {typeof(CoEObject), DataType.dataCoEObject},
                {typeof(ObservableCollection<CoEObject>), DataType.dataCoEObjectArray},
                {typeof(CycleTimeSync1Class), DataType.dataCycleTimeSync1Class},
                {typeof(ObservableCollection<CycleTimeSync1Class>), DataType.dataCycleTimeSync1ClassArray},
                {typeof(DataTypeType), DataType.dataDataTypeType},
                {typeof(ObservableCollection<DataTypeType>), DataType.dataDataTypeTypeArray},
                {typeof(Description), DataType.dataDescription},
                {typeof(ObservableCollection<Description>), DataType.dataDescriptionArray},
                {typeof(DeviceFeature), DataType.dataDeviceFeature},
                {typeof(ObservableCollection<DeviceFeature>), DataType.dataDeviceFeatureArray},
                {typeof(DeviceFeatureRegister), DataType.dataDeviceFeatureRegister},
                {typeof(ObservableCollection<DeviceFeatureRegister>), DataType.dataDeviceFeatureRegisterArray},
                {typeof(Devices), DataType.dataDevices},
                {typeof(ObservableCollection<Devices>), DataType.dataDevicesArray},
                {typeof(KSDeviceType), DataType.dataDeviceType},
                {typeof(ObservableCollection<KSDeviceType>), DataType.dataDeviceTypeArray},
                {typeof(DeviceTypeAlternativeType), DataType.dataDeviceTypeAlternativeType},
                {typeof(ObservableCollection<DeviceTypeAlternativeType>), DataType.dataDeviceTypeAlternativeTypeArray},
                {typeof(DeviceTypeDc), DataType.dataDeviceTypeDc},
                {typeof(ObservableCollection<DeviceTypeDc>), DataType.dataDeviceTypeDcArray},
                {typeof(DeviceTypeESC), DataType.dataDeviceTypeESC},
                {typeof(ObservableCollection<DeviceTypeESC>), DataType.dataDeviceTypeESCArray},
                {typeof(DeviceTypeFmmu), DataType.dataDeviceTypeFmmu},
                {typeof(ObservableCollection<DeviceTypeFmmu>), DataType.dataDeviceTypeFmmuArray},
                {typeof(DeviceTypeHideType), DataType.dataDeviceTypeHideType},
                {typeof(ObservableCollection<DeviceTypeHideType>), DataType.dataDeviceTypeHideTypeArray},
                {typeof(DeviceTypeMailbox), DataType.dataDeviceTypeMailbox},
                {typeof(ObservableCollection<DeviceTypeMailbox>), DataType.dataDeviceTypeMailboxArray},
                {typeof(DeviceTypeProfileType), DataType.dataDeviceTypeProfileType},
                {typeof(ObservableCollection<DeviceTypeProfileType>), DataType.dataDeviceTypeProfileTypeArray},
                {typeof(DeviceTypeSlots), DataType.dataDeviceTypeSlots},
                {typeof(ObservableCollection<DeviceTypeSlots>), DataType.dataDeviceTypeSlotsArray},
                {typeof(DeviceTypeSm), DataType.dataDeviceTypeSm},
                {typeof(ObservableCollection<DeviceTypeSm>), DataType.dataDeviceTypeSmArray},
                {typeof(DeviceTypeSu), DataType.dataDeviceTypeSu},
                {typeof(ObservableCollection<DeviceTypeSu>), DataType.dataDeviceTypeSuArray},
                {typeof(DeviceTypeSubDevice), DataType.dataDeviceTypeSubDevice},
                {typeof(ObservableCollection<DeviceTypeSubDevice>), DataType.dataDeviceTypeSubDeviceArray},
                {typeof(DeviceTypeType), DataType.dataDeviceTypeType},
                {typeof(ObservableCollection<DeviceTypeType>), DataType.dataDeviceTypeTypeArray},
                {typeof(DiagMessage), DataType.dataDiagMessage},
                {typeof(ObservableCollection<DiagMessage>), DataType.dataDiagMessageArray},
                {typeof(DiagMessageFlags), DataType.dataDiagMessageFlags},
                {typeof(ObservableCollection<DiagMessageFlags>), DataType.dataDiagMessageFlagsArray},
                {typeof(DiagnosticsType), DataType.dataDiagnosticsType},
                {typeof(ObservableCollection<DiagnosticsType>), DataType.dataDiagnosticsTypeArray},
                {typeof(DictionaryType), DataType.dataDictionaryType},
                {typeof(ObservableCollection<DictionaryType>), DataType.dataDictionaryTypeArray},
                {typeof(DictionaryTypeDataTypes), DataType.dataDictionaryTypeDataTypes},
                {typeof(ObservableCollection<DictionaryTypeDataTypes>), DataType.dataDictionaryTypeDataTypesArray},
                {typeof(DictionaryTypeObjects), DataType.dataDictionaryTypeObjects},
                {typeof(ObservableCollection<DictionaryTypeObjects>), DataType.dataDictionaryTypeObjectsArray},
                {typeof(DictionaryTypeUnitTypes), DataType.dataDictionaryTypeUnitTypes},
                {typeof(ObservableCollection<DictionaryTypeUnitTypes>), DataType.dataDictionaryTypeUnitTypesArray},
                {typeof(EepromType), DataType.dataEepromType},
                {typeof(ObservableCollection<EepromType>), DataType.dataEepromTypeArray},
                {typeof(EepromTypeCategory), DataType.dataEepromTypeCategory},
                {typeof(ObservableCollection<EepromTypeCategory>), DataType.dataEepromTypeCategoryArray},
                {typeof(Electrical), DataType.dataElectrical},
                {typeof(ObservableCollection<Electrical>), DataType.dataElectricalArray},
                {typeof(EnumInfoType), DataType.dataEnumInfoType},
                {typeof(ObservableCollection<EnumInfoType>), DataType.dataEnumInfoTypeArray},
                {typeof(EoE), DataType.dataEoE},
                {typeof(ObservableCollection<EoE>), DataType.dataEoEArray},
                {typeof(EoEInitCmd), DataType.dataEoEInitCmd},
                {typeof(ObservableCollection<EoEInitCmd>), DataType.dataEoEInitCmdArray},
                {typeof(EtherCATController), DataType.dataEtherCATController},
                {typeof(ObservableCollection<EtherCATController>), DataType.dataEtherCATControllerArray},
                {typeof(EtherCATInfo), DataType.dataEtherCATInfo},
                {typeof(List<EtherCATInfo>), DataType.dataEtherCATInfoArray},
                {typeof(ExecutionUnit), DataType.dataExecutionUnit},
                {typeof(ObservableCollection<ExecutionUnit>), DataType.dataExecutionUnitArray},
                {typeof(FoE), DataType.dataFoE},
                {typeof(ObservableCollection<FoE>), DataType.dataFoEArray},
                {typeof(Groups), DataType.dataGroups},
                {typeof(ObservableCollection<Groups>), DataType.dataGroupsArray},
                {typeof(GroupType), DataType.dataGroupType},
                {typeof(ObservableCollection<GroupType>), DataType.dataGroupTypeArray},
                {typeof(InfoType), DataType.dataInfoType},
                {typeof(ObservableCollection<InfoType>), DataType.dataInfoTypeArray},
                {typeof(InfoTypeMailbox), DataType.dataInfoTypeMailbox},
                {typeof(ObservableCollection<InfoTypeMailbox>), DataType.dataInfoTypeMailboxArray},
                {typeof(InfoTypeMailboxTimeout), DataType.dataInfoTypeMailboxTimeout},
                {typeof(ObservableCollection<InfoTypeMailboxTimeout>), DataType.dataInfoTypeMailboxTimeoutArray},
                {typeof(InfoTypeStateMachine), DataType.dataInfoTypeStateMachine},
                {typeof(ObservableCollection<InfoTypeStateMachine>), DataType.dataInfoTypeStateMachineArray},
                {typeof(InfoTypeStateMachineBehavior), DataType.dataInfoTypeStateMachineBehavior},
                {typeof(ObservableCollection<InfoTypeStateMachineBehavior>), DataType.dataInfoTypeStateMachineBehaviorArray},
                {typeof(ModuleClass), DataType.dataModuleClass},
                {typeof(ObservableCollection<ModuleClass>), DataType.dataModuleClassArray},
                {typeof(ModuleIdent), DataType.dataModuleIdent},
                {typeof(ObservableCollection<ModuleIdent>), DataType.dataModuleIdentArray},
                {typeof(ModuleMailboxCoE), DataType.dataModuleMailboxCoE},
                {typeof(ObservableCollection<ModuleMailboxCoE>), DataType.dataModuleMailboxCoEArray},
                {typeof(ModuleMailboxCoEInitCmd), DataType.dataModuleMailboxCoEInitCmd},
                {typeof(ObservableCollection<ModuleMailboxCoEInitCmd>), DataType.dataModuleMailboxCoEInitCmdArray},
                {typeof(ModuleMailboxCoEInitCmdIndex), DataType.dataModuleMailboxCoEInitCmdIndex},
                {typeof(ObservableCollection<ModuleMailboxCoEInitCmdIndex>), DataType.dataModuleMailboxCoEInitCmdIndexArray},
                {typeof(Modules), DataType.dataModules},
                {typeof(ObservableCollection<Modules>), DataType.dataModulesArray},
                {typeof(ModuleType), DataType.dataModuleType},
                {typeof(ObservableCollection<ModuleType>), DataType.dataModuleTypeArray},
                {typeof(KSModuleType), DataType.dataKSModuleType},
                {typeof(ObservableCollection<KSModuleType>), DataType.dataKSModuleTypeArray},
                {typeof(ModuleTypeMailbox), DataType.dataModuleTypeMailbox},
                {typeof(ObservableCollection<ModuleTypeMailbox>), DataType.dataModuleTypeMailboxArray},
                {typeof(ModuleTypeType), DataType.dataModuleTypeType},
                {typeof(ObservableCollection<ModuleTypeType>), DataType.dataModuleTypeTypeArray},
                {typeof(ObjectInfoType), DataType.dataObjectInfoType},
                {typeof(ObservableCollection<ObjectInfoType>), DataType.dataObjectInfoTypeArray},
                {typeof(ObjectInfoTypeSubItem), DataType.dataObjectInfoTypeSubItem},
                {typeof(ObservableCollection<ObjectInfoTypeSubItem>), DataType.dataObjectInfoTypeSubItemArray},
                {typeof(ObjectType), DataType.dataObjectType},
                {typeof(ObservableCollection<ObjectType>), DataType.dataObjectTypeArray},
                {typeof(ObjectTypeFlags), DataType.dataObjectTypeFlags},
                {typeof(ObservableCollection<ObjectTypeFlags>), DataType.dataObjectTypeFlagsArray},
                {typeof(ObjectTypeIndex), DataType.dataObjectTypeIndex},
                {typeof(ObservableCollection<ObjectTypeIndex>), DataType.dataObjectTypeIndexArray},
                {typeof(OpMode), DataType.dataOpMode},
                {typeof(ObservableCollection<OpMode>), DataType.dataOpModeArray},
                {typeof(OpModeCycleTimeSync0), DataType.dataOpModeCycleTimeSync0},
                {typeof(ObservableCollection<OpModeCycleTimeSync0>), DataType.dataOpModeCycleTimeSync0Array},
                {typeof(OpModeShiftTimeSync0Class), DataType.dataOpModeShiftTimeSync0Class},
                {typeof(ObservableCollection<OpModeShiftTimeSync0Class>), DataType.dataOpModeShiftTimeSync0ClassArray},
                {typeof(OpModeSm), DataType.dataOpModeSm},
                {typeof(ObservableCollection<OpModeSm>), DataType.dataOpModeSmArray},
                {typeof(OpModeSmCycleTime), DataType.dataOpModeSmCycleTime},
                {typeof(ObservableCollection<OpModeSmCycleTime>), DataType.dataOpModeSmCycleTimeArray},
                {typeof(OpModeSmPdo), DataType.dataOpModeSmPdo},
                {typeof(ObservableCollection<OpModeSmPdo>), DataType.dataOpModeSmPdoArray},
                {typeof(OpModeSmShiftTime), DataType.dataOpModeSmShiftTime},
                {typeof(ObservableCollection<OpModeSmShiftTime>), DataType.dataOpModeSmShiftTimeArray},
                {typeof(ParentGroupType), DataType.dataParentGroupType},
                {typeof(ObservableCollection<ParentGroupType>), DataType.dataParentGroupTypeArray},
                {typeof(PdoType), DataType.dataPdoType},
                {typeof(ObservableCollection<PdoType>), DataType.dataPdoTypeArray},
                {typeof(PdoTypeEntry), DataType.dataPdoTypeEntry},
                {typeof(ObservableCollection<PdoTypeEntry>), DataType.dataPdoTypeEntryArray},
                {typeof(PdoTypeEntryDataType), DataType.dataPdoTypeEntryDataType},
                {typeof(ObservableCollection<PdoTypeEntryDataType>), DataType.dataPdoTypeEntryDataTypeArray},
                {typeof(PdoTypeExclude), DataType.dataPdoTypeExclude},
                {typeof(ObservableCollection<PdoTypeExclude>), DataType.dataPdoTypeExcludeArray},
                {typeof(PdoTypeIndex), DataType.dataPdoTypeIndex},
                {typeof(ObservableCollection<PdoTypeIndex>), DataType.dataPdoTypeIndexArray},
                {typeof(PhysicsTypeClass), DataType.dataPhysicsTypeClass},
                {typeof(ObservableCollection<PhysicsTypeClass>), DataType.dataPhysicsTypeClassArray},
                {typeof(Port), DataType.dataPort},
                {typeof(ObservableCollection<Port>), DataType.dataPortArray},
                {typeof(ProfileType), DataType.dataProfileType},
                {typeof(ObservableCollection<ProfileType>), DataType.dataProfileTypeArray},
                {typeof(ProfileTypeChannelInfo), DataType.dataProfileTypeChannelInfo},
                {typeof(ObservableCollection<ProfileTypeChannelInfo>), DataType.dataProfileTypeChannelInfoArray},
                {typeof(Properties), DataType.dataProperties},
                {typeof(ObservableCollection<Properties>), DataType.dataPropertiesArray},
                {typeof(PropertyType), DataType.dataPropertyType},
                {typeof(ObservableCollection<PropertyType>), DataType.dataPropertyTypeArray},
                {typeof(ShiftTimeSync1Class), DataType.dataShiftTimeSync1Class},
                {typeof(ObservableCollection<ShiftTimeSync1Class>), DataType.dataShiftTimeSync1ClassArray},
                {typeof(SlotGroupData), DataType.dataSlotGroupData},
                {typeof(ObservableCollection<SlotGroupData>), DataType.dataSlotGroupDataArray},
                {typeof(SlotSelections), DataType.dataSlotSelections},
                {typeof(ObservableCollection<SlotSelections>), DataType.dataSlotSelectionsArray},
                {typeof(SlotType), DataType.dataSlotType},
                {typeof(ObservableCollection<SlotType>), DataType.dataSlotTypeArray},
                {typeof(SoE), DataType.dataSoE},
                {typeof(ObservableCollection<SoE>), DataType.dataSoEArray},
                {typeof(SoEInitCmd), DataType.dataSoEInitCmd},
                {typeof(ObservableCollection<SoEInitCmd>), DataType.dataSoEInitCmdArray},
                {typeof(StateMachineTimeout), DataType.dataStateMachineTimeout},
                {typeof(ObservableCollection<StateMachineTimeout>), DataType.dataStateMachineTimeoutArray},
                {typeof(SubItemType), DataType.dataSubItemType},
                {typeof(ObservableCollection<SubItemType>), DataType.dataSubItemTypeArray},
                {typeof(SubItemTypeFlags), DataType.dataSubItemTypeFlags},
                {typeof(ObservableCollection<SubItemTypeFlags>), DataType.dataSubItemTypeFlagsArray},
                {typeof(UnitTypeType), DataType.dataUnitTypeType},
                {typeof(ObservableCollection<UnitTypeType>), DataType.dataUnitTypeTypeArray},
                {typeof(VendorSpecificType), DataType.dataVendorSpecificType},
                {typeof(ObservableCollection<VendorSpecificType>), DataType.dataVendorSpecificTypeArray},
                {typeof(VendorType), DataType.dataVendorType},
                {typeof(ObservableCollection<VendorType>), DataType.dataVendorTypeArray},
                {typeof(VoE), DataType.dataVoE},
                {typeof(ObservableCollection<VoE>), DataType.dataVoEArray},
                {typeof(XmlType), DataType.dataXmlType},
                {typeof(ObservableCollection<XmlType>), DataType.dataXmlTypeArray},
                {typeof(KSPdoConfiguration), DataType.dataKSPdoConfiguration},
                {typeof(ObservableCollection<KSPdoConfiguration>), DataType.dataKSPdoConfigurationArray},
                {typeof(KSDataHeader), DataType.dataKSHeader},
                {typeof(ObservableCollection<KSDataHeader>), DataType.dataKSHeaderArray},
                {typeof(KSCoEInitCommand), DataType.dataKSCoEInitCmd},
                {typeof(ObservableCollection<KSCoEInitCommand>), DataType.dataKSCoEInitCmdArray},
                {typeof(KSPdoType), DataType.dataKSPdoType},
                {typeof(ObservableCollection<KSPdoType>), DataType.dataKSPdoTypeArray},
                {typeof(KSPdoAssignmentEntry), DataType.dataKSPdoAssignmentEntry},
                {typeof(ObservableCollection<KSPdoAssignmentEntry>), DataType.dataKSPdoAssignmentEntryArray},
                {typeof(ModulePdoGroup), DataType.dataModulePdoGroup},
                {typeof(ObservableCollection<ModulePdoGroup>), DataType.dataModulePdoGroupArray},
            };

        /// <summary>
        /// Strings are an Int32 count followed by characters decoded through the reader's encoding,
        /// UTF-8 unless the reader was made with another. The count is clipped to the bytes left.
        /// For plain ASCII that is exact, for example "abc" is 03 00 00 00 61 62 63. A count of 0
        /// gives an empty string, so a null written by the writer reads back as "".
        /// </summary>
        private static string ReadString(BinaryReader reader)
        {
            // The count is read as a signed Int32. A negative count passes through Math.Min
            // unchanged, and ReadChars then throws ArgumentOutOfRangeException instead of
            // returning a string.
            var len = reader.ReadInt32();
            // Computed as a long, so Math.Min also yields a long, which is why the result is cast
            // back to int for ReadChars.
            var remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            // ReadChars decodes until it has the requested number of characters or the stream runs
            // out. At the end of the data it returns fewer characters instead of throwing, and the
            // string is built from whatever was decoded.
            return new string(reader.ReadChars((int)Math.Min(len, remaining)));
        }

        /// <summary>
        /// Reads at most count bytes and never past the end of the stream. A shortened block ends
        /// the record's payload early, and the caller's seek then moves to the next record.
        /// </summary>
        private static byte[] ReadByteBlock(BinaryReader reader, int count)
        {
            // Bytes left from the current position to the end of the stream.
            var remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            // Example: a count of 10 with 4 bytes left returns a 4-byte array and leaves the
            // stream at its end, so the next fixed-size read in the same record throws.
            return reader.ReadBytes((int)Math.Min(count, remaining));
        }

        /// <summary>
        /// Rebuilds the object tree from a flat run of records. Each record is an 8-byte header
        /// (Int32 total length, UInt16 DataType, UInt16 level) followed by its payload. The level
        /// says where a record hangs: its parent is the object last stored one level up, and
        /// collection records reuse the slot of their owner. Returns the KSDataHeader root, or null
        /// when the stream does not start with one or a header is out of range.
        /// </summary>
        private static object BytesToClass(byte[] bytes)
        {
            // Passed to handlers as baseObject. Cases cast it to the parent type they expect, so a
            // record under an unexpected parent throws InvalidCastException, and one whose parent
            // slot was never filled throws NullReferenceException.
            object basePointer = null;
            // Passed to handlers as curObject. Only array records and a few container cases read
            // it, to find the owner that receives the new collection.
            object curPointer = null;
            // Returned at the end. It stays null until a KSHeader record with a payload has been
            // read.
            object theObject = null;

            // One slot per nesting level, which matches the 16-bit level field only up to 255. An
            // entry stays in place until a later record at the same level replaces it. That means
            // a record whose payload was skipped leaves its slot holding the previous sibling.
            var objectStack = new object[256];

            var debugList = new List<DataType>();

            // Set to false right after the first record passes both checks below, so the KSHeader
            // test runs on exactly one record.
            var firstHeader = true;
            // Its Length equals bytes.Length, which the loop condition uses directly.
            using (var ms = new MemoryStream(bytes))
            {
                // A BinaryReader created without an encoding decodes characters as UTF-8, which
                // ReadChars in ReadString relies on. Leaving the inner using block disposes the
                // reader and with it the stream.
                using (var reader = new BinaryReader(ms))
                {
                    // The loop runs while the position is inside the data, so a seek past the end
                    // stops it. Example: a record at offset 0 that declares length 100 in a
                    // 50-byte buffer seeks to 100, and the loop ends with whatever tree has been
                    // built so far.
                    while (reader.BaseStream.Position < bytes.Length)
                    {
                        // Start offset of this record. The seek after dispatch lands at streamPos
                        // + length, however many payload bytes were actually consumed.
                        var streamPos = reader.BaseStream.Position;

                        // Read as unsigned, though the writer stores an Int32. Added to the long
                        // streamPos, a very large value seeks beyond the data and ends the loop
                        // rather than moving backward. Fewer than 8 bytes left here make these
                        // reads throw EndOfStreamException.
                        var length = reader.ReadUInt32();
                        // Any 16-bit value is accepted. A number with no enum member matches
                        // neither the dictionary nor any case, so the final seek skips the record.
                        var type = (DataType)reader.ReadUInt16();
                        // Zero for the root, and for the array records of collections the root
                        // owns.
                        var level = reader.ReadUInt16();

                        // The first record must be the file header. Any other type means the bytes
                        // are not in this format, so nothing is built. Only the first record is
                        // checked this way; later KSHeader records are handled like any other
                        // type.
                        if (firstHeader && type != DataType.dataKSHeader)
                        {
                            // Returning here leaves both using blocks, which dispose the reader
                            // and stream.
                            return null;
                        }

                        // A length below the header size would keep the seek at the end of the
                        // loop from moving forward, so the loop would never end. A level of 256 or
                        // more would index past objectStack. Both end the read with null rather
                        // than a partial tree.
                        if (length < HeaderSize || level >= objectStack.Length)
                        {
                            // Example: a header declaring length 4 fails the first test, and one
                            // declaring level 300 fails the second. Either way the whole call
                            // returns null, even when earlier records were read.
                            return null;
                        }

                        // Cleared only after both checks pass, so a rejected first record always
                        // returns null.
                        firstHeader = false;

                        // Level 0 has no parent, so basePointer keeps whatever it held before. For
                        // the root that is still null, which is fine because the KSHeader case
                        // never reads it.
                        if (level > 0)
                        {
                            // The parent is the object most recently stored one level up. Example:
                            // after a DeviceType at level 3, a DeviceTypeSm at level 4 has
                            // basePointer set to that device until another object is stored at
                            // level 3.
                            basePointer = objectStack[level - 1];
                        }
                        // curPointer is the object last stored at this same level. Array records
                        // are written at their owner's level, so for an array record this is the
                        // object the new collection belongs to. Example: an OpMode at level 6 is
                        // followed by its Sm array at level 6, and curPointer is that OpMode.
                        curPointer = objectStack[level];

                        debugList.Add(type);

                        // Types registered in ReaderDictionary are handled there and never reach
                        // the switch. A type listed in both places only runs its dictionary
                        // handler.
                        if (ReaderDictionary.TryGetValue(type, out ReaderDelegate function))
                        {
                            // The handler receives the reader positioned just after the 8-byte
                            // header.
                            function(length, level, objectStack, basePointer,
                                    curPointer, ref theObject,
                                            reader);
                            // Every record ends by seeking to its start plus its declared length.
                            // A handler that reads fewer bytes than the payload, or stops early
                            // because a string or byte block was cut short, does not shift where
                            // the next header is read.
                            reader.BaseStream.Seek(streamPos + length, SeekOrigin.Begin);
                            // Skips the switch and its own trailing seek, since the position has
                            // already been set.
                            continue;
                        }

                        // Cases assume the record order ClassToBytes produces. An item case casts
                        // basePointer to its owner type and calls Add on that owner's collection,
                        // so the matching array record must already have been read one level above
                        // the items.
                        switch (type)
                        {
                            // The parent is the OpMode at level - 1. The payload is 17 bytes, so a
                            // full record has length 25.
                            case DataType.dataShiftTimeSync1Class:
                                // A record whose length equals the header size is what the writer
                                // emits for a null reference property. It produces no object and
                                // leaves objectStack[level] unchanged. The same guard appears in
                                // most cases below.
                                if (length > HeaderSize)
                                {
                                    // Fields are read in the same order the writer emits the
                                    // type's basic properties. Changing the property order of
                                    // ShiftTimeSync1Class, or its Order attribute values, changes
                                    // the layout.
                                    var shiftTimeSync1Class = new ESIParser.ShiftTimeSync1Class()
                                    {
                                        Factor = reader.ReadInt32(),
                                        Input = reader.ReadBoolean(),
                                        InputDelayTime = reader.ReadInt32(),
                                        OutputDelayTime = reader.ReadInt32(),
                                        ShiftTimeSync1 = reader.ReadInt32(),
                                    };
                                    ((ESIParser.OpMode)basePointer).ShiftTimeSync1 = shiftTimeSync1Class;
                                    // Storing the new object at its level lets child records at
                                    // level + 1 find it as their parent.
                                    objectStack[level] = shiftTimeSync1Class;
                                }
                                break;
                            // curPointer is the OpMode just read at this level. When the root is
                            // at level 0, an OpMode under a device's DC element sits at level 6,
                            // with its Sm items at 7.
                            case DataType.dataOpModeSmArray:
                                // Array records carry no payload. They only install an empty
                                // collection on the owner, and the item records that follow at
                                // level + 1 are added to it. The item cases cast the parent and
                                // call Add, so the array record must come before its items.
                                ObservableCollection<ESIParser.OpModeSm> lpOpModeSmListAll = new ObservableCollection<ESIParser.OpModeSm>();
                                ((ESIParser.OpMode)curPointer).Sm = lpOpModeSmListAll;
                                break;

                            // The parent is the OpMode whose Sm list the array record installed.
                            // The 8-byte payload gives a record length of 16.
                            case DataType.dataOpModeSm:
                                // Reads the Int32 No followed by the Int32 SyncType.
                                if (length > HeaderSize)
                                {
                                    var opModeSm = new ESIParser.OpModeSm()
                                    {
                                        No = reader.ReadInt32(),
                                        SyncType = reader.ReadInt32(),
                                    };
                                    ((ESIParser.OpMode)basePointer).Sm.Add(opModeSm);
                                    // Stored so that the cycle time, PDO and shift time records at
                                    // the next level attach to this Sm.
                                    objectStack[level] = opModeSm;
                                }
                                break;
                            // The parent is an OpModeSm one level up. The payload is Factor then
                            // CycleTime, two Int32 values, so the record length is 16.
                            case DataType.dataOpModeSmCycleTime:
                                if (length > HeaderSize)
                                {
                                    var opModeSmCycleTime = new ESIParser.OpModeSmCycleTime()
                                    {
                                        Factor = reader.ReadInt32(),
                                        CycleTime = reader.ReadInt32(),
                                    };
                                    ((ESIParser.OpModeSm)basePointer).CycleTime = opModeSmCycleTime;
                                    objectStack[level] = opModeSmCycleTime;
                                }
                                break;
                            // The payload is a single UInt32, 4 bytes, giving a record length of
                            // 12. The parent is the OpModeSm.
                            case DataType.dataOpModeSmPdo:
                                if (length > HeaderSize)
                                {
                                    var opModeSmPdo = new ESIParser.OpModeSmPdo()
                                    {
                                        Pdo = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.OpModeSm)basePointer).Pdo = opModeSmPdo;
                                    objectStack[level] = opModeSmPdo;
                                }
                                break;
                            // Payload is MinAfterSync then ShiftTime, two Int32 values. The result
                            // replaces the parent OpModeSm's ShiftTime.
                            case DataType.dataOpModeSmShiftTime:
                                if (length > HeaderSize)
                                {
                                    var opModeSmShiftTime = new ESIParser.OpModeSmShiftTime()
                                    {
                                        MinAfterSync = reader.ReadInt32(),
                                        ShiftTime = reader.ReadInt32(),
                                    };
                                    ((ESIParser.OpModeSm)basePointer).ShiftTime = opModeSmShiftTime;
                                    objectStack[level] = opModeSmShiftTime;
                                }
                                break;

                            // The parent is the device one level up, cast to DeviceType. Example
                            // with a 2-byte BootStrap, ByteSize 0 and empty ConfigData and Data:
                            // 4+2 for BootStrap, 4 for ByteSize, 4 and 4 for the empty blocks,
                            // giving 18 payload bytes and length 26.
                            case DataType.dataEepromType:
                                // Three length-prefixed byte blocks, BootStrap, ConfigData and
                                // Data, separated by the Int32 ByteSize. The order matters because
                                // each length prefix is read from wherever the previous field
                                // ended.
                                if (length > HeaderSize)
                                {
                                    // Created before its fields because each byte block needs its
                                    // own statements.
                                    var eepromType = new ESIParser.EepromType() { };
                                    {
                                        // Zero or a negative count both give an empty collection,
                                        // so a null collection written as a count of 0 reads back
                                        // as empty, not null.
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            // The block is clipped to the bytes left in the
                                            // stream. If the count is larger, the collection is
                                            // shorter and later fields read past the end, which
                                            // throws EndOfStreamException.
                                            var bootStrapBytes = ReadByteBlock(reader, byteLength);
                                            eepromType.BootStrap = new ObservableCollection<byte>(bootStrapBytes);
                                        }
                                        else
                                        {
                                            eepromType.BootStrap = new ObservableCollection<byte>();
                                        }
                                    }
                                    // ByteSize is a plain Int32 that sits between the BootStrap
                                    // and ConfigData blocks.
                                    eepromType.ByteSize = reader.ReadInt32();
                                    {
                                        // Same pattern as BootStrap: a count of 0 or less leaves
                                        // ConfigData as an empty collection.
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var configDataBytes = ReadByteBlock(reader, byteLength);
                                            eepromType.ConfigData = new ObservableCollection<byte>(configDataBytes);
                                        }
                                        else
                                        {
                                            eepromType.ConfigData = new ObservableCollection<byte>();
                                        }
                                    }
                                    {
                                        // The Data block comes last in the payload. The seek after
                                        // the switch moves to the next record whether or not every
                                        // payload byte was consumed.
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var dataBytes = ReadByteBlock(reader, byteLength);
                                            eepromType.Data = new ObservableCollection<byte>(dataBytes);
                                        }
                                        else
                                        {
                                            eepromType.Data = new ObservableCollection<byte>();
                                        }
                                    }
                                    ((ESIParser.DeviceType)basePointer).Eeprom = eepromType;
                                    // Stored so that category items and a VendorSpecific record at
                                    // the next level find this EEPROM as their parent.
                                    objectStack[level] = eepromType;
                                }
                                break;

                            // The owner is the EepromType at this level. This record must come
                            // before its category items at level + 1, which Add to this list.
                            case DataType.dataEepromTypeCategoryArray:
                                ObservableCollection<ESIParser.EepromTypeCategory> categories = new ObservableCollection<ESIParser.EepromTypeCategory>();
                                ((ESIParser.EepromType)curPointer).Category = categories;
                                break;

                            // Layout is Int32 CatNo, byte block, string, Int32 DataUDINT, Int32
                            // DataUINT. Example with 3 data bytes and an empty string: 4 + (4+3) +
                            // 4 + 4 + 4 = 23 payload bytes, length 31.
                            case DataType.dataEepromTypeCategory:
                                if (length > HeaderSize)
                                {
                                    var eepromTypeCategory = new ESIParser.EepromTypeCategory();
                                    eepromTypeCategory.CatNo = reader.ReadInt32();
                                    {
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var dataBytes = ReadByteBlock(reader, byteLength);
                                            eepromTypeCategory.Data = new ObservableCollection<byte>(dataBytes);
                                        }
                                        else
                                        {
                                            eepromTypeCategory.Data = new ObservableCollection<byte>();
                                        }
                                    }
                                    // Strings are an Int32 character count followed by the
                                    // characters, read through ReadLongString.
                                    eepromTypeCategory.DataString = ReadLongString(reader);
                                    eepromTypeCategory.DataUDINT = reader.ReadInt32();
                                    eepromTypeCategory.DataUINT = reader.ReadInt32();

                                    ((ESIParser.EepromType)basePointer).Category.Add(eepromTypeCategory);
                                    objectStack[level] = eepromTypeCategory;
                                }
                                break;

                            // The payload is a single string. The runtime type checks below pick
                            // the parent property and are tested in order, so the first matching
                            // type wins.
                            case DataType.dataVendorSpecificType:
                                if (length > HeaderSize)
                                {
                                    var vendorSpecificType = new ESIParser.VendorSpecificType()
                                    {
                                        VendorSpecific = ReadLongString(reader),
                                    };
                                    // VendorSpecific can hang under many parent types. The
                                    // parent's runtime type picks the target property. For a
                                    // parent that is none of these, the object is built and stored
                                    // on the stack but attached nowhere.
                                    if (basePointer is ESIParser.KSDeviceType)
                                    {
                                        ((ESIParser.DeviceType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.DeviceTypeESC)
                                    {
                                        ((ESIParser.DeviceTypeESC)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.DeviceTypeMailbox)
                                    {
                                        ((ESIParser.DeviceTypeMailbox)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.DeviceTypeProfileType)
                                    {
                                        ((ESIParser.DeviceTypeProfileType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.EepromType)
                                    {
                                        ((ESIParser.EepromType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.GroupType)
                                    {
                                        ((ESIParser.GroupType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.InfoType)
                                    {
                                        ((ESIParser.InfoType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.ModuleType)
                                    {
                                        ((ESIParser.ModuleType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.KSModuleType)
                                    {
                                        ((ESIParser.KSModuleType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    else if (basePointer is ESIParser.ProfileType)
                                    {
                                        ((ESIParser.ProfileType)basePointer).VendorSpecific = vendorSpecificType;
                                    }
                                    // Stored even when it was not attached, so deeper records
                                    // still have a parent.
                                    objectStack[level] = vendorSpecificType;
                                }
                                break;

                            // The parent is cast to DeviceType. Four UInt32 values make a 16-byte
                            // payload, so the record length is 24.
                            case DataType.dataDeviceTypeESC:
                                if (length > HeaderSize)
                                {
                                    // Four UInt32 register values are read in declaration order.
                                    var deviceTypeESC = new ESIParser.DeviceTypeESC()
                                    {
                                        Reg0108 = reader.ReadUInt32(),
                                        Reg0400 = reader.ReadUInt32(),
                                        Reg0410 = reader.ReadUInt32(),
                                        Reg0420 = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.DeviceType)basePointer).ESC = deviceTypeESC;
                                    objectStack[level] = deviceTypeESC;
                                }
                                break;

                            // The owner is the device at this level. Its Fmmu items follow at
                            // level + 1 and Add to this list.
                            case DataType.dataDeviceTypeFmmuArray:
                                ObservableCollection<ESIParser.DeviceTypeFmmu> listFmmu = new ObservableCollection<ESIParser.DeviceTypeFmmu>();
                                ((ESIParser.DeviceType)curPointer).Fmmu = listFmmu;
                                break;

                            // Example: OpOnly, Sm, Su and an empty Fmmu string make 1 + 4 + 4 + 4
                            // = 13 payload bytes, length 21.
                            case DataType.dataDeviceTypeFmmu:
                                if (length > HeaderSize)
                                {
                                    // The Boolean takes one byte, followed by two Int32 values and
                                    // a string.
                                    var deviceTypeFmmu = new ESIParser.DeviceTypeFmmu()
                                    {
                                        OpOnly = reader.ReadBoolean(),
                                        Sm = reader.ReadInt32(),
                                        Su = reader.ReadInt32(),
                                        Fmmu = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Fmmu.Add(deviceTypeFmmu);
                                    objectStack[level] = deviceTypeFmmu;
                                }
                                break;

                            // Layout is UInt32, string, UInt32, string. The parent device receives
                            // the result as HideType, replacing any earlier one.
                            case DataType.dataDeviceTypeHideType:
                                if (length > HeaderSize)
                                {
                                    var deviceTypeHideType = new ESIParser.DeviceTypeHideType()
                                    {
                                        ProductCode = reader.ReadUInt32(),
                                        ProductRevision = ReadLongString(reader),
                                        RevisionNo = reader.ReadUInt32(),
                                        Type = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).HideType = deviceTypeHideType;
                                    objectStack[level] = deviceTypeHideType;
                                }
                                break;

                            // The parent is the device. The stored InfoType is the parent of the
                            // DeviceFeature, Electrical, EtherCATController, Mailbox, StateMachine
                            // and VendorSpecific records at the next level. It also owns the
                            // ExecutionUnit and Port array records written at its own level.
                            case DataType.dataInfoType:
                                if (length > HeaderSize)
                                {
                                    // The Boolean IdentificationReg134 is one byte and sits
                                    // between a UInt32 and a string.
                                    var infoType = new ESIParser.InfoType()
                                    {
                                        IdentificationAdo = reader.ReadUInt32(),
                                        IdentificationReg134 = reader.ReadBoolean(),
                                        StationAliasSupported = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Info = infoType;
                                    objectStack[level] = infoType;
                                }
                                break;

                            // Three strings. Each DeviceFeature record replaces the InfoType's
                            // single DeviceFeature, so with several such records only the last is
                            // kept.
                            case DataType.dataDeviceFeature:
                                if (length > HeaderSize)
                                {
                                    var deviceFeature = new ESIParser.DeviceFeature()
                                    {
                                        Description = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                        Value = ReadLongString(reader),
                                    };
                                    ((ESIParser.InfoType)basePointer).DeviceFeature = deviceFeature;
                                    objectStack[level] = deviceFeature;
                                }
                                break;

                            // The parent is the DeviceFeature one level up. BitMask, Length and
                            // StartAddress make 12 payload bytes, length 20.
                            case DataType.dataDeviceFeatureRegister:
                                if (length > HeaderSize)
                                {
                                    var deviceFeatureRegister = new ESIParser.DeviceFeatureRegister()
                                    {
                                        BitMask = reader.ReadUInt32(),
                                        Length = reader.ReadInt32(),
                                        StartAddress = reader.ReadInt32(),
                                    };
                                    ((ESIParser.DeviceFeature)basePointer).Register = deviceFeatureRegister;
                                    objectStack[level] = deviceFeatureRegister;
                                }
                                break;

                            // The payload is one Int32, so the record length is 12. The parent is
                            // the InfoType.
                            case DataType.dataElectrical:
                                if (length > HeaderSize)
                                {
                                    var electrical = new ESIParser.Electrical()
                                    {
                                        EBusCurrent = reader.ReadInt32(),
                                    };
                                    ((ESIParser.InfoType)basePointer).Electrical = electrical;
                                    objectStack[level] = electrical;
                                }
                                break;

                            // Three Int32 values make 12 payload bytes, length 20. The parent is
                            // the InfoType.
                            case DataType.dataEtherCATController:
                                if (length > HeaderSize)
                                {
                                    var etherCATController = new ESIParser.EtherCATController()
                                    {
                                        DpramSize = reader.ReadInt32(),
                                        FmmuCount = reader.ReadInt32(),
                                        SmCount = reader.ReadInt32(),
                                    };
                                    ((ESIParser.InfoType)basePointer).EtherCATController = etherCATController;
                                    objectStack[level] = etherCATController;
                                }
                                break;

                            // The owner is the InfoType at this level.
                            case DataType.dataExecutionUnitArray:
                                ObservableCollection<ESIParser.ExecutionUnit> listExecutionUnit = new ObservableCollection<ESIParser.ExecutionUnit>();
                                ((ESIParser.InfoType)curPointer).ExecutionUnit = listExecutionUnit;
                                break;

                            // Example: RxDelay 1, TxDelay 2 and an empty Type string give 4 + 4 +
                            // 4 = 12 payload bytes, length 20.
                            case DataType.dataExecutionUnit:
                                if (length > HeaderSize)
                                {
                                    var executionUnit = new ESIParser.ExecutionUnit()
                                    {
                                        RxDelay = reader.ReadInt32(),
                                        TxDelay = reader.ReadInt32(),
                                        Type = ReadLongString(reader),
                                    };
                                    ((ESIParser.InfoType)basePointer).ExecutionUnit.Add(executionUnit);
                                    objectStack[level] = executionUnit;
                                }
                                break;

                            case DataType.dataInfoTypeMailbox:
                                // No length guard: the Mailbox object is created and attached even
                                // for an empty record. That way the Timeout child at the next
                                // level always has a parent to cast.
                                ESIParser.InfoTypeMailbox mailbox = new ESIParser.InfoTypeMailbox();
                                ((ESIParser.InfoType)basePointer).Mailbox = mailbox;
                                objectStack[level] = mailbox;
                                break;

                            // The parent is the InfoTypeMailbox that the preceding Mailbox record
                            // created, so this finds a parent even when that record was empty.
                            // Payload is two Int32 values.
                            case DataType.dataInfoTypeMailboxTimeout:
                                if (length > HeaderSize)
                                {
                                    var infoTypeMailboxTimeout = new ESIParser.InfoTypeMailboxTimeout()
                                    {
                                        RequestTimeout = reader.ReadInt32(),
                                        ResponseTimeout = reader.ReadInt32(),
                                    };
                                    ((ESIParser.InfoTypeMailbox)basePointer).Timeout = infoTypeMailboxTimeout;
                                    objectStack[level] = infoTypeMailboxTimeout;
                                }
                                break;

                            // The owner is the InfoType at this level. Port items at level + 1 Add
                            // to this list.
                            case DataType.dataPortArray:
                                ObservableCollection<ESIParser.Port> ports = new ObservableCollection<ESIParser.Port>();
                                ((ESIParser.InfoType)curPointer).Port = ports;
                                break;

                            // Layout is string, string, three Int32, string. With all strings
                            // empty that is 4 + 4 + 12 + 4 = 24 payload bytes, length 32.
                            case DataType.dataPort:
                                if (length > HeaderSize)
                                {
                                    var port = new ESIParser.Port()
                                    {
                                        Connector = ReadLongString(reader),
                                        Label = ReadLongString(reader),
                                        PhysicalPhyAddr = reader.ReadInt32(),
                                        RxDelay = reader.ReadInt32(),
                                        TxDelay = reader.ReadInt32(),
                                        Type = ReadLongString(reader),
                                    };
                                    ((ESIParser.InfoType)basePointer).Port.Add(port);
                                    objectStack[level] = port;
                                }
                                break;

                            case DataType.dataInfoTypeStateMachine:
                                // Same as Mailbox: always created, so Behavior and Timeout records
                                // below it have a target.
                                ESIParser.InfoTypeStateMachine stateMachine = new ESIParser.InfoTypeStateMachine();
                                ((ESIParser.InfoType)basePointer).StateMachine = stateMachine;
                                objectStack[level] = stateMachine;
                                break;

                            case DataType.dataInfoTypeStateMachineBehavior:
                                if (length > HeaderSize)
                                {
                                    // Four one-byte Booleans in a fixed order.
                                    var infoTypeStateMachineBehavior = new ESIParser.InfoTypeStateMachineBehavior()
                                    {
                                        StartToInit = reader.ReadBoolean(),
                                        StartToPreop = reader.ReadBoolean(),
                                        StartToSafeop = reader.ReadBoolean(),
                                        StartToSafeopNoSync = reader.ReadBoolean(),
                                    };
                                    ((ESIParser.InfoTypeStateMachine)basePointer).Behavior = infoTypeStateMachineBehavior;
                                    objectStack[level] = infoTypeStateMachineBehavior;
                                }
                                break;

                            // The parent is the InfoTypeStateMachine one level up. Four Int32
                            // values make 16 payload bytes, length 24.
                            case DataType.dataStateMachineTimeout:
                                if (length > HeaderSize)
                                {
                                    var stateMachineTimeout = new ESIParser.StateMachineTimeout()
                                    {
                                        BackToInitTimeout = reader.ReadInt32(),
                                        BackToSafeopTimeout = reader.ReadInt32(),
                                        PreopTimeout = reader.ReadInt32(),
                                        SafeopOpTimout = reader.ReadInt32(),
                                    };
                                    ((ESIParser.InfoTypeStateMachine)basePointer).Timeout = stateMachineTimeout;
                                    objectStack[level] = stateMachineTimeout;
                                }
                                break;

                            // The payload is one Boolean, 1 byte, so the record length is 9. The
                            // stored mailbox is the parent of the AoE, CoE, EoE, FoE, SoE, VoE and
                            // VendorSpecific records at the next level.
                            case DataType.dataDeviceTypeMailbox:
                                if (length > HeaderSize)
                                {
                                    var deviceTypeMailbox = new ESIParser.DeviceTypeMailbox()
                                    {
                                        DataLinkLayer = reader.ReadBoolean(),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Mailbox = deviceTypeMailbox;
                                    objectStack[level] = deviceTypeMailbox;
                                }
                                break;

                            // Three one-byte Booleans give length 11. The parent is the device's
                            // DeviceTypeMailbox.
                            case DataType.dataAoE:
                                if (length > HeaderSize)
                                {
                                    var aoe = new ESIParser.AoE()
                                    {
                                        AdsRouter = reader.ReadBoolean(),
                                        GenerateOwnNetId = reader.ReadBoolean(),
                                        InitializeOwnNetId = reader.ReadBoolean(),
                                    };
                                    ((ESIParser.DeviceTypeMailbox)basePointer).AoE = aoe;
                                    objectStack[level] = aoe;
                                }
                                break;

                            // The owner is the AoE at this level.
                            case DataType.dataAoEInitCmdArray:
                                ObservableCollection<ESIParser.AoEInitCmd> aoEInitCmds = new ObservableCollection<ESIParser.AoEInitCmd>();
                                ((ESIParser.AoE)curPointer).InitCmd = aoEInitCmds;
                                break;

                            // Layout is string, byte block, string. With empty strings and 2 data
                            // bytes that is 4 + (4+2) + 4 = 14 payload bytes.
                            case DataType.dataAoEInitCmd:
                                if (length > HeaderSize)
                                {
                                    var aoEInitCmd = new ESIParser.AoEInitCmd();
                                    aoEInitCmd.Comment = ReadLongString(reader);
                                    {
                                        // The Data block sits between two strings. Its Int32
                                        // length prefix has to be read before the Transition
                                        // string can be located.
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var defaultDataBytes = ReadByteBlock(reader, byteLength);
                                            aoEInitCmd.Data = new ObservableCollection<byte>(defaultDataBytes);
                                        }
                                        else
                                        {
                                            aoEInitCmd.Data = new ObservableCollection<byte>();
                                        }
                                    }
                                    aoEInitCmd.Transition = ReadLongString(reader);
                                    ((ESIParser.AoE)basePointer).InitCmd.Add(aoEInitCmd);
                                    objectStack[level] = aoEInitCmd;
                                }
                                break;

                            // Example with an empty EdsFile: two Booleans, one Int32, the 4-byte
                            // string prefix and five Booleans give 2 + 4 + 4 + 5 = 15 payload
                            // bytes, length 23. The parent is the device mailbox.
                            case DataType.dataCoE:
                                if (length > HeaderSize)
                                {
                                    var coE = new ESIParser.CoE()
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
                                    ((ESIParser.DeviceTypeMailbox)basePointer).CoE = coE;
                                    objectStack[level] = coE;
                                }
                                break;

                            // The owner is the CoE at this level. Its InitCmd list holds
                            // KSCoEInitCommand items, which follow at level + 1.
                            case DataType.dataKSCoEInitCmdArray:
                                ObservableCollection<ESIParser.KSCoEInitCommand> listKSCoEInitCommand = new ObservableCollection<ESIParser.KSCoEInitCommand>();
                                ((ESIParser.CoE)curPointer).InitCmd = listKSCoEInitCommand;
                                break;

                            case DataType.dataKSCoEInitCmd:
                                if (length > HeaderSize)
                                {
                                    // Layout: Int32, three one-byte Booleans, string, two UInt32
                                    // values, string. It matches the property order the writer
                                    // uses for KSCoEInitCommand.
                                    var ksCoEInitCommand = new ESIParser.KSCoEInitCommand()
                                    {
                                        AccessMode = reader.ReadInt32(),
                                        CompleteAccess = reader.ReadBoolean(),
                                        Fixed = reader.ReadBoolean(),
                                        OverwrittenByModule = reader.ReadBoolean(),
                                        Comment = ReadLongString(reader),
                                        Index = reader.ReadUInt32(),
                                        SubIndex = reader.ReadUInt32(),
                                        Transition = ReadLongString(reader),
                                    };
                                    ((ESIParser.CoE)basePointer).InitCmd.Add(ksCoEInitCommand);
                                    objectStack[level] = ksCoEInitCommand;
                                }
                                break;

                            // Layout is Boolean then byte block. Example with 2 data bytes: 1 + 4
                            // + 2 = 7 payload bytes, length 15.
                            case DataType.dataCoEInitCmdData:
                                if (length > HeaderSize)
                                {
                                    var coEInitCmdData = new ESIParser.CoEInitCmdData();
                                    coEInitCmdData.AdaptAutomatically = reader.ReadBoolean();
                                    {
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var defaultDataBytes = ReadByteBlock(reader, byteLength);
                                            coEInitCmdData.Data = new ObservableCollection<byte>(defaultDataBytes);
                                        }
                                        else
                                        {
                                            coEInitCmdData.Data = new ObservableCollection<byte>();
                                        }
                                    }
                                    // The Data block can belong to a device-level KSCoEInitCommand
                                    // or to a module-level init command. Any other parent leaves
                                    // it unattached.
                                    if (basePointer is ESIParser.KSCoEInitCommand)
                                    {
                                        ((ESIParser.KSCoEInitCommand)basePointer).Data = coEInitCmdData;
                                    }
                                    else if (basePointer is ESIParser.ModuleMailboxCoEInitCmd)
                                    {
                                        ((ESIParser.ModuleMailboxCoEInitCmd)basePointer).Data = coEInitCmdData;
                                    }
                                    objectStack[level] = coEInitCmdData;
                                }
                                break;

                            case DataType.dataCoEObjectArray:
                                ObservableCollection<ESIParser.CoEObject> listCoEObject = new ObservableCollection<ESIParser.CoEObject>();
                                // Only a CoE owner receives the collection. For any other owner
                                // the array record has no effect, and later CoEObject items would
                                // fail on the cast.
                                if (curPointer is ESIParser.CoE)
                                {
                                    ((ESIParser.CoE)curPointer).Object = listCoEObject;
                                }

                                break;

                            // The parent is the CoE whose Object list was installed at the level
                            // above. Layout is string, byte block, Int32 Index, Int32 SubIndex.
                            case DataType.dataCoEObject:
                                if (length > HeaderSize)
                                {
                                    var coEObject = new ESIParser.CoEObject();
                                    coEObject.Comment = ReadLongString(reader);
                                    {
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var defaultDataBytes = ReadByteBlock(reader, byteLength);
                                            coEObject.Data = new ObservableCollection<byte>(defaultDataBytes);
                                        }
                                        else
                                        {
                                            coEObject.Data = new ObservableCollection<byte>();
                                        }
                                    }
                                    coEObject.Index = reader.ReadInt32();
                                    coEObject.SubIndex = reader.ReadInt32();
                                    ((ESIParser.CoE)basePointer).Object.Add(coEObject);
                                    objectStack[level] = coEObject;
                                }
                                break;

                            // Three one-byte Booleans, length 11. The parent is the device
                            // mailbox, and the stored EoE owns the InitCmd array at its own level.
                            case DataType.dataEoE:
                                if (length > HeaderSize)
                                {
                                    var eoE = new ESIParser.EoE()
                                    {
                                        IP = reader.ReadBoolean(),
                                        MAC = reader.ReadBoolean(),
                                        TimeStamp = reader.ReadBoolean(),
                                    };
                                    ((ESIParser.DeviceTypeMailbox)basePointer).EoE = eoE;
                                    objectStack[level] = eoE;
                                }
                                break;

                            // The owner is the EoE at this level.
                            case DataType.dataEoEInitCmdArray:
                                ObservableCollection<ESIParser.EoEInitCmd> eoEInitCmds = new ObservableCollection<ESIParser.EoEInitCmd>();
                                ((ESIParser.EoE)curPointer).InitCmd = eoEInitCmds;
                                break;

                            // Layout is string, byte block, string, then Int32 Type. The Int32
                            // after Transition is what sets these records apart from AoE commands,
                            // which end with the string.
                            case DataType.dataEoEInitCmd:
                                if (length > HeaderSize)
                                {
                                    var eoEInitCmd = new ESIParser.EoEInitCmd();
                                    eoEInitCmd.Comment = ReadLongString(reader);
                                    {
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var defaultDataBytes = ReadByteBlock(reader, byteLength);
                                            eoEInitCmd.Data = new ObservableCollection<byte>(defaultDataBytes);
                                        }
                                        else
                                        {
                                            eoEInitCmd.Data = new ObservableCollection<byte>();
                                        }
                                    }
                                    eoEInitCmd.Transition = ReadLongString(reader);
                                    eoEInitCmd.Type = reader.ReadInt32();
                                    ((ESIParser.EoE)basePointer).InitCmd.Add(eoEInitCmd);
                                    objectStack[level] = eoEInitCmd;
                                }
                                break;

                            // The payload is one string, and the parent is the device mailbox.
                            case DataType.dataFoE:
                                if (length > HeaderSize)
                                {
                                    var foE = new ESIParser.FoE()
                                    {
                                        FoEData = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceTypeMailbox)basePointer).FoE = foE;
                                    objectStack[level] = foE;
                                }
                                break;

                            case DataType.dataStringArray:
                                ObservableCollection<string> strings = new ObservableCollection<string>();
                                // Both SoE and DeviceTypeProfileType use string lists. The owner's
                                // type decides which property gets the list.
                                if (curPointer is ESIParser.SoE)
                                {
                                    ((ESIParser.SoE)curPointer).DiagFile = strings;
                                }
                                else if (curPointer is ESIParser.DeviceTypeProfileType)
                                {
                                    ((ESIParser.DeviceTypeProfileType)curPointer).DictionaryFile = strings;
                                }
                                break;

                            // Int32 then Boolean make 5 payload bytes, length 13. The stored SoE
                            // owns the DiagFile and InitCmd arrays at its own level and is the
                            // parent of a DiagnosticsType and string items at the next.
                            case DataType.dataSoE:
                                if (length > HeaderSize)
                                {
                                    var soE = new ESIParser.SoE()
                                    {
                                        ChannelCount = reader.ReadInt32(),
                                        DriveFollowsBit3Support = reader.ReadBoolean(),
                                    };
                                    ((ESIParser.DeviceTypeMailbox)basePointer).SoE = soE;
                                    objectStack[level] = soE;
                                }
                                break;

                            case DataType.dataEnumInfoTypeArray:
                                ObservableCollection<ESIParser.EnumInfoType> enumInfoTypes = new ObservableCollection<ESIParser.EnumInfoType>();
                                // DiagnosticsType holds three enum lists that share one record
                                // type. They are filled in the order DiagReaction, DiagReset,
                                // DiagType, taking the first one still null. So the arrays must
                                // arrive in that property order, and a fresh DiagnosticsType must
                                // start with all three null.
                                if (curPointer is ESIParser.DiagnosticsType)
                                {
                                    if (((ESIParser.DiagnosticsType)curPointer).DiagReaction == null)
                                    {
                                        ((ESIParser.DiagnosticsType)curPointer).DiagReaction = enumInfoTypes;
                                    }
                                    else if (((ESIParser.DiagnosticsType)curPointer).DiagReset == null)
                                    {
                                        ((ESIParser.DiagnosticsType)curPointer).DiagReset = enumInfoTypes;
                                    }
                                    else if (((ESIParser.DiagnosticsType)curPointer).DiagType == null)
                                    {
                                        ((ESIParser.DiagnosticsType)curPointer).DiagType = enumInfoTypes;
                                    }
                                }
                                else if (curPointer is ESIParser.DataTypeType)
                                {
                                    ((ESIParser.DataTypeType)curPointer).EnumInfo = enumInfoTypes;
                                }
                                break;

                            case DataType.dataDiagnosticsType:
                                // Created even for an empty record, so the enum arrays and
                                // DiagMessage records below it have a parent.
                                var diagnosticsType = new ESIParser.DiagnosticsType();
                                // For a ProfileType parent the object is appended to DiagMessages,
                                // so that list must already have been installed by a
                                // DiagnosticsType array record on the profile.
                                if (basePointer is ESIParser.SoE)
                                {
                                    ((ESIParser.SoE)basePointer).DiagMessages = diagnosticsType;
                                }
                                else if (basePointer is ESIParser.DeviceTypeProfileType)
                                {
                                    ((ESIParser.DeviceTypeProfileType)basePointer).DiagMessages = diagnosticsType;
                                }
                                else if (basePointer is ESIParser.ProfileType)
                                {
                                    ((ESIParser.ProfileType)basePointer).DiagMessages.Add(diagnosticsType);
                                }
                                objectStack[level] = diagnosticsType;
                                break;

                            // Four strings then a UInt32 TextId. With empty strings that is 16 + 4
                            // = 20 payload bytes. The parent DiagnosticsType holds a single
                            // DiagMessage, so each such record replaces the previous one.
                            case DataType.dataDiagMessage:
                                if (length > HeaderSize)
                                {
                                    var diagMessage = new ESIParser.DiagMessage()
                                    {
                                        Description = ReadLongString(reader),
                                        Hint = ReadLongString(reader),
                                        Info = ReadLongString(reader),
                                        MessageText = ReadLongString(reader),
                                        TextId = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.DiagnosticsType)basePointer).DiagMessage = diagMessage;
                                    objectStack[level] = diagMessage;
                                }
                                break;

                            // The owner is the DiagMessage at this level.
                            case DataType.dataCauseRemedyArray:
                                ObservableCollection<ESIParser.CauseRemedy> listCauseRemedy = new ObservableCollection<ESIParser.CauseRemedy>();
                                ((ESIParser.DiagMessage)curPointer).CauseRemedy = listCauseRemedy;
                                break;

                            // Three strings, Idx first. Items Add to the DiagMessage's CauseRemedy
                            // list, which the array record installed.
                            case DataType.dataCauseRemedy:
                                if (length > HeaderSize)
                                {
                                    var causeRemedy = new ESIParser.CauseRemedy()
                                    {
                                        Idx = ReadLongString(reader),
                                        Cause = ReadLongString(reader),
                                        Remedy = ReadLongString(reader),
                                    };
                                    ((ESIParser.DiagMessage)basePointer).CauseRemedy.Add(causeRemedy);
                                    objectStack[level] = causeRemedy;
                                }
                                break;

                            // A string then three Int32 values. With an empty DiagClass that is 16
                            // payload bytes. The parent is the DiagMessage.
                            case DataType.dataDiagMessageFlags:
                                if (length > HeaderSize)
                                {
                                    var diagMessageFlags = new ESIParser.DiagMessageFlags()
                                    {
                                        DiagClass = ReadLongString(reader),
                                        DiagReaction = reader.ReadInt32(),
                                        DiagReset = reader.ReadInt32(),
                                        DiagType = reader.ReadInt32(),
                                    };
                                    ((ESIParser.DiagMessage)basePointer).Flags = diagMessageFlags;
                                    objectStack[level] = diagMessageFlags;
                                }
                                break;

                            case DataType.dataEnumInfoType:
                                if (length > HeaderSize)
                                {
                                    var enumInfoType = new ESIParser.EnumInfoType()
                                    {
                                        Comment = ReadLongString(reader),
                                        Enum = reader.ReadInt32(),
                                        Text = ReadLongString(reader),
                                    };
                                    // Enum items under a DiagnosticsType are added to the
                                    // list whose array record was installed last.
                                    if (basePointer is ESIParser.DiagnosticsType)
                                    {
                                        // At least one of the three lists must be installed before
                                        // an item arrives. The chain is evaluated for every item,
                                        // so items follow whichever array record came last.
                                        var diagnostics = (ESIParser.DiagnosticsType)basePointer;
                                        (diagnostics.DiagType ?? diagnostics.DiagReset ?? diagnostics.DiagReaction).Add(enumInfoType);
                                    }
                                    else if (basePointer is ESIParser.DataTypeType)
                                    {
                                        ((ESIParser.DataTypeType)basePointer).EnumInfo.Add(enumInfoType);
                                    }
                                    objectStack[level] = enumInfoType;
                                }
                                break;

                            // The owner is the SoE at this level.
                            case DataType.dataSoEInitCmdArray:
                                ObservableCollection<ESIParser.SoEInitCmd> soeInitCmds = new ObservableCollection<ESIParser.SoEInitCmd>();
                                ((ESIParser.SoE)curPointer).InitCmd = soeInitCmds;
                                break;

                            // Layout is string, byte block, Int32 IDN, string. The parent is the
                            // SoE whose InitCmd list was installed.
                            case DataType.dataSoEInitCmd:
                                if (length > HeaderSize)
                                {
                                    var soEInitCmd = new ESIParser.SoEInitCmd();
                                    soEInitCmd.Comment = ReadLongString(reader);
                                    {
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var defaultDataBytes = ReadByteBlock(reader, byteLength);
                                            soEInitCmd.Data = new ObservableCollection<byte>(defaultDataBytes);
                                        }
                                        else
                                        {
                                            soEInitCmd.Data = new ObservableCollection<byte>();
                                        }
                                    }
                                    soEInitCmd.IDN = reader.ReadInt32();
                                    soEInitCmd.Transition = ReadLongString(reader);
                                    ((ESIParser.SoE)basePointer).InitCmd.Add(soEInitCmd);
                                }
                                break;

                            // The payload is one string, and the parent is the device mailbox.
                            case DataType.dataVoE:
                                if (length > HeaderSize)
                                {
                                    var voE = new ESIParser.VoE()
                                    {
                                        VoEData = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceTypeMailbox)basePointer).VoE = voE;
                                    objectStack[level] = voE;
                                }
                                break;

                            // The owner is the device at this level. Profile items at level + 1
                            // Add to this list.
                            case DataType.dataDeviceTypeProfileTypeArray:
                                ObservableCollection<ESIParser.DeviceTypeProfileType> profileTypes = new ObservableCollection<ESIParser.DeviceTypeProfileType>();
                                ((ESIParser.DeviceType)curPointer).Profile = profileTypes;
                                break;

                            case DataType.dataDeviceTypeProfileType:
                                if (length > HeaderSize)
                                {
                                    // Two Int32 values, a string, two Int32 values, then a string,
                                    // in the writer's property order.
                                    var deviceTypeProfileType = new ESIParser.DeviceTypeProfileType()
                                    {
                                        ProfileNo = reader.ReadInt32(),
                                        Channel = reader.ReadInt32(),
                                        Profile = ReadLongString(reader),
                                        AddInfo = reader.ReadInt32(),
                                        ChannelCount = reader.ReadInt32(),
                                        DiagFile = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Profile.Add(deviceTypeProfileType);
                                    objectStack[level] = deviceTypeProfileType;
                                }
                                break;

                            // The owner is the DeviceTypeProfileType at this level.
                            case DataType.dataChannelInfoArray:
                                ObservableCollection<ESIParser.ChannelInfo> channelInfos = new ObservableCollection<ESIParser.ChannelInfo>();
                                ((ESIParser.DeviceTypeProfileType)curPointer).ChannelInfo = channelInfos;
                                break;

                            // Layout is Boolean, two Int32, string, so an empty DisplayName gives
                            // 1 + 4 + 4 + 4 = 13 payload bytes.
                            case DataType.dataChannelInfo:
                                if (length > HeaderSize)
                                {
                                    var channelInfo = new ESIParser.ChannelInfo()
                                    {
                                        OverwrittenByModule = reader.ReadBoolean(),
                                        ProfileNo = reader.ReadInt32(),
                                        AddInfo = reader.ReadInt32(),
                                        DisplayName = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceTypeProfileType)basePointer).ChannelInfo.Add(channelInfo);
                                    objectStack[level] = channelInfo;
                                }
                                break;

                            case DataType.dataDictionaryType:
                                // Created for any record length. A parent that is neither profile
                                // type leaves it detached but still on the stack for its children.
                                var dictionaryType = new ESIParser.DictionaryType();
                                if (basePointer is ESIParser.DeviceTypeProfileType)
                                {
                                    ((ESIParser.DeviceTypeProfileType)basePointer).Dictionary = dictionaryType;
                                }
                                else if (basePointer is ESIParser.ProfileType)
                                {
                                    ((ESIParser.ProfileType)basePointer).Dictionary = dictionaryType;
                                }
                                objectStack[level] = dictionaryType;
                                break;

                            // Created without a length check, so the DataType array record below
                            // always finds its owner. The parent is the DictionaryType one level
                            // up.
                            case DataType.dataDictionaryTypeDataTypes:
                                var dictionaryTypeDataTypes = new ESIParser.DictionaryTypeDataTypes();
                                ((ESIParser.DictionaryType)basePointer).DataTypes = dictionaryTypeDataTypes;
                                objectStack[level] = dictionaryTypeDataTypes;
                                break;

                            // The owner is the DictionaryTypeDataTypes container at this level.
                            case DataType.dataDataTypeTypeArray:
                                ObservableCollection<ESIParser.DataTypeType> dataTypes = new ObservableCollection<ESIParser.DataTypeType>();
                                ((ESIParser.DictionaryTypeDataTypes)curPointer).DataType = dataTypes;
                                break;

                            // The parent is the DataTypes container. The stored DataTypeType is
                            // the parent of ArrayInfo, Properties and Xml records at the next
                            // level, and owns the EnumInfo and SubItem array records written at
                            // its own level.
                            case DataType.dataDataTypeType:
                                if (length > HeaderSize)
                                {
                                    var dataTypeType = new ESIParser.DataTypeType()
                                    {
                                        BaseType = ReadLongString(reader),
                                        BitSize = reader.ReadInt32(),
                                        Comment = ReadLongString(reader),
                                        Index = reader.ReadUInt32(),
                                        Name = ReadLongString(reader),
                                    };
                                    ((ESIParser.DictionaryTypeDataTypes)basePointer).DataType.Add(dataTypeType);
                                    objectStack[level] = dataTypeType;
                                }
                                break;

                            // Two Int32 values, Elements then LBound, give 8 payload bytes and
                            // length 16.
                            case DataType.dataArrayInfoType:
                                if (length > HeaderSize)
                                {
                                    var arrayInfoType = new ESIParser.ArrayInfoType()
                                    {
                                        Elements = reader.ReadInt32(),
                                        LBound = reader.ReadInt32(),
                                    };
                                    ((ESIParser.DataTypeType)basePointer).ArrayInfo = arrayInfoType;
                                    objectStack[level] = arrayInfoType;
                                }
                                break;

                            case DataType.dataProperties:
                                // Properties can belong to a data type or to an object. Always
                                // created so that its PropertyType array has an owner.
                                ESIParser.Properties properties = new ESIParser.Properties();
                                if (basePointer is ESIParser.DataTypeType)
                                {
                                    ((ESIParser.DataTypeType)basePointer).Properties = properties;
                                }
                                else if (basePointer is ESIParser.ObjectType)
                                {
                                    ((ESIParser.ObjectType)basePointer).Properties = properties;
                                }
                                objectStack[level] = properties;
                                break;

                            // The owner is the Properties object at this level.
                            case DataType.dataPropertyTypeArray:
                                ObservableCollection<ESIParser.PropertyType> propertyTypes = new ObservableCollection<ESIParser.PropertyType>();
                                ((ESIParser.Properties)curPointer).Property = propertyTypes;
                                break;

                            case DataType.dataPropertyType:
                                if (length > HeaderSize)
                                {
                                    var propertyType = new ESIParser.PropertyType()
                                    {
                                        Desc = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                        Value = ReadLongString(reader),
                                    };
                                    // A PropertyType under Properties is added to its list. Under
                                    // a SubItemType it replaces the single Property reference.
                                    if (basePointer is ESIParser.Properties)
                                    {
                                        ((ESIParser.Properties)basePointer).Property.Add(propertyType);
                                    }
                                    else if (basePointer is ESIParser.SubItemType)
                                    {
                                        ((ESIParser.SubItemType)basePointer).Property = propertyType;
                                    }
                                    objectStack[level] = propertyType;
                                }
                                break;

                            // The owner is the DataTypeType at this level.
                            case DataType.dataSubItemTypeArray:
                                ObservableCollection<ESIParser.SubItemType> subItemTypes = new ObservableCollection<ESIParser.SubItemType>();
                                ((ESIParser.DataTypeType)curPointer).SubItem = subItemTypes;
                                break;

                            // The parent is the DataTypeType whose SubItem list was installed at
                            // the level above.
                            case DataType.dataSubItemType:
                                if (length > HeaderSize)
                                {
                                    var dataSubItemType = new ESIParser.SubItemType() { };
                                    // Field order here is fixed by the writer, including the byte
                                    // block between Comment and DefaultString.
                                    dataSubItemType.BitOffs = reader.ReadInt32();
                                    dataSubItemType.BitSize = reader.ReadInt32();
                                    dataSubItemType.Comment = ReadLongString(reader);
                                    {
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var defaultDataBytes = ReadByteBlock(reader, byteLength);
                                            dataSubItemType.DefaultData = new ObservableCollection<byte>(defaultDataBytes);
                                        }
                                        else
                                        {
                                            dataSubItemType.DefaultData = new ObservableCollection<byte>();
                                        }
                                    }
                                    dataSubItemType.DefaultString = ReadLongString(reader);
                                    dataSubItemType.DefaultValue = reader.ReadUInt32();
                                    dataSubItemType.DisplayName = ReadLongString(reader);
                                    dataSubItemType.MaxValue = reader.ReadUInt32();
                                    dataSubItemType.MinValue = reader.ReadUInt32();
                                    dataSubItemType.Name = ReadLongString(reader);
                                    dataSubItemType.SubIdx = reader.ReadUInt32();
                                    dataSubItemType.Type = ReadLongString(reader);
                                    ((ESIParser.DataTypeType)basePointer).SubItem.Add(dataSubItemType);
                                    // Stored so that its Flags, PropertyType and Xml records at
                                    // the next level find it.
                                    objectStack[level] = dataSubItemType;
                                }
                                break;

                            // Layout is UInt32, Int32, three strings, Int32. With empty strings
                            // that is 4 + 4 + 12 + 4 = 24 payload bytes. The stored flags are the
                            // parent of an AccessType record.
                            case DataType.dataSubItemTypeFlags:
                                if (length > HeaderSize)
                                {
                                    var subItemTypeFlags = new ESIParser.SubItemTypeFlags()
                                    {
                                        Attribute = reader.ReadUInt32(),
                                        Backup = reader.ReadInt32(),
                                        Category = ReadLongString(reader),
                                        PdoMapping = ReadLongString(reader),
                                        SafetyMapping = ReadLongString(reader),
                                        Setting = reader.ReadInt32(),
                                    };
                                    ((ESIParser.SubItemType)basePointer).Flags = subItemTypeFlags;
                                    objectStack[level] = subItemTypeFlags;
                                }
                                break;

                            // Three strings. The flags object one level up, of either the sub-item
                            // or the object kind, receives it as Access.
                            case DataType.dataAccessType:
                                if (length > HeaderSize)
                                {
                                    var accessType = new ESIParser.AccessType()
                                    {
                                        ReadRestrictions = ReadLongString(reader),
                                        WriteRestrictions = ReadLongString(reader),
                                        Access = ReadLongString(reader),
                                    };
                                    if (basePointer is ESIParser.SubItemTypeFlags)
                                    {
                                        ((ESIParser.SubItemTypeFlags)basePointer).Access = accessType;
                                    }
                                    else if (basePointer is ESIParser.ObjectTypeFlags)
                                    {
                                        ((ESIParser.ObjectTypeFlags)basePointer).Access = accessType;
                                    }
                                    objectStack[level] = accessType;
                                }
                                break;

                            case DataType.dataXmlType:
                                if (length > HeaderSize)
                                {
                                    var xmlType = new ESIParser.XmlType()
                                    {
                                        Xml = ReadLongString(reader),
                                    };
                                    // Xml can hang off three parent kinds. The checks run in this
                                    // order, and the first match wins.
                                    if (basePointer is ESIParser.SubItemType)
                                    {
                                        ((ESIParser.SubItemType)basePointer).Xml = xmlType;
                                    }
                                    else if (basePointer is ESIParser.DataTypeType)
                                    {
                                        ((ESIParser.DataTypeType)basePointer).Xml = xmlType;
                                    }
                                    else if (basePointer is ESIParser.ObjectType)
                                    {
                                        ((ESIParser.ObjectType)basePointer).Xml = xmlType;
                                    }
                                    objectStack[level] = xmlType;
                                }
                                break;

                            // Created regardless of length, and the parent is the DictionaryType.
                            // The Object array record follows at this same level.
                            case DataType.dataDictionaryTypeObjects:
                                var dictionaryTypeObjects = new ESIParser.DictionaryTypeObjects();
                                ((ESIParser.DictionaryType)basePointer).Objects = dictionaryTypeObjects;
                                objectStack[level] = dictionaryTypeObjects;
                                break;

                            // The owner is the Objects container at this level.
                            case DataType.dataObjectTypeArray:
                                ObservableCollection<ESIParser.ObjectType> objectTypes = new ObservableCollection<ESIParser.ObjectType>();
                                ((ESIParser.DictionaryTypeObjects)curPointer).Object = objectTypes;
                                break;

                            // Int32 then three strings. The parent is the Objects container, and
                            // the stored object is the parent of its Flags, Index, Info,
                            // Properties and Xml records.
                            case DataType.dataObjectType:
                                if (length > HeaderSize)
                                {
                                    var objectType = new ESIParser.ObjectType()
                                    {
                                        BitSize = reader.ReadInt32(),
                                        Comment = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                        Type = ReadLongString(reader),
                                    };
                                    ((ESIParser.DictionaryTypeObjects)basePointer).Object.Add(objectType);
                                    objectStack[level] = objectType;
                                }
                                break;

                            // Example with all strings empty: Attribute 4, Backup 4, four string
                            // prefixes 16, Setting 4 and the Transition prefix 4 give 32 payload
                            // bytes, length 40.
                            case DataType.dataObjectTypeFlags:
                                if (length > HeaderSize)
                                {
                                    var objectTypeFlags = new ESIParser.ObjectTypeFlags()
                                    {
                                        Attribute = reader.ReadUInt32(),
                                        Backup = reader.ReadInt32(),
                                        Category = ReadLongString(reader),
                                        PdoMapping = ReadLongString(reader),
                                        SafetyMapping = ReadLongString(reader),
                                        SdoAccess = ReadLongString(reader),
                                        Setting = reader.ReadInt32(),
                                        Transition = ReadLongString(reader),
                                    };
                                    ((ESIParser.ObjectType)basePointer).Flags = objectTypeFlags;
                                    objectStack[level] = objectTypeFlags;
                                }
                                break;

                            // Three Booleans and a UInt32 make 7 payload bytes, length 15.
                            case DataType.dataObjectTypeIndex:
                                if (length > HeaderSize)
                                {
                                    var objectIndex = new ESIParser.ObjectTypeIndex()
                                    {
                                        DependOnSlot = reader.ReadBoolean(),
                                        DependOnSlotGroup = reader.ReadBoolean(),
                                        OverwrittenByModule = reader.ReadBoolean(),
                                        Index = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.ObjectType)basePointer).Index = objectIndex;
                                    objectStack[level] = objectIndex;
                                }
                                break;

                            case DataType.dataObjectInfoType:
                                if (length > HeaderSize)
                                {
                                    // Three byte blocks (Default, Max, Min), each followed by
                                    // fixed fields. Every block's length prefix has to be read
                                    // exactly for the following fields to line up.
                                    var objectInfoType = new ESIParser.ObjectInfoType() { };
                                    {
                                        var byteLength = reader.ReadInt32();
                                        if (byteLength > 0)
                                        {
                                            var defaultDataBytes = ReadByteBlock(reader, byteLength);
                                            objectInfoType.DefaultData = new ObservableCollection<byte>(defaultDataBytes);
                                        }
                                        else
                                        {
                                            objectInfoType.DefaultData = new ObservableCollection<byte>();
                                        }
                                    }
                                    objectInfoType.DefaultString = ReadLongString(reader);
                                    objectInfoType.DefaultValue = reader.ReadUInt32();
                                    objectInfoType.DisplayName = ReadLongString(reader);

                                    {
                                        var byteMaxLength = reader.ReadInt32();
                                        if (byteMaxLength > 0)
                                        {
                                            var maxDataBytes = ReadByteBlock(reader, byteMaxLength);
                                            objectInfoType.MaxData = new ObservableCollection<byte>(maxDataBytes);
                                        }
                                        else
                                        {
                                            objectInfoType.MaxData = new ObservableCollection<byte>();
                                        }
                                    }
                                    objectInfoType.MaxValue = reader.ReadUInt32();
                                    {
                                        var byteMinLength = reader.ReadInt32();
                                        if (byteMinLength > 0)
                                        {
                                            var minDataBytes = ReadByteBlock(reader, byteMinLength);
                                            objectInfoType.MinData = new ObservableCollection<byte>(minDataBytes);
                                        }
                                        else
                                        {
                                            objectInfoType.MinData = new ObservableCollection<byte>();
                                        }
                                    }
                                    objectInfoType.MinValue = reader.ReadUInt32();
                                    objectInfoType.Unit = reader.ReadUInt32();
                                    // Info can belong to an object or to one of its sub-items.
                                    if (basePointer is ESIParser.ObjectType)
                                    {
                                        ((ESIParser.ObjectType)basePointer).Info = objectInfoType;
                                    }
                                    else if (basePointer is ESIParser.ObjectInfoTypeSubItem)
                                    {
                                        ((ESIParser.ObjectInfoTypeSubItem)basePointer).Info = objectInfoType;
                                    }
                                    objectStack[level] = objectInfoType;
                                }
                                break;

                            // The owner is the ObjectInfoType at this level.
                            case DataType.dataObjectInfoTypeSubItemArray:
                                ObservableCollection<ESIParser.ObjectInfoTypeSubItem> subItems = new ObservableCollection<ESIParser.ObjectInfoTypeSubItem>();
                                ((ESIParser.ObjectInfoType)curPointer).SubItem = subItems;
                                break;

                            // The payload is one string. The stored sub-item can receive its own
                            // ObjectInfoType at the next level.
                            case DataType.dataObjectInfoTypeSubItem:
                                if (length > HeaderSize)
                                {
                                    var objectInfoTypeSubItem = new ESIParser.ObjectInfoTypeSubItem()
                                    {
                                        Name = ReadLongString(reader),
                                    };
                                    ((ESIParser.ObjectInfoType)basePointer).SubItem.Add(objectInfoTypeSubItem);
                                    objectStack[level] = objectInfoTypeSubItem;
                                }
                                break;

                            // Created regardless of length. The parent is the DictionaryType, and
                            // the UnitType array follows at this same level.
                            case DataType.dataDictionaryTypeUnitTypes:
                                var dictionaryTypeUnitTypes = new ESIParser.DictionaryTypeUnitTypes();
                                ((ESIParser.DictionaryType)basePointer).UnitTypes = dictionaryTypeUnitTypes;
                                objectStack[level] = dictionaryTypeUnitTypes;
                                break;

                            // The owner is the UnitTypes container at this level.
                            case DataType.dataUnitTypeTypeArray:
                                ObservableCollection<ESIParser.UnitTypeType> unitTypes = new ObservableCollection<ESIParser.UnitTypeType>();
                                ((ESIParser.DictionaryTypeUnitTypes)curPointer).UnitType = unitTypes;
                                break;

                            // Layout is UInt32, string, UInt32, string, so empty strings give 16
                            // payload bytes.
                            case DataType.dataUnitTypeType:
                                if (length > HeaderSize)
                                {
                                    var unitTypeType = new ESIParser.UnitTypeType()
                                    {
                                        Index = reader.ReadUInt32(),
                                        Name = ReadLongString(reader),
                                        NotationIndex = reader.ReadUInt32(),
                                        Symbol = ReadLongString(reader),
                                    };
                                    ((ESIParser.DictionaryTypeUnitTypes)basePointer).UnitType.Add(unitTypeType);
                                    objectStack[level] = unitTypeType;
                                }
                                break;

                            case DataType.dataKSPdoTypeArray:
                                ObservableCollection<ESIParser.KSPdoType> listKSPdoType = new ObservableCollection<ESIParser.KSPdoType>();
                                // RxPdo and TxPdo lists share one record type. The first array
                                // record fills RxPdo and the second fills TxPdo. For modules the
                                // order is RxPdo, SafetyParaMapping, TxPdo. A third array on a
                                // device, or a fourth on a module, is ignored.
                                if (curPointer is ESIParser.KSDeviceType)
                                {
                                    if (((ESIParser.KSDeviceType)curPointer).RxPdo == null)
                                    {
                                        ((ESIParser.KSDeviceType)curPointer).RxPdo = listKSPdoType;
                                    }
                                    else if (((ESIParser.KSDeviceType)curPointer).TxPdo == null)
                                    {
                                        ((ESIParser.KSDeviceType)curPointer).TxPdo = listKSPdoType;
                                    }
                                }
                                else if (curPointer is ESIParser.KSModuleType)
                                {
                                    if (((ESIParser.KSModuleType)curPointer).RxPdo == null)
                                    {
                                        ((ESIParser.KSModuleType)curPointer).RxPdo = listKSPdoType;
                                    }
                                    else if (((ESIParser.KSModuleType)curPointer).SafetyParaMapping == null)
                                    {
                                        ((ESIParser.KSModuleType)curPointer).SafetyParaMapping = listKSPdoType;
                                    }
                                    else if (((ESIParser.KSModuleType)curPointer).TxPdo == null)
                                    {
                                        ((ESIParser.KSModuleType)curPointer).TxPdo = listKSPdoType;
                                    }
                                }
                                break;

                            case DataType.dataKSPdoType:
                                if (length > HeaderSize)
                                {
                                    var ksPdoType = new ESIParser.KSPdoType()
                                    {
                                        BitLen = reader.ReadInt32(),
                                        AccessMode = reader.ReadInt32(),
                                        Sm = reader.ReadInt32(),
                                        Name = ReadLongString(reader),
                                        Fixed = reader.ReadBoolean(),
                                    };
                                    // Items go to RxPdo (then SafetyParaMapping for modules) until
                                    // the next array record has been seen, then to TxPdo. This is correct only because all Rx
                                    // items are written before the Tx array record.
                                    if (basePointer is ESIParser.DeviceType)
                                    {
                                        // The type test is against DeviceType while the cast is to
                                        // KSDeviceType, so this branch expects the parent to be a
                                        // KSDeviceType.
                                        if (((ESIParser.KSDeviceType)basePointer).TxPdo == null)
                                        {
                                            ((ESIParser.KSDeviceType)basePointer).RxPdo.Add(ksPdoType);
                                        }
                                        else
                                        {
                                            ((ESIParser.KSDeviceType)basePointer).TxPdo.Add(ksPdoType);
                                        }
                                    }
                                    else if (basePointer is ESIParser.KSModuleType)
                                    {
                                        // Both TxPdo and SafetyParaMapping still null means only
                                        // RxPdo has been installed. Example: after the first array
                                        // record items go to RxPdo, after the second to
                                        // SafetyParaMapping, and after the third to TxPdo.
                                        if (((ESIParser.KSModuleType)basePointer).TxPdo == null && ((ESIParser.KSModuleType)basePointer).SafetyParaMapping == null)
                                        {
                                            ((ESIParser.KSModuleType)basePointer).RxPdo.Add(ksPdoType);
                                        }
                                        else if (((ESIParser.KSModuleType)basePointer).TxPdo == null)
                                        {
                                            ((ESIParser.KSModuleType)basePointer).SafetyParaMapping.Add(ksPdoType);
                                        }
                                        else
                                        {
                                            ((ESIParser.KSModuleType)basePointer).TxPdo.Add(ksPdoType);
                                        }
                                    }
                                    objectStack[level] = ksPdoType;
                                }
                                break;

                            // The owner is a KSPdoType or a KSPdoConfiguration at this level. Any
                            // other owner leaves the new collection unattached.
                            case DataType.dataPdoTypeEntryArray:
                                ObservableCollection<ESIParser.PdoTypeEntry> listPdoTypeEntry = new ObservableCollection<ESIParser.PdoTypeEntry>();
                                if (curPointer is ESIParser.KSPdoType)
                                {
                                    ((ESIParser.KSPdoType)curPointer).Entry = listPdoTypeEntry;
                                }
                                else if (curPointer is ESIParser.KSPdoConfiguration)
                                {
                                    ((ESIParser.KSPdoConfiguration)curPointer).PdoEntry = listPdoTypeEntry;
                                }
                                break;

                            case DataType.dataPdoTypeEntry:
                                if (length > HeaderSize)
                                {
                                    var pdoType = new ESIParser.PdoTypeEntry()
                                    {
                                        BitLen = reader.ReadInt32(),
                                        Comment = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                        SubIndex = reader.ReadUInt32(),
                                    };
                                    // A PDO entry can sit under a PDO, under a PDO configuration,
                                    // or directly under a device.
                                    if (basePointer is ESIParser.KSPdoType)
                                    {
                                        ((ESIParser.PdoType)basePointer).Entry.Add(pdoType);
                                    }
                                    else if (basePointer is ESIParser.KSPdoConfiguration)
                                    {
                                        ((ESIParser.KSPdoConfiguration)basePointer).PdoEntry.Add(pdoType);
                                    }
                                    else if (basePointer is ESIParser.KSDeviceType)
                                    {
                                        // Entries directly under a device are not collected. They
                                        // are picked out by name, compared case-insensitively in
                                        // the current culture, and become the device's Resolution
                                        // or MaxPdoObjects. An entry with any other name is
                                        // dropped.
                                        if (string.Compare(pdoType.Name, "Resolution", StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            ((ESIParser.KSDeviceType)basePointer).Resolution = pdoType;
                                        }
                                        // Checked separately from Resolution. A name matches at
                                        // most one of the two strings, so at most one property is
                                        // set.
                                        if (string.Compare(pdoType.Name, "MaxPdoObjects", StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            ((ESIParser.KSDeviceType)basePointer).MaxPdoObjects = pdoType;
                                        }
                                    }
                                    objectStack[level] = pdoType;
                                }
                                break;

                            // Three strings. The entry one level up receives the result as
                            // DataType, replacing any earlier one.
                            case DataType.dataPdoTypeEntryDataType:
                                if (length > HeaderSize)
                                {
                                    var pdoTypeEntryDataType = new ESIParser.PdoTypeEntryDataType()
                                    {
                                        DScale = ReadLongString(reader),
                                        SwapData = ReadLongString(reader),
                                        DataType = ReadLongString(reader),
                                    };
                                    ((ESIParser.PdoTypeEntry)basePointer).DataType = pdoTypeEntryDataType;
                                    objectStack[level] = pdoTypeEntryDataType;
                                }
                                break;

                            // Two Booleans and a UInt32 make 6 payload bytes, length 14.
                            case DataType.dataPdoTypeIndex:
                                if (length > HeaderSize)
                                {
                                    var pdoTypeIndex = new ESIParser.PdoTypeIndex()
                                    {
                                        DependOnSlot = reader.ReadBoolean(),
                                        DependOnSlotGroup = reader.ReadBoolean(),
                                        Index = reader.ReadUInt32(),
                                    };
                                    // The index can belong to a PDO entry or to the PDO itself.
                                    if (basePointer is ESIParser.PdoTypeEntry)
                                    {
                                        ((ESIParser.PdoTypeEntry)basePointer).Index = pdoTypeIndex;
                                    }
                                    else if (basePointer is ESIParser.KSPdoType)
                                    {
                                        ((ESIParser.KSPdoType)basePointer).Index = pdoTypeIndex;
                                    }
                                    objectStack[level] = pdoTypeIndex;
                                }
                                break;

                            // The owner is the KSPdoType at this level.
                            case DataType.dataPdoTypeExcludeArray:
                                ObservableCollection<ESIParser.PdoTypeExclude> pdoTypeExcludes = new ObservableCollection<ESIParser.PdoTypeExclude>();
                                ((ESIParser.KSPdoType)curPointer).Exclude = pdoTypeExcludes;
                                break;

                            // Same 6-byte layout as PdoTypeIndex. Each item is appended to the
                            // PDO's Exclude list.
                            case DataType.dataPdoTypeExclude:
                                if (length > HeaderSize)
                                {
                                    var pdoTypeExclude = new ESIParser.PdoTypeExclude()
                                    {
                                        DependOnSlot = reader.ReadBoolean(),
                                        DependOnSlotGroup = reader.ReadBoolean(),
                                        Exclude = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.KSPdoType)basePointer).Exclude.Add(pdoTypeExclude);
                                    objectStack[level] = pdoTypeExclude;
                                }
                                break;

                            // Example with both strings empty: two Booleans 2, two string prefixes
                            // 8 and five UInt32 values 20 give 30 payload bytes, length 38. The
                            // stored slots object owns the Slot, SlotGroupData, SlotSelections and
                            // ModulePdoGroup arrays at its own level.
                            case DataType.dataDeviceTypeSlots:
                                if (length > HeaderSize)
                                {
                                    var deviceTypeSlots = new ESIParser.DeviceTypeSlots()
                                    {
                                        DownloadModuleAddressList = reader.ReadBoolean(),
                                        DownloadModuleIdentList = reader.ReadBoolean(),
                                        DownloadModuleListTransition = ReadLongString(reader),
                                        IdentifyModuleBy = ReadLongString(reader),
                                        MaxSlotCount = reader.ReadUInt32(),
                                        MaxSlotGroupCount = reader.ReadUInt32(),
                                        SlotGroupIndexIncrement = reader.ReadUInt32(),
                                        SlotIndexIncrement = reader.ReadUInt32(),
                                        SlotPdoIncrement = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Slots = deviceTypeSlots;
                                    objectStack[level] = deviceTypeSlots;
                                }
                                break;

                            // The owner is the DeviceTypeSlots at this level.
                            case DataType.dataSlotTypeArray:
                                ObservableCollection<ESIParser.SlotType> slotTypes = new ObservableCollection<ESIParser.SlotType>();
                                ((ESIParser.DeviceTypeSlots)curPointer).Slot = slotTypes;
                                break;

                            // Seven UInt32 values then four strings, so empty strings give 28 + 16
                            // = 44 payload bytes. The stored slot is the parent of its ModuleClass
                            // and ModuleIdent records.
                            case DataType.dataSlotType:
                                if (length > HeaderSize)
                                {
                                    var slotType = new ESIParser.SlotType()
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
                                        ImageFile16x14 = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceTypeSlots)basePointer).Slot.Add(slotType);
                                    objectStack[level] = slotType;
                                }
                                break;

                            // Five strings then a UInt32 VendorId. The parent is the SlotType.
                            case DataType.dataModuleClass:
                                if (length > HeaderSize)
                                {
                                    var moduleClass = new ESIParser.ModuleClass()
                                    {
                                        Class = ReadLongString(reader),
                                        Image16x14 = ReadLongString(reader),
                                        ImageData16x14 = ReadLongString(reader),
                                        ImageFile16x14 = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                        VendorId = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.SlotType)basePointer).ModuleClass = moduleClass;
                                    objectStack[level] = moduleClass;
                                }
                                break;

                            // Two UInt32 values make 8 payload bytes, length 16.
                            case DataType.dataModuleIdent:
                                if (length > HeaderSize)
                                {
                                    var moduleIdent = new ESIParser.ModuleIdent()
                                    {
                                        Default = reader.ReadUInt32(),
                                        Ident = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.SlotType)basePointer).ModuleIdent = moduleIdent;
                                    objectStack[level] = moduleIdent;
                                }
                                break;

                            // The owner is the DeviceTypeSlots at this level.
                            case DataType.dataSlotGroupDataArray:
                                ObservableCollection<ESIParser.SlotGroupData> slotGroupDatas = new ObservableCollection<ESIParser.SlotGroupData>();
                                ((ESIParser.DeviceTypeSlots)curPointer).SlotGroupData = slotGroupDatas;
                                break;

                            // A UInt32 then three strings. Items are appended to the slots
                            // object's SlotGroupData list.
                            case DataType.dataSlotGroupData:
                                if (length > HeaderSize)
                                {
                                    var slotGroupData = new ESIParser.SlotGroupData()
                                    {
                                        SlotGroup = reader.ReadUInt32(),
                                        ImageData16x14 = ReadLongString(reader),
                                        ImageFile16x14 = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceTypeSlots)basePointer).SlotGroupData.Add(slotGroupData);
                                    objectStack[level] = slotGroupData;
                                }
                                break;

                            // The owner is the DeviceTypeSlots at this level.
                            case DataType.dataSlotSelectionsArray:
                                ObservableCollection<ESIParser.SlotSelections> slotSelectionss = new ObservableCollection<ESIParser.SlotSelections>();
                                ((ESIParser.DeviceTypeSlots)curPointer).SlotSelections = slotSelectionss;
                                break;

                            // A UInt32 then a string, so an empty name gives 8 payload bytes.
                            case DataType.dataSlotSelections:
                                if (length > HeaderSize)
                                {
                                    var slotSelections = new ESIParser.SlotSelections()
                                    {
                                        ModuleIdent = reader.ReadUInt32(),
                                        Name = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceTypeSlots)basePointer).SlotSelections.Add(slotSelections);
                                    objectStack[level] = slotSelections;
                                }
                                break;

                            // The owner is the device at this level.
                            case DataType.dataDeviceTypeSmArray:
                                ObservableCollection<ESIParser.DeviceTypeSm> deviceTypeSms = new ObservableCollection<ESIParser.DeviceTypeSm>();
                                ((ESIParser.DeviceType)curPointer).Sm = deviceTypeSms;
                                break;

                            // Example with an empty Sm name: seven UInt32 values (28), eight
                            // Booleans (8) and the 4-byte string prefix give 40 payload bytes,
                            // length 48.
                            case DataType.dataDeviceTypeSm:
                                if (length > HeaderSize)
                                {
                                    // A long run of mixed one-byte Booleans and four-byte UInt32
                                    // values. Each width must match the property type exactly, or
                                    // every later field shifts.
                                    var deviceTypeSm = new ESIParser.DeviceTypeSm()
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
                                        Sm = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Sm.Add(deviceTypeSm);
                                    objectStack[level] = deviceTypeSm;
                                }
                                break;

                            // The owner is the device at this level.
                            case DataType.dataDeviceTypeSuArray:
                                ObservableCollection<ESIParser.DeviceTypeSu> deviceTypeSus = new ObservableCollection<ESIParser.DeviceTypeSu>();
                                ((ESIParser.DeviceType)curPointer).Su = deviceTypeSus;
                                break;

                            // Four Booleans and a string, so an empty name gives 8 payload bytes.
                            case DataType.dataDeviceTypeSu:
                                if (length > HeaderSize)
                                {
                                    var deviceTypeSu = new ESIParser.DeviceTypeSu()
                                    {
                                        DependOnInputState = reader.ReadBoolean(),
                                        FrameRepeatSupport = reader.ReadBoolean(),
                                        SeparateFrame = reader.ReadBoolean(),
                                        SeparateSu = reader.ReadBoolean(),
                                        Su = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Su.Add(deviceTypeSu);
                                    objectStack[level] = deviceTypeSu;
                                }
                                break;

                            // Layout is Int32, Int32, UInt32, UInt32, string. The parent device
                            // receives the result as SubDevice.
                            case DataType.dataDeviceTypeSubDevice:
                                if (length > HeaderSize)
                                {
                                    var deviceTypeSubDevice = new ESIParser.DeviceTypeSubDevice()
                                    {
                                        PreviousDevice = reader.ReadInt32(),
                                        PreviousPortNo = reader.ReadInt32(),
                                        ProductCode = reader.ReadUInt32(),
                                        RevisionNo = reader.ReadUInt32(),
                                        SubDevice = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).SubDevice = deviceTypeSubDevice;
                                    objectStack[level] = deviceTypeSubDevice;
                                }
                                break;

                            // The owner is the KSPdoType at this level.
                            case DataType.dataKSPdoAssignmentEntryArray:
                                ObservableCollection<ESIParser.KSPdoAssignmentEntry> listKSPdoAssignmentEntry = new ObservableCollection<ESIParser.KSPdoAssignmentEntry>();
                                ((ESIParser.KSPdoType)curPointer).AssignmentEntry = listKSPdoAssignmentEntry;
                                break;

                            // Layout is string, Int32 Offset, Int32 BitLen, so an empty name gives
                            // 12 payload bytes.
                            case DataType.dataKSPdoAssignmentEntry:
                                if (length > HeaderSize)
                                {
                                    var ksPdoAssignmentEntry = new ESIParser.KSPdoAssignmentEntry()
                                    {
                                        Name = ReadLongString(reader),
                                        Offset = reader.ReadInt32(),
                                        BitLen = reader.ReadInt32(),
                                    };
                                    ((ESIParser.KSPdoType)basePointer).AssignmentEntry.Add(ksPdoAssignmentEntry);
                                    objectStack[level] = ksPdoAssignmentEntry;
                                }
                                break;

                            // Example with all strings empty: three string prefixes 12, Boolean 1,
                            // Int32 4, three UInt32 12, Boolean 1, string prefix 4, Boolean 1,
                            // string prefix 4 give 39 payload bytes, length 47.
                            case DataType.dataDeviceTypeType:
                                if (length > HeaderSize)
                                {
                                    var deviceTypeType = new ESIParser.DeviceTypeType()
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
                                        Type = ReadLongString(reader),
                                    };
                                    ((ESIParser.DeviceType)basePointer).Type = deviceTypeType;
                                    objectStack[level] = deviceTypeType;
                                }
                                break;

                            case DataType.dataGroups:
                                // Groups and Modules containers are always created, so their
                                // arrays have an owner even when the record is empty.
                                var groups = new ESIParser.Groups();
                                ((ESIParser.Description)basePointer).Groups = groups;
                                objectStack[level] = groups;
                                break;

                            // The owner is the Groups container at this level.
                            case DataType.dataGroupTypeArray:
                                ObservableCollection<ESIParser.GroupType> groupTypes = new ObservableCollection<ESIParser.GroupType>();
                                ((ESIParser.Groups)curPointer).Group = groupTypes;
                                break;

                            // An Int32 then six strings, so 28 payload bytes when every string is
                            // empty. The stored group is the parent of a ParentGroupType and a
                            // VendorSpecific record.
                            case DataType.dataGroupType:
                                if (length > HeaderSize)
                                {
                                    var groupType = new ESIParser.GroupType()
                                    {
                                        SortOrder = reader.ReadInt32(),
                                        Comment = ReadLongString(reader),
                                        Image16x14 = ReadLongString(reader),
                                        ImageData16x14 = ReadLongString(reader),
                                        ImageFile16x14 = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                        Type = ReadLongString(reader),
                                    };
                                    ((ESIParser.Groups)basePointer).Group.Add(groupType);
                                    objectStack[level] = groupType;
                                }
                                break;

                            // The payload is one string, and the parent is the GroupType.
                            case DataType.dataParentGroupType:
                                if (length > HeaderSize)
                                {
                                    var parentGroupType = new ESIParser.ParentGroupType()
                                    {
                                        ParentGroup = ReadLongString(reader),
                                    };
                                    ((ESIParser.GroupType)basePointer).ParentGroup = parentGroupType;
                                    objectStack[level] = parentGroupType;
                                }
                                break;

                            // The parent is the Description one level up. Module array records
                            // follow at this same level.
                            case DataType.dataModules:
                                var modules = new ESIParser.Modules();
                                ((ESIParser.Description)basePointer).Modules = modules;
                                objectStack[level] = modules;
                                break;

                            case DataType.dataModuleTypeArray:
                                // The older ModuleType array record and the KSModuleType array
                                // record both install a KSModuleType list. Whichever comes later
                                // replaces the earlier one.
                                ObservableCollection<ESIParser.KSModuleType> moduleTypes = new ObservableCollection<ESIParser.KSModuleType>();
                                ((ESIParser.Modules)curPointer).Module = moduleTypes;
                                break;

                            case DataType.dataModuleType:
                                if (length > HeaderSize)
                                {
                                    // The older ModuleType record is also read into a
                                    // KSModuleType. It has fewer fields: no DisplayName,
                                    // InputLength or OutputLength.
                                    var moduleType = new ESIParser.KSModuleType()
                                    {
                                        SRA_ParameterSupported = reader.ReadBoolean(),
                                        DcOpModeName = ReadLongString(reader),
                                        Image16x14 = ReadLongString(reader),
                                        ImageData16x14 = ReadLongString(reader),
                                        ImageFile16x14 = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                    };
                                    ((ESIParser.Modules)basePointer).Module.Add(moduleType);
                                    objectStack[level] = moduleType;
                                }
                                break;

                            // The owner is the Modules container at this level.
                            case DataType.dataKSModuleTypeArray:
                                ObservableCollection<ESIParser.KSModuleType> kSModuleTypes = new ObservableCollection<ESIParser.KSModuleType>();
                                ((ESIParser.Modules)curPointer).Module = kSModuleTypes;
                                break;

                            // Example with all strings empty: DisplayName prefix 4, two Int32
                            // values 8, Boolean 1 and five string prefixes 20 give 33 payload
                            // bytes. The stored module is the parent of its Mailbox, Profile, Type
                            // and VendorSpecific records and owns the KSPdo arrays at its own
                            // level.
                            case DataType.dataKSModuleType:
                                if (length > HeaderSize)
                                {
                                    var kSModuleType = new ESIParser.KSModuleType()
                                    {
                                        DisplayName = ReadLongString(reader),
                                        InputLength = reader.ReadInt32(),
                                        OutputLength = reader.ReadInt32(),
                                        SRA_ParameterSupported = reader.ReadBoolean(),
                                        DcOpModeName = ReadLongString(reader),
                                        Image16x14 = ReadLongString(reader),
                                        ImageData16x14 = ReadLongString(reader),
                                        ImageFile16x14 = ReadLongString(reader),
                                        Name = ReadLongString(reader),
                                    };
                                    ((ESIParser.Modules)basePointer).Module.Add(kSModuleType);
                                    objectStack[level] = kSModuleType;
                                }
                                break;

                            case DataType.dataModuleTypeMailbox:
                                // Always created, so module CoE arrays can attach to it.
                                var moduleTypeMailbox = new ESIParser.ModuleTypeMailbox();
                                ((ESIParser.KSModuleType)basePointer).Mailbox = moduleTypeMailbox;
                                objectStack[level] = moduleTypeMailbox;
                                break;

                            // The owner is the ModuleTypeMailbox at this level.
                            case DataType.dataModuleMailboxCoEArray:
                                ObservableCollection<ESIParser.ModuleMailboxCoE> moduleMailboxCoEs = new ObservableCollection<ESIParser.ModuleMailboxCoE>();
                                ((ESIParser.ModuleTypeMailbox)curPointer).CoE = moduleMailboxCoEs;
                                break;

                            // Layout is a Boolean, a string and six Booleans, so an empty EdsFile
                            // gives 11 payload bytes.
                            case DataType.dataModuleMailboxCoE:
                                if (length > HeaderSize)
                                {
                                    var moduleMailboxCoE = new ESIParser.ModuleMailboxCoE()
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
                                    ((ESIParser.ModuleTypeMailbox)basePointer).CoE.Add(moduleMailboxCoE);
                                    objectStack[level] = moduleMailboxCoE;
                                }
                                break;

                            // The owner is the ModuleMailboxCoE at this level.
                            case DataType.dataModuleMailboxCoEInitCmdArray:
                                ObservableCollection<ESIParser.ModuleMailboxCoEInitCmd> moduleMailboxCoEInitCmds = new ObservableCollection<ESIParser.ModuleMailboxCoEInitCmd>();
                                ((ESIParser.ModuleMailboxCoE)curPointer).InitCmd = moduleMailboxCoEInitCmds;
                                break;

                            // Two Booleans and a UInt32 make 6 payload bytes. The stored command
                            // is the parent of its Index record and of a CoEInitCmdData record.
                            case DataType.dataModuleMailboxCoEInitCmd:
                                if (length > HeaderSize)
                                {
                                    var moduleMailboxCoEInitCmd = new ESIParser.ModuleMailboxCoEInitCmd()
                                    {
                                        CompleteAccess = reader.ReadBoolean(),
                                        Fixed = reader.ReadBoolean(),
                                        SubIndex = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.ModuleMailboxCoE)basePointer).InitCmd.Add(moduleMailboxCoEInitCmd);
                                    objectStack[level] = moduleMailboxCoEInitCmd;
                                }
                                break;

                            // Same 6-byte layout as the PDO index. The parent is the module init
                            // command.
                            case DataType.dataModuleMailboxCoEInitCmdIndex:
                                if (length > HeaderSize)
                                {
                                    var moduleMailboxCoEInitCmdIndex = new ESIParser.ModuleMailboxCoEInitCmdIndex()
                                    {
                                        DependOnSlot = reader.ReadBoolean(),
                                        DependOnSlotGroup = reader.ReadBoolean(),
                                        Index = reader.ReadUInt32(),
                                    };
                                    ((ESIParser.ModuleMailboxCoEInitCmd)basePointer).Index = moduleMailboxCoEInitCmdIndex;
                                    objectStack[level] = moduleMailboxCoEInitCmdIndex;
                                }
                                break;

                            // Three Int32 values and two strings. The parent is the KSModuleType.
                            // The stored profile is the parent of ChannelInfo, Dictionary,
                            // DiagnosticsType and VendorSpecific records, and owns the
                            // DiagnosticsType array at its own level.
                            case DataType.dataProfileType:
                                if (length > HeaderSize)
                                {
                                    var profileType = new ESIParser.ProfileType()
                                    {
                                        ProfileNo = reader.ReadInt32(),
                                        AddInfo = reader.ReadInt32(),
                                        ChannelCount = reader.ReadInt32(),
                                        DiagFile = ReadLongString(reader),
                                        DictionaryFile = ReadLongString(reader),
                                    };
                                    ((ESIParser.KSModuleType)basePointer).Profile = profileType;
                                    objectStack[level] = profileType;
                                }
                                break;

                            // Layout is Boolean, Int32, string, Int32, so an empty DisplayName
                            // gives 13 payload bytes.
                            case DataType.dataProfileTypeChannelInfo:
                                if (length > HeaderSize)
                                {
                                    var profileTypeChannelInfo = new ESIParser.ProfileTypeChannelInfo()
                                    {
                                        OverwrittenByModule = reader.ReadBoolean(),
                                        AddInfo = reader.ReadInt32(),
                                        DisplayName = ReadLongString(reader),
                                        ProfileNo = reader.ReadInt32(),
                                    };
                                    ((ESIParser.ProfileType)basePointer).ChannelInfo = profileTypeChannelInfo;
                                    objectStack[level] = profileTypeChannelInfo;
                                }
                                break;

                            // The owner is the ProfileType at this level. DiagnosticsType records
                            // at level + 1 are appended to this list.
                            case DataType.dataDiagnosticsTypeArray:
                                ObservableCollection<ESIParser.DiagnosticsType> diagnosticsTypes = new ObservableCollection<ESIParser.DiagnosticsType>();
                                ((ESIParser.ProfileType)curPointer).DiagMessages = diagnosticsTypes;
                                break;

                            // Layout is string, string, UInt32, Int32. The parent module receives
                            // the result as Type.
                            case DataType.dataModuleTypeType:
                                if (length > HeaderSize)
                                {
                                    var moduleTypeType = new ESIParser.ModuleTypeType()
                                    {
                                        Type = ReadLongString(reader),
                                        ModuleClass = ReadLongString(reader),
                                        ModuleIdent = reader.ReadUInt32(),
                                        ModulePdoGroup = reader.ReadInt32(),
                                    };
                                    ((ESIParser.KSModuleType)basePointer).Type = moduleTypeType;
                                    objectStack[level] = moduleTypeType;
                                }
                                break;

                            // Example with all strings empty: FileVersion 4, three string prefixes
                            // 12, Id 4 and five more string prefixes 20 give 40 payload bytes,
                            // length 48. The parent is the EtherCATInfo.
                            case DataType.dataVendorType:
                                if (length > HeaderSize)
                                {
                                    var vendorType = new ESIParser.VendorType()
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
                                        URL = ReadLongString(reader),
                                    };
                                    ((ESIParser.EtherCATInfo)basePointer).Vendor = vendorType;
                                    objectStack[level] = vendorType;
                                }
                                break;

                            // A bare string record at level + 1 is appended to the parent SoE's
                            // DiagFile list or the parent profile's DictionaryFile list. The string record header counts the
                            // 4-byte length prefix.
                            case DataType.dataString:
                                // The SoE check comes first. Any other parent is cast to
                                // DeviceTypeProfileType, whose DictionaryFile list must have been
                                // installed by the preceding string array record.
                                if (basePointer is ESIParser.SoE)
                                {
                                    ((ESIParser.SoE)basePointer).DiagFile.Add(ReadLongString(reader));
                                }
                                else
                                {
                                    ((ESIParser.DeviceTypeProfileType)basePointer).DictionaryFile.Add(ReadLongString(reader));
                                }
                                break;

                            case DataType.dataKSHeader:
                                // The root record. The Int32 counts are read for information only;
                                // the tree is built from the records that follow, not from these
                                // numbers.
                                if (length > HeaderSize)
                                {
                                    var ksDataHeader = new ESIParser.KSDataHeader()
                                    {
                                        Version = reader.ReadUInt32(),
                                        NumDevices = reader.ReadInt32(),
                                        NumModules = reader.ReadInt32()
                                    };
                                    objectStack[level] = ksDataHeader;
                                    // This becomes the return value. Only a KSHeader record sets
                                    // it.
                                    theObject = ksDataHeader;
                                }
                                break;

                            // Three Int32 values make 12 payload bytes. The parent slots object's
                            // ModulePdoGroup list, installed by the array record, receives the
                            // item.
                            case DataType.dataModulePdoGroup:
                                if (length > HeaderSize)
                                {
                                    var modulePdoGroup = new ESIParser.ModulePdoGroup()
                                    {
                                        Alignment = reader.ReadInt32(),
                                        TxPdo = reader.ReadInt32(),
                                        RxPdo = reader.ReadInt32()
                                    };
                                    ((ESIParser.DeviceTypeSlots)basePointer).ModulePdoGroup.Add(modulePdoGroup);
                                    objectStack[level] = modulePdoGroup;
                                }
                                break;

                            // The owner is the DeviceTypeSlots at this level.
                            case DataType.dataModulePdoGroupArray:
                                ObservableCollection<ESIParser.ModulePdoGroup> modulePdoGroups = new ObservableCollection<ESIParser.ModulePdoGroup>();
                                ((ESIParser.DeviceTypeSlots)curPointer).ModulePdoGroup = modulePdoGroups;
                                break;

                            // Primitive and empty records carry nothing the tree keeps; the seek
                            // below skips them.
                            case DataType.dataNone:
                                break;

                            case DataType.dataByte:
                                break;

                            case DataType.dataByteArray:
                                break;

                            case DataType.dataInt:
                                break;

                            case DataType.dataIntArray:
                                break;
                        }
                        // Same resync as for dictionary handlers. Record types the switch does not
                        // know, and empty records, are skipped whole here.
                        reader.BaseStream.Seek(streamPos + length, SeekOrigin.Begin);
                    }
                }
            }
            // Only the KSHeader record sets theObject. A stream whose first header is a KSHeader
            // with no payload reads to the end and returns null.
            return theObject;
        }

        /// <summary>
        /// Payload is the Version and InfoReference strings. The parent must be the KSDataHeader
        /// whose EtherCatInfoList was set up by an earlier EtherCATInfo array record.
        /// </summary>
        private static void ReadEtherCATInfo(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            // Same empty-record rule as the switch cases: a header-only record builds nothing, and
            // objectStack keeps what it held.
            if (length <= HeaderSize)
            {
                return;
            }
            // Example with two empty strings: 8 payload bytes, length 16. With the root at level 0
            // this record is at level 1, and its Description at level 2 finds it.
            var etherCATInfo = new ESIParser.EtherCATInfo()
            {
                Version = ReadLongString(reader),
                InfoReference = ReadLongString(reader)
            };
            ((ESIParser.KSDataHeader)baseObject).EtherCatInfoList.Add(etherCATInfo);
            objectStack[level] = etherCATInfo;
        }

        /// <summary>
        /// Array records have no payload. This only gives the header at the same level an empty
        /// list to fill.
        /// </summary>
        private static void ReadEtherCATInfoArray(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            // The owner is the KSDataHeader at this level, which is level 0 for a root from
            // ToBytes. Any earlier list on the header is replaced.
            var etherCatInfoList = new List<ESIParser.EtherCATInfo>();
            ((ESIParser.KSDataHeader)curObject).EtherCatInfoList = etherCatInfoList;
        }

        /// <summary>
        /// The Description payload (the device, group and module counts) is not read. The tree is
        /// rebuilt from child records, and the caller's seek skips the payload.
        /// </summary>
        private static void ReadDescription(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            // Always created, even for an empty record, so Devices, Groups and Modules can attach.
            var description = new ESIParser.Description();
            ((ESIParser.EtherCATInfo)baseObject).Descriptions = description;
            // With the root at level 0 this sits at level 2, and its Devices, Groups and Modules
            // containers attach at level 3.
            objectStack[level] = description;
        }

        /// <summary>
        /// Creates the Devices container regardless of length and attaches it to the Description
        /// one level up. Stored so that the device array record at this same level finds its owner.
        /// </summary>
        private static void ReadDevices(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            var devices = new ESIParser.Devices();
            ((ESIParser.Description)baseObject).Devices = devices;
            objectStack[level] = devices;
        }

        /// <summary>
        /// Installs the device list on the Devices object stored at this same level.
        /// </summary>
        private static void ReadDeviceTypeArray(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            // curObject is the Devices container at this level. DeviceType records at level + 1
            // are appended to this list.
            var ksDeviceTypes = new ObservableCollection<ESIParser.KSDeviceType>();
            ((ESIParser.Devices)curObject).Device = ksDeviceTypes;
        }

        /// <summary>
        /// Reads one device into a KSDeviceType and appends it to the Devices list one level up.
        /// With all eight strings empty the payload is 66 bytes (32 of string prefixes, 32 for
        /// eight four-byte numbers, 2 for the Booleans), so the record length is 74.
        /// </summary>
        private static void ReadDeviceType(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            // The field order is the wire layout. One-byte Booleans sit between Int32 fields
            // (OtReverse, Invisible), so their widths have to match for the strings that follow to
            // be read correctly.
            var ksDeviceType = new ESIParser.KSDeviceType()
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
                URL = ReadLongString(reader),
            };
            ((ESIParser.Devices)baseObject).Device.Add(ksDeviceType);
            // With the root at level 0 devices sit at level 4. Their child records at level 5 and
            // their array records at level 4 find this object.
            objectStack[level] = ksDeviceType;
        }

        /// <summary>
        /// Reads one string into a PhysicsTypeClass and attaches it to the KSDeviceType one level
        /// up.
        /// </summary>
        private static void ReadPhysicsType(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            var physicsTypeClass = new ESIParser.PhysicsTypeClass()
            {
                Physics = ReadLongString(reader),
            };
            ((ESIParser.KSDeviceType)baseObject).Physics = physicsTypeClass;
            objectStack[level] = physicsTypeClass;
        }

        /// <summary>
        /// Two UInt32 values make a record of length 16. The stored configuration owns the PdoEntry
        /// array record written at its own level, whose entries follow at level + 1.
        /// </summary>
        private static void ReadKSPdoConfiguration(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            // Two UInt32 indices; the entry list follows as separate child records.
            var ksPdoConfiguration = new ESIParser.KSPdoConfiguration()
            {
                RxPdoIndex = reader.ReadUInt32(),
                TxPdoIndex = reader.ReadUInt32()
            };
            ((ESIParser.KSDeviceType)baseObject).PdoConfiguration = ksPdoConfiguration;
            // Stored so that the entry array record at this same level sees it as curPointer.
            objectStack[level] = ksPdoConfiguration;
        }

        /// <summary>
        /// Layout is UInt32, UInt32, string. The parent KSDeviceType receives the result as
        /// AlternativeType.
        /// </summary>
        private static void ReadDeviceTypeAlternativeType(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            var deviceTypeAlternativeType = new ESIParser.DeviceTypeAlternativeType()
            {
                ProductCode = reader.ReadUInt32(),
                RevisionNo = reader.ReadUInt32(),
                AlternativeType = ReadLongString(reader),
            };
            ((ESIParser.KSDeviceType)baseObject).AlternativeType = deviceTypeAlternativeType;
            objectStack[level] = deviceTypeAlternativeType;
        }

        /// <summary>
        /// Five Booleans make a record of length 13. The stored DC object owns the OpMode array
        /// record at its own level.
        /// </summary>
        private static void ReadDeviceTypeDc(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            // Five one-byte Booleans.
            var deviceTypeDc = new ESIParser.DeviceTypeDc()
            {
                ExternalRefClock = reader.ReadBoolean(),
                PotentialReferenceClock = reader.ReadBoolean(),
                TimeLoopControlOnly = reader.ReadBoolean(),
                Unknown64Bit = reader.ReadBoolean(),
                UnknownFRMW = reader.ReadBoolean()
            };
            ((ESIParser.KSDeviceType)baseObject).Dc = deviceTypeDc;
            // Stored at the device's level + 1. The OpMode array record written at this level then
            // installs the op mode list on it.
            objectStack[level] = deviceTypeDc;
        }

        /// <summary>
        /// The owner is the DeviceTypeDc at this level. OpMode records at level + 1 are appended to
        /// this list.
        /// </summary>
        private static void ReadOpModeArray(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            ObservableCollection<ESIParser.OpMode> lispOpModeList = new ObservableCollection<ESIParser.OpMode>();
            ((ESIParser.DeviceTypeDc)curObject).OpMode = lispOpModeList;
        }

        /// <summary>
        /// Example with both strings empty: 4 + 4 + 4 = 12 payload bytes, length 20.
        /// </summary>
        private static void ReadOpMode(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            // UInt32 AssignActivate, then two strings. Cycle and shift time records follow at the
            // next level.
            var opMode = new ESIParser.OpMode()
            {
                AssignActivate = reader.ReadUInt32(),
                Desc = ReadLongString(reader),
                Name = ReadLongString(reader),
            };
            ((ESIParser.DeviceTypeDc)baseObject).OpMode.Add(opMode);
            // Stored so that the cycle time and shift time records at the next level, and the Sm
            // array at this level, find this op mode.
            objectStack[level] = opMode;
        }

        /// <summary>
        /// Two Int32 values, Factor then CycleTimeSync0. The parent OpMode receives the result as
        /// CycleTimeSync0.
        /// </summary>
        private static void ReadOpModeCycleTimeSync0(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            var opModeCycleTimeSync0 = new ESIParser.OpModeCycleTimeSync0()
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync0 = reader.ReadInt32(),
            };
            ((ESIParser.OpMode)baseObject).CycleTimeSync0 = opModeCycleTimeSync0;
            objectStack[level] = opModeCycleTimeSync0;
        }


        /// <summary>
        /// Handles dataCycleTimeSync1Class records. Two Int32 values make a record of length 16,
        /// and the parent OpMode receives the result as CycleTimeSync1.
        /// </summary>
        private static void ReadOpModeCycleTimeSync1(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            var cycleTimeSync1 = new ESIParser.CycleTimeSync1Class()
            {
                Factor = reader.ReadInt32(),
                CycleTimeSync1 = reader.ReadInt32(),
            };
            ((ESIParser.OpMode)baseObject).CycleTimeSync1 = cycleTimeSync1;
            objectStack[level] = cycleTimeSync1;
        }

        /// <summary>
        /// Handles dataOpModeShiftTimeSync0Class records. The parent OpMode receives the result as
        /// ShiftTimeSync0.
        /// </summary>
        private static void ReadOpModeShiftTimeSync0(uint length, int level, object[] objectStack, object baseObject,
                                            object curObject, ref object theObject,
                                                BinaryReader reader)
        {
            if (length <= HeaderSize)
            {
                return;
            }
            // The Boolean Input sits between Int32 fields, so the payload is 17 bytes: 4+1+4+4+4.
            var shiftTimeSync0Class = new ESIParser.OpModeShiftTimeSync0Class()
            {
                Factor = reader.ReadInt32(),
                Input = reader.ReadBoolean(),
                InputDelayTime = reader.ReadInt32(),
                OutputDelayTime = reader.ReadInt32(),
                OpModeShiftTimeSync0 = reader.ReadInt32(),
            };
            ((ESIParser.OpMode)baseObject).ShiftTimeSync0 = shiftTimeSync0Class;
            // Stored like every other object, though no case here treats this kind as a parent.
            objectStack[level] = shiftTimeSync0Class;
        }

        /// <summary>
        /// Public entry point for the length-prefixed string format used by every record.
        /// </summary>
        public static string ReadLongString(this BinaryReader reader)
        {
            // An extension on BinaryReader, so it can be called as reader.ReadLongString(). It has
            // the same clipping rules as ReadString.
            return ReadString(reader);
        }

        /// <summary>
        /// Serializes an object tree to the record format, starting at level 0.
        /// </summary>
        public static List<byte> ToBytes(this object propertyClass)
        {
            // Writes the root at level 0. ToClass returns a tree only when that root is a
            // KSDataHeader, because BytesToClass accepts nothing else as the first record.
            var bytes = ClassToBytes(propertyClass, 0);
            return bytes;
        }

        /// <summary>
        /// Encodes one basic value. Byte collections become an Int32 count followed by the bytes,
        /// and a null collection becomes a count of 0. Strings become an Int32 character count
        /// followed by the UTF-8 bytes, and a null string becomes 0. UInt32, Int32 and Boolean are
        /// 4, 4 and 1 bytes. Any other type, for example an enum or a byte, writes nothing.
        /// </summary>
        internal static List<byte> WritePrimitiveType(object val, Type varType)
        {
            // Empty for types the switch does not handle, so such properties add nothing to the
            // payload.
            var listBytes = new List<byte>();

            // The full name includes generic arguments, which is why ObservableCollection<byte>
            // matches the Byte test below.
            var varFullName = varType.FullName;
            // Matched by type name, so any collection whose name mentions Byte is written as a
            // byte block.
            if (varFullName.Contains("Collection") && varFullName.Contains("Byte"))
            {
                // Any byte sequence matches here. A null value fails the pattern and falls through
                // to the zero count.
                if (val is IEnumerable<byte> items)
                {
                    // The count is the number of items, written as a 4-byte Int32. Example: bytes
                    // {1, 2, 3} give 03 00 00 00 01 02 03 on a little-endian machine.
                    var byteCount = BitConverter.GetBytes(items.Count());
                    listBytes.AddRange(byteCount);
                    listBytes.AddRange(items);
                }
                else
                {
                    // A count of 0 with no bytes after it, which the reader turns into an empty
                    // collection.
                    listBytes.AddRange(BitConverter.GetBytes(0));
                }
            }
            else
            {
                // Name is the short type name without namespace, so only these four cases write
                // anything. A nullable, enum or other type adds no bytes, and the reader must not
                // expect a field for it.
                switch (varType.Name)
                {
                    case "String":
                        if (val != null)
                        {
                            // The prefix is the UTF-16 character count, and the reader uses it as
                            // a character count. Example: "ab" is written as 02 00 00 00 61 62.
                            var length = ((string)val).Length;
                            listBytes.AddRange(BitConverter.GetBytes(length));
                            // The UTF-8 bytes follow the 4-byte prefix directly, with no
                            // terminator.
                            listBytes.AddRange(Encoding.UTF8.GetBytes((string)val));
                        }
                        else
                        {
                            // A null string becomes a bare zero prefix, which the reader turns
                            // into an empty string.
                            listBytes.AddRange(BitConverter.GetBytes(0));
                        }
                        break;
                    case "UInt32":
                        // Unboxing needs val to be a boxed uint of exactly that type.
                        listBytes.AddRange(BitConverter.GetBytes((uint)val));
                        break;
                    case "Int32":
                        // Same unboxing rule as for UInt32: val must be a boxed int.
                        listBytes.AddRange(BitConverter.GetBytes((int)val));
                        break;
                    case "Boolean":
                        // One byte, 1 for true and 0 for false, which BinaryReader.ReadBoolean
                        // reads back as a Boolean.
                        listBytes.AddRange(BitConverter.GetBytes((bool)val));
                        break;
                }
            }
            return listBytes;
        }

        /// <summary>
        /// Lays out Length, Type and Level back to back, 4 + 2 + 2 bytes, in the order BytesToClass
        /// reads them.
        /// </summary>
        internal static List<byte> WriteHeader(Header header)
        {
            // Built up to exactly 8 bytes by the three inserts.
            var bytes = new List<byte>(0);
            var bytesLength = BitConverter.GetBytes(header.Length);
            var bytesType = BitConverter.GetBytes(header.Type);
            var bytesLevel = BitConverter.GetBytes(header.Level);

            // Each InsertRange index equals the length of what the list already holds, so the
            // three inserts simply append. Example: Length 13, Type 209, Level 0 gives 0D 00 00 00
            // D1 00 00 00 on a little-endian machine.
            bytes.InsertRange(0, bytesLength);
            bytes.InsertRange(bytesLength.Length, bytesType);
            bytes.InsertRange(bytesLength.Length + bytesType.Length, bytesLevel);
            return bytes;
        }

        /// <summary>
        /// Writes one object as a record at the given level: its header and basic properties first,
        /// then each reference property as a record at level + 1. Collections get a header-only
        /// array record at this same level, with their items at level + 1. Null references become
        /// header-only records at level + 1, which the reader skips.
        /// </summary>
        internal static List<byte> ClassToBytes(object propertyClass, int level)
        {
            // The runtime type sets both the record kind and the properties written, so an object
            // stored in a base-typed property is written as its actual class.
            var rootType = propertyClass.GetType();
            var headerClass = new Header(level, rootType);

            // These drive both passes below. For a class marked with the Order attribute they are
            // sorted by Order next, and OrderBy is stable, so equal values keep the order
            // reflection returned.
            var rootTypeProperties = rootType.GetProperties(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetField);

            // 'Order' attribute - to have well-defined in-memory sequence
            if (rootType.IsDefined(typeof(OrderAttribute)))
            {
                // Every public property of a class marked with Order must carry the attribute too,
                // otherwise the cast yields null and the sort throws. The Order value fixes the
                // byte layout the reader expects.
                rootTypeProperties = rootTypeProperties.OrderBy(p =>
                                            ((OrderAttribute)p.GetCustomAttribute(typeof(OrderAttribute))).Order).ToArray();
            }

            // not serialized
            var debugRootProperties = rootTypeProperties.Where(
                                            propertyInfo => string.Compare(propertyInfo.Name, "XMLData", StringComparison.CurrentCultureIgnoreCase) != 0);
            // Basic properties are System types that are not collections, plus byte collections.
            // They go into the payload. Everything else is written as child records.
            var rootBasicTypeProperties =
                    debugRootProperties.Where(propertyInfo => propertyInfo.PropertyType.FullName.StartsWith("System")
                                                        && (!propertyInfo.PropertyType.FullName.Contains("Collection")
                                                                || propertyInfo.PropertyType.FullName.Contains("Collection") &&  propertyInfo.PropertyType.FullName.Contains("Byte")));

            // The complement of the basic set within the filtered properties: class references and
            // collections of anything but bytes. Both queries are lazy and are evaluated again on
            // each enumeration.
            var rootClassProperties =
                    debugRootProperties.Where(propertyInfo => ! rootBasicTypeProperties.Contains(propertyInfo));

            // Payload bytes are gathered first so that the header's Length can include them before
            // the header is written.
            var listByte = new List<byte>();

            // The Description payload starts with three Int32 counts: devices, groups and modules.
            // Each is 0 when the container or its list is null. They are written in property
            // order, before any basic properties.
            if (rootType == typeof(Description))
            {
                // The three counts follow the order of rootTypeProperties, so the Order values on
                // Description decide which count comes first.
                foreach (var curPropertyInfo in rootTypeProperties)
                {
                    if (curPropertyInfo.GetterTakesNoParameters())
                    {
                        // devices
                        if (string.Compare(curPropertyInfo.Name, "devices", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            // The as cast gives null when the value is missing or of another type,
                            // which leads to a count of 0.
                            var devices = curPropertyInfo.GetValue(propertyClass) as ESIParser.Devices;
                            // Null-conditional access makes a missing Devices object, a missing
                            // list and an empty list all write 0.
                            if (devices?.Device?.Count > 0)
                            {
                                listByte.AddRange(WritePrimitiveType(devices.Device.Count, typeof(Int32)));
                            }
                            else
                            {
                                listByte.AddRange(WritePrimitiveType(0, typeof(Int32)));
                            }
                        }
                        // groups
                        if (string.Compare(curPropertyInfo.Name, "groups", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            var groups = curPropertyInfo.GetValue(propertyClass) as ESIParser.Groups;
                            // An empty but present list writes its Count, which is 0 as well.
                            if (groups != null && groups.Group != null)
                            {
                                listByte.AddRange(WritePrimitiveType(groups.Group.Count, typeof(Int32)));
                            }
                            else
                            {
                                listByte.AddRange(WritePrimitiveType(0, typeof(Int32)));
                            }
                        }
                        // modules
                        if (string.Compare(curPropertyInfo.Name, "modules", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            var modules = curPropertyInfo.GetValue(propertyClass) as ESIParser.Modules;
                            if (modules != null && modules.Module != null)
                            {
                                listByte.AddRange(WritePrimitiveType(modules.Module.Count, typeof(Int32)));
                            }
                            else
                            {
                                listByte.AddRange(WritePrimitiveType(0, typeof(Int32)));
                            }
                        }
                    }
                }
            }

            // first write basic types, e.g. string
            foreach (var curPropertyInfo in rootBasicTypeProperties)
            {
                // Only properties that pass GetterTakesNoParameters are read and written.
                if (curPropertyInfo.GetterTakesNoParameters())
                {
                    // Boxed value. WritePrimitiveType chooses the encoding from the declared
                    // property type, not from the value.
                    var val = curPropertyInfo.GetValue(propertyClass);

                    var varType = curPropertyInfo.PropertyType;

                    listByte.AddRange(WritePrimitiveType(val, varType));
                }
            }

            // Output for this object in order: its own header and payload, then the records of its
            // children.
            var ret = new List<byte>();
            // Objects of unmapped types write no header. Their payload bytes are then dropped,
            // while their child properties are still written at the given level.
            if (headerClass.Type != (ushort)DataType.dataNone)
            {
                // Example: a record with one Int32 and one Boolean has a length of 8 + 4 + 1 = 13.
                headerClass.Length += listByte.Count;
                // Example: a root KSDataHeader with a 12-byte payload gets a header with length 20
                // at level 0.
                ret.AddRange(WriteHeader(headerClass));
                ret.AddRange(listByte);
            }

            // second write complex types, e.g. class EtherCATInfo
            foreach (var curPropertyInfo in rootClassProperties)
            {
                if (curPropertyInfo.GetterTakesNoParameters())
                {
                    // Uses the declared property type, so the array kind comes from the
                    // declaration, not from the runtime collection.
                    var typeInfo = curPropertyInfo.PropertyType.GetTypeInfo();
                    // Matches on the full name, so both List<> and ObservableCollection<>
                    // properties count as collections.
                    if (typeInfo.FullName.Contains("Collection"))
                    {
                        // IEnumerable<T> is covariant only for reference types, so collections of
                        // strings or of classes match here while ObservableCollection<int> does
                        // not.
                        if (curPropertyInfo.GetValue(propertyClass) is IEnumerable<object> list)
                        {
                            // The array header has only the header length. Its level equals the
                            // owner's level, which is how the reader finds the owner in
                            // curPointer.
                            headerClass = new Header(level, typeInfo);
                            // The array record is written before any of its items, which the
                            // reader needs in order to install the collection first.
                            ret.AddRange(WriteHeader(headerClass));

                            // The collection's single type argument decides whether items are
                            // written as bare values or as nested records.
                            var itemType = typeInfo.GetGenericArguments()[0];
                            foreach (object item in list)
                            {
                                // Items whose type lies in the System namespace, such as strings,
                                // get a bare header and value instead of a class record.
                                if (itemType.FullName.StartsWith("System"))
                                {
                                    // Item records sit one level below the array record, just like
                                    // class items.
                                    headerClass = new Header(level + 1, itemType);
                                    // Primitive items get their own header. For strings the length
                                    // adds the 4-byte prefix. Example: "ab" gives 8 + 2 + 4 = 14.
                                    headerClass.Length += Encoding.UTF8.GetByteCount(item.ToString());
                                    if (itemType.FullName.Contains("String") || itemType.FullName.Contains("Bytes"))
                                    {
                                        headerClass.Length += Marshal.SizeOf(typeof(Int32));
                                    }
                                    ret.AddRange(WriteHeader(headerClass));
                                    // For a string this writes the 4-byte prefix and the UTF-8
                                    // bytes that the header length above accounts for.
                                    ret.AddRange(WritePrimitiveType(item, itemType));
                                }
                                else
                                {
                                    // Class items are written as full records one level down, so
                                    // the array owner becomes their basePointer when reading.
                                    ret.AddRange(ClassToBytes(item, level + 1));
                                }
                            }
                        }
                        else
                        {
                            // A collection property whose value is not enumerable as objects
                            // (null, or a value-type collection) still gets an empty array header,
                            // so the reader installs an empty collection.
                            headerClass = new Header(level, typeInfo);
                            // Header only, at the owner's level, with the kind looked up from the
                            // declared collection type.
                            ret.AddRange(WriteHeader(headerClass));
                        }
                    }
                    else
                    {
                        // Value of a single reference property, which may be null.
                        var obj = curPropertyInfo.GetValue(propertyClass);
                        if (obj != null)
                        {
                            // Recursion: the child writes its own header at level + 1, and its own
                            // children below that.
                            ret.AddRange(ClassToBytes(obj, level + 1));
                        }
                        else
                        {
                            // A placeholder record at the child level with no payload. The
                            // reader's length guard skips it for most types, but creates container
                            // types such as Mailbox or Groups anyway.
                            headerClass = new Header(level + 1, typeInfo);
                            // Placeholder with length 8 and the kind of the declared property
                            // type.
                            ret.AddRange(WriteHeader(headerClass));
                        }
                    }
                }
            }
            // The caller appends this after its own output, and ToBytes returns it for the root.
            return ret;
        }

        private static bool InTypes(this object obj, IEnumerable<Type> types)
        {
            var t = obj.GetType();
            return types.Contains(t);
        }
    }
}
