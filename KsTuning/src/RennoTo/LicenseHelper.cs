/*
 * Runs LicenseReader.exe from this assembly's folder and deserializes its output as a
 * LicenseDataSet; output that is not that XML makes Deserialize throw.
 */
using RennoLix.KINGSTAR.AppCore;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    class LicenseHelper
    {
        public static LicenseDataSet ReadLicenses()
        {
            var xmlResult = ProcessHelper.RunProcess(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LicenseReader.exe"));
            var xs = new XmlSerializer(typeof(LicenseDataSet));
            var data = xs.Deserialize(new StringReader(xmlResult));
            var result = data as LicenseDataSet;
            return result;
        }
    }
}
