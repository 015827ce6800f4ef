/*
 * Builds an in-memory model of an EtherCAT slave description from an XML stream. The constructor
 * loads the whole stream into an XmlDocument, finds the EtherCATInfo or EtherCATModule root, and
 * passes it into a tree of static Read methods. Most readers take an XML node and an empty model
 * object made by their caller, fill it from attributes and child elements matched by exact name,
 * ignore any name they do not list, and return; the caller then stores the object or appends it to
 * an ObservableCollection created on first use. Localised texts are picked by comparing each
 * text's language id with PreferedLanguage, and every device and module also keeps its full XML as
 * indented text. The instance holds only the EtherCATInfo model and the PropertyChanged event, and
 * the event fires only when the whole model is replaced.
 */
using ESIParser.Extensions;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Collections.ObjectModel;

namespace ESIParser
{
    // Read Ethercat Slave XML
    public class EthercatSlaveInformation : INotifyPropertyChanged
    {
        // Language Code Id
        private const UInt32 English_Australia = 0xC09;
        /// <summary>
        /// Windows locale identifiers: the low bits give the primary language and the bits above
        /// give the sublanguage, so 0x409 is English (United States) and 0x809 is English (United
        /// Kingdom). They are compared against the language id returned by ReadNameType.
        /// </summary>
        private const UInt32 English_United_States = 0x409;
        private const UInt32 English_United_Kingdom = 0x809;
        private const UInt32 German_Germany = 0x407;
        private const UInt32 German_Switzerland = 0x807;
        private const UInt32 French_France = 0x40C;
        private const UInt32 French_Canada = 0xC0C;
        private const UInt32 Chinese_Hong_Kong_SAR = 0xC04;
        private const UInt32 Chinese_PRC = 0x804;
        private const UInt32 Chinese_Singapore = 0x1004;
        private const UInt32 Chinese_Taiwan = 0x404;
        private const UInt32 Japanese = 0x411;
        private const UInt32 Dutch_Netherlands = 0x413;
        private const UInt32 Italian_Italy = 0x410;
        private const UInt32 Catalan = 0x403;
        private const UInt32 Norwegian_Bokmal = 0x414;
        private const UInt32 Norwegian_Nynorsk = 0x814;
        private const UInt32 Portuguese_Portugal = 0x816;
        private const UInt32 Swedish = 0x41D;
        private const UInt32 Spanish_Traditional_Sort = 0x40A;
        private const UInt32 Russian = 0x419;

        // Language to be read 
        private const UInt32 PreferedLanguage = English_United_States;

        /// <summary>
        /// Gives access to the model the constructor fills. The constructor passes the getter's
        /// result to the readers, so they write into the same object that _etherCATInfo already
        /// holds. A caller reading this property after construction gets that filled object until
        /// someone assigns a new one.
        /// </summary>
        public EtherCATInfo EtherCATInfomation
        {
            get
            {
                return _etherCATInfo;
            }
            set
            {
                // Only replacing the whole EtherCATInfo notifies bound views. Changes inside the
                // current object do not raise this event.
                _etherCATInfo = value;
                // CallerMemberName supplies "EtherCATInfomation" as the name, spelled exactly as
                // the property. Bindings must use that same spelling.
                OnNotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Created by the field initialiser, which runs before the constructor body, so the readers
        /// can write into it directly. They do so without the setter, so loading raises no
        /// PropertyChanged.
        /// </summary>
        EtherCATInfo _etherCATInfo = new EtherCATInfo();

        // Constructor
        public EthercatSlaveInformation(Stream stream)
        {
            // Fills EtherCATInfomation in place from the stream. The stream is read from its
            // current position and is neither rewound nor closed here; the caller owns it.
            // Malformed XML makes Load throw XmlException before any field is set.
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, the document does not fetch external DTDs, entities or other
            // resources the file names, so loading depends only on the bytes of the stream.
            xmldoc.XmlResolver = null;
            // The full document is built in memory before any reader runs, so readers can walk the
            // same children more than once, as ReadKSDeviceType and ReadKSPdoType do, and
            // FormatXML can take OuterXml from any element. PreserveWhitespace stays at its
            // default of false, so whitespace between elements is not loaded as nodes and does not
            // show up in the ChildNodes loops.
            xmldoc.Load(stream);

            // Records whether a recognised root was read. It decides, after the loop, between
            // returning normally and the exception below.
            bool found = false;

            // Document-level children also include the XML declaration, comments and processing
            // instructions. Their names match no case, so they are skipped.
            foreach (XmlNode xmlNode in xmldoc.ChildNodes)
            {
                // Only this top-level name is lowered, with the invariant culture, so
                // EtherCATInfo, ETHERCATINFO and ethercatinfo all reach the same case, whatever
                // culture the thread runs under. Every name below the root is compared exactly,
                // including case.
                switch (xmlNode.Name.ToLower(CultureInfo.InvariantCulture))
                {
                    case ("ethercatinfo"):
                        // A second EtherCATInfo node at document level stops construction with
                        // this exception instead of being read over the first one.
                        if (found)
                        {
                            throw new Exception("Ethercat information already provided.");
                        }
                        else
                        {
                            // Fills the existing EtherCATInfo object with Version, Vendor,
                            // InfoReference and Descriptions.
                            ReadEtherCATInfo(xmlNode, EtherCATInfomation);
                            // Set only after ReadEtherCATInfo returns, so an exception from any
                            // reader leaves found false, but the exception already ends
                            // construction before the check below.
                            found = true;
                        }
                        break;

                    case ("ethercatmodule"):
                        // An EtherCATModule root holds only vendor and module data. It fills the
                        // same EtherCATInfo, creating Descriptions and Modules as needed.
                        ReadEtherCATModule(xmlNode, EtherCATInfomation);
                        found = true;
                        break;
                }
            }

            // Reached when the document root is neither EtherCATInfo nor EtherCATModule in any
            // letter case. The model is then never filled, and construction fails with this
            // message.
            if (!found)
            {
                throw new Exception("No ethercat information provided.");
            }
        }

        /// <summary>
        /// Fills one AccessType from an Access element. ReadObjectTypeFlags and
        /// ReadSubItemTypeFlags each create the object and store it as their Access, so a change to
        /// the attributes handled here affects object flags and sub-item flags alike.
        /// </summary>
        private static void ReadAccessType(XmlNode node, AccessType accessType)
        {
            // The element's own text is the access value; read and write restrictions come from
            // attributes on the same element.
            accessType.Access = node.ReadStringType();
            // XmlNode.Attributes is null for any node that is not an element, so this check lets
            // the loop run only for element nodes. An element without attributes yields an empty
            // collection and the loop does nothing. The same guard appears before every attribute
            // loop in this class.
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    // Attribute names are matched exactly, including case. Unlisted attributes are
                    // ignored, and a missing one leaves the property at the value the new object
                    // starts with.
                    switch (attribute.Name)
                    {
                        case "ReadRestrictions":
                            // Restrictions go through ReadNMTokenType, the reader this class uses
                            // for token-valued fields such as transitions, categories and mapping
                            // flags, rather than through ReadStringType.
                            accessType.ReadRestrictions = attribute.ReadNMTokenType();
                            break;
                        case "WriteRestrictions":
                            accessType.WriteRestrictions = attribute.ReadNMTokenType();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the AoE element of a device mailbox: three boolean attributes, then each InitCmd
        /// child. ReadDeviceTypeMailbox creates the AoE object and stores it after this returns, so
        /// a repeated AoE element produces a separate object and the later one replaces the
        /// earlier.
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

            // childNode.Name is the qualified name, so an element written with a namespace prefix
            // matches no case. Text, comment and whitespace nodes report names such as #text and
            // are skipped.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "InitCmd":
                        // Each InitCmd gets its own new AoEInitCmd, filled completely before it is
                        // added, so a handler on the collection's change event never sees a
                        // half-read command.
                        AoEInitCmd aoEInitCmd = new AoEInitCmd();
                        ReadAoEInitCmd(childNode, aoEInitCmd);
                        // Collections are created only when the first matching child appears. A
                        // property therefore stays null, not empty, when the file has no such
                        // element, and code reading the model must check for null. Items keep
                        // document order.
                        if (aoE.InitCmd == null) { aoE.InitCmd = new System.Collections.ObjectModel.ObservableCollection<AoEInitCmd>(); };
                        aoE.InitCmd.Add(aoEInitCmd);
                        break;
                }
            }
        }

        /// <summary>
        /// Takes Comment as plain text, Data through ReadHexBinary and Transition as a token.
        /// Attributes of the InitCmd element are not read. Each case assigns rather than appends,
        /// so with two Comment children the second one's text stays.
        /// </summary>
        private static void ReadAoEInitCmd(XmlNode node, AoEInitCmd aoEInitCmd)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        aoEInitCmd.Comment = childNode.ReadStringType();
                        break;
                    case "Data":
                        aoEInitCmd.Data = childNode.ReadHexBinary();
                        break;
                    case "Transition":
                        aoEInitCmd.Transition = childNode.ReadNMTokenType();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the ArrayInfo of a data type: the element count and the lower bound, both through
        /// ReadInt. For ArrayInfo with Elements 8 and LBound 1 the object ends with 8 and 1. A
        /// missing child leaves that property at the value the new object started with.
        /// ReadDataTypeType keeps only the last ArrayInfo.
        /// </summary>
        private static void ReadArrayInfoType(XmlNode node, ArrayInfoType arrayInfoType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Elements":
                        arrayInfoType.Elements = childNode.ReadInt();
                        break;
                    case "LBound":
                        arrayInfoType.LBound = childNode.ReadInt();
                        break;
                }
            }
        }

