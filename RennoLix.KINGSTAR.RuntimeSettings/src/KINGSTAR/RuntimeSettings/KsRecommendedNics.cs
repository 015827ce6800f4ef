/*
 * Reads the file once, in the constructor, into a dictionary keyed by NicId.DeviceModelKey. The
 * vendor and device ids are upper-cased, so hex letters are stored in one case.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The adapter models recommended for KINGSTAR, read once from Constants.KsRecommendedNicsFile:
    /// &lt;KsRecommendedNics&gt;&lt;Nic VendorID="8086" DeviceID="1533" /&gt;...&lt;/KsRecommendedNics&gt;.
    /// A missing or unreadable file recommends nothing.
    /// </summary>
    public class KsRecommendedNics : IKsRecommendedNics
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public KsRecommendedNics()
        {
            RecommendedNics = new Dictionary<string, NicId>();
            try
            {
                if (!File.Exists(Constants.KsRecommendedNicsFile))
                {
                    return;
                }

                foreach (var element in XElement.Load(Constants.KsRecommendedNicsFile).Elements("Nic"))
                {
                    // A missing attribute reaches NicId as null. An id written as "15b3" is stored
                    // as "15B3".
                    var nicId = new NicId(((string)element.Attribute("VendorID"))?.ToUpper(), ((string)element.Attribute("DeviceID"))?.ToUpper());
                    // A repeated model replaces the earlier entry instead of throwing.
                    RecommendedNics[nicId.DeviceModelKey] = nicId;
                }
            }
            catch (Exception e)
            {
                // An error partway through stops the reading. Models added before it stay in the
                // dictionary.
                _logger.Error(e.ToString());
            }
        }

        public Dictionary<string, NicId> RecommendedNics { get; }
    }
}
