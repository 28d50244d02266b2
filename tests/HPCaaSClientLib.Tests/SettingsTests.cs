/*
 * Exercises the peripheral settings trackers against the sample room from TestEnvironment. It
 * covers how SetPeripherals merges a role's stored list with what WMI reports for the MTR and UC
 * trackers, how two trackers compare for equality, and how
 * SettingsTrackerFactory.IsPeripheralListed maps a device name or PnP ID to the role that lists
 * it. The factory lookups read the tracker that CreateSettingsTracker built, so it must be called
 * first. Tests that touch WMI or configuration run inside their own TestEnvironment.
 */
using System.Collections.Generic;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Xunit;
using static HPCaaSClientLib.Tests.TestEnvironment;

namespace HPCaaSClientLib.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Builds a stored entry with only the name, PnP ID and detection state set. Every other
        /// field stays at its default, so the merge tests can tell which fields were refreshed from
        /// WMI.
        /// </summary>
        private static PeripheralPNPData Data(string name, string id = null, string detected = "detected")
        {
            return new PeripheralPNPData { DeviceName = name, DevicePnPID = id, Detected = detected };
        }

        [Fact]
        public void MTRMergeReplacesAppendsMarksMissingAndRemoves()
        {
            using (new TestEnvironment())
            {
                var mtr = new MTRSettings();
                // The stored list starts with the sample microphone marked missing, plus Mic B and
                // Mic C, which are not in the sample room.
                mtr._ConferenceMicrophone.AddRange(new[] { Data(Microphone, detected: "missing"), Data("Mic B", "id-b"), Data("Mic C", "id-c") });

                // After the merge, the names follow the requested order. Mic C is dropped because
                // it was not requested, and Speaker is appended. The sample microphone becomes
                // detected with its PnP ID taken from WMI, and Mic B is listed but absent from
                // WMI, so it stays missing.
                mtr.SetPeripherals(PeripheralType.Microphone, new List<string> { Microphone, "Mic B", Speaker });

                Assert.Equal(new[] { Microphone, "Mic B", Speaker }, mtr._ConferenceMicrophone.Select(d => d.DeviceName));
                Assert.Equal(new[] { "detected", "missing", "detected" }, mtr._ConferenceMicrophone.Select(d => d.Detected));
                // Only the start of the PnP ID is compared, so the assertion does not depend on
                // the rest of the sample device's ID.
                Assert.StartsWith(@"SWD\MMDEVAPI\{0.0.1.00000000}.", mtr._ConferenceMicrophone[0].DevicePnPID);
            }
        }

        [Fact]
        public void UCMergeTakesFreshDataInPlaceAndDropsAbsentDevices()
        {
            using (var env = new TestEnvironment())
            {
                // The stale entry carries the sample microphone's real DeviceID but a HardwareID
                // that WMI does not report. The later HardwareID check therefore shows the entry
                // was refreshed in place from WMI.
                var stale = Data(Microphone, (string)env.Device(Microphone)["DeviceID"]);
                stale.DeviceService = "AudioEndpointBuilder";
                stale.DeviceStatus = "ok";
                stale.HardwareID = "stale";
                var uc = new UCSettings();
                uc._ConferenceMicrophone.AddRange(new[] { Data("Unplugged Mic", "id-x"), stale });

                // Even with an empty name list, the UC tracker fills the role from WMI. The
                // unplugged entry is dropped and exactly one microphone remains.
                uc.SetPeripherals(PeripheralType.Microphone, new List<string>());

                var microphone = Assert.Single(uc._ConferenceMicrophone);
                Assert.Equal(Microphone, microphone.DeviceName);
                Assert.Equal(@"MMDEVAPI\AudioEndpoints", microphone.HardwareID);
            }
        }

        /// <summary>
        /// Equality needs the same tracker class and the same devices in the same order. A
        /// reordered list, an MTR tracker holding identical devices, and null all compare unequal.
        /// </summary>
        [Fact]
        public void TrackersAreEqualOnlyWithTheSameTypeAndDevicesInTheSameOrder()
        {
            var first = new UCSettings();
            first._ConferenceMicrophone.AddRange(new[] { Data("A", "1"), Data("B", "2") });
            var same = new UCSettings();
            same._ConferenceMicrophone.AddRange(new[] { Data("A", "1"), Data("B", "2") });
            var reordered = new UCSettings();
            reordered._ConferenceMicrophone.AddRange(new[] { Data("B", "2"), Data("A", "1") });
            var mtr = new MTRSettings();
            mtr._ConferenceMicrophone.AddRange(new[] { Data("A", "1"), Data("B", "2") });

            Assert.True(first.Equals(same));
            Assert.False(first.Equals(reordered));
            Assert.False(first.Equals(mtr));
            Assert.False(first.Equals(null));
        }

        [Fact]
        public void ListedRolesAreCheckedInOrderAndCamerasAndDisplaysByPnPId()
        {
            using (new TestEnvironment())
            {
                var factory = new SettingsTrackerFactory();
                var tracker = factory.CreateSettingsTracker(BaselineType.UC);
                tracker._ConferenceMicrophone.Add(Data("Dual", "id-dual"));
                tracker._DefaultSpeaker.AddRange(new[] { Data("Dual", "id-dual"), Data("Speaker", "id-speaker") });
                tracker._ContentCamera.Add(Data("Camera", "id-camera"));
                tracker._CenterOfRoomConsole.Add(Data("Display", "id-display"));

                // Dual is listed under both microphone and speaker, and Microphone is returned, so
                // the microphone role is checked before the speaker role.
                Assert.Equal(PeripheralType.Microphone, factory.IsPeripheralListed("Dual", PeripheralStatus.missing, "other"));
                Assert.Equal(PeripheralType.Speaker, factory.IsPeripheralListed("Speaker", PeripheralStatus.missing, "other"));
                // A renamed device is still found through the PnP ID passed as the third argument.
                Assert.Equal(PeripheralType.Speaker, factory.IsPeripheralListed("Renamed", PeripheralStatus.error, "id-speaker"));
                // Cameras match on PnP ID only: the name Camera is not found, but passing
                // id-camera as the first argument is.
                Assert.Equal(PeripheralType.NotListed, factory.IsPeripheralListed("Camera", PeripheralStatus.missing, "other"));
                Assert.Equal(PeripheralType.Camera, factory.IsPeripheralListed("id-camera", PeripheralStatus.missing, "other"));
                // The display is found only through the PnP ID in the third argument, not through
                // its name.
                Assert.Equal(PeripheralType.NotListed, factory.IsPeripheralListed("Display", PeripheralStatus.missing, "other"));
                Assert.Equal(PeripheralType.CenterOfRoomConsole, factory.IsPeripheralListed("Display", PeripheralStatus.missing, "id-display"));
                // A factory that has not created a tracker finds nothing, even for an entry listed
                // above.
                Assert.Equal(PeripheralType.NotListed, new SettingsTrackerFactory().IsPeripheralListed("Dual", PeripheralStatus.missing, "id-dual"));
            }
        }

        [Fact]
        public void OnlyADetectionRefreshesTheBaselineBeforeTheLookup()
        {
            using (var env = new TestEnvironment())
            {
                var factory = new SettingsTrackerFactory();
                factory.CreateSettingsTracker(BaselineType.UC);
                var id = (string)env.Device(Microphone)["DeviceID"];

                // With a missing status, the lookup uses the tracker as created, where the sample
                // microphone is not listed. A detected status first refreshes the baseline from
                // WMI, after which the microphone is found.
                Assert.Equal(PeripheralType.NotListed, factory.IsPeripheralListed(Microphone, PeripheralStatus.missing, id));
                Assert.Equal(PeripheralType.Microphone, factory.IsPeripheralListed(Microphone, PeripheralStatus.detected, id));
            }
        }
    }
}
