/*
 * Exposes the ApplyAlias switch, which is read from the application's appSettings on every access.
 */
using ESIBase;
using System.Configuration;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AppConfiguration : IAppConfiguration
    {
        #region 속성

        public bool ApplyAlias
        {
            get
            {
                // A missing or unparsable entry, such as "yes", turns aliasing on.
                if (!bool.TryParse(ConfigurationManager.AppSettings.Get("ApplyAlias"), out bool useAlias))
                    return true;
                return useAlias;
            }
        }

        #endregion
    }
}
