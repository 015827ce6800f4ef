/*
 * Loads a project in steps. It reads the XML as text and rejects it unless its Version element has
 * the supported major number. It then deserializes the text into SubsystemData and fills cam-table
 * positions from binary files in a CamTables folder beside the project file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    public static class SubsystemDataLoader
    {
        public const int DEFAULT_CONNECTION_TIMEOUT_VALUE = 30;
        const string CAM_TABLE_DATA_DIR = "CamTables";

        public static SubsystemData Load(string projectFilePath)
        {
            var subsystemData = loadSubsystemXml(projectFilePath);
            loadCamTablePositions(subsystemData, Path.Combine(Path.GetDirectoryName(projectFilePath), CAM_TABLE_DATA_DIR));
            return subsystemData;
        }

        private static SubsystemData loadSubsystemXml(string projectFilePath)
        {
            string text;
            using (var file = File.OpenRead(projectFilePath))
            using (var reader = new StreamReader(file))
                text = reader.ReadToEnd();

            var originalVersion = getVersion(text);
            // Only the major part must match: 4.0 passes, while 5.1 throws
            // errFileVersionNotSupported.
            if (originalVersion.Major != Version.Parse(@"4.5.5.5326").Major)
                throw new Class.KsException(KsError.errFileVersionNotSupported);

            var subsystemData = createSubsytemData(text);

            if (originalVersion < new Version(4, 1))
                subsystemData.ConnectionTimeoutSecond = DEFAULT_CONNECTION_TIMEOUT_VALUE;

            return subsystemData;
        }

        private static Version getVersion(string subsystemXml)
        {
            try
            {
                // Exactly one Version element must exist anywhere in the XML. No element, several
                // elements, malformed XML or an unparsable string all become errIncorrectFormat.
                return new Version(XElement.Parse(subsystemXml).Descendants("Version").Single().Value);
            }
            catch (Exception ex)
            {
                throw new Class.KsException(KsError.errIncorrectFormat, ex);
            }
        }

        private static SubsystemData createSubsytemData(string subsystemXml)
        {
            var serializer = new XmlSerializer(typeof(SubsystemData));
            return serializer.Deserialize(new StringReader(subsystemXml)) as SubsystemData;
        }

        private static void loadCamTablePositions(SubsystemData subsystemData, string camDirectoryPath)
        {
            // A missing CamTables folder is not an error; the position arrays then stay null.
            if (!Directory.Exists(camDirectoryPath))
                return; 

            foreach (var path in Directory.GetFiles(camDirectoryPath))
            {
                var fileName = Path.GetFileName(path);
                if (!CamTableDataExtensions.IsCamTableBinFile(fileName))
                    continue;

                // A bad index, no table or several tables with that Index, or a truncated file
                // aborts the whole load as errIncorrectFormat.
                try
                {
                    var index = CamTableDataExtensions.GetCamTableIndex(fileName);
                    using (var file = File.OpenRead(path))
                        CamTableDataExtensions.ReadPositions(subsystemData.CamTables.Single(e => e.Index == index), file);
                }
                catch (Exception e)
                {
                    throw new Class.KsException(KsError.errIncorrectFormat, e);
                }
            }
        }


    }
}
