/*
 * Loads object dictionaries that ESI device and module profiles keep in separate XML files.
 * ReadExternalDictionaries gathers every profile that names a dictionary file and resolves that
 * name against the ESI file's folder unless it is already rooted. ReadExternalDictionary then
 * parses the file's EtherCATDict/Dictionary element into a new DictionaryType stored on the
 * profile. A failure on any one file ends the loop and is rethrown with the name given in the XML
 * and the full path tried.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace ESIParser43
{
    public static class ExternalDictionaryLoader
    {
        public static void ReadExternalDictionaries(EtherCATInfo etherCATInfomation)
        {
            // A device can carry several profiles, so they are flattened; a module has one. Only
            // profiles that implement IDictionaryOwner are kept.
            var devices = etherCATInfomation.Devices.SelectMany(dev => ESIBase43.Utils.Get<DeviceTypeProfileType>(dev.Profile).OfType<IDictionaryOwner>()).ToList();
            var modules = etherCATInfomation.Modules.Select(mod => mod.Profile).OfType<IDictionaryOwner>().ToList();
            // Union also drops an owner that appears twice, and profiles whose dictionary file
            // name is null or empty are skipped.
            var owners = devices.Union(modules).Where(profile => !string.IsNullOrEmpty(profile.DictionaryFile));
            foreach (IDictionaryOwner owner in owners)
            {
                // A relative name such as Dict\Drive.xml is joined to the ESI file's folder, so an
                // ESI file in C:\ESI gives C:\ESI\Dict\Drive.xml.
                string filePath = IsPathFullyQualified(owner.DictionaryFile) ? owner.DictionaryFile : Path.Combine(Directory.GetParent(etherCATInfomation.FilePath).FullName, owner.DictionaryFile);
                try
                {
                    if (!File.Exists(filePath))
                        throw new Exception("Dictionary file does not exist");
                    ReadExternalDictionary(filePath, owner);
                }
                catch (Exception ex)
                {
                    // Wrapping keeps only the inner message text, so the original exception type
                    // and stack are not carried on.
                    throw new Exception($"Read dictionary file failed.{Environment.NewLine}{Environment.NewLine}Dictionary file name in ESI XML:{Environment.NewLine}{owner.DictionaryFile}{Environment.NewLine}{Environment.NewLine}Error: {ex.Message}{Environment.NewLine}{Environment.NewLine}Full path:{Environment.NewLine}{filePath}");
                }
            }
        }

        private static void ReadExternalDictionary(string dictFilePath, IDictionaryOwner profile)
        {
            using FileStream dictFileStream = File.OpenRead(dictFilePath);
            XmlDocument doc = new XmlDocument();
            doc.Load(dictFileStream);
            // Only top-level nodes are searched, so EtherCATDict must be the root and Dictionary
            // one of its direct children.
            XmlNode ethercatDictNode = doc.ChildNodes.OfType<XmlNode>().FirstOrDefault(n => n.Name == "EtherCATDict");
            if (ethercatDictNode == null)
                throw new Exception("Missing EtherCATDict element");
            XmlNode dictionaryNode = ethercatDictNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(n => n.Name == "Dictionary");
            if (dictionaryNode == null)
                throw new Exception("Missing Dictionary element");
            DictionaryType dict = new DictionaryType();
            EthercatSlaveInformation.ReadDictionaryType(dictionaryNode, dict);
            // The parsed dictionary replaces whatever dictionary the profile held before.
            profile.Dictionary = dict;
        }

        private static bool IsPathFullyQualified(string path)
        {
            // True for a UNC root or a root ending in a backslash, such as C:\; false for a plain
            // relative name, whose root is empty, and for a drive-relative C:file, whose root is
            // C: alone.
            string root = Path.GetPathRoot(path);
            return root.StartsWith(@"\\") || root.EndsWith(@"\");
        }
    }
}
