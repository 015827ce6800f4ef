/*
 * Loads a project in two stages. The XML file is read whole, its Version element is checked, and
 * the text is deserialized to SubsystemData. Then the cam table point arrays, which the XML skips,
 * are filled from binary files in a CamTables folder next to the project file. Parse failures
 * surface as KsException with errIncorrectFormat, and a different major version as
 * errFileVersionNotSupported.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.VersionInternal;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    public static class SubsystemDataLoader
    {
        const string CAM_TABLE_DATA_DIR = "CamTables";
        public const int DEFAULT_CONNECTION_TIMEOUT_VALUE = 30;

        public static SubsystemData Load(string projectFilePath)
        {
            var subsystemData = loadSubsystemXml(projectFilePath);
            // Must run after deserialization, since each cam file is matched to a CamTables entry
            // already loaded.
            loadCamTablePositions(subsystemData, Path.Combine(Path.GetDirectoryName(projectFilePath), CAM_TABLE_DATA_DIR));
            return subsystemData;
        }

        private static SubsystemData loadSubsystemXml(string projectFilePath)
        {
            string content;
            using (var fileStream = File.OpenRead(projectFilePath))
            using (var reader = new StreamReader(fileStream))
            {
                content = reader.ReadToEnd();
            }

            Version subsystemVersion;
            try
            {
                // Single demands exactly one Version element anywhere in the document; none,
                // several, or a non-numeric value all become errIncorrectFormat.
                subsystemVersion = new Version(XElement.Parse(content).Descendants("Version").Single().Value);
            }
            catch (Exception e)
            {
                throw new KsException(KsError.errIncorrectFormat, e);
            }

            // For example, a 4.0 file loads under 4.5.5.5326, while 3.9 or 5.0 is rejected.
            if (subsystemVersion.Major != Version.Parse(ProductVersion.VERSION).Major) // Assume all new 4.x versions are supported
            {
                throw new KsException(KsError.errFileVersionNotSupported);
            }

            var camTableSerializer = new XmlSerializer(typeof(SubsystemData));
            SubsystemData data = camTableSerializer.Deserialize(new StringReader(content)) as SubsystemData;

            // Files older than 4.1 get the 30-second default instead of whatever was deserialized.
            if (subsystemVersion < new Version(4, 1))
            {
                data.ConnectionTimeoutSecond = DEFAULT_CONNECTION_TIMEOUT_VALUE;
            }

            return data;
        }

        private static void loadCamTablePositions(SubsystemData subsystemData, string camDirectoryPath)
        {
            if (!Directory.Exists(camDirectoryPath))
            {
                return;
            }
            foreach (var camFilePath in Directory.GetFiles(camDirectoryPath))
            {
                var fileName = Path.GetFileName(camFilePath);
                if (!CamTableDataExtensions.IsCamTableBinFile(fileName))
                {
                    continue;
                }
                try
                {
                    var camIndex = CamTableDataExtensions.GetCamTableIndex(fileName);
                    using (var camStream = File.OpenRead(camFilePath))
                    {
                        // Single throws if no table, or more than one, has this index; that is
                        // reported as a format error.
                        subsystemData.CamTables.Single(e => e.Index == camIndex).ReadPositions(camStream);
                    }
                }
                catch (Exception e)
                {
                    throw new KsException(KsError.errIncorrectFormat, e);
                }
            }
        }
    }
}
