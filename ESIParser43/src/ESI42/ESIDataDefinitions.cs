/*
 * Maps the model's .NET types to numeric type codes and builds a fixed-layout header that carries
 * one of those codes. TypeToDataTypeDict pairs element types with their collection types, and
 * DataType numbers them so that an element type gets an odd code and its collection the next even
 * code. The Header constructor looks up a runtime Type in that dictionary, falls back to dataNone
 * when the type is absent, and stores the code with a level and the header's own marshalled size.
 * InTypes is a separate helper that tests an object's exact runtime type against a set of types.
 * Header's constructor reads HEADER_SIZE and the dictionary, and the runtime initializes both
 * before that constructor body can use them.
 */
using ESIParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;

namespace ESI42
{
    /// <summary>
    /// Static container for the type-code tables. It must stay static and non-nested because it
    /// declares the InTypes extension method, which C# only allows in such a class.
    /// </summary>
    public static class ESIDataDefinitions
    {

        /// <summary>
        /// Returns true only when obj's exact runtime type appears in types. A subclass of a listed
        /// type, or an interface it implements, does not count, because whole Type objects are
        /// compared. For example, an ObservableCollection&lt;int&gt; instance matches a set
        /// containing typeof(ObservableCollection&lt;int&gt;) but not one containing only its base
        /// type typeof(Collection&lt;int&gt;).
        /// </summary>
        public static bool InTypes(this object obj, IEnumerable<Type> types)
        {
            // obj is dereferenced here, so calling the extension on a null reference throws
            // NullReferenceException instead of returning false.
            var t = obj.GetType();

            // Enumerable.Contains uses the collection's own Contains when types implements
            // ICollection<Type>, and otherwise scans the sequence, so a plain list costs one
            // linear pass per call. An empty set gives false, and a null set throws
            // ArgumentNullException.
            return types.Contains(t);
        }

        /// <summary>
        /// Marshal.SizeOf measures Header's unmanaged layout. A 4-byte int followed by two 2-byte
        /// UInt16 fields in sequential order gives 8 bytes, with Length at offset 0, Type at 4 and
        /// Level at 6. The value is computed once during type initialization. Adding, removing or
        /// reordering Header fields changes this size and those offsets.
        /// </summary>
        public static readonly int HEADER_SIZE = Marshal.SizeOf(typeof(Header));

