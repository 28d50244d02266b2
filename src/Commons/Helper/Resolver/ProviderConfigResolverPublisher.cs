/*
 * Decides, from an availability table keyed by lowercased provider name, whether a provider may
 * collect data, and writes the reason into decisionLog. It also logs what subscribers report back
 * through OnCompleted or OnError. It keeps no state beyond its logger, so one instance can serve
 * any number of subscribers.
 */
using System;
using System.Collections.Concurrent;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Model;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Helper.Resolver
{
    /// <summary>
    /// Publishes the collection policy: it tells each subscriber which providers may collect data
    /// and hears back how each decision was carried out.
    /// </summary>
    public class ProviderConfigResolverPublisher : IPublisher<ProviderConfigResolverPublisher>
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(ProviderConfigResolverPublisher));

        public string Name => "ProviderConfigResolver";

        /// <summary>
        /// True only where the provider's lowercased name is listed as available.
        /// </summary>
        public bool GetProviderAllowedToCollectData(ProviderDataCollector provider, ConcurrentDictionary<string, bool> available, out string decisionLog)
        {
            // The key is lowercased, so the table's keys must be lowercase for a match; for
            // example, provider "CaaS" is looked up as "caas". A null provider or name gives the
            // empty key.
            var key = provider?.Name?.ToLower() ?? string.Empty;
            if (available == null || !available.TryGetValue(key, out var isAvailable))
            {
                // A null table and an unlisted name are both refusals, so a provider is denied
                // unless it is listed.
                decisionLog = $"[{provider?.Name}] is not allowed to collect data: no availability is configured for it.";
                return false;
            }

            decisionLog = isAvailable
                ? $"[{provider.Name}] is allowed to collect data [{provider.DataClassKey?.value}]: it is configured as available."
                : $"[{provider.Name}] is not allowed to collect data: it is configured as unavailable.";
            return isAvailable;
        }

        public void OnCompleted(ISubscriber<ProviderConfigResolverPublisher> subscriber)
        {
            LOG.Info($"[{Name}] subscriber [{subscriber?.GetType().Name}] applied the collection policy.");
        }

        public void OnError(ISubscriber<ProviderConfigResolverPublisher> subscriber, Exception exception)
        {
            LOG.Error($"[{Name}] subscriber [{subscriber?.GetType().Name}] failed to apply the collection policy.", exception);
        }
    }
}
