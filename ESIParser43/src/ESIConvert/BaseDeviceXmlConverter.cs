/*
 * Converts ESI XML files from the ESI42 model to the ESIParser model. Each file is read and
 * post-processed by the ESI42 reader, then serialized to a temporary XML file. That file is
 * deserialized into the new model, custom device and module data is copied across by matching ids,
 * and the result is written to the destination.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESIConvert
{
    public static class BaseDeviceXmlConverter
    {
        /// <summary>
        /// Deletes every .xml under destDir, including subfolders, before converting. Each source
        /// file is converted on its own, and a failure is printed to the console and skipped.
        /// Output goes flat into destDir by file name, so same-named sources from different
        /// subfolders write to the same path and the later one wins.
        /// </summary>
        public static void ConvertBaseDevicesXmls(string sourceDir, string destDir)
        {
            foreach (var filePath in Directory.GetFiles(destDir, "*.xml", SearchOption.AllDirectories))
            {
                File.Delete(filePath);
            }
            var files = Directory.GetFiles(sourceDir, "*.xml", SearchOption.AllDirectories);
            foreach (var oldXmlName in files)
            {
                try
                {
                    BaseDeviceXmlToNewXml(oldXmlName, Path.Combine(destDir, Path.GetFileName(oldXmlName)));
                }
                catch (Exception e)
                {
                    Console.WriteLine("Convert " + oldXmlName + " failed!");
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public static void BaseDeviceXmlToNewXml(string oldXmlFilePath, string newXmlFilePath)
        {
            // Only the first EtherCATInfo read from the file is converted.
            var eci = new ESI42.ESIReader().ReadESIsAndPostProcess(new[] { oldXmlFilePath }).First();
            // The GUID name avoids collisions. The path is relative, so the file lands in the
            // current working directory.
            var tempFileName = $"{Guid.NewGuid()}.xml";
            ESIParser.EtherCATInfo convert;
            try
            {
                // With a single item, SerializeToXmls writes to exactly tempFileName, with no
                // numeric suffix.
                ESI42.KESISerializer.SerializeToXmls(new List<ESI42.EtherCATInfo> { eci }, tempFileName);
            
                // 转成内存对象
                convert = ESIBase.KESIDeserializer.DeserializeXml(tempFileName);
            }
            finally
            {
                // The temporary file is removed even when deserialization throws.
                if(File.Exists(tempFileName)) File.Delete(tempFileName);
            }
       

            // Custom data is copied onto the deserialized objects by vendor, product, revision and
            // serial, before the final file is written.
            KSDataHeaderConverter.ConvertDevicesAndModules(new List<ESI42.EtherCATInfo>() {eci},new List<ESIParser.EtherCATInfo>() {convert});
            ESIBase.KESISerializer.SerializeECATInfoToXml(convert, newXmlFilePath);
        }
    }
}
