/*
 * Writes ESI42 EtherCATInfo objects to XML files with XmlSerializer. Before serializing, each
 * device's receive and transmit PDO lists are converted into PdoType collections held in separate
 * properties. Those properties must be filled before Serialize runs, which is why every write goes
 * through SerializeECATInfoToXml.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ESIBase;

namespace ESI42
{
    public static class KESISerializer
    {
        public static void SerializeToXmls(List<EtherCATInfo> eactInfoList, string targetFileName)
        {
            var count = 0;
            foreach (var etherCatInfo in eactInfoList)
            {
                // The first info gets the target name unchanged, and later ones get the count
                // appended after the extension: "out.xml", then "out.xml1", then "out.xml2".
                var fileName = count == 0 ? targetFileName : targetFileName + count.ToString();
                SerializeECATInfoToXml(etherCatInfo, fileName);
                count++;
            }
        }

        public static void SerializeECATInfoToXml(EtherCATInfo target, string fileName)
        {
            // 填充需要序列化的属性

            foreach (var ksDeviceType in (target.Descriptions?.Devices?.Device).Get())
            {
                FillInSerializationProperties(ksDeviceType);
            }

            // The whole document is built in memory and written in one call, so a serialization
            // exception leaves the target file untouched.
            using (var ms = new MemoryStream())
            using (var serialWriter = new StreamWriter(ms))
            {
                var xmlSerializer = new XmlSerializer(typeof(EtherCATInfo));

                xmlSerializer.Serialize(serialWriter, target);
                serialWriter.Flush();

                File.WriteAllBytes(fileName, ms.ToArray());
            }
        }

        private static void FillInSerializationProperties(KSDeviceType dev)
        {
            dev.RxPdoForXmlSerialize = new ObservableCollection<PdoType>(dev.RxPdo.Get().Select(b => b.ToPdoType()));
            dev.TxPdoForXmlSerialize = new ObservableCollection<PdoType>(dev.TxPdo.Get().Select(b => b.ToPdoType()));
        }

        /// <summary>
        /// Maps only the listed members by name; no other KSPdoType member is carried over to the
        /// PdoType.
        /// </summary>
        internal static PdoType ToPdoType(this KSPdoType ksPdo)
        {
            return new PdoType
            {

                Entry = ksPdo.Entry,
                Exclude = ksPdo.Exclude,
                Sm = ksPdo.Sm,

                Index = ksPdo.Index,
                Name = ksPdo.Name,
                Fixed = ksPdo.Fixed,
                Mandatory = ksPdo.Mandatory
            };
        }
    }
}
