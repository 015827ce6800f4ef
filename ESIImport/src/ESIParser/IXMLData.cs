namespace ESIParser
{
    /// <summary>
    /// A contract to set and get the xml body of the esi set of dictionary xml file.
    /// </summary>
    public interface IXMLData
    {
        /// <summary>
        /// Gets and sets the xml body of the esi set of dictionary xml file
        /// </summary>
        string XmlData { get; set; }
    }
}
