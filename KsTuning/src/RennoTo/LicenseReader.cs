/*
 * Plain XML-serializable data: a set holds an array of licenses, each with a name, an options
 * string and a feature license status.
 */
using System.Xml.Serialization;

namespace KsTuning.RennoTo
{
    public class LicenseDataSet
    {   
        public LicenseData[] Licenses
        {
            get;
            set;
        }
    }

    public class LicenseData
    {
        public string Name
        {
            get;
            set;
        }

        public string Options
        {
            get;
            set;
        }

        public RennoLix.RTX64.Config.Product.RT_FEATURE_LICENSE_STATUS Status
        {
            get;
            set;
        }
    }
}
