using IXVEVO.TouchpointAnalyticsClient.Commons.Json;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting
{
    /// <summary>
    /// This Interface is to store Peripherails preferred by applications like MTR and Zoom Rooms
    /// </summary>
    public interface ISettingsTracker
    {
        /// <param name="type">type of peripheral</param>
        /// <param name="peripheral">peripheral preference list</param>
        /// To set peripheral objects for specified application type
        void SetPeripherals(PeripheralType type, List<string> peripheral);

        /// <returns>Conference Microphone list</returns>
        /// To get Conference Microphone objects
        List<PeripheralPNPData> GetConferenceMicrophone();

        /// <returns>Conference Speaker list</returns>
        /// To get Conference Speaker objects
        List<PeripheralPNPData> GetConferenceSpeaker();

        /// <returns>Default Speaker list</returns>
        /// To get Default Speaker objects
        List<PeripheralPNPData> GetDefaultSpeaker();

        /// <returns>Content Camera list</returns>
        /// To get Content Camera objects
        List<PeripheralPNPData> GetContentCamera();

        /// <returns>Center of Room Console list</returns>
        /// To get Center Of Room Console objects
        List<PeripheralPNPData> GetCenterOfRoomConsole();

        /// <summary>
        /// Serialized under "DateTime" through the custom converter, not Newtonsoft's default date
        /// format.
        /// </summary>
        [JsonProperty("DateTime")]
        [JsonConverter(typeof(TouchpointAnalyticsClientDateTimeConverter))]
        DateTime DateTime { get; set; }

        /// <summary>
        /// A free-form string ("UC" in ZRSettings), separate from the ApplicationName enum.
        /// </summary>
        [JsonProperty("ApplicationType")]
        string ApplicationType { get; set; }

        /// <summary>
        /// Carries both JsonProperty and JsonIgnore on this interface.
        /// </summary>
        [JsonProperty("ApplicationName")]
        [JsonIgnore]
        BaselineType ApplicationName { get; set; }
    }
}
