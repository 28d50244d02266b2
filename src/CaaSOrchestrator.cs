/*
 * Drives peripheral data collection on CaaS devices in response to provider-configuration
 * notifications. Load builds one collection task per peripheral from CaasLoader, keyed by
 * lowercased name. Notified then reads the CaaS configuration and asks the publisher whether each
 * task's provider may collect. Based on that answer it starts the task's WMI watcher or
 * unregisters it. Every public operation takes the same static lock, so loading, notifying and
 * start/stop never interleave. Load must run before Notified, because Notified only walks tasks
 * already in the dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper.Resolver;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces.Monitor;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Model;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Config;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib
{
    public class CaaSOrchestrator : ISubscriber<ProviderConfigResolverPublisher>, IServiceMonitorOrchestrator
    {
        /// <summary>
        /// Shared by all instances and assigned in the static constructor, so every lock below runs
        /// against the same object.
        /// </summary>
        private static readonly object _opsMutex = null;

        private readonly CaasLoader _loader;
        /// <summary>
        /// Maps a lowercased peripheral name to its task; Notified only acts on a task whose key
        /// equals a key in the config table.
        /// </summary>
        private readonly ConcurrentDictionary<string, CaaSProviderDataCollectionTask> _collectionTask;

        /// <summary>
        /// Takes the lock itself; C# locks are reentrant, so Load and Notified can read this while
        /// already holding the lock without deadlocking.
        /// </summary>
        public bool IsCaaSDevice { get { lock (_opsMutex) { return SliceLoader.IsCaaSDevice(); } } }
        public string Name => "CaasOrchestrator";
        private static readonly ILog LOG = LogManager.GetLogger(typeof(CaaSOrchestrator));

        static CaaSOrchestrator()
        {
            _opsMutex = new object();
        }

        public CaaSOrchestrator()
        {
            _loader = new CaasLoader();
            _collectionTask = new ConcurrentDictionary<string, CaaSProviderDataCollectionTask>();
        }

        public bool Load()
        {
            lock (_opsMutex)
            {
                var isCaaSDevice = IsCaaSDevice;
                LOG.Warn($"Is CaaS Device..?? :: [{isCaaSDevice}]");

                // Returns true even when skipping, so a non-CaaS device counts as a successful
                // load.
                if (!isCaaSDevice)
                {
                    LOG.Warn("Skip CaaS provider Data Collection.");
                    return true;
                }

                // Runs on every load of a CaaS device; failures are logged inside and do not stop
                // task creation.
                CaaSProviderUtil.CleanUpOldCaaSFolder();

                foreach (var changeEvent in _loader.LoadPeripherals() ?? Enumerable.Empty<IPeripheralsChangeEvent>())
                {
                    if (changeEvent is null)
                    {
                        continue;
                    }

                    // A null name becomes the empty key, which matches a config whose ProviderName
                    // is also null. Names differing only in case collapse to one entry, and the
                    // later event wins.
                    var name = changeEvent.Name?.ToLower() ?? string.Empty;
                    // The indexer overwrites any earlier task for the key with a fresh, unstarted
                    // one.
                    _collectionTask[name] = new CaaSProviderDataCollectionTask
                    {
                        PeripheralsChangeEvent = changeEvent
                    };
                }

                return true;
            }
        }

        public void Notified(IPublisher<ProviderConfigResolverPublisher> publisher)
        {
            lock (_opsMutex)
            {
                try
                {
                    var isCaaSDevice = IsCaaSDevice;
                    LOG.Warn($"Is CaaS Device..?? :: [{isCaaSDevice}]");

                    if (!isCaaSDevice)
                    {
                        LOG.Warn("Skip CaaS provider Data Collection.");
                        return;
                    }

                    // Set Application type before the CaaS provider data collection.
                    CaaSConstants.ApplicationType = GetApplicationTypeFromReg();

                    // The config table holds a single entry keyed by lowercased ProviderName; the
                    // availability map mirrors it as name to Available flag.
                    var caasConfigTable = _loader.GetCaaSConfig();
                    var providersAvailableValues = _loader.GetProvidersAvailableValue(caasConfigTable);

                    if (publisher is ProviderConfigResolverPublisher resolverPublisher)
                    {
                        foreach (var pair in _collectionTask ?? Enumerable.Empty<KeyValuePair<string, CaaSProviderDataCollectionTask>>())
                        {
                            try
                            {
                                // Lowercasing keeps the lookup case-insensitive. A task without a
                                // matching config entry is left as it is, started or not.
                                var key = pair.Key?.ToLower() ?? string.Empty;
                                if (!caasConfigTable.TryGetValue(key, out var value))
                                {
                                    continue;
                                }

                                if (value is null)
                                {
                                    continue;
                                }

                                var providerInfo = new ProviderDataCollector(value.ProviderName, new DataClassKey(value.DataClassKey));
                                // The publisher decides from the provider name, data class key and
                                // availability map; decisionLog carries its reasoning for the
                                // debug log.
                                var isAllowed = resolverPublisher.GetProviderAllowedToCollectData(providerInfo, providersAvailableValues, out var decisionLog);
                                LOG.Debug($"[{providerInfo.Name}][{providerInfo.DataClassKey?.value}] allowed to collect data..?? :: [{isAllowed}]");
                                LOG.Debug(decisionLog);

                                if (isAllowed)
                                {
                                    // ProviderStarted keeps repeated notifications idempotent. For
                                    // example, two notifications that both allow collection
                                    // register and start the watcher once.
                                    if (!pair.Value.ProviderStarted)
                                    {
                                        pair.Value.PeripheralsChangeEvent.RegisterWmiWatcher();
                                        pair.Value.PeripheralsChangeEvent.Start();
                                        pair.Value.ProviderStarted = true;
                                    }
                                }
                                else
                                {
                                    // Disallowing only unregisters the watcher. Clearing the flag
                                    // lets a later allowed notification register and start it
                                    // again.
                                    if (pair.Value.ProviderStarted)
                                    {
                                        pair.Value.PeripheralsChangeEvent.UnRegisterWmiWatcher();
                                        pair.Value.ProviderStarted = false;
                                    }
                                }

                                // Completion is reported once per task that reaches this point,
                                // not once per notification.
                                resolverPublisher.OnCompleted(this);
                            }
                            catch (Exception e)
                            {
                                // A failing task reports its error, and the loop goes on to the
                                // next task.
                                resolverPublisher.OnError(this, e);
                            }
                        }
                    }
                    else
                    {
                        // Other publisher types are only logged; no task changes state.
                        LOG.Debug($"[{publisher?.Name}] is not type of '{nameof(ProviderConfigResolverPublisher)}'");
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the per-task loop, such as reading the config, are logged and
                    // swallowed so Notified never throws to the publisher.
                    LOG.Error("Error during Notified(). Error Message: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Start and Stop only serialize with other operations and report success; watchers are
        /// driven from Notified.
        /// </summary>
        public bool Start()
        {
            lock (_opsMutex)
            {
                return true;
            }
        }

        public bool Stop()
        {
            lock (_opsMutex)
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the DefaultConfigApp value under the local machine policies key as an int and
        /// returns it as text.
        /// </summary>
        public static string GetApplicationTypeFromReg()
        {
            try
            {
                object appType = RegistryUtils.ReadValue<int>(Microsoft.Win32.RegistryHive.LocalMachine,
                    "Policies\\Velvito-Packard\\HPConfApplication\\", "DefaultConfigApp"
                );
                var appTypeValue = appType?.ToString();

                LOG.Info("Application Type in the Reg : " + appTypeValue);
                // When the read gives no value, the code is chosen by a PeripheralInfo device
                // check instead.
                if (appTypeValue == null)
                {
                    return PeripheralInfo.IsZoomRoomDevice() ? "ZR" : "MTR";
                }

                return appTypeValue;
            }
            catch (Exception ex)
            {
                var msg = "Error reading an Application type entry from the registry. Hence taking default";
                LOG.Error(msg, ex);
            }

            // Reached only after an exception. The current ApplicationType is returned unchanged,
            // so the assignment in Notified keeps the previous value.
            return CaaSConstants.ApplicationType;
        }
    }
}
