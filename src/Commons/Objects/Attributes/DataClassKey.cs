namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes
{
    /// <summary>
    /// The key of the data class a provider collects.
    /// </summary>
    public class DataClassKey
    {
        public readonly string value;

        public DataClassKey(string value)
        {
            this.value = value;
        }
    }
}