        /// <summary>
        /// Lookups use exact runtime types, so a collection must be the very generic type listed
        /// here. For example, typeof(List&lt;byte&gt;) and typeof(byte[]) are not keys and resolve
        /// to no code. The collection initializer calls Add for each pair, so a repeated key throws
        /// during type initialization, and every member of ESIDataDefinitions then fails with
        /// TypeInitializationException. readonly only stops the field from being reassigned;
        /// entries can still be added or removed at run time, and Header sees such changes. Entry
        /// order does not affect lookups.
        /// </summary>
        public static readonly Dictionary<Type, DataType> TypeToDataTypeDict = new Dictionary<Type, DataType>()
        {
            { typeof(byte), DataType.dataByte },
            { typeof(ObservableCollection<byte>), DataType.dataByteArray },
            { typeof(int), DataType.dataInt },
            { typeof(ObservableCollection<int>), DataType.dataIntArray },
            { typeof(string), DataType.dataString },
            { typeof(ObservableCollection<string>), DataType.dataStringArray },
            { typeof(AccessType), DataType.dataAccessType },
            { typeof(ObservableCollection<AccessType>), DataType.dataAccessTypeArray },
            { typeof(AoE), DataType.dataAoE },
            { typeof(ObservableCollection<AoE>), DataType.dataAoEArray },
            { typeof(AoEInitCmd), DataType.dataAoEInitCmd },
            { typeof(ObservableCollection<AoEInitCmd>), DataType.dataAoEInitCmdArray },
            { typeof(ArrayInfoType), DataType.dataArrayInfoType },
            { typeof(ObservableCollection<ArrayInfoType>), DataType.dataArrayInfoTypeArray },
            { typeof(CauseRemedy), DataType.dataCauseRemedy },
            { typeof(ObservableCollection<CauseRemedy>), DataType.dataCauseRemedyArray },
            { typeof(ChannelInfo), DataType.dataChannelInfo },
            { typeof(ObservableCollection<ChannelInfo>), DataType.dataChannelInfoArray },
            { typeof(CoE), DataType.dataCoE },
            { typeof(ObservableCollection<CoE>), DataType.dataCoEArray },
            { typeof(CoEInitCmd), DataType.dataCoEInitCmd },
            { typeof(ObservableCollection<CoEInitCmd>), DataType.dataCoEInitCmdArray },
            { typeof(CoEInitCmdData), DataType.dataCoEInitCmdData },
            { typeof(ObservableCollection<CoEInitCmdData>), DataType.dataCoEInitCmdDataArray },
            { typeof(CoEObject), DataType.dataCoEObject },
            { typeof(ObservableCollection<CoEObject>), DataType.dataCoEObjectArray },
            { typeof(CycleTimeSync1Class), DataType.dataCycleTimeSync1Class },
            { typeof(ObservableCollection<CycleTimeSync1Class>), DataType.dataCycleTimeSync1ClassArray },
            { typeof(DataTypeType), DataType.dataDataTypeType },
            { typeof(ObservableCollection<DataTypeType>), DataType.dataDataTypeTypeArray },
            { typeof(Description), DataType.dataDescription },
            { typeof(ObservableCollection<Description>), DataType.dataDescriptionArray },
            { typeof(DeviceFeature), DataType.dataDeviceFeature },
            { typeof(ObservableCollection<DeviceFeature>), DataType.dataDeviceFeatureArray },
            { typeof(DeviceFeatureRegister), DataType.dataDeviceFeatureRegister },
            { typeof(ObservableCollection<DeviceFeatureRegister>), DataType.dataDeviceFeatureRegisterArray },
            { typeof(Devices), DataType.dataDevices },
            { typeof(ObservableCollection<Devices>), DataType.dataDevicesArray },
            { typeof(KSDeviceType), DataType.dataDeviceType },
            { typeof(ObservableCollection<KSDeviceType>), DataType.dataDeviceTypeArray },
            { typeof(DeviceTypeAlternativeType), DataType.dataDeviceTypeAlternativeType },
            { typeof(ObservableCollection<DeviceTypeAlternativeType>), DataType.dataDeviceTypeAlternativeTypeArray },
            { typeof(DeviceTypeDc), DataType.dataDeviceTypeDc },
            { typeof(ObservableCollection<DeviceTypeDc>), DataType.dataDeviceTypeDcArray },
            { typeof(DeviceTypeESC), DataType.dataDeviceTypeESC },
            { typeof(ObservableCollection<DeviceTypeESC>), DataType.dataDeviceTypeESCArray },
            { typeof(DeviceTypeFmmu), DataType.dataDeviceTypeFmmu },
            { typeof(ObservableCollection<DeviceTypeFmmu>), DataType.dataDeviceTypeFmmuArray },
            { typeof(DeviceTypeHideType), DataType.dataDeviceTypeHideType },
            { typeof(ObservableCollection<DeviceTypeHideType>), DataType.dataDeviceTypeHideTypeArray },
            { typeof(DeviceTypeMailbox), DataType.dataDeviceTypeMailbox },
            { typeof(ObservableCollection<DeviceTypeMailbox>), DataType.dataDeviceTypeMailboxArray },
            { typeof(DeviceTypeProfileType), DataType.dataDeviceTypeProfileType },
            { typeof(ObservableCollection<DeviceTypeProfileType>), DataType.dataDeviceTypeProfileTypeArray },
            { typeof(DeviceTypeSlots), DataType.dataDeviceTypeSlots },
            { typeof(ObservableCollection<DeviceTypeSlots>), DataType.dataDeviceTypeSlotsArray },
            { typeof(DeviceTypeSm), DataType.dataDeviceTypeSm },
            { typeof(ObservableCollection<DeviceTypeSm>), DataType.dataDeviceTypeSmArray },
            { typeof(DeviceTypeSu), DataType.dataDeviceTypeSu },
            { typeof(ObservableCollection<DeviceTypeSu>), DataType.dataDeviceTypeSuArray },
            { typeof(DeviceTypeSubDevice), DataType.dataDeviceTypeSubDevice },
            { typeof(ObservableCollection<DeviceTypeSubDevice>), DataType.dataDeviceTypeSubDeviceArray },
            { typeof(DeviceTypeType), DataType.dataDeviceTypeType },
            { typeof(ObservableCollection<DeviceTypeType>), DataType.dataDeviceTypeTypeArray },
            { typeof(DiagMessage), DataType.dataDiagMessage },
            { typeof(ObservableCollection<DiagMessage>), DataType.dataDiagMessageArray },
            { typeof(DiagMessageFlags), DataType.dataDiagMessageFlags },
            { typeof(ObservableCollection<DiagMessageFlags>), DataType.dataDiagMessageFlagsArray },
            { typeof(DiagnosticsType), DataType.dataDiagnosticsType },
            { typeof(ObservableCollection<DiagnosticsType>), DataType.dataDiagnosticsTypeArray },
            { typeof(DictionaryType), DataType.dataDictionaryType },
            { typeof(ObservableCollection<DictionaryType>), DataType.dataDictionaryTypeArray },
            { typeof(DictionaryTypeDataTypes), DataType.dataDictionaryTypeDataTypes },
            { typeof(ObservableCollection<DictionaryTypeDataTypes>), DataType.dataDictionaryTypeDataTypesArray },
            { typeof(DictionaryTypeObjects), DataType.dataDictionaryTypeObjects },
            { typeof(ObservableCollection<DictionaryTypeObjects>), DataType.dataDictionaryTypeObjectsArray },
            { typeof(DictionaryTypeUnitTypes), DataType.dataDictionaryTypeUnitTypes },
            { typeof(ObservableCollection<DictionaryTypeUnitTypes>), DataType.dataDictionaryTypeUnitTypesArray },
            { typeof(EepromType), DataType.dataEepromType },
            { typeof(ObservableCollection<EepromType>), DataType.dataEepromTypeArray },
            { typeof(EepromTypeCategory), DataType.dataEepromTypeCategory },
            { typeof(ObservableCollection<EepromTypeCategory>), DataType.dataEepromTypeCategoryArray },
            { typeof(Electrical), DataType.dataElectrical },
            { typeof(ObservableCollection<Electrical>), DataType.dataElectricalArray },
            { typeof(EnumInfoType), DataType.dataEnumInfoType },
            { typeof(ObservableCollection<EnumInfoType>), DataType.dataEnumInfoTypeArray },
            { typeof(EoE), DataType.dataEoE },
            { typeof(ObservableCollection<EoE>), DataType.dataEoEArray },
            { typeof(EoEInitCmd), DataType.dataEoEInitCmd },
            { typeof(ObservableCollection<EoEInitCmd>), DataType.dataEoEInitCmdArray },
            { typeof(EtherCATController), DataType.dataEtherCATController },
            { typeof(ObservableCollection<EtherCATController>), DataType.dataEtherCATControllerArray },
            { typeof(EtherCATInfo), DataType.dataEtherCATInfo },
            { typeof(List<EtherCATInfo>), DataType.dataEtherCATInfoArray },
            { typeof(ExecutionUnit), DataType.dataExecutionUnit },
            { typeof(ObservableCollection<ExecutionUnit>), DataType.dataExecutionUnitArray },
            { typeof(FoE), DataType.dataFoE },
            { typeof(ObservableCollection<FoE>), DataType.dataFoEArray },
            { typeof(Groups), DataType.dataGroups },
            { typeof(ObservableCollection<Groups>), DataType.dataGroupsArray },
            { typeof(GroupType), DataType.dataGroupType },
            { typeof(ObservableCollection<GroupType>), DataType.dataGroupTypeArray },
            { typeof(InfoType), DataType.dataInfoType },
            { typeof(ObservableCollection<InfoType>), DataType.dataInfoTypeArray },
            { typeof(InfoTypeMailbox), DataType.dataInfoTypeMailbox },
            { typeof(ObservableCollection<InfoTypeMailbox>), DataType.dataInfoTypeMailboxArray },
            { typeof(InfoTypeMailboxTimeout), DataType.dataInfoTypeMailboxTimeout },
            { typeof(ObservableCollection<InfoTypeMailboxTimeout>), DataType.dataInfoTypeMailboxTimeoutArray },
            { typeof(InfoTypeStateMachine), DataType.dataInfoTypeStateMachine },
            { typeof(ObservableCollection<InfoTypeStateMachine>), DataType.dataInfoTypeStateMachineArray },
            { typeof(InfoTypeStateMachineBehavior), DataType.dataInfoTypeStateMachineBehavior },
            { typeof(ObservableCollection<InfoTypeStateMachineBehavior>), DataType.dataInfoTypeStateMachineBehaviorArray },
            { typeof(ModuleClass), DataType.dataModuleClass },
            { typeof(ObservableCollection<ModuleClass>), DataType.dataModuleClassArray },
            { typeof(ModuleIdent), DataType.dataModuleIdent },
            { typeof(ObservableCollection<ModuleIdent>), DataType.dataModuleIdentArray },
            { typeof(ModuleMailboxCoE), DataType.dataModuleMailboxCoE },
            { typeof(ObservableCollection<ModuleMailboxCoE>), DataType.dataModuleMailboxCoEArray },
            { typeof(ModuleMailboxCoEInitCmd), DataType.dataModuleMailboxCoEInitCmd },
            { typeof(ObservableCollection<ModuleMailboxCoEInitCmd>), DataType.dataModuleMailboxCoEInitCmdArray },
            { typeof(ModuleMailboxCoEInitCmdIndex), DataType.dataModuleMailboxCoEInitCmdIndex },
            { typeof(ObservableCollection<ModuleMailboxCoEInitCmdIndex>), DataType.dataModuleMailboxCoEInitCmdIndexArray },
            { typeof(Modules), DataType.dataModules },
            { typeof(ObservableCollection<Modules>), DataType.dataModulesArray },
            { typeof(ModuleType), DataType.dataModuleType },
            { typeof(ObservableCollection<ModuleType>), DataType.dataModuleTypeArray },
            { typeof(KSModuleType), DataType.dataKSModuleType },
            { typeof(ObservableCollection<KSModuleType>), DataType.dataKSModuleTypeArray },
            { typeof(ModuleTypeMailbox), DataType.dataModuleTypeMailbox },
            { typeof(ObservableCollection<ModuleTypeMailbox>), DataType.dataModuleTypeMailboxArray },
            { typeof(ModuleTypeType), DataType.dataModuleTypeType },
            { typeof(ObservableCollection<ModuleTypeType>), DataType.dataModuleTypeTypeArray },
            { typeof(ObjectInfoType), DataType.dataObjectInfoType },
            { typeof(ObservableCollection<ObjectInfoType>), DataType.dataObjectInfoTypeArray },
            { typeof(ObjectInfoTypeSubItem), DataType.dataObjectInfoTypeSubItem },
            { typeof(ObservableCollection<ObjectInfoTypeSubItem>), DataType.dataObjectInfoTypeSubItemArray },
            { typeof(ObjectType), DataType.dataObjectType },
            { typeof(ObservableCollection<ObjectType>), DataType.dataObjectTypeArray },
            { typeof(ObjectTypeFlags), DataType.dataObjectTypeFlags },
            { typeof(ObservableCollection<ObjectTypeFlags>), DataType.dataObjectTypeFlagsArray },
            { typeof(ObjectTypeIndex), DataType.dataObjectTypeIndex },
            { typeof(ObservableCollection<ObjectTypeIndex>), DataType.dataObjectTypeIndexArray },
            { typeof(OpMode), DataType.dataOpMode },
            { typeof(ObservableCollection<OpMode>), DataType.dataOpModeArray },
            { typeof(OpModeCycleTimeSync0), DataType.dataOpModeCycleTimeSync0 },
            { typeof(ObservableCollection<OpModeCycleTimeSync0>), DataType.dataOpModeCycleTimeSync0Array },
            { typeof(OpModeShiftTimeSync0Class), DataType.dataOpModeShiftTimeSync0Class },
            { typeof(ObservableCollection<OpModeShiftTimeSync0Class>), DataType.dataOpModeShiftTimeSync0ClassArray },
            { typeof(OpModeSm), DataType.dataOpModeSm },
            { typeof(ObservableCollection<OpModeSm>), DataType.dataOpModeSmArray },
            { typeof(OpModeSmCycleTime), DataType.dataOpModeSmCycleTime },
            { typeof(ObservableCollection<OpModeSmCycleTime>), DataType.dataOpModeSmCycleTimeArray },
            { typeof(OpModeSmPdo), DataType.dataOpModeSmPdo },
            { typeof(ObservableCollection<OpModeSmPdo>), DataType.dataOpModeSmPdoArray },
            { typeof(OpModeSmShiftTime), DataType.dataOpModeSmShiftTime },
            { typeof(ObservableCollection<OpModeSmShiftTime>), DataType.dataOpModeSmShiftTimeArray },
            { typeof(ParentGroupType), DataType.dataParentGroupType },
            { typeof(ObservableCollection<ParentGroupType>), DataType.dataParentGroupTypeArray },
            { typeof(PdoType), DataType.dataPdoType },
            { typeof(ObservableCollection<PdoType>), DataType.dataPdoTypeArray },
            { typeof(PdoTypeEntry), DataType.dataPdoTypeEntry },
            { typeof(ObservableCollection<PdoTypeEntry>), DataType.dataPdoTypeEntryArray },
            { typeof(PdoTypeEntryDataType), DataType.dataPdoTypeEntryDataType },
            { typeof(ObservableCollection<PdoTypeEntryDataType>), DataType.dataPdoTypeEntryDataTypeArray },
            { typeof(PdoTypeExclude), DataType.dataPdoTypeExclude },
            { typeof(ObservableCollection<PdoTypeExclude>), DataType.dataPdoTypeExcludeArray },
            { typeof(PdoTypeIndex), DataType.dataPdoTypeIndex },
            { typeof(ObservableCollection<PdoTypeIndex>), DataType.dataPdoTypeIndexArray },
            { typeof(PhysicsTypeClass), DataType.dataPhysicsTypeClass },
            { typeof(ObservableCollection<PhysicsTypeClass>), DataType.dataPhysicsTypeClassArray },
            { typeof(Port), DataType.dataPort },
            { typeof(ObservableCollection<Port>), DataType.dataPortArray },
            { typeof(ProfileType), DataType.dataProfileType },
            { typeof(ObservableCollection<ProfileType>), DataType.dataProfileTypeArray },
            { typeof(ProfileTypeChannelInfo), DataType.dataProfileTypeChannelInfo },
            { typeof(ObservableCollection<ProfileTypeChannelInfo>), DataType.dataProfileTypeChannelInfoArray },
            { typeof(ESIParser.Properties), DataType.dataProperties },
            { typeof(ObservableCollection<ESIParser.Properties>), DataType.dataPropertiesArray },
            { typeof(PropertyType), DataType.dataPropertyType },
            { typeof(ObservableCollection<PropertyType>), DataType.dataPropertyTypeArray },
            { typeof(ShiftTimeSync1Class), DataType.dataShiftTimeSync1Class },
            { typeof(ObservableCollection<ShiftTimeSync1Class>), DataType.dataShiftTimeSync1ClassArray },
            { typeof(SlotGroupData), DataType.dataSlotGroupData },
            { typeof(ObservableCollection<SlotGroupData>), DataType.dataSlotGroupDataArray },
            { typeof(SlotSelections), DataType.dataSlotSelections },
            { typeof(ObservableCollection<SlotSelections>), DataType.dataSlotSelectionsArray },
            { typeof(SlotType), DataType.dataSlotType },
            { typeof(ObservableCollection<SlotType>), DataType.dataSlotTypeArray },
            { typeof(SoE), DataType.dataSoE },
            { typeof(ObservableCollection<SoE>), DataType.dataSoEArray },
            { typeof(SoEInitCmd), DataType.dataSoEInitCmd },
            { typeof(ObservableCollection<SoEInitCmd>), DataType.dataSoEInitCmdArray },
            { typeof(StateMachineTimeout), DataType.dataStateMachineTimeout },
            { typeof(ObservableCollection<StateMachineTimeout>), DataType.dataStateMachineTimeoutArray },
            { typeof(SubItemType), DataType.dataSubItemType },
            { typeof(ObservableCollection<SubItemType>), DataType.dataSubItemTypeArray },
            { typeof(SubItemTypeFlags), DataType.dataSubItemTypeFlags },
            { typeof(ObservableCollection<SubItemTypeFlags>), DataType.dataSubItemTypeFlagsArray },
            { typeof(UnitTypeType), DataType.dataUnitTypeType },
            { typeof(ObservableCollection<UnitTypeType>), DataType.dataUnitTypeTypeArray },
            { typeof(VendorSpecificType), DataType.dataVendorSpecificType },
            { typeof(ObservableCollection<VendorSpecificType>), DataType.dataVendorSpecificTypeArray },
            { typeof(VendorType), DataType.dataVendorType },
            { typeof(ObservableCollection<VendorType>), DataType.dataVendorTypeArray },
            { typeof(VoE), DataType.dataVoE },
            { typeof(ObservableCollection<VoE>), DataType.dataVoEArray },
            { typeof(XmlType), DataType.dataXmlType },
            { typeof(ObservableCollection<XmlType>), DataType.dataXmlTypeArray },
            { typeof(KSPdoConfiguration), DataType.dataKSPdoConfiguration },
            { typeof(ObservableCollection<KSPdoConfiguration>), DataType.dataKSPdoConfigurationArray },
            { typeof(KSDataHeader), DataType.dataKSHeader },
            { typeof(ObservableCollection<KSDataHeader>), DataType.dataKSHeaderArray },
            { typeof(KSCoEInitCommand), DataType.dataKSCoEInitCmd },
            { typeof(ObservableCollection<KSCoEInitCommand>), DataType.dataKSCoEInitCmdArray },
            { typeof(KSPdoType), DataType.dataKSPdoType },
            { typeof(ObservableCollection<KSPdoType>), DataType.dataKSPdoTypeArray },
            { typeof(KSPdoAssignmentEntry), DataType.dataKSPdoAssignmentEntry },
            { typeof(ObservableCollection<KSPdoAssignmentEntry>), DataType.dataKSPdoAssignmentEntryArray },
            { typeof(ModulePdoGroup), DataType.dataModulePdoGroup },
            { typeof(ObservableCollection<ModulePdoGroup>), DataType.dataModulePdoGroupArray }
        };

