/*
 * Runs WMIQueryProcess.GetPeripheralData against the sample room for the MTR, UC and ZR
 * application types. MTR keeps only the requested names, and cameras only by PnP ID. UC selects by
 * peripheral type regardless of the list, and ZR returns every sample device. Further tests show
 * that displays depend on their HardwareID and how WMI Status and ConfigManagerErrorCode map to
 * detection state.
 */
using System.Collections.Generic;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Xunit;
using static HPCaaSClientLib.Tests.TestEnvironment;

namespace HPCaaSClientLib.Tests
{
    public class WMIQueryProcessTests
    {
        /// <summary>
        /// Reduces the results to device names in the returned order, so each assertion also checks
        /// the order.
        /// </summary>
        private static string[] Names(List<string> list, PeripheralType type, string applicationType)
        {
            return WMIQueryProcess.GetPeripheralData(list, type, applicationType).Select(d => d.DeviceName).ToArray();
        }

        [Fact]
        public void MTRKeepsOnlyListedNamesAndCamerasByPnPId()
        {
            using (var env = new TestEnvironment())
            {
                // The absent name is dropped, and Keyboard is kept under the Microphone type, so
                // MTR filters by name rather than by type.
                Assert.Equal(new[] { Microphone, Keyboard }, Names(new List<string> { Microphone, Keyboard, "Absent" }, PeripheralType.Microphone, "MTR"));
                Assert.Empty(Names(new List<string>(), PeripheralType.Microphone, "MTR"));
                // A camera given by name is not found; only its DeviceID selects it.
                Assert.Empty(Names(new List<string> { Camera }, PeripheralType.Camera, "MTR"));
                Assert.Equal(new[] { Camera }, Names(new List<string> { (string)env.Device(Camera)["DeviceID"] }, PeripheralType.Camera, "MTR"));
            }
        }

        [Fact]
        public void UCKeepsByTypeAndZRKeepsAll()
        {
            using (new TestEnvironment())
            {
                // UC ignores the list: the microphone name is passed, but only the speaker comes
                // back for the Speaker type.
                Assert.Equal(new[] { Speaker }, Names(new List<string> { Microphone }, PeripheralType.Speaker, "UC"));
                Assert.Equal(new[] { Microphone, Speaker, Camera, Display, Keyboard }, Names(new List<string>(), PeripheralType.Speaker, "ZR"));
            }
        }

        [Fact]
        public void DisplaysAreKeptOnlyWhenSupported()
        {
            using (var env = new TestEnvironment())
            {
                Assert.Equal(new[] { Display }, Names(new List<string>(), PeripheralType.CenterOfRoomConsole, "ZR"));
                Assert.Equal(new[] { Display }, Names(new List<string>(), PeripheralType.CenterOfRoomConsole, "MTR"));

                // With the sample HardwareID, ZR and MTR both return the display. After this
                // different HardwareID, UC returns none.
                env.Device(Display)["HardwareID"] = new Newtonsoft.Json.Linq.JArray("MONITOR\\ABC0001");
                env.SaveWmi();
                Assert.Empty(Names(new List<string>(), PeripheralType.CenterOfRoomConsole, "UC"));
            }
        }

        [Fact]
        public void StatusOtherThanOkOrAnErrorCodeIsError()
        {
            using (var env = new TestEnvironment())
            {
                // Status Degraded becomes error with a lower-cased DeviceStatus. A nonzero
                // ConfigManagerErrorCode also becomes error and is kept in
                // DeviceConfigurationError, while the untouched camera stays detected and ok.
                env.Device(Microphone)["Status"] = "Degraded";
                env.Device(Speaker)["ConfigManagerErrorCode"] = 22;
                env.SaveWmi();

                var microphone = WMIQueryProcess.GetPeripheralData(new List<string>(), PeripheralType.Microphone, "UC").Single();
                var speaker = WMIQueryProcess.GetPeripheralData(new List<string>(), PeripheralType.Speaker, "UC").Single();
                var camera = WMIQueryProcess.GetPeripheralData(new List<string>(), PeripheralType.Camera, "UC").Single();
                Assert.Equal(("error", "degraded"), (microphone.Detected, microphone.DeviceStatus));
                Assert.Equal(("error", 22), (speaker.Detected, speaker.DeviceConfigurationError));
                Assert.Equal(("detected", "ok"), (camera.Detected, camera.DeviceStatus));
            }
        }
    }
}
