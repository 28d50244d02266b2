/*
 * Checks how provider configuration becomes permission to collect. CaasLoader reads the
 * configuration file into a map keyed by provider name. GetProvidersAvailableValue turns that map
 * into one availability flag per key. ProviderConfigResolverPublisher uses such flags to decide
 * whether a provider may collect data. The loader tests run inside a TestEnvironment and change
 * the configuration through Configure or by overwriting the file.
 */
using System.Collections.Concurrent;
using System.IO;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper.Resolver;
using IXVEVO.TouchpointAnalyticsClient.Commons.Model;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib;
using Xunit;

namespace HPCaaSClientLib.Tests
{
    public class CaasLoaderTests
    {
        [Fact]
        public void ProviderConfigIsKeyedByItsLowercasedName()
        {
            using (var env = new TestEnvironment())
            {
                var loader = new CaasLoader();
                var config = loader.GetCaaSConfig();

                // The key is the provider name in lower case, so any lookup must lowercase too.
                // Assert.Single fails on zero or on several entries with that key.
                Assert.Equal("CaaSIncident", Assert.Single(config, pair => pair.Key == "peripheralsprovider").Value.DataClassKey);
                Assert.True(loader.GetProvidersAvailableValue(config)["peripheralsprovider"]);

                // A null available turns the provider off; it is not treated as an unset value
                // with a true default.
                env.Configure(new { available = (bool?)null });
                Assert.False(loader.GetProvidersAvailableValue(loader.GetCaaSConfig())["peripheralsprovider"]);
            }
        }

        [Fact]
        public void MissingSectionGivesAnUnavailableDefaultUnderTheEmptyKey()
        {
            using (new TestEnvironment())
            {
                // Overwrites the configuration the environment wrote with an empty object, so the
                // section the loader reads is absent.
                File.WriteAllText(TouchpointAnalyticsClientConstants.ConfigurationFilePath, "{}");
                var loader = new CaasLoader();

                var config = loader.GetCaaSConfig();

                // With no section, the loader still returns an entry under the empty-string key
                // with a null ProviderName, not an empty map.
                Assert.Null(Assert.Single(config, pair => pair.Key == string.Empty).Value.ProviderName);
                Assert.False(loader.GetProvidersAvailableValue(config)[string.Empty]);
                // A null config gives an empty availability map instead of throwing.
                Assert.Empty(loader.GetProvidersAvailableValue(null));
            }
        }

        [Fact]
        public void ResolverAllowsOnlyProvidersListedAsAvailable()
        {
            var resolver = new ProviderConfigResolverPublisher();
            var provider = new ProviderDataCollector("PeripheralsProvider", new DataClassKey("CaaSIncident"));

            // The flags are looked up by the lowercased name, while the message that comes back
            // names the provider in its own case.
            Assert.True(resolver.GetProviderAllowedToCollectData(provider, new ConcurrentDictionary<string, bool> { ["peripheralsprovider"] = true }, out var allowed));
            Assert.Contains("PeripheralsProvider", allowed);
            Assert.False(resolver.GetProviderAllowedToCollectData(provider, new ConcurrentDictionary<string, bool> { ["peripheralsprovider"] = false }, out var unavailable));
            Assert.Contains("unavailable", unavailable);
            // A provider missing from the map is refused as well, but its message differs from the
            // one for an unavailable provider.
            Assert.False(resolver.GetProviderAllowedToCollectData(provider, new ConcurrentDictionary<string, bool> { ["other"] = true }, out var unknown));
            Assert.NotEqual(unavailable, unknown);
        }
    }
}
