/*
 * Serializable XML shapes for a 4.2 description's device groups. Groups holds the repeated Group
 * elements, and each GroupType carries its parent group, name, type, comment, images and vendor
 * data.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESI42
{
    /// <summary>
    /// The device groups of a description, written as repeated Group elements.
    /// </summary>
    [Serializable]
    public class Groups
    {
        [XmlElement(IsNullable = true)]
        public ObservableCollection<GroupType> Group { get; set; }
    }

    [Serializable]
    public class GroupType
    {
        public ParentGroupType ParentGroup { get; set; }

        /// <summary>
        /// SortOrder is written as an attribute of Group; the other members are child elements.
        /// </summary>
        [XmlAttribute]
        public int SortOrder { get; set; }

        public string Comment { get; set; }

        public string Image16x14 { get; set; }

        public string ImageData16x14 { get; set; }

        public string ImageFile16x14 { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public VendorSpecificType VendorSpecific { get; set; }
    }
}
