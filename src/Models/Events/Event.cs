/*
 * Models one event sent to the agent. Newtonsoft.Json maps its properties to event_type, payload,
 * service_key and severity, and ToJson serializes the instance under those names. Severity starts
 * at the info constant. The payload is a plain string, so callers serialize their own object into
 * it first.
 */
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Events
{
    /// <summary>
    /// Event model class with JSON and parsing functions.
    /// </summary>
    public class Event
    {
        [JsonIgnore]
        public static readonly string SEVERITY_LEVEL_INFO = "info";
        [JsonIgnore]
        public static readonly string SEVERITY_LEVEL_WARNING = "warning";
        [JsonIgnore]
        public static readonly string SEVERITY_LEVEL_ERROR = "error";
        [JsonIgnore]
        public static readonly string SEVERITY_LEVEL_CRITICAL = "critical";

        [JsonProperty("event_type")]
        public string EventType { get; set; }
        [JsonProperty("payload")]
        public string payloadData { get; set; }
        [JsonProperty("service_key")]
        public string service_key { get; set; }
        [JsonProperty("severity")]
        public string EventSeverity { get; set; } = SEVERITY_LEVEL_INFO;

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