        /// <summary>
        /// Sequential layout keeps the fields in declared order when marshalled, which the 8-byte
        /// size and the offsets computed for HEADER_SIZE depend on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Header
        {

            /// <summary>
            /// The constructor sets this to HEADER_SIZE (8), which counts only the header itself
            /// and nothing for any payload. A default value such as new Header() or default(Header)
            /// leaves this 0, along with Type and Level.
            /// </summary>
            public int Length;
            /// <summary>
            /// Holds a DataType code narrowed from 32 to 16 bits. Every code defined below is at
            /// most 220, so the narrowing keeps each one intact, but a code above 65535 would not
            /// fit.
            /// </summary>
            public UInt16 Type;
            /// <summary>
            /// Holds the level passed to the constructor, narrowed to 16 bits.
            /// </summary>
            public UInt16 Level;

            /// <summary>
            /// Builds a header for a value whose Type is given, which must be the exact key type
            /// used in the dictionary. Tracing typeof(ObservableCollection&lt;Port&gt;) with level
            /// 2: Length becomes 8, Type becomes 170 and Level becomes 2. An unmapped type produces
            /// Type 0 without any error.
            /// </summary>
            public Header(int level, Type type)
            {
                // Uses the precomputed marshalled size instead of calling Marshal.SizeOf on every
                // construction.
                Length = HEADER_SIZE;
                // Declared without a value, because TryGetValue assigns it on both the hit and the
                // miss path.
                ESIDataDefinitions.DataType tmpType;
                // On a miss, TryGetValue sets tmpType to default(DataType), which is dataNone (0).
                // The returned bool is ignored, so unknown types are tagged 0 without complaint. A
                // null type throws ArgumentNullException here.
                TypeToDataTypeDict.TryGetValue(type, out tmpType);
                // Converts the UInt32-based enum to the 16-bit field. For example, dataPortArray
                // (170) is stored as 170.
                Type = (UInt16)tmpType;
                // The int keeps only its low 16 bits unless the build turns on overflow checking,
                // in which case out-of-range values throw OverflowException. Without checking,
                // level 3 stays 3, -1 becomes 65535 and 65536 becomes 0.
                Level = (UInt16)level;
            }
        }

