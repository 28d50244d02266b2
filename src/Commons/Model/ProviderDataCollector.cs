using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Model
{
    /// <summary>
    /// A provider and the data class it collects, as the resolver decides on them.
    /// </summary>
    public class ProviderDataCollector
    {
        public ProviderDataCollector(string name, DataClassKey dataClassKey)
        {
            Name = name;
            DataClassKey = dataClassKey;
        }

        public string Name { get; }

        public DataClassKey DataClassKey { get; }
    }
}
