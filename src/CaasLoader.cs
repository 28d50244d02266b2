/*
 * Supplies the orchestrator with its peripheral event sources and its CaaS configuration. The
 * configuration is read from the "CaaS" section of the TA configuration file and reshaped into
 * dictionaries keyed by lowercased provider name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Config;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI;
using IXVEVO.TouchpointAnalyticsClient.Commons;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib
{
    public class CaasLoader
    {
        private static readonly LazyFunc<TaConfigurationFile> _taConfig = new LazyFunc<TaConfigurationFile>(() => TaConfigurationFile.Instance);

        /// <summary>
        /// Each call builds a new list with one new PeripheralsChangeEvent, so no instance is
        /// shared between calls.
        /// </summary>
        public IEnumerable<IPeripheralsChangeEvent> LoadPeripherals()
        {
            return new List<IPeripheralsChangeEvent>
            {
                new PeripheralsChangeEvent(),
            };
        }

        public ConcurrentDictionary<string, CaaSConfig> GetCaaSConfig()
        {
            var result = new ConcurrentDictionary<string, CaaSConfig>();
            var caasConfig = _taConfig.Value.ReadObject("CaaS");
            // A missing section yields a default CaaSConfig, so the returned table always has
            // exactly one entry.
            var caaSConfig = caasConfig?.ConvertFromObject<CaaSConfig>(true)
                             ?? new CaaSConfig(); // Return default value if it null

            // For example, a ProviderName of "Foo" is stored under "foo", and a null name goes
            // under the empty key.
            var key = caaSConfig.ProviderName?.ToLower() ?? string.Empty;
            result[key] = caaSConfig;

            return result;
        }

        public ConcurrentDictionary<string, bool> GetProvidersAvailableValue(ConcurrentDictionary<string, CaaSConfig> input)
        {
            var result = new ConcurrentDictionary<string, bool>();

            foreach (var taskData in input ?? Enumerable.Empty<KeyValuePair<string, CaaSConfig>>())
            {
                // Entries with a null config are skipped.
                if (taskData.Key is null
                    || taskData.Value is null)
                {
                    continue;
                }

                // A null Available flag maps to false.
                result[taskData.Key] = taskData.Value?.Available ?? false;
            }

            return result;
        }
    }
}