        /// <summary>
        /// These are the codes written into Header.Type. The underlying type is UInt32, but the
        /// header keeps only 16 bits. dataNone is 0, each element type takes an odd number and its
        /// collection the following even number, for example dataPort 169 and dataPortArray 170.
        /// Each member is assigned explicitly, so reordering members leaves the codes unchanged,
        /// but renumbering one changes the value a Header carries for its type.
        /// </summary>
        public enum DataType : UInt32
        {
            /// <summary>
            /// No dictionary entry maps to this code. It is what Header stores for any type missing
            /// from TypeToDataTypeDict, so it also stands for an unknown type.
            /// </summary>
            dataNone = 0,
            /// <summary>
            /// The primitive and string codes come first: byte, int and string, each followed by
            /// the code keyed by its ObservableCollection form.
            /// </summary>
            dataByte = 1,
            dataByteArray = 2,
            dataInt = 3,
            dataIntArray = 4,
            dataString = 5,
            dataStringArray = 6,
            dataAccessType = 7,
            dataAccessTypeArray = 8,
            dataAoE = 9,
            dataAoEArray = 10,
            dataAoEInitCmd = 11,
            dataAoEInitCmdArray = 12,
            dataArrayInfoType = 13,
            dataArrayInfoTypeArray = 14,
            dataCauseRemedy = 15,
            dataCauseRemedyArray = 16,
            dataChannelInfo = 17,
            dataChannelInfoArray = 18,
            dataCoE = 19,
            dataCoEArray = 20,
            dataCoEInitCmd = 21,
            dataCoEInitCmdArray = 22,
            dataCoEInitCmdData = 23,
            dataCoEInitCmdDataArray = 24,
            dataCoEObject = 25,
            dataCoEObjectArray = 26,
            dataCycleTimeSync1Class = 27,
            dataCycleTimeSync1ClassArray = 28,
            dataDataTypeType = 29,
            dataDataTypeTypeArray = 30,
            dataDescription = 31,
            dataDescriptionArray = 32,
            dataDeviceFeature = 33,
            dataDeviceFeatureArray = 34,
            dataDeviceFeatureRegister = 35,
            dataDeviceFeatureRegisterArray = 36,
            dataDevices = 37,
            dataDevicesArray = 38,
            /// <summary>
            /// The dictionary keys this code by KSDeviceType and the next code, 40, by
            /// ObservableCollection&lt;KSDeviceType&gt;.
            /// </summary>
            dataDeviceType = 39,
            dataDeviceTypeArray = 40,
            dataDeviceTypeAlternativeType = 41,
            dataDeviceTypeAlternativeTypeArray = 42,
            dataDeviceTypeDc = 43,
            dataDeviceTypeDcArray = 44,
            dataDeviceTypeESC = 45,
            dataDeviceTypeESCArray = 46,
            dataDeviceTypeFmmu = 47,
            dataDeviceTypeFmmuArray = 48,
            dataDeviceTypeHideType = 49,
            dataDeviceTypeHideTypeArray = 50,
            dataDeviceTypeMailbox = 51,
            dataDeviceTypeMailboxArray = 52,
            dataDeviceTypeProfileType = 53,
            dataDeviceTypeProfileTypeArray = 54,
            dataDeviceTypeSlots = 55,
            dataDeviceTypeSlotsArray = 56,
            dataDeviceTypeSm = 57,
            dataDeviceTypeSmArray = 58,
            dataDeviceTypeSu = 59,
            dataDeviceTypeSuArray = 60,
            dataDeviceTypeSubDevice = 61,
            dataDeviceTypeSubDeviceArray = 62,
            dataDeviceTypeType = 63,
            dataDeviceTypeTypeArray = 64,
            dataDiagMessage = 65,
            dataDiagMessageArray = 66,
            dataDiagMessageFlags = 67,
            dataDiagMessageFlagsArray = 68,
            dataDiagnosticsType = 69,
            dataDiagnosticsTypeArray = 70,
            dataDictionaryType = 71,
            dataDictionaryTypeArray = 72,
            dataDictionaryTypeDataTypes = 73,
            dataDictionaryTypeDataTypesArray = 74,
            dataDictionaryTypeObjects = 75,
            dataDictionaryTypeObjectsArray = 76,
            dataDictionaryTypeUnitTypes = 77,
            dataDictionaryTypeUnitTypesArray = 78,
            dataEepromType = 79,
            dataEepromTypeArray = 80,
            dataEepromTypeCategory = 81,
            dataEepromTypeCategoryArray = 82,
            dataElectrical = 83,
            dataElectricalArray = 84,
            dataEnumInfoType = 85,
            dataEnumInfoTypeArray = 86,
            dataEoE = 87,
            dataEoEArray = 88,
            dataEoEInitCmd = 89,
            dataEoEInitCmdArray = 90,
            dataEtherCATController = 91,
            dataEtherCATControllerArray = 92,
            /// <summary>
            /// The dictionary keys 93 by EtherCATInfo.
            /// </summary>
            dataEtherCATInfo = 93,
            /// <summary>
            /// Unlike every other collection code, 94 is keyed by List&lt;EtherCATInfo&gt; rather
            /// than an ObservableCollection. An ObservableCollection&lt;EtherCATInfo&gt; therefore
            /// finds no entry and gets dataNone.
            /// </summary>
            dataEtherCATInfoArray = 94,
            dataExecutionUnit = 95,
            dataExecutionUnitArray = 96,
            dataFoE = 97,
            dataFoEArray = 98,
            dataGroups = 99,
            dataGroupsArray = 100,
            dataGroupType = 101,
            dataGroupTypeArray = 102,
            dataInfoType = 103,
            dataInfoTypeArray = 104,
            dataInfoTypeMailbox = 105,
            dataInfoTypeMailboxArray = 106,
            dataInfoTypeMailboxTimeout = 107,
            dataInfoTypeMailboxTimeoutArray = 108,
            dataInfoTypeStateMachine = 109,
            dataInfoTypeStateMachineArray = 110,
            dataInfoTypeStateMachineBehavior = 111,
            dataInfoTypeStateMachineBehaviorArray = 112,
            dataModuleClass = 113,
            dataModuleClassArray = 114,
            dataModuleIdent = 115,
            dataModuleIdentArray = 116,
            dataModuleMailboxCoE = 117,
            dataModuleMailboxCoEArray = 118,
            dataModuleMailboxCoEInitCmd = 119,
            dataModuleMailboxCoEInitCmdArray = 120,
            dataModuleMailboxCoEInitCmdIndex = 121,
            dataModuleMailboxCoEInitCmdIndexArray = 122,
            dataModules = 123,
            dataModulesArray = 124,
            /// <summary>
            /// ModuleType and KSModuleType are separate keys. ModuleType gets 125 and 126, while
            /// KSModuleType gets 217 and 218 near the end of this enum, even though its dictionary
            /// entries sit next to ModuleType's.
            /// </summary>
            dataModuleType = 125,
            dataModuleTypeArray = 126,
            dataModuleTypeMailbox = 127,
            dataModuleTypeMailboxArray = 128,
            dataModuleTypeType = 129,
            dataModuleTypeTypeArray = 130,
            dataObjectInfoType = 131,
            dataObjectInfoTypeArray = 132,
            dataObjectInfoTypeSubItem = 133,
            dataObjectInfoTypeSubItemArray = 134,
            dataObjectType = 135,
            dataObjectTypeArray = 136,
            dataObjectTypeFlags = 137,
            dataObjectTypeFlagsArray = 138,
            dataObjectTypeIndex = 139,
            dataObjectTypeIndexArray = 140,
            dataOpMode = 141,
            dataOpModeArray = 142,
            dataOpModeCycleTimeSync0 = 143,
            dataOpModeCycleTimeSync0Array = 144,
            dataOpModeShiftTimeSync0Class = 145,
            dataOpModeShiftTimeSync0ClassArray = 146,
            dataOpModeSm = 147,
            dataOpModeSmArray = 148,
            dataOpModeSmCycleTime = 149,
            dataOpModeSmCycleTimeArray = 150,
            dataOpModeSmPdo = 151,
            dataOpModeSmPdoArray = 152,
            dataOpModeSmShiftTime = 153,
            dataOpModeSmShiftTimeArray = 154,
            dataParentGroupType = 155,
            dataParentGroupTypeArray = 156,
            dataPdoType = 157,
            dataPdoTypeArray = 158,
            dataPdoTypeEntry = 159,
            dataPdoTypeEntryArray = 160,
            dataPdoTypeEntryDataType = 161,
            dataPdoTypeEntryDataTypeArray = 162,
            dataPdoTypeExclude = 163,
            dataPdoTypeExcludeArray = 164,
            dataPdoTypeIndex = 165,
            dataPdoTypeIndexArray = 166,
            dataPhysicsTypeClass = 167,
            dataPhysicsTypeClassArray = 168,
            dataPort = 169,
            dataPortArray = 170,
            dataProfileType = 171,
            dataProfileTypeArray = 172,
            dataProfileTypeChannelInfo = 173,
            dataProfileTypeChannelInfoArray = 174,
            /// <summary>
            /// The dictionary key for this code is written as ESIParser.Properties, and its
            /// collection code 176 is keyed by ObservableCollection&lt;ESIParser.Properties&gt;.
            /// </summary>
            dataProperties = 175,
            dataPropertiesArray = 176,
            dataPropertyType = 177,
            dataPropertyTypeArray = 178,
            dataShiftTimeSync1Class = 179,
            dataShiftTimeSync1ClassArray = 180,
            dataSlotGroupData = 181,
            dataSlotGroupDataArray = 182,
            dataSlotSelections = 183,
            dataSlotSelectionsArray = 184,
            dataSlotType = 185,
            dataSlotTypeArray = 186,
            dataSoE = 187,
            dataSoEArray = 188,
            dataSoEInitCmd = 189,
            dataSoEInitCmdArray = 190,
            dataStateMachineTimeout = 191,
            dataStateMachineTimeoutArray = 192,
            dataSubItemType = 193,
            dataSubItemTypeArray = 194,
            dataSubItemTypeFlags = 195,
            dataSubItemTypeFlagsArray = 196,
            dataUnitTypeType = 197,
            dataUnitTypeTypeArray = 198,
            dataVendorSpecificType = 199,
            dataVendorSpecificTypeArray = 200,
            dataVendorType = 201,
            dataVendorTypeArray = 202,
            dataVoE = 203,
            dataVoEArray = 204,
            dataXmlType = 205,
            dataXmlTypeArray = 206,
            /// <summary>
            /// Codes from 207 onward keep the same odd/even pairing for the KS-prefixed types and
            /// ModulePdoGroup.
            /// </summary>
            dataKSPdoConfiguration = 207,
            dataKSPdoConfigurationArray = 208,
            /// <summary>
            /// The dictionary keys this code by KSDataHeader.
            /// </summary>
            dataKSHeader = 209,
            dataKSHeaderArray = 210,
            /// <summary>
            /// The dictionary keys this code by KSCoEInitCommand.
            /// </summary>
            dataKSCoEInitCmd = 211,
            dataKSCoEInitCmdArray = 212,
            dataKSPdoType = 213,
            dataKSPdoTypeArray = 214,
            dataKSPdoAssignmentEntry = 215,
            dataKSPdoAssignmentEntryArray = 216,
            dataKSModuleType = 217,
            dataKSModuleTypeArray = 218,
            /// <summary>
            /// This is the highest code, 220. A new pair would continue at 221 and 222 and needs
            /// matching dictionary entries, or Header will store 0 for the new types.
            /// </summary>
            dataModulePdoGroup = 219,
            dataModulePdoGroupArray = 220

        }
    }
}
