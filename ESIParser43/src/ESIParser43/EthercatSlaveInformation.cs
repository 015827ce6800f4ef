/*
 * Parses an EtherCAT slave information XML stream into the EtherCATInfo object graph held by
 * EtherCATInfomation. The constructor loads the stream into an XmlDocument and sends the root
 * element to ReadEtherCATInfo or ReadEtherCATModule. It then passes the filled object to
 * ExternalDictionaryLoader. Each private static Read method takes one XML node and the model
 * object it fills, reads the attributes and child elements it knows by exact name, and recurses
 * into the matching Read method for nested elements. Repeated elements are appended to collections
 * created on first use, and single elements are overwritten by later ones. Localized texts follow
 * the PreferedLanguage rule, and unknown names are skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
	/// <summary>
	/// All parsing happens inside the constructor, so a malformed or rejected file surfaces as an
	/// exception from new rather than as a half-filled instance. Nothing in this class calls
	/// OnNotifyPropertyChanged, so PropertyChanged is never raised by the parsing itself.
	/// </summary>
	public class EthercatSlaveInformation : INotifyPropertyChanged
	{
		/// <summary>
		/// 1033 is the Windows locale id for English (United States). The readers below compare
		/// linkId with PreferedLanguage. No comparison in this file uses
		/// any other id from this list.
		/// </summary>
		private const uint PreferedLanguage = 1033u;

		/// <summary>
		/// The remaining constants pair locale names with Windows locale ids. English_United_States
		/// holds the same value as PreferedLanguage.
		/// </summary>
		private const uint English_Australia = 3081u;

		private const uint English_United_States = 1033u;

		private const uint English_United_Kingdom = 2057u;

		private const uint German_Germany = 1031u;

		private const uint German_Switzerland = 2055u;

		private const uint French_France = 1036u;

		private const uint French_Canada = 3084u;

		private const uint Chinese_Hong_Kong_SAR = 3076u;

		private const uint Chinese_PRC = 2052u;

		private const uint Chinese_Singapore = 4100u;

		private const uint Chinese_Taiwan = 1028u;

		private const uint Japanese = 1041u;

		private const uint Dutch_Netherlands = 1043u;

		private const uint Italian_Italy = 1040u;

		private const uint Catalan = 1027u;

		private const uint Norwegian_Bokmal = 1044u;

		private const uint Norwegian_Nynorsk = 2068u;

		private const uint Portuguese_Portugal = 2070u;

		private const uint Swedish = 1053u;

		private const uint Spanish_Traditional_Sort = 1034u;

		private const uint Russian = 1049u;

		/// <summary>
		/// Get-only and created with the instance, so it is never null. The constructor fills this
		/// same object in place; it never swaps in another one.
		/// </summary>
		public EtherCATInfo EtherCATInfomation { get; } = new EtherCATInfo();


		/// <summary>
		/// Raised only through OnNotifyPropertyChanged; subscribers attached after construction see
		/// no events from the parse, which finishes before the constructor returns.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The XML is read from stream at its current position, and the stream is not disposed
		/// here, so the caller keeps ownership. filePath is only stored. Exceptions from
		/// XmlDocument.Load for malformed XML, and those thrown by the readers, propagate unchanged
		/// out of the constructor.
		/// </summary>
		public EthercatSlaveInformation(Stream stream, string filePath)
		{
			// Stored before any reader runs, so the path is already on the info object when
			// ExternalDictionaryLoader receives it at the end.
			EtherCATInfomation.FilePath = filePath;
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, XmlDocument does not fetch external DTDs or entity content
			// referenced by the document while loading.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(stream);
			// Becomes true once either kind of root element has been read. It drives both the
			// duplicate check and the final check that something was found.
			bool infoFound = false;
			// Document-level ChildNodes also holds the XML declaration, comments and processing
			// instructions. Their names, such as #comment, match neither branch and are skipped by
			// the continue below.
			foreach (XmlNode childNode in xmlDocument.ChildNodes)
			{
				// Lower-casing with the invariant culture makes only the root name
				// case-insensitive: EtherCATInfo, ETHERCATINFO and ethercatinfo all match. Every
				// nested element and attribute below is compared with exact, case-sensitive ==.
				string rootName = childNode.Name.ToLower(CultureInfo.InvariantCulture);
				if (rootName != null)
				{
					if (rootName == "ethercatinfo")
					{
						// infoFound is also set by an EtherCATModule root, so an EtherCATInfo root
						// met after any earlier root of either kind throws here instead of being
						// read.
						if (infoFound)
						{
							throw new Exception("Ethercat information already provided.");
						}
						ReadEtherCATInfo(childNode, EtherCATInfomation);
						infoFound = true;
						continue;
					}
					// Any other document-level node is skipped. Only ethercatmodule continues on
					// to the module reader below.
					if (!(rootName == "ethercatmodule"))
					{
						continue;
					}
				}
				// A module root fills Vendor and merges Modules into
				// EtherCATInfomation.Descriptions, and it counts as information found.
				ReadEtherCATModule(childNode, EtherCATInfomation);
				infoFound = true;
			}
			// A stream with neither root element, for example one whose document element has
			// another name, is rejected after the loop.
			if (!infoFound)
			{
				throw new Exception("No ethercat information provided.");
			}
			// Runs once, after the whole tree has been read, so it receives EtherCATInfomation
			// with every root already parsed and FilePath set.
			ExternalDictionaryLoader.ReadExternalDictionaries(EtherCATInfomation);
		}

		/// <summary>
		/// CallerMemberName makes the compiler pass the calling member's name when no argument is
		/// given, so a property setter can call this with no arguments.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// With no subscribers the event field is null, and raising is skipped.
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Takes the element's own text as Access, then the optional ReadRestrictions and
		/// WriteRestrictions attributes as NMTOKEN values. Object flags and subitem flags both use
		/// it for their Access child.
		/// </summary>
		private static void ReadAccessType(XmlNode node, AccessType accessType)
		{
			// Read before the attribute check, so Access is set even when there are no attributes
			// to read.
			accessType.Access = node.ReadStringType();
			// Attributes is null only for nodes that are not elements. For an element without
			// attributes it is an empty collection, and the loop simply does not run.
			if (node.Attributes == null)
			{
				return;
			}
			// Names are matched exactly. Any other attribute, including namespace declarations,
			// which XmlDocument exposes as attributes, is ignored.
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "ReadRestrictions")
					{
						accessType.ReadRestrictions = attribute.ReadNMTokenType();
						continue;
					}
					if (name == "WriteRestrictions")
					{
						accessType.WriteRestrictions = attribute.ReadNMTokenType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Reads the three boolean attributes, then collects each InitCmd child in document order.
		/// AoE.InitCmd stays null rather than empty when no InitCmd child exists, so consumers must
		/// check for null.
		/// </summary>
		private static void ReadAoE(XmlNode node, AoE aoE)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (name == "AdsRouter")
						{
							aoE.AdsRouter = attribute.ReadBooleanType();
							continue;
						}
						if (name == "GenerateOwnNetId")
						{
							aoE.GenerateOwnNetId = attribute.ReadBooleanType();
							continue;
						}
						if (name == "InitializeOwnNetId")
						{
							aoE.InitializeOwnNetId = attribute.ReadBooleanType();
							continue;
						}
					}
				}
			}
			// Only InitCmd children are read. Whitespace text, comments and elements with other
			// names are skipped.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "InitCmd")
				{
					var aoEInitCmd = new AoEInitCmd();
					ReadAoEInitCmd(childNode, aoEInitCmd);
					// The collection is created on the first InitCmd. An AoE element with none
					// leaves the property null.
					if (aoE.InitCmd == null)
					{
						aoE.InitCmd = new ObservableCollection<AoEInitCmd>();
					}
					aoE.InitCmd.Add(aoEInitCmd);
				}
			}
		}

		/// <summary>
		/// Reads the Comment, Data and Transition children; Data is parsed as hex binary. A
		/// repeated child overwrites the earlier value, and no attributes are read.
		/// </summary>
		private static void ReadAoEInitCmd(XmlNode node, AoEInitCmd aoEInitCmd)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					// The negated tests form an if-else chain. A name that fails a test is tried
					// against the next one, and the else branch of each test handles the name that
					// test rejected. Here Comment reaches the outer else, Data the middle else,
					// and Transition the innermost if.
					if (!(name == "Comment"))
					{
						if (!(name == "Data"))
						{
							if (name == "Transition")
							{
								aoEInitCmd.Transition = childNode.ReadNMTokenType();
							}
						}
						else
						{
							aoEInitCmd.Data = childNode.ReadHexBinary();
						}
					}
					else
					{
						aoEInitCmd.Comment = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Reads Elements and LBound as integers. A missing child leaves that member at whatever
		/// ArrayInfoType starts with, and a repeated one overwrites.
		/// </summary>
		private static void ReadArrayInfoType(XmlNode node, ArrayInfoType arrayInfoType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Elements"))
					{
						if (name == "LBound")
						{
							arrayInfoType.LBound = childNode.ReadInt();
						}
					}
					else
					{
						arrayInfoType.Elements = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Reads the Idx attribute as a string, then the localized Cause and Remedy texts. Several
		/// CauseRemedy elements under one DiagMessage become separate entries.
		/// </summary>
		private static void ReadCauseRemedy(XmlNode node, CauseRemedy causeRemedy)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "Idx")
					{
						causeRemedy.Idx = attribute.ReadStringType();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Cause"))
					{
						if (name == "Remedy")
						{
							uint linkId;
							string remedyText = childNode.ReadNameType(out linkId);
							// Remedy follows the localized-text rule used across these readers.
							// The first text is taken while the field is still null or empty, and
							// later texts replace it only when their linkId equals
							// PreferedLanguage. Example: ids 1031 then 1033 end with the 1033
							// text; 1033 then 1031 keep the 1033 text; 1031 then 1036 keep the
							// 1031 text; two 1033 texts leave the second. An empty first text does
							// not block the next one, because IsNullOrEmpty treats it as unset.
							if (string.IsNullOrEmpty(causeRemedy.Remedy) || linkId == PreferedLanguage)
							{
								causeRemedy.Remedy = remedyText;
							}
						}
					}
					else
					{
						uint linkId;
						string causeText = childNode.ReadNameType(out linkId);
						// Cause uses the same preferred-language rule as Remedy, independently.
						// Cause may therefore come from the 1033 entry while Remedy comes from the
						// first entry present.
						if (string.IsNullOrEmpty(causeRemedy.Cause) || linkId == PreferedLanguage)
						{
							causeRemedy.Cause = causeText;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the OverwrittenByModule flag, the ProfileNo and AddInfo integers, and a localized
		/// DisplayName. It fills one entry of the device profile's ChannelInfo list.
		/// </summary>
		private static void ReadChannelInfo(XmlNode node, ChannelInfo channelInfo)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "OverwrittenByModule")
					{
						channelInfo.OverwrittenByModule = attribute.ReadBooleanType();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "ProfileNo"))
					{
						if (!(name == "AddInfo"))
						{
							if (name == "DisplayName")
							{
								uint linkId;
								string displayNameText = childNode.ReadNameType(out linkId);
								// DisplayName takes the preferred-language text when one exists,
								// otherwise the first non-empty one.
								if (string.IsNullOrEmpty(channelInfo.DisplayName) || linkId == PreferedLanguage)
								{
									channelInfo.DisplayName = displayNameText;
								}
							}
						}
						else
						{
							channelInfo.AddInfo = childNode.ReadInt();
						}
					}
					else
					{
						channelInfo.ProfileNo = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Reads CoE's attributes, mostly booleans plus the DS402Channels integer and the EdsFile
		/// string. It then collects InitCmd and Object children into two separate lists, each
		/// created on first use.
		/// </summary>
		private static void ReadCoE(XmlNode node, CoE coE)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (name == "CompleteAccess")
						{
							coE.CompleteAccess = attribute.ReadBooleanType();
							continue;
						}
						if (name == "DiagHistory")
						{
							coE.DiagHistory = attribute.ReadBooleanType();
							continue;
						}
						if (name == "DS402Channels")
						{
							coE.DS402Channels = attribute.ReadInt();
							continue;
						}
						if (name == "EdsFile")
						{
							coE.EdsFile = attribute.ReadStringType();
							continue;
						}
						if (name == "PdoAssign")
						{
							coE.PdoAssign = attribute.ReadBooleanType();
							continue;
						}
						if (name == "PdoConfig")
						{
							coE.PdoConfig = attribute.ReadBooleanType();
							continue;
						}
						if (name == "PdoUpload")
						{
							coE.PdoUpload = attribute.ReadBooleanType();
							continue;
						}
						if (name == "SdoInfo")
						{
							coE.SdoInfo = attribute.ReadBooleanType();
							continue;
						}
						if (name == "SegmentedSdo")
						{
							coE.SegmentedSdo = attribute.ReadBooleanType();
							continue;
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					// An element that is not InitCmd is handled in this branch, and the continue
					// then skips the InitCmd code below. Object children are collected; any other
					// name is dropped.
					if (!(childName == "InitCmd"))
					{
						if (childName == "Object")
						{
							var coeObject = new CoEObject();
							ReadCoEObject(childNode, coeObject);
							if (coE.Object == null)
							{
								coE.Object = new ObservableCollection<CoEObject>();
							}
							coE.Object.Add(coeObject);
						}
						continue;
					}
					// Reached only for InitCmd children, because every other name left through the
					// continue above.
					var initCmd = new KSCoEInitCommand();
					ReadCoEInitCmd(childNode, initCmd);
					if (coE.InitCmd == null)
					{
						// InitCmd uses SmartCollection while Object uses ObservableCollection. The
						// created type has to match each property's declared type.
						coE.InitCmd = new SmartCollection<KSCoEInitCommand>();
					}
					coE.InitCmd.Add(initCmd);
				}
			}
		}

		/// <summary>
		/// Fills one device-level CoE init command. The attributes are Fixed, CompleteAccess and
		/// OverwrittenByModule flags; the children are Comment, AccessMode, Data, Index, SubIndex
		/// and Transition.
		/// </summary>
		private static void ReadCoEInitCmd(XmlNode node, KSCoEInitCommand coEInitCmd)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (!(name == "Fixed"))
						{
							if (!(name == "CompleteAccess"))
							{
								if (name == "OverwrittenByModule")
								{
									coEInitCmd.OverwrittenByModule = attribute.ReadBooleanType();
								}
							}
							else
							{
								coEInitCmd.CompleteAccess = attribute.ReadBooleanType();
							}
						}
						else
						{
							coEInitCmd.Fixed = attribute.ReadBooleanType();
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "Comment"))
					{
						if (!(childName == "AccessMode"))
						{
							if (!(childName == "Data"))
							{
								if (!(childName == "Index"))
								{
									if (!(childName == "SubIndex"))
									{
										if (childName == "Transition")
										{
											coEInitCmd.Transition = childNode.ReadNMTokenType();
										}
									}
									else
									{
										// SubIndex, like Index below, goes through
										// ReadHexDecValue. CoE Object entries read the same fields
										// with ReadInt.
										coEInitCmd.SubIndex = childNode.ReadHexDecValue();
									}
								}
								else
								{
									coEInitCmd.Index = childNode.ReadHexDecValue();
								}
							}
							else
							{
								// One statement attaches a new CoEInitCmdData to the command and
								// keeps it in a local for reading. A second Data child replaces
								// the first object.
								CoEInitCmdData coEInitCmdData = (coEInitCmd.Data = new CoEInitCmdData());
								ReadCoEInitCmdData(childNode, coEInitCmdData);
							}
						}
						else
						{
							// AccessMode is read with ReadInt, the only integer child of an init
							// command.
							coEInitCmd.AccessMode = childNode.ReadInt();
						}
					}
					else
					{
						coEInitCmd.Comment = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Used for both device and module CoE init commands. It takes the element text as hex
		/// binary and then the optional AdaptAutomatically flag.
		/// </summary>
		private static void ReadCoEInitCmdData(XmlNode node, CoEInitCmdData coEInitCmdData)
		{
			// The payload is read before the attribute check, so Data is set even when no
			// attributes exist.
			coEInitCmdData.Data = node.ReadHexBinary();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				if (attribute.Name == "AdaptAutomatically")
				{
					coEInitCmdData.AdaptAutomatically = attribute.ReadBooleanType();
				}
			}
		}

		/// <summary>
		/// Reads one CoE Object entry: a Comment string, Data as hex binary, and Index and SubIndex
		/// as integers. A repeated child overwrites the earlier value.
		/// </summary>
		private static void ReadCoEObject(XmlNode node, CoEObject coEObject)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Comment"))
					{
						if (!(name == "Data"))
						{
							if (!(name == "Index"))
							{
								if (name == "SubIndex")
								{
									// Uses ReadInt, whereas CoE init commands read Index and
									// SubIndex with ReadHexDecValue. Text is therefore handled by
									// whichever parsing ReadInt applies.
									coEObject.SubIndex = childNode.ReadInt();
								}
							}
							else
							{
								coEObject.Index = childNode.ReadInt();
							}
						}
						else
						{
							coEObject.Data = childNode.ReadHexBinary();
						}
					}
					else
					{
						coEObject.Comment = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// The element text is the SYNC1 cycle time, read with ReadInt. The Factor attribute is
		/// read separately, and no other attribute is looked at.
		/// </summary>
		private static void ReadCycleTimeSync1Class(XmlNode node, CycleTimeSync1Class cycleTimeSync1Class)
		{
			cycleTimeSync1Class.CycleTimeSync1 = node.ReadInt();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				if (attribute.Name == "Factor")
				{
					cycleTimeSync1Class.Factor = attribute.ReadInt();
				}
			}
		}

		/// <summary>
		/// Reads one DataType definition. Name and BaseType are strings, Index goes through
		/// ReadHexDecValue and BitSize through ReadInt. SubItem and EnumInfo repeat into lists, and
		/// ArrayInfo, Properties and Xml are single objects. Comment follows the preferred-language
		/// rule.
		/// </summary>
		private static void ReadDataTypeType(XmlNode node, DataTypeType dataTypeType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "Index"))
						{
							if (!(name == "BitSize"))
							{
								if (!(name == "BaseType"))
								{
									if (!(name == "ArrayInfo"))
									{
										if (!(name == "SubItem"))
										{
											if (!(name == "Comment"))
											{
												if (!(name == "EnumInfo"))
												{
													if (!(name == "Properties"))
													{
														if (name == "Xml")
														{
															var xmlType = new XmlType();
															ReadXmlType(childNode, xmlType);
															// Xml, Properties and ArrayInfo each hold one
															// object, so a later element of the same name
															// replaces the earlier one.
															dataTypeType.Xml = xmlType;
														}
													}
													else
													{
														var properties = new Properties();
														ReadProperties(childNode, properties);
														dataTypeType.Properties = properties;
													}
												}
												else
												{
													var enumInfoType = new EnumInfoType();
													ReadEnumInfoType(childNode, enumInfoType);
													// EnumInfo entries are kept in document order. The
													// list stays null when the data type has none.
													if (dataTypeType.EnumInfo == null)
													{
														dataTypeType.EnumInfo = new ObservableCollection<EnumInfoType>();
													}
													dataTypeType.EnumInfo.Add(enumInfoType);
												}
											}
											else
											{
												uint linkId;
												string commentText = childNode.ReadNameType(out linkId);
												// Comment uses the preferred-language rule: first
												// non-empty text, replaced only by a
												// PreferedLanguage text.
												if (string.IsNullOrEmpty(dataTypeType.Comment) || linkId == PreferedLanguage)
												{
													dataTypeType.Comment = commentText;
												}
											}
										}
										else
										{
											var subItemType = new SubItemType();
											ReadSubItemType(childNode, subItemType);
											if (dataTypeType.SubItem == null)
											{
												// SubItem entries keep document order, which is the
												// order in which consumers will see the structure's
												// members.
												dataTypeType.SubItem = new ObservableCollection<SubItemType>();
											}
											dataTypeType.SubItem.Add(subItemType);
										}
									}
									else
									{
										var arrayInfoType = new ArrayInfoType();
										ReadArrayInfoType(childNode, arrayInfoType);
										dataTypeType.ArrayInfo = arrayInfoType;
									}
								}
								else
								{
									dataTypeType.BaseType = childNode.ReadStringType();
								}
							}
							else
							{
								dataTypeType.BitSize = childNode.ReadInt();
							}
						}
						else
						{
							// Index uses ReadHexDecValue, unlike BitSize below, which uses
							// ReadInt.
							dataTypeType.Index = childNode.ReadHexDecValue();
						}
					}
					else
					{
						dataTypeType.Name = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Fills Devices, Groups and Modules from their container elements. Each container is a new
		/// object, so a repeated container replaces the earlier one rather than merging with it.
		/// </summary>
		private static void ReadDescription(XmlNode node, Description description)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Devices"))
					{
						if (!(name == "Groups"))
						{
							if (name == "Modules")
							{
								var modules = new Modules();
								ReadModules(childNode, modules);
								// A second Modules element here replaces the first, which is
								// unlike ReadEtherCATModule, where Modules elements are added to
								// an existing Modules object.
								description.Modules = modules;
							}
						}
						else
						{
							var groups = new Groups();
							ReadGroups(childNode, groups);
							description.Groups = groups;
						}
					}
					else
					{
						var devices = new Devices();
						ReadDevices(childNode, devices);
						// The new Devices object is assigned after it is filled. If several
						// Devices elements occur, only the last one's devices remain on the
						// description.
						description.Devices = devices;
					}
				}
			}
		}

		/// <summary>
		/// Reads Name, Description and Value as plain strings, with no language rule, and an
		/// optional Register block.
		/// </summary>
		private static void ReadDeviceFeature(XmlNode node, DeviceFeature deviceFeature)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "Description"))
						{
							if (!(name == "Value"))
							{
								if (name == "Register")
								{
									var deviceFeatureRegister = new DeviceFeatureRegister();
									ReadDeviceFeatureRegister(childNode, deviceFeatureRegister);
									deviceFeature.Register = deviceFeatureRegister;
								}
							}
							else
							{
								deviceFeature.Value = childNode.ReadStringType();
							}
						}
						else
						{
							deviceFeature.Description = childNode.ReadStringType();
						}
					}
					else
					{
						deviceFeature.Name = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Length and StartAddress are read with ReadInt, BitMask with ReadHexDecValue. A missing
		/// child leaves its member at its initial value.
		/// </summary>
		private static void ReadDeviceFeatureRegister(XmlNode node, DeviceFeatureRegister deviceFeatureRegister)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Length"))
					{
						if (!(name == "StartAddress"))
						{
							if (name == "BitMask")
							{
								deviceFeatureRegister.BitMask = childNode.ReadHexDecValue();
							}
						}
						else
						{
							deviceFeatureRegister.StartAddress = childNode.ReadInt();
						}
					}
					else
					{
						deviceFeatureRegister.Length = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Collects each Device child in document order into Devices.Device. The list is created on
		/// the first one and stays null when the container is empty.
		/// </summary>
		private static void ReadDevices(XmlNode node, Devices devices)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "Device")
				{
					var deviceType = new DeviceType();
					ReadDeviceType(childNode, deviceType);
					if (devices.Device == null)
					{
						devices.Device = new ObservableCollection<DeviceType>();
					}
					devices.Device.Add(deviceType);
				}
			}
		}

		/// <summary>
		/// Pretty-prints an XML string: it parses the text into an XElement and writes it back with
		/// three-space indents and no XML declaration. Nothing in this class calls it.
		/// </summary>
		private static string FormatXML(string xml)
		{
			var stringBuilder = new StringBuilder();
			// XElement.Parse throws XmlException for malformed text or text without exactly one
			// root element, and that exception reaches the caller.
			XElement xElement = XElement.Parse(xml);
			// OmitXmlDeclaration drops the encoding declaration, so the Encoding setting does not
			// show in the returned text. ConformanceLevel.Auto lets the writer accept the single
			// element being saved.
			var xmlWriterSettings = new XmlWriterSettings
			{
				IndentChars = "   ",
				Indent = true,
				ConformanceLevel = ConformanceLevel.Auto,
				OmitXmlDeclaration = true,
				Encoding = Encoding.UTF8
			};
			// Disposing the writer flushes its buffered output into stringBuilder. Reading the
			// builder before the using block ends could return incomplete text.
			using (XmlWriter writer = XmlWriter.Create(stringBuilder, xmlWriterSettings))
			{
				xElement.Save(writer);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Reads one Device: the Crc32, Invisible and Physics attributes, then a long chain of
		/// child elements. Fmmu, Sm, Su, Profile, RxPdo and TxPdo repeat into lists. The other
		/// children are single objects or strings, so a later one replaces an earlier one. Name,
		/// URL and Comment use the preferred-language rule.
		/// </summary>
		private static void ReadDeviceType(XmlNode node, DeviceType deviceType)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (name == "Crc32")
						{
							// Crc32 goes through ReadHexDecValue, like the other numeric
							// identifiers in these readers.
							deviceType.Crc32 = attribute.ReadHexDecValue();
							continue;
						}
						if (name == "Invisible")
						{
							deviceType.Invisible = attribute.ReadBooleanType();
							continue;
						}
						if (name == "Physics")
						{
							// The Physics attribute becomes a PhysicsTypeClass attached to
							// PhysicsForDatSerialize before it is filled. An XmlAttribute is an
							// XmlNode, so the node-based reader accepts it.
							PhysicsTypeClass physicsTypeClass = (deviceType.PhysicsForDatSerialize = new PhysicsTypeClass());
							ReadPhysicsTypeClass(attribute, physicsTypeClass);
							continue;
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					// The chain runs from Type through Info. Each negated test passes the name on
					// to the next one, and the matching else branch near the end of the method
					// handles it, so Type is handled at the very bottom.
					if (!(childName == "Type"))
					{
						if (!(childName == "Name"))
						{
							if (!(childName == "URL"))
							{
								if (!(childName == "GroupType"))
								{
									if (!(childName == "Profile"))
									{
										if (!(childName == "Fmmu"))
										{
											if (!(childName == "Sm"))
											{
												if (!(childName == "Su"))
												{
													if (!(childName == "Image16x14"))
													{
														if (!(childName == "ImageData16x14"))
														{
															if (!(childName == "ImageFile16x14"))
															{
																if (!(childName == "Dc"))
																{
																	if (!(childName == "Mailbox"))
																	{
																		if (!(childName == "Eeprom"))
																		{
																			if (!(childName == "SubDevice"))
																			{
																				if (!(childName == "HideType"))
																				{
																					if (!(childName == "AlternativeType"))
																					{
																						if (!(childName == "Comment"))
																						{
																							if (!(childName == "RxPdo"))
																							{
																								if (!(childName == "TxPdo"))
																								{
																									if (!(childName == "VendorSpecific"))
																									{
																										if (!(childName == "ESC"))
																										{
																											if (!(childName == "Slots"))
																											{
																												if (childName == "Info")
																												{
																													// Info is a single object; a second Info element
																													// replaces the first.
																													var infoType = new InfoType();
																													ReadInfoType(childNode, infoType);
																													deviceType.Info = infoType;
																												}
																											}
																											else
																											{
																												var deviceTypeSlots = new DeviceTypeSlots();
																												ReadDeviceTypeSlots(childNode, deviceTypeSlots);
																												// Slots holds one DeviceTypeSlots; its slots and
																												// groups are gathered inside ReadDeviceTypeSlots.
																												deviceType.Slots = deviceTypeSlots;
																											}
																										}
																										else
																										{
																											var deviceTypeESC = new DeviceTypeESC();
																											ReadDeviceTypeESC(childNode, deviceTypeESC);
																											deviceType.ESC = deviceTypeESC;
																										}
																									}
																									else
																									{
																										var kSVendorSpecificType = new KSVendorSpecificType();
																										ReadKSVendorSpecificType(childNode, kSVendorSpecificType);
																										// Device-level VendorSpecific uses
																										// KSVendorSpecificType, as modules do. ESC, Mailbox
																										// and other sections use VendorSpecificType.
																										deviceType.VendorSpecific = kSVendorSpecificType;
																									}
																								}
																								else
																								{
																									var txPdo = new PdoType();
																									ReadPdoType(childNode, txPdo);
																									if (deviceType.TxPdo == null)
																									{
																										deviceType.TxPdo = new ObservableCollection<PdoType>();
																									}
																									// TxPdo and RxPdo are kept in separate lists, each
																									// in document order and created on first use. The
																									// same PdoType reader fills both.
																									deviceType.TxPdo.Add(txPdo);
																								}
																							}
																							else
																							{
																								var rxPdo = new PdoType();
																								ReadPdoType(childNode, rxPdo);
																								if (deviceType.RxPdo == null)
																								{
																									deviceType.RxPdo = new ObservableCollection<PdoType>();
																								}
																								deviceType.RxPdo.Add(rxPdo);
																							}
																						}
																						else
																						{
																							uint linkId;
																							string commentText = childNode.ReadNameType(out linkId);
																							// Comment keeps the first non-empty text unless a
																							// PreferedLanguage text follows.
																							if (string.IsNullOrEmpty(deviceType.Comment) || linkId == PreferedLanguage)
																							{
																								deviceType.Comment = commentText;
																							}
																						}
																					}
																					else
																					{
																						var deviceTypeAlternativeType = new DeviceTypeAlternativeType();
																						ReadDeviceTypeAlternativeType(childNode, deviceTypeAlternativeType);
																						deviceType.AlternativeType = deviceTypeAlternativeType;
																					}
																				}
																				else
																				{
																					var deviceTypeHideType = new DeviceTypeHideType();
																					ReadDeviceTypeHideType(childNode, deviceTypeHideType);
																					deviceType.HideType = deviceTypeHideType;
																				}
																			}
																			else
																			{
																				var deviceTypeSubDevice = new DeviceTypeSubDevice();
																				ReadDeviceTypeSubDevice(childNode, deviceTypeSubDevice);
																				deviceType.SubDevice = deviceTypeSubDevice;
																			}
																		}
																		else
																		{
																			var eepromType = new EepromType();
																			ReadEepromType(childNode, eepromType);
																			deviceType.Eeprom = eepromType;
																		}
																	}
																	else
																	{
																		var deviceTypeMailbox = new DeviceTypeMailbox();
																		ReadDeviceTypeMailbox(childNode, deviceTypeMailbox);
																		deviceType.Mailbox = deviceTypeMailbox;
																	}
																}
																else
																{
																	var deviceTypeDc = new DeviceTypeDc();
																	ReadDeviceTypeDc(childNode, deviceTypeDc);
																	deviceType.Dc = deviceTypeDc;
																}
															}
															else
															{
																deviceType.ImageFile16x14 = childNode.ReadStringType();
															}
														}
														else
														{
															// ImageData16x14 goes through ReadImageDataType,
															// while Image16x14 and ImageFile16x14 are read as
															// plain strings.
															deviceType.ImageData16x14 = childNode.ReadImageDataType();
														}
													}
													else
													{
														deviceType.Image16x14 = childNode.ReadStringType();
													}
												}
												else
												{
													var deviceTypeSu = new DeviceTypeSu();
													ReadDeviceTypeSu(childNode, deviceTypeSu);
													if (deviceType.Su == null)
													{
														deviceType.Su = new ObservableCollection<DeviceTypeSu>();
													}
													deviceType.Su.Add(deviceTypeSu);
												}
											}
											else
											{
												var deviceTypeSm = new DeviceTypeSm();
												ReadDeviceTypeSm(childNode, deviceTypeSm);
												if (deviceType.Sm == null)
												{
													// Sm entries go into a SmartCollection, unlike Fmmu,
													// Su and Profile, which use ObservableCollection.
													// The created type must match the property.
													deviceType.Sm = new SmartCollection<DeviceTypeSm>();
												}
												deviceType.Sm.Add(deviceTypeSm);
											}
										}
										else
										{
											var deviceTypeFmmu = new DeviceTypeFmmu();
											ReadDeviceTypeFmmu(childNode, deviceTypeFmmu);
											if (deviceType.Fmmu == null)
											{
												deviceType.Fmmu = new ObservableCollection<DeviceTypeFmmu>();
											}
											// Fmmu entries keep document order. Each is validated
											// in ReadDeviceTypeFmmu, so one rejected entry aborts
											// the whole load.
											deviceType.Fmmu.Add(deviceTypeFmmu);
										}
									}
									else
									{
										var deviceTypeProfileType = new DeviceTypeProfileType();
										ReadDeviceTypeProfileType(childNode, deviceTypeProfileType);
										if (deviceType.Profile == null)
										{
											deviceType.Profile = new ObservableCollection<DeviceTypeProfileType>();
										}
										// A device can list several Profile elements. Each keeps
										// its own channels, dictionary and diagnostics.
										deviceType.Profile.Add(deviceTypeProfileType);
									}
								}
								else
								{
									deviceType.GroupType = childNode.ReadStringType();
								}
							}
							else
							{
								uint linkId2;
								string urlText = childNode.ReadNameType(out linkId2);
								// URL is localized like Name, so a URL for PreferedLanguage
								// replaces one taken earlier.
								if (string.IsNullOrEmpty(deviceType.URL) || linkId2 == PreferedLanguage)
								{
									deviceType.URL = urlText;
								}
							}
						}
						else
						{
							uint linkId3;
							string nameText = childNode.ReadNameType(out linkId3);
							if (string.IsNullOrEmpty(deviceType.Name) || linkId3 == PreferedLanguage)
							{
								// Device Name: first non-empty text, replaced only by a text whose
								// linkId is PreferedLanguage.
								deviceType.Name = nameText;
							}
						}
					}
					else
					{
						var deviceTypeType = new DeviceTypeType();
						ReadDeviceTypeType(childNode, deviceTypeType);
						// Type carries the product code and revision attributes, read in
						// ReadDeviceTypeType.
						deviceType.Type = deviceTypeType;
					}
				}
			}
		}

		/// <summary>
		/// The element text is the alternative type name. ProductCode and RevisionNo are attributes
		/// read with ReadHexDecValue.
		/// </summary>
		private static void ReadDeviceTypeAlternativeType(XmlNode node, DeviceTypeAlternativeType deviceTypeAlternativeType)
		{
			deviceTypeAlternativeType.AlternativeType = node.ReadStringType();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "ProductCode")
					{
						deviceTypeAlternativeType.ProductCode = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "RevisionNo")
					{
						deviceTypeAlternativeType.RevisionNo = attribute.ReadHexDecValue();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Reads the Dc element's boolean attributes, then collects each OpMode child in document
		/// order. OpMode stays null for a Dc element without modes.
		/// </summary>
		private static void ReadDeviceTypeDc(XmlNode node, DeviceTypeDc deviceTypeDc)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (!(name == "UnknownFRMW"))
						{
							if (!(name == "TimeLoopControlOnly"))
							{
								if (!(name == "Unknown64Bit"))
								{
									if (!(name == "PotentialReferenceClock"))
									{
										if (name == "ExternalRefClock")
										{
											deviceTypeDc.ExternalRefClock = attribute.ReadBooleanType();
										}
									}
									else
									{
										deviceTypeDc.PotentialReferenceClock = attribute.ReadBooleanType();
									}
								}
								else
								{
									deviceTypeDc.Unknown64Bit = attribute.ReadBooleanType();
								}
							}
							else
							{
								deviceTypeDc.TimeLoopControlOnly = attribute.ReadBooleanType();
							}
						}
						else
						{
							deviceTypeDc.UnknownFRMW = attribute.ReadBooleanType();
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "OpMode")
				{
					var opMode = new OpMode();
					ReadOpMode(childNode, opMode);
					if (deviceTypeDc.OpMode == null)
					{
						deviceTypeDc.OpMode = new ObservableCollection<OpMode>();
					}
					deviceTypeDc.OpMode.Add(opMode);
				}
			}
		}

		/// <summary>
		/// Reg0108, Reg0400, Reg0410 and Reg0420 are read with ReadHexDecValue. VendorSpecific is
		/// kept as one VendorSpecificType.
		/// </summary>
		private static void ReadDeviceTypeESC(XmlNode node, DeviceTypeESC deviceTypeESC)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Reg0108"))
					{
						if (!(name == "Reg0400"))
						{
							if (!(name == "Reg0410"))
							{
								if (!(name == "Reg0420"))
								{
									if (name == "VendorSpecific")
									{
										var vendorSpecificType = new VendorSpecificType();
										ReadVendorSpecificType(childNode, vendorSpecificType);
										deviceTypeESC.VendorSpecific = vendorSpecificType;
									}
								}
								else
								{
									deviceTypeESC.Reg0420 = childNode.ReadHexDecValue();
								}
							}
							else
							{
								deviceTypeESC.Reg0410 = childNode.ReadHexDecValue();
							}
						}
						else
						{
							deviceTypeESC.Reg0400 = childNode.ReadHexDecValue();
						}
					}
					else
					{
						deviceTypeESC.Reg0108 = childNode.ReadHexDecValue();
					}
				}
			}
		}

		/// <summary>
		/// Takes the element text as Fmmu and requires FmmuType to have a value. Only then are the
		/// Sm, Su and OpOnly attributes read.
		/// </summary>
		private static void ReadDeviceTypeFmmu(XmlNode node, DeviceTypeFmmu deviceTypeFmmu)
		{
			deviceTypeFmmu.Fmmu = node.ReadStringType();
			// The check depends on FmmuType reflecting the Fmmu text just assigned, so the
			// assignment has to stay first. A text for which FmmuType is null throws, and that
			// aborts the entire constructor, not just this entry.
			if (!deviceTypeFmmu.FmmuType.HasValue)
			{
				throw new Exception("The Fmmu value \"" + deviceTypeFmmu.Fmmu + "\" is not allowed");
			}
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "Sm")
					{
						// Sm and Su are read as integers with ReadInt.
						deviceTypeFmmu.Sm = attribute.ReadInt();
						continue;
					}
					if (name == "Su")
					{
						deviceTypeFmmu.Su = attribute.ReadInt();
						continue;
					}
					if (name == "OpOnly")
					{
						deviceTypeFmmu.OpOnly = attribute.ReadBooleanType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// The element text is the hidden type. ProductCode and RevisionNo go through
		/// ReadHexDecValue, and ProductRevision is kept as a string.
		/// </summary>
		private static void ReadDeviceTypeHideType(XmlNode node, DeviceTypeHideType deviceTypeHideType)
		{
			deviceTypeHideType.Type = node.ReadStringType();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "ProductCode")
					{
						deviceTypeHideType.ProductCode = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "RevisionNo")
					{
						deviceTypeHideType.RevisionNo = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "ProductRevision")
					{
						deviceTypeHideType.ProductRevision = attribute.ReadStringType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Reads the DataLinkLayer flag, then at most one object per mailbox protocol, AoE, CoE,
		/// EoE, FoE, SoE and VoE, plus VendorSpecific. A repeated protocol element replaces the
		/// earlier one.
		/// </summary>
		private static void ReadDeviceTypeMailbox(XmlNode node, DeviceTypeMailbox deviceTypeMailbox)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "DataLinkLayer")
					{
						deviceTypeMailbox.DataLinkLayer = attribute.ReadBooleanType();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "AoE"))
					{
						if (!(name == "CoE"))
						{
							if (!(name == "EoE"))
							{
								if (!(name == "FoE"))
								{
									if (!(name == "SoE"))
									{
										if (!(name == "VoE"))
										{
											if (name == "VendorSpecific")
											{
												var vendorSpecificType = new VendorSpecificType();
												ReadVendorSpecificType(childNode, vendorSpecificType);
												deviceTypeMailbox.VendorSpecific = vendorSpecificType;
											}
										}
										else
										{
											var voE = new VoE();
											ReadVoE(childNode, voE);
											deviceTypeMailbox.VoE = voE;
										}
									}
									else
									{
										var soE = new SoE();
										ReadSoE(childNode, soE);
										deviceTypeMailbox.SoE = soE;
									}
								}
								else
								{
									var foE = new FoE();
									ReadFoE(childNode, foE);
									deviceTypeMailbox.FoE = foE;
								}
							}
							else
							{
								var eoE = new EoE();
								ReadEoE(childNode, eoE);
								deviceTypeMailbox.EoE = eoE;
							}
						}
						else
						{
							var coE = new CoE();
							ReadCoE(childNode, coE);
							// CoE takes its attributes and children from ReadCoE, including the
							// init commands.
							deviceTypeMailbox.CoE = coE;
						}
					}
					else
					{
						var aoE = new AoE();
						ReadAoE(childNode, aoE);
						deviceTypeMailbox.AoE = aoE;
					}
				}
			}
		}

		/// <summary>
		/// Profile text becomes Profile and Channel is an integer attribute. The children are
		/// integers, a ChannelInfo list, DiagFile, DiagMessages, Dictionary, a DictionaryFile list
		/// and VendorSpecific. This device-level shape differs from ProfileType used by modules.
		/// </summary>
		private static void ReadDeviceTypeProfileType(XmlNode node, DeviceTypeProfileType deviceTypeProfileType)
		{
			deviceTypeProfileType.Profile = node.ReadStringType();
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "Channel")
					{
						deviceTypeProfileType.Channel = attribute.ReadInt();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "ProfileNo"))
					{
						if (!(name == "AddInfo"))
						{
							if (!(name == "ChannelCount"))
							{
								if (!(name == "ChannelInfo"))
								{
									if (!(name == "DiagFile"))
									{
										if (!(name == "DiagMessages"))
										{
											if (!(name == "Dictionary"))
											{
												if (!(name == "DictionaryFile"))
												{
													if (name == "VendorSpecific")
													{
														var vendorSpecificType = new VendorSpecificType();
														ReadVendorSpecificType(childNode, vendorSpecificType);
														deviceTypeProfileType.VendorSpecific = vendorSpecificType;
													}
												}
												else
												{
													// DictionaryFile is a list of strings here, one per
													// element. In ReadProfileType the same element is a
													// single string.
													if (deviceTypeProfileType.DictionaryFile == null)
													{
														deviceTypeProfileType.DictionaryFile = new ObservableCollection<string>();
													}
													deviceTypeProfileType.DictionaryFile.Add(childNode.ReadStringType());
												}
											}
											else
											{
												var dictionaryType = new DictionaryType();
												ReadDictionaryType(childNode, dictionaryType);
												// Dictionary holds one DictionaryType; a second
												// Dictionary element replaces it.
												deviceTypeProfileType.Dictionary = dictionaryType;
											}
										}
										else
										{
											var diagnosticsType = new DiagnosticsType();
											ReadDiagnosticsType(childNode, diagnosticsType);
											// DiagMessages is a single object here but a list in
											// ReadProfileType.
											deviceTypeProfileType.DiagMessages = diagnosticsType;
										}
									}
									else
									{
										deviceTypeProfileType.DiagFile = childNode.ReadStringType();
									}
								}
								else
								{
									var channelInfo = new ChannelInfo();
									ReadChannelInfo(childNode, channelInfo);
									if (deviceTypeProfileType.ChannelInfo == null)
									{
										deviceTypeProfileType.ChannelInfo = new ObservableCollection<ChannelInfo>();
									}
									// ChannelInfo entries keep document order, each with its own
									// DisplayName selection.
									deviceTypeProfileType.ChannelInfo.Add(channelInfo);
								}
							}
							else
							{
								deviceTypeProfileType.ChannelCount = childNode.ReadInt();
							}
						}
						else
						{
							deviceTypeProfileType.AddInfo = childNode.ReadInt();
						}
					}
					else
					{
						deviceTypeProfileType.ProfileNo = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Reads the slot configuration attributes, then collects Slot, SlotGroupData,
		/// SlotSelections and ModulePdoGroup children into four lists, each created on first use.
		/// </summary>
		private static void ReadDeviceTypeSlots(XmlNode node, DeviceTypeSlots deviceTypeSlots)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (!(name == "MaxSlotCount"))
						{
							if (!(name == "MaxSlotGroupCount"))
							{
								if (!(name == "SlotGroupIndexIncrement"))
								{
									if (!(name == "SlotIndexIncrement"))
									{
										if (!(name == "SlotPdoIncrement"))
										{
											if (!(name == "DownloadModuleAddressList"))
											{
												if (!(name == "DownloadModuleIdentList"))
												{
													if (!(name == "DownloadModuleListTransition"))
													{
														if (name == "IdentifyModuleBy")
														{
															// IdentifyModuleBy and DownloadModuleListTransition
															// are NMTOKEN values; the two Download...List
															// attributes are booleans.
															deviceTypeSlots.IdentifyModuleBy = attribute.ReadNMTokenType();
														}
													}
													else
													{
														deviceTypeSlots.DownloadModuleListTransition = attribute.ReadNMTokenType();
													}
												}
												else
												{
													deviceTypeSlots.DownloadModuleIdentList = attribute.ReadBooleanType();
												}
											}
											else
											{
												deviceTypeSlots.DownloadModuleAddressList = attribute.ReadBooleanType();
											}
										}
										else
										{
											// The three increment attributes pass through an
											// explicit int cast. MaxSlotCount and
											// MaxSlotGroupCount take ReadHexDecValue's result as
											// returned.
											deviceTypeSlots.SlotPdoIncrement = (int)attribute.ReadHexDecValue();
										}
									}
									else
									{
										deviceTypeSlots.SlotIndexIncrement = (int)attribute.ReadHexDecValue();
									}
								}
								else
								{
									deviceTypeSlots.SlotGroupIndexIncrement = (int)attribute.ReadHexDecValue();
								}
							}
							else
							{
								deviceTypeSlots.MaxSlotGroupCount = attribute.ReadHexDecValue();
							}
						}
						else
						{
							deviceTypeSlots.MaxSlotCount = attribute.ReadHexDecValue();
						}
					}
				}
			}
			// Children keep document order within each list. Slot entries are filled by
			// ReadSlotType, which also builds each slot's ModuleIdent list.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "Slot"))
					{
						if (!(childName == "SlotGroupData"))
						{
							if (!(childName == "SlotSelections"))
							{
								if (childName == "ModulePdoGroup")
								{
									var modulePdoGroup = new ModulePdoGroup();
									ReadModulePdoGroup(childNode, modulePdoGroup);
									if (deviceTypeSlots.ModulePdoGroup == null)
									{
										deviceTypeSlots.ModulePdoGroup = new ObservableCollection<ModulePdoGroup>();
									}
									deviceTypeSlots.ModulePdoGroup.Add(modulePdoGroup);
								}
							}
							else
							{
								var slotSelections = new SlotSelections();
								ReadSlotSelections(childNode, slotSelections);
								if (deviceTypeSlots.SlotSelections == null)
								{
									deviceTypeSlots.SlotSelections = new ObservableCollection<SlotSelections>();
								}
								deviceTypeSlots.SlotSelections.Add(slotSelections);
							}
						}
						else
						{
							var slotGroupData = new SlotGroupData();
							ReadSlotGroupData(childNode, slotGroupData);
							if (deviceTypeSlots.SlotGroupData == null)
							{
								deviceTypeSlots.SlotGroupData = new ObservableCollection<SlotGroupData>();
							}
							deviceTypeSlots.SlotGroupData.Add(slotGroupData);
						}
					}
					else
					{
						var slotType = new SlotType();
						ReadSlotType(childNode, slotType);
						if (deviceTypeSlots.Slot == null)
						{
							deviceTypeSlots.Slot = new ObservableCollection<SlotType>();
						}
						deviceTypeSlots.Slot.Add(slotType);
					}
				}
			}
		}

		/// <summary>
		/// A ModulePdoGroup is made only of attributes, so child nodes are never read. Without
		/// attributes, the object keeps its initial values.
		/// </summary>
		private static void ReadModulePdoGroup(XmlNode node, ModulePdoGroup modulePdoGroup)
		{
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (!(name == "Alignment"))
					{
						if (!(name == "TxPdo"))
						{
							if (name == "RxPdo")
							{
								// Alignment, TxPdo and RxPdo all pass ReadHexDecValue's result
								// through an int cast.
								modulePdoGroup.RxPdo = (int)attribute.ReadHexDecValue();
							}
						}
						else
						{
							modulePdoGroup.TxPdo = (int)attribute.ReadHexDecValue();
						}
					}
					else
					{
						modulePdoGroup.Alignment = (int)attribute.ReadHexDecValue();
					}
				}
			}
		}

		/// <summary>
		/// Takes the element text as Sm, then up to fifteen attributes. Enable, ControlByte,
		/// DefaultSize, MaxSize, MinSize, OneByteMode and StartAddress go through ReadHexDecValue;
		/// the rest are booleans.
		/// </summary>
		private static void ReadDeviceTypeSm(XmlNode node, DeviceTypeSm deviceTypeSm)
		{
			// The text is read before the attribute check, so Sm is set even for an element with
			// no attributes.
			deviceTypeSm.Sm = node.ReadStringType();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "SeparateFrame")
					{
						deviceTypeSm.SeparateFrame = attribute.ReadBooleanType();
						continue;
					}
					if (name == "SeparateSu")
					{
						deviceTypeSm.SeparateSu = attribute.ReadBooleanType();
						continue;
					}
					if (name == "DependOnInputState")
					{
						deviceTypeSm.DependOnInputState = attribute.ReadBooleanType();
						continue;
					}
					if (name == "Enable")
					{
						deviceTypeSm.Enable = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "FixedAssignment")
					{
						deviceTypeSm.FixedAssignment = attribute.ReadBooleanType();
						continue;
					}
					if (name == "Watchdog")
					{
						deviceTypeSm.Watchdog = attribute.ReadBooleanType();
						continue;
					}
					if (name == "Virtual")
					{
						deviceTypeSm.Virtual = attribute.ReadBooleanType();
						continue;
					}
					if (name == "ControlByte")
					{
						deviceTypeSm.ControlByte = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "DefaultSize")
					{
						deviceTypeSm.DefaultSize = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "FrameRepeatSupport")
					{
						deviceTypeSm.FrameRepeatSupport = attribute.ReadBooleanType();
						continue;
					}
					if (name == "MaxSize")
					{
						deviceTypeSm.MaxSize = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "MinSize")
					{
						deviceTypeSm.MinSize = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "OneByteMode")
					{
						deviceTypeSm.OneByteMode = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "OpOnly")
					{
						deviceTypeSm.OpOnly = attribute.ReadBooleanType();
						continue;
					}
					if (name == "StartAddress")
					{
						deviceTypeSm.StartAddress = attribute.ReadHexDecValue();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Takes the element text as Su and reads four boolean attributes. No numeric attribute is
		/// read here.
		/// </summary>
		private static void ReadDeviceTypeSu(XmlNode node, DeviceTypeSu deviceTypeSu)
		{
			deviceTypeSu.Su = node.ReadStringType();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "SeparateFrame")
					{
						deviceTypeSu.SeparateFrame = attribute.ReadBooleanType();
						continue;
					}
					if (name == "SeparateSu")
					{
						deviceTypeSu.SeparateSu = attribute.ReadBooleanType();
						continue;
					}
					if (name == "DependOnInputState")
					{
						deviceTypeSu.DependOnInputState = attribute.ReadBooleanType();
						continue;
					}
					if (name == "FrameRepeatSupport")
					{
						deviceTypeSu.FrameRepeatSupport = attribute.ReadBooleanType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// The element text is the subdevice. ProductCode and RevisionNo go through
		/// ReadHexDecValue, and PreviousDevice and PreviousPortNo through ReadInt.
		/// </summary>
		private static void ReadDeviceTypeSubDevice(XmlNode node, DeviceTypeSubDevice deviceTypeSubDevice)
		{
			deviceTypeSubDevice.SubDevice = node.ReadStringType();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "ProductCode")
					{
						deviceTypeSubDevice.ProductCode = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "RevisionNo")
					{
						deviceTypeSubDevice.RevisionNo = attribute.ReadHexDecValue();
						continue;
					}
					if (name == "PreviousDevice")
					{
						deviceTypeSubDevice.PreviousDevice = attribute.ReadInt();
						continue;
					}
					if (name == "PreviousPortNo")
					{
						deviceTypeSubDevice.PreviousPortNo = attribute.ReadInt();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// The element text is the type name. ProductCode, RevisionNo and SerialNo go through
		/// ReadHexDecValue, the Check... attributes are NMTOKEN values, TcSmClass is a string,
		/// ModulePdoGroup an integer, and the rest booleans.
		/// </summary>
		private static void ReadDeviceTypeType(XmlNode node, DeviceTypeType deviceTypeType)
		{
			deviceTypeType.Type = node.ReadStringType();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (!(name == "ProductCode"))
					{
						if (!(name == "RevisionNo"))
						{
							if (!(name == "SerialNo"))
							{
								if (!(name == "CheckProductCode"))
								{
									if (!(name == "CheckRevisionNo"))
									{
										if (!(name == "CheckSerialNo"))
										{
											if (!(name == "TcSmClass"))
											{
												if (!(name == "TcCfgModeSafeOp"))
												{
													if (!(name == "ModulePdoGroup"))
													{
														if (!(name == "UseLrdLwr"))
														{
															if (name == "DownloadModuleList")
															{
																deviceTypeType.DownloadModuleList = attribute.ReadBooleanType();
															}
														}
														else
														{
															deviceTypeType.UseLrdLwr = attribute.ReadBooleanType();
														}
													}
													else
													{
														deviceTypeType.ModulePdoGroup = attribute.ReadInt();
													}
												}
												else
												{
													deviceTypeType.TcCfgModeSafeOp = attribute.ReadBooleanType();
												}
											}
											else
											{
												deviceTypeType.TcSmClass = attribute.ReadStringType();
											}
										}
										else
										{
											deviceTypeType.CheckSerialNo = attribute.ReadNMTokenType();
										}
									}
									else
									{
										deviceTypeType.CheckRevisionNo = attribute.ReadNMTokenType();
									}
								}
								else
								{
									deviceTypeType.CheckProductCode = attribute.ReadNMTokenType();
								}
							}
							else
							{
								deviceTypeType.SerialNo = attribute.ReadHexDecValue();
							}
						}
						else
						{
							deviceTypeType.RevisionNo = attribute.ReadHexDecValue();
						}
					}
					else
					{
						deviceTypeType.ProductCode = attribute.ReadHexDecValue();
					}
				}
			}
		}

		/// <summary>
		/// Reads TextId with ReadHexDecValue and a Flags block. MessageText, Description, Hint and
		/// Info each use the preferred-language rule independently. CauseRemedy entries are
		/// collected in order.
		/// </summary>
		private static void ReadDiagMessage(XmlNode node, DiagMessage diagMessage)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "TextId"))
					{
						if (!(name == "Flags"))
						{
							if (!(name == "MessageText"))
							{
								if (!(name == "Description"))
								{
									if (!(name == "Hint"))
									{
										if (!(name == "Info"))
										{
											if (name == "CauseRemedy")
											{
												var causeRemedy = new CauseRemedy();
												ReadCauseRemedy(childNode, causeRemedy);
												if (diagMessage.CauseRemedy == null)
												{
													diagMessage.CauseRemedy = new ObservableCollection<CauseRemedy>();
												}
												diagMessage.CauseRemedy.Add(causeRemedy);
											}
										}
										else
										{
											uint linkId;
											string infoText = childNode.ReadNameType(out linkId);
											if (string.IsNullOrEmpty(diagMessage.Info) || linkId == PreferedLanguage)
											{
												diagMessage.Info = infoText;
											}
										}
									}
									else
									{
										uint linkId;
										string hintText = childNode.ReadNameType(out linkId);
										if (string.IsNullOrEmpty(diagMessage.Hint) || linkId == PreferedLanguage)
										{
											diagMessage.Hint = hintText;
										}
									}
								}
								else
								{
									uint linkId;
									string descriptionText = childNode.ReadNameType(out linkId);
									if (string.IsNullOrEmpty(diagMessage.Description) || linkId == PreferedLanguage)
									{
										diagMessage.Description = descriptionText;
									}
								}
							}
							else
							{
								uint linkId;
								string messageText = childNode.ReadNameType(out linkId);
								// MessageText keeps the first non-empty text unless a
								// PreferedLanguage text follows.
								if (string.IsNullOrEmpty(diagMessage.MessageText) || linkId == PreferedLanguage)
								{
									diagMessage.MessageText = messageText;
								}
							}
						}
						else
						{
							var diagMessageFlags = new DiagMessageFlags();
							ReadDiagMessageFlags(childNode, diagMessageFlags);
							diagMessage.Flags = diagMessageFlags;
						}
					}
					else
					{
						diagMessage.TextId = childNode.ReadHexDecValue();
					}
				}
			}
		}

		/// <summary>
		/// DiagClass is an NMTOKEN value, while DiagType, DiagReaction and DiagReset are integers.
		/// A repeated child overwrites.
		/// </summary>
		private static void ReadDiagMessageFlags(XmlNode node, DiagMessageFlags diagMessageFlags)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "DiagType"))
					{
						if (!(name == "DiagClass"))
						{
							if (!(name == "DiagReaction"))
							{
								if (name == "DiagReset")
								{
									diagMessageFlags.DiagReset = childNode.ReadInt();
								}
							}
							else
							{
								diagMessageFlags.DiagReaction = childNode.ReadInt();
							}
						}
						else
						{
							diagMessageFlags.DiagClass = childNode.ReadNMTokenType();
						}
					}
					else
					{
						diagMessageFlags.DiagType = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// DiagType, DiagClass, DiagReaction and DiagReset are each lists of EnumInfoType entries,
		/// in document order. DiagMessage is a single object.
		/// </summary>
		private static void ReadDiagnosticsType(XmlNode node, DiagnosticsType diagnosticsType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "DiagType"))
					{
						if (!(name == "DiagClass"))
						{
							if (!(name == "DiagReaction"))
							{
								if (!(name == "DiagReset"))
								{
									if (name == "DiagMessage")
									{
										var diagMessage = new DiagMessage();
										ReadDiagMessage(childNode, diagMessage);
										// Only one DiagMessage is kept: each further DiagMessage
										// element replaces the previous one.
										diagnosticsType.DiagMessage = diagMessage;
									}
								}
								else
								{
									var enumInfoType = new EnumInfoType();
									ReadEnumInfoType(childNode, enumInfoType);
									if (diagnosticsType.DiagReset == null)
									{
										diagnosticsType.DiagReset = new ObservableCollection<EnumInfoType>();
									}
									diagnosticsType.DiagReset.Add(enumInfoType);
								}
							}
							else
							{
								var enumInfoType = new EnumInfoType();
								ReadEnumInfoType(childNode, enumInfoType);
								if (diagnosticsType.DiagReaction == null)
								{
									diagnosticsType.DiagReaction = new ObservableCollection<EnumInfoType>();
								}
								diagnosticsType.DiagReaction.Add(enumInfoType);
							}
						}
						else
						{
							var enumInfoType = new EnumInfoType();
							ReadEnumInfoType(childNode, enumInfoType);
							if (diagnosticsType.DiagClass == null)
							{
								diagnosticsType.DiagClass = new ObservableCollection<EnumInfoType>();
							}
							diagnosticsType.DiagClass.Add(enumInfoType);
						}
					}
					else
					{
						var enumInfoType = new EnumInfoType();
						ReadEnumInfoType(childNode, enumInfoType);
						if (diagnosticsType.DiagType == null)
						{
							diagnosticsType.DiagType = new ObservableCollection<EnumInfoType>();
						}
						diagnosticsType.DiagType.Add(enumInfoType);
					}
				}
			}
		}

		/// <summary>
		/// The only public reader. It can fill a DictionaryType from any Dictionary node, not only
		/// while the constructor runs. DataTypes, Objects and UnitTypes each become one container,
		/// replaced if repeated.
		/// </summary>
		public static void ReadDictionaryType(XmlNode node, DictionaryType dictionaryType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "DataTypes"))
					{
						if (!(name == "Objects"))
						{
							if (name == "UnitTypes")
							{
								var dictionaryTypeUnitTypes = new DictionaryTypeUnitTypes();
								ReadDictionaryTypeUnitTypes(childNode, dictionaryTypeUnitTypes);
								dictionaryType.UnitTypes = dictionaryTypeUnitTypes;
							}
						}
						else
						{
							var dictionaryTypeObjects = new DictionaryTypeObjects();
							ReadDictionaryTypeObjects(childNode, dictionaryTypeObjects);
							dictionaryType.Objects = dictionaryTypeObjects;
						}
					}
					else
					{
						var dictionaryTypeDataTypes = new DictionaryTypeDataTypes();
						ReadDictionaryTypeDataTypes(childNode, dictionaryTypeDataTypes);
						dictionaryType.DataTypes = dictionaryTypeDataTypes;
					}
				}
			}
		}

		/// <summary>
		/// Collects each DataType child in order; the list stays null for an empty DataTypes
		/// element.
		/// </summary>
		private static void ReadDictionaryTypeDataTypes(XmlNode node, DictionaryTypeDataTypes dictionaryTypeDataTypes)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "DataType")
				{
					var dataTypeType = new DataTypeType();
					ReadDataTypeType(childNode, dataTypeType);
					if (dictionaryTypeDataTypes.DataType == null)
					{
						dictionaryTypeDataTypes.DataType = new ObservableCollection<DataTypeType>();
					}
					dictionaryTypeDataTypes.DataType.Add(dataTypeType);
				}
			}
		}

		/// <summary>
		/// Collects each Object child in order through ReadObjectType. The list is created on the
		/// first one.
		/// </summary>
		private static void ReadDictionaryTypeObjects(XmlNode node, DictionaryTypeObjects dictionaryTypeObjects)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "Object")
				{
					var objectType = new ObjectType();
					ReadObjectType(childNode, objectType);
					if (dictionaryTypeObjects.Object == null)
					{
						dictionaryTypeObjects.Object = new ObservableCollection<ObjectType>();
					}
					dictionaryTypeObjects.Object.Add(objectType);
				}
			}
		}

		/// <summary>
		/// Collects each UnitType child in order; the list stays null when none is present.
		/// </summary>
		private static void ReadDictionaryTypeUnitTypes(XmlNode node, DictionaryTypeUnitTypes dictionaryTypeUnitTypes)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "UnitType")
				{
					var unitTypeType = new UnitTypeType();
					ReadUnitTypeType(childNode, unitTypeType);
					if (dictionaryTypeUnitTypes.UnitType == null)
					{
						dictionaryTypeUnitTypes.UnitType = new ObservableCollection<UnitTypeType>();
					}
					dictionaryTypeUnitTypes.UnitType.Add(unitTypeType);
				}
			}
		}

		/// <summary>
		/// Data, ConfigData and BootStrap are read as hex binary and ByteSize as an integer.
		/// Category entries are collected in order, and VendorSpecific is kept as one object.
		/// </summary>
		private static void ReadEepromType(XmlNode node, EepromType eepromType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Data"))
					{
						if (!(name == "Category"))
						{
							if (!(name == "ByteSize"))
							{
								if (!(name == "ConfigData"))
								{
									if (!(name == "BootStrap"))
									{
										if (name == "VendorSpecific")
										{
											var vendorSpecificType = new VendorSpecificType();
											ReadVendorSpecificType(childNode, vendorSpecificType);
											eepromType.VendorSpecific = vendorSpecificType;
										}
									}
									else
									{
										eepromType.BootStrap = childNode.ReadHexBinary();
									}
								}
								else
								{
									eepromType.ConfigData = childNode.ReadHexBinary();
								}
							}
							else
							{
								eepromType.ByteSize = childNode.ReadInt();
							}
						}
						else
						{
							var eepromTypeCategory = new EepromTypeCategory();
							ReadEepromTypeCategory(childNode, eepromTypeCategory);
							if (eepromType.Category == null)
							{
								eepromType.Category = new ObservableCollection<EepromTypeCategory>();
							}
							eepromType.Category.Add(eepromTypeCategory);
						}
					}
					else
					{
						eepromType.Data = childNode.ReadHexBinary();
					}
				}
			}
		}

		/// <summary>
		/// Reads one EEPROM category. Data is hex binary, CatNo, DataUINT and DataUDINT are
		/// integers, and DataString is a string.
		/// </summary>
		private static void ReadEepromTypeCategory(XmlNode node, EepromTypeCategory eepromTypeCategory)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Data"))
					{
						if (!(name == "CatNo"))
						{
							if (!(name == "DataString"))
							{
								if (!(name == "DataUDINT"))
								{
									if (name == "DataUINT")
									{
										eepromTypeCategory.DataUINT = childNode.ReadInt();
									}
								}
								else
								{
									eepromTypeCategory.DataUDINT = childNode.ReadInt();
								}
							}
							else
							{
								eepromTypeCategory.DataString = childNode.ReadStringType();
							}
						}
						else
						{
							eepromTypeCategory.CatNo = childNode.ReadInt();
						}
					}
					else
					{
						eepromTypeCategory.Data = childNode.ReadHexBinary();
					}
				}
			}
		}

		/// <summary>
		/// Only EBusCurrent is read, with ReadInt. A later EBusCurrent overwrites the earlier
		/// value.
		/// </summary>
		private static void ReadElectrical(XmlNode node, Electrical electrical)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "EBusCurrent")
				{
					electrical.EBusCurrent = childNode.ReadInt();
				}
			}
		}

		/// <summary>
		/// Enum is an integer. Text and Comment each use the preferred-language rule independently.
		/// </summary>
		private static void ReadEnumInfoType(XmlNode node, EnumInfoType enumInfoType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Enum"))
					{
						if (!(name == "Text"))
						{
							if (name == "Comment")
							{
								uint linkId;
								string commentText = childNode.ReadNameType(out linkId);
								if (string.IsNullOrEmpty(enumInfoType.Comment) || linkId == PreferedLanguage)
								{
									enumInfoType.Comment = commentText;
								}
							}
						}
						else
						{
							uint linkId;
							string text = childNode.ReadNameType(out linkId);
							if (string.IsNullOrEmpty(enumInfoType.Text) || linkId == PreferedLanguage)
							{
								enumInfoType.Text = text;
							}
						}
					}
					else
					{
						enumInfoType.Enum = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Reads the IP and MAC flags, a TimeStamp child read as a boolean, and each InitCmd child
		/// in order.
		/// </summary>
		private static void ReadEoE(XmlNode node, EoE eoE)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (name == "IP")
						{
							eoE.IP = attribute.ReadBooleanType();
							continue;
						}
						if (name == "MAC")
						{
							eoE.MAC = attribute.ReadBooleanType();
							continue;
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "TimeStamp"))
					{
						if (childName == "InitCmd")
						{
							var eoEInitCmd = new EoEInitCmd();
							ReadEoEInitCmd(childNode, eoEInitCmd);
							if (eoE.InitCmd == null)
							{
								eoE.InitCmd = new ObservableCollection<EoEInitCmd>();
							}
							eoE.InitCmd.Add(eoEInitCmd);
						}
					}
					else
					{
						eoE.TimeStamp = childNode.ReadBooleanType();
					}
				}
			}
		}

		/// <summary>
		/// Comment is a string, Data hex binary, Type an integer and Transition an NMTOKEN value.
		/// No attributes are read.
		/// </summary>
		private static void ReadEoEInitCmd(XmlNode node, EoEInitCmd eoEInitCmd)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Comment"))
					{
						if (!(name == "Data"))
						{
							if (!(name == "Type"))
							{
								if (name == "Transition")
								{
									eoEInitCmd.Transition = childNode.ReadNMTokenType();
								}
							}
							else
							{
								eoEInitCmd.Type = childNode.ReadInt();
							}
						}
						else
						{
							eoEInitCmd.Data = childNode.ReadHexBinary();
						}
					}
					else
					{
						eoEInitCmd.Comment = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// FmmuCount, DpramSize and SmCount are read with ReadInt; other children are ignored.
		/// </summary>
		private static void ReadEtherCATController(XmlNode node, EtherCATController etherCATController)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "FmmuCount"))
					{
						if (!(name == "DpramSize"))
						{
							if (name == "SmCount")
							{
								etherCATController.SmCount = childNode.ReadInt();
							}
						}
						else
						{
							etherCATController.DpramSize = childNode.ReadInt();
						}
					}
					else
					{
						etherCATController.FmmuCount = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Handles an EtherCATModule root: Vendor is replaced, and Modules children are merged into
		/// EtherCATInfo.Descriptions.Modules.
		/// </summary>
		private static void ReadEtherCATModule(XmlNode node, EtherCATInfo etherCATInfo)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Vendor"))
					{
						if (name == "Modules")
						{
							// Descriptions and Modules are created only if absent, and ReadModules
							// appends to Modules.Module. Several Modules elements therefore
							// accumulate: two elements holding 3 and 2 Module children yield 5
							// entries in document order.
							if (etherCATInfo.Descriptions == null)
							{
								etherCATInfo.Descriptions = new Description();
							}
							if (etherCATInfo.Descriptions.Modules == null)
							{
								etherCATInfo.Descriptions.Modules = new Modules();
							}
							ReadModules(childNode, etherCATInfo.Descriptions.Modules);
						}
					}
					else
					{
						var vendorType = new VendorType();
						ReadVendorType(childNode, vendorType);
						etherCATInfo.Vendor = vendorType;
					}
				}
			}
		}

		/// <summary>
		/// Handles an EtherCATInfo root: the Version attribute, a Descriptions block, a Vendor
		/// block and an InfoReference string.
		/// </summary>
		private static void ReadEtherCATInfo(XmlNode node, EtherCATInfo etherCATInfo)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "Version")
					{
						etherCATInfo.Version = attribute.ReadStringType();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Descriptions"))
					{
						if (!(name == "Vendor"))
						{
							if (name == "InfoReference")
							{
								etherCATInfo.InfoReference = childNode.ReadStringType();
							}
						}
						else
						{
							var vendorType = new VendorType();
							ReadVendorType(childNode, vendorType);
							etherCATInfo.Vendor = vendorType;
						}
					}
					else
					{
						// A new Description replaces whatever Descriptions held before, including
						// any Modules a module root may have put there.
						var description = new Description();
						ReadDescription(childNode, description);
						etherCATInfo.Descriptions = description;
					}
				}
			}
		}

		/// <summary>
		/// Type is an NMTOKEN value, and TxDelay and RxDelay are integers.
		/// </summary>
		private static void ReadExecutionUnit(XmlNode node, ExecutionUnit executionUnit)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Type"))
					{
						if (!(name == "TxDelay"))
						{
							if (name == "RxDelay")
							{
								executionUnit.RxDelay = childNode.ReadInt();
							}
						}
						else
						{
							executionUnit.TxDelay = childNode.ReadInt();
						}
					}
					else
					{
						executionUnit.Type = childNode.ReadNMTokenType();
					}
				}
			}
		}

		/// <summary>
		/// The whole element is kept as one string through ReadStringType; FoE has no attributes or
		/// children read separately.
		/// </summary>
		private static void ReadFoE(XmlNode node, FoE foE)
		{
			foE.FoEData = node.ReadStringType();
		}

		/// <summary>
		/// Collects each Group child in order; the list stays null for an empty Groups element.
		/// </summary>
		private static void ReadGroups(XmlNode node, Groups groups)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "Group")
				{
					var groupType = new GroupType();
					ReadGroupType(childNode, groupType);
					if (groups.Group == null)
					{
						groups.Group = new ObservableCollection<GroupType>();
					}
					groups.Group.Add(groupType);
				}
			}
		}

		/// <summary>
		/// Reads the SortOrder and ParentGroup attributes, then Type, the localized Name and
		/// Comment, the three image forms and VendorSpecific.
		/// </summary>
		private static void ReadGroupType(XmlNode node, GroupType groupType)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (!(name == "SortOrder"))
						{
							if (name == "ParentGroup")
							{
								var parentGroupType = new ParentGroupType();
								// ParentGroup comes from an attribute, passed as an XmlNode, and
								// is wrapped in its own ParentGroupType object.
								ReadParentGroupType(attribute, parentGroupType);
								groupType.ParentGroup = parentGroupType;
							}
						}
						else
						{
							groupType.SortOrder = attribute.ReadInt();
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "Type"))
					{
						if (!(childName == "Name"))
						{
							if (!(childName == "Image16x14"))
							{
								if (!(childName == "ImageData16x14"))
								{
									if (!(childName == "ImageFile16x14"))
									{
										if (!(childName == "Comment"))
										{
											if (childName == "VendorSpecific")
											{
												var vendorSpecificType = new VendorSpecificType();
												ReadVendorSpecificType(childNode, vendorSpecificType);
												groupType.VendorSpecific = vendorSpecificType;
											}
										}
										else
										{
											uint linkId;
											string commentText = childNode.ReadNameType(out linkId);
											if (string.IsNullOrEmpty(groupType.Comment) || linkId == PreferedLanguage)
											{
												groupType.Comment = commentText;
											}
										}
									}
									else
									{
										groupType.ImageFile16x14 = childNode.ReadStringType();
									}
								}
								else
								{
									groupType.ImageData16x14 = childNode.ReadImageDataType();
								}
							}
							else
							{
								groupType.Image16x14 = childNode.ReadStringType();
							}
						}
						else
						{
							uint linkId;
							string nameText = childNode.ReadNameType(out linkId);
							// Group Name follows the preferred-language rule: the first non-empty
							// text, replaced only by a PreferedLanguage text.
							if (string.IsNullOrEmpty(groupType.Name) || linkId == PreferedLanguage)
							{
								groupType.Name = nameText;
							}
						}
					}
					else
					{
						groupType.Type = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Reads a device's Info block. Port and ExecutionUnit repeat into lists. StateMachine,
		/// Mailbox, EtherCATController, Electrical and DeviceFeature are single objects, so a
		/// repeated one replaces the earlier one.
		/// </summary>
		private static void ReadInfoType(XmlNode node, InfoType infoType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "StateMachine"))
					{
						if (!(name == "Mailbox"))
						{
							if (!(name == "Port"))
							{
								if (!(name == "ExecutionUnit"))
								{
									if (!(name == "EtherCATController"))
									{
										if (!(name == "IdentificationReg134"))
										{
											if (!(name == "IdentificationAdo"))
											{
												if (!(name == "Electrical"))
												{
													if (!(name == "StationAliasSupported"))
													{
														if (!(name == "DeviceFeature"))
														{
															if (name == "VendorSpecific")
															{
																var vendorSpecificType = new VendorSpecificType();
																ReadVendorSpecificType(childNode, vendorSpecificType);
																infoType.VendorSpecific = vendorSpecificType;
															}
														}
														else
														{
															var deviceFeature = new DeviceFeature();
															ReadDeviceFeature(childNode, deviceFeature);
															// Only the last DeviceFeature element is kept,
															// because each one replaces the previous object.
															infoType.DeviceFeature = deviceFeature;
														}
													}
													else
													{
														// StationAliasSupported is an NMTOKEN value,
														// IdentificationReg134 a boolean and
														// IdentificationAdo a ReadHexDecValue number.
														infoType.StationAliasSupported = childNode.ReadNMTokenType();
													}
												}
												else
												{
													var electrical = new Electrical();
													ReadElectrical(childNode, electrical);
													infoType.Electrical = electrical;
												}
											}
											else
											{
												infoType.IdentificationAdo = childNode.ReadHexDecValue();
											}
										}
										else
										{
											infoType.IdentificationReg134 = childNode.ReadBooleanType();
										}
									}
									else
									{
										var etherCATController = new EtherCATController();
										ReadEtherCATController(childNode, etherCATController);
										infoType.EtherCATController = etherCATController;
									}
								}
								else
								{
									var executionUnit = new ExecutionUnit();
									ReadExecutionUnit(childNode, executionUnit);
									if (infoType.ExecutionUnit == null)
									{
										infoType.ExecutionUnit = new ObservableCollection<ExecutionUnit>();
									}
									infoType.ExecutionUnit.Add(executionUnit);
								}
							}
							else
							{
								var port = new Port();
								ReadPort(childNode, port);
								if (infoType.Port == null)
								{
									infoType.Port = new ObservableCollection<Port>();
								}
								infoType.Port.Add(port);
							}
						}
						else
						{
							var infoTypeMailbox = new InfoTypeMailbox();
							ReadInfoTypeMailbox(childNode, infoTypeMailbox);
							infoType.Mailbox = infoTypeMailbox;
						}
					}
					else
					{
						var infoTypeStateMachine = new InfoTypeStateMachine();
						ReadInfoTypeStateMachine(childNode, infoTypeStateMachine);
						infoType.StateMachine = infoTypeStateMachine;
					}
				}
			}
		}

		/// <summary>
		/// Only a Timeout child is read; a later Timeout replaces the earlier one.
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
		/// RequestTimeout and ResponseTimeout are read with ReadInt.
		/// </summary>
		private static void ReadInfoTypeMailboxTimeout(XmlNode node, InfoTypeMailboxTimeout infoTypeMailboxTimeout)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "RequestTimeout"))
					{
						if (name == "ResponseTimeout")
						{
							infoTypeMailboxTimeout.ResponseTimeout = childNode.ReadInt();
						}
					}
					else
					{
						infoTypeMailboxTimeout.RequestTimeout = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Holds one Timeout and one Behavior object, each replaced if repeated.
		/// </summary>
		private static void ReadInfoTypeStateMachine(XmlNode node, InfoTypeStateMachine infoTypeStateMachine)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Timeout"))
					{
						if (name == "Behavior")
						{
							var infoTypeStateMachineBehavior = new InfoTypeStateMachineBehavior();
							ReadInfoTypeStateMachineBehavior(childNode, infoTypeStateMachineBehavior);
							infoTypeStateMachine.Behavior = infoTypeStateMachineBehavior;
						}
					}
					else
					{
						var stateMachineTimeout = new StateMachineTimeout();
						ReadStateMachineTimeout(childNode, stateMachineTimeout);
						infoTypeStateMachine.Timeout = stateMachineTimeout;
					}
				}
			}
		}

		/// <summary>
		/// Reads four boolean attributes. Without attributes the Behavior object keeps its initial
		/// values, and children are never looked at.
		/// </summary>
		private static void ReadInfoTypeStateMachineBehavior(XmlNode node, InfoTypeStateMachineBehavior infoTypeStateMachineBehavior)
		{
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (!(name == "StartToPreop"))
					{
						if (!(name == "StartToInit"))
						{
							if (!(name == "StartToSafeop"))
							{
								if (name == "StartToSafeopNoSync")
								{
									infoTypeStateMachineBehavior.StartToSafeopNoSync = attribute.ReadBooleanType();
								}
							}
							else
							{
								infoTypeStateMachineBehavior.StartToSafeop = attribute.ReadBooleanType();
							}
						}
						else
						{
							infoTypeStateMachineBehavior.StartToInit = attribute.ReadBooleanType();
						}
					}
					else
					{
						infoTypeStateMachineBehavior.StartToPreop = attribute.ReadBooleanType();
					}
				}
			}
		}

		/// <summary>
		/// Reads a module class: a localized Name, VendorId through ReadHexDecValue, the three
		/// image forms, and Class as a string.
		/// </summary>
		private static void ReadModuleClass(XmlNode node, ModuleClass moduleClass)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "VendorId"))
						{
							if (!(name == "Image16x14"))
							{
								if (!(name == "ImageData16x14"))
								{
									if (!(name == "ImageFile16x14"))
									{
										if (name == "Class")
										{
											moduleClass.Class = childNode.ReadStringType();
										}
									}
									else
									{
										moduleClass.ImageFile16x14 = childNode.ReadStringType();
									}
								}
								else
								{
									moduleClass.ImageData16x14 = childNode.ReadImageDataType();
								}
							}
							else
							{
								moduleClass.Image16x14 = childNode.ReadStringType();
							}
						}
						else
						{
							moduleClass.VendorId = childNode.ReadHexDecValue();
						}
					}
					else
					{
						uint linkId;
						string nameText = childNode.ReadNameType(out linkId);
						if (string.IsNullOrEmpty(moduleClass.Name) || linkId == PreferedLanguage)
						{
							moduleClass.Name = nameText;
						}
					}
				}
			}
		}

		/// <summary>
		/// The element text is the identifier, read with ReadHexDecValue before the attribute
		/// check. Default is an optional attribute read the same way.
		/// </summary>
		private static void ReadModuleIdent(XmlNode node, ModuleIdent moduleIdent)
		{
			moduleIdent.Ident = node.ReadHexDecValue();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				if (attribute.Name == "Default")
				{
					moduleIdent.Default = attribute.ReadHexDecValue();
				}
			}
		}

		/// <summary>
		/// Reads the module-level CoE attributes, all booleans except the EdsFile string, then
		/// collects each InitCmd child into a SmartCollection.
		/// </summary>
		private static void ReadModuleMailboxCoE(XmlNode node, ModuleMailboxCoE moduleMailboxCoE)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (name == "CompleteAccess")
						{
							moduleMailboxCoE.CompleteAccess = attribute.ReadBooleanType();
							continue;
						}
						if (name == "EdsFile")
						{
							moduleMailboxCoE.EdsFile = attribute.ReadStringType();
							continue;
						}
						if (name == "ModuleOD")
						{
							moduleMailboxCoE.ModuleOD = attribute.ReadBooleanType();
							continue;
						}
						if (name == "PdoAssign")
						{
							moduleMailboxCoE.PdoAssign = attribute.ReadBooleanType();
							continue;
						}
						if (name == "PdoConfig")
						{
							moduleMailboxCoE.PdoConfig = attribute.ReadBooleanType();
							continue;
						}
						if (name == "PdoUpload")
						{
							moduleMailboxCoE.PdoUpload = attribute.ReadBooleanType();
							continue;
						}
						if (name == "SdoInfo")
						{
							moduleMailboxCoE.SdoInfo = attribute.ReadBooleanType();
							continue;
						}
						if (name == "SegmentedSdo")
						{
							moduleMailboxCoE.SegmentedSdo = attribute.ReadBooleanType();
							continue;
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "InitCmd")
				{
					var moduleMailboxCoEInitCmd = new ModuleMailboxCoEInitCmd();
					ReadModuleMailboxCoEInitCmd(childNode, moduleMailboxCoEInitCmd);
					if (moduleMailboxCoE.InitCmd == null)
					{
						moduleMailboxCoE.InitCmd = new SmartCollection<ModuleMailboxCoEInitCmd>();
					}
					moduleMailboxCoE.InitCmd.Add(moduleMailboxCoEInitCmd);
				}
			}
		}

		/// <summary>
		/// Reads Fixed and CompleteAccess, then Data, Index and SubIndex. Comment, AccessMode and
		/// Transition children are not read for module init commands.
		/// </summary>
		private static void ReadModuleMailboxCoEInitCmd(XmlNode node, ModuleMailboxCoEInitCmd moduleMailboxCoEInitCmd)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (!(name == "Fixed"))
						{
							if (name == "CompleteAccess")
							{
								moduleMailboxCoEInitCmd.CompleteAccess = attribute.ReadBooleanType();
							}
						}
						else
						{
							moduleMailboxCoEInitCmd.Fixed = attribute.ReadBooleanType();
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "Data"))
					{
						if (!(childName == "Index"))
						{
							if (childName == "SubIndex")
							{
								moduleMailboxCoEInitCmd.SubIndex = childNode.ReadHexDecValue();
							}
						}
						else
						{
							var moduleMailboxCoEInitCmdIndex = new ModuleMailboxCoEInitCmdIndex();
							ReadModuleMailboxCoEInitCmdIndex(childNode, moduleMailboxCoEInitCmdIndex);
							// Index here is an object carrying DependOnSlot flags, unlike the
							// device-level command, whose Index is a plain value.
							moduleMailboxCoEInitCmd.Index = moduleMailboxCoEInitCmdIndex;
						}
					}
					else
					{
						CoEInitCmdData coEInitCmdData = (moduleMailboxCoEInitCmd.Data = new CoEInitCmdData());
						// Shares ReadCoEInitCmdData with device commands, so the Data payload and
						// its AdaptAutomatically flag are read the same way.
						ReadCoEInitCmdData(childNode, coEInitCmdData);
					}
				}
			}
		}

		/// <summary>
		/// The element text is the index, read with ReadHexDecValue. DependOnSlot and
		/// DependOnSlotGroup are optional boolean attributes.
		/// </summary>
		private static void ReadModuleMailboxCoEInitCmdIndex(XmlNode node, ModuleMailboxCoEInitCmdIndex moduleMailboxCoEInitCmdIndex)
		{
			moduleMailboxCoEInitCmdIndex.Index = node.ReadHexDecValue();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "DependOnSlot")
					{
						moduleMailboxCoEInitCmdIndex.DependOnSlot = attribute.ReadBooleanType();
						continue;
					}
					if (name == "DependOnSlotGroup")
					{
						moduleMailboxCoEInitCmdIndex.DependOnSlotGroup = attribute.ReadBooleanType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Appends every Module child to Modules.Module, creating the list only if it is null. This
		/// is why repeated module roots in ReadEtherCATModule add to one list.
		/// </summary>
		private static void ReadModules(XmlNode node, Modules modules)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "Module")
				{
					var moduleType = new ModuleType();
					ReadModuleType(childNode, moduleType);
					if (modules.Module == null)
					{
						modules.Module = new ObservableCollection<ModuleType>();
					}
					modules.Module.Add(moduleType);
				}
			}
		}

		/// <summary>
		/// Reads SRA_ParameterSupported, then the module's children. TxPdo, RxPdo and
		/// SafetyParaMapping repeat into separate PdoType lists, and Name uses the
		/// preferred-language rule.
		/// </summary>
		private static void ReadModuleType(XmlNode node, ModuleType moduleType)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "SRA_ParameterSupported")
					{
						moduleType.SRA_ParameterSupported = attribute.ReadBooleanType();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "Type"))
						{
							if (!(name == "DcOpModeName"))
							{
								if (!(name == "Profile"))
								{
									if (!(name == "Image16x14"))
									{
										if (!(name == "ImageData16x14"))
										{
											if (!(name == "ImageFile16x14"))
											{
												if (!(name == "TxPdo"))
												{
													if (!(name == "RxPdo"))
													{
														if (!(name == "SafetyParaMapping"))
														{
															if (!(name == "Mailbox"))
															{
																if (name == "VendorSpecific")
																{
																	var kSVendorSpecificType = new KSVendorSpecificType();
																	ReadKSVendorSpecificType(childNode, kSVendorSpecificType);
																	moduleType.VendorSpecific = kSVendorSpecificType;
																}
															}
															else
															{
																var moduleTypeMailbox = new ModuleTypeMailbox();
																ReadModuleTypeMailbox(childNode, moduleTypeMailbox);
																moduleType.Mailbox = moduleTypeMailbox;
															}
														}
														else
														{
															var pdoType = new PdoType();
															ReadPdoType(childNode, pdoType);
															if (moduleType.SafetyParaMapping == null)
															{
																moduleType.SafetyParaMapping = new ObservableCollection<PdoType>();
															}
															// SafetyParaMapping entries use the same PdoType
															// reader as TxPdo and RxPdo, but are kept in their
															// own list.
															moduleType.SafetyParaMapping.Add(pdoType);
														}
													}
													else
													{
														var rxPdo = new PdoType();
														ReadPdoType(childNode, rxPdo);
														if (moduleType.RxPdo == null)
														{
															moduleType.RxPdo = new ObservableCollection<PdoType>();
														}
														moduleType.RxPdo.Add(rxPdo);
													}
												}
												else
												{
													var pdoType3 = new PdoType();
													ReadPdoType(childNode, pdoType3);
													if (moduleType.TxPdo == null)
													{
														moduleType.TxPdo = new ObservableCollection<PdoType>();
													}
													moduleType.TxPdo.Add(pdoType3);
												}
											}
											else
											{
												moduleType.ImageFile16x14 = childNode.ReadStringType();
											}
										}
										else
										{
											moduleType.ImageData16x14 = childNode.ReadImageDataType();
										}
									}
									else
									{
										moduleType.Image16x14 = childNode.ReadStringType();
									}
								}
								else
								{
									var profileType = new ProfileType();
									ReadProfileType(childNode, profileType);
									// Profile is a single ProfileType here, whose shape differs
									// from the device's DeviceTypeProfileType list.
									moduleType.Profile = profileType;
								}
							}
							else
							{
								moduleType.DcOpModeName = childNode.ReadStringType();
							}
						}
						else
						{
							var moduleTypeType = new ModuleTypeType();
							ReadModuleTypeType(childNode, moduleTypeType);
							moduleType.Type = moduleTypeType;
						}
					}
					else
					{
						uint linkId;
						string nameText = childNode.ReadNameType(out linkId);
						if (string.IsNullOrEmpty(moduleType.Name) || linkId == PreferedLanguage)
						{
							moduleType.Name = nameText;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only CoE children are read, and each is appended, so a module mailbox can hold several
		/// CoE blocks.
		/// </summary>
		private static void ReadModuleTypeMailbox(XmlNode node, ModuleTypeMailbox moduleTypeMailbox)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "CoE")
				{
					var moduleMailboxCoE = new ModuleMailboxCoE();
					ReadModuleMailboxCoE(childNode, moduleMailboxCoE);
					if (moduleTypeMailbox.CoE == null)
					{
						moduleTypeMailbox.CoE = new ObservableCollection<ModuleMailboxCoE>();
					}
					moduleTypeMailbox.CoE.Add(moduleMailboxCoE);
				}
			}
		}

		/// <summary>
		/// The element text is the module type. ModuleClass is a string, ModuleIdent a
		/// ReadHexDecValue number and ModulePdoGroup an integer.
		/// </summary>
		private static void ReadModuleTypeType(XmlNode node, ModuleTypeType moduleTypeType)
		{
			moduleTypeType.Type = node.ReadStringType();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (!(name == "ModuleClass"))
					{
						if (!(name == "ModuleIdent"))
						{
							if (name == "ModulePdoGroup")
							{
								moduleTypeType.ModulePdoGroup = attribute.ReadInt();
							}
						}
						else
						{
							moduleTypeType.ModuleIdent = attribute.ReadHexDecValue();
						}
					}
					else
					{
						moduleTypeType.ModuleClass = attribute.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Reads an object's Info. DefaultValue, MinValue, MaxValue and Unit go through
		/// ReadHexDecValue, while the Default, Min and Max Data forms are hex binary. Name and
		/// DisplayName are plain strings here, without the language rule.
		/// </summary>
		private static void ReadObjectInfoType(XmlNode node, ObjectInfoType objectInfoType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "SubItem"))
					{
						if (!(name == "Name"))
						{
							if (!(name == "DisplayName"))
							{
								if (!(name == "DefaultValue"))
								{
									if (!(name == "DefaultData"))
									{
										if (!(name == "DefaultString"))
										{
											if (!(name == "Unit"))
											{
												if (!(name == "MaxValue"))
												{
													if (!(name == "MaxData"))
													{
														if (!(name == "MinValue"))
														{
															if (name == "MinData")
															{
																objectInfoType.MinData = childNode.ReadHexBinary();
															}
														}
														else
														{
															objectInfoType.MinValue = childNode.ReadHexDecValue();
														}
													}
													else
													{
														objectInfoType.MaxData = childNode.ReadHexBinary();
													}
												}
												else
												{
													objectInfoType.MaxValue = childNode.ReadHexDecValue();
												}
											}
											else
											{
												objectInfoType.Unit = childNode.ReadHexDecValue();
											}
										}
										else
										{
											objectInfoType.DefaultString = childNode.ReadStringType();
										}
									}
									else
									{
										objectInfoType.DefaultData = childNode.ReadHexBinary();
									}
								}
								else
								{
									objectInfoType.DefaultValue = childNode.ReadHexDecValue();
								}
							}
							else
							{
								objectInfoType.DisplayName = childNode.ReadStringType();
							}
						}
						else
						{
							objectInfoType.Name = childNode.ReadStringType();
						}
					}
					else
					{
						var objectInfoTypeSubItem = new ObjectInfoTypeSubItem();
						ReadObjectInfoTypeSubItem(childNode, objectInfoTypeSubItem);
						if (objectInfoType.SubItem == null)
						{
							objectInfoType.SubItem = new ObservableCollection<ObjectInfoTypeSubItem>();
						}
						// SubItem entries keep document order and may each carry a nested Info,
						// read by recursion.
						objectInfoType.SubItem.Add(objectInfoTypeSubItem);
					}
				}
			}
		}

		/// <summary>
		/// Name is a string. Info recurses into ReadObjectInfoType, so nesting depth follows the
		/// XML and nothing else bounds it.
		/// </summary>
		private static void ReadObjectInfoTypeSubItem(XmlNode node, ObjectInfoTypeSubItem objectInfoTypeSubItem)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (name == "Info")
						{
							var objectInfoType = new ObjectInfoType();
							ReadObjectInfoType(childNode, objectInfoType);
							objectInfoTypeSubItem.Info = objectInfoType;
						}
					}
					else
					{
						objectInfoTypeSubItem.Name = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Reads one dictionary object. Index becomes an ObjectTypeIndex, Name and Comment use the
		/// preferred-language rule, Type is a string and BitSize an integer. Info, Flags,
		/// Properties and Xml are single objects.
		/// </summary>
		private static void ReadObjectType(XmlNode node, ObjectType objectType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Index"))
					{
						if (!(name == "Name"))
						{
							if (!(name == "Comment"))
							{
								if (!(name == "Type"))
								{
									if (!(name == "BitSize"))
									{
										if (!(name == "Info"))
										{
											if (!(name == "Flags"))
											{
												if (!(name == "Properties"))
												{
													if (name == "Xml")
													{
														var xmlType = new XmlType();
														ReadXmlType(childNode, xmlType);
														objectType.Xml = xmlType;
													}
												}
												else
												{
													var properties = new Properties();
													ReadProperties(childNode, properties);
													objectType.Properties = properties;
												}
											}
											else
											{
												var objectTypeFlags = new ObjectTypeFlags();
												ReadObjectTypeFlags(childNode, objectTypeFlags);
												objectType.Flags = objectTypeFlags;
											}
										}
										else
										{
											var objectInfoType = new ObjectInfoType();
											ReadObjectInfoType(childNode, objectInfoType);
											objectType.Info = objectInfoType;
										}
									}
									else
									{
										objectType.BitSize = childNode.ReadInt();
									}
								}
								else
								{
									objectType.Type = childNode.ReadStringType();
								}
							}
							else
							{
								uint linkId;
								string commentText = childNode.ReadNameType(out linkId);
								if (string.IsNullOrEmpty(objectType.Comment) || linkId == PreferedLanguage)
								{
									objectType.Comment = commentText;
								}
							}
						}
						else
						{
							uint linkId;
							string nameText = childNode.ReadNameType(out linkId);
							if (string.IsNullOrEmpty(objectType.Name) || linkId == PreferedLanguage)
							{
								objectType.Name = nameText;
							}
						}
					}
					else
					{
						var objectTypeIndex = new ObjectTypeIndex();
						ReadObjectTypeIndex(childNode, objectTypeIndex);
						objectType.Index = objectTypeIndex;
					}
				}
			}
		}

		/// <summary>
		/// Access becomes an AccessType. Category, PdoMapping, SafetyMapping and Transition are
		/// NMTOKEN values, Setting and Backup integers, and Attribute a ReadHexDecValue number.
		/// </summary>
		private static void ReadObjectTypeFlags(XmlNode node, ObjectTypeFlags objectTypeFlags)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Access"))
					{
						if (!(name == "Category"))
						{
							if (!(name == "PdoMapping"))
							{
								if (!(name == "SafetyMapping"))
								{
									if (!(name == "Setting"))
									{
										if (!(name == "Backup"))
										{
											if (!(name == "Attribute"))
											{
												if (!(name == "Transition"))
												{
													if (name == "SdoAccess")
													{
														// SdoAccess takes InnerText directly instead of a
														// typed reader, so it holds the element's
														// concatenated text exactly as written.
														objectTypeFlags.SdoAccess = childNode.InnerText;
													}
												}
												else
												{
													objectTypeFlags.Transition = childNode.ReadNMTokenType();
												}
											}
											else
											{
												objectTypeFlags.Attribute = childNode.ReadHexDecValue();
											}
										}
										else
										{
											objectTypeFlags.Backup = childNode.ReadInt();
										}
									}
									else
									{
										objectTypeFlags.Setting = childNode.ReadInt();
									}
								}
								else
								{
									objectTypeFlags.SafetyMapping = childNode.ReadNMTokenType();
								}
							}
							else
							{
								objectTypeFlags.PdoMapping = childNode.ReadNMTokenType();
							}
						}
						else
						{
							objectTypeFlags.Category = childNode.ReadNMTokenType();
						}
					}
					else
					{
						var accessType = new AccessType();
						ReadAccessType(childNode, accessType);
						objectTypeFlags.Access = accessType;
					}
				}
			}
		}

		/// <summary>
		/// The element text is the index, read with ReadHexDecValue before the attribute check.
		/// Three optional boolean attributes follow.
		/// </summary>
		private static void ReadObjectTypeIndex(XmlNode node, ObjectTypeIndex objectTypeIndex)
		{
			objectTypeIndex.Index = node.ReadHexDecValue();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (!(name == "DependOnSlot"))
					{
						if (!(name == "DependOnSlotGroup"))
						{
							if (name == "OverwrittenByModule")
							{
								objectTypeIndex.OverwrittenByModule = attribute.ReadBooleanType();
							}
						}
						else
						{
							objectTypeIndex.DependOnSlotGroup = attribute.ReadBooleanType();
						}
					}
					else
					{
						objectTypeIndex.DependOnSlot = attribute.ReadBooleanType();
					}
				}
			}
		}

		/// <summary>
		/// Reads one DC operation mode. Name and Desc are strings and AssignActivate is a
		/// ReadHexDecValue number. The SYNC0 and SYNC1 timing elements each become one object, and
		/// Sm entries are collected in order.
		/// </summary>
		private static void ReadOpMode(XmlNode node, OpMode opMode)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "Desc"))
						{
							if (!(name == "AssignActivate"))
							{
								if (!(name == "CycleTimeSync0"))
								{
									if (!(name == "ShiftTimeSync0"))
									{
										if (!(name == "CycleTimeSync1"))
										{
											if (!(name == "ShiftTimeSync1"))
											{
												if (name == "Sm")
												{
													var opModeSm = new OpModeSm();
													ReadOpModeSm(childNode, opModeSm);
													if (opMode.Sm == null)
													{
														opMode.Sm = new ObservableCollection<OpModeSm>();
													}
													opMode.Sm.Add(opModeSm);
												}
											}
											else
											{
												var shiftTimeSync1Class = new ShiftTimeSync1Class();
												ReadShiftTimeSync1Class(childNode, shiftTimeSync1Class);
												opMode.ShiftTimeSync1 = shiftTimeSync1Class;
											}
										}
										else
										{
											var cycleTimeSync1Class = new CycleTimeSync1Class();
											ReadCycleTimeSync1Class(childNode, cycleTimeSync1Class);
											opMode.CycleTimeSync1 = cycleTimeSync1Class;
										}
									}
									else
									{
										var opModeShiftTimeSync0Class = new OpModeShiftTimeSync0Class();
										ReadOpModeShiftTimeSync0Class(childNode, opModeShiftTimeSync0Class);
										opMode.ShiftTimeSync0 = opModeShiftTimeSync0Class;
									}
								}
								else
								{
									var opModeCycleTimeSync = new OpModeCycleTimeSync0();
									ReadOpModeCycleTimeSync0(childNode, opModeCycleTimeSync);
									opMode.CycleTimeSync0 = opModeCycleTimeSync;
								}
							}
							else
							{
								opMode.AssignActivate = childNode.ReadHexDecValue();
							}
						}
						else
						{
							opMode.Desc = childNode.ReadStringType();
						}
					}
					else
					{
						opMode.Name = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// The element text is the SYNC0 cycle time, read with ReadInt. Factor is the only
		/// attribute read.
		/// </summary>
		private static void ReadOpModeCycleTimeSync0(XmlNode node, OpModeCycleTimeSync0 opModeCycleTimeSync0)
		{
			opModeCycleTimeSync0.CycleTimeSync0 = node.ReadInt();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				if (attribute.Name == "Factor")
				{
					opModeCycleTimeSync0.Factor = attribute.ReadInt();
				}
			}
		}

		/// <summary>
		/// The element text is the SYNC0 shift time. Factor, InputDelayTime and OutputDelayTime are
		/// integers, and Input is a boolean.
		/// </summary>
		private static void ReadOpModeShiftTimeSync0Class(XmlNode node, OpModeShiftTimeSync0Class opModeShiftTimeSync0Class)
		{
			opModeShiftTimeSync0Class.OpModeShiftTimeSync0 = node.ReadInt();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "Factor")
					{
						opModeShiftTimeSync0Class.Factor = attribute.ReadInt();
						continue;
					}
					if (name == "InputDelayTime")
					{
						opModeShiftTimeSync0Class.InputDelayTime = attribute.ReadInt();
						continue;
					}
					if (name == "Input")
					{
						opModeShiftTimeSync0Class.Input = attribute.ReadBooleanType();
						continue;
					}
					if (name == "OutputDelayTime")
					{
						opModeShiftTimeSync0Class.OutputDelayTime = attribute.ReadInt();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Reads the No attribute, then CycleTime, ShiftTime, SyncType and a single Pdo child.
		/// </summary>
		private static void ReadOpModeSm(XmlNode node, OpModeSm opModeSm)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "No")
					{
						opModeSm.No = attribute.ReadInt();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "CycleTime"))
					{
						if (!(name == "ShiftTime"))
						{
							if (!(name == "SyncType"))
							{
								if (name == "Pdo")
								{
									var opModeSmPdo = new OpModeSmPdo();
									ReadOpModeSmPdo(childNode, opModeSmPdo);
									opModeSm.Pdo = opModeSmPdo;
								}
							}
							else
							{
								opModeSm.SyncType = childNode.ReadInt();
							}
						}
						else
						{
							var opModeSmShiftTime = new OpModeSmShiftTime();
							ReadOpModeSmShiftTime(childNode, opModeSmShiftTime);
							opModeSm.ShiftTime = opModeSmShiftTime;
						}
					}
					else
					{
						var opModeSmCycleTime = new OpModeSmCycleTime();
						ReadOpModeSmCycleTime(childNode, opModeSmCycleTime);
						opModeSm.CycleTime = opModeSmCycleTime;
					}
				}
			}
		}

		/// <summary>
		/// The element text is the cycle time, with an optional Factor attribute.
		/// </summary>
		private static void ReadOpModeSmCycleTime(XmlNode node, OpModeSmCycleTime opModeSmCycleTime)
		{
			opModeSmCycleTime.CycleTime = node.ReadInt();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				if (attribute.Name == "Factor")
				{
					opModeSmCycleTime.Factor = attribute.ReadInt();
				}
			}
		}

		/// <summary>
		/// Only the element text is read, with ReadHexDecValue; attributes are ignored.
		/// </summary>
		private static void ReadOpModeSmPdo(XmlNode node, OpModeSmPdo opModeSmPdo)
		{
			opModeSmPdo.Pdo = node.ReadHexDecValue();
		}

		/// <summary>
		/// The element text is the shift time, with an optional MinAfterSync attribute.
		/// </summary>
		private static void ReadOpModeSmShiftTime(XmlNode node, OpModeSmShiftTime opModeSmShiftTime)
		{
			opModeSmShiftTime.ShiftTime = node.ReadInt();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				if (attribute.Name == "MinAfterSync")
				{
					opModeSmShiftTime.MinAfterSync = attribute.ReadInt();
				}
			}
		}

		/// <summary>
		/// Called with the ParentGroup attribute node, whose value becomes the string.
		/// </summary>
		private static void ReadParentGroupType(XmlNode node, ParentGroupType parentGroupType)
		{
			parentGroupType.ParentGroup = node.ReadStringType();
		}

		/// <summary>
		/// Reads the Sm, Fixed, Mandatory and Virtual attributes, then Index, a localized Name,
		/// Entry and Exclude lists, and ExcludedSm. The same reader serves device and module TxPdo,
		/// RxPdo and SafetyParaMapping.
		/// </summary>
		private static void ReadPdoType(XmlNode node, PdoType pdoType)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (name == "Sm")
						{
							pdoType.Sm = attribute.ReadInt();
							continue;
						}
						if (name == "Fixed")
						{
							pdoType.Fixed = attribute.ReadBooleanType();
							continue;
						}
						if (name == "Mandatory")
						{
							pdoType.Mandatory = attribute.ReadBooleanType();
							continue;
						}
						if (name == "Virtual")
						{
							pdoType.Virtual = attribute.ReadBooleanType();
							continue;
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "Index"))
					{
						if (!(childName == "Name"))
						{
							if (!(childName == "Entry"))
							{
								if (!(childName == "Exclude"))
								{
									if (childName == "ExcludedSm")
									{
										pdoType.ExcludedSm = childNode.ReadInt();
									}
								}
								else
								{
									var pdoTypeExclude = new PdoTypeExclude();
									ReadPdoTypeExclude(childNode, pdoTypeExclude);
									if (pdoType.Exclude == null)
									{
										pdoType.Exclude = new ObservableCollection<PdoTypeExclude>();
									}
									pdoType.Exclude.Add(pdoTypeExclude);
								}
							}
							else
							{
								var pdoTypeEntry = new PdoTypeEntry();
								ReadPdoTypeEntry(childNode, pdoTypeEntry);
								if (pdoType.Entry == null)
								{
									pdoType.Entry = new ObservableCollection<PdoTypeEntry>();
								}
								// Entries keep document order, which is the order in which the
								// PDO's mapped items are listed.
								pdoType.Entry.Add(pdoTypeEntry);
							}
						}
						else
						{
							uint linkId;
							string nameText = childNode.ReadNameType(out linkId);
							if (string.IsNullOrEmpty(pdoType.Name) || linkId == PreferedLanguage)
							{
								pdoType.Name = nameText;
							}
						}
					}
					else
					{
						var pdoTypeIndex = new PdoTypeIndex();
						ReadPdoTypeIndex(childNode, pdoTypeIndex);
						pdoType.Index = pdoTypeIndex;
					}
				}
			}
		}

		/// <summary>
		/// Reads one PDO entry. Index becomes a PdoTypeIndex, SubIndex and BitLen come from
		/// ReadHexDecValue, Name uses the preferred-language rule, Comment is a string and DataType
		/// carries its own attributes.
		/// </summary>
		private static void ReadPdoTypeEntry(XmlNode node, PdoTypeEntry pdoTypeEntry)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Index"))
					{
						if (!(name == "SubIndex"))
						{
							if (!(name == "BitLen"))
							{
								if (!(name == "Name"))
								{
									if (!(name == "Comment"))
									{
										// Names other than DataType leave through this continue.
										// Comment and DataType leave through the continue after
										// the inner if-else, and only Name reaches the
										// localized-text code below.
										if (!(name == "DataType"))
										{
											continue;
										}
										var pdoTypeEntryDataType = new PdoTypeEntryDataType();
										ReadPdoTypeEntryDataType(childNode, pdoTypeEntryDataType);
										// Attributes are read first and then the element text is
										// assigned to DataType. The attribute reader never touches
										// DataType, so swapping the two calls would give the same
										// result.
										pdoTypeEntryDataType.DataType = childNode.ReadStringType();
										pdoTypeEntry.DataType = pdoTypeEntryDataType;
									}
									else
									{
										pdoTypeEntry.Comment = childNode.ReadStringType();
									}
									continue;
								}
								uint linkId;
								string nameText = childNode.ReadNameType(out linkId);
								if (string.IsNullOrEmpty(pdoTypeEntry.Name) || linkId == PreferedLanguage)
								{
									pdoTypeEntry.Name = nameText;
								}
							}
							else
							{
								// BitLen passes ReadHexDecValue's result through an int cast,
								// while SubIndex takes it as returned.
								pdoTypeEntry.BitLen = (int)childNode.ReadHexDecValue();
							}
						}
						else
						{
							pdoTypeEntry.SubIndex = childNode.ReadHexDecValue();
						}
					}
					else
					{
						var pdoTypeIndex = new PdoTypeIndex();
						ReadPdoTypeIndex(childNode, pdoTypeIndex);
						pdoTypeEntry.Index = pdoTypeIndex;
					}
				}
			}
		}

		/// <summary>
		/// Reads only the SwapData NMTOKEN and the DScale string. DataType itself is set by the
		/// caller.
		/// </summary>
		private static void ReadPdoTypeEntryDataType(XmlNode node, PdoTypeEntryDataType pdoTypeEntryDataType)
		{
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "SwapData")
					{
						pdoTypeEntryDataType.SwapData = attribute.ReadNMTokenType();
						continue;
					}
					if (name == "DScale")
					{
						pdoTypeEntryDataType.DScale = attribute.ReadStringType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// The element text is the excluded PDO index, read with ReadHexDecValue. DependOnSlot and
		/// DependOnSlotGroup are optional booleans.
		/// </summary>
		private static void ReadPdoTypeExclude(XmlNode node, PdoTypeExclude pdoTypeExclude)
		{
			pdoTypeExclude.Exclude = node.ReadHexDecValue();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "DependOnSlot")
					{
						pdoTypeExclude.DependOnSlot = attribute.ReadBooleanType();
						continue;
					}
					if (name == "DependOnSlotGroup")
					{
						pdoTypeExclude.DependOnSlotGroup = attribute.ReadBooleanType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Shared by PdoType.Index and PdoTypeEntry.Index. The text is read with ReadHexDecValue,
		/// then the two DependOnSlot flags are read.
		/// </summary>
		private static void ReadPdoTypeIndex(XmlNode node, PdoTypeIndex pdoTypeIndex)
		{
			pdoTypeIndex.Index = node.ReadHexDecValue();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (name == "DependOnSlot")
					{
						pdoTypeIndex.DependOnSlot = attribute.ReadBooleanType();
						continue;
					}
					if (name == "DependOnSlotGroup")
					{
						pdoTypeIndex.DependOnSlotGroup = attribute.ReadBooleanType();
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Called with the Physics attribute node; its value is stored as a string.
		/// </summary>
		private static void ReadPhysicsTypeClass(XmlNode node, PhysicsTypeClass physicsTypeClass)
		{
			physicsTypeClass.Physics = node.ReadStringType();
		}

		/// <summary>
		/// Type is an NMTOKEN value, Connector and Label are strings, and PhysicalPhyAddr, TxDelay
		/// and RxDelay are integers.
		/// </summary>
		private static void ReadPort(XmlNode node, Port port)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Type"))
					{
						if (!(name == "Connector"))
						{
							if (!(name == "Label"))
							{
								if (!(name == "PhysicalPhyAddr"))
								{
									if (!(name == "TxDelay"))
									{
										if (name == "RxDelay")
										{
											port.RxDelay = childNode.ReadInt();
										}
									}
									else
									{
										port.TxDelay = childNode.ReadInt();
									}
								}
								else
								{
									port.PhysicalPhyAddr = childNode.ReadInt();
								}
							}
							else
							{
								port.Label = childNode.ReadStringType();
							}
						}
						else
						{
							port.Connector = childNode.ReadStringType();
						}
					}
					else
					{
						port.Type = childNode.ReadNMTokenType();
					}
				}
			}
		}

		/// <summary>
		/// The module-level profile: DictionaryFile and ChannelInfo are single values here and
		/// DiagMessages is a list. That is the reverse of the device profile in
		/// ReadDeviceTypeProfileType.
		/// </summary>
		private static void ReadProfileType(XmlNode node, ProfileType profileType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "AddInfo"))
					{
						if (!(name == "ChannelCount"))
						{
							if (!(name == "ChannelInfo"))
							{
								if (!(name == "DiagFile"))
								{
									if (!(name == "DiagMessages"))
									{
										if (!(name == "Dictionary"))
										{
											if (!(name == "DictionaryFile"))
											{
												if (!(name == "ProfileNo"))
												{
													if (name == "VendorSpecific")
													{
														var vendorSpecificType = new VendorSpecificType();
														ReadVendorSpecificType(childNode, vendorSpecificType);
														profileType.VendorSpecific = vendorSpecificType;
													}
												}
												else
												{
													profileType.ProfileNo = childNode.ReadInt();
												}
											}
											else
											{
												profileType.DictionaryFile = childNode.ReadStringType();
											}
										}
										else
										{
											var dictionaryType = new DictionaryType();
											ReadDictionaryType(childNode, dictionaryType);
											profileType.Dictionary = dictionaryType;
										}
									}
									else
									{
										var diagnosticsType = new DiagnosticsType();
										ReadDiagnosticsType(childNode, diagnosticsType);
										if (profileType.DiagMessages == null)
										{
											profileType.DiagMessages = new ObservableCollection<DiagnosticsType>();
										}
										// Each DiagMessages element adds a DiagnosticsType, in
										// document order.
										profileType.DiagMessages.Add(diagnosticsType);
									}
								}
								else
								{
									profileType.DiagFile = childNode.ReadStringType();
								}
							}
							else
							{
								var profileTypeChannelInfo = new ProfileTypeChannelInfo();
								ReadProfileTypeChannelInfo(childNode, profileTypeChannelInfo);
								profileType.ChannelInfo = profileTypeChannelInfo;
							}
						}
						else
						{
							profileType.ChannelCount = childNode.ReadInt();
						}
					}
					else
					{
						profileType.AddInfo = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Reads OverwrittenByModule, then ProfileNo, AddInfo and DisplayName.
		/// </summary>
		private static void ReadProfileTypeChannelInfo(XmlNode node, ProfileTypeChannelInfo profileTypeChannelInfo)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "OverwrittenByModule")
					{
						profileTypeChannelInfo.OverwrittenByModule = attribute.ReadBooleanType();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "ProfileNo"))
					{
						if (!(name == "AddInfo"))
						{
							if (name == "DisplayName")
							{
								// Unlike ReadChannelInfo, DisplayName uses ReadStringType without
								// the language rule, so the last DisplayName element wins.
								profileTypeChannelInfo.DisplayName = childNode.ReadStringType();
							}
						}
						else
						{
							profileTypeChannelInfo.AddInfo = childNode.ReadInt();
						}
					}
					else
					{
						profileTypeChannelInfo.ProfileNo = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Collects each Property child in order; the list stays null for an empty Properties
		/// element.
		/// </summary>
		private static void ReadProperties(XmlNode node, Properties properties)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "Property")
				{
					var propertyType = new PropertyType();
					ReadPropertyType(childNode, propertyType);
					if (properties.Property == null)
					{
						properties.Property = new ObservableCollection<PropertyType>();
					}
					properties.Property.Add(propertyType);
				}
			}
		}

		/// <summary>
		/// Name and Value are strings. Desc uses the preferred-language rule.
		/// </summary>
		private static void ReadPropertyType(XmlNode node, PropertyType propertyType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "Value"))
						{
							if (name == "Desc")
							{
								uint linkId;
								string descText = childNode.ReadNameType(out linkId);
								if (string.IsNullOrEmpty(propertyType.Desc) || linkId == PreferedLanguage)
								{
									propertyType.Desc = descText;
								}
							}
						}
						else
						{
							propertyType.Value = childNode.ReadStringType();
						}
					}
					else
					{
						propertyType.Name = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// The element text is the SYNC1 shift time. InputDelayTime, Factor and OutputDelayTime are
		/// integers, and Input is a boolean.
		/// </summary>
		private static void ReadShiftTimeSync1Class(XmlNode node, ShiftTimeSync1Class shiftTimeSync1Class)
		{
			shiftTimeSync1Class.ShiftTimeSync1 = node.ReadInt();
			if (node.Attributes == null)
			{
				return;
			}
			foreach (XmlAttribute attribute in node.Attributes)
			{
				string name = attribute.Name;
				if (name != null)
				{
					if (!(name == "InputDelayTime"))
					{
						if (!(name == "Factor"))
						{
							if (!(name == "Input"))
							{
								if (name == "OutputDelayTime")
								{
									shiftTimeSync1Class.OutputDelayTime = attribute.ReadInt();
								}
							}
							else
							{
								shiftTimeSync1Class.Input = attribute.ReadBooleanType();
							}
						}
						else
						{
							shiftTimeSync1Class.Factor = attribute.ReadInt();
						}
					}
					else
					{
						shiftTimeSync1Class.InputDelayTime = attribute.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// SlotGroup is a ReadHexDecValue attribute. Name and ImageFile16x14 are plain strings, and
		/// ImageData16x14 goes through ReadImageDataType.
		/// </summary>
		private static void ReadSlotGroupData(XmlNode node, SlotGroupData slotGroupData)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Name == "SlotGroup")
					{
						slotGroupData.SlotGroup = attribute.ReadHexDecValue();
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "ImageData16x14"))
						{
							if (name == "ImageFile16x14")
							{
								slotGroupData.ImageFile16x14 = childNode.ReadStringType();
							}
						}
						else
						{
							slotGroupData.ImageData16x14 = childNode.ReadImageDataType();
						}
					}
					else
					{
						slotGroupData.Name = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Name uses the preferred-language rule; ModuleIdent is a ReadHexDecValue number, and a
		/// later one overwrites.
		/// </summary>
		private static void ReadSlotSelections(XmlNode node, SlotSelections slotSelections)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (name == "ModuleIdent")
						{
							slotSelections.ModuleIdent = childNode.ReadHexDecValue();
						}
					}
					else
					{
						uint linkId;
						string nameText = childNode.ReadNameType(out linkId);
						if (string.IsNullOrEmpty(slotSelections.Name) || linkId == PreferedLanguage)
						{
							slotSelections.Name = nameText;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the slot attributes, then ModuleClass, ModuleIdent and the image children.
		/// MinInstances and MaxInstances keep ReadHexDecValue's type, while the group, index and
		/// PDO increments are cast to int.
		/// </summary>
		private static void ReadSlotType(XmlNode node, SlotType slotType)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (!(name == "MinInstances"))
						{
							if (!(name == "MaxInstances"))
							{
								if (!(name == "SlotGroup"))
								{
									if (!(name == "SlotGroupIndexIncrement"))
									{
										if (!(name == "SlotIndexIncrement"))
										{
											if (!(name == "SlotPdoIncrement"))
											{
												if (!(name == "SlotGroupPdoIncrement"))
												{
													if (name == "TreeView")
													{
														slotType.TreeView = attribute.ReadNMTokenType();
													}
												}
												else
												{
													slotType.SlotGroupPdoIncrement = (int)attribute.ReadHexDecValue();
												}
											}
											else
											{
												slotType.SlotPdoIncrement = (int)attribute.ReadHexDecValue();
											}
										}
										else
										{
											slotType.SlotIndexIncrement = (int)attribute.ReadHexDecValue();
										}
									}
									else
									{
										slotType.SlotGroupIndexIncrement = (int)attribute.ReadHexDecValue();
									}
								}
								else
								{
									slotType.SlotGroup = (int)attribute.ReadHexDecValue();
								}
							}
							else
							{
								slotType.MaxInstances = attribute.ReadHexDecValue();
							}
						}
						else
						{
							slotType.MinInstances = attribute.ReadHexDecValue();
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "ModuleClass"))
					{
						if (!(childName == "ModuleIdent"))
						{
							if (!(childName == "Image16x14"))
							{
								if (!(childName == "ImageData16x14"))
								{
									if (childName == "ImageFile16x14")
									{
										slotType.ImageFile16x14 = childNode.ReadStringType();
									}
								}
								else
								{
									slotType.ImageData16x14 = childNode.ReadImageDataType();
								}
							}
							else
							{
								slotType.Image16x14 = childNode.ReadStringType();
							}
						}
						else
						{
							var moduleIdent = new ModuleIdent();
							ReadModuleIdent(childNode, moduleIdent);
							slotType.ModuleIdent = moduleIdent;
							// ModuleIdent holds the last identifier read, while ModuleIdentList
							// collects all of them in order. ModuleIdentList is used with no null
							// check, so SlotType must provide it already created.
							slotType.ModuleIdentList.Add(moduleIdent);
						}
					}
					else
					{
						var moduleClass = new ModuleClass();
						ReadModuleClass(childNode, moduleClass);
						slotType.ModuleClass = moduleClass;
					}
				}
			}
		}

		/// <summary>
		/// Reads ChannelCount and DriveFollowsBit3Support, then a DiagFile string list, one
		/// DiagMessages object and InitCmd entries in order.
		/// </summary>
		private static void ReadSoE(XmlNode node, SoE soE)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (!(name == "ChannelCount"))
						{
							if (name == "DriveFollowsBit3Support")
							{
								soE.DriveFollowsBit3Support = attribute.ReadBooleanType();
							}
						}
						else
						{
							soE.ChannelCount = attribute.ReadInt();
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "DiagFile"))
					{
						if (!(childName == "DiagMessages"))
						{
							if (childName == "InitCmd")
							{
								var soEInitCmd = new SoEInitCmd();
								ReadSoEInitCmd(childNode, soEInitCmd);
								if (soE.InitCmd == null)
								{
									soE.InitCmd = new ObservableCollection<SoEInitCmd>();
								}
								soE.InitCmd.Add(soEInitCmd);
							}
						}
						else
						{
							var diagnosticsType = new DiagnosticsType();
							ReadDiagnosticsType(childNode, diagnosticsType);
							soE.DiagMessages = diagnosticsType;
						}
					}
					else
					{
						if (soE.DiagFile == null)
						{
							soE.DiagFile = new ObservableCollection<string>();
						}
						soE.DiagFile.Add(childNode.ReadStringType());
					}
				}
			}
		}

		/// <summary>
		/// Comment is a string, IDN an integer, Data hex binary and Transition an NMTOKEN value.
		/// </summary>
		private static void ReadSoEInitCmd(XmlNode node, SoEInitCmd soEInitCmd)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Comment"))
					{
						if (!(name == "IDN"))
						{
							if (!(name == "Data"))
							{
								if (name == "Transition")
								{
									soEInitCmd.Transition = childNode.ReadNMTokenType();
								}
							}
							else
							{
								soEInitCmd.Data = childNode.ReadHexBinary();
							}
						}
						else
						{
							soEInitCmd.IDN = childNode.ReadInt();
						}
					}
					else
					{
						soEInitCmd.Comment = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// Reads the state-machine timeouts as integers. A child that matches none of the four
		/// names leaves every field unchanged.
		/// </summary>
		private static void ReadStateMachineTimeout(XmlNode node, StateMachineTimeout stateMachineTimeout)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "PreopTimeout"))
					{
						// The SafeopOpTimeout element sets SafeopOpTimout. Any other name falls
						// through and leaves the field unchanged.
						if (!(name == "SafeopOpTimeout"))
						{
							if (!(name == "BackToInitTimeout"))
							{
								if (name == "BackToSafeopTimeout")
								{
									stateMachineTimeout.BackToSafeopTimeout = childNode.ReadInt();
								}
							}
							else
							{
								stateMachineTimeout.BackToInitTimeout = childNode.ReadInt();
							}
						}
						else
						{
							stateMachineTimeout.SafeopOpTimout = childNode.ReadInt();
						}
					}
					else
					{
						stateMachineTimeout.PreopTimeout = childNode.ReadInt();
					}
				}
			}
		}

		/// <summary>
		/// Reads one member of a DataType. SubIdx, DefaultValue, MinValue and MaxValue go through
		/// ReadHexDecValue, BitOffs and BitSize through ReadInt, and DefaultData is hex binary.
		/// DisplayName and Comment use the preferred-language rule, but Name does not.
		/// </summary>
		private static void ReadSubItemType(XmlNode node, SubItemType subItemType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "SubIdx"))
					{
						if (!(name == "Name"))
						{
							if (!(name == "DisplayName"))
							{
								if (!(name == "BitOffs"))
								{
									if (!(name == "BitSize"))
									{
										if (!(name == "DefaultValue"))
										{
											if (!(name == "DefaultString"))
											{
												if (!(name == "DefaultData"))
												{
													if (!(name == "MinValue"))
													{
														if (!(name == "MaxValue"))
														{
															if (!(name == "Type"))
															{
																if (!(name == "Comment"))
																{
																	if (!(name == "Flags"))
																	{
																		if (!(name == "Property"))
																		{
																			if (name == "Xml")
																			{
																				var xmlType = new XmlType();
																				ReadXmlType(childNode, xmlType);
																				subItemType.Xml = xmlType;
																			}
																		}
																		else
																		{
																			var propertyType = new PropertyType();
																			ReadPropertyType(childNode, propertyType);
																			// Property is a single PropertyType here, read
																			// directly from the Property element, not from a
																			// Properties container as in ReadDataTypeType.
																			subItemType.Property = propertyType;
																		}
																	}
																	else
																	{
																		var subItemTypeFlags = new SubItemTypeFlags();
																		ReadSubItemTypeFlags(childNode, subItemTypeFlags);
																		subItemType.Flags = subItemTypeFlags;
																	}
																}
																else
																{
																	uint linkId;
																	string commentText = childNode.ReadNameType(out linkId);
																	if (string.IsNullOrEmpty(subItemType.Comment) || linkId == PreferedLanguage)
																	{
																		subItemType.Comment = commentText;
																	}
																}
															}
															else
															{
																subItemType.Type = childNode.ReadStringType();
															}
														}
														else
														{
															subItemType.MaxValue = childNode.ReadHexDecValue();
														}
													}
													else
													{
														subItemType.MinValue = childNode.ReadHexDecValue();
													}
												}
												else
												{
													subItemType.DefaultData = childNode.ReadHexBinary();
												}
											}
											else
											{
												subItemType.DefaultString = childNode.ReadStringType();
											}
										}
										else
										{
											subItemType.DefaultValue = childNode.ReadHexDecValue();
										}
									}
									else
									{
										subItemType.BitSize = childNode.ReadInt();
									}
								}
								else
								{
									subItemType.BitOffs = childNode.ReadInt();
								}
							}
							else
							{
								uint linkId;
								string displayNameText = childNode.ReadNameType(out linkId);
								if (string.IsNullOrEmpty(subItemType.DisplayName) || linkId == PreferedLanguage)
								{
									subItemType.DisplayName = displayNameText;
								}
							}
						}
						else
						{
							subItemType.Name = childNode.ReadStringType();
						}
					}
					else
					{
						subItemType.SubIdx = childNode.ReadHexDecValue();
					}
				}
			}
		}

		/// <summary>
		/// Same flag reading as ReadObjectTypeFlags, except that Transition and SdoAccess are not
		/// read for subitems.
		/// </summary>
		private static void ReadSubItemTypeFlags(XmlNode node, SubItemTypeFlags subItemTypeFlags)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Access"))
					{
						if (!(name == "Category"))
						{
							if (!(name == "PdoMapping"))
							{
								if (!(name == "SafetyMapping"))
								{
									if (!(name == "Setting"))
									{
										if (!(name == "Backup"))
										{
											if (name == "Attribute")
											{
												subItemTypeFlags.Attribute = childNode.ReadHexDecValue();
											}
										}
										else
										{
											subItemTypeFlags.Backup = childNode.ReadInt();
										}
									}
									else
									{
										subItemTypeFlags.Setting = childNode.ReadInt();
									}
								}
								else
								{
									subItemTypeFlags.SafetyMapping = childNode.ReadNMTokenType();
								}
							}
							else
							{
								subItemTypeFlags.PdoMapping = childNode.ReadNMTokenType();
							}
						}
						else
						{
							subItemTypeFlags.Category = childNode.ReadNMTokenType();
						}
					}
					else
					{
						var accessType = new AccessType();
						ReadAccessType(childNode, accessType);
						subItemTypeFlags.Access = accessType;
					}
				}
			}
		}

		/// <summary>
		/// Name and Symbol are strings; Index and NotationIndex go through ReadHexDecValue.
		/// </summary>
		private static void ReadUnitTypeType(XmlNode node, UnitTypeType unitTypeType)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string name = childNode.Name;
				if (name != null)
				{
					if (!(name == "Name"))
					{
						if (!(name == "Symbol"))
						{
							if (!(name == "Index"))
							{
								if (name == "NotationIndex")
								{
									unitTypeType.NotationIndex = childNode.ReadHexDecValue();
								}
							}
							else
							{
								unitTypeType.Index = childNode.ReadHexDecValue();
							}
						}
						else
						{
							unitTypeType.Symbol = childNode.ReadStringType();
						}
					}
					else
					{
						unitTypeType.Name = childNode.ReadStringType();
					}
				}
			}
		}

		/// <summary>
		/// The whole VendorSpecific element becomes one string through ReadStringType, with no
		/// per-child parsing.
		/// </summary>
		private static void ReadVendorSpecificType(XmlNode node, VendorSpecificType vendorSpecificType)
		{
			vendorSpecificType.VendorSpecific = node.ReadStringType();
		}

		/// <summary>
		/// Same as ReadVendorSpecificType, but it fills the KSVendorSpecificType used by devices
		/// and modules.
		/// </summary>
		private static void ReadKSVendorSpecificType(XmlNode node, KSVendorSpecificType deviceVendorSpecificType)
		{
			deviceVendorSpecificType.VendorSpecific = node.ReadStringType();
		}

		/// <summary>
		/// Reads FileVersion as an integer and UniqueName as a string, then Id through
		/// ReadHexDecValue. Name, URL, DescriptionURL and Comment each use the preferred-language
		/// rule independently.
		/// </summary>
		private static void ReadVendorType(XmlNode node, VendorType vendorType)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string name = attribute.Name;
					if (name != null)
					{
						if (name == "FileVersion")
						{
							vendorType.FileVersion = attribute.ReadInt();
							continue;
						}
						if (name == "UniqueName")
						{
							vendorType.UniqueName = attribute.ReadStringType();
							continue;
						}
					}
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string childName = childNode.Name;
				if (childName != null)
				{
					if (!(childName == "Id"))
					{
						if (!(childName == "Name"))
						{
							if (!(childName == "URL"))
							{
								if (!(childName == "Image16x14"))
								{
									if (!(childName == "ImageData16x14"))
									{
										if (!(childName == "ImageFile16x14"))
										{
											if (!(childName == "DescriptionURL"))
											{
												if (!(childName == "Comment"))
												{
													if (childName == "VendorSpecific")
													{
														var vendorSpecificType = new VendorSpecificType();
														ReadVendorSpecificType(childNode, vendorSpecificType);
														vendorType.VendorSpecific = vendorSpecificType;
													}
												}
												else
												{
													uint linkId;
													string commentText = childNode.ReadNameType(out linkId);
													if (string.IsNullOrEmpty(vendorType.Comment) || linkId == PreferedLanguage)
													{
														vendorType.Comment = commentText;
													}
												}
											}
											else
											{
												uint linkId;
												string descriptionUrlText = childNode.ReadNameType(out linkId);
												if (string.IsNullOrEmpty(vendorType.DescriptionURL) || linkId == PreferedLanguage)
												{
													vendorType.DescriptionURL = descriptionUrlText;
												}
											}
										}
										else
										{
											vendorType.ImageFile16x14 = childNode.ReadStringType();
										}
									}
									else
									{
										vendorType.ImageData16x14 = childNode.ReadImageDataType();
									}
								}
								else
								{
									vendorType.Image16x14 = childNode.ReadStringType();
								}
							}
							else
							{
								uint linkId;
								string urlText = childNode.ReadNameType(out linkId);
								if (string.IsNullOrEmpty(vendorType.URL) || linkId == PreferedLanguage)
								{
									vendorType.URL = urlText;
								}
							}
						}
						else
						{
							uint linkId;
							string nameText = childNode.ReadNameType(out linkId);
							if (string.IsNullOrEmpty(vendorType.Name) || linkId == PreferedLanguage)
							{
								vendorType.Name = nameText;
							}
						}
					}
					else
					{
						vendorType.Id = childNode.ReadHexDecValue();
					}
				}
			}
		}

		/// <summary>
		/// The whole VoE element is kept as one string.
		/// </summary>
		private static void ReadVoE(XmlNode node, VoE voE)
		{
			voE.VoEData = node.ReadStringType();
		}

		/// <summary>
		/// The element's content is kept as one string through ReadStringType, without parsing the
		/// embedded XML.
		/// </summary>
		private static void ReadXmlType(XmlNode node, XmlType xmlType)
		{
			xmlType.Xml = node.ReadStringType();
		}
	}
}
