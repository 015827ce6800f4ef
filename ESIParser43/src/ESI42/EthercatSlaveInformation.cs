/*
 * Turns an EtherCAT slave information XML stream into an EtherCATInfo object graph by walking the
 * DOM with one static reader per element type. The constructor loads the stream and picks the
 * top-level element; each Read method then fills the object it is handed from that node's
 * attributes and child elements, creating child objects and passing them down to the matching
 * reader, so data moves strictly downward through the recursion. Single-valued children are
 * assigned, so a repeated element overwrites the earlier one, while repeating children are
 * appended to collections that are created only when the first item appears. Localized texts pass
 * through ReadNameType and are compared with PreferedLanguage, so a preferred-language text
 * replaces whatever came first. The only state shared between readers is the EtherCATInfo instance
 * in _etherCATInfo, which is exposed through a property that raises PropertyChanged when it is
 * replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ESIParser;

namespace ESI42
{
    /// <summary>
    /// Parsing happens entirely in the constructor, so an instance exists only for a stream that
    /// contained a recognized top-level element. PropertyChanged here covers only replacement of
    /// the whole EtherCATInfo; nested objects are filled in place, and any change notification for
    /// them belongs to their own types, not to this class.
    /// </summary>
    public class EthercatSlaveInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Windows locale identifiers (LCIDs) for the languages a localized text may carry. In the
        /// shown readers, a text's language id is compared only with PreferedLanguage, which is set
        /// to one of these.
        /// </summary>
        private const uint English_Australia = 0xC09;
        private const uint English_United_States = 0x0409;
        private const uint English_United_Kingdom = 0x0809;
        private const uint German_Germany = 0x0407;
        private const uint German_Switzerland = 0x0807;
        private const uint French_France = 0x040C;
        private const uint French_Canada = 0x0C0C;
        private const uint Chinese_Hong_Kong_SAR = 0x0C04;
        private const uint Chinese_PRC = 0x0804;
        private const uint Chinese_Singapore = 0x1004;
        private const uint Chinese_Taiwan = 0x0404;
        private const uint Japanese = 0x0411;
        private const uint Dutch_Netherlands = 0x0413;
        private const uint Italian_Italy = 0x0410;
        private const uint Catalan = 0x0403;
        private const uint Norwegian_Bokmal = 0x0414;
        private const uint Norwegian_Nynorsk = 0x0814;
        private const uint Portuguese_Portugal = 0x0816;
        private const uint Swedish = 0x041D;
        private const uint Spanish_Traditional_Sort = 0x040A;
        private const uint Russian = 0x0419;
        /// <summary>
        /// The language whose texts win over others. A Name, Comment, URL or similar element tagged
        /// with this id replaces an earlier text, while a text in any other language is stored only
        /// if nothing non-empty is stored yet. Changing this constant changes every such selection
        /// in the file at once.
        /// </summary>
        private const uint PreferedLanguage = English_United_States;

        #region Public Class Members

        /// <summary>
        /// Root of the parsed object graph. Callers that replace it through this setter notify
        /// listeners; the parsing code writes into the existing instance instead and so raises
        /// nothing.
        /// </summary>
        public EtherCATInfo EtherCATInfomation
        {
            get { return _etherCATInfo; }
            set
            {
                // The static object.Equals is null-safe and defers to EtherCATInfo's own Equals.
                // Assigning the same instance again is therefore silent, and no event fires for a
                // no-op.
                if (Equals(_etherCATInfo, value)) return;
                _etherCATInfo = value;
                // Called with no argument: CallerMemberName supplies "EtherCATInfomation" as the
                // property name.
                OnNotifyPropertyChanged();
            }
        }

        #endregion Public Class Members

        #region private Class Members

        /// <summary>
        /// Created up front so that the constructor's readers have a non-null target to fill. They
        /// write into this instance directly, not through the setter, so no PropertyChanged is
        /// raised during construction.
        /// </summary>
        private EtherCATInfo _etherCATInfo = new EtherCATInfo();

        #endregion private Class Members

        /// <summary>
        /// Loads the whole stream, then inspects each node at the document's top level. Malformed
        /// XML makes Load throw before any reading starts. An exception from any nested reader,
        /// including FormatXML, also escapes the constructor. A document with neither recognized
        /// element throws at the end, so a constructed instance has had at least one of the two
        /// read into it.
        /// </summary>
        public EthercatSlaveInformation(Stream stream)
        {
            var document = new XmlDocument();
            document.Load(stream);
            var informationRead = false;
            // document.ChildNodes also contains the XML declaration, comments and processing
            // instructions. Their names match no case and fall through the switch untouched.
            foreach (XmlNode childNode in document.ChildNodes)
            {
                // Matching is case-insensitive only at this level: EtherCATInfo and ETHERCATINFO
                // both match. Every nested reader switches on the exact, case-sensitive element
                // name.
                switch (childNode.Name.ToLower(CultureInfo.InvariantCulture))
                {
                    case "ethercatinfo":
                        // Both branches set the same flag. An EtherCATInfo element is therefore
                        // refused after any earlier recognized element, whether that was another
                        // EtherCATInfo or an EtherCATModule.
                        if (informationRead)
                            throw new Exception("Ethercat information already provided.");
                        // Fills the existing root instead of a new object. Descriptions, Vendor
                        // and InfoReference are replaced when the element has them and are left as
                        // they were otherwise.
                        ReadEtherCATInfo(childNode, EtherCATInfomation);
                        informationRead = true;
                        break;
                    case "ethercatmodule":
                        // Module elements may repeat. Each one adds its modules to the same
                        // Modules collection and replaces the Vendor. Once one has been read, an
                        // EtherCATInfo element is refused.
                        ReadEtherCATModule(childNode, EtherCATInfomation);
                        informationRead = true;
                        break;
                }
            }

            // Reached with the flag unset when the top level held neither element name, for
            // example when the root has a different name.
            if (!informationRead)
                throw new Exception("No ethercat information provided.");
        }

        #region Private Methods

        /// <summary>
        /// Used for the Access child of object flags and subitem flags. The element's own text
        /// becomes the access value, and the two optional attributes add restrictions. An attribute
        /// that is missing leaves its property untouched.
        /// </summary>
        private static void ReadAccessType(XmlNode node, AccessType accessType)
        {
            accessType.Access = node.ReadStringType();
            // XmlNode.Attributes is null for non-element nodes. Returning here keeps the Access
            // text that has already been read.
            if (node.Attributes == null)
                return;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name)
                {
                    case "ReadRestrictions":
                        accessType.ReadRestrictions = attribute.ReadNMTokenType();
                        break;
                    case "WriteRestrictions":
                        accessType.WriteRestrictions = attribute.ReadNMTokenType();
                        break;
                }
            }
        }


        /// <summary>
        /// Called for the AoE child of a device mailbox. It reads three boolean attributes, then
        /// appends one AoEInitCmd per InitCmd child in document order. The InitCmd collection stays
        /// null when there are no commands, so consumers must check for null rather than for an
        /// empty list.
        /// </summary>
        private static void ReadAoE(XmlNode node, AoE aoE)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "AdsRouter":
                            aoE.AdsRouter = attribute.ReadBooleanType();
                            break;
                        case "GenerateOwnNetId":
                            aoE.GenerateOwnNetId = attribute.ReadBooleanType();
                            break;
                        case "InitializeOwnNetId":
                            aoE.InitializeOwnNetId = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            // Walks the children separately from the attributes, so the two never interfere,
            // whichever order they appear in the markup.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Whitespace text nodes ("#text"), comments and any other element names are
                // skipped here.
                if (childNode.Name != "InitCmd") continue;
                var initCmd = new AoEInitCmd();
                ReadAoEInitCmd(childNode, initCmd);
                // ??= creates the collection on the first InitCmd only. Later commands reuse it,
                // and null keeps meaning that no command was present.
                aoE.InitCmd ??= new ObservableCollection<AoEInitCmd>();
                aoE.InitCmd.Add(initCmd);
            }
        }


        /// <summary>
        /// Builds one AoE init command from its child elements. A repeated Comment, Data or
        /// Transition element overwrites the earlier one, so the last occurrence wins. Children
        /// that are missing leave their fields untouched.
        /// </summary>
        private static void ReadAoEInitCmd(XmlNode node, AoEInitCmd aoEInitCmd)
        {
            foreach (XmlNode eoeNode in node.ChildNodes)
            {
                switch (eoeNode.Name)
                {
                    case "Comment":
                        aoEInitCmd.Comment = eoeNode.ReadStringType();
                        break;
                    case "Data":
                        // The payload goes through ReadHexBinary, the same helper used for every
                        // Data and binary field in this file.
                        aoEInitCmd.Data = eoeNode.ReadHexBinary();
                        break;
                    case "Transition":
                        aoEInitCmd.Transition = eoeNode.ReadNMTokenType();
                        break;
                }
            }
        }


        /// <summary>
        /// Called for ArrayInfo inside a data type. Elements and LBound are read as integers. If
        /// either child is absent, its property keeps whatever ArrayInfoType starts with.
        /// </summary>
        private static void ReadArrayInfoType(XmlNode node, ArrayInfoType arrayInfoType)
        {
            foreach (XmlNode arrayNode in node.ChildNodes)
            {
                switch (arrayNode.Name)
                {
                    case "Elements":
                        arrayInfoType.Elements = arrayNode.ReadInt();
                        break;
                    case "LBound":
                        arrayInfoType.LBound = arrayNode.ReadInt();
                        break;
                }
            }

        }


        /// <summary>
        /// Called for each CauseRemedy of a diagnostic message. It reads the Idx attribute as text,
        /// then localized Cause and Remedy texts. For each of the two texts, the first one found is
        /// kept unless a later one is in PreferedLanguage. Example: Cause in 0x0407 then in 0x0409
        /// ends with the 0x0409 text. In the reverse order it also ends with the 0x0409 text,
        /// because the 0x0407 one is skipped once a value is stored.
        /// </summary>
        private static void ReadCauseRemedy(XmlNode node, CauseRemedy causeRemedy)
        {
            // Attributes
            if (node.Attributes != null)
            {
                // Idx is kept as a string and is not parsed as a number.
                foreach (XmlAttribute attribute in node.Attributes)
                    if (attribute.Name == "Idx")
                        causeRemedy.Idx = attribute.ReadStringType();
            }

            // Elements
            foreach (XmlNode ksDeviceNode in node.ChildNodes)
            {
                switch (ksDeviceNode.Name)
                {
                    case "Cause":
                        {
                            // ReadNameType returns the text and reports that text's language id
                            // through the out parameter. Only that id decides whether the text is
                            // stored.
                            var result = ksDeviceNode.ReadNameType(out var languageId);
                            // continue moves to the next child and so skips the assignment. Here
                            // it has the same effect as break, because nothing follows the switch
                            // in the loop.
                            if (!string.IsNullOrEmpty(causeRemedy.Cause) && languageId != PreferedLanguage)
                                continue;

                            // Reached when nothing non-empty is stored yet or when the text is in
                            // the preferred language. An empty first text therefore lets any later
                            // text replace it.
                            causeRemedy.Cause = result;
                        }
                        break;
                    case "Remedy":
                        {
                            var result = ksDeviceNode.ReadNameType(out var languageId);
                            // The same selection rule as for Cause, written positively: assign
                            // when the stored value is empty or when this text is preferred. A
                            // second preferred-language text also wins, because the last preferred
                            // one is kept.
                            if (string.IsNullOrEmpty(causeRemedy.Remedy) || languageId == PreferedLanguage)
                                causeRemedy.Remedy = result;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for each ChannelInfo of a device profile. It reads the OverwrittenByModule flag,
        /// two integers and a localized DisplayName. The DisplayName keeps the first text unless a
        /// later one is in PreferedLanguage.
        /// </summary>
        private static void ReadChannelInfo(XmlNode node, ChannelInfo channelInfo)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "OverwrittenByModule")
                        channelInfo.OverwrittenByModule = attribute.ReadBooleanType();
                }
            }

            foreach (XmlNode ksDeviceNode in node.ChildNodes)
            {
                switch (ksDeviceNode.Name)
                {
                    case "ProfileNo":
                        channelInfo.ProfileNo = ksDeviceNode.ReadInt();
                        break;
                    case "AddInfo":
                        channelInfo.AddInfo = ksDeviceNode.ReadInt();
                        break;
                    case "DisplayName":
                        {
                            var result = ksDeviceNode.ReadNameType(out var languageId);
                            // Example: DisplayName elements tagged 0x0407 "A" and then 0x0409 "B"
                            // end as "B". If only the 0x0407 element exists, "A" stays.
                            if (string.IsNullOrEmpty(channelInfo.DisplayName) || languageId == PreferedLanguage) channelInfo.DisplayName = result;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for the CoE child of a device mailbox. Nine optional attributes set capability
        /// flags, the channel count and an EDS file name. InitCmd and Object children are appended
        /// to separate collections in document order. Each collection stays null until its first
        /// item appears.
        /// </summary>
        private static void ReadCoE(XmlNode node, CoE coE)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // Each attribute is read independently of the others. Attribute names not
                        // listed are ignored without error, and so is a different letter case,
                        // such as "completeaccess".
                        case "CompleteAccess": coE.CompleteAccess = attribute.ReadBooleanType(); break;
                        case "DiagHistory": coE.DiagHistory = attribute.ReadBooleanType(); break;
                        // DS402Channels is the only numeric attribute here; it is read with
                        // ReadInt, while the others are booleans or a string.
                        case "DS402Channels": coE.DS402Channels = attribute.ReadInt(); break;
                        case "EdsFile": coE.EdsFile = attribute.ReadStringType(); break;
                        case "PdoAssign": coE.PdoAssign = attribute.ReadBooleanType(); break;
                        case "PdoConfig": coE.PdoConfig = attribute.ReadBooleanType(); break;
                        case "PdoUpload": coE.PdoUpload = attribute.ReadBooleanType(); break;
                        case "SdoInfo": coE.SdoInfo = attribute.ReadBooleanType(); break;
                        case "SegmentedSdo": coE.SegmentedSdo = attribute.ReadBooleanType(); break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "InitCmd":
                        {
                            // Each command is fully read before it is added, so the collection
                            // never holds a half-filled entry, even if a later sibling throws.
                            var initCmd = new KSCoEInitCommand();
                            ReadCoEInitCmd(childNode, initCmd);
                            coE.InitCmd ??= new ObservableCollection<KSCoEInitCommand>();
                            coE.InitCmd.Add(initCmd);
                        }
                        break;
                    case "Object":
                        {
                            var obj = new CoEObject();
                            ReadCoEObject(childNode, obj);
                            coE.Object ??= new ObservableCollection<CoEObject>();
                            coE.Object.Add(obj);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Reads one CoE init command: three flags from attributes, then comment, access mode,
        /// data, index, subindex and transition from children. Single-valued children overwrite, so
        /// the last occurrence wins.
        /// </summary>
        private static void ReadCoEInitCmd(XmlNode node, KSCoEInitCommand coEInitCmd)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "CompleteAccess":
                            coEInitCmd.CompleteAccess = attribute.ReadBooleanType();
                            break;
                        case "Fixed":
                            coEInitCmd.Fixed = attribute.ReadBooleanType();
                            break;
                        case "OverwrittenByModule":
                            coEInitCmd.OverwrittenByModule = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        coEInitCmd.Comment = childNode.ReadStringType();
                        break;
                    case "AccessMode":
                        coEInitCmd.AccessMode = childNode.ReadInt();
                        break;
                    case "Data":
                        // Data becomes its own object because it carries both the hex payload and
                        // the AdaptAutomatically attribute.
                        var data = new CoEInitCmdData();
                        ReadCoEInitCmdData(childNode, data);
                        coEInitCmd.Data = data;
                        break;
                    case "Index":
                        // Index and SubIndex go through ReadHexDecValue here, while ReadCoEObject
                        // reads its same-named children with ReadInt. The helper must follow the
                        // field's declared type.
                        coEInitCmd.Index = childNode.ReadHexDecValue();
                        break;
                    case "SubIndex":
                        coEInitCmd.SubIndex = childNode.ReadHexDecValue();
                        break;
                    case "Transition":
                        coEInitCmd.Transition = childNode.ReadNMTokenType();
                        break;
                }
            }
        }


        /// <summary>
        /// Shared by device CoE init commands and module CoE init commands. The element's value
        /// becomes the binary data, and the AdaptAutomatically attribute is added when present.
        /// </summary>
        private static void ReadCoEInitCmdData(XmlNode node, CoEInitCmdData coEInitCmdData)
        {
            coEInitCmdData.Data = node.ReadHexBinary();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "AdaptAutomatically")
                        coEInitCmdData.AdaptAutomatically = attribute.ReadBooleanType();
                }
            }
        }


        /// <summary>
        /// Called for each Object child of CoE. It reads comment, data, index and subindex, with
        /// the last occurrence of each winning. Unlike the init commands, Index and SubIndex are
        /// read with ReadInt here.
        /// </summary>
        private static void ReadCoEObject(XmlNode node, CoEObject coEObject)
        {

            foreach (XmlNode ksDeviceNode in node.ChildNodes)
            {
                switch (ksDeviceNode.Name)
                {
                    case "Comment": coEObject.Comment = ksDeviceNode.ReadStringType(); break;
                    case "Data": coEObject.Data = ksDeviceNode.ReadHexBinary(); break;
                    case "Index": coEObject.Index = ksDeviceNode.ReadInt(); break;
                    case "SubIndex": coEObject.SubIndex = ksDeviceNode.ReadInt(); break;
                }
            }
        }


        /// <summary>
        /// The element's value is the SYNC1 cycle time, and the optional Factor attribute is a
        /// separate integer. Without attributes, the method returns after storing the value.
        /// </summary>
        private static void ReadCycleTimeSync1Class(XmlNode node, CycleTimeSync1Class cycleTimeSync1Class)
        {
            cycleTimeSync1Class.CycleTimeSync1 = node.ReadInt();
            if (node.Attributes == null)
                return;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == "Factor")
                    cycleTimeSync1Class.Factor = attribute.ReadInt();
            }
        }


        /// <summary>
        /// Called for each DataType in a dictionary. It fills one data type description from its
        /// children. ArrayInfo, Properties and Xml are single objects that a repeat replaces.
        /// EnumInfo and SubItem accumulate in document order. The Comment follows the
        /// preferred-language rule, while Name and BaseType are plain strings in which the last one
        /// wins.
        /// </summary>
        private static void ReadDataTypeType(XmlNode node, DataTypeType dataTypeType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "ArrayInfo":
                        {
                            var arrayInfoType = new ArrayInfoType();
                            ReadArrayInfoType(childNode, arrayInfoType);
                            dataTypeType.ArrayInfo = arrayInfoType;
                        }
                        break;
                    case "BaseType":
                        dataTypeType.BaseType = childNode.ReadStringType();
                        break;
                    case "BitSize":
                        dataTypeType.BitSize = childNode.ReadInt();
                        break;
                    case "Comment":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            // break leaves the switch without assigning; inside a switch, a break
                            // does not end the foreach. The result matches the continue used in
                            // some other readers.
                            if (!string.IsNullOrEmpty(dataTypeType.Comment) && languageId != PreferedLanguage)
                                break;
                            dataTypeType.Comment = result;
                        }
                        break;
                    case "EnumInfo":
                        {
                            var enumInfoType = new EnumInfoType();
                            ReadEnumInfoType(childNode, enumInfoType);
                            // Enum entries keep document order. Consumers that look up by enum
                            // value must search the list, because no index is built.
                            dataTypeType.EnumInfo ??= new ObservableCollection<EnumInfoType>();
                            dataTypeType.EnumInfo.Add(enumInfoType);
                        }
                        break;
                    case "Index":
                        dataTypeType.Index = childNode.ReadHexDecValue();
                        break;
                    case "Name":
                        dataTypeType.Name = childNode.ReadStringType();
                        break;
                    case "Properties":
                        {
                            var properties = new Properties();
                            ReadProperties(childNode, properties);
                            dataTypeType.Properties = properties;
                        }
                        break;
                    // Each SubItem is fully parsed by ReadSubItemType before it is appended, so
                    // the order follows the markup.
                    case "SubItem":
                        var subItemType = new SubItemType();
                        ReadSubItemType(childNode, subItemType);
                        dataTypeType.SubItem ??= new ObservableCollection<SubItemType>();
                        dataTypeType.SubItem.Add(subItemType);
                        break;
                    case "Xml":
                        var xml = new XmlType();
                        ReadXmlType(childNode, xml);
                        dataTypeType.Xml = xml;
                        break;
                }
            }
        }


        /// <summary>
        /// Called for the Descriptions element of EtherCATInfo. Devices, Groups and Modules are
        /// each built fresh and assigned, so a repeated element replaces the earlier one.
        /// ReadEtherCATModule instead adds to an existing Modules object.
        /// </summary>
        private static void ReadDescription(XmlNode node, Description description)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Devices":
                        {
                            var devices = new Devices();
                            ReadDevices(childNode, devices);
                            description.Devices = devices;
                        }
                        break;
                    case "Groups":
                        {
                            var groups = new Groups();
                            ReadGroups(childNode, groups);
                            description.Groups = groups;
                        }
                        break;
                    case "Modules":
                        {
                            var modules = new Modules();
                            ReadModules(childNode, modules);
                            description.Modules = modules;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for DeviceFeature under Info. Description, Name and Value are plain strings, and
        /// the last of each wins. The Register child is built by ReadDeviceFeatureRegister.
        /// </summary>
        private static void ReadDeviceFeature(XmlNode node, DeviceFeature deviceFeature)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Description":
                        deviceFeature.Description = childNode.ReadStringType();
                        break;
                    case "Name":
                        deviceFeature.Name = childNode.ReadStringType();
                        break;
                    case "Register":
                        {
                            var deviceFeatureRegister = new DeviceFeatureRegister();
                            ReadDeviceFeatureRegister(childNode, deviceFeatureRegister);
                            // Only one register is kept; a second Register element replaces the
                            // first.
                            deviceFeature.Register = deviceFeatureRegister;
                        }
                        break;
                    case "Value":
                        deviceFeature.Value = childNode.ReadStringType();
                        break;
                }
            }
        }


        /// <summary>
        /// BitMask is read with ReadHexDecValue, while Length and StartAddress use ReadInt. A child
        /// that is missing leaves its field untouched.
        /// </summary>
        private static void ReadDeviceFeatureRegister(XmlNode node, DeviceFeatureRegister deviceFeatureRegister)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "BitMask":
                        deviceFeatureRegister.BitMask = childNode.ReadHexDecValue();
                        break;
                    case "Length":
                        deviceFeatureRegister.Length = childNode.ReadInt();
                        break;
                    case "StartAddress":
                        deviceFeatureRegister.StartAddress = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Each Device child becomes a KSDeviceType filled by ReadKSDeviceType, in document order.
        /// Other children, such as whitespace, are ignored. Device stays null when the Devices
        /// element is empty.
        /// </summary>
        private static void ReadDevices(XmlNode node, Devices devices)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Device")
                {
                    var deviceType = new KSDeviceType();
                    ReadKSDeviceType(childNode, deviceType);
                    devices.Device ??= new ObservableCollection<KSDeviceType>();
                    devices.Device.Add(deviceType);
                }
            }
        }


        /// <summary>
        /// Produces a readable copy of a device or module element for XmlData. It re-parses the
        /// markup with XElement.Parse and writes it back indented by three spaces, without an XML
        /// declaration, into a StringBuilder. Parse throws on markup that is not a well-formed
        /// single element, and that exception propagates out of the constructor.
        /// </summary>
        private static string FormatXML(string xml)
        {
            var result = new StringBuilder();
            var element = XElement.Parse(xml);
            var settings = new System.Xml.XmlWriterSettings
            {
                IndentChars = "   ",
                Indent = true,
                ConformanceLevel = System.Xml.ConformanceLevel.Auto,
                OmitXmlDeclaration = true,
                Encoding = Encoding.UTF8
            };

            // Disposing the writer flushes it, so the StringBuilder is complete only after this
            // using statement ends. Reading it earlier could return truncated text.
            using (var writer = System.Xml.XmlWriter.Create(result, settings))
                element.Save(writer);

            return result.ToString();
        }

        /// <summary>
        /// Reads a device in two passes over the same children. ReadDeviceType takes the common
        /// fields, and the loop here takes only the additional names, so no child is handled twice.
        /// The additional scalar fields are integers or a boolean in which the last occurrence
        /// wins. The DisplayName follows the preferred-language rule.
        /// </summary>
        private static void ReadKSDeviceType(XmlNode node, KSDeviceType deviceType)
        {
            // Runs first, so XmlData and all common fields are set before the additional ones. The
            // two case lists do not overlap, so their order does not decide any value.
            ReadDeviceType(node, deviceType);
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DisplayName":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(deviceType.DisplayName) && languageId != PreferedLanguage)
                                break;
                            deviceType.DisplayName = result;
                        }
                        break;
                    case "MinimumCycleTime":
                        deviceType.MinimumCycleTime = childNode.ReadInt();
                        break;
                    case "CycleTimeInterval":
                        deviceType.CycleTimeInterval = childNode.ReadInt();
                        break;
                    case "MotionProtocol":
                        deviceType.MotionProtocol = childNode.ReadInt();
                        break;
                    case "PotOffset":
                        deviceType.PotOffset = childNode.ReadInt();
                        break;
                    case "NotOffset":
                        deviceType.NotOffset = childNode.ReadInt();
                        break;
                    case "OtReverse":
                        deviceType.OtReverse = childNode.ReadBooleanType();
                        break;
                    case "DefaultResolution":
                        deviceType.DefaultResolution = childNode.ReadInt();
                        break;
                    case "DefaultPitch":
                        deviceType.DefaultPitch = childNode.ReadInt();
                        break;
                    case "PdoConfiguration":
                        {
                            // A repeated PdoConfiguration replaces the earlier one.
                            var pdoAssignment = new KSPdoConfiguration();
                            ReadKSPdoConfiguration(childNode, pdoAssignment);
                            deviceType.PdoConfiguration = pdoAssignment;
                        }
                        break;
                    case "Entry":
                        {
                            var pdoTypeEntry = new PdoTypeEntry();
                            // Every Entry child is read completely and then sorted by its Name.
                            // Entries whose name matches none of the four checks below are
                            // discarded.
                            ReadPdoTypeEntry(childNode, pdoTypeEntry);

                            // The four checks compare names case-insensitively under the current
                            // culture. For example, an Entry named "RESOLUTION" fills Resolution.
                            // A repeated name keeps the last entry. An entry with no Name compares
                            // unequal to every string and is dropped.
                            if (string.Compare(pdoTypeEntry.Name, "Resolution",
                                    StringComparison.CurrentCultureIgnoreCase) == 0)
                                deviceType.Resolution = pdoTypeEntry;

                            if (string.Compare(pdoTypeEntry.Name, "MaxPdoObjects",
                                    StringComparison.CurrentCultureIgnoreCase) == 0)
                                deviceType.MaxPdoObjects = pdoTypeEntry;

                            if (string.Compare(pdoTypeEntry.Name, "Supported Axis Modes",
                                    StringComparison.CurrentCultureIgnoreCase) == 0)
                                deviceType.SupportedAxisModes = pdoTypeEntry;

                            if (string.Compare(pdoTypeEntry.Name, "mop readonly",
                                    StringComparison.CurrentCultureIgnoreCase) == 0)
                                deviceType.MopReadonly = pdoTypeEntry;
                            break;
                        }
                }
            }
        }


        /// <summary>
        /// Called for PdoConfiguration of a device. RxPdoIndex and TxPdoIndex come from attributes
        /// via ReadHexDecValue. Each Entry child becomes a PdoTypeEntry in document order, and
        /// PdoEntry stays null if there is none.
        /// </summary>
        private static void ReadKSPdoConfiguration(XmlNode node, KSPdoConfiguration pdoAssignment)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "RxPdoIndex":
                            pdoAssignment.RxPdoIndex = attribute.ReadHexDecValue();
                            break;
                        case "TxPdoIndex":
                            pdoAssignment.TxPdoIndex = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }

            // Elements
            foreach (XmlNode assignmentNode in node.ChildNodes)
            {
                switch (assignmentNode.Name)
                {
                    case "Entry":
                        {
                            var pdoTypeEntry = new PdoTypeEntry();
                            ReadPdoTypeEntry(assignmentNode, pdoTypeEntry);
                            pdoAssignment.PdoEntry ??= new ObservableCollection<PdoTypeEntry>();
                            pdoAssignment.PdoEntry.Add(pdoTypeEntry);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Reads only the attributes of an Entry, namely Offset and BitLen as integers and Name as
        /// text. Child elements are ignored here, because ReadPdoType reads the same Entry node's
        /// children separately.
        /// </summary>
        private static void ReadKSPdoAssignmentEntry(XmlNode node, KSPdoAssignmentEntry pdoAssignmentEntry)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Offset":
                            pdoAssignmentEntry.Offset = attribute.ReadInt();
                            break;
                        case "BitLen":
                            pdoAssignmentEntry.BitLen = attribute.ReadInt();
                            break;
                        case "Name":
                            pdoAssignmentEntry.Name = attribute.ReadStringType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Fills the fields common to devices. It first stores a formatted copy of the whole
        /// element, then reads three attributes, then walks the children. Single-valued children
        /// are replaced on repeat. Fmmu, Profile, RxPdo, TxPdo, Sm and Su accumulate in document
        /// order. Name, Comment and URL follow the preferred-language rule.
        /// </summary>
        private static void ReadDeviceType(XmlNode node, DeviceType deviceType)
        {
            // Formats the element's full outer markup, children included, once per device. The
            // cost grows with the size of each device element.
            deviceType.XmlData = FormatXML(node.OuterXml);
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Crc32":
                            deviceType.Crc32 = attribute.ReadHexDecValue();
                            break;
                        case "Invisible":
                            deviceType.Invisible = attribute.ReadBooleanType();
                            break;
                        case "Physics":
                            {
                                var physicsForDatSerialize = new PhysicsTypeClass();
                                // An XmlAttribute is an XmlNode, so the node-based reader accepts
                                // the attribute itself. The resulting object is stored as
                                // PhysicsForDatSerialize.
                                ReadPhysicsTypeClass(attribute, physicsForDatSerialize);
                                deviceType.PhysicsForDatSerialize = physicsForDatSerialize;
                            }
                            break;
                    }
                }
            }
            // Children are matched by exact name. Names that ReadKSDeviceType handles, such as
            // DisplayName or Entry, are ignored here and read in that method's second pass.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "AlternativeType":
                        {
                            var deviceTypeAlternativeType = new DeviceTypeAlternativeType();
                            ReadDeviceTypeAlternativeType(childNode, deviceTypeAlternativeType);
                            deviceType.AlternativeType = deviceTypeAlternativeType;
                        }
                        break;
                    case "Comment":
                        {
                            // Example: with Comment in 0x0407 first and then in 0x0409, the
                            // comment ends in 0x0409. With a single comment in any language, that
                            // comment is kept.
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(deviceType.Comment) && languageId != PreferedLanguage)
                                break;
                            deviceType.Comment = result;
                        }
                        break;
                    case "Dc":
                        {
                            var deviceTypeDc = new DeviceTypeDc();
                            ReadDeviceTypeDc(childNode, deviceTypeDc);
                            deviceType.Dc = deviceTypeDc;
                        }
                        break;
                    case "Eeprom":
                        {
                            var eepromType = new EepromType();
                            ReadEepromType(childNode, eepromType);
                            deviceType.Eeprom = eepromType;
                        }
                        break;
                    case "ESC":
                        {
                            var deviceTypeEsc = new DeviceTypeESC();
                            ReadDeviceTypeESC(childNode, deviceTypeEsc);
                            deviceType.ESC = deviceTypeEsc;
                        }
                        break;
                    case "Fmmu":
                        {
                            var deviceTypeFmmu = new DeviceTypeFmmu();
                            ReadDeviceTypeFmmu(childNode, deviceTypeFmmu);
                            // Fmmu entries keep document order, which is the only thing that ties
                            // an entry to its position in the list.
                            deviceType.Fmmu ??= new ObservableCollection<DeviceTypeFmmu>();
                            deviceType.Fmmu.Add(deviceTypeFmmu);
                        }
                        break;
                    case "GroupType":
                        deviceType.GroupType = childNode.ReadStringType();
                        break;
                    case "HideType":
                        {
                            var deviceTypeHideType = new DeviceTypeHideType();
                            ReadDeviceTypeHideType(childNode, deviceTypeHideType);
                            deviceType.HideType = deviceTypeHideType;
                        }
                        break;
                    case "Image16x14":
                        deviceType.Image16x14 = childNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        // ImageData16x14 has its own helper, while the two other image children
                        // are read as strings.
                        deviceType.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                    case "ImageFile16x14":
                        deviceType.ImageFile16x14 = childNode.ReadStringType();
                        break;
                    case "Info":
                        {
                            var infoType = new InfoType();
                            ReadInfoType(childNode, infoType);
                            deviceType.Info = infoType;
                        }
                        break;
                    case "Mailbox":
                        {
                            var deviceTypeMailbox = new DeviceTypeMailbox();
                            ReadDeviceTypeMailbox(childNode, deviceTypeMailbox);
                            deviceType.Mailbox = deviceTypeMailbox;
                        }
                        break;
                    case "Name":
                        {
                            // Same selection rule as Comment: the first text is stored, and a
                            // preferred-language text overwrites it.
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(deviceType.Name) && languageId != PreferedLanguage)
                                break;
                            deviceType.Name = result;
                        }
                        break;
                    case "Profile":
                        {
                            var deviceTypeProfileType = new DeviceTypeProfileType();
                            ReadDeviceTypeProfileType(childNode, deviceTypeProfileType);
                            deviceType.Profile ??= new ObservableCollection<DeviceTypeProfileType>();
                            deviceType.Profile.Add(deviceTypeProfileType);
                        }
                        break;
                    case "RxPdo":
                        {
                            // RxPdo and TxPdo use the same reader and type. Only the collection
                            // they are added to tells them apart.
                            var pdoType = new KSPdoType();
                            ReadKSPdoType(childNode, pdoType);
                            deviceType.RxPdo ??= new ObservableCollection<KSPdoType>();
                            deviceType.RxPdo.Add(pdoType);
                        }
                        break;
                    case "Slots":
                        {
                            var deviceTypeSlots = new DeviceTypeSlots();
                            ReadDeviceTypeSlots(childNode, deviceTypeSlots);
                            deviceType.Slots = deviceTypeSlots;
                        }
                        break;
                    case "Sm":
                        {
                            var deviceTypeSm = new DeviceTypeSm();
                            ReadDeviceTypeSm(childNode, deviceTypeSm);
                            // Sm and Su entries keep document order, so their position in the list
                            // matches their order in the file.
                            deviceType.Sm ??= new ObservableCollection<DeviceTypeSm>();
                            deviceType.Sm.Add(deviceTypeSm);
                        }
                        break;
                    case "Su":
                        {
                            var deviceTypeSu = new DeviceTypeSu();
                            ReadDeviceTypeSu(childNode, deviceTypeSu);
                            deviceType.Su ??= new ObservableCollection<DeviceTypeSu>();
                            deviceType.Su.Add(deviceTypeSu);
                        }
                        break;
                    case "SubDevice":
                        {
                            var deviceTypeSubDevice = new DeviceTypeSubDevice();
                            ReadDeviceTypeSubDevice(childNode, deviceTypeSubDevice);
                            deviceType.SubDevice = deviceTypeSubDevice;
                        }
                        break;
                    case "TxPdo":
                        {
                            var pdoType = new KSPdoType();
                            ReadKSPdoType(childNode, pdoType);
                            deviceType.TxPdo ??= new ObservableCollection<KSPdoType>();
                            deviceType.TxPdo.Add(pdoType);
                        }
                        break;
                    case "Type":
                        {
                            var deviceTypeType = new DeviceTypeType();
                            ReadDeviceTypeType(childNode, deviceTypeType);
                            deviceType.Type = deviceTypeType;
                        }
                        break;
                    case "URL":
                        {
                            // URL is localized like Name, so a preferred-language URL replaces one
                            // in another language.
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(deviceType.URL) && languageId != PreferedLanguage)
                                break;
                            deviceType.URL = result;
                        }
                        break;
                    case "VendorSpecific":
                        {
                            var vendorSpecificType = new VendorSpecificType();
                            ReadVendorSpecificType(childNode, vendorSpecificType);
                            deviceType.VendorSpecific = vendorSpecificType;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// The element's text is the alternative type, and ProductCode and RevisionNo come from
        /// attributes via ReadHexDecValue. A missing attribute leaves its field untouched.
        /// </summary>
        private static void ReadDeviceTypeAlternativeType(XmlNode node, DeviceTypeAlternativeType deviceTypeAlternativeType)
        {
            deviceTypeAlternativeType.AlternativeType = node.ReadStringType();
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ProductCode":
                            deviceTypeAlternativeType.ProductCode = attribute.ReadHexDecValue();
                            break;
                        case "RevisionNo":
                            deviceTypeAlternativeType.RevisionNo = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Called for the Dc element of a device. It reads five boolean attributes, then appends
        /// each OpMode child, parsed by ReadOpMode, in document order. OpMode stays null when no
        /// operation mode is listed.
        /// </summary>
        private static void ReadDeviceTypeDc(XmlNode node, DeviceTypeDc deviceTypeDc)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ExternalRefClock":
                            deviceTypeDc.ExternalRefClock = attribute.ReadBooleanType();
                            break;
                        case "PotentialReferenceClock":
                            deviceTypeDc.PotentialReferenceClock = attribute.ReadBooleanType();
                            break;
                        case "TimeLoopControlOnly":
                            deviceTypeDc.TimeLoopControlOnly = attribute.ReadBooleanType();
                            break;
                        case "Unknown64Bit":
                            deviceTypeDc.Unknown64Bit = attribute.ReadBooleanType();
                            break;
                        case "UnknownFRMW":
                            deviceTypeDc.UnknownFRMW = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "OpMode")
                {
                    var opMode = new OpMode();
                    ReadOpMode(childNode, opMode);

                    deviceTypeDc.OpMode ??= new ObservableCollection<OpMode>();
                    deviceTypeDc.OpMode.Add(opMode);
                }
            }
        }


        /// <summary>
        /// Reads four register values with ReadHexDecValue plus an optional VendorSpecific block. A
        /// repeated register element overwrites the earlier one.
        /// </summary>
        private static void ReadDeviceTypeESC(XmlNode node, DeviceTypeESC deviceTypeESC)
        {

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Reg0108":
                        deviceTypeESC.Reg0108 = childNode.ReadHexDecValue();
                        break;
                    case "Reg0400":
                        deviceTypeESC.Reg0400 = childNode.ReadHexDecValue();
                        break;
                    case "Reg0410":
                        deviceTypeESC.Reg0410 = childNode.ReadHexDecValue();
                        break;
                    case "Reg0420":
                        deviceTypeESC.Reg0420 = childNode.ReadHexDecValue();
                        break;
                    case "VendorSpecific":
                        {
                            var vendorSpecificType = new VendorSpecificType();
                            ReadVendorSpecificType(childNode, vendorSpecificType);
                            deviceTypeESC.VendorSpecific = vendorSpecificType;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// The element's text is stored as the Fmmu value. OpOnly is a boolean, and Sm and Su are
        /// read as integers.
        /// </summary>
        private static void ReadDeviceTypeFmmu(XmlNode node, DeviceTypeFmmu deviceTypeFmmu)
        {
            deviceTypeFmmu.Fmmu = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "OpOnly":
                            deviceTypeFmmu.OpOnly = attribute.ReadBooleanType();
                            break;
                        case "Sm":
                            deviceTypeFmmu.Sm = attribute.ReadInt();
                            break;
                        case "Su":
                            deviceTypeFmmu.Su = attribute.ReadInt();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The element's text is the hidden type name. ProductCode and RevisionNo are parsed with
        /// ReadHexDecValue, while ProductRevision stays text.
        /// </summary>
        private static void ReadDeviceTypeHideType(XmlNode node, DeviceTypeHideType deviceTypeHideType)
        {
            deviceTypeHideType.Type = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ProductCode":
                            deviceTypeHideType.ProductCode = attribute.ReadHexDecValue();
                            break;
                        case "ProductRevision":
                            deviceTypeHideType.ProductRevision = attribute.ReadStringType();
                            break;
                        case "RevisionNo":
                            deviceTypeHideType.RevisionNo = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Called for the Mailbox of a device. It reads the DataLinkLayer flag, then one object per
        /// protocol child. Each protocol is a single object, so a repeated protocol element
        /// replaces the earlier one.
        /// </summary>
        private static void ReadDeviceTypeMailbox(XmlNode node, DeviceTypeMailbox deviceTypeMailbox)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "DataLinkLayer")
                        deviceTypeMailbox.DataLinkLayer = attribute.ReadBooleanType();
                }
            }
            // Protocol children are read in any order; each case builds its object completely
            // before assigning it.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "AoE":
                        {
                            var aoE = new AoE();
                            ReadAoE(childNode, aoE);
                            deviceTypeMailbox.AoE = aoE;
                        }
                        break;
                    case "CoE":
                        {
                            var coE = new CoE();
                            ReadCoE(childNode, coE);
                            deviceTypeMailbox.CoE = coE;
                        }
                        break;
                    case "EoE":
                        {
                            var eoE = new EoE();
                            ReadEoE(childNode, eoE);
                            deviceTypeMailbox.EoE = eoE;
                        }
                        break;
                    case "FoE":
                        {
                            var foE = new FoE();
                            ReadFoE(childNode, foE);
                            deviceTypeMailbox.FoE = foE;
                        }
                        break;
                    case "SoE":
                        {
                            var soE = new SoE();
                            ReadSoE(childNode, soE);
                            deviceTypeMailbox.SoE = soE;
                        }
                        break;
                    case "VendorSpecific":
                        {
                            // Vendor-specific content is kept as a string by
                            // ReadVendorSpecificType and is not interpreted.
                            var deviceTypeSopecific = new VendorSpecificType();
                            ReadVendorSpecificType(childNode, deviceTypeSopecific);
                            deviceTypeMailbox.VendorSpecific = deviceTypeSopecific;
                        }
                        break;
                    case "VoE":
                        {
                            var voE = new VoE();
                            ReadVoE(childNode, voE);
                            deviceTypeMailbox.VoE = voE;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for each Profile of a device. The element's text is stored first, and the Channel
        /// attribute is read as an integer. In this device profile, ChannelInfo and DictionaryFile
        /// accumulate while DiagMessages and Dictionary are single. ReadProfileType, used for
        /// modules, is shaped differently.
        /// </summary>
        private static void ReadDeviceTypeProfileType(XmlNode node, DeviceTypeProfileType deviceTypeProfileType)
        {
            deviceTypeProfileType.Profile = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "Channel")
                        deviceTypeProfileType.Channel = attribute.ReadInt();
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "AddInfo":
                        deviceTypeProfileType.AddInfo = childNode.ReadInt();
                        break;
                    case "ChannelCount":
                        deviceTypeProfileType.ChannelCount = childNode.ReadInt();
                        break;
                    case "ChannelInfo":
                        {
                            var channelInfo = new ChannelInfo();
                            ReadChannelInfo(childNode, channelInfo);
                            deviceTypeProfileType.ChannelInfo ??= new ObservableCollection<ChannelInfo>();
                            deviceTypeProfileType.ChannelInfo.Add(channelInfo);
                        }
                        break;
                    case "DiagFile":
                        deviceTypeProfileType.DiagFile = childNode.ReadStringType();
                        break;
                    case "DiagMessages":
                        {
                            var diagnosticsType = new DiagnosticsType();
                            ReadDiagnosticsType(childNode, diagnosticsType);
                            deviceTypeProfileType.DiagMessages = diagnosticsType;
                        }
                        break;
                    case "Dictionary":
                        {
                            var dictionaryType = new DictionaryType();
                            ReadDictionaryType(childNode, dictionaryType);
                            deviceTypeProfileType.Dictionary = dictionaryType;
                        }
                        break;
                    case "DictionaryFile":
                        // Several DictionaryFile names are kept in document order; the module
                        // profile keeps only one.
                        deviceTypeProfileType.DictionaryFile ??= new ObservableCollection<string>();
                        deviceTypeProfileType.DictionaryFile.Add(childNode.ReadStringType());
                        break;
                    case "ProfileNo":
                        deviceTypeProfileType.ProfileNo = childNode.ReadInt();
                        break;
                    case "VendorSpecific":
                        {
                            var vendorSpecificType = new VendorSpecificType();
                            ReadVendorSpecificType(childNode, vendorSpecificType);
                            deviceTypeProfileType.VendorSpecific = vendorSpecificType;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for Slots of a device. Count, increment and list flags come from attributes, the
        /// numeric ones via ReadHexDecValue and the two modes via ReadNMTokenType. Slot,
        /// SlotGroupData, SlotSelections and ModulePdoGroup children accumulate in document order
        /// in separate lists.
        /// </summary>
        private static void ReadDeviceTypeSlots(XmlNode node, DeviceTypeSlots deviceTypeSlots)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DownloadModuleAddressList":
                            deviceTypeSlots.DownloadModuleAddressList = attribute.ReadBooleanType();
                            break;
                        case "DownloadModuleIdentList":
                            deviceTypeSlots.DownloadModuleIdentList = attribute.ReadBooleanType();
                            break;
                        case "DownloadModuleListTransition":
                            deviceTypeSlots.DownloadModuleListTransition = attribute.ReadNMTokenType();
                            break;
                        case "IdentifyModuleBy":
                            deviceTypeSlots.IdentifyModuleBy = attribute.ReadNMTokenType();
                            break;
                        case "MaxSlotCount":
                            deviceTypeSlots.MaxSlotCount = attribute.ReadHexDecValue();
                            break;
                        case "MaxSlotGroupCount":
                            deviceTypeSlots.MaxSlotGroupCount = attribute.ReadHexDecValue();
                            break;
                        case "SlotGroupIndexIncrement":
                            deviceTypeSlots.SlotGroupIndexIncrement = attribute.ReadHexDecValue();
                            break;
                        case "SlotIndexIncrement":
                            deviceTypeSlots.SlotIndexIncrement = attribute.ReadHexDecValue();
                            break;
                        case "SlotPdoIncrement":
                            deviceTypeSlots.SlotPdoIncrement = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Slot":
                        {
                            var slotType = new SlotType();
                            ReadSlotType(childNode, slotType);
                            deviceTypeSlots.Slot ??= new ObservableCollection<SlotType>();
                            deviceTypeSlots.Slot.Add(slotType);
                        }
                        break;
                    case "SlotGroupData":
                        {
                            var slotGroupData = new SlotGroupData();
                            ReadSlotGroupData(childNode, slotGroupData);
                            deviceTypeSlots.SlotGroupData ??= new ObservableCollection<SlotGroupData>();
                            deviceTypeSlots.SlotGroupData.Add(slotGroupData);
                        }
                        break;
                    case "SlotSelections":
                        {
                            var slotSelections = new SlotSelections();
                            ReadSlotSelections(childNode, slotSelections);
                            deviceTypeSlots.SlotSelections ??= new ObservableCollection<SlotSelections>();
                            deviceTypeSlots.SlotSelections.Add(slotSelections);
                        }
                        break;
                    case "ModulePdoGroup":
                        {
                            var modulePdoGroup = new ModulePdoGroup();
                            ReadModulePdoGroup(childNode, modulePdoGroup);
                            deviceTypeSlots.ModulePdoGroup ??= new ObservableCollection<ModulePdoGroup>();
                            deviceTypeSlots.ModulePdoGroup.Add(modulePdoGroup);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for each ModulePdoGroup under Slots. The three attributes are parsed with
        /// ReadHexDecValue and then cast to int, so the stored value is whatever that cast yields.
        /// </summary>
        private static void ReadModulePdoGroup(XmlNode node, ModulePdoGroup modulePdoGroup)
        {

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Alignment":
                            modulePdoGroup.Alignment = (int)attribute.ReadHexDecValue();
                            break;
                        case "RxPdo":
                            modulePdoGroup.RxPdo = (int)attribute.ReadHexDecValue();
                            break;
                        case "TxPdo":
                            modulePdoGroup.TxPdo = (int)attribute.ReadHexDecValue();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Called for each Sm of a device. The element's text becomes the Sm value, and fifteen
        /// attributes follow. Sizes, addresses, control byte, Enable and OneByteMode go through
        /// ReadHexDecValue, and the rest are booleans. Unknown attributes are ignored.
        /// </summary>
        private static void ReadDeviceTypeSm(XmlNode node, DeviceTypeSm deviceTypeSm)
        {
            deviceTypeSm.Sm = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ControlByte":
                            deviceTypeSm.ControlByte = attribute.ReadHexDecValue();
                            break;
                        case "DefaultSize":
                            deviceTypeSm.DefaultSize = attribute.ReadHexDecValue();
                            break;
                        case "DependOnInputState":
                            deviceTypeSm.DependOnInputState = attribute.ReadBooleanType();
                            break;
                        case "Enable":
                            deviceTypeSm.Enable = attribute.ReadHexDecValue();
                            break;
                        case "FixedAssignment":
                            deviceTypeSm.FixedAssignment = attribute.ReadBooleanType();
                            break;
                        case "FrameRepeatSupport":
                            deviceTypeSm.FrameRepeatSupport = attribute.ReadBooleanType();
                            break;
                        case "MaxSize":
                            deviceTypeSm.MaxSize = attribute.ReadHexDecValue();
                            break;
                        case "MinSize":
                            deviceTypeSm.MinSize = attribute.ReadHexDecValue();
                            break;
                        case "OneByteMode":
                            deviceTypeSm.OneByteMode = attribute.ReadHexDecValue();
                            break;
                        case "OpOnly":
                            deviceTypeSm.OpOnly = attribute.ReadBooleanType();
                            break;
                        case "SeparateFrame":
                            deviceTypeSm.SeparateFrame = attribute.ReadBooleanType();
                            break;
                        case "SeparateSu":
                            deviceTypeSm.SeparateSu = attribute.ReadBooleanType();
                            break;
                        case "StartAddress":
                            deviceTypeSm.StartAddress = attribute.ReadHexDecValue();
                            break;
                        case "Virtual":
                            deviceTypeSm.Virtual = attribute.ReadBooleanType();
                            break;
                        case "Watchdog":
                            deviceTypeSm.Watchdog = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The element's text becomes the Su value, and four optional boolean attributes follow.
        /// </summary>
        private static void ReadDeviceTypeSu(XmlNode node, DeviceTypeSu deviceTypeSu)
        {
            deviceTypeSu.Su = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnInputState":
                            deviceTypeSu.DependOnInputState = attribute.ReadBooleanType();
                            break;
                        case "FrameRepeatSupport":
                            deviceTypeSu.FrameRepeatSupport = attribute.ReadBooleanType();
                            break;
                        case "SeparateFrame":
                            deviceTypeSu.SeparateFrame = attribute.ReadBooleanType();
                            break;
                        case "SeparateSu":
                            deviceTypeSu.SeparateSu = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The element's text is the subdevice. PreviousDevice and PreviousPortNo are integers,
        /// while ProductCode and RevisionNo use ReadHexDecValue.
        /// </summary>
        private static void ReadDeviceTypeSubDevice(XmlNode node, DeviceTypeSubDevice deviceTypeSubDevice)
        {
            deviceTypeSubDevice.SubDevice = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "PreviousDevice":
                            deviceTypeSubDevice.PreviousDevice = attribute.ReadInt();
                            break;
                        case "PreviousPortNo":
                            deviceTypeSubDevice.PreviousPortNo = attribute.ReadInt();
                            break;
                        case "ProductCode":
                            deviceTypeSubDevice.ProductCode = attribute.ReadHexDecValue();
                            break;
                        case "RevisionNo":
                            deviceTypeSubDevice.RevisionNo = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The element's text is the device type name. Identity numbers come from attributes via
        /// ReadHexDecValue, and the check modes via ReadNMTokenType. ModulePdoGroup is read with
        /// ReadInt here, while the ModulePdoGroup element under Slots goes through ReadHexDecValue.
        /// </summary>
        private static void ReadDeviceTypeType(XmlNode node, DeviceTypeType deviceTypeType)
        {
            deviceTypeType.Type = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "CheckProductCode":
                            deviceTypeType.CheckProductCode = attribute.ReadNMTokenType();
                            break;
                        case "CheckRevisionNo":
                            deviceTypeType.CheckRevisionNo = attribute.ReadNMTokenType();
                            break;
                        case "CheckSerialNo":
                            deviceTypeType.CheckSerialNo = attribute.ReadNMTokenType();
                            break;
                        case "DownloadModuleList":
                            deviceTypeType.DownloadModuleList = attribute.ReadBooleanType();
                            break;
                        case "ModulePdoGroup":
                            deviceTypeType.ModulePdoGroup = attribute.ReadInt();
                            break;
                        case "ProductCode":
                            deviceTypeType.ProductCode = attribute.ReadHexDecValue();
                            break;
                        case "RevisionNo":
                            deviceTypeType.RevisionNo = attribute.ReadHexDecValue();
                            break;
                        case "SerialNo":
                            deviceTypeType.SerialNo = attribute.ReadHexDecValue();
                            break;
                        case "TcCfgModeSafeOp":
                            deviceTypeType.TcCfgModeSafeOp = attribute.ReadBooleanType();
                            break;
                        case "TcSmClass":
                            deviceTypeType.TcSmClass = attribute.ReadStringType();
                            break;
                        case "UseLrdLwr":
                            deviceTypeType.UseLrdLwr = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Called for the DiagMessage of a diagnostics block. CauseRemedy entries accumulate in
        /// order. Description, Hint, Info and MessageText each keep the first text unless a later
        /// one is in PreferedLanguage. TextId is read with ReadHexDecValue.
        /// </summary>
        private static void ReadDiagMessage(XmlNode node, DiagMessage diagMessage)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "CauseRemedy":
                        {
                            var causeRemedy = new CauseRemedy();
                            ReadCauseRemedy(childNode, causeRemedy);
                            diagMessage.CauseRemedy ??= new ObservableCollection<CauseRemedy>();
                            diagMessage.CauseRemedy.Add(causeRemedy);
                        }
                        break;
                    case "Description":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            // Each localized child is judged on its own stored value. A
                            // preferred-language Hint therefore does not affect which Description
                            // is kept.
                            if (!string.IsNullOrEmpty(diagMessage.Description) && languageId != PreferedLanguage)
                                break;
                            diagMessage.Description = result;
                        }
                        break;
                    case "Flags":
                        {
                            var diagMessageFlags = new DiagMessageFlags();
                            ReadDiagMessageFlags(childNode, diagMessageFlags);
                            diagMessage.Flags = diagMessageFlags;
                        }
                        break;
                    case "Hint":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(diagMessage.Hint) && languageId != PreferedLanguage)
                                break;
                            diagMessage.Hint = result;
                        }
                        break;
                    case "Info":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(diagMessage.Info) && languageId != PreferedLanguage)
                                break;
                            diagMessage.Info = result;
                        }
                        break;
                    case "MessageText":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(diagMessage.MessageText) && languageId != PreferedLanguage)
                                break;
                            diagMessage.MessageText = result;
                        }
                        break;
                    case "TextId":
                        diagMessage.TextId = childNode.ReadHexDecValue();
                        break;
                }
            }
        }


        /// <summary>
        /// DiagClass is a token, and the other three flags are integers. The last occurrence of
        /// each wins.
        /// </summary>
        private static void ReadDiagMessageFlags(XmlNode node, DiagMessageFlags diagMessageFlags)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DiagClass":
                        diagMessageFlags.DiagClass = childNode.ReadNMTokenType();
                        break;
                    case "DiagReaction":
                        diagMessageFlags.DiagReaction = childNode.ReadInt();
                        break;
                    case "DiagReset":
                        diagMessageFlags.DiagReset = childNode.ReadInt();
                        break;
                    case "DiagType":
                        diagMessageFlags.DiagType = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Used by device profiles, module profiles and SoE. Only one DiagMessage is kept: a later
        /// one replaces the earlier, which is why DiagMessage is not a list here. DiagReaction,
        /// DiagReset and DiagType entries are enum-style lists read by ReadEnumInfoType.
        /// </summary>
        private static void ReadDiagnosticsType(XmlNode node, DiagnosticsType diagnosticsType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DiagMessage":
                        var diagMessage = new DiagMessage();
                        ReadDiagMessage(childNode, diagMessage);
                        diagnosticsType.DiagMessage = diagMessage;
                        break;
                    case "DiagReaction":
                        {
                            var enumInfoType = new EnumInfoType();
                            ReadEnumInfoType(childNode, enumInfoType);
                            diagnosticsType.DiagReaction ??= new ObservableCollection<EnumInfoType>();
                            diagnosticsType.DiagReaction.Add(enumInfoType);
                        }
                        break;
                    case "DiagReset":
                        {
                            var enumInfoType = new EnumInfoType();
                            ReadEnumInfoType(childNode, enumInfoType);
                            diagnosticsType.DiagReset ??= new ObservableCollection<EnumInfoType>();
                            diagnosticsType.DiagReset.Add(enumInfoType);
                        }
                        break;
                    case "DiagType":
                        {
                            var enumInfoType = new EnumInfoType();
                            ReadEnumInfoType(childNode, enumInfoType);
                            diagnosticsType.DiagType ??= new ObservableCollection<EnumInfoType>();
                            diagnosticsType.DiagType.Add(enumInfoType);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for the Dictionary element of a profile. DataTypes, Objects and UnitTypes each
        /// become a single wrapper object, and a repeated element replaces the earlier one.
        /// </summary>
        private static void ReadDictionaryType(XmlNode node, DictionaryType dictionaryType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DataTypes":
                        {
                            var dictionaryTypeDataTypes = new DictionaryTypeDataTypes();
                            ReadDictionaryTypeDataTypes(childNode, dictionaryTypeDataTypes);
                            dictionaryType.DataTypes = dictionaryTypeDataTypes;
                        }
                        break;
                    case "Objects":
                        {
                            var dictionaryTypeObjects = new DictionaryTypeObjects();
                            ReadDictionaryTypeObjects(childNode, dictionaryTypeObjects);
                            dictionaryType.Objects = dictionaryTypeObjects;
                        }
                        break;
                    case "UnitTypes":
                        {
                            var dictionaryTypeUnitTypes = new DictionaryTypeUnitTypes();
                            ReadDictionaryTypeUnitTypes(childNode, dictionaryTypeUnitTypes);
                            dictionaryType.UnitTypes = dictionaryTypeUnitTypes;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Collects DataType children in document order. The list is null when there are none and
        /// never empty.
        /// </summary>
        private static void ReadDictionaryTypeDataTypes(XmlNode node, DictionaryTypeDataTypes dictionaryTypeDataTypes)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "DataType")
                {
                    var dataTypeType = new DataTypeType();
                    ReadDataTypeType(childNode, dataTypeType);
                    dictionaryTypeDataTypes.DataType ??= new ObservableCollection<DataTypeType>();
                    dictionaryTypeDataTypes.DataType.Add(dataTypeType);
                }
            }
        }


        /// <summary>
        /// Collects Object children in document order through ReadObjectType. Object stays null for
        /// an empty Objects element.
        /// </summary>
        private static void ReadDictionaryTypeObjects(XmlNode node, DictionaryTypeObjects dictionaryTypeObjects)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Object")
                {
                    var objectType = new ObjectType();
                    ReadObjectType(childNode, objectType);
                    dictionaryTypeObjects.Object ??= new ObservableCollection<ObjectType>();
                    dictionaryTypeObjects.Object.Add(objectType);
                }
            }
        }


        /// <summary>
        /// Collects UnitType children in document order. Other children are ignored.
        /// </summary>
        private static void ReadDictionaryTypeUnitTypes(XmlNode node, DictionaryTypeUnitTypes dictionaryTypeUnitTypes)
        {

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "UnitType")
                {
                    var unitTypeType = new UnitTypeType();
                    ReadUnitTypeType(childNode, unitTypeType);
                    dictionaryTypeUnitTypes.UnitType ??= new ObservableCollection<UnitTypeType>();
                    dictionaryTypeUnitTypes.UnitType.Add(unitTypeType);
                }
            }
        }


        /// <summary>
        /// Called for the Eeprom of a device. BootStrap, ConfigData and Data are binary through
        /// ReadHexBinary, and ByteSize is an integer. Category entries accumulate, and the other
        /// children are single values in which the last one wins.
        /// </summary>
        private static void ReadEepromType(XmlNode node, EepromType eepromType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "BootStrap":
                        eepromType.BootStrap = childNode.ReadHexBinary();
                        break;
                    case "ByteSize":
                        eepromType.ByteSize = childNode.ReadInt();
                        break;
                    case "Category":
                        {
                            var eepromCategory = new EepromTypeCategory();
                            ReadEepromTypeCategory(childNode, eepromCategory);
                            eepromType.Category ??= new ObservableCollection<EepromTypeCategory>();
                            eepromType.Category.Add(eepromCategory);
                        }
                        break;
                    case "ConfigData":
                        eepromType.ConfigData = childNode.ReadHexBinary();
                        break;
                    case "Data":
                        eepromType.Data = childNode.ReadHexBinary();
                        break;
                    case "VendorSpecific":
                        var vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        eepromType.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }


        /// <summary>
        /// Each category may carry its data in several forms, such as binary, string or integers.
        /// All forms present are stored side by side; none is chosen over another.
        /// </summary>
        private static void ReadEepromTypeCategory(XmlNode node, EepromTypeCategory eepromTypeCategory)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "CatNo":
                        eepromTypeCategory.CatNo = childNode.ReadInt();
                        break;
                    case "Data":
                        eepromTypeCategory.Data = childNode.ReadHexBinary();
                        break;
                    case "DataString":
                        eepromTypeCategory.DataString = childNode.ReadStringType();
                        break;
                    case "DataUDINT":
                        eepromTypeCategory.DataUDINT = childNode.ReadInt();
                        break;
                    case "DataUINT":
                        eepromTypeCategory.DataUINT = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Only EBusCurrent is read, as an integer. The last occurrence wins.
        /// </summary>
        private static void ReadElectrical(XmlNode node, Electrical electrical)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "EBusCurrent")
                    electrical.EBusCurrent = childNode.ReadInt();
            }
        }


        /// <summary>
        /// Used for EnumInfo in data types and for the three diagnostic enum lists. Enum is an
        /// integer, while Comment and Text keep the first text unless a later one is in
        /// PreferedLanguage. Example: Text in 0x0407 then in 0x0409 ends with the 0x0409 text.
        /// </summary>
        private static void ReadEnumInfoType(XmlNode node, EnumInfoType enumInfoType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            // continue skips to the next child without assigning; here it has the
                            // same effect as break.
                            if (!string.IsNullOrEmpty(enumInfoType.Comment) && languageId != PreferedLanguage)
                                continue;
                            enumInfoType.Comment = result;
                        }
                        break;
                    case "Enum":
                        enumInfoType.Enum = childNode.ReadInt();
                        break;
                    case "Text":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            // Text uses the positive form of the same rule: assign when empty or
                            // preferred.
                            if (string.IsNullOrEmpty(enumInfoType.Text) || languageId == PreferedLanguage)
                                enumInfoType.Text = result;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for the EoE child of a mailbox. IP and MAC are boolean attributes, InitCmd
        /// children accumulate in document order, and TimeStamp is a boolean element rather than an
        /// attribute.
        /// </summary>
        private static void ReadEoE(XmlNode node, EoE eoE)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "IP":
                            eoE.IP = attribute.ReadBooleanType();
                            break;
                        case "MAC":
                            eoE.MAC = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "InitCmd":
                        var initCmd = new EoEInitCmd();
                        ReadEoEInitCmd(childNode, initCmd);
                        eoE.InitCmd ??= new ObservableCollection<EoEInitCmd>();
                        eoE.InitCmd.Add(initCmd);
                        break;
                    case "TimeStamp":
                        eoE.TimeStamp = childNode.ReadBooleanType();
                        break;
                }
            }
        }


        /// <summary>
        /// Reads comment, binary data, transition token and integer Type of one EoE init command.
        /// The last occurrence of each wins.
        /// </summary>
        private static void ReadEoEInitCmd(XmlNode node, EoEInitCmd eoEInitCmd)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        eoEInitCmd.Comment = childNode.ReadStringType();
                        break;
                    case "Data":
                        eoEInitCmd.Data = childNode.ReadHexBinary();
                        break;
                    case "Transition":
                        eoEInitCmd.Transition = childNode.ReadNMTokenType();
                        break;
                    case "Type":
                        eoEInitCmd.Type = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Three integer sizes of the controller. A child that is missing leaves its field
        /// untouched.
        /// </summary>
        private static void ReadEtherCATController(XmlNode node, EtherCATController etherCATController)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DpramSize":
                        etherCATController.DpramSize = childNode.ReadInt();
                        break;
                    case "FmmuCount":
                        etherCATController.FmmuCount = childNode.ReadInt();
                        break;
                    case "SmCount":
                        etherCATController.SmCount = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Handles the module-only top-level element. Modules are added to the existing
        /// Descriptions.Modules instead of replacing it, and the Vendor is replaced when present.
        /// </summary>
        private static void ReadEtherCATModule(XmlNode node, EtherCATInfo etherCATInfo)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Modules":
                        // Both containers are created only when missing. Repeated Modules
                        // elements, or several module elements, therefore accumulate into one
                        // list.
                        etherCATInfo.Descriptions ??= new Description();
                        etherCATInfo.Descriptions.Modules ??= new Modules();
                        ReadModules(childNode, etherCATInfo.Descriptions.Modules);
                        break;
                    case "Vendor":
                        var vendorType = new VendorType();
                        ReadVendorType(childNode, vendorType);
                        etherCATInfo.Vendor = vendorType;
                        break;
                }
            }
        }


        /// <summary>
        /// Handles the EtherCATInfo top-level element. Version is kept as text. Descriptions and
        /// Vendor are rebuilt and assigned, so a repeated element replaces the earlier one, and
        /// InfoReference is stored as a string.
        /// </summary>
        private static void ReadEtherCATInfo(XmlNode node, EtherCATInfo etherCATInfo)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                    if (attribute.Name == "Version")
                        etherCATInfo.Version = attribute.ReadStringType();
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Descriptions":
                        {
                            var description = new Description();
                            ReadDescription(childNode, description);
                            etherCATInfo.Descriptions = description;
                        }
                        break;
                    case "InfoReference":
                        etherCATInfo.InfoReference = childNode.ReadStringType();
                        break;
                    case "Vendor":
                        {
                            var vendorType = new VendorType();
                            ReadVendorType(childNode, vendorType);
                            etherCATInfo.Vendor = vendorType;
                        }
                        break;
                }
            }

        }


        /// <summary>
        /// Reads delay integers and the type token of one execution unit. The last occurrence of
        /// each wins.
        /// </summary>
        private static void ReadExecutionUnit(XmlNode node, ExecutionUnit executionUnit)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "RxDelay":
                        executionUnit.RxDelay = childNode.ReadInt();
                        break;
                    case "TxDelay":
                        executionUnit.TxDelay = childNode.ReadInt();
                        break;
                    case "Type":
                        executionUnit.Type = childNode.ReadNMTokenType();
                        break;
                }
            }
        }


        /// <summary>
        /// FoE content is kept as a single string from ReadStringType; no child elements are
        /// walked.
        /// </summary>
        private static void ReadFoE(XmlNode node, FoE foE)
        {
            foE.FoEData = node.ReadStringType();
        }


        /// <summary>
        /// Collects Group children in document order. Group stays null when there are none.
        /// </summary>
        private static void ReadGroups(XmlNode node, Groups groups)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Group")
                {
                    var groupType = new GroupType();
                    ReadGroupType(childNode, groupType);
                    groups.Group ??= new ObservableCollection<GroupType>();
                    groups.Group.Add(groupType);
                }
            }
        }


        /// <summary>
        /// Called for each Group. ParentGroup is an attribute wrapped in its own object, and
        /// SortOrder is an integer. Name and Comment follow the preferred-language rule, while Type
        /// and the image fields are plain strings in which the last one wins.
        /// </summary>
        private static void ReadGroupType(XmlNode node, GroupType groupType)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ParentGroup":
                            var parentGroupType = new ParentGroupType();
                            // The attribute node is passed to a node reader, which works because
                            // XmlAttribute derives from XmlNode.
                            ReadParentGroupType(attribute, parentGroupType);
                            groupType.ParentGroup = parentGroupType;
                            break;
                        case "SortOrder":
                            groupType.SortOrder = attribute.ReadInt();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {

                    case "Comment":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(groupType.Comment) && languageId != PreferedLanguage)
                                break;
                            groupType.Comment = result;
                        }
                        break;
                    case "Image16x14":
                        groupType.Image16x14 = childNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        groupType.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                    case "ImageFile16x14":
                        groupType.ImageFile16x14 = childNode.ReadStringType();
                        break;
                    case "Name":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(groupType.Name) && languageId != PreferedLanguage)
                                break;
                            groupType.Name = result;
                        }
                        break;
                    case "Type":
                        groupType.Type = childNode.ReadStringType();
                        break;
                    case "VendorSpecific":
                        var deviceTypeSopecific = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, deviceTypeSopecific);
                        groupType.VendorSpecific = deviceTypeSopecific;
                        break;
                }

            }
        }


        /// <summary>
        /// Called for the Info of a device. Most children become single objects or values.
        /// ExecutionUnit and Port accumulate in document order. IdentificationAdo goes through
        /// ReadHexDecValue, and StationAliasSupported is a token.
        /// </summary>
        private static void ReadInfoType(XmlNode node, InfoType infoType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DeviceFeature":
                        {
                            var deviceFeature = new DeviceFeature();
                            ReadDeviceFeature(childNode, deviceFeature);
                            infoType.DeviceFeature = deviceFeature;
                        }
                        break;
                    case "Electrical":
                        {
                            var electrical = new Electrical();
                            ReadElectrical(childNode, electrical);
                            infoType.Electrical = electrical;
                        }
                        break;
                    case "EtherCATController":
                        {
                            var etherCATController = new EtherCATController();
                            ReadEtherCATController(childNode, etherCATController);
                            infoType.EtherCATController = etherCATController;
                        }
                        break;
                    case "ExecutionUnit":
                        {
                            var executionUnit = new ExecutionUnit();
                            ReadExecutionUnit(childNode, executionUnit);
                            infoType.ExecutionUnit ??= new ObservableCollection<ExecutionUnit>();
                            infoType.ExecutionUnit.Add(executionUnit);
                        }
                        break;
                    case "IdentificationAdo":
                        infoType.IdentificationAdo = childNode.ReadHexDecValue();
                        break;
                    case "IdentificationReg134":
                        infoType.IdentificationReg134 = childNode.ReadBooleanType();
                        break;
                    case "Mailbox":
                        {
                            var infoTypeMailbox = new InfoTypeMailbox();
                            ReadInfoTypeMailbox(childNode, infoTypeMailbox);
                            infoType.Mailbox = infoTypeMailbox;
                        }
                        break;
                    case "Port":
                        {
                            var port = new Port();
                            ReadPort(childNode, port);
                            // Ports keep document order, so their list position follows the markup
                            // order.
                            infoType.Port ??= new ObservableCollection<Port>();
                            infoType.Port.Add(port);
                        }
                        break;
                    case "StateMachine":
                        {
                            var infoTypeStateMachine = new InfoTypeStateMachine();
                            ReadInfoTypeStateMachine(childNode, infoTypeStateMachine);
                            infoType.StateMachine = infoTypeStateMachine;
                        }
                        break;
                    case "StationAliasSupported":
                        infoType.StationAliasSupported = childNode.ReadNMTokenType();
                        break;
                    case "VendorSpecific":
                        var deviceTypeSopecific = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, deviceTypeSopecific);
                        infoType.VendorSpecific = deviceTypeSopecific;
                        break;
                }
            }
        }


        /// <summary>
        /// Only a Timeout child is read. A second one replaces the first.
        /// </summary>
        private static void ReadInfoTypeMailbox(XmlNode node, InfoTypeMailbox infoTypeMailbox)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Timeout")
                {
                    var infoTypeMailboxTimeout = new InfoTypeMailboxTimeout();
                    ReadInfoTypeMailboxTimeout(childNode, infoTypeMailboxTimeout);
                    infoTypeMailbox.Timeout = infoTypeMailboxTimeout;
                }
            }
        }


        /// <summary>
        /// Request and response timeouts as integers. A child that is missing leaves its field
        /// untouched.
        /// </summary>
        private static void ReadInfoTypeMailboxTimeout(XmlNode node, InfoTypeMailboxTimeout infoTypeMailboxTimeout)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "RequestTimeout":
                        infoTypeMailboxTimeout.RequestTimeout = childNode.ReadInt();
                        break;
                    case "ResponseTimeout":
                        infoTypeMailboxTimeout.ResponseTimeout = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Behavior comes from attributes and Timeout from child elements, each through its own
        /// reader. A repeat replaces the earlier object.
        /// </summary>
        private static void ReadInfoTypeStateMachine(XmlNode node, InfoTypeStateMachine infoTypeStateMachine)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Behavior":
                        {
                            var behaviour = new InfoTypeStateMachineBehavior();
                            ReadInfoTypeStateMachineBehavior(childNode, behaviour);
                            infoTypeStateMachine.Behavior = behaviour;
                        }
                        break;
                    case "Timeout":
                        var stateMachineTimeout = new StateMachineTimeout();
                        ReadStateMachineTimeout(childNode, stateMachineTimeout);
                        infoTypeStateMachine.Timeout = stateMachineTimeout;
                        break;
                }
            }
        }


        /// <summary>
        /// Four optional boolean attributes. Child elements are not read.
        /// </summary>
        private static void ReadInfoTypeStateMachineBehavior(XmlNode node, InfoTypeStateMachineBehavior infoTypeStateMachineBehavior)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "StartToInit":
                            infoTypeStateMachineBehavior.StartToInit = attribute.ReadBooleanType();
                            break;
                        case "StartToPreop":
                            infoTypeStateMachineBehavior.StartToPreop = attribute.ReadBooleanType();
                            break;
                        case "StartToSafeop":
                            infoTypeStateMachineBehavior.StartToSafeop = attribute.ReadBooleanType();
                            break;
                        case "StartToSafeopNoSync":
                            infoTypeStateMachineBehavior.StartToSafeopNoSync = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Called for the ModuleClass of a slot. Name keeps the first text unless a later one is in
        /// PreferedLanguage. VendorId goes through ReadHexDecValue, and the other children are
        /// plain strings.
        /// </summary>
        private static void ReadModuleClass(XmlNode node, ModuleClass moduleClass)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Class":
                        moduleClass.Class = childNode.ReadStringType();
                        break;
                    case "Image16x14":
                        moduleClass.Image16x14 = childNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        moduleClass.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                    case "ImageFile16x14":
                        moduleClass.ImageFile16x14 = childNode.ReadStringType();
                        break;
                    case "Name":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(moduleClass.Name) && languageId != PreferedLanguage)
                                continue;
                            moduleClass.Name = result;
                        }
                        break;
                    case "VendorId":
                        moduleClass.VendorId = childNode.ReadHexDecValue();
                        break;
                }
            }
        }


        /// <summary>
        /// The element's value is the identity number and the Default attribute is a second number,
        /// both via ReadHexDecValue. The value is read before the attributes are checked.
        /// </summary>
        private static void ReadModuleIdent(XmlNode node, ModuleIdent moduleIdent)
        {
            // Value
            moduleIdent.Ident = node.ReadHexDecValue();

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "Default")
                        moduleIdent.Default = attribute.ReadHexDecValue();
                }
            }
        }


        /// <summary>
        /// Called for each CoE child of a module mailbox. It reads capability flags and an EDS file
        /// name from attributes and collects InitCmd children in order. The attribute set here
        /// includes ModuleOD, which the device CoE reader does not read.
        /// </summary>
        private static void ReadModuleMailboxCoE(XmlNode node, ModuleMailboxCoE moduleMailboxCoE)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "CompleteAccess":
                            moduleMailboxCoE.CompleteAccess = attribute.ReadBooleanType();
                            break;
                        case "EdsFile":
                            moduleMailboxCoE.EdsFile = attribute.ReadStringType();
                            break;
                        case "ModuleOD":
                            moduleMailboxCoE.ModuleOD = attribute.ReadBooleanType();
                            break;
                        case "PdoAssign":
                            moduleMailboxCoE.PdoAssign = attribute.ReadBooleanType();
                            break;
                        case "PdoConfig":
                            moduleMailboxCoE.PdoConfig = attribute.ReadBooleanType();
                            break;
                        case "PdoUpload":
                            moduleMailboxCoE.PdoUpload = attribute.ReadBooleanType();
                            break;
                        case "SdoInfo":
                            moduleMailboxCoE.SdoInfo = attribute.ReadBooleanType();
                            break;
                        case "SegmentedSdo":
                            moduleMailboxCoE.SegmentedSdo = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "InitCmd")
                {
                    var moduleMailboxCoEInitCmd = new ModuleMailboxCoEInitCmd();
                    ReadModuleMailboxCoEInitCmd(childNode, moduleMailboxCoEInitCmd);
                    moduleMailboxCoE.InitCmd ??= new ObservableCollection<ModuleMailboxCoEInitCmd>();
                    moduleMailboxCoE.InitCmd.Add(moduleMailboxCoEInitCmd);
                }
            }
        }


        /// <summary>
        /// Reads CompleteAccess and Fixed from attributes, then Data, Index and SubIndex from
        /// children. Index becomes its own object because it carries slot-dependency flags.
        /// </summary>
        private static void ReadModuleMailboxCoEInitCmd(XmlNode node, ModuleMailboxCoEInitCmd moduleMailboxCoEInitCmd)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "CompleteAccess":
                            moduleMailboxCoEInitCmd.CompleteAccess = attribute.ReadBooleanType();
                            break;
                        case "Fixed":
                            moduleMailboxCoEInitCmd.Fixed = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Data":
                        // Reuses the device-side Data reader, so both kinds of command store data
                        // and AdaptAutomatically the same way.
                        var data = new CoEInitCmdData();
                        ReadCoEInitCmdData(childNode, data);
                        moduleMailboxCoEInitCmd.Data = data;
                        break;
                    case "Index":
                        var index = new ModuleMailboxCoEInitCmdIndex();
                        ReadModuleMailboxCoEInitCmdIndex(childNode, index);
                        moduleMailboxCoEInitCmd.Index = index;
                        break;
                    case "SubIndex":
                        moduleMailboxCoEInitCmd.SubIndex = childNode.ReadHexDecValue();
                        break;
                }
            }
        }


        /// <summary>
        /// The element value is the index via ReadHexDecValue. Two optional boolean attributes mark
        /// whether the index depends on the slot or the slot group.
        /// </summary>
        private static void ReadModuleMailboxCoEInitCmdIndex(XmlNode node, ModuleMailboxCoEInitCmdIndex moduleMailboxCoEInitCmdIndex)
        {
            moduleMailboxCoEInitCmdIndex.Index = node.ReadHexDecValue();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnSlot":
                            moduleMailboxCoEInitCmdIndex.DependOnSlot = attribute.ReadBooleanType();
                            break;
                        case "DependOnSlotGroup":
                            moduleMailboxCoEInitCmdIndex.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Used both under Descriptions and by the module-only top-level reader. Each Module child
        /// is appended, so a Modules object that already holds items keeps them and grows.
        /// </summary>
        private static void ReadModules(XmlNode node, Modules modules)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Module")
                {
                    var moduleType = new KSModuleType();
                    ReadKSModuleType(childNode, moduleType);
                    modules.Module ??= new ObservableCollection<KSModuleType>();
                    modules.Module.Add(moduleType);
                }
            }
        }


        /// <summary>
        /// Reads a module in two passes, with the common fields first and then three extra
        /// children. In this pass DisplayName is a plain string in which the last one wins, unlike
        /// the device DisplayName, which follows the language rule.
        /// </summary>
        private static void ReadKSModuleType(XmlNode node, KSModuleType moduleType)
        {
            // Runs first so XmlData and the common fields exist before the extra ones. The two
            // case lists do not overlap.
            ReadModuleType(node, moduleType);
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DisplayName":
                        moduleType.DisplayName = childNode.ReadStringType();
                        break;
                    case "InputLength":
                        moduleType.InputLength = childNode.ReadInt();
                        break;
                    case "OutputLength":
                        moduleType.OutputLength = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Fills the fields common to modules, starting with a formatted copy of the whole element.
        /// RxPdo, TxPdo and SafetyParaMapping all use ReadKSPdoType and differ only in the list
        /// they join. Name follows the preferred-language rule.
        /// </summary>
        private static void ReadModuleType(XmlNode node, ModuleType moduleType)
        {
            // As with devices, the whole module element, children included, is re-parsed and
            // re-indented here.
            moduleType.XmlData = FormatXML(node.OuterXml);
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                    if (attribute.Name == "SRA_ParameterSupported")
                        moduleType.SRA_ParameterSupported = attribute.ReadBooleanType();
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DcOpModeName":
                        moduleType.DcOpModeName = childNode.ReadStringType();
                        break;
                    case "Image16x14":
                        moduleType.Image16x14 = childNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        moduleType.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                    case "ImageFile16x14":
                        moduleType.ImageFile16x14 = childNode.ReadStringType();
                        break;
                    case "Mailbox":
                        {
                            var moduleTypeMailbox = new ModuleTypeMailbox();
                            ReadModuleTypeMailbox(childNode, moduleTypeMailbox);
                            moduleType.Mailbox = moduleTypeMailbox;
                        }
                        break;
                    case "Name":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(moduleType.Name) && languageId != PreferedLanguage)
                                break;
                            moduleType.Name = result;
                        }
                        break;
                    case "Profile":
                        {
                            var profileType = new ProfileType();
                            ReadProfileType(childNode, profileType);
                            // A module has a single profile; a repeated Profile element replaces
                            // it, unlike the device list.
                            moduleType.Profile = profileType;
                        }
                        break;
                    case "RxPdo":
                        {
                            var pdoType = new KSPdoType();
                            ReadKSPdoType(childNode, pdoType);
                            moduleType.RxPdo ??= new ObservableCollection<KSPdoType>();
                            moduleType.RxPdo.Add(pdoType);
                            break;
                        }
                    case "SafetyParaMapping":
                        {
                            // Safety parameter mappings are parsed as ordinary PDOs, with entries
                            // and assignment entries.
                            var pdoType = new KSPdoType();
                            ReadKSPdoType(childNode, pdoType);
                            moduleType.SafetyParaMapping ??= new ObservableCollection<KSPdoType>();
                            moduleType.SafetyParaMapping.Add(pdoType);
                            break;
                        }
                    case "TxPdo":
                        {
                            var pdoType = new KSPdoType();
                            ReadKSPdoType(childNode, pdoType);
                            moduleType.TxPdo ??= new ObservableCollection<KSPdoType>();
                            moduleType.TxPdo.Add(pdoType);
                            break;
                        }
                    case "Type":
                        {
                            var moduleTypeType = new ModuleTypeType();
                            ReadModuleTypeType(childNode, moduleTypeType);
                            moduleType.Type = moduleTypeType;
                            break;
                        }
                    case "VendorSpecific":
                        {
                            var vendorSpecificType = new VendorSpecificType();
                            ReadVendorSpecificType(childNode, vendorSpecificType);
                            moduleType.VendorSpecific = vendorSpecificType;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Only CoE children are read, and they accumulate in a list, so a module may carry more
        /// than one CoE block.
        /// </summary>
        private static void ReadModuleTypeMailbox(XmlNode node, ModuleTypeMailbox moduleTypeMailbox)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "CoE")
                {
                    var moduleMailboxCoE = new ModuleMailboxCoE();
                    ReadModuleMailboxCoE(childNode, moduleMailboxCoE);
                    moduleTypeMailbox.CoE ??= new ObservableCollection<ModuleMailboxCoE>();
                    moduleTypeMailbox.CoE.Add(moduleMailboxCoE);
                }
            }
        }


        /// <summary>
        /// The element's text is the type name. ModuleIdent goes through ReadHexDecValue,
        /// ModulePdoGroup through ReadInt, and ModuleClass stays text.
        /// </summary>
        private static void ReadModuleTypeType(XmlNode node, ModuleTypeType moduleTypeType)
        {
            moduleTypeType.Type = node.ReadStringType();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ModuleClass":
                            moduleTypeType.ModuleClass = attribute.ReadStringType();
                            break;
                        case "ModuleIdent":
                            moduleTypeType.ModuleIdent = attribute.ReadHexDecValue();
                            break;
                        case "ModulePdoGroup":
                            moduleTypeType.ModulePdoGroup = attribute.ReadInt();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Used for object info and, recursively, for the info of each subitem. The recursion depth
        /// follows the nesting of SubItem and Info in the file. Default, minimum and maximum come
        /// as binary via ReadHexBinary, as numbers via ReadHexDecValue, or as a string. Whichever
        /// forms are present are all stored.
        /// </summary>
        private static void ReadObjectInfoType(XmlNode node, ObjectInfoType objectInfoType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DefaultData":
                        objectInfoType.DefaultData = childNode.ReadHexBinary();
                        break;
                    case "DefaultString":
                        objectInfoType.DefaultString = childNode.ReadStringType();
                        break;
                    case "DefaultValue":
                        objectInfoType.DefaultValue = childNode.ReadHexDecValue();
                        break;
                    case "DisplayName":
                        objectInfoType.DisplayName = childNode.ReadStringType();
                        break;
                    case "MaxData":
                        objectInfoType.MaxData = childNode.ReadHexBinary();
                        break;
                    case "MaxValue":
                        objectInfoType.MaxValue = childNode.ReadHexDecValue();
                        break;
                    case "MinData":
                        objectInfoType.MinData = childNode.ReadHexBinary();
                        break;
                    case "MinValue":
                        objectInfoType.MinValue = childNode.ReadHexDecValue();
                        break;
                    case "SubItem":
                        {
                            // Each SubItem may hold its own Info, which calls back into this
                            // method for nested objects.
                            var subItem = new ObjectInfoTypeSubItem();
                            ReadObjectInfoTypeSubItem(childNode, subItem);
                            objectInfoType.SubItem ??= new ObservableCollection<ObjectInfoTypeSubItem>();
                            objectInfoType.SubItem.Add(subItem);
                        }
                        break;
                    case "Unit":
                        objectInfoType.Unit = childNode.ReadHexDecValue();
                        break;
                }
            }
        }


        /// <summary>
        /// Reads the subitem's Name as plain text and its Info through ReadObjectInfoType.
        /// </summary>
        private static void ReadObjectInfoTypeSubItem(XmlNode node, ObjectInfoTypeSubItem objectInfoTypeSubItem)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Info":
                        {
                            var info = new ObjectInfoType();
                            ReadObjectInfoType(childNode, info);
                            objectInfoTypeSubItem.Info = info;
                        }
                        break;
                    case "Name":
                        objectInfoTypeSubItem.Name = childNode.ReadStringType();
                        break;
                }
            }
        }


        /// <summary>
        /// Called for each Object in a dictionary. Index is an object with slot-dependency flags.
        /// Flags, Info and Properties are single objects, and Name and Comment follow the
        /// preferred-language rule. BitSize is an integer, and Type is a plain string in which the
        /// last one wins.
        /// </summary>
        private static void ReadObjectType(XmlNode node, ObjectType objectType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "BitSize":
                        objectType.BitSize = childNode.ReadInt();
                        break;
                    case "Comment":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(objectType.Comment) && languageId != PreferedLanguage)
                                break;
                            objectType.Comment = result;
                        }
                        break;
                    case "Flags":
                        {
                            var objectTypeFlags = new ObjectTypeFlags();
                            ReadObjectTypeFlags(childNode, objectTypeFlags);
                            objectType.Flags = objectTypeFlags;
                        }
                        break;
                    case "Index":
                        {
                            var objectTypeIndex = new ObjectTypeIndex();
                            ReadObjectTypeIndex(childNode, objectTypeIndex);
                            objectType.Index = objectTypeIndex;
                        }
                        break;
                    case "Info":
                        {
                            var objectInfoType = new ObjectInfoType();
                            ReadObjectInfoType(childNode, objectInfoType);
                            objectType.Info = objectInfoType;
                        }
                        break;
                    case "Name":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(objectType.Name) && languageId != PreferedLanguage)
                                break;
                            objectType.Name = result;
                        }
                        break;
                    case "Properties":
                        {
                            var properties = new Properties();
                            ReadProperties(childNode, properties);
                            objectType.Properties = properties;
                        }
                        break;
                    case "Type":
                        objectType.Type = childNode.ReadStringType();
                        break;
                    case "Xml":
                        {
                            var xml = new XmlType();
                            ReadXmlType(childNode, xml);
                            objectType.Xml = xml;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Reads access, attribute and mapping flags of an object. Access carries restriction
        /// attributes, so it becomes its own object. Attribute goes through ReadHexDecValue, Backup
        /// and Setting are integers, and the mapping fields are tokens.
        /// </summary>
        private static void ReadObjectTypeFlags(XmlNode node, ObjectTypeFlags objectTypeFlags)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Access":
                        {
                            var accessType = new AccessType();
                            ReadAccessType(childNode, accessType);
                            objectTypeFlags.Access = accessType;
                        }
                        break;
                    case "Attribute":
                        objectTypeFlags.Attribute = childNode.ReadHexDecValue();
                        break;
                    case "Backup":
                        objectTypeFlags.Backup = childNode.ReadInt();
                        break;
                    case "Category":
                        objectTypeFlags.Category = childNode.ReadNMTokenType();
                        break;
                    case "PdoMapping":
                        objectTypeFlags.PdoMapping = childNode.ReadNMTokenType();
                        break;
                    case "SafetyMapping":
                        objectTypeFlags.SafetyMapping = childNode.ReadNMTokenType();
                        break;
                    case "SdoAccess":
                        // SdoAccess takes the node's InnerText directly rather than going through
                        // ReadStringType, so any processing that helper applies is not applied
                        // here.
                        objectTypeFlags.SdoAccess = childNode.InnerText;
                        break;
                    case "Setting":
                        objectTypeFlags.Setting = childNode.ReadInt();
                        break;
                    case "Transition":
                        objectTypeFlags.Transition = childNode.ReadNMTokenType();
                        break;
                }
            }
        }


        /// <summary>
        /// The element value is the index via ReadHexDecValue, read before the attributes. Three
        /// optional flags state whether it depends on the slot, the slot group, or is overwritten
        /// by a module.
        /// </summary>
        private static void ReadObjectTypeIndex(XmlNode node, ObjectTypeIndex objectTypeIndex)
        {
            objectTypeIndex.Index = node.ReadHexDecValue();

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnSlot":
                            objectTypeIndex.DependOnSlot = attribute.ReadBooleanType();
                            break;
                        case "DependOnSlotGroup":
                            objectTypeIndex.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;
                        case "OverwrittenByModule":
                            objectTypeIndex.OverwrittenByModule = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Called for each OpMode under Dc. AssignActivate goes through ReadHexDecValue, and Name
        /// and Desc are plain strings. Each timing child has its own reader because it carries
        /// attributes. Sm entries accumulate in document order.
        /// </summary>
        private static void ReadOpMode(XmlNode node, OpMode opMode)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "AssignActivate":
                        opMode.AssignActivate = childNode.ReadHexDecValue();
                        break;
                    case "CycleTimeSync0":
                        {
                            var opModeCycleTimeSync0 = new OpModeCycleTimeSync0();
                            ReadOpModeCycleTimeSync0(childNode, opModeCycleTimeSync0);
                            opMode.CycleTimeSync0 = opModeCycleTimeSync0;
                        }
                        break;
                    case "CycleTimeSync1":
                        {
                            var cycleTimeSync1Class = new CycleTimeSync1Class();
                            ReadCycleTimeSync1Class(childNode, cycleTimeSync1Class);
                            opMode.CycleTimeSync1 = cycleTimeSync1Class;
                        }
                        break;
                    case "Desc":
                        opMode.Desc = childNode.ReadStringType();
                        break;
                    case "Name":
                        opMode.Name = childNode.ReadStringType();
                        break;
                    case "ShiftTimeSync0":
                        {
                            var opModeShiftTimeSync0Class = new OpModeShiftTimeSync0Class();
                            ReadOpModeShiftTimeSync0Class(childNode, opModeShiftTimeSync0Class);
                            opMode.ShiftTimeSync0 = opModeShiftTimeSync0Class;
                        }
                        break;
                    case "ShiftTimeSync1":
                        {
                            var shiftTimeSync1Class = new ShiftTimeSync1Class();
                            ReadShiftTimeSync1Class(childNode, shiftTimeSync1Class);
                            opMode.ShiftTimeSync1 = shiftTimeSync1Class;
                        }
                        break;
                    case "Sm":
                        {
                            var opModeSm = new OpModeSm();
                            ReadOpModeSm(childNode, opModeSm);
                            opMode.Sm ??= new ObservableCollection<OpModeSm>();
                            opMode.Sm.Add(opModeSm);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// The element's value is the SYNC0 cycle time, and the optional Factor attribute is a
        /// separate integer.
        /// </summary>
        private static void ReadOpModeCycleTimeSync0(XmlNode node, OpModeCycleTimeSync0 opModeCycleTimeSync0)
        {
            opModeCycleTimeSync0.CycleTimeSync0 = node.ReadInt();
            if (node.Attributes == null)
                return;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == "Factor")
                    opModeCycleTimeSync0.Factor = attribute.ReadInt();
            }
        }


        /// <summary>
        /// The element's value is the SYNC0 shift time. Factor and the two delay times are
        /// integers, and Input is a boolean.
        /// </summary>
        private static void ReadOpModeShiftTimeSync0Class(XmlNode node, OpModeShiftTimeSync0Class opModeShiftTimeSync0Class)
        {
            opModeShiftTimeSync0Class.OpModeShiftTimeSync0 = node.ReadInt();

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Factor":
                            opModeShiftTimeSync0Class.Factor = attribute.ReadInt();
                            break;
                        case "Input":
                            opModeShiftTimeSync0Class.Input = attribute.ReadBooleanType();
                            break;
                        case "InputDelayTime":
                            opModeShiftTimeSync0Class.InputDelayTime = attribute.ReadInt();
                            break;
                        case "OutputDelayTime":
                            opModeShiftTimeSync0Class.OutputDelayTime = attribute.ReadInt();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The No attribute is read as an integer before the children. CycleTime, Pdo and ShiftTime
        /// become single objects, and SyncType is an integer.
        /// </summary>
        private static void ReadOpModeSm(XmlNode node, OpModeSm opModeSm)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                    if (attribute.Name == "No")
                        opModeSm.No = attribute.ReadInt();
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "CycleTime":
                        {
                            var opModeSmCycleTime = new OpModeSmCycleTime();
                            ReadOpModeSmCycleTime(childNode, opModeSmCycleTime);
                            opModeSm.CycleTime = opModeSmCycleTime;
                        }
                        break;
                    case "Pdo":
                        {
                            var opModeSmPdo = new OpModeSmPdo();
                            ReadOpModeSmPdo(childNode, opModeSmPdo);
                            opModeSm.Pdo = opModeSmPdo;
                        }
                        break;
                    case "ShiftTime":
                        {
                            var opModeSmShiftTime = new OpModeSmShiftTime();
                            ReadOpModeSmShiftTime(childNode, opModeSmShiftTime);
                            opModeSm.ShiftTime = opModeSmShiftTime;
                        }
                        break;
                    case "SyncType":
                        opModeSm.SyncType = childNode.ReadInt();
                        break;
                }
            }

        }


        /// <summary>
        /// The element's value is the cycle time, plus an optional Factor. It returns early when
        /// the node has no attribute collection.
        /// </summary>
        private static void ReadOpModeSmCycleTime(XmlNode node, OpModeSmCycleTime opModeSmCycleTime)
        {
            opModeSmCycleTime.CycleTime = node.ReadInt();
            if (node.Attributes == null)
                return;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == "Factor")
                    opModeSmCycleTime.Factor = attribute.ReadInt();
            }
        }


        /// <summary>
        /// Only the element's value is read, via ReadHexDecValue; any attributes are ignored.
        /// </summary>
        private static void ReadOpModeSmPdo(XmlNode node, OpModeSmPdo opModeSmPdo)
        {
            opModeSmPdo.Pdo = node.ReadHexDecValue();
        }


        /// <summary>
        /// The element's value is the shift time, plus an optional MinAfterSync integer.
        /// </summary>
        private static void ReadOpModeSmShiftTime(XmlNode node, OpModeSmShiftTime opModeSmShiftTime)
        {
            opModeSmShiftTime.ShiftTime = node.ReadInt();
            if (node.Attributes == null)
                return;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == "MinAfterSync")
                    opModeSmShiftTime.MinAfterSync = attribute.ReadInt();
            }
        }


        /// <summary>
        /// Receives the ParentGroup attribute node from ReadGroupType and keeps its text.
        /// </summary>
        private static void ReadParentGroupType(XmlNode node, ParentGroupType parentGroupType)
        {
            parentGroupType.ParentGroup = node.ReadStringType();
        }


        /// <summary>
        /// Used for device RxPdo and TxPdo and for module PDO lists. ReadPdoType runs first for the
        /// common part. This method then adds BitLen, AccessMode and assignment entries. Each Entry
        /// child is therefore read twice: once by its child elements into Entry, and once by its
        /// attributes into AssignmentEntry. The two lists line up by position.
        /// </summary>
        private static void ReadKSPdoType(XmlNode node, KSPdoType pdoType)
        {
            // Runs first so the shared fields are set. The loops below add only fields ReadPdoType
            // does not handle, so neither pass overwrites the other.
            ReadPdoType(node, pdoType);

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "BitLen":
                            pdoType.BitLen = attribute.ReadInt();
                            break;
                    }
                }
            }

            // Elements
            foreach (XmlNode pdoChildNode in node.ChildNodes)
            {
                switch (pdoChildNode.Name)
                {
                    case "AccessMode":
                        pdoType.AccessMode = pdoChildNode.ReadInt();
                        break;
                    case "Entry":
                        {
                            var assignmentEntry = new KSPdoAssignmentEntry();
                            ReadKSPdoAssignmentEntry(pdoChildNode, assignmentEntry);
                            pdoType.AssignmentEntry ??= new ObservableCollection<KSPdoAssignmentEntry>();
                            pdoType.AssignmentEntry.Add(assignmentEntry);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Reads Sm, Fixed and Mandatory from attributes, then Entry, Exclude, Index and Name from
        /// children. Entries and excludes accumulate in order. Name keeps the first text unless a
        /// later one is in PreferedLanguage, and a repeated Index replaces the earlier one.
        /// </summary>
        private static void ReadPdoType(XmlNode node, PdoType pdoType)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Sm":
                            pdoType.Sm = attribute.ReadInt();
                            break;
                        case "Fixed":
                            pdoType.Fixed = attribute.ReadBooleanType();
                            break;
                        case "Mandatory":
                            pdoType.Mandatory = attribute.ReadBooleanType();
                            break;
                    }
                }
            }

            // Elements
            foreach (XmlNode pdoChildNode in node.ChildNodes)
            {
                switch (pdoChildNode.Name)
                {
                    case "Entry":
                        {
                            var pdoTypeEntry = new PdoTypeEntry();
                            ReadPdoTypeEntry(pdoChildNode, pdoTypeEntry);
                            pdoType.Entry ??= new ObservableCollection<PdoTypeEntry>();
                            pdoType.Entry.Add(pdoTypeEntry);
                        }
                        break;
                    case "Exclude":
                        {
                            var pdoTypeExclude = new PdoTypeExclude();
                            ReadPdoTypeExclude(pdoChildNode, pdoTypeExclude);
                            pdoType.Exclude ??= new ObservableCollection<PdoTypeExclude>();
                            pdoType.Exclude.Add(pdoTypeExclude);
                        }
                        break;
                    case "Index":
                        var pdoTypeIndex = new PdoTypeIndex();
                        ReadPdoTypeIndex(pdoChildNode, pdoTypeIndex);
                        pdoType.Index = pdoTypeIndex;
                        break;
                    case "Name":
                        {
                            var result = pdoChildNode.ReadNameType(out var languageId);
                            if (string.IsNullOrEmpty(pdoType.Name) || languageId == PreferedLanguage)
                                pdoType.Name = result;
                            break;
                        }
                }
            }
        }


        /// <summary>
        /// Used for PDO entries and for the Entry children of devices and PDO configurations.
        /// BitLen is parsed with ReadHexDecValue and cast to int. DataType combines attribute
        /// values with the element text. Name keeps the first text unless a later one is in
        /// PreferedLanguage, and Comment is a plain string in which the last one wins.
        /// </summary>
        private static void ReadPdoTypeEntry(XmlNode node, PdoTypeEntry pdoTypeEntry)
        {
            foreach (XmlNode entryChildNode in node.ChildNodes)
            {
                switch (entryChildNode.Name)
                {
                    case "BitLen":
                        pdoTypeEntry.BitLen = (int)entryChildNode.ReadHexDecValue();
                        break;
                    case "Comment":
                        pdoTypeEntry.Comment = entryChildNode.ReadStringType();
                        break;
                    case "DataType":
                        {
                            var dataType = new PdoTypeEntryDataType();
                            ReadPdoTypeEntryDataType(entryChildNode, dataType);
                            // Set after the attribute reader, which touches only DScale and
                            // SwapData, so the text and the attributes do not compete for a field.
                            dataType.DataType = entryChildNode.ReadStringType();
                            pdoTypeEntry.DataType = dataType;
                        }
                        break;
                    case "Index":
                        {
                            var index = new PdoTypeIndex();
                            ReadPdoTypeIndex(entryChildNode, index);
                            pdoTypeEntry.Index = index;
                        }
                        break;
                    case "Name":
                        {
                            var result = entryChildNode.ReadNameType(out var languageId);
                            // The Name decided here is what ReadKSDeviceType compares against
                            // "Resolution" and the other special names, so the language choice
                            // affects which slot an entry fills.
                            if (!string.IsNullOrEmpty(pdoTypeEntry.Name) && languageId != PreferedLanguage)
                                continue;
                            pdoTypeEntry.Name = result;
                        }
                        break;
                    case "SubIndex":
                        pdoTypeEntry.SubIndex = entryChildNode.ReadHexDecValue();
                        break;
                }
            }
        }


        /// <summary>
        /// Reads only the two attributes of a DataType element. DScale stays text and SwapData is a
        /// token.
        /// </summary>
        private static void ReadPdoTypeEntryDataType(XmlNode node, PdoTypeEntryDataType pdoTypeEntryDataType)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DScale":
                            pdoTypeEntryDataType.DScale = attribute.ReadStringType();
                            break;
                        case "SwapData":
                            pdoTypeEntryDataType.SwapData = attribute.ReadNMTokenType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// The element value is the excluded PDO index via ReadHexDecValue. Two optional flags mark
        /// slot dependency.
        /// </summary>
        private static void ReadPdoTypeExclude(XmlNode node, PdoTypeExclude pdoTypeExclude)
        {
            // Value
            pdoTypeExclude.Exclude = node.ReadHexDecValue();

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnSlot":
                            pdoTypeExclude.DependOnSlot = attribute.ReadBooleanType();
                            break;
                        case "DependOnSlotGroup":
                            pdoTypeExclude.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Shared by PDO Index and entry Index children. The value is read via ReadHexDecValue
        /// before the two optional slot-dependency flags.
        /// </summary>
        private static void ReadPdoTypeIndex(XmlNode node, PdoTypeIndex pdoTypeIndex)
        {
            // Value
            pdoTypeIndex.Index = node.ReadHexDecValue();

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnSlot":
                            pdoTypeIndex.DependOnSlot = attribute.ReadBooleanType();
                            break;
                        case "DependOnSlotGroup":
                            pdoTypeIndex.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Receives the Physics attribute node of a device and keeps its text.
        /// </summary>
        private static void ReadPhysicsTypeClass(XmlNode node, PhysicsTypeClass physicsTypeClass)
        {
            physicsTypeClass.Physics = node.ReadStringType();
        }


        /// <summary>
        /// Reads one port. Connector and Label are strings, the address and delays are integers,
        /// and Type is a token. The last occurrence of each wins.
        /// </summary>
        private static void ReadPort(XmlNode node, Port port)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Connector":
                        port.Connector = childNode.ReadStringType();
                        break;
                    case "Label":
                        port.Label = childNode.ReadStringType();
                        break;
                    case "PhysicalPhyAddr":
                        port.PhysicalPhyAddr = childNode.ReadInt();
                        break;
                    case "RxDelay":
                        port.RxDelay = childNode.ReadInt();
                        break;
                    case "TxDelay":
                        port.TxDelay = childNode.ReadInt();
                        break;
                    case "Type":
                        port.Type = childNode.ReadNMTokenType();
                        break;
                }
            }
        }


        /// <summary>
        /// Called for the Profile of a module. Its shape differs from the device profile:
        /// ChannelInfo and DictionaryFile are single here, while DiagMessages accumulates in a
        /// list.
        /// </summary>
        private static void ReadProfileType(XmlNode node, ProfileType profileType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "AddInfo":
                        profileType.AddInfo = childNode.ReadInt();
                        break;
                    case "ChannelCount":
                        profileType.ChannelCount = childNode.ReadInt();
                        break;
                    case "ChannelInfo":
                        {
                            var channelInfo = new ProfileTypeChannelInfo();
                            ReadProfileTypeChannelInfo(childNode, channelInfo);
                            profileType.ChannelInfo = channelInfo;
                        }
                        break;
                    case "DiagFile":
                        profileType.DiagFile = childNode.ReadStringType();
                        break;
                    case "DiagMessages":
                        {
                            var diagnosticsType = new DiagnosticsType();
                            ReadDiagnosticsType(childNode, diagnosticsType);
                            profileType.DiagMessages ??= new ObservableCollection<DiagnosticsType>();
                            profileType.DiagMessages.Add(diagnosticsType);
                        }
                        break;
                    case "Dictionary":
                        {
                            var dictionaryType = new DictionaryType();
                            ReadDictionaryType(childNode, dictionaryType);
                            profileType.Dictionary = dictionaryType;
                        }
                        break;
                    case "DictionaryFile":
                        profileType.DictionaryFile = childNode.ReadStringType();
                        break;
                    case "ProfileNo":
                        profileType.ProfileNo = childNode.ReadInt();
                        break;
                    case "VendorSpecific":
                        {
                            var vendorSpecificType = new VendorSpecificType();
                            ReadVendorSpecificType(childNode, vendorSpecificType);
                            profileType.VendorSpecific = vendorSpecificType;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Module-side channel info. It reads the OverwrittenByModule flag and two integers, and
        /// DisplayName is a plain string in which the last one wins, not a language-selected text.
        /// </summary>
        private static void ReadProfileTypeChannelInfo(XmlNode node, ProfileTypeChannelInfo profileTypeChannelInfo)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "OverwrittenByModule")
                        profileTypeChannelInfo.OverwrittenByModule = attribute.ReadBooleanType();
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "AddInfo":
                        profileTypeChannelInfo.AddInfo = childNode.ReadInt();
                        break;
                    case "DisplayName":
                        profileTypeChannelInfo.DisplayName = childNode.ReadStringType();
                        break;
                    case "ProfileNo":
                        profileTypeChannelInfo.ProfileNo = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Collects Property children in document order. Property stays null for an empty
        /// Properties element.
        /// </summary>
        private static void ReadProperties(XmlNode node, Properties properties)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Property")
                {
                    var propertyType = new PropertyType();
                    ReadPropertyType(childNode, propertyType);
                    properties.Property ??= new ObservableCollection<PropertyType>();
                    properties.Property.Add(propertyType);
                }
            }
        }


        /// <summary>
        /// Used for list properties and for a subitem's single Property. Desc keeps the first text
        /// unless a later one is in PreferedLanguage, while Name and Value are plain strings in
        /// which the last one wins.
        /// </summary>
        private static void ReadPropertyType(XmlNode node, PropertyType propertyType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Desc":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(propertyType.Desc) && languageId != PreferedLanguage)
                                continue;
                            propertyType.Desc = result;
                        }
                        break;
                    case "Name":
                        propertyType.Name = childNode.ReadStringType();
                        break;
                    case "Value":
                        propertyType.Value = childNode.ReadStringType();
                        break;
                }
            }
        }


        /// <summary>
        /// The element's value is the SYNC1 shift time. Factor and the two delay times are
        /// integers, and Input is a boolean.
        /// </summary>
        private static void ReadShiftTimeSync1Class(XmlNode node, ShiftTimeSync1Class shiftTimeSync1Class)
        {
            shiftTimeSync1Class.ShiftTimeSync1 = node.ReadInt();

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Factor":
                            shiftTimeSync1Class.Factor = attribute.ReadInt();
                            break;
                        case "Input":
                            shiftTimeSync1Class.Input = attribute.ReadBooleanType();
                            break;
                        case "InputDelayTime":
                            shiftTimeSync1Class.InputDelayTime = attribute.ReadInt();
                            break;
                        case "OutputDelayTime":
                            shiftTimeSync1Class.OutputDelayTime = attribute.ReadInt();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Called for each SlotGroupData. SlotGroup comes from an attribute via ReadHexDecValue,
        /// and the name and images are plain children in which the last one wins.
        /// </summary>
        private static void ReadSlotGroupData(XmlNode node, SlotGroupData slotGroupData)
        {

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "SlotGroup")
                        slotGroupData.SlotGroup = attribute.ReadHexDecValue();
                }
            }
            foreach (XmlNode slotNode in node.ChildNodes)
            {
                switch (slotNode.Name)
                {
                    case "ImageData16x14":
                        slotGroupData.ImageData16x14 = slotNode.ReadImageDataType();
                        break;
                    case "ImageFile16x14":
                        slotGroupData.ImageFile16x14 = slotNode.ReadStringType();
                        break;
                    case "Name":
                        slotGroupData.Name = slotNode.ReadStringType();
                        break;
                }
            }
        }


        /// <summary>
        /// ModuleIdent goes through ReadHexDecValue. Name keeps the first text unless a later one
        /// is in PreferedLanguage.
        /// </summary>
        private static void ReadSlotSelections(XmlNode node, SlotSelections slotSelections)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "ModuleIdent":
                        slotSelections.ModuleIdent = childNode.ReadHexDecValue();
                        break;
                    case "Name":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (string.IsNullOrEmpty(slotSelections.Name) || languageId == PreferedLanguage)
                                slotSelections.Name = result;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for each Slot. Instance limits, group and increment attributes go through
        /// ReadHexDecValue, and TreeView is a token. ModuleClass and ModuleIdent become single
        /// objects, so a repeat replaces the earlier one.
        /// </summary>
        private static void ReadSlotType(XmlNode node, SlotType slotType)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "MaxInstances":
                            slotType.MaxInstances = attribute.ReadHexDecValue();
                            break;
                        case "MinInstances":
                            slotType.MinInstances = attribute.ReadHexDecValue();
                            break;
                        case "SlotGroup":
                            slotType.SlotGroup = attribute.ReadHexDecValue();
                            break;
                        case "SlotGroupIndexIncrement":
                            slotType.SlotGroupIndexIncrement = attribute.ReadHexDecValue();
                            break;
                        case "SlotGroupPdoIncrement":
                            slotType.SlotGroupPdoIncrement = attribute.ReadHexDecValue();
                            break;
                        case "SlotIndexIncrement":
                            slotType.SlotIndexIncrement = attribute.ReadHexDecValue();
                            break;
                        case "SlotPdoIncrement":
                            slotType.SlotPdoIncrement = attribute.ReadHexDecValue();
                            break;
                        case "TreeView":
                            slotType.TreeView = attribute.ReadNMTokenType();
                            break;
                    }
                }
            }
            foreach (XmlNode slotChildNode in node.ChildNodes)
            {
                switch (slotChildNode.Name)
                {
                    case "Image16x14":
                        slotType.Image16x14 = slotChildNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        slotType.ImageData16x14 = slotChildNode.ReadImageDataType();
                        break;
                    case "ImageFile16x14":
                        slotType.ImageFile16x14 = slotChildNode.ReadStringType();
                        break;
                    case "ModuleClass":
                        {
                            var moduleClass = new ModuleClass();
                            ReadModuleClass(slotChildNode, moduleClass);
                            slotType.ModuleClass = moduleClass;
                        }
                        break;
                    case "ModuleIdent":
                        {
                            var moduleIdent = new ModuleIdent();
                            ReadModuleIdent(slotChildNode, moduleIdent);
                            slotType.ModuleIdent = moduleIdent;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Called for the SoE child of a mailbox. ChannelCount is an integer attribute, and
        /// DriveFollowsBit3Support is a boolean. DiagFile names and InitCmd entries accumulate in
        /// order, while DiagMessages is a single block.
        /// </summary>
        private static void ReadSoE(XmlNode node, SoE soE)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ChannelCount":
                            soE.ChannelCount = attribute.ReadInt();
                            break;
                        case "DriveFollowsBit3Support":
                            soE.DriveFollowsBit3Support = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DiagFile":
                        // Several diagnostic file names are kept in document order.
                        soE.DiagFile ??= new ObservableCollection<string>();
                        soE.DiagFile.Add(childNode.ReadStringType());
                        break;
                    case "DiagMessages":
                        var diagnosticsType = new DiagnosticsType();
                        ReadDiagnosticsType(childNode, diagnosticsType);
                        soE.DiagMessages = diagnosticsType;
                        break;
                    case "InitCmd":
                        var soEInitCmd = new SoEInitCmd();
                        ReadSoEInitCmd(childNode, soEInitCmd);
                        soE.InitCmd ??= new ObservableCollection<SoEInitCmd>();
                        soE.InitCmd.Add(soEInitCmd);
                        break;
                }
            }
        }


        /// <summary>
        /// Reads comment, binary data, IDN and transition token of one SoE command. The last
        /// occurrence of each wins.
        /// </summary>
        private static void ReadSoEInitCmd(XmlNode node, SoEInitCmd soEInitCmd)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        soEInitCmd.Comment = childNode.ReadStringType();
                        break;
                    case "Data":
                        soEInitCmd.Data = childNode.ReadHexBinary();
                        break;
                    case "IDN":
                        soEInitCmd.IDN = childNode.ReadInt();
                        break;
                    case "Transition":
                        soEInitCmd.Transition = childNode.ReadNMTokenType();
                        break;
                }
            }
        }


        /// <summary>
        /// Reads four state machine timeouts as integers. The SafeopOpTimeout element is stored in
        /// the SafeopOpTimout property.
        /// </summary>
        private static void ReadStateMachineTimeout(XmlNode node, StateMachineTimeout stateMachineTimeout)
        {
            foreach (XmlNode stateChildNode in node.ChildNodes)
            {
                switch (stateChildNode.Name)
                {
                    case "BackToInitTimeout":
                        stateMachineTimeout.BackToInitTimeout = stateChildNode.ReadInt();
                        break;
                    case "BackToSafeopTimeout":
                        stateMachineTimeout.BackToSafeopTimeout = stateChildNode.ReadInt();
                        break;
                    case "PreopTimeout":
                        stateMachineTimeout.PreopTimeout = stateChildNode.ReadInt();
                        break;
                    case "SafeopOpTimeout":
                        stateMachineTimeout.SafeopOpTimout = stateChildNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Called for each SubItem of a data type. Comment and DisplayName follow the
        /// preferred-language rule, while Name and Type are plain strings in which the last one
        /// wins. Numeric default, minimum and maximum and SubIdx go through ReadHexDecValue, and
        /// DefaultData goes through ReadHexBinary. Property is a single object here, not a list.
        /// </summary>
        private static void ReadSubItemType(XmlNode node, SubItemType subItemType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "BitOffs":
                        subItemType.BitOffs = childNode.ReadInt();
                        break;
                    case "BitSize":
                        subItemType.BitSize = childNode.ReadInt();
                        break;
                    case "Comment":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(subItemType.Comment) && languageId != PreferedLanguage)
                                break;
                            subItemType.Comment = result;
                        }
                        break;
                    case "DefaultData":
                        subItemType.DefaultData = childNode.ReadHexBinary();
                        break;
                    case "DefaultString":
                        subItemType.DefaultString = childNode.ReadStringType();
                        break;
                    case "DefaultValue":
                        subItemType.DefaultValue = childNode.ReadHexDecValue();
                        break;
                    case "DisplayName":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            // Example: DisplayName in 0x0409 first and then in 0x0407 stays with
                            // the 0x0409 text, because the later non-preferred text is skipped.
                            if (!string.IsNullOrEmpty(subItemType.DisplayName) && languageId != PreferedLanguage)
                                break;
                            subItemType.DisplayName = result;
                        }
                        break;
                    case "Flags":
                        {
                            var subItemTypeFlags = new SubItemTypeFlags();
                            ReadSubItemTypeFlags(childNode, subItemTypeFlags);
                            subItemType.Flags = subItemTypeFlags;
                        }
                        break;
                    case "MaxValue":
                        subItemType.MaxValue = childNode.ReadHexDecValue();
                        break;
                    case "MinValue":
                        subItemType.MinValue = childNode.ReadHexDecValue();
                        break;
                    case "Name":
                        subItemType.Name = childNode.ReadStringType();
                        break;
                    case "Property":
                        {
                            var property = new PropertyType();
                            ReadPropertyType(childNode, property);
                            subItemType.Property = property;
                        }
                        break;
                    case "SubIdx":
                        subItemType.SubIdx = childNode.ReadHexDecValue();
                        break;
                    case "Type":
                        subItemType.Type = childNode.ReadStringType();
                        break;
                    case "Xml":
                        {
                            var xml = new XmlType();
                            ReadXmlType(childNode, xml);
                            subItemType.Xml = xml;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Like ReadObjectTypeFlags, but without the SdoAccess and Transition children. Access
        /// becomes its own object, Attribute goes through ReadHexDecValue, and the mapping fields
        /// are tokens.
        /// </summary>
        private static void ReadSubItemTypeFlags(XmlNode node, SubItemTypeFlags subItemTypeFlags)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Access":
                        {
                            var accessType = new AccessType();
                            ReadAccessType(childNode, accessType);
                            subItemTypeFlags.Access = accessType;
                        }
                        break;
                    case "Attribute":
                        subItemTypeFlags.Attribute = childNode.ReadHexDecValue();
                        break;
                    case "Backup":
                        subItemTypeFlags.Backup = childNode.ReadInt();
                        break;
                    case "Category":
                        subItemTypeFlags.Category = childNode.ReadNMTokenType();
                        break;
                    case "PdoMapping":
                        subItemTypeFlags.PdoMapping = childNode.ReadNMTokenType();
                        break;
                    case "SafetyMapping":
                        subItemTypeFlags.SafetyMapping = childNode.ReadNMTokenType();
                        break;
                    case "Setting":
                        subItemTypeFlags.Setting = childNode.ReadInt();
                        break;
                }
            }
        }


        /// <summary>
        /// Index and NotationIndex go through ReadHexDecValue, and Name and Symbol are plain
        /// strings.
        /// </summary>
        private static void ReadUnitTypeType(XmlNode node, UnitTypeType unitTypeType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Index":
                        unitTypeType.Index = childNode.ReadHexDecValue();
                        break;
                    case "Name":
                        unitTypeType.Name = childNode.ReadStringType();
                        break;
                    case "NotationIndex":
                        unitTypeType.NotationIndex = childNode.ReadHexDecValue();
                        break;
                    case "Symbol":
                        unitTypeType.Symbol = childNode.ReadStringType();
                        break;
                }
            }
        }


        /// <summary>
        /// Shared by every VendorSpecific child in the file. Its whole content is kept as one
        /// string from ReadStringType, and no child elements are walked.
        /// </summary>
        private static void ReadVendorSpecificType(XmlNode node, VendorSpecificType vendorSpecificType)
        {
            vendorSpecificType.VendorSpecific = node.ReadStringType();
        }


        /// <summary>
        /// Used by both top-level readers. FileVersion is an integer attribute, and UniqueName is
        /// text. Name, Comment, URL and DescriptionURL keep the first text unless a later one is in
        /// PreferedLanguage, while Id goes through ReadHexDecValue.
        /// </summary>
        private static void ReadVendorType(XmlNode node, VendorType vendorType)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "FileVersion":
                            vendorType.FileVersion = attribute.ReadInt();
                            break;
                        case "UniqueName":
                            vendorType.UniqueName = attribute.ReadStringType();
                            break;
                    }
                }
            }

            // Elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(vendorType.Comment) && languageId != PreferedLanguage)
                                break;
                            vendorType.Comment = result;
                        }
                        break;
                    case "DescriptionURL":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            // Each localized field is judged against its own stored value, so a
                            // preferred URL does not change which Name is kept.
                            if (!string.IsNullOrEmpty(vendorType.DescriptionURL) && languageId != PreferedLanguage)
                                break;
                            vendorType.DescriptionURL = result;
                        }
                        break;
                    case "Id":
                        vendorType.Id = childNode.ReadHexDecValue();
                        break;
                    case "Image16x14":
                        vendorType.Image16x14 = childNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        vendorType.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                    case "ImageFile16x14":
                        vendorType.ImageFile16x14 = childNode.ReadStringType();
                        break;
                    case "Name":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(vendorType.Name) && languageId != PreferedLanguage)
                                break;
                            vendorType.Name = result;
                        }
                        break;
                    case "URL":
                        {
                            var result = childNode.ReadNameType(out var languageId);
                            if (!string.IsNullOrEmpty(vendorType.URL) && languageId != PreferedLanguage)
                                break;
                            vendorType.URL = result;
                        }
                        break;
                    case "VendorSpecific":
                        var deviceTypeSopecific = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, deviceTypeSopecific);
                        vendorType.VendorSpecific = deviceTypeSopecific;
                        break;
                }
            }
        }


        /// <summary>
        /// VoE content is kept as a single string, like FoE.
        /// </summary>
        private static void ReadVoE(XmlNode node, VoE voE)
        {
            voE.VoEData = node.ReadStringType();
        }


        /// <summary>
        /// Used for the Xml child of data types, objects and subitems. The content is stored as one
        /// string, not parsed further.
        /// </summary>
        private static void ReadXmlType(XmlNode node, XmlType xmlType)
        {
            xmlType.Xml = node.ReadStringType();
        }


        #endregion Private Methods

        /// <summary>
        /// Raised only by OnNotifyPropertyChanged, and in this class that happens only when
        /// EtherCATInfomation is set to a different value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so that derived classes can add to or replace how notification happens.
        /// CallerMemberName fills propertyName with the calling member's name when no argument is
        /// passed.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the event to a local means that a handler removed on another thread between
            // the check and the call cannot cause a NullReferenceException. ?. skips the call when
            // no handler is attached.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
