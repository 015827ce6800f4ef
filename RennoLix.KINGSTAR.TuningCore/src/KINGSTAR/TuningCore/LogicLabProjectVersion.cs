/*
 * Stores and reads two version strings at position 0 of fixed project XML paths through the
 * injected accessor: WriteVersionInfo stamps fixed values, ReadProjectVersion parses the stored
 * project version and ReadMinSupportedVersion returns the raw minimum string.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class LogicLabProjectVersion : ILogicLabProjectVersion
    {
        private readonly IProjectXmlAccessor _projectXmlAccessor;

        public LogicLabProjectVersion(IProjectXmlAccessor projectXmlAccessor)
        {
            _projectXmlAccessor = projectXmlAccessor;
        }

        public void WriteVersionInfo()
        {
            _projectXmlAccessor.DataSet(XmlPath.MinimumSupportedVersion, 0, "4.0");

            _projectXmlAccessor.DataSet(XmlPath.ProjectVersion, 0, "4.5.5.5326");
        }


        /// <summary>
        /// Returns 0.0 when the value is missing or System.Version cannot parse it, for example
        /// "4.x". Callers therefore always get a comparable Version, and 0.0 sorts below any real
        /// version.
        /// </summary>
        public Version ReadProjectVersion()
        {
            var version = _projectXmlAccessor.DataGet(XmlPath.ProjectVersion, 0);
            if (String.IsNullOrEmpty(version))
                return new Version(0, 0);

            try
            {
                return new Version(version);
            }
            catch (Exception)
            {
                return new Version(0, 0);
            }
        }

        public string ReadMinSupportedVersion()
        {            
            return _projectXmlAccessor.DataGet(XmlPath.MinimumSupportedVersion, 0);
        }
    }
}
