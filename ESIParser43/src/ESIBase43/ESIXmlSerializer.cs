/*
 * Reads and writes EtherCATInfo as XML with XmlSerializer. A KESI read can also run the
 * post-processing that brings the result in line with data loaded from the database.
 */
using ESIParser;
using System;
using System.IO;
using System.Xml.Serialization;

namespace ESIBase
{
    public static class KESIDeserializer
    {
        public static EtherCATInfo DeserializeXml(string filePath)
        {
            EtherCATInfo esiInfo;
            try
            {
                using (FileStream sr = File.OpenRead(filePath))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(EtherCATInfo));
                    // If the root deserializes to something other than EtherCATInfo, the result is
                    // null rather than an exception.
                    esiInfo = ser.Deserialize(sr) as EtherCATInfo;
                }
            }
            catch(Exception ex)
            {
                // Any failure, including I/O, is rethrown with the file path, and the original
                // exception is kept as the inner exception.
                throw new Exception("Failed to deserialize " + filePath, ex);
            }
            return esiInfo;
        }

        /// <summary>
        /// Reads a KESI file and brings it to the current data model, as a database read does.
        /// </summary>
        public static EtherCATInfo DeserializeAndPostProcessKesi(string filePath)
        {
            var esiInfo = DeserializeXml(filePath);
            DatKesiPostProcess.PostProcessDatKesi(new[] { esiInfo });
            return esiInfo;
        }
    }

    public static class KESISerializer
    {
        public static void SerializeToXmls(System.Collections.Generic.IList<EtherCATInfo> eactInfoList, string targetFileName)
        {
            int i = 0;
            foreach (var eactInfo in eactInfoList)
            {
                // The first item keeps the target name and later items get their position
                // appended; for example, "a.xml", "a.xml1", "a.xml2".
                string fileName = (i == 0) ? targetFileName : targetFileName + i.ToString();
                SerializeECATInfoToXml(eactInfo, fileName);
                i++;
            }
        }

        public static void SerializeECATInfoToXml(EtherCATInfo ecatInfo, string fileName)
        {
            // The XML is built in memory and written in one call.
            using (MemoryStream strm = new MemoryStream())
            using (StreamWriter wtr = new StreamWriter(strm))
            {
                XmlSerializer s = new XmlSerializer(typeof(EtherCATInfo));
                s.Serialize(wtr, ecatInfo);
                // Flush is needed before ToArray, or buffered text would be missing from the
                // bytes.
                wtr.Flush();
                File.WriteAllBytes(fileName, strm.ToArray());
            }
        }
    }
}
