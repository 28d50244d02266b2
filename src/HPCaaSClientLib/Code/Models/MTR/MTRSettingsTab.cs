/*
 * Settings model serialized to JSON by Newtonsoft.Json, with fixed camel-case keys set by
 * JsonProperty. Some properties start with non-zero defaults that survive when incoming JSON omits
 * their keys.
 */
using Newtonsoft.Json;

namespace HPCaaSClientLib.Code.Models.MTR
{
    public class MTRSettingsTab
    {
        [JsonProperty("webexMeetingsEnabled")]
        public bool webexMeetingsEnabled { get; set; }

        [JsonProperty("zoomMeetingsEnabled")]
        public bool zoomMeetingsEnabled { get; set; }

        /// <summary>
        /// Defaults to true; renaming the attribute changes the JSON key consumers read.
        /// </summary>
        [JsonProperty("teamsMeetingsEnabled")]
        public bool teamsMeetingsEnabled { get; set; } = true;

        [JsonProperty("thirdPartyMeetingGuestName")]
        public string thirdPartyMeetingGuestName { get; set; }

        [JsonProperty("thirdPartyMeetingEmail")]
        public string thirdPartyMeetingEmail { get; set; }

        [JsonProperty("modernAuthExchangeEnabled")]
        public bool modernAuthExchangeEnabled { get; set; }

        /// <summary>
        /// Like teamsMeetingsEnabled, this starts true. Newtonsoft keeps initializer values when
        /// deserialized JSON omits a key, so a missing key yields true, not false.
        /// </summary>
        [JsonProperty("isTeamsDefaultClient")]
        public bool isTeamsDefaultClient { get; set; } = true;

        [JsonProperty("audioCaptureCommunicationsDevice")]
        public string audioCaptureCommunicationsDevice { get; set; }

        [JsonProperty("audioRenderCommunicationsDevice")]
        public string audioRenderCommunicationsDevice { get; set; }

        [JsonProperty("audioRenderDefaultDevice")]
        public string audioRenderDefaultDevice { get; set; }

        [JsonProperty("autoScreenShare")]
        public bool autoScreenShare { get; set; }

        [JsonProperty("hideMeetingNames")]
        public bool hideMeetingNames { get; set; }

        [JsonProperty("bluetoothAdvertisementEnabled")]
        public bool bluetoothAdvertisementEnabled { get; set; }

        [JsonProperty("displayOrder")]
        public int displayOrder { get; set; }

        [JsonProperty("contentCameraId")]
        public string contentCameraId { get; set; }

        [JsonProperty("contentCameraEnhancementEnabled")]
        public bool contentCameraEnhancementEnabled { get; set; }

        [JsonProperty("contentCameraInverted")]
        public bool contentCameraInverted { get; set; }

        [JsonProperty("allowSendLogs")]
        public bool allowSendLogs { get; set; }

        [JsonProperty("theme")]
        public string theme { get; set; }

        [JsonProperty("byomAutoAcceptEnabled")]
        public bool byomAutoAcceptEnabled { get; set; }

        [JsonProperty("autoExitMeetingEnabled")]
        public bool autoExitMeetingEnabled { get; set; }

        [JsonProperty("duplicateIngestDefault")]
        public bool duplicateIngestDefault { get; set; }

        /// <summary>
        /// Both volumes default to 50 when unset or absent from incoming JSON; the code imposes no
        /// range on them.
        /// </summary>
        [JsonProperty("audioRenderCommunicationDeviceVolume")]
        public int audioRenderCommunicationDeviceVolume { get; set; } = 50;

        [JsonProperty("audioRenderDefaultDeviceVolume")]
        public int audioRenderDefaultDeviceVolume { get; set; } = 50;

        /// <summary>
        /// Defaults to one display, while the other int properties default to 0.
        /// </summary>
        [JsonProperty("noOfFrontOfRoomDisplays")]
        public int noOfFrontOfRoomDisplays { get; set; } = 1;

        /// <summary>
        /// Uses default serializer settings, so null strings are written as null rather than
        /// omitted, and keys follow the JsonProperty names above.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
