/*
 * Removes a leftover CaaS folder under the provider data folder and reports whether a deletion
 * happened.
 */
using System;
using System.IO;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib
{
    internal static class CaaSProviderUtil
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(CaaSProviderUtil));

        /// <summary>
        /// Returns true only when the folder existed and the forced delete did not throw. An absent
        /// folder or any error gives false, and errors are logged rather than rethrown, so a caller
        /// such as Load continues.
        /// </summary>
        public static bool CleanUpOldCaaSFolder()
        {
            var result = false;
            try
            {
                var oldCaaSPath = Path.Combine(TouchpointAnalyticsClientConstants.ProviderDataFolderPath, "CaaS");
                if (new DirectoryInfo(oldCaaSPath).Exists)
                {
                    LOG.Info("Old Caas folder exist, deleting it: " + oldCaaSPath);
                    FileSystemUtils.ForceDeleteDirectory(oldCaaSPath);
                    result = true;
                }
            }
            catch (Exception e)
            {
                var errorMsg = "Error while deleting old CaaS folder => Provider Data\\CaaS";
                LOG.Error(errorMsg, e);
            }
            return result;
        }
    }
}
