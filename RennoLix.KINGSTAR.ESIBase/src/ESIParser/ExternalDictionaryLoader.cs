/*
 * Loads object dictionaries that ESI profiles keep in separate XML files and attaches them to
 * those profiles. Device and module profiles that name a dictionary file are gathered. Each path
 * is resolved against the ESI file's folder unless it is already rooted, and the file's Dictionary
 * element is parsed into the profile. Any failure stops loading with one exception that names the
 * file as written, the full path and the cause.
 */
using ESIBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ESIParser
{
    public static class ExternalDictionaryLoader
    {
        public static void ReadExternalDictionaries(EtherCATInfo etherCATInfomation)
        {
            // func(DeviceType) -> IEnumerable<IDictionaryOwner>
            IEnumerable<IDictionaryOwner> deviceDictionaryOwners
                = etherCATInfomation.Devices.SelectMany(dev =>
                    dev.Profile.Get().OfType<IDictionaryOwner>());

            // Only module profiles that implement IDictionaryOwner take part.
            IEnumerable<IDictionaryOwner> moduleDictionaryOwners
                = etherCATInfomation.Modules
                .Select(mod => mod.Profile)
                .OfType<IDictionaryOwner>();

            // Union removes duplicate owners, so a profile reached twice is loaded once; null or
            // empty file names are dropped.
            var allProfilesWithAssociatedDict = deviceDictionaryOwners
                .Union(moduleDictionaryOwners)
                .Where(profile => !string.IsNullOrEmpty(profile.DictionaryFile));

            foreach (var profile in allProfilesWithAssociatedDict)
            {
                // A relative name such as "dict.xml" is combined with the parent directory of the
                // ESI file path.
                var dictPath = IsPathFullyQualified(profile.DictionaryFile)
                             ? profile.DictionaryFile
                             : Path.Combine(Directory.GetParent(etherCATInfomation.FilePath).FullName, profile.DictionaryFile);
                try
                {
                    if (!File.Exists(dictPath))
                    {
                        throw new System.Exception("Dictionary file does not exist");
                    }

                    ReadExternalDictionary(dictPath, profile);
                }
                catch (System.Exception ex)
                {
                    // Only the original exception's message is carried over, folded into the new
                    // text.
                    throw new System.Exception("Read dictionary file failed." + Environment.NewLine + Environment.NewLine +
                        "Dictionary file name in ESI XML:" + Environment.NewLine +
                        profile.DictionaryFile + Environment.NewLine + Environment.NewLine +
                        "Error: " + ex.Message + Environment.NewLine + Environment.NewLine +
                        "Full path:" + Environment.NewLine +
                        dictPath);
                }
            }
        }

        private static void ReadExternalDictionary(string dictFilePath, IDictionaryOwner profile)
        {
            using (var dictFile = File.OpenRead(dictFilePath))
            {
                var doc = new XmlDocument();
                doc.Load(dictFile);

                // Only direct children are searched: EtherCATDict must be a top-level node and
                // Dictionary must sit directly under it.
                var esiDictionaryNode = doc.ChildNodes.OfType<XmlNode>()
                    .FirstOrDefault(n => n.Name == "EtherCATDict");

                if (esiDictionaryNode == null)
                {
                    throw new System.Exception("Missing EtherCATDict element");
                }

                var dictionaryNode = esiDictionaryNode.ChildNodes.OfType<XmlNode>()
                                    .FirstOrDefault(childNode => childNode.Name == "Dictionary");

                if (dictionaryNode == null)
                {
                    throw new System.Exception("Missing Dictionary element");
                }

                var dictionary = new DictionaryType();
                EthercatSlaveInformation.ReadDictionaryType(dictionaryNode, dictionary);
                // The profile's dictionary is set only after parsing finishes, so a parse error
                // leaves it unchanged.
                profile.Dictionary = dictionary;
            }
        }

        /// <summary>
        /// Judges by the root that Path.GetPathRoot returns. "C:\d\f.xml" gives "C:\" and
        /// "\\server\share\f.xml" starts with two backslashes, so both count as full. "dict.xml"
        /// gives an empty root and "C:f.xml" gives "C:", so both are combined with the ESI folder.
        /// </summary>
        private static bool IsPathFullyQualified(string path)
        {
            var root = Path.GetPathRoot(path);
            return root.StartsWith("\\\\") || root.EndsWith("\\");
        }
    }
}
