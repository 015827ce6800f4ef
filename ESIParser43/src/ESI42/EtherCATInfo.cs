using System;
using System.Xml.Serialization;

namespace ESI42
{
    /// <summary>
    /// Root of a 4.2 description: version, vendor, descriptions and reference. ESIFilePath records
    /// the file the description was read from and is not written to the XML.
    /// </summary>
    [Serializable]
    public class EtherCATInfo
    {
        [XmlAttribute]
        public string Version { get; set; }

        public VendorType Vendor { get; set; }

        public Description Descriptions { get; set; }

        public string InfoReference { get; set; }

        [XmlIgnore]
        public string ESIFilePath { get; set; }
    }
}
