/*
 * Exercises EventProcessor, which turns a WMI device instance into an event for the agent, and
 * PnPMonitorHelper, which keeps saved entries by day. Each test edits the fake WMI devices through
 * TestEnvironment and writes them with SaveWmi before the code under test queries them.
 * SavedEntries shows what was stored on disk. PipeListener serves the agent's pipe and captures
 * the events that arrive there.
 */
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI;
using Newtonsoft.Json.Linq;
using Xunit;
using static HPCaaSClientLib.Tests.TestEnvironment;

namespace HPCaaSClientLib.Tests
{
    public class EventProcessorTests
    {
        /// <summary>
        /// The default configuration lists this parent as a conference speaker parent (see
        /// PeripheralInfoTests), so a speaker below it is classed ConfSpeaker.
        /// </summary>
        private const string ConferenceParent = @"USB\VID_03F0&PID_0168&MI_00\7&1ddabefc&0&0000";

        [Fact]
        public void RootDeviceAndDeviceWithoutHardwareIdAreRefused()
        {
            using (var env = new TestEnvironment())
            {
                // A device ID under HTREE\ROOT is refused, even though the call names the
                // Microphone type.
                env.Device(Keyboard)["DeviceID"] = @"HTREE\ROOT\0";
                // Taking away HardwareID alone is enough for refusal.
                env.Device(Microphone).Remove("HardwareID");
                // Edits reach the WMI stub only once written to its repository file, which is read
                // again at every query.
                env.SaveWmi();

                Assert.False(new EventProcessor().ProcessWMIResult(Instance(Keyboard), PeripheralStatus.detected, PeripheralType.Microphone));
                Assert.False(new EventProcessor().ProcessWMIResult(Instance(Microphone), PeripheralStatus.detected, PeripheralType.Microphone));
                // A refused device is not saved for a later resend either.
                Assert.Equal(string.Empty, env.SavedEntries);
            }
        }

        [Fact]
        public void ParentIdsAreCachedAndClassifyConferenceSpeakers()
        {
            using (var env = new TestEnvironment())
            using (var agent = new PipeListener())
            {
                var speakerId = (string)env.Device(Speaker)["DeviceID"];
                // Sets the parent through DEVPKEY_Device_Parent, which the ManagementObject stub
                // hands back from GetDeviceProperties.
                env.Device(Speaker)["DeviceProperties"]["DEVPKEY_Device_Parent"] = ConferenceParent;
                env.SaveWmi();
                // WMI already reports the parent here, yet no conference speaker is found, so this
                // classification depends on parent IDs cached by ProcessWMIResult.
                Assert.Empty(WMIQueryProcess.GetPeripheralData(new System.Collections.Generic.List<string>(), PeripheralType.ConfSpeaker, "UC"));

                Assert.True(new EventProcessor().ProcessWMIResult(Instance(Speaker), PeripheralStatus.detected, PeripheralType.Speaker));

                // After processing, GetParentPNPID returns the cached parent for the speaker's
                // device ID.
                Assert.Equal(ConferenceParent, EventProcessor.GetParentPNPID(speakerId));
                Assert.Equal(ConferenceParent, (string)agent.WaitForEvent("CaaSEvent")["ParentPnPID"]);
                var conference = WMIQueryProcess.GetPeripheralData(new System.Collections.Generic.List<string>(), PeripheralType.ConfSpeaker, "UC");
                Assert.Equal(new[] { Speaker }, conference.Select(d => d.DeviceName));
            }
        }

        [Fact]
        public void UnsentBaselineIsSavedOnlyWithSaveEntry()
        {
            using (var env = new TestEnvironment(new { SaveEntry = false }))
            {
                // Constructed but not kept, since the calls that follow are static.
                new PeripheralsChangeEvent();
                PeripheralsChangeEvent.CreateBaselineTracker();
                PeripheralsChangeEvent.SendBaseline();
                // With SaveEntry off and no agent pipe served, the baseline that could not be sent
                // is dropped.
                Assert.Equal(string.Empty, env.SavedEntries);

                // Removing the SaveEntry override lets the unsent baseline be saved.
                env.Configure(null);
                PeripheralsChangeEvent.SendBaseline();
                Assert.Contains("\"event_type\":\"CaaSBaseline\"", env.SavedEntries);
                // Sending also leaves a clone of the tracker, which the delta checker compares
                // against (see ProviderTests).
                Assert.NotNull(PeripheralsChangeEvent.SettingsTrackerClone);
            }
        }

        [Fact]
        public void TodaysEntriesAreReturnedAndRemovedAndEarlierDaysDeleted()
        {
            using (new TestEnvironment())
            {
                var helper = new PnPMonitorHelper("Entries");
                helper.SaveEntry("{\"a\":1}");
                helper.SaveEntry("{\"b\":2}");
                // Entries are kept in one file per day, named yyyyMMdd.entries, so a file dated
                // yesterday stands for an earlier day.
                var earlier = Path.Combine(TouchpointAnalyticsClientConstants.ProviderDataFolderPath, "Entries",
                    System.DateTime.Now.AddDays(-1).ToString("yyyyMMdd") + ".entries");
                File.WriteAllText(earlier, "{\"old\":0}");

                // Today's entries come back in the order they were saved.
                Assert.Equal(new[] { "{\"a\":1}", "{\"b\":2}" }, helper.GetTodaysEntriesAndDelOldData());
                Assert.False(File.Exists(earlier));
                // Reading removes today's entries, so a second call returns none.
                Assert.Empty(helper.GetTodaysEntriesAndDelOldData());
            }
        }
    }
}
