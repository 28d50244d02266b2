/*
 * The shape Json.NET deserializes the room agent's Subscribe reply into; the nested classes follow
 * the JSON's nesting down to the settings object.
 */
using global::HPCaaSClientLib.Code.Models.MTR;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.MTR
{
    /// <summary>
    /// The room agent's reply to Subscribe:
    /// {"id":..,"response":{"status":..,"data":{"currentState":{"settings":{..}}}}}.
    /// </summary>
    public class MTR_SubscribeResponse
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("response")]
        public SubscribeResponse response { get; set; }

        public class SubscribeResponse
        {
            /// <summary>
            /// The JSON key "status" maps to the property Responsestatus, so code must read it
            /// under that name.
            /// </summary>
            [JsonProperty("status")]
            public string Responsestatus { get; set; }

            [JsonProperty("data")]
            public SubscribeData data { get; set; }
        }

        public class SubscribeData
        {
            [JsonProperty("currentState")]
            public CurrentState currentState { get; set; }
        }

        public class CurrentState
        {
            /// <summary>
            /// The settings object is deserialized into MTRSettingsTab.
            /// </summary>
            [JsonProperty("settings")]
            public MTRSettingsTab settings { get; set; }
        }
    }
}
