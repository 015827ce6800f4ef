/*
 * XmlIgnore keeps XmlData out of anything XmlSerializer writes or reads.
 */
using System.Xml.Serialization;
#pragma warning disable 1591



namespace ESI42
{
	public class XMLData : IXMLData
	{
		[XmlIgnore]
		public string XmlData { get; set; }
	}
}
