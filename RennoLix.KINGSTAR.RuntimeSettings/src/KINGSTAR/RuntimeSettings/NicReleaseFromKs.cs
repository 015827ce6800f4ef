using log4net;
using System;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public static class NicReleaseFromKs
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Takes the adapter away from the KINGSTAR instance that uses it. The adapter keeps its
        /// real-time driver and stays in the real-time interface set.
        /// </summary>
        public static void RemoveFromKsResitry(Nic nic)
        {
            try
            {
                KsInstanceNicManager.RemoveNic(nic.RtxFriendlyName);
                nic.SetKsNicInfo(null, null);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
            }
        }
    }
}
