/*
 * Holds per-peripheral state for the orchestrator: the change-event source and whether its watcher
 * is running.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib
{
    internal class CaaSProviderDataCollectionTask
    {
        /// <summary>
        /// New tasks start unstarted, so the first allowed notification registers and starts the
        /// watcher.
        /// </summary>
        public bool ProviderStarted { get; set; } = false;
        public IPeripheralsChangeEvent PeripheralsChangeEvent { get; set; }
    }
}
