/*
 * Checks the JSON shape of a local message to the agent and that the message parses back. The
 * assembly attribute below turns off parallel running of tests across the whole assembly. Other
 * test classes change process-wide environment variables and static fields, and they serve fixed
 * pipe names.
 */
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Events;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.TMLocalMessages;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HPCaaSClientLib.Tests
{
    public class LocalMessageTests
    {
        [Fact]
        public void LocalMessageCarriesTheSenderAsJsonAndReadsBack()
        {
            var baselineEvent = new Event { EventType = "CaaSBaseline", payloadData = "{\"1\":[]}", service_key = "key" };
            var message = TMAgentLocalMessage.FormatLocalMessage("Event", baselineEvent);
            var wire = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(message));

            Assert.Equal("CaaSClient", (string)wire["from"]);
            Assert.Equal("agent", (string)wire["to"]);
            Assert.Equal("v1", (string)wire["local_message_version"]);
            // The event travels as a JSON string inside the object field, so it is parsed a second
            // time. payloadData goes out as payload, and severity comes out as info although the
            // test never sets it.
            var inner = JObject.Parse((string)wire["object"]);
            Assert.Equal("CaaSBaseline", (string)inner["event_type"]);
            Assert.Equal("{\"1\":[]}", (string)inner["payload"]);
            Assert.Equal("info", (string)inner["severity"]);

            // Parsing the wire text back keeps the class that was given to FormatLocalMessage.
            Assert.True(TMAgentLocalMessage.IsLocalMessage(wire.ToString(), out var parsed));
            Assert.Equal("Event", parsed.Class);

            var settings = JObject.Parse(new global::HPCaaSClientLib.Code.Models.MTR.MTRSettingsTab { audioCaptureCommunicationsDevice = "Mic" }.ToJson());
            // teamsMeetingsEnabled comes out true although it is never set.
            Assert.True((bool)settings["teamsMeetingsEnabled"]);
            Assert.Equal("Mic", (string)settings["audioCaptureCommunicationsDevice"]);
        }

        [Fact]
        public void NullAndNonObjectsAreNotLocalMessages()
        {
            // Both inputs are valid JSON, yet they give false and a null message.
            Assert.False(TMAgentLocalMessage.IsLocalMessage("null", out var none));
            Assert.Null(none);
            Assert.False(TMAgentLocalMessage.IsLocalMessage("[1,2]", out var array));
            Assert.Null(array);
        }
    }
}
