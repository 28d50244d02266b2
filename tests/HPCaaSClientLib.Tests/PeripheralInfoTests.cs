/*
 * Checks how PeripheralInfo classifies a device from its PnP class, its device ID and an optional
 * parent ID. Also checks where its lists of supported IDs come from: built-in defaults per dotted
 * configuration key, replaced by any list configured through TestEnvironment.
 */
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Xunit;

namespace HPCaaSClientLib.Tests
{
    public class PeripheralInfoTests
    {
        /// <summary>
        /// Matches the default microphone entry by prefix; the default speaker entry differs only
        /// in the digit after 0.0.
        /// </summary>
        private const string MicrophoneId = @"SWD\MMDEVAPI\{0.0.1.00000000}.{a}";
        private const string SpeakerId = @"SWD\MMDEVAPI\{0.0.0.00000000}.{b}";
        private const string ConferenceParent = @"USB\VID_03F0&PID_0168&MI_00\7&1ddabefc&0&0000";

        [Fact]
        public void TypeChecksRunInOrder()
        {
            using (new TestEnvironment())
            {
                // The class compares with case: Camera matches and camera gives NotListed. A
                // microphone's device ID doesn't stop a Camera match.
                Assert.Equal(PeripheralType.Camera, PeripheralInfo.GetPeripheralType("Camera", MicrophoneId));
                Assert.Equal(PeripheralType.NotListed, PeripheralInfo.GetPeripheralType("camera", MicrophoneId));
                // A parent ID makes a ConfSpeaker only of a speaker ID; a microphone with the same
                // parent keeps its type.
                Assert.Equal(PeripheralType.Microphone, PeripheralInfo.GetPeripheralType("AudioEndpoint", MicrophoneId, ConferenceParent));
                Assert.Equal(PeripheralType.ConfSpeaker, PeripheralInfo.GetPeripheralType("AudioEndpoint", SpeakerId, ConferenceParent));
                Assert.Equal(PeripheralType.Speaker, PeripheralInfo.GetPeripheralType("AudioEndpoint", SpeakerId));
                // An endpoint whose ID matches neither default prefix, and an endpoint with no ID
                // at all, are NotListed.
                Assert.Equal(PeripheralType.NotListed, PeripheralInfo.GetPeripheralType("AudioEndpoint", @"SWD\MMDEVAPI\{0.0.2.00000000}.{c}"));
                Assert.Equal(PeripheralType.NotListed, PeripheralInfo.GetPeripheralType("AudioEndpoint"));
                // Given only a class and a device ID, a monitor is NotListed. Classifying a WMI
                // instance of one gives CenterOfRoomConsole (see ProviderTests).
                Assert.Equal(PeripheralType.NotListed, PeripheralInfo.GetPeripheralType("Monitor", "DISPLAY\\HPN3567\\1"));
            }
        }

        [Fact]
        public void MonitorNeedsASupportedNameAndAnExactHardwareId()
        {
            using (var env = new TestEnvironment())
            {
                // Both the name and the hardware ID must be supported. The ID must match whole, so
                // adding _1 fails, whereas audio IDs match by their prefix.
                Assert.True(PeripheralInfo.IsMonitorSupported("Generic PnP Monitor", "MONITOR\\HPN3567"));
                Assert.False(PeripheralInfo.IsMonitorSupported("Room Display", "MONITOR\\HPN3567"));
                Assert.False(PeripheralInfo.IsMonitorSupported("Generic PnP Monitor", "MONITOR\\HPN3567_1"));

                // A configured display section replaces the default name and ID lists rather than
                // adding to them, so the default monitor is now refused.
                env.Configure(new { CenterOfRoomDisplay = new { Name = new[] { "Room Display" }, HardwareID = new[] { "MONITOR\\ABC0001" } } });
                Assert.True(PeripheralInfo.IsMonitorSupported("Room Display", "MONITOR\\ABC0001"));
                Assert.False(PeripheralInfo.IsMonitorSupported("Generic PnP Monitor", "MONITOR\\HPN3567"));
            }
        }

        [Fact]
        public void IdListsHaveDefaultsPerKeyAndConfiguredListsReplaceThem()
        {
            using (var env = new TestEnvironment())
            {
                // With nothing configured, each key gives its own default list.
                Assert.Equal(new[] { "MONITOR\\HPN3567" }, PeripheralInfo._supportedIDs("CaaS.CenterOfRoomDisplay.HardwareID"));
                Assert.Equal(new[] { @"SWD\MMDEVAPI\{0.0.1.00000000}." }, PeripheralInfo._supportedIDs("CaaS.Audio.Microphone.DeviceID"));
                Assert.Equal(new[] { @"SWD\MMDEVAPI\{0.0.0.00000000}." }, PeripheralInfo._supportedIDs("CaaS.Audio.Speaker.DeviceID"));
                Assert.Equal(new[] { ConferenceParent }, PeripheralInfo._supportedIDs("CaaS.Audio.Speaker.ConfSpeaker.ParentPnPID"));
                // A key with no default of its own falls back to the microphone list.
                Assert.Equal(new[] { @"SWD\MMDEVAPI\{0.0.1.00000000}." }, PeripheralInfo._supportedIDs("CaaS.Other"));
                // These class names are what GetPeripheralType compares the PnP class with, case
                // included.
                Assert.Equal("Camera", PeripheralInfo.ConfigValue("CaaS.Camera.PNPClass"));
                Assert.Equal("Monitor", PeripheralInfo.ConfigValue("CaaS.CenterOfRoomDisplay.PNPClass"));
                Assert.Equal("AudioEndpoint", PeripheralInfo.ConfigValue("CaaS.Audio.PNPClass"));

                // Even an empty configured list replaces the default, so no microphone ID matches
                // and the microphone becomes NotListed.
                env.Configure(new { Audio = new { Microphone = new { DeviceID = new string[0] } } });
                Assert.Empty(PeripheralInfo._supportedIDs("CaaS.Audio.Microphone.DeviceID"));
                Assert.Equal(PeripheralType.NotListed, PeripheralInfo.GetPeripheralType("AudioEndpoint", MicrophoneId));
            }
        }
    }
}
