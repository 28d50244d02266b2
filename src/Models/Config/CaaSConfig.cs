namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Config
{
    /// <summary>
    /// The "CaaS" section of the configuration file: the provider it configures and whether that
    /// provider is available.
    /// </summary>
    public class CaaSConfig
    {
        public string ProviderName { get; set; }

        public string DataClassKey { get; set; }

        public bool Available { get; set; }
    }
}
