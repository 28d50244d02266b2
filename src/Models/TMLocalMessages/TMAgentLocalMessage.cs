/*
 * Defines the JSON envelope exchanged with the local agent, plus helpers to build one and to
 * recognize one. FormatLocalMessage fills an envelope addressed from this client to the agent and
 * nests the sender's object inside it as a JSON string. IsLocalMessage tries to read incoming text
 * back into an envelope and reports whether that worked.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.TMLocalMessages
{
    /// <summary>
    /// Local message model/protocol to and from TM models class.
    /// Uses Named Pipeline.
    /// </summary>
    public class TMAgentLocalMessage
    {
        [JsonIgnore]
        public static readonly string AgentName = "agent";
        [JsonIgnore]
        public static readonly string CaaSClientName = "CaaSClient";
        [JsonIgnore]
        public static readonly string ProtocolVersion = "ProviderProtocol.v3.2014-09-15";
        [JsonIgnore]
        public static readonly string ServerPipeName = "LHAgent2ServerForProvider";

        [JsonProperty("local_message_version")]
        public string local_message_version { get; set; } = "v1";
        [JsonProperty("from")]
        public string From { get; set; }
        [JsonProperty("to")]
        public string To { get; set; }
        [JsonProperty("class")]
        public string Class { get; set; }
        [JsonProperty("object")]
        public string Object { get; set; }

        /// <summary>
        /// The sender is serialized on its own, so serializing the envelope later yields a string
        /// field: an object {a:1} becomes "object":"{\"a\":1}". local_message_version keeps its v1
        /// default.
        /// </summary>
        public static TMAgentLocalMessage FormatLocalMessage(string SenderClassName, object SenderClass)
        {
            return new TMAgentLocalMessage()
            {
                Class = SenderClassName,
                To = AgentName,
                From = CaaSClientName,
                Object = JsonConvert.SerializeObject(SenderClass),
            };
        }

        public static bool IsLocalMessage(string JsonString, out TMAgentLocalMessage localMessage)
        {
            try
            {
                TMAgentLocalMessage newTMAgentLocalMessage = JsonConvert.DeserializeObject<TMAgentLocalMessage>(JsonString);
                // This throws unless the text parses as a JSON object, and any throw here or in
                // deserializing ends in a false return. An object with none of these properties
                // still passes, leaving them null.
                JObject.Parse(JsonString); //validate its json.
                if (newTMAgentLocalMessage != null)
                {
                    localMessage = newTMAgentLocalMessage;
                    return true;
                }
            }
            catch (Exception) { } //continue
            localMessage = null;
            return false;
        }
    }
}