        /// <summary>
        /// Fills one CauseRemedy of a diagnostic message: Idx from an attribute, and Cause and
        /// Remedy from language-tagged children. ReadDiagMessage creates one object per CauseRemedy
        /// element, so the language choice of each starts from empty and one element's texts never
        /// leak into the next.
        /// </summary>
        private static void ReadCauseRemedy(XmlNode node, CauseRemedy causeRemedy)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Idx":
                            // Idx is kept as the attribute's text; it is not converted to a number
                            // here.
                            causeRemedy.Idx = attribute.ReadStringType();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Cause":
                        UInt32 langId;
                        string cause = childNode.ReadNameType(out langId);
                        // Language selection: the first Cause read is kept whatever its language,
                        // and a later one replaces it only if its language id equals
                        // PreferedLanguage. German then US English gives the English text; US
                        // English then German keeps the English. An empty text counts as unset, so
                        // whatever comes next replaces it. A second text in the preferred language
                        // also replaces the first. Every text read with ReadNameType in this
                        // reader uses the same rule.
                        if (string.IsNullOrEmpty(causeRemedy.Cause) || langId == PreferedLanguage)
                        {
                            causeRemedy.Cause = cause;
                        }
                        break;
                    case "Remedy":
                        UInt32 langIdRemedy;
                        string remdy = childNode.ReadNameType(out langIdRemedy);
                        // Remedy uses the same language rule as Cause but is tracked separately,
                        // so Cause and Remedy may end up in different languages when the file
                        // lacks the preferred one for one of them.
                        if (string.IsNullOrEmpty(causeRemedy.Remedy) || langIdRemedy == PreferedLanguage)
                        {
                            causeRemedy.Remedy = remdy;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one ChannelInfo inside a device profile: OverwrittenByModule from an attribute,
        /// ProfileNo and AddInfo as integers, and DisplayName by language.
        /// ReadProfileTypeChannelInfo reads the same names for module profiles but takes
        /// DisplayName as plain text, so the two can pick different texts from the same markup.
        /// </summary>
        private static void ReadChannelInfo(XmlNode node, ChannelInfo channelInfo)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "OverwrittenByModule":
                            channelInfo.OverwrittenByModule = attribute.ReadBooleanType();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "ProfileNo":
                        // ProfileNo and AddInfo are single integers; a repeated child overwrites
                        // the earlier value.
                        channelInfo.ProfileNo = childNode.ReadInt();
                        break;

                    case "AddInfo":
                        channelInfo.AddInfo = childNode.ReadInt();
                        break;

                    case "DisplayName":
                        UInt32 langId;
                        string displayName = childNode.ReadNameType(out langId);

                        // DisplayName follows the language rule here.
                        if (string.IsNullOrEmpty(channelInfo.DisplayName) || langId == PreferedLanguage)
                        {
                            channelInfo.DisplayName = displayName;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the CoE element of a device mailbox. Nine attributes map one to one to properties:
        /// DS402Channels as an integer, EdsFile as a string and the other seven as booleans.
        /// ReadModuleMailboxCoE reads a module's CoE with its own list, which adds ModuleOD and has
        /// neither DiagHistory nor DS402Channels.
        /// </summary>
        private static void ReadCoE(XmlNode node, CoE coE)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "CompleteAccess":
                            coE.CompleteAccess = attribute.ReadBooleanType();
                            break;
                        case "DiagHistory":
                            coE.DiagHistory = attribute.ReadBooleanType();
                            break;
                        case "DS402Channels":
                            // DS402Channels is the one numeric attribute here and goes through
                            // ReadInt.
                            coE.DS402Channels = attribute.ReadInt();
                            break;
                        case "EdsFile":
                            coE.EdsFile = attribute.ReadStringType();
                            break;
                        case "PdoAssign":
                            coE.PdoAssign = attribute.ReadBooleanType();
                            break;
                        case "PdoConfig":
                            coE.PdoConfig = attribute.ReadBooleanType();
                            break;
                        case "PdoUpload":
                            coE.PdoUpload = attribute.ReadBooleanType();
                            break;
                        case "SdoInfo":
                            coE.SdoInfo = attribute.ReadBooleanType();
                            break;
                        case "SegmentedSdo":
                            coE.SegmentedSdo = attribute.ReadBooleanType();
                            break;
                    }
                }
            }

            foreach(XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    case "InitCmd":
                        // Device InitCmd elements are read as KSCoEInitCommand by ReadCoEInitCmd,
                        // a different reader and type from the module InitCmd path in
                        // ReadModuleMailboxCoEInitCmd.
                        KSCoEInitCommand coEInitCmd = new KSCoEInitCommand();
                        ReadCoEInitCmd(childNode, coEInitCmd);
                        // Device CoE InitCmd and Object entries each go into their own lazily
                        // created collection, in document order.
                        if (coE.InitCmd == null) { coE.InitCmd = new System.Collections.ObjectModel.ObservableCollection<KSCoEInitCommand>(); };
                        coE.InitCmd.Add(coEInitCmd);
                        break;
                    
                    case "Object":
                        CoEObject coEObject = new CoEObject();
                        ReadCoEObject(childNode, coEObject);
                        if (coE.Object == null) { coE.Object = new System.Collections.ObjectModel.ObservableCollection<CoEObject>(); };
                        coE.Object.Add(coEObject);
                        break;                    
                }
            }
        }

        /// <summary>
        /// Reads one device CoE InitCmd: three boolean attributes, then six kinds of child. Index
        /// and SubIndex go through ReadHexDecValue while AccessMode uses ReadInt, and Data becomes
        /// a CoEInitCmdData object that keeps the payload and the AdaptAutomatically flag together.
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
                        // AccessMode is stored as an integer from ReadInt.
                        coEInitCmd.AccessMode = childNode.ReadInt();
                        break;
                    case "Data":
                        // Data here is an object rather than raw bytes, unlike the AoE, EoE and
                        // SoE commands, whose Data is stored straight from ReadHexBinary. A
                        // repeated Data child replaces the earlier object.
                        CoEInitCmdData coEInitCmdData = new CoEInitCmdData();
                        ReadCoEInitCmdData(childNode, coEInitCmdData);
                        coEInitCmd.Data = coEInitCmdData;
                        break;
                    case "Index":
                        // Index and SubIndex share ReadHexDecValue, so they accept their text the
                        // same way as the module InitCmd SubIndex and the PDO indexes.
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

        private static void ReadCoEInitCmdData(XmlNode node, CoEInitCmdData coEInitCmdData )
        {
            // The payload comes from the element text and AdaptAutomatically from an attribute.
            // This method is used for both device CoE InitCmd Data and module CoE InitCmd Data.
            coEInitCmdData.Data = node.ReadHexBinary();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "AdaptAutomatically":
                            coEInitCmdData.AdaptAutomatically = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one Object child of a device CoE element. Index and SubIndex go through ReadInt
        /// here, whereas the InitCmd beside it reads its Index and SubIndex through
        /// ReadHexDecValue, so the two kinds of element pass their text to different readers.
        /// </summary>
        private static void ReadCoEObject(XmlNode node, CoEObject coEObject)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        coEObject.Comment = childNode.ReadStringType();
                        break;

                    case "Data":
                        coEObject.Data = childNode.ReadHexBinary();
                        break;
                    case "Index":
                        // ReadInt, not ReadHexDecValue, is used for this Index and the SubIndex
                        // below.
                        coEObject.Index = childNode.ReadInt();
                        break;
                    case "SubIndex":
                        coEObject.SubIndex = childNode.ReadInt();
                        break;                    
                }
            }
        }

        /// <summary>
        /// Called by ReadOpMode for CycleTimeSync1. It has the same shape as
        /// ReadOpModeCycleTimeSync0 and ReadOpModeSmCycleTime: the element text is the time and
        /// Factor is the only attribute looked at, so any other attribute on the element is
        /// ignored.
        /// </summary>
        private static void ReadCycleTimeSync1Class(XmlNode node, CycleTimeSync1Class cycleTimeSync1Class)
        {
            // The element text is the cycle time. Factor is an optional attribute and keeps its
            // initial value when absent.
            cycleTimeSync1Class.CycleTimeSync1 = node.ReadInt();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Factor":
                            cycleTimeSync1Class.Factor = attribute.ReadInt();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one DataType of a dictionary. ArrayInfo, EnumInfo, SubItem, Properties and Xml
        /// each go through their own reader; BaseType, Name, BitSize and Index come straight from
        /// the child's text. ReadDictionaryTypeDataTypes creates the object and appends it after
        /// this returns.
        /// </summary>
        private static void ReadDataTypeType(XmlNode node, DataTypeType dataTypeType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "ArrayInfo":
                        ArrayInfoType aI = new ArrayInfoType();
                        ReadArrayInfoType(childNode, aI);
                        dataTypeType.ArrayInfo = aI;
                        break;

                    case "BaseType":
                        // BaseType is kept as a plain string; it is not resolved to another
                        // DataTypeType here, so a consumer has to look it up by name.
                        dataTypeType.BaseType = childNode.ReadStringType();
                        break;

                    case "BitSize":
                        dataTypeType.BitSize = childNode.ReadInt();
                        break;

                    case "Comment":
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);

                        // Comment follows the language rule; Name below is plain text.
                        if (string.IsNullOrEmpty(dataTypeType.Comment) || langIdComment == PreferedLanguage)
                        {
                            dataTypeType.Comment = comment;
                        }
                        break;

                    case "EnumInfo":
                        EnumInfoType eI = new EnumInfoType();
                        ReadEnumInfoType(childNode, eI);
                        // EnumInfo and SubItem collect every element. ArrayInfo, Properties and
                        // Xml are single, and a repeat replaces them.
                        if (dataTypeType.EnumInfo == null) { dataTypeType.EnumInfo = new System.Collections.ObjectModel.ObservableCollection<EnumInfoType>(); };
                        dataTypeType.EnumInfo.Add(eI);
                        break;

                    case "Index":
                        // Index goes through ReadHexDecValue, while BitSize above uses ReadInt.
                        dataTypeType.Index = childNode.ReadHexDecValue();
                        break;

                    case "Name":
                        dataTypeType.Name = childNode.ReadStringType();
                        break;

                    case "Properties":
                        // Properties is a single object holding its own collection, so a second
                        // Properties element replaces all items of the first rather than adding to
                        // them.
                        Properties prop = new Properties();
                        ReadProperties(childNode, prop);
                        dataTypeType.Properties = prop;
                        break;

                    case "SubItem":
                        SubItemType subItem = new SubItemType();
                        ReadSubItemType(childNode, subItem);
                        if (dataTypeType.SubItem == null) { dataTypeType.SubItem = new System.Collections.ObjectModel.ObservableCollection<SubItemType>(); };
                        dataTypeType.SubItem.Add(subItem);
                        break;

                    // The Xml child is kept as text by ReadXmlType and not parsed into the model.
                    case "Xml":
                        XmlType xmlType = new XmlType();
                        ReadXmlType(childNode, xmlType);
                        dataTypeType.Xml = xmlType;
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the Description that ReadEtherCATInfo creates for each Descriptions element. Only
        /// Devices, Groups and Modules are recognised, and each goes to its own reader:
        /// ReadDevices, ReadGroups and ReadModules.
        /// </summary>
        private static void ReadDescription(XmlNode node, Description description)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Devices":
                        // Devices, Groups and Modules are single values. Each element read builds
                        // a new object and replaces the one before, so with two Devices elements
                        // only the devices of the second remain.
                        Devices devices = new Devices();
                        ReadDevices(childNode, devices);
                        description.Devices = devices;
                        break;

                    // Groups are read into a separate object tree. Nothing here ties a device to
                    // its group, since devices keep only a GroupType string.
                    case "Groups":
                        Groups groups = new Groups();
                        ReadGroups(childNode, groups);
                        description.Groups = groups;
                        break;

                    // A new Modules object is created per element here, unlike ReadEtherCATModule,
                    // which reads into an existing one.
                    case "Modules":
                        Modules modules = new Modules();
                        ReadModules(childNode, modules);
                        description.Modules = modules;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one DeviceFeature of a device's Info. Name, Description and Value are plain
        /// strings where the last one read stays, and Register is a single object filled by
        /// ReadDeviceFeatureRegister.
        /// </summary>
        private static void ReadDeviceFeature(XmlNode node, DeviceFeature deviceFeature)
        {
            foreach(XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    case "Name":
                        deviceFeature.Name = childNode.ReadStringType();
                        break;

                    case "Description":
                        deviceFeature.Description = childNode.ReadStringType();
                        break;

                    case "Value":
                        deviceFeature.Value = childNode.ReadStringType();
                        break;

                    case "Register":
                        DeviceFeatureRegister deviceFeatureRegister = new DeviceFeatureRegister();
                        ReadDeviceFeatureRegister(childNode, deviceFeatureRegister);
                        // A second Register child replaces the first, so a feature carries at most
                        // one register description.
                        deviceFeature.Register = deviceFeatureRegister;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a feature register: StartAddress and Length through ReadInt, BitMask through
        /// ReadHexDecValue. A missing child leaves that property at the value the new object
        /// started with.
        /// </summary>
        private static void ReadDeviceFeatureRegister(XmlNode node, DeviceFeatureRegister deviceFeatureRegister)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "StartAddress":
                        deviceFeatureRegister.StartAddress = childNode.ReadInt();
                        break;

                    case "Length":
                        deviceFeatureRegister.Length = childNode.ReadInt();
                        break;

                    case "BitMask":
                        // BitMask goes through ReadHexDecValue while the two neighbouring values
                        // use ReadInt.
                        deviceFeatureRegister.BitMask = childNode.ReadHexDecValue();
                        break;
                }
            }
        }

        /// <summary>
        /// Walks the Devices element and appends one KSDeviceType per Device child; other children
        /// are ignored. When Devices has no Device child, devices.Device stays null and
        /// ReadDescription still stores the empty Devices object.
        /// </summary>
        private static void ReadDevices(XmlNode node, Devices devices)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Device":
                        // Every device is read as KSDeviceType so both the shared and the extra
                        // device fields are filled. Devices keep document order.
                        KSDeviceType kSDeviceType = new KSDeviceType();
                        ReadKSDeviceType(childNode, kSDeviceType);
                        if (devices.Device == null) { devices.Device = new System.Collections.ObjectModel.ObservableCollection<KSDeviceType>(); };
                        devices.Device.Add(kSDeviceType);
                        break;
                }
            }
        }

        // Format XML
        private static string FormatXML(string xml)
        {
            // Parses the markup again into LINQ to XML only to write it back indented; the DOM
            // node it came from is not changed. XElement.Parse throws XmlException if the text is
            // not well-formed.
            StringBuilder sb = new StringBuilder();

            // LINQ to XML is used only for formatting. XElement.Parse without load options drops
            // insignificant whitespace, so the indentation of the source text does not mix with
            // the new indentation written below.
            var xElement = XElement.Parse(xml);

            // " ".PadRight(3) yields three spaces, so each nesting level indents by three. The XML
            // declaration is omitted because the result is a fragment stored on a device or
            // module. For example, <Device><Name>X</Name></Device> becomes three lines, with
            // <Name>X</Name> indented by three spaces.
            var xws = new XmlWriterSettings
            {
                IndentChars = " ".PadRight(3),
                Indent = true,
                ConformanceLevel = ConformanceLevel.Auto,
                OmitXmlDeclaration = true,
                Encoding = Encoding.UTF8
            };

            // Disposing the writer at the end of the using block flushes it. The StringBuilder is
            // read only after that, because output still buffered in the writer would otherwise be
            // missing.
            using (var w = XmlWriter.Create(sb, xws))
                xElement.Save(w);

            // The writer was given a StringBuilder, which holds characters rather than bytes, so
            // the Encoding setting leaves the returned string unchanged. Line breaks follow
            // XmlWriterSettings.NewLineChars, left at its default.
            return sb.ToString();
        }

        /// <summary>
        /// Entry point for one Device element, called by ReadDevices. The result is a KSDeviceType
        /// whose inherited fields and XmlData come from ReadDeviceType and whose own fields come
        /// from the second pass below, including the two named entries picked out of the Entry
        /// children.
        /// </summary>
        private static void ReadKSDeviceType(XmlNode node, KSDeviceType deviceType)
        {
            // ReadDeviceType fills the shared fields and XmlData first. The loop below then walks
            // the same children again for the fields only KSDeviceType has. No element name is in
            // both switches now; if one were added to both, it would be read twice and this loop's
            // value would be assigned last.
            ReadDeviceType(node, deviceType);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DisplayName":
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);

                        // Device DisplayName uses the language rule, unlike the module
                        // DisplayName, which is read as plain text.
                        if (string.IsNullOrEmpty(deviceType.DisplayName) || langIdComment == PreferedLanguage)
                        {
                            deviceType.DisplayName = comment;
                        }
                        break;

                    // MinimumCycleTime, CycleTimeInterval, MotionProtocol, PotOffset, NotOffset,
                    // DefaultResolution and DefaultPitch all go through ReadInt; OtReverse alone
                    // is a boolean. Each is single-valued, so a repeated element overwrites the
                    // earlier value.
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

                    // A PdoConfiguration child becomes one KSPdoConfiguration; a second one
                    // replaces the first instead of merging its entries.
                    case "PdoConfiguration":
                        KSPdoConfiguration pdoConfiguration = new KSPdoConfiguration();
                        ReadKSPdoConfiguration(childNode, pdoConfiguration);
                        deviceType.PdoConfiguration = pdoConfiguration;
                        break;

                    case "Entry":
                        
                        // Every Entry child is parsed, but only one whose Name is Resolution or
                        // MaxPdoObjects, in any letter case, is kept; all others are dropped after
                        // reading. A second entry with the same name replaces the first. An entry
                        // without a Name never matches, because string.Compare never reports null
                        // as equal to a non-null string.
                        PdoTypeEntry entry = new PdoTypeEntry();
                        // Example: Entry children named resolution, Other and MaxPdoObjects give
                        // Resolution from the first and MaxPdoObjects from the third, and Other is
                        // read and then dropped. The comparison follows the current culture's
                        // casing rules.
                        ReadPdoTypeEntry(childNode, entry);

                        // Resolution
                        if (string.Compare(entry.Name, "Resolution", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                           deviceType.Resolution = entry;
                        }

                        // MaximumPdoObjects
                        if (string.Compare(entry.Name, "MaxPdoObjects", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            deviceType.MaxPdoObjects = entry;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the PdoConfiguration of a device. RxPdoIndex and TxPdoIndex come from attributes
        /// through ReadHexDecValue, and each Entry child is read by ReadPdoTypeEntry, the same
        /// reader that fills PDO entries, so configuration entries carry the same fields as PDO
        /// entries.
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
                            // The two index attributes are independent; either may be absent and
                            // then keeps the value the new object started with.
                            pdoAssignment.RxPdoIndex = attribute.ReadHexDecValue();
                            break;

                        case "TxPdoIndex":
                            pdoAssignment.TxPdoIndex = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }

            // Every Entry child is kept in PdoEntry, in document order. The RxPdoIndex and
            // TxPdoIndex attributes above are read separately.
            foreach(XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    case "Entry":
                        PdoTypeEntry entry = new PdoTypeEntry();
                        ReadPdoTypeEntry(childNode, entry);
                        if (pdoAssignment.PdoEntry == null) { pdoAssignment.PdoEntry = new System.Collections.ObjectModel.ObservableCollection<PdoTypeEntry>(); }
                        pdoAssignment.PdoEntry.Add(entry);
                        break;
                }
            }
        }
         
        /// <summary>
        /// Reads attributes only: Offset and BitLen through ReadInt and Name as a string; child
        /// elements are not read. ReadKSPdoType calls it for each Entry child, so an Entry with
        /// attributes Offset 0, BitLen 16 and Name X yields 0, 16 and X, while an Entry that
        /// carries its data only in child elements leaves all three at their starting values.
        /// </summary>
        private static void ReadKSPdoAssignmentEntry(XmlNode node, KSPdoAssignmentEntry pdoAssignmentEntry)
        {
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
        /// Reads every field DeviceType shares, first from attributes and then from children.
        /// ReadKSDeviceType calls it first for each Device. Fmmu, Sm, Su, RxPdo, TxPdo and Profile
        /// collect every element in document order; the other children fill single properties where
        /// the last element of a name stays.
        /// </summary>
        private static void ReadDeviceType(XmlNode node, DeviceType deviceType)
        {
            // The whole Device element is kept as indented text before any field is parsed, so
            // everything this reader skips is still available to the consumer. FormatXML parses
            // OuterXml again, so each device subtree is parsed twice.
            deviceType.XmlData = FormatXML(node.OuterXml);

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Crc32":
                            // Crc32 goes through ReadHexDecValue; no checksum is computed or
                            // compared here.
                            deviceType.Crc32 = attribute.ReadHexDecValue();
                            break;

                        case "Invisible":
                            deviceType.Invisible = attribute.ReadBooleanType();
                            break;

                        case "Physics":
                            PhysicsTypeClass physicsTypeClass = new PhysicsTypeClass();
                            // The attribute node itself is handed to ReadPhysicsTypeClass, which
                            // XmlAttribute allows because it derives from XmlNode.
                            ReadPhysicsTypeClass(attribute, physicsTypeClass);
                            deviceType.Physics = physicsTypeClass;
                            break;
                    }
                }
            }

            // Child elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // AlternativeType is single-valued, so with two AlternativeType elements only
                    // the second stays.
                    case "AlternativeType":
                        DeviceTypeAlternativeType deviceTypeAlternativeType = new DeviceTypeAlternativeType();
                        ReadDeviceTypeAlternativeType(childNode, deviceTypeAlternativeType);
                        deviceType.AlternativeType = deviceTypeAlternativeType;
                        break;

                    case "Comment":
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);

                        // Comment, Name and URL each apply the language rule on their own. They
                        // may end in different languages when the file lacks the preferred one for
                        // some of them.
                        if (string.IsNullOrEmpty(deviceType.Comment) || langIdComment == PreferedLanguage)
                        {
                            deviceType.Comment = comment;
                        }
                        break;

                    // Example: Name elements in German, French and US English give the English
                    // name. The German one is stored first, the French one is skipped because the
                    // property is no longer empty and its id differs, and the English one replaces
                    // the German.
                    case "Name":
                        UInt32 langIdName;
                        string name = childNode.ReadNameType(out langIdName);

                        if (string.IsNullOrEmpty(deviceType.Name) || langIdName == PreferedLanguage)
                        {
                            deviceType.Name = name;
                        }
                        break;

                    // GroupType is kept as the group's type text; this reader does not link it to
                    // any of the Group objects ReadGroups builds.
                    case "GroupType":
                        deviceType.GroupType = childNode.ReadStringType();
                        break;
                    case "HideType":
                        DeviceTypeHideType deviceTypeHideType = new DeviceTypeHideType();
                        ReadDeviceTypeHideType(childNode, deviceTypeHideType);
                        deviceType.HideType = deviceTypeHideType;
                        break;

                    case "URL":
                        UInt32 langIdURL;
                        string url = childNode.ReadNameType(out langIdURL);

                        if (string.IsNullOrEmpty(deviceType.URL) || langIdURL == PreferedLanguage)
                        {
                            deviceType.URL = url;
                        }
                        break;

                    // Info fans out to ReadInfoType; a second Info element replaces all of the
                    // first one's ports, execution units and other parts.
                    case "Info":
                        InfoType infoType = new InfoType();
                        ReadInfoType(childNode, infoType);
                        deviceType.Info = infoType;
                        break;

                    case "Type":
                        DeviceTypeType deviceTypeType = new DeviceTypeType();
                        ReadDeviceTypeType(childNode, deviceTypeType);
                        deviceType.Type = deviceTypeType;
                        break;

                    // Mailbox holds the per-protocol objects. A repeated Mailbox element replaces
                    // them all, not only the protocols it repeats.
                    case "Mailbox":
                        DeviceTypeMailbox deviceTypeMailbox = new DeviceTypeMailbox();
                        ReadDeviceTypeMailbox(childNode, deviceTypeMailbox);
                        deviceType.Mailbox = deviceTypeMailbox;
                        break;

                    case "Dc":
                        DeviceTypeDc deviceTypeDc = new DeviceTypeDc();
                        ReadDeviceTypeDc(childNode, deviceTypeDc);
                        deviceType.Dc = deviceTypeDc;
                        break;

                    case "Eeprom":
                        EepromType eeprom = new EepromType();
                        ReadEepromType(childNode, eeprom);
                        deviceType.Eeprom = eeprom;
                        break;

                    // Example: three Fmmu elements give Fmmu items 0, 1 and 2 in the order of the
                    // file, so a consumer can use the position in the collection to tell them
                    // apart.
                    case "Fmmu":
                        DeviceTypeFmmu fmmu = new DeviceTypeFmmu();
                        ReadDeviceTypeFmmu(childNode, fmmu);
                        if (deviceType.Fmmu == null)
                        {
                            deviceType.Fmmu = new ObservableCollection<DeviceTypeFmmu>();
                        }
                        deviceType.Fmmu.Add(fmmu);
                        break;

                    // Slots is a single object; a second Slots element discards every slot, group
                    // and selection of the first.
                    case "Slots":
                        DeviceTypeSlots deviceTypeSlots = new DeviceTypeSlots();
                        ReadDeviceTypeSlots(childNode, deviceTypeSlots);
                        deviceType.Slots = deviceTypeSlots;
                        break;

                    case "Sm":
                        DeviceTypeSm deviceTypeSm = new DeviceTypeSm();
                        ReadDeviceTypeSm(childNode, deviceTypeSm);
                        if (deviceType.Sm == null)
                        {
                            deviceType.Sm = new ObservableCollection<DeviceTypeSm>();
                        }
                        deviceType.Sm.Add(deviceTypeSm);
                        break;

                    // Su elements are collected in document order like Sm and Fmmu.
                    case "Su":
                        DeviceTypeSu deviceTypeSu = new DeviceTypeSu();
                        ReadDeviceTypeSu(childNode, deviceTypeSu);
                        if (deviceType.Su == null)
                        {
                            deviceType.Su = new ObservableCollection<DeviceTypeSu>();
                        }
                        deviceType.Su.Add(deviceTypeSu);
                        break;

                    // SubDevice is single-valued, so a device keeps at most one.
                    case "SubDevice":
                        DeviceTypeSubDevice deviceTypeSubDevice = new DeviceTypeSubDevice();
                        ReadDeviceTypeSubDevice(childNode, deviceTypeSubDevice);
                        deviceType.SubDevice = deviceTypeSubDevice;
                        break;

                    // The three image forms are kept side by side: Image16x14 and ImageFile16x14
                    // as strings and ImageData16x14 through ReadImageDataType. A device may end up
                    // with any mix of them, and none clears another.
                    case "Image16x14":
                        deviceType.Image16x14 = childNode.ReadStringType();
                        break;

                    case "ImageFile16x14":
                        deviceType.ImageFile16x14 = childNode.ReadStringType();
                        break;

                    case "ImageData16x14":
                        deviceType.ImageData16x14 = childNode.ReadImageDataType();
                        break;

                    // RxPdo and TxPdo go to separate collections but share ReadKSPdoType, so both
                    // directions carry the same fields, including AssignmentEntry.
                    case "RxPdo":
                        KSPdoType rxPdoType = new KSPdoType();
                        ReadKSPdoType(childNode, rxPdoType);
                        if (deviceType.RxPdo == null)
                        {
                            deviceType.RxPdo = new ObservableCollection<KSPdoType>();
                        }
                        deviceType.RxPdo.Add(rxPdoType);
                        break;

                    case "TxPdo":
                        KSPdoType txPdoType = new KSPdoType();
                        ReadKSPdoType(childNode, txPdoType);
                        if (deviceType.TxPdo == null)
                        {
                            deviceType.TxPdo = new ObservableCollection<KSPdoType>();
                        }
                        deviceType.TxPdo.Add(txPdoType);
                        break;

                    // Each Profile element becomes its own item, read by
                    // ReadDeviceTypeProfileType, not by the module profile reader.
                    case "Profile":
                        DeviceTypeProfileType profile = new DeviceTypeProfileType();
                        ReadDeviceTypeProfileType(childNode, profile);
                        if (deviceType.Profile == null)
                        {
                            deviceType.Profile = new ObservableCollection<DeviceTypeProfileType>();
                        }
                        deviceType.Profile.Add(profile);
                        break;

                    // ESC is single-valued; a repeated ESC replaces the earlier register values as
                    // a whole.
                    case "ESC":
                        DeviceTypeESC deviceTypeESC = new DeviceTypeESC();
                        ReadDeviceTypeESC(childNode, deviceTypeESC);
                        deviceType.ESC = deviceTypeESC;
                        break;

                    // The device-level VendorSpecific is kept as text only, like every
                    // VendorSpecific in this class.
                    case "VendorSpecific":
                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        deviceType.VendorSpecific = vendorSpecificType;
                        break;

                }
            }
        }

        /// <summary>
        /// The element text is the alternative type, and the ProductCode and RevisionNo attributes
        /// go through ReadHexDecValue. ReadDeviceTypeHideType has the same shape with one more
        /// attribute, ProductRevision, kept as a string.
        /// </summary>
        private static void ReadDeviceTypeAlternativeType(XmlNode node, DeviceTypeAlternativeType deviceTypeAlternativeType)
        {
            deviceTypeAlternativeType.AlternativeType = node.ReadStringType();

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
        /// Reads a device's Dc element: five boolean attributes, then every OpMode child through
        /// ReadOpMode. ReadDeviceType keeps one Dc per device, so a repeated Dc element discards
        /// the OpModes gathered from the earlier one.
        /// </summary>
        private static void ReadDeviceTypeDc(XmlNode node, DeviceTypeDc deviceTypeDc)
        {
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

            // Example: a Dc with two OpMode children yields an OpMode collection of two items, and
            // each item holds its own Sm list and timing objects.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    case "OpMode":
                        OpMode opMode = new OpMode();
                        ReadOpMode(childNode, opMode);
                        // Every OpMode is kept, in document order, in a lazily created collection.
                        if (deviceTypeDc.OpMode == null) { deviceTypeDc.OpMode = new System.Collections.ObjectModel.ObservableCollection<OpMode>(); };
                        deviceTypeDc.OpMode.Add(opMode);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the four Reg children named below through ReadHexDecValue, plus a VendorSpecific
        /// text. Any other child of ESC is not read into fields but stays in the device's XmlData.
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

                    // The ESC VendorSpecific is separate from the device-level one; both are kept.
                    case "VendorSpecific":
                        VendorSpecificType vendorSpecific = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecific);
                        deviceTypeESC.VendorSpecific = vendorSpecific;
                        break;
                }
            }
        }

        /// <summary>
        /// Called by ReadDeviceType once per Fmmu element; the new object is appended only after
        /// this returns.
        /// </summary>
        private static void ReadDeviceTypeFmmu(XmlNode node, DeviceTypeFmmu deviceTypeFmmu)
        {
            // The element text and the OpOnly, Sm and Su attributes are kept. Each Fmmu element
            // becomes one item in deviceType.Fmmu, in document order.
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
                            // Sm and Su are stored as the numbers ReadInt returns; they are not
                            // resolved to items of the device's Sm or Su collections here.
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
        /// Each HideType element is read into a new object with its text as Type and three
        /// attributes. ReadDeviceType stores only the last one read, so a device keeps one
        /// HideType.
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
                        case "RevisionNo":
                            deviceTypeHideType.RevisionNo = attribute.ReadHexDecValue();
                            break;
                        // ProductRevision is kept as text, while ProductCode and RevisionNo above
                        // go through ReadHexDecValue.
                        case "ProductRevision":
                            deviceTypeHideType.ProductRevision = attribute.ReadStringType();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// DataLinkLayer comes from an attribute; each protocol comes from its own child element.
        /// </summary>
        private static void ReadDeviceTypeMailbox(XmlNode node, DeviceTypeMailbox deviceTypeMailbox)
        {
            // Attributes
            if (node.Attributes != null)
            {
                // DataLinkLayer is the only attribute read from Mailbox.
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DataLinkLayer":
                            deviceTypeMailbox.DataLinkLayer = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
            

            // Child elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "AoE":
                        // Each protocol element here is single-valued. A repeated AoE, CoE, EoE,
                        // FoE, SoE, VoE or VendorSpecific replaces the earlier one.
                        AoE aoE = new AoE();
                        ReadAoE(childNode, aoE);
                        deviceTypeMailbox.AoE = aoE;
                        break;

                    // The device CoE keeps its InitCmd and Object children in collections inside
                    // this single object.
                    case "CoE":
                        CoE coE = new CoE();
                        ReadCoE(childNode, coE);
                        deviceTypeMailbox.CoE = coE;
                        break;

                    case "EoE":
                        EoE eoE = new EoE();
                        ReadEoE(childNode, eoE);
                        deviceTypeMailbox.EoE = eoE;
                        break;

                    // FoE and VoE below keep only text; see ReadFoE and ReadVoE.
                    case "FoE":
                        FoE foE = new FoE();
                        ReadFoE(childNode, foE);
                        deviceTypeMailbox.FoE = foE;
                        break;

                    case "SoE":
                        SoE soE = new SoE();
                        ReadSoE(childNode, soE);
                        deviceTypeMailbox.SoE = soE;
                        break;

                    case "VoE":
                        VoE voE = new VoE();
                        ReadVoE(childNode, voE);
                        deviceTypeMailbox.VoE = voE;
                        break;

                    case "VendorSpecific":
                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        deviceTypeMailbox.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }

        /// <summary>
        /// The profile text comes from the element, Channel from an attribute, and the rest from
        /// child elements.
        /// </summary>
        private static void ReadDeviceTypeProfileType(XmlNode node, DeviceTypeProfileType deviceTypeProfileType)
        {
            // Node
            deviceTypeProfileType.Profile = node.ReadStringType();

            // Attributes
            if (node.Attributes != null)
            {
                // Channel is the only attribute read from a device Profile element.
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Channel":
                            deviceTypeProfileType.Channel = attribute.ReadInt();
                            break;
                    }
                }
            }

            // Child elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // ProfileNo, ChannelCount and AddInfo are single integers where the last one
                    // read stays.
                    case "ProfileNo":
                        deviceTypeProfileType.ProfileNo = childNode.ReadInt();
                        break;

                    case "ChannelCount":
                        deviceTypeProfileType.ChannelCount = childNode.ReadInt();
                        break;

                    case "AddInfo":
                        deviceTypeProfileType.AddInfo = childNode.ReadInt();
                        break;

                    case "DictionaryFile":
                        // DictionaryFile may repeat, and every entry is kept in document order. A
                        // module profile keeps only one.
                        if (deviceTypeProfileType.DictionaryFile == null)
                        {
                            deviceTypeProfileType.DictionaryFile = new ObservableCollection<string>();
                        }
                        deviceTypeProfileType.DictionaryFile.Add(childNode.ReadStringType());
                        break;

                    case "DiagFile":
                        deviceTypeProfileType.DiagFile = childNode.ReadStringType();
                        break;

                    // Dictionary is a single object; with two Dictionary elements only the second
                    // one's data types, objects and unit types stay.
                    case "Dictionary":
                        DictionaryType dictionary = new DictionaryType();
                        ReadDictionaryType(childNode, dictionary);
                        deviceTypeProfileType.Dictionary = dictionary;
                        break;

                    // Each ChannelInfo becomes its own object, appended in document order, and
                    // each picks its DisplayName language on its own.
                    case "ChannelInfo":
                        ChannelInfo channelInfo = new ChannelInfo();
                        ReadChannelInfo(childNode, channelInfo);
                        if (deviceTypeProfileType.ChannelInfo == null)
                        {
                            deviceTypeProfileType.ChannelInfo = new ObservableCollection<ChannelInfo>();
                        }
                        deviceTypeProfileType.ChannelInfo.Add(channelInfo);
                        break;

                    // A device profile keeps one DiagnosticsType, so a repeated DiagMessages
                    // element replaces the earlier one.
                    case "DiagMessages":
                        DiagnosticsType diagMessages = new DiagnosticsType();
                        ReadDiagnosticsType(childNode, diagMessages);
                        deviceTypeProfileType.DiagMessages = diagMessages;
                        break;

                    case "VendorSpecific":
                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        deviceTypeProfileType.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a device's Slots element. Two boolean download flags, two token attributes and
        /// five count or increment attributes come first, with the counts and increments going
        /// through ReadHexDecValue. Four kinds of child are then collected: Slot, SlotGroupData,
        /// SlotSelections and ModulePdoGroup.
        /// </summary>
        private static void ReadDeviceTypeSlots(XmlNode node, DeviceTypeSlots deviceTypeSlots)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // The two download flags are booleans, while DownloadModuleListTransition
                        // below is a token.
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

                        // MaxSlotCount and the increments are stored as ReadHexDecValue returns
                        // them; no limit is checked against the number of Slot children.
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
                        // Slot, SlotGroupData, SlotSelections and ModulePdoGroup each collect
                        // every element, in document order.
                        SlotType slot = new SlotType();
                        ReadSlotType(childNode, slot);
                        if (deviceTypeSlots.Slot == null) { deviceTypeSlots.Slot = new System.Collections.ObjectModel.ObservableCollection<SlotType>(); };
                        deviceTypeSlots.Slot.Add(slot);
                        break;
                    case "SlotGroupData":
                        SlotGroupData slotGroupData = new SlotGroupData();
                        ReadSlotGroupData(childNode, slotGroupData);
                        if (deviceTypeSlots.SlotGroupData == null) { deviceTypeSlots.SlotGroupData = new System.Collections.ObjectModel.ObservableCollection<SlotGroupData>(); };
                        deviceTypeSlots.SlotGroupData.Add(slotGroupData);
                        break;
                    case "SlotSelections":
                        SlotSelections slotSelections = new SlotSelections();
                        ReadSlotSelections(childNode, slotSelections);
                        if (deviceTypeSlots.SlotSelections == null) { deviceTypeSlots.SlotSelections = new System.Collections.ObjectModel.ObservableCollection<SlotSelections>(); }
                        deviceTypeSlots.SlotSelections.Add(slotSelections);
                        break;
                    case "ModulePdoGroup":
                        ModulePdoGroup modulePdoGroup = new ModulePdoGroup();
                        ReadModulePdoGroup(childNode, modulePdoGroup);
                        if (deviceTypeSlots.ModulePdoGroup == null) { deviceTypeSlots.ModulePdoGroup = new System.Collections.ObjectModel.ObservableCollection<ModulePdoGroup>(); };
                        deviceTypeSlots.ModulePdoGroup.Add(modulePdoGroup);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads only the Alignment, RxPdo and TxPdo attributes of a ModulePdoGroup child of Slots;
        /// its children are not read. Each value comes from ReadHexDecValue and is cast to int
        /// before it is stored.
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
                            // The explicit int cast converts the value ReadHexDecValue returns
                            // into the int the property takes.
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
        /// Reads fifteen attributes of one Sm element. ControlByte, DefaultSize, Enable, MaxSize,
        /// MinSize, OneByteMode and StartAddress go through ReadHexDecValue; the other eight are
        /// booleans. Attributes not listed here stay only in the device's XmlData.
        /// </summary>
        private static void ReadDeviceTypeSm(XmlNode node, DeviceTypeSm deviceTypeSm)
        {
            // The element text is stored as Sm, and the attributes below carry the settings. Each
            // Sm element is one item in deviceType.Sm, so its position in that collection follows
            // the file.
            deviceTypeSm.Sm = node.ReadStringType();

            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // ControlByte and Enable are stored as ReadHexDecValue returns them; their
                        // bits are not split into fields here.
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
        /// Reads an Su element: its text as Su and four boolean attributes, the same four flags
        /// that ReadDeviceTypeSm reads for an Sm.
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
        /// Reads the SubDevice text and four attributes: PreviousDevice and PreviousPortNo through
        /// ReadInt, ProductCode and RevisionNo through ReadHexDecValue.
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
        /// The type text comes from the element; product, revision and serial values, plus the
        /// check modes, come from attributes.
        /// </summary>
        private static void ReadDeviceTypeType(XmlNode node, DeviceTypeType deviceTypeType)
        {
            // NODE
            deviceTypeType.Type = node.ReadStringType();

            // ATTRIBUTES
            if (node.Attributes != null)
            {
                // The type text was stored above; these attributes carry the identifiers and the
                // check modes that go with them.
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // The three Check attributes are tokens, kept as ReadNMTokenType returns
                        // them.
                        case "CheckProductCode":
                            deviceTypeType.CheckProductCode = attribute.ReadNMTokenType();
                            break;

                        case "CheckRevisionNo":
                            deviceTypeType.CheckRevisionNo = attribute.ReadNMTokenType();
                            break;

                        case "CheckSerialNo":
                            deviceTypeType.CheckSerialNo = attribute.ReadNMTokenType();
                            break;

                        // ModulePdoGroup here is one integer from ReadInt; the ModulePdoGroup
                        // elements under Slots are read separately by ReadModulePdoGroup.
                        case "ModulePdoGroup":
                            deviceTypeType.ModulePdoGroup = attribute.ReadInt();
                            break;

                        // ProductCode, RevisionNo and SerialNo go through ReadHexDecValue, the
                        // same reader used for the codes on AlternativeType, HideType and
                        // SubDevice.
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

                        case "DownloadModuleList":
                            deviceTypeType.DownloadModuleList = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills one DiagMessage. TextId goes through ReadHexDecValue, Flags is a single object,
        /// and every CauseRemedy is appended. Example: MessageText in German and then US English
        /// gives English, while a Hint offered only in German stays German in the same message.
        /// </summary>
        private static void ReadDiagMessage(XmlNode node, DiagMessage diagMessage)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Description":
                        UInt32 langIdDesc;
                        string description = childNode.ReadNameType(out langIdDesc);

                        // Description, Info, MessageText and Hint each choose their language
                        // separately.
                        if (string.IsNullOrEmpty(diagMessage.Description) || langIdDesc == PreferedLanguage)
                        {
                            diagMessage.Description = description;
                        }
                        break;

                    // Flags is single-valued; a repeated Flags element replaces the earlier one.
                    case "Flags":
                        DiagMessageFlags flags = new DiagMessageFlags();
                        ReadDiagMessageFlags(childNode, flags);
                        diagMessage.Flags = flags;
                        break;

                    case "Info":
                        UInt32 langIdInfo;
                        string info = childNode.ReadNameType(out langIdInfo);
                        if (string.IsNullOrEmpty(diagMessage.Info) || langIdInfo == PreferedLanguage)
                        {
                            diagMessage.Info = info;
                        }
                        break;

                    case "MessageText":
                        UInt32 langIdMsg;
                        string messageText = childNode.ReadNameType(out langIdMsg);

                        if (string.IsNullOrEmpty(diagMessage.MessageText) || langIdMsg == PreferedLanguage)
                        {
                            diagMessage.MessageText = messageText;
                        }
                        break;

                    case "Hint":
                        UInt32 langIdHint;
                        string hint = childNode.ReadNameType(out langIdHint);
                        if (string.IsNullOrEmpty(diagMessage.Hint) || langIdHint == PreferedLanguage)
                        {
                            diagMessage.Hint = hint;
                        }
                        break;

                    // TextId is stored as a number from ReadHexDecValue; it is not looked up
                    // against other messages.
                    case "TextId":
                        diagMessage.TextId = childNode.ReadHexDecValue();
                        break;

                    case "CauseRemedy":
                        CauseRemedy causeRemedy = new CauseRemedy();
                        ReadCauseRemedy(childNode, causeRemedy);
                        if (diagMessage.CauseRemedy == null)
                        {
                            diagMessage.CauseRemedy = new ObservableCollection<CauseRemedy>();
                        }
                        // Every CauseRemedy is kept. Each holds its own Cause and Remedy, chosen
                        // by language.
                        diagMessage.CauseRemedy.Add(causeRemedy);
                        break;
                }
            }
        }

        /// <summary>
        /// DiagType, DiagReaction and DiagReset are stored as the integers ReadInt returns, and
        /// DiagClass is a token. The enumerations ReadDiagnosticsType builds under the same names
        /// are separate objects, and this reader does not look the integers up in them.
        /// </summary>
        private static void ReadDiagMessageFlags(XmlNode node, DiagMessageFlags diagMessageFlags)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DiagType":
                        diagMessageFlags.DiagType = childNode.ReadInt();
                        break;

                    case "DiagClass":
                        diagMessageFlags.DiagClass = childNode.ReadNMTokenType();
                        break;

                    case "DiagReaction":
                        diagMessageFlags.DiagReaction = childNode.ReadInt();
                        break;

                    case "DiagReset":
                        diagMessageFlags.DiagReset = childNode.ReadInt();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a DiagMessages element. It is reached from device profiles, module profiles and
        /// SoE, and each caller stores the result its own way: single for device profiles and SoE,
        /// collected for module profiles.
        /// </summary>
        private static void ReadDiagnosticsType(XmlNode node, DiagnosticsType diagnosticsType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DiagMessage":
                        DiagMessage diagMessage = new DiagMessage();
                        // DiagMessage is a single value, so with several DiagMessage elements only
                        // the last one read remains. DiagReaction, DiagReset and DiagType below
                        // collect every element.
                        ReadDiagMessage(childNode, diagMessage);
                        diagnosticsType.DiagMessage = diagMessage;
                        break;

                    case "DiagReaction":
                        // DiagReaction, DiagReset and DiagType entries are read with the
                        // EnumInfoType reader. Each keeps an Enum value, with Text and Comment
                        // chosen by language.
                        EnumInfoType diagReaction = new EnumInfoType();
                        ReadEnumInfoType(childNode, diagReaction);
                        if (diagnosticsType.DiagReaction == null)
                        {
                            diagnosticsType.DiagReaction = new ObservableCollection<EnumInfoType>();
                        }
                        diagnosticsType.DiagReaction.Add(diagReaction);
                        break;

                    case "DiagReset":
                        EnumInfoType diagReset = new EnumInfoType();
                        ReadEnumInfoType(childNode, diagReset);
                        if (diagnosticsType.DiagReset == null)
                        {
                            diagnosticsType.DiagReset = new ObservableCollection<EnumInfoType>();
                        }
                        diagnosticsType.DiagReset.Add(diagReset);
                        break;

                    case "DiagType":
                        EnumInfoType diagType = new EnumInfoType();
                        ReadEnumInfoType(childNode, diagType);
                        if (diagnosticsType.DiagType == null)
                        {
                            diagnosticsType.DiagType = new ObservableCollection<EnumInfoType>();
                        }
                        diagnosticsType.DiagType.Add(diagType);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a Dictionary element into three single parts: DataTypes, Objects and UnitTypes.
        /// Device and module profiles both call it, so both get the same dictionary structure.
        /// </summary>
        private static void ReadDictionaryType(XmlNode node, DictionaryType dictionaryType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // A repeated DataTypes element replaces the earlier one as a whole; the same
                    // holds for Objects and UnitTypes below.
                    case "DataTypes":
                        DictionaryTypeDataTypes dictionaryTypeDataTypes = new DictionaryTypeDataTypes();
                        ReadDictionaryTypeDataTypes(childNode, dictionaryTypeDataTypes);
                        dictionaryType.DataTypes = dictionaryTypeDataTypes;
                        break;

                    case "Objects":
                        DictionaryTypeObjects dictionaryTypeObjects = new DictionaryTypeObjects();
                        ReadDictionaryTypeObjects(childNode, dictionaryTypeObjects);
                        dictionaryType.Objects = dictionaryTypeObjects;
                        break;

                    case "UnitTypes":
                        DictionaryTypeUnitTypes dictionaryTypeUnitTypes = new DictionaryTypeUnitTypes();
                        ReadDictionaryTypeUnitTypes(childNode, dictionaryTypeUnitTypes);
                        dictionaryType.UnitTypes = dictionaryTypeUnitTypes;
                        break;
                }
            }
        }

        /// <summary>
        /// Appends one DataTypeType per DataType child in document order; the collection stays null
        /// when there is none.
        /// </summary>
        private static void ReadDictionaryTypeDataTypes(XmlNode node, DictionaryTypeDataTypes dictionaryTypeDataTypes)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DataType":
                        DataTypeType dataTypeType = new DataTypeType();
                        ReadDataTypeType(childNode, dataTypeType);
                        if (dictionaryTypeDataTypes.DataType == null) { dictionaryTypeDataTypes.DataType = new System.Collections.ObjectModel.ObservableCollection<DataTypeType>(); };
                        dictionaryTypeDataTypes.DataType.Add(dataTypeType);
                        break;
                }
            }
        }

        /// <summary>
        /// Appends one ObjectType per Object child in document order; the collection stays null
        /// when there is none.
        /// </summary>
        private static void ReadDictionaryTypeObjects(XmlNode node, DictionaryTypeObjects dictionaryTypeObjects)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Object":
                        ObjectType objectType = new ObjectType();
                        ReadObjectType(childNode, objectType);
                        if (dictionaryTypeObjects.Object == null) { dictionaryTypeObjects.Object = new System.Collections.ObjectModel.ObservableCollection<ObjectType>(); };
                        dictionaryTypeObjects.Object.Add(objectType);
                        break;
                }
            }
        }

        /// <summary>
        /// Appends one UnitTypeType per UnitType child in document order; the collection stays null
        /// when there is none.
        /// </summary>
        private static void ReadDictionaryTypeUnitTypes(XmlNode node, DictionaryTypeUnitTypes dictionaryTypeUnitTypes)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "UnitType":
                        UnitTypeType unitTypeType = new UnitTypeType();
                        ReadUnitTypeType(childNode, unitTypeType);
                        if (dictionaryTypeUnitTypes.UnitType == null) { dictionaryTypeUnitTypes.UnitType = new System.Collections.ObjectModel.ObservableCollection<UnitTypeType>(); };
                        dictionaryTypeUnitTypes.UnitType.Add(unitTypeType);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a device's Eeprom element. BootStrap, ConfigData and Data are kept through
        /// ReadHexBinary, ByteSize through ReadInt, each Category is appended, and VendorSpecific
        /// is kept as text.
        /// </summary>
        private static void ReadEepromType(XmlNode node, EepromType eepromType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // BootStrap, ConfigData and Data are separate properties, so an Eeprom with
                    // all three keeps each of them.
                    case "BootStrap":
                        eepromType.BootStrap = childNode.ReadHexBinary();
                        break;

                    case "ConfigData":
                        eepromType.ConfigData = childNode.ReadHexBinary();
                        break;

                    case "ByteSize":
                        eepromType.ByteSize = childNode.ReadInt();
                        break;

                    case "Data":
                        eepromType.Data = childNode.ReadHexBinary();
                        break;

                    // Every Category is kept in document order, each with its own CatNo.
                    case "Category":
                        EepromTypeCategory eepromTypeCategory = new EepromTypeCategory();
                        ReadEepromTypeCategory(childNode, eepromTypeCategory);
                        if (eepromType.Category == null) 
                        { 
                            eepromType.Category = new System.Collections.ObjectModel.ObservableCollection<EepromTypeCategory>(); 
                        };
                        eepromType.Category.Add(eepromTypeCategory);
                        break;

                    case "VendorSpecific":
                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        eepromType.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one Category: CatNo through ReadInt and its payload in whichever form the file
        /// uses, with Data through ReadHexBinary, DataUINT and DataUDINT through ReadInt, and
        /// DataString as text. The forms are separate properties, so a category that has more than
        /// one keeps each.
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

                    case "DataUINT":
                        eepromTypeCategory.DataUINT = childNode.ReadInt();
                        break;

                    case "DataUDINT":
                        eepromTypeCategory.DataUDINT = childNode.ReadInt();
                        break;

                    case "DataString":
                        eepromTypeCategory.DataString = childNode.ReadStringType();
                        break;
                }
            }
        }

        /// <summary>
        /// Only EBusCurrent is read, through ReadInt; other children of Electrical are ignored.
        /// </summary>
        private static void ReadElectrical(XmlNode node, Electrical electrical)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "EBusCurrent":
                        electrical.EBusCurrent = childNode.ReadInt();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one enumeration item: the Enum value through ReadInt, and Text and Comment by
        /// language. Called for a data type's EnumInfo children and for DiagReaction, DiagReset and
        /// DiagType in ReadDiagnosticsType.
        /// </summary>
        private static void ReadEnumInfoType(XmlNode node, EnumInfoType enumInfoType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Text":
                        UInt32 langIdText;
                        string text = childNode.ReadNameType(out langIdText);

                        // Text and Comment follow the language rule separately.
                        if (string.IsNullOrEmpty(enumInfoType.Text) || langIdText == PreferedLanguage)
                        {
                            enumInfoType.Text = text;
                        }
                        break;

                    // Enum is single-valued; a repeated Enum child overwrites the earlier number.
                    case "Enum":
                        enumInfoType.Enum = childNode.ReadInt();
                        break;

                    case "Comment":
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);
                        if (string.IsNullOrEmpty(enumInfoType.Comment) || langIdComment == PreferedLanguage)
                        {
                            enumInfoType.Comment = comment;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a device's EoE element: IP and MAC as boolean attributes, then every InitCmd child
        /// and the TimeStamp flag.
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
                    // EoE InitCmd elements are collected in document order, like the AoE and SoE
                    // ones.
                    case "InitCmd":
                        EoEInitCmd initCmd = new EoEInitCmd();
                        ReadEoEInitCmd(childNode, initCmd);
                        if (eoE.InitCmd == null) { eoE.InitCmd = new System.Collections.ObjectModel.ObservableCollection<EoEInitCmd>(); };
                        eoE.InitCmd.Add(initCmd);
                        break;

                    case "TimeStamp":
                        // TimeStamp comes from a child element's text, while IP and MAC above come
                        // from attributes.
                        eoE.TimeStamp = childNode.ReadBooleanType();
                        break;
                }
            }
        }

        /// <summary>
        /// Like the AoE and SoE commands, Data is stored straight from ReadHexBinary. Type goes
        /// through ReadInt and Transition is a token. Attributes of the InitCmd element are not
        /// read.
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

                    // Type is single-valued; a repeated Type child overwrites the earlier number.
                    case "Type":
                        eoEInitCmd.Type = childNode.ReadInt();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads DpramSize, FmmuCount and SmCount through ReadInt. They are not compared with the
        /// number of Fmmu or Sm elements the device lists.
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
        /// Reads an EtherCATModule root into the model that the field initialiser created.
        /// Attributes of the root are not read and only Vendor and Modules children are recognised,
        /// so Version, InfoReference and any Description parts other than Modules keep their
        /// starting values on this path.
        /// </summary>
        private static void ReadEtherCATModule(XmlNode node, EtherCATInfo etherCATInfo)
        {
            foreach(XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    // A repeated Vendor element replaces the earlier vendor on this path too.
                    case "Vendor":
                        VendorType vendorType = new VendorType();
                        ReadVendorType(childNode, vendorType);
                        etherCATInfo.Vendor = vendorType;
                        break;

                    case "Modules":
                        // This path reuses Descriptions and Modules if they already exist. Several
                        // Modules elements under an EtherCATModule root are therefore merged into
                        // one Module collection, since ReadModules appends. ReadDescription
                        // instead builds a new Modules for each element and keeps only the last.
                        if(etherCATInfo.Descriptions == null)
                        {
                            etherCATInfo.Descriptions = new Description();
                        }

                        if(etherCATInfo.Descriptions.Modules == null)
                        {
                            etherCATInfo.Descriptions.Modules = new Modules();
                        }
                        ReadModules(childNode, etherCATInfo.Descriptions.Modules);
                        break;
                }
            }
        }

        /// <summary>
        /// Version is kept as a string. Vendor, InfoReference and Descriptions come from child
        /// elements.
        /// </summary>
        private static void ReadEtherCATInfo(XmlNode node, EtherCATInfo etherCATInfo)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // Version is stored as the attribute's text and not parsed as a number.
                        case "Version":
                            etherCATInfo.Version = attribute.ReadStringType();
                            break;
                    }
                }
            }

            // Child elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Vendor":
                        // A repeated Vendor replaces the earlier one.
                        VendorType vendorType = new VendorType();
                        ReadVendorType(childNode, vendorType);
                        etherCATInfo.Vendor = vendorType;
                        break;

                    // InfoReference is kept as plain text.
                    case "InfoReference":
                        etherCATInfo.InfoReference = childNode.ReadStringType();
                        break;

                    // Each Descriptions element gets a new Description, so a second one replaces
                    // the whole first, including its devices, groups and modules.
                    case "Descriptions":
                        Description description = new Description();
                        ReadDescription(childNode, description);
                        etherCATInfo.Descriptions = description;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one ExecutionUnit: Type as a token and RxDelay and TxDelay through ReadInt.
        /// ReadInfoType appends each one, so several units keep their order.
        /// </summary>
        private static void ReadExecutionUnit(XmlNode node, ExecutionUnit executionUnit)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Type":
                        executionUnit.Type = childNode.ReadNMTokenType();
                        break;

                    case "RxDelay":
                        executionUnit.RxDelay = childNode.ReadInt();
                        break;

                    case "TxDelay":
                        executionUnit.TxDelay = childNode.ReadInt();
                        break;
                }
            }
        }

        private static void ReadFoE(XmlNode node, FoE foE)
        {
            // Only the string ReadStringType returns for the FoE element is kept; its attributes
            // and children are not read.
            foE.FoEData = node.ReadStringType();
        }

        /// <summary>
        /// Reads the Groups element of Descriptions and appends each Group child. Devices refer to
        /// a group only through their GroupType text; no link between the two is made here.
        /// </summary>
        private static void ReadGroups(XmlNode node, Groups groups)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Group":
                        GroupType groupType = new GroupType();
                        ReadGroupType(childNode, groupType);
                        // Every Group is kept, in document order; the collection stays null when
                        // there is none.
                        if (groups.Group == null) { groups.Group = new System.Collections.ObjectModel.ObservableCollection<GroupType>(); };
                        groups.Group.Add(groupType);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one Group: ParentGroup and SortOrder from attributes, then Name and Comment by
        /// language, Type as text, the three image forms and VendorSpecific.
        /// </summary>
        private static void ReadGroupType(XmlNode node, GroupType groupType)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "ParentGroup":
                            ParentGroupType parentGroupType = new ParentGroupType();
                            // XmlAttribute derives from XmlNode, so the attribute itself is handed
                            // to ReadParentGroupType as the node to read.
                            ReadParentGroupType(attribute, parentGroupType);
                            groupType.ParentGroup = parentGroupType;
                            break;

                        // SortOrder is stored as the integer ReadInt returns; the collection is
                        // not sorted by it.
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
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);
                        if (string.IsNullOrEmpty(groupType.Comment) || langIdComment == PreferedLanguage)
                        {
                            groupType.Comment = comment;
                        }
                        break;
                    case "Name":
                        UInt32 langId;
                        string name = childNode.ReadNameType(out langId);
                        // The group Name follows the language rule independently of Comment above.
                        if (string.IsNullOrEmpty(groupType.Name) || langId == PreferedLanguage)
                        {
                            groupType.Name = name;
                        }
                        break;
                    // Type is plain text; a repeated Type child overwrites the earlier one.
                    case "Type":
                        groupType.Type = childNode.ReadStringType();
                        break;
                    // Like devices, a group may carry any mix of the three image forms, each in
                    // its own property.
                    case "Image16x14":
                        groupType.Image16x14 = childNode.ReadStringType();
                        break;
                    case "ImageFile16x14":
                        groupType.ImageFile16x14 = childNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        groupType.ImageData16x14 = childNode.ReadImageDataType();
                        break;

                    case "VendorSpecific":
                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        groupType.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a device's Info element. It passes work to eight readers shown in this class and
        /// keeps IdentificationAdo through ReadHexDecValue, IdentificationReg134 as a boolean and
        /// StationAliasSupported as a token.
        /// </summary>
        private static void ReadInfoType(XmlNode node, InfoType infoType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // Every ExecutionUnit is kept, in document order.
                    case "ExecutionUnit":
                        ExecutionUnit executionUnit = new ExecutionUnit();
                        ReadExecutionUnit(childNode, executionUnit);
                        if (infoType.ExecutionUnit == null) { infoType.ExecutionUnit = new System.Collections.ObjectModel.ObservableCollection<ExecutionUnit>(); };
                        infoType.ExecutionUnit.Add(executionUnit);
                        break;

                    // Every Port is kept, in document order, so the first Port element is item 0.
                    case "Port":
                        Port port = new Port();
                        ReadPort(childNode, port);
                        if (infoType.Port == null)
                        {
                            infoType.Port = new System.Collections.ObjectModel.ObservableCollection<Port>();
                        }
                        infoType.Port.Add(port);
                        break;

                    // IdentificationAdo goes through ReadHexDecValue.
                    case "IdentificationAdo":
                        infoType.IdentificationAdo = childNode.ReadHexDecValue();
                        break;

                    case "IdentificationReg134":
                        infoType.IdentificationReg134 = childNode.ReadBooleanType();
                        break;

                    // StationAliasSupported is a token, kept as ReadNMTokenType returns it.
                    case "StationAliasSupported":
                        infoType.StationAliasSupported = childNode.ReadNMTokenType();
                        break;

                    case "DeviceFeature":

                        // DeviceFeature is single-valued, so with several DeviceFeature elements
                        // only the last one remains. ExecutionUnit and Port collect every element.
                        DeviceFeature deviceFeature = new DeviceFeature();
                        ReadDeviceFeature(childNode, deviceFeature);
                        infoType.DeviceFeature = deviceFeature;
                        break;

                    case "EtherCATController":

                        EtherCATController etherCatController = new EtherCATController();
                        ReadEtherCATController(childNode, etherCatController);
                        infoType.EtherCATController = etherCatController;
                        break;

                    case "Electrical":
                        Electrical electrical = new Electrical();
                        ReadElectrical(childNode, electrical);
                        infoType.Electrical = electrical;
                        break;

                    case "Mailbox":
                        InfoTypeMailbox mailbox = new InfoTypeMailbox();
                        ReadInfoTypeMailbox(childNode, mailbox);
                        infoType.Mailbox = mailbox;
                        break;

                    case "StateMachine":
                        InfoTypeStateMachine infoStateMachine = new InfoTypeStateMachine();
                        ReadInfoTypeStateMachine(childNode, infoStateMachine);
                        infoType.StateMachine = infoStateMachine;
                        break;

                    case "VendorSpecific":
                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        infoType.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }

        /// <summary>
        /// Only the Timeout child of the Info mailbox is read; a repeated Timeout replaces the
        /// earlier one.
        /// </summary>
        private static void ReadInfoTypeMailbox(XmlNode node, InfoTypeMailbox infoTypeMailbox)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Timeout":
                        InfoTypeMailboxTimeout mailboxTimeout = new InfoTypeMailboxTimeout();
                        ReadInfoTypeMailboxTimeout(childNode, mailboxTimeout);
                        infoTypeMailbox.Timeout = mailboxTimeout;
                        break;
                }
            }
        }

        /// <summary>
        /// RequestTimeout and ResponseTimeout are stored as the integers ReadInt returns; no unit
        /// is applied here.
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
        /// Reads Timeout and Behavior, each a single object that a repeated element replaces.
        /// </summary>
        private static void ReadInfoTypeStateMachine(XmlNode node, InfoTypeStateMachine infoTypeStateMachine)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Timeout":
                        StateMachineTimeout stateMachineTimeout = new StateMachineTimeout();
                        ReadStateMachineTimeout(childNode, stateMachineTimeout);
                        infoTypeStateMachine.Timeout = stateMachineTimeout;
                        break;

                    case "Behavior":
                        InfoTypeStateMachineBehavior behavior = new InfoTypeStateMachineBehavior();
                        ReadInfoTypeStateMachineBehavior(childNode, behavior);
                        infoTypeStateMachine.Behavior = behavior;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads four boolean attributes of Behavior. Several may be set at once; no check here
        /// limits them to one.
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
        /// Called by ReadSlotType for a slot's ModuleClass. Name follows the language rule, Class
        /// is plain text, VendorId goes through ReadHexDecValue, and the three image forms are kept
        /// as in other readers.
        /// </summary>
        private static void ReadModuleClass(XmlNode node, ModuleClass moduleClass)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Name":
                        UInt32 langId;
                        string name = childNode.ReadNameType(out langId);
                        // The module class Name follows the language rule; Class is plain text.
                        if (string.IsNullOrEmpty(moduleClass.Name) || langId == PreferedLanguage)
                        {
                            moduleClass.Name = name;
                        }
                        break;

                    case "Class":
                        moduleClass.Class = childNode.ReadStringType();
                        break;

                    // VendorId goes through ReadHexDecValue, like the Id read by ReadVendorType.
                    case "VendorId":
                        moduleClass.VendorId = childNode.ReadHexDecValue();
                        break;

                    case "Image16x14":
                        moduleClass.Image16x14 = childNode.ReadStringType();
                        break;

                    case "ImageFile16x14":
                        moduleClass.ImageFile16x14 = childNode.ReadStringType();
                        break;

                    case "ImageData16x14":
                        moduleClass.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                }
            }
        }

        /// <summary>
        /// Called by ReadSlotType for each ModuleIdent child; the slot keeps only the last one
        /// read.
        /// </summary>
        private static void ReadModuleIdent(XmlNode node, ModuleIdent moduleIdent)
        {
            // The ident value comes from the element text, and Default from an attribute on the
            // same element.
            moduleIdent.Ident = node.ReadHexDecValue();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Default":
                            moduleIdent.Default = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each module CoE element is read into its own object, which ReadModuleTypeMailbox
        /// appends, and every InitCmd child of it is appended in turn, so a module can hold several
        /// CoE blocks with several commands each.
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

            foreach(XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    // Module InitCmd elements go to ReadModuleMailboxCoEInitCmd and become
                    // ModuleMailboxCoEInitCmd items, not KSCoEInitCommand items as on the device
                    // path.
                    case "InitCmd":
                        ModuleMailboxCoEInitCmd moduleMailboxCoEInitCmd = new ModuleMailboxCoEInitCmd();
                        ReadModuleMailboxCoEInitCmd(childNode, moduleMailboxCoEInitCmd);
                        if(moduleMailboxCoE.InitCmd==null){ moduleMailboxCoE.InitCmd = new System.Collections.ObjectModel.ObservableCollection<ModuleMailboxCoEInitCmd>(); };
                        moduleMailboxCoE.InitCmd.Add(moduleMailboxCoEInitCmd);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a module InitCmd: Fixed and CompleteAccess attributes, then Index as an object,
        /// SubIndex through ReadHexDecValue and Data through the shared CoEInitCmdData reader.
        /// Comment, AccessMode and Transition, which the device InitCmd reader handles, are not
        /// read here.
        /// </summary>
        private static void ReadModuleMailboxCoEInitCmd(XmlNode node, ModuleMailboxCoEInitCmd moduleMailboxCoEInitCmd)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Fixed":
                            moduleMailboxCoEInitCmd.Fixed = attribute.ReadBooleanType();
                            break;
                        case "CompleteAccess":
                            moduleMailboxCoEInitCmd.CompleteAccess = attribute.ReadBooleanType();
                            break;
                    }
                }
            }

            foreach(XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    case "Index":
                        // In a module InitCmd, the Index is an object holding the value plus the
                        // DependOnSlot and DependOnSlotGroup flags. In a device CoE InitCmd it is
                        // a plain value.
                        ModuleMailboxCoEInitCmdIndex moduleMailboxCoEInitcmdIndex = new ModuleMailboxCoEInitCmdIndex();
                        ReadModuleMailboxCoEInitCmdIndex(childNode, moduleMailboxCoEInitcmdIndex);
                        moduleMailboxCoEInitCmd.Index = moduleMailboxCoEInitcmdIndex;
                        break;

                    // SubIndex is a plain value even though Index above is an object.
                    case "SubIndex":
                        moduleMailboxCoEInitCmd.SubIndex = childNode.ReadHexDecValue();
                        break;

                    case "Data":
                        CoEInitCmdData coEInitCmdData = new CoEInitCmdData();
                        ReadCoEInitCmdData(childNode, coEInitCmdData);
                        moduleMailboxCoEInitCmd.Data = coEInitCmdData;
                        break;
                }

            }
        }

        /// <summary>
        /// The element text is the index value, and two boolean attributes say whether it depends
        /// on the slot or the slot group. ReadPdoTypeIndex and ReadPdoTypeExclude read the same two
        /// attributes the same way.
        /// </summary>
        private static void ReadModuleMailboxCoEInitCmdIndex(XmlNode node, ModuleMailboxCoEInitCmdIndex moduleMailboxCoEInitCmdIndex)
        {
            moduleMailboxCoEInitCmdIndex.Index = node.ReadHexDecValue();

            if(node.Attributes!=null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch(attribute.Name)
                    {
                        case "DependOnSlotGroup":
                            moduleMailboxCoEInitCmdIndex.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;
                        case "DependOnSlot":
                            moduleMailboxCoEInitCmdIndex.DependOnSlot = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called by ReadDescription with a new Modules object each time and by ReadEtherCATModule
        /// with one that may already hold modules; only the second lets items from several Modules
        /// elements end up in one list.
        /// </summary>
        private static void ReadModules(XmlNode node, Modules modules)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Module":
                        // Every module is read as KSModuleType so its extra fields are filled too.
                        // Items are appended to any existing collection, which is what lets
                        // ReadEtherCATModule merge several Modules elements into one list.
                        KSModuleType ksModule = new KSModuleType();
                        ReadKSModuleType(childNode, ksModule);
                        if (modules.Module == null) { modules.Module = new System.Collections.ObjectModel.ObservableCollection<KSModuleType>(); };
                        modules.Module.Add(ksModule);
                        break;
                }
            }
        }

        private static void ReadKSModuleType(XmlNode node, KSModuleType moduleType)
        {
            // Shared module fields and XmlData come from ReadModuleType. This loop then walks the
            // same children again for DisplayName, InputLength and OutputLength, which only
            // KSModuleType has.
            ReadModuleType(node, moduleType);

            foreach(XmlNode childNode in node.ChildNodes)
            {
                switch(childNode.Name)
                {
                    case "DisplayName":
                        // DisplayName here is taken as plain text with no language selection. With
                        // several DisplayName elements, the last one read remains.
                        moduleType.DisplayName = childNode.ReadStringType();
                        break;

                    // InputLength and OutputLength are single integers from ReadInt; they are not
                    // computed from the module's PDOs.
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
        /// Reads the shared module fields. Type, Profile and Mailbox are single objects; RxPdo,
        /// TxPdo and SafetyParaMapping are collections of KSPdoType, all filled by ReadKSPdoType,
        /// so a safety mapping gets Entry and AssignmentEntry just as a PDO does.
        /// </summary>
        private static void ReadModuleType(XmlNode node, ModuleType moduleType)
        {
            // As for devices, the full Module element is kept as indented text before parsing.
            // This includes elements that are not read into fields.
            moduleType.XmlData = FormatXML(node.OuterXml);

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // SRA_ParameterSupported is the only attribute read from the Module
                        // element.
                        case "SRA_ParameterSupported":
                            moduleType.SRA_ParameterSupported = attribute.ReadBooleanType();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // Type is single-valued; with two Type children only the second one's
                    // ModuleIdent and ModuleClass stay.
                    case "Type":
                        ModuleTypeType moduleTypeType = new ModuleTypeType();
                        ReadModuleTypeType(childNode, moduleTypeType);
                        moduleType.Type = moduleTypeType;
                        break;

                    case "Name":
                        UInt32 langId;
                        string name = childNode.ReadNameType(out langId);
                        // The module Name follows the language rule; Image and other texts below
                        // are taken as they stand.
                        if (string.IsNullOrEmpty(moduleType.Name) || langId == PreferedLanguage)
                        {
                            moduleType.Name = name;
                        }
                        break;

                    case "Image16x14":
                        moduleType.Image16x14 = childNode.ReadStringType();
                        break;

                    case "ImageFile16x14":
                        moduleType.ImageFile16x14 = childNode.ReadStringType();
                        break;

                    case "ImageData16x14":
                        moduleType.ImageData16x14 = childNode.ReadImageDataType();
                        break;

                    // DcOpModeName is kept as text; it is not matched against any OpMode here.
                    case "DcOpModeName":
                        moduleType.DcOpModeName = childNode.ReadStringType();
                        break;

                    // A module keeps one Profile, read by ReadProfileType, which stores several
                    // parts differently from the device profile reader.
                    case "Profile":
                        ProfileType profile = new ProfileType();
                        ReadProfileType(childNode, profile);
                        moduleType.Profile = profile;
                        break;

                    // A module keeps one Mailbox object; inside it, every CoE element is
                    // collected.
                    case "Mailbox":
                        ModuleTypeMailbox moduleTypeMailbox = new ModuleTypeMailbox();
                        ReadModuleTypeMailbox(childNode, moduleTypeMailbox);
                        moduleType.Mailbox = moduleTypeMailbox;
                        break;

                    // Example: a module with two RxPdo and one TxPdo element ends with RxPdo
                    // holding two items and TxPdo one, each in document order.
                    case "RxPdo":
                        KSPdoType ksRxPdo = new KSPdoType();
                        ReadKSPdoType(childNode, ksRxPdo);
                        if (moduleType.RxPdo == null) { moduleType.RxPdo = new System.Collections.ObjectModel.ObservableCollection<KSPdoType>(); };
                        moduleType.RxPdo.Add(ksRxPdo);
                        break;

                    case "TxPdo":
                        KSPdoType ksTxPdo = new KSPdoType();
                        ReadKSPdoType(childNode, ksTxPdo);
                        if (moduleType.TxPdo == null) { moduleType.TxPdo = new System.Collections.ObjectModel.ObservableCollection<KSPdoType>(); };
                        moduleType.TxPdo.Add(ksTxPdo);
                        break;

                    // SafetyParaMapping elements go through the same PDO reader, so they are
                    // stored as KSPdoType items with the same fields as RxPdo and TxPdo.
                    case "SafetyParaMapping":
                        KSPdoType ksSafetyParaMapping = new KSPdoType();
                        ReadKSPdoType(childNode, ksSafetyParaMapping);
                        if (moduleType.SafetyParaMapping == null) { moduleType.SafetyParaMapping = new System.Collections.ObjectModel.ObservableCollection<KSPdoType>(); };
                        moduleType.SafetyParaMapping.Add(ksSafetyParaMapping);
                        break;

                    case "VendorSpecific":
                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        moduleType.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }

        /// <summary>
        /// Only CoE children of a module's Mailbox are read; any other protocol element there stays
        /// only in the module's XmlData.
        /// </summary>
        private static void ReadModuleTypeMailbox(XmlNode node, ModuleTypeMailbox moduleTypeMailbox)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "CoE":
                        ModuleMailboxCoE moduleMailboxCoE = new ModuleMailboxCoE();
                        ReadModuleMailboxCoE(childNode, moduleMailboxCoE);
                        // A module mailbox keeps every CoE element in a collection.
                        // DeviceTypeMailbox, by contrast, holds a single CoE that a repeated
                        // element replaces.
                        if (moduleTypeMailbox.CoE == null) { moduleTypeMailbox.CoE = new System.Collections.ObjectModel.ObservableCollection<ModuleMailboxCoE>(); };
                        moduleTypeMailbox.CoE.Add(moduleMailboxCoE);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a module Type: the text as Type, ModuleIdent through ReadHexDecValue, ModuleClass
        /// as a string and ModulePdoGroup through ReadInt.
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
                        case "ModuleIdent":
                            moduleTypeType.ModuleIdent = attribute.ReadHexDecValue();
                            break;

                        // ModuleClass here is a string, whereas a slot's ModuleClass child becomes
                        // a ModuleClass object through ReadModuleClass.
                        case "ModuleClass":
                            moduleTypeType.ModuleClass = attribute.ReadStringType();
                            break;

                        case "ModulePdoGroup":
                            moduleTypeType.ModulePdoGroup = attribute.ReadInt();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Info of an object or of a sub-item. Default, minimum and maximum each have
        /// separate data and value forms, with the Data forms through ReadHexBinary and the Value
        /// forms and Unit through ReadHexDecValue. DisplayName and DefaultString are plain text.
        /// </summary>
        private static void ReadObjectInfoType(XmlNode node, ObjectInfoType objectInfoType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "DisplayName":
                        objectInfoType.DisplayName = childNode.ReadStringType();
                        break;

                    // DefaultData, DefaultValue and DefaultString are separate properties, so an
                    // Info with more than one form keeps each.
                    case "DefaultData":
                        objectInfoType.DefaultData = childNode.ReadHexBinary();
                        break;

                    case "DefaultValue":
                        objectInfoType.DefaultValue = childNode.ReadHexDecValue();
                        break;

                    case "DefaultString":
                        objectInfoType.DefaultString = childNode.ReadStringType();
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

                    // Unit is stored as the number ReadHexDecValue returns; it is not looked up
                    // among the dictionary's UnitTypes here.
                    case "Unit":
                        objectInfoType.Unit = childNode.ReadHexDecValue();
                        break;

                    case "SubItem":
                        // Each SubItem is read by ReadObjectInfoTypeSubItem, which may call back
                        // into this method for its own Info.
                        ObjectInfoTypeSubItem objectInfoTypeSubItem = new ObjectInfoTypeSubItem();
                        ReadObjectInfoTypeSubItem(childNode, objectInfoTypeSubItem);
                        if (objectInfoType.SubItem == null) { objectInfoType.SubItem = new System.Collections.ObjectModel.ObservableCollection<ObjectInfoTypeSubItem>(); };
                        objectInfoType.SubItem.Add(objectInfoTypeSubItem);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one SubItem under an object Info: Name as plain text and Info through
        /// ReadObjectInfoType. Other children of the SubItem are ignored.
        /// </summary>
        private static void ReadObjectInfoTypeSubItem(XmlNode node, ObjectInfoTypeSubItem objectInfoTypeSubItem)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // Name here is plain text with the last one read kept, unlike the
                    // language-selected names elsewhere.
                    case "Name":
                        objectInfoTypeSubItem.Name = childNode.ReadStringType();
                        break;

                    case "Info":
                        ObjectInfoType objectInfoType = new ObjectInfoType();
                        // ReadObjectInfoType and ReadObjectInfoTypeSubItem call each other. An
                        // Info may hold SubItems whose Info holds SubItems again, so the recursion
                        // is as deep as that nesting in the file.
                        ReadObjectInfoType(childNode, objectInfoType);
                        objectInfoTypeSubItem.Info = objectInfoType;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one Object of a dictionary. Index, Flags, Info, Properties and Xml each come
        /// through their own reader and are single-valued; BitSize goes through ReadInt and Type is
        /// kept as a plain string.
        /// </summary>
        private static void ReadObjectType(XmlNode node, ObjectType objectType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);

                        // Comment and Name follow the language rule separately.
                        if (string.IsNullOrEmpty(objectType.Comment) || langIdComment == PreferedLanguage)
                        {
                            objectType.Comment = comment;
                        }
                        break;

                    case "Name":
                        UInt32 langId;
                        string name = childNode.ReadNameType(out langId);

                        if (string.IsNullOrEmpty(objectType.Name) || langId == PreferedLanguage)
                        {
                            objectType.Name = name;
                        }
                        break;

                    case "BitSize":
                        objectType.BitSize = childNode.ReadInt();
                        break;

                    // Info is single-valued; a second Info element replaces the first along with
                    // its nested sub-items.
                    case "Info":
                        ObjectInfoType objectInfoType = new ObjectInfoType();
                        ReadObjectInfoType(childNode, objectInfoType);
                        objectType.Info = objectInfoType;
                        break;

                    case "Properties":
                        Properties properties = new Properties();
                        ReadProperties(childNode, properties);
                        objectType.Properties = properties;
                        break;

                    case "Flags":
                        ObjectTypeFlags objectTypeFlags = new ObjectTypeFlags();
                        ReadObjectTypeFlags(childNode, objectTypeFlags);
                        objectType.Flags = objectTypeFlags;
                        break;

                    // Index is an object holding the value and its slot and module flags, built by
                    // ReadObjectTypeIndex.
                    case "Index":
                        ObjectTypeIndex objectTypeIndex = new ObjectTypeIndex();
                        ReadObjectTypeIndex(childNode, objectTypeIndex);
                        objectType.Index = objectTypeIndex;
                        break;

                    // Type is kept as the data type's name text; it is not resolved to a
                    // DataTypeType here.
                    case "Type":
                        objectType.Type = childNode.ReadStringType();
                        break;

                    case "Xml":
                        XmlType xmlType = new XmlType();
                        ReadXmlType(childNode, xmlType);
                        objectType.Xml = xmlType;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads an object's Flags. Access is an object built by ReadAccessType, Attribute goes
        /// through ReadHexDecValue, Backup and Setting through ReadInt, and the other five are
        /// tokens. ReadSubItemTypeFlags reads the same names except SdoAccess and Transition.
        /// </summary>
        private static void ReadObjectTypeFlags(XmlNode node, ObjectTypeFlags objectTypeFlags)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // Access is single-valued; a repeated Access element replaces the earlier
                    // object.
                    case "Access":
                        AccessType accessType = new AccessType();
                        ReadAccessType(childNode, accessType);
                        objectTypeFlags.Access = accessType;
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
                        objectTypeFlags.SdoAccess = childNode.ReadNMTokenType();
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
        /// Reads one more attribute than the PDO index reader: OverwrittenByModule, besides the two
        /// slot flags.
        /// </summary>
        private static void ReadObjectTypeIndex(XmlNode node, ObjectTypeIndex objectTypeIndex)
        {
            // The index value comes from the element text; the slot-dependence and
            // module-overwrite flags come from attributes.
            objectTypeIndex.Index = node.ReadHexDecValue();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnSlotGroup":
                            objectTypeIndex.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;

                        case "DependOnSlot":
                            objectTypeIndex.DependOnSlot = attribute.ReadBooleanType();
                            break;

                        // OverwrittenByModule is read only for dictionary object indexes, not for
                        // PDO indexes.
                        case "OverwrittenByModule":
                            objectTypeIndex.OverwrittenByModule = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one OpMode under Dc: Name and Desc as plain text, AssignActivate through
        /// ReadHexDecValue, four timing objects, and every Sm child.
        /// </summary>
        private static void ReadOpMode(XmlNode node, OpMode opMode)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Name":
                        opMode.Name = childNode.ReadStringType();
                        break;

                    case "Desc":
                        opMode.Desc = childNode.ReadStringType();
                        break;

                    // AssignActivate is stored as ReadHexDecValue returns it; its bits are not
                    // split into fields here.
                    case "AssignActivate":
                        opMode.AssignActivate = childNode.ReadHexDecValue();
                        break;

                    case "CycleTimeSync0":
                        // The Sync0 and Sync1 cycle and shift times are single-valued; a repeated
                        // element replaces the earlier one.
                        OpModeCycleTimeSync0 cycleTimeSync0 = new OpModeCycleTimeSync0();
                        ReadOpModeCycleTimeSync0(childNode, cycleTimeSync0);
                        opMode.CycleTimeSync0 = cycleTimeSync0;
                        break;

                    case "ShiftTimeSync0":
                        OpModeShiftTimeSync0Class shiftTimeSync0 = new OpModeShiftTimeSync0Class();
                        ReadOpModeShiftTimeSync0Class(childNode, shiftTimeSync0);
                        opMode.ShiftTimeSync0 = shiftTimeSync0;
                        break;

                    case "CycleTimeSync1":
                        CycleTimeSync1Class cycleTimeSync1 = new CycleTimeSync1Class();
                        ReadCycleTimeSync1Class(childNode, cycleTimeSync1);
                        opMode.CycleTimeSync1 = cycleTimeSync1;
                        break;

                    case "ShiftTimeSync1":
                        ShiftTimeSync1Class shiftTimeSync1 = new ShiftTimeSync1Class();
                        ReadShiftTimeSync1Class(childNode, shiftTimeSync1);
                        opMode.ShiftTimeSync1 = shiftTimeSync1;
                        break;

                    case "Sm":
                        OpModeSm opModeSm = new OpModeSm();
                        ReadOpModeSm(childNode, opModeSm);
                        // Every Sm under an OpMode is kept, in document order.
                        if(opMode.Sm == null) { opMode.Sm = new System.Collections.ObjectModel.ObservableCollection<OpModeSm>();}
                        opMode.Sm.Add(opModeSm);
                        break;
                }
            }
        }

        private static void ReadOpModeCycleTimeSync0(XmlNode node, OpModeCycleTimeSync0 opModeCycleTimeSync0)
        {
            // The element text is the Sync0 cycle time. Factor is optional and keeps its initial
            // value when absent.
            opModeCycleTimeSync0.CycleTimeSync0 = node.ReadInt();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Factor":
                            opModeCycleTimeSync0.Factor = attribute.ReadInt();
                            break;
                    }
                }
            }
        }

        private static void ReadOpModeShiftTimeSync0Class(XmlNode node, OpModeShiftTimeSync0Class opModeShiftTimeSync0Class)
        {
            // The element text is the Sync0 shift time. The delay times, Input and Factor come
            // from optional attributes.
            opModeShiftTimeSync0Class.OpModeShiftTimeSync0 = node.ReadInt();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "InputDelayTime":
                            opModeShiftTimeSync0Class.InputDelayTime = attribute.ReadInt();
                            break;

                        case "OutputDelayTime":
                            opModeShiftTimeSync0Class.OutputDelayTime = attribute.ReadInt();
                            break;

                        case "Input":
                            opModeShiftTimeSync0Class.Input = attribute.ReadBooleanType();
                            break;

                        case "Factor":
                            opModeShiftTimeSync0Class.Factor = attribute.ReadInt();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads an Sm under an OpMode: No from an attribute through ReadInt, SyncType as an
        /// integer, and Pdo, CycleTime and ShiftTime as single objects.
        /// </summary>
        private static void ReadOpModeSm(XmlNode node, OpModeSm opModeSm)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // No is stored as a number; it is not resolved to an item of the device's
                        // Sm collection here.
                        case "No":
                            opModeSm.No = attribute.ReadInt();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Pdo":
                        OpModeSmPdo opModeSmPdo = new OpModeSmPdo();
                        ReadOpModeSmPdo(childNode, opModeSmPdo);
                        // Pdo is single-valued here, so with several Pdo children only the last
                        // remains.
                        opModeSm.Pdo = opModeSmPdo;
                        break;

                    case "SyncType":
                        opModeSm.SyncType = childNode.ReadInt();
                        break;

                    case "CycleTime":
                        OpModeSmCycleTime opModeSmCycleTime = new OpModeSmCycleTime();
                        ReadOpModeSmCycleTime(childNode, opModeSmCycleTime);
                        opModeSm.CycleTime = opModeSmCycleTime;
                        break;

                    case "ShiftTime":
                        OpModeSmShiftTime opModeSmShiftTime = new OpModeSmShiftTime();
                        ReadOpModeSmShiftTime(childNode, opModeSmShiftTime);
                        opModeSm.ShiftTime = opModeSmShiftTime;
                        break;
                }
            }
        }

        private static void ReadOpModeSmCycleTime(XmlNode node, OpModeSmCycleTime opModeSmCycleTime)
        {
            // The element text is the cycle time. Factor is optional and keeps its initial value
            // when absent.
            opModeSmCycleTime.CycleTime = node.ReadInt();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Factor":
                            opModeSmCycleTime.Factor = attribute.ReadInt();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the element text is read, through ReadHexDecValue; attributes of the Pdo element
        /// are ignored.
        /// </summary>
        private static void ReadOpModeSmPdo(XmlNode node, OpModeSmPdo opModeSmPdo)
        {
            opModeSmPdo.Pdo = node.ReadHexDecValue();
        }

        private static void ReadOpModeSmShiftTime(XmlNode node, OpModeSmShiftTime opModeSmShiftTime)
        {
            // The element text is the shift time. MinAfterSync is optional and keeps its initial
            // value when absent.
            opModeSmShiftTime.ShiftTime = node.ReadInt();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "MinAfterSync":
                            opModeSmShiftTime.MinAfterSync = attribute.ReadInt();
                            break;
                    }
                }
            }
        }

        private static void ReadParentGroupType(XmlNode node, ParentGroupType parentGroupType)
        {
            // Called with the ParentGroup attribute, not an element, so the value comes from that
            // attribute.
            parentGroupType.ParentGroup = node.ReadStringType();
        }

        private static void ReadKSPdoType(XmlNode node, KSPdoType pdoType)
        {
            // The shared PDO fields (Fixed, Sm, Index, Entry, Name, Exclude) are read first from
            // this node. The loops below then walk the same attributes and children again for the
            // fields only KSPdoType has. Any name handled in both switches is processed in both
            // passes.
            ReadPdoType(node, pdoType);

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // BitLen is the only KSPdoType-specific attribute; Fixed and Sm were read
                        // by ReadPdoType.
                        case "BitLen":
                            pdoType.BitLen = attribute.ReadInt();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // AccessMode is a single integer; a repeated element overwrites it.
                    case "AccessMode":
                        pdoType.AccessMode = childNode.ReadInt();
                        break;

                    case "Entry":
                        // Each Entry child was already read by ReadPdoType above into Entry as a
                        // full PdoTypeEntry. This case reads the same element a second time and
                        // takes only its Offset, BitLen and Name attributes into AssignmentEntry.
                        // One Entry element therefore yields one item in each collection. With
                        // three Entry children, both collections end with three items in the same
                        // document order.
                        KSPdoAssignmentEntry ksPdoAssignmentEntry = new KSPdoAssignmentEntry();
                        ReadKSPdoAssignmentEntry(childNode, ksPdoAssignmentEntry);
                        if (pdoType.AssignmentEntry == null) { pdoType.AssignmentEntry = new System.Collections.ObjectModel.ObservableCollection<KSPdoAssignmentEntry>(); };
                        pdoType.AssignmentEntry.Add(ksPdoAssignmentEntry);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the fields every PDO kind shares. Fixed and Sm come from attributes, and Name
        /// follows the language rule; the KSPdoType-only fields are left to ReadKSPdoType, which
        /// calls this first.
        /// </summary>
        private static void ReadPdoType(XmlNode node, PdoType pdoType)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // Fixed is a boolean; when absent it keeps the value the new object
                        // started with.
                        case "Fixed":
                            pdoType.Fixed = attribute.ReadBooleanType();
                            break;

                        // Sm is stored as the number ReadInt returns; it is not resolved to a
                        // device Sm item here.
                        case "Sm":
                            pdoType.Sm = attribute.ReadInt();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Index":
                        PdoTypeIndex pT_Index = new PdoTypeIndex();
                        ReadPdoTypeIndex(childNode, pT_Index);
                        // Index is a single object, so a repeated Index replaces it. Entry and
                        // Exclude collect every element.
                        pdoType.Index = pT_Index;
                        break;

                    case "Entry":
                        PdoTypeEntry pdoTypeEntry = new PdoTypeEntry();
                        ReadPdoTypeEntry(childNode, pdoTypeEntry);
                        if (pdoType.Entry == null) { pdoType.Entry = new System.Collections.ObjectModel.ObservableCollection<PdoTypeEntry>(); };
                        pdoType.Entry.Add(pdoTypeEntry);
                        break;

                    case "Name":

                        UInt32 langId;
                        string name = childNode.ReadNameType(out langId);
                        // The PDO Name follows the language rule.
                        if (string.IsNullOrEmpty(pdoType.Name) || langId == PreferedLanguage)
                        {
                            pdoType.Name = name;
                        }
                        break;

                    case "Exclude":
                        PdoTypeExclude pT_Exclude = new PdoTypeExclude();
                        ReadPdoTypeExclude(childNode, pT_Exclude);
                        if (pdoType.Exclude == null) { pdoType.Exclude = new System.Collections.ObjectModel.ObservableCollection<PdoTypeExclude>(); };
                        pdoType.Exclude.Add(pT_Exclude);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one PDO entry from its child elements; attributes of the Entry element are not
        /// read. It is used for PDO entries, for a device's PdoConfiguration entries and for the
        /// device-level Entry children that ReadKSDeviceType filters by name.
        /// </summary>
        private static void ReadPdoTypeEntry(XmlNode node, PdoTypeEntry pdoTypeEntry)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Index":
                        PdoTypeIndex pT_Index = new PdoTypeIndex();
                        ReadPdoTypeIndex(childNode, pT_Index);
                        pdoTypeEntry.Index = pT_Index;
                        break;

                    case "SubIndex":
                        // SubIndex goes through ReadHexDecValue while Index above becomes a
                        // PdoTypeIndex object.
                        pdoTypeEntry.SubIndex = childNode.ReadHexDecValue();
                        break;

                    case "BitLen":
                        // BitLen goes through ReadHexDecValue and an int cast here, while the
                        // BitLen attribute of the same element, read by ReadKSPdoAssignmentEntry,
                        // goes through ReadInt.
                        pdoTypeEntry.BitLen = (int)childNode.ReadHexDecValue();
                        break;

                    case "Name":
                        UInt32 langId;
                        string name = childNode.ReadNameType(out langId);

                        // The entry Name follows the language rule. ReadKSDeviceType compares this
                        // chosen name with Resolution and MaxPdoObjects.
                        if (string.IsNullOrEmpty(pdoTypeEntry.Name) || langId == PreferedLanguage)
                        {
                            pdoTypeEntry.Name = name;
                        }
                        break;

                    case "DataType":
                        PdoTypeEntryDataType pdoTypeEntryDataType = new PdoTypeEntryDataType();
                        ReadPdoTypeEntryDataType(childNode, pdoTypeEntryDataType);
                        // The attributes are read into the new object first. Its DataType string
                        // is then set from the text of the same element.
                        pdoTypeEntryDataType.DataType = childNode.ReadStringType();
                        pdoTypeEntry.DataType = pdoTypeEntryDataType;
                        break;

                    case "Comment":
                        // Comment is plain text with the last one read kept; it does not follow
                        // the language rule.
                        pdoTypeEntry.Comment = childNode.ReadStringType();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads DScale as a string and SwapData as a token. Both are attributes of the DataType
        /// element; its text is set by the caller afterwards.
        /// </summary>
        private static void ReadPdoTypeEntryDataType(XmlNode node, PdoTypeEntryDataType pdoTypeEntryDataType)
        {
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

        private static void ReadPdoTypeExclude(XmlNode node, PdoTypeExclude pdoTypeExclude)
        {
            // The excluded value comes from the element text; the slot-dependence flags come from
            // attributes.
            pdoTypeExclude.Exclude = node.ReadHexDecValue();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnSlotGroup":
                            pdoTypeExclude.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;

                        case "DependOnSlot":
                            pdoTypeExclude.DependOnSlot = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Used for a PDO's own Index and for each entry's Index, so both carry the same slot
        /// flags.
        /// </summary>
        private static void ReadPdoTypeIndex(XmlNode node, PdoTypeIndex pdoTypeIndex)
        {
            // The index value comes from the element text; the slot-dependence flags come from
            // attributes.
            pdoTypeIndex.Index = node.ReadHexDecValue();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "DependOnSlotGroup":
                            pdoTypeIndex.DependOnSlotGroup = attribute.ReadBooleanType();
                            break;

                        case "DependOnSlot":
                            pdoTypeIndex.DependOnSlot = attribute.ReadBooleanType();
                            break;
                    }
                }
            }
        }

        private static void ReadPhysicsTypeClass(XmlNode node, PhysicsTypeClass physicsTypeClass)
        {
            // Called with the Physics attribute, not an element, so the value comes from that
            // attribute.
            physicsTypeClass.Physics = node.ReadStringType();
        }

        /// <summary>
        /// Reads one Port of Info: Type as a token, Connector and Label as text, and
        /// PhysicalPhyAddr, RxDelay and TxDelay through ReadInt.
        /// </summary>
        private static void ReadPort(XmlNode node, Port port)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Type":
                        port.Type = childNode.ReadNMTokenType();
                        break;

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
                }
            }
        }

        /// <summary>
        /// Reads a module's Profile. It shares element names with the device profile reader but
        /// stores several differently: ChannelInfo is one object, DictionaryFile one string, and
        /// DiagMessages a collection.
        /// </summary>
        private static void ReadProfileType(XmlNode node, ProfileType profileType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // ChannelInfo is single here, so with several ChannelInfo children only the
                    // last stays, whereas a device profile collects all of them.
                    case "ChannelInfo":
                        ProfileTypeChannelInfo profileTypeChannelInfo = new ProfileTypeChannelInfo();
                        ReadProfileTypeChannelInfo(childNode, profileTypeChannelInfo);
                        profileType.ChannelInfo = profileTypeChannelInfo;
                        break;
                    case "ChannelCount":
                        profileType.ChannelCount = childNode.ReadInt();
                        break;
                    case "AddInfo":
                        profileType.AddInfo = childNode.ReadInt();
                        break;
                    case "DictionaryFile":
                        // DictionaryFile is a single string here, so the last one read remains. A
                        // device profile collects every DictionaryFile.
                        profileType.DictionaryFile = childNode.ReadStringType();
                        break;
                    case "DiagFile":
                        profileType.DiagFile = childNode.ReadStringType();
                        break;
                    case "DiagMessages":
                        // In a module profile, every DiagMessages element is kept in a collection.
                        // A device profile holds a single DiagnosticsType, and a repeated element
                        // replaces it.
                        DiagnosticsType diagnosticsType = new DiagnosticsType();
                        ReadDiagnosticsType(childNode, diagnosticsType);
                        if (profileType.DiagMessages == null) { profileType.DiagMessages = new System.Collections.ObjectModel.ObservableCollection<DiagnosticsType>(); };
                        profileType.DiagMessages.Add(diagnosticsType);
                        break;

                    case "Dictionary":
                        DictionaryType dictionaryType = new DictionaryType();
                        ReadDictionaryType(childNode, dictionaryType);
                        profileType.Dictionary = dictionaryType;
                        break;
                    case "ProfileNo":
                        profileType.ProfileNo = childNode.ReadInt();
                        break;
                    case "VendorSpecific":

                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        profileType.VendorSpecific = vendorSpecificType;
                        break;
                }
            }
        }

        /// <summary>
        /// Called once per ChannelInfo element; ReadProfileType keeps only the last object.
        /// </summary>
        private static void ReadProfileTypeChannelInfo(XmlNode node, ProfileTypeChannelInfo profileTypeChannelInfo)
        {
            // Attributes
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "OverwrittenByModule":
                            profileTypeChannelInfo.OverwrittenByModule = attribute.ReadBooleanType();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "ProfileNo":
                        profileTypeChannelInfo.ProfileNo = childNode.ReadInt();
                        break;
                    case "AddInfo":
                        profileTypeChannelInfo.AddInfo = childNode.ReadInt();
                        break;
                    case "DisplayName":
                        // DisplayName is plain text here, so the last one read remains. The
                        // device-profile ChannelInfo applies the language rule instead.
                        profileTypeChannelInfo.DisplayName = childNode.ReadStringType();
                        break;
                }
            }
        }

        /// <summary>
        /// Appends one PropertyType per Property child; called for data types and dictionary
        /// objects.
        /// </summary>
        private static void ReadProperties(XmlNode node, Properties properties)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Property":
                        PropertyType propertyType = new PropertyType();
                        ReadPropertyType(childNode, propertyType);
                        if (properties.Property == null) { properties.Property = new System.Collections.ObjectModel.ObservableCollection<PropertyType>(); };
                        properties.Property.Add(propertyType);
                        break;
                }
            }
        }

        /// <summary>
        /// Fills one property from Name, Value and Desc children; attributes are not read.
        /// ReadProperties appends the result, while ReadSubItemType stores a single one.
        /// </summary>
        private static void ReadPropertyType(XmlNode node, PropertyType propertyType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Name":
                        propertyType.Name = childNode.ReadStringType();
                        break;
                    case "Value":
                        propertyType.Value = childNode.ReadStringType();
                        break;
                    case "Desc":
                        UInt32 langId;
                        string desc = childNode.ReadNameType(out langId);

                        // Desc follows the language rule, while Name and Value above are plain
                        // text where the last one read remains.
                        if (string.IsNullOrEmpty(propertyType.Desc) || langId == PreferedLanguage)
                        {
                            propertyType.Desc = desc;
                        }
                        break;
                }
            }
        }

        private static void ReadShiftTimeSync1Class(XmlNode node, ShiftTimeSync1Class shiftTimeSync1Class)
        {
            // The element text is the Sync1 shift time. Input, the delay times and Factor come
            // from optional attributes.
            shiftTimeSync1Class.ShiftTimeSync1 = node.ReadInt();

            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Input":
                            shiftTimeSync1Class.Input=attribute.ReadBooleanType();
                            break;
                        case "InputDelayTime":
                            shiftTimeSync1Class.InputDelayTime = attribute.ReadInt();
                            break;
                        case "OutputDelayTime":
                            shiftTimeSync1Class.OutputDelayTime = attribute.ReadInt();
                            break;
                        case "Factor":
                            shiftTimeSync1Class.Factor = attribute.ReadInt();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one SlotGroupData: the SlotGroup attribute through ReadHexDecValue, Name as plain
        /// text without the language rule, and ImageFile16x14 and ImageData16x14, but not
        /// Image16x14.
        /// </summary>
        private static void ReadSlotGroupData(XmlNode node, SlotGroupData slotGroupData)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "SlotGroup":
                            slotGroupData.SlotGroup = attribute.ReadHexDecValue();
                            break;
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // Name is plain text here, unlike the SlotSelections Name, which is chosen by
                    // language.
                    case "Name":
                        slotGroupData.Name = childNode.ReadStringType();
                        break;
                    case "ImageFile16x14":
                        slotGroupData.ImageFile16x14 = childNode.ReadStringType();
                        break;
                    case "ImageData16x14":
                        slotGroupData.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one SlotSelections element: Name by language and ModuleIdent through
        /// ReadHexDecValue.
        /// </summary>
        private static void ReadSlotSelections(XmlNode node, SlotSelections slotSelections)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Name":
                        UInt32 langId;
                        string name = childNode.ReadNameType(out langId);

                        // The selection Name follows the language rule.
                        if (string.IsNullOrEmpty(slotSelections.Name) || langId == PreferedLanguage)
                        {
                            slotSelections.Name = name;
                        }
                        break;
                    // ModuleIdent is single-valued, so with several ModuleIdent children a
                    // selection holds only the last.
                    case "ModuleIdent":
                        slotSelections.ModuleIdent = childNode.ReadHexDecValue();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one Slot: eight attributes, seven through ReadHexDecValue and TreeView as a token,
        /// then one ModuleIdent, one ModuleClass and the image forms.
        /// </summary>
        private static void ReadSlotType(XmlNode node, SlotType slotType)
        {
            // Attributes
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

            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    // ModuleIdent is single-valued here, so a Slot with two ModuleIdent children
                    // keeps only the second with its Default.
                    case "ModuleIdent":
                        ModuleIdent moduleIdent = new ModuleIdent();
                        ReadModuleIdent(childNode, moduleIdent);
                        slotType.ModuleIdent = moduleIdent;
                        break;

                    // ModuleClass is single-valued; a repeated one replaces the earlier object.
                    case "ModuleClass":
                        ModuleClass moduleClass = new ModuleClass();
                        ReadModuleClass(childNode, moduleClass);
                        slotType.ModuleClass = moduleClass;
                        break;

                    case "Image16x14":
                        slotType.Image16x14 = childNode.ReadStringType();
                        break;

                    case "ImageFile16x14":
                        slotType.ImageFile16x14 = childNode.ReadStringType();
                        break;

                    case "ImageData16x14":
                        slotType.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a device's SoE element: ChannelCount through ReadInt and DriveFollowsBit3Support
        /// as a boolean attribute, then DiagFile strings appended, DiagMessages single and InitCmd
        /// appended.
        /// </summary>
        private static void ReadSoE(XmlNode node, SoE soE)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        // ChannelCount is stored as given; it is not compared with any profile's
                        // channel count.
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
                        if (soE.DiagFile == null)
                        {
                            soE.DiagFile = new System.Collections.ObjectModel.ObservableCollection<string>();
                        }
                        // Every DiagFile string is kept, in document order.
                        soE.DiagFile.Add(childNode.ReadStringType());
                        break;

                    // SoE keeps one DiagnosticsType; a repeated DiagMessages replaces it.
                    case "DiagMessages":
                        DiagnosticsType diagMessages = new DiagnosticsType();
                        ReadDiagnosticsType(childNode, diagMessages);
                        soE.DiagMessages = diagMessages;
                        break;

                    case "InitCmd":
                        SoEInitCmd initCmd = new SoEInitCmd();
                        ReadSoEInitCmd(childNode, initCmd);
                        if (soE.InitCmd == null) { soE.InitCmd = new System.Collections.ObjectModel.ObservableCollection<SoEInitCmd>(); };
                        soE.InitCmd.Add(initCmd);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one SoE InitCmd: Comment as text, IDN through ReadInt, Data through ReadHexBinary
        /// and Transition as a token. Attributes of the element are not read.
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

                    // IDN is stored as the integer ReadInt returns.
                    case "IDN":
                        soEInitCmd.IDN = childNode.ReadInt();
                        break;

                    case "Data":
                        soEInitCmd.Data = childNode.ReadHexBinary();
                        break;

                    case "Transition":
                        soEInitCmd.Transition = childNode.ReadNMTokenType();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads four timeouts through ReadInt. Each is single-valued and keeps its starting value
        /// when the element is absent.
        /// </summary>
        private static void ReadStateMachineTimeout(XmlNode node, StateMachineTimeout stateMachineTimeout)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "BackToInitTimeout":
                        stateMachineTimeout.BackToInitTimeout = childNode.ReadInt();
                        break;

                    case "BackToSafeopTimeout":
                        stateMachineTimeout.BackToSafeopTimeout = childNode.ReadInt();
                        break;

                    case "PreopTimeout":
                        stateMachineTimeout.PreopTimeout = childNode.ReadInt();
                        break;

                    // The SafeopOpTimeout element fills the property named SafeopOpTimout.
                    case "SafeopOpTimeout":
                        stateMachineTimeout.SafeopOpTimout = childNode.ReadInt();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one SubItem of a data type; ReadDataTypeType appends it. SubIdx, DefaultValue,
        /// MinValue and MaxValue go through ReadHexDecValue, BitOffs and BitSize through ReadInt,
        /// DefaultData through ReadHexBinary, and Flags, Property and Xml through their own
        /// readers.
        /// </summary>
        private static void ReadSubItemType(XmlNode node, SubItemType subItemType)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);

                        // Comment and DisplayName follow the language rule; Name below is plain
                        // text.
                        if (string.IsNullOrEmpty(subItemType.Comment) || langIdComment == PreferedLanguage)
                        {
                            subItemType.Comment = comment;
                        }
                        break;

                    case "DisplayName":
                        UInt32 langIdDisplayName;
                        string displayName = childNode.ReadNameType(out langIdDisplayName);

                        if (string.IsNullOrEmpty(subItemType.DisplayName) || langIdDisplayName == PreferedLanguage)
                        {
                            subItemType.DisplayName = displayName;
                        }
                        break;

                    // Name is plain text, so with two Name children the second stays.
                    case "Name":
                        subItemType.Name = childNode.ReadStringType();
                        break;

                    case "SubIdx":
                        subItemType.SubIdx = childNode.ReadHexDecValue();
                        break;

                    case "BitOffs":
                        subItemType.BitOffs = childNode.ReadInt();
                        break;

                    case "BitSize":
                        subItemType.BitSize = childNode.ReadInt();
                        break;

                    case "Flags":
                        SubItemTypeFlags subItemTypeFlags = new SubItemTypeFlags();
                        ReadSubItemTypeFlags(childNode, subItemTypeFlags);
                        subItemType.Flags = subItemTypeFlags;
                        break;

                    case "DefaultData":
                        subItemType.DefaultData = childNode.ReadHexBinary();
                        break;

                    case "DefaultValue":
                        subItemType.DefaultValue = childNode.ReadHexDecValue();
                        break;

                    case "DefaultString":
                        subItemType.DefaultString = childNode.ReadStringType();
                        break;

                    case "MinValue":
                        subItemType.MinValue = childNode.ReadHexDecValue();
                        break;

                    case "MaxValue":
                        subItemType.MaxValue = childNode.ReadHexDecValue();
                        break;

                    case "Type":
                        subItemType.Type = childNode.ReadStringType();
                        break;

                    case "Property":
                        PropertyType property = new PropertyType();
                        ReadPropertyType(childNode, property);
                        // A SubItem holds one PropertyType, read by the same reader that
                        // Properties uses for each of its items.
                        subItemType.Property = property;
                        break;

                    case "Xml":
                        XmlType xmlType = new XmlType();
                        ReadXmlType(childNode, xmlType);
                        subItemType.Xml = xmlType;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a sub-item's Flags into a SubItemTypeFlags. Each recognised child is
        /// single-valued, so the last one of a name wins.
        /// </summary>
        private static void ReadSubItemTypeFlags(XmlNode node, SubItemTypeFlags subItemTypeFlags)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Access":
                        AccessType accessType = new AccessType();
                        ReadAccessType(childNode, accessType);
                        subItemTypeFlags.Access = accessType;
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
        /// Raised by the EtherCATInfomation setter through OnNotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// propertyName defaults to the caller's member name through CallerMemberName. By the
        /// INotifyPropertyChanged convention, a null or empty name passed explicitly tells
        /// listeners that all properties changed.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            // The event field is null while no handler is attached, so it is checked before
            // raising.
            if (PropertyChanged != null)
            {
                // Handlers run synchronously on the thread that assigned the property, after
                // _etherCATInfo already holds the new value, so a handler reading
                // EtherCATInfomation sees the replacement.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Reads one UnitType: Index and NotationIndex through ReadHexDecValue, Name and Symbol as
        /// plain text.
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

        private static void ReadVendorSpecificType(XmlNode node, VendorSpecificType vendorSpecificType)
        {
            // Vendor-specific content is kept only as the string ReadStringType returns for the
            // element; its inner structure is not parsed here.
            vendorSpecificType.VendorSpecific = node.ReadStringType();
        }

        /// <summary>
        /// Reads the Vendor element for both root kinds. FileVersion is an integer attribute and
        /// UniqueName a string attribute; the children follow.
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
                        // FileVersion goes through ReadInt, unlike the root's Version, which is
                        // kept as text.
                        case "FileVersion":
                            vendorType.FileVersion = attribute.ReadInt();
                            break;

                        case "UniqueName":
                            vendorType.UniqueName = attribute.ReadStringType();
                            break;
                    }
                }
            }

            // Child elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Comment":
                        UInt32 langIdComment;
                        string comment = childNode.ReadNameType(out langIdComment);
                        // Comment, Name, URL and DescriptionURL each choose their language
                        // separately.
                        if (string.IsNullOrEmpty(vendorType.Comment) || langIdComment == PreferedLanguage)
                        {
                            vendorType.Comment = comment;
                        }
                        break;

                    // Id goes through ReadHexDecValue and is single-valued.
                    case "Id":
                        vendorType.Id = childNode.ReadHexDecValue();
                        break;

                    case "Name":
                        UInt32 langIdLang;
                        string name = childNode.ReadNameType(out langIdLang);
                        if (string.IsNullOrEmpty(vendorType.Name) || langIdLang == PreferedLanguage)
                        {
                            vendorType.Name = name;
                        }
                        break;

                    case "URL":
                        UInt32 langIdUrl;
                        string url = childNode.ReadNameType(out langIdUrl);
                        if (string.IsNullOrEmpty(vendorType.URL) || langIdUrl == PreferedLanguage)
                        {
                            vendorType.URL = url;
                        }
                        break;

                    // The vendor keeps the three image forms in separate properties, as devices
                    // and groups do.
                    case "Image16x14":
                        vendorType.Image16x14 = childNode.ReadStringType();
                        break;

                    case "ImageFile16x14":
                        vendorType.ImageFile16x14 = childNode.ReadStringType();
                        break;

                    case "DescriptionURL":
                        UInt32 langIdDesc;
                        string descURL = childNode.ReadNameType(out langIdDesc);

                        if (string.IsNullOrEmpty(vendorType.DescriptionURL) || langIdDesc == PreferedLanguage)
                        {
                            vendorType.DescriptionURL = descURL;
                        }
                        break;

                    case "VendorSpecific":

                        VendorSpecificType vendorSpecificType = new VendorSpecificType();
                        ReadVendorSpecificType(childNode, vendorSpecificType);
                        vendorType.VendorSpecific = vendorSpecificType;
                        break;

                    case "ImageData16x14":
                        vendorType.ImageData16x14 = childNode.ReadImageDataType();
                        break;
                }
            }
        }

        private static void ReadVoE(XmlNode node, VoE voE)
        {
            // Only the string ReadStringType returns for the VoE element is kept; its attributes
            // and children are not read.
            voE.VoEData = node.ReadStringType();
        }

        private static void ReadXmlType(XmlNode node, XmlType xmlType)
        {
            // The Xml element is kept as the string ReadStringType returns and is not parsed
            // further.
            xmlType.Xml = node.ReadStringType();
        }
    }
}
