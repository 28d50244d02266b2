/*
 * Drives the peripherals provider through the calls its host and WMI make. CaaSOrchestrator loads
 * the provider and starts or stops it on policy notifications. PeripheralsChangeEvent builds the
 * room baseline, sends it and watches WMI for device changes. EventProcessor sends or saves each
 * device's event, and MTRPipeClientRunner turns room agent settings into the MTR baseline.
 * TestEnvironment supplies the configuration, the data folder and fake devices named by constants
 * such as Microphone. PipeListener serves the agent's pipe, or the room agent's pipe when given
 * RoomAgentPipe. Much of the state under test is static, and work on other threads is awaited with
 * Eventually or WaitForEvent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper.Resolver;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.MTR;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static HPCaaSClientLib.Tests.TestEnvironment;

namespace HPCaaSClientLib.Tests
{
    /// <summary>
    /// The provider end to end, through the library as the host and WMI drive it.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// Returns field "3" (the device name) of each entry in one slot. In a UC baseline, slot
        /// "1" holds microphones, "3" speakers, "4" cameras and "5" displays.
        /// </summary>
        private static string[] Names(JObject baseline, string key)
        {
            return baseline[key].Select(device => (string)device["3"]).ToArray();
        }

        [Fact]
        public void LoadCleansTheOldFolderOnACaaSDeviceAndSkipsElsewhere()
        {
            using (var env = new TestEnvironment())
            {
                // Its file is made read-only; on a CaaS device, Load still removes the folder,
                // read-only file and all.
                var oldFolder = Path.Combine(env.DataFolder, "CaaS");
                Directory.CreateDirectory(oldFolder);
                File.WriteAllText(Path.Combine(oldFolder, "entries"), "{}");
                File.SetAttributes(Path.Combine(oldFolder, "entries"), FileAttributes.ReadOnly);

                // On a model that is not taken for a CaaS device, Load succeeds but leaves the
                // folder alone.
                env.Wmi["Win32_ComputerSystem"][0]["Model"] = "Office Desktop 400";
                env.SaveWmi();
                Assert.True(new CaaSOrchestrator().Load());
                Assert.True(Directory.Exists(oldFolder));

                // This model counts as a CaaS device, so the same Load removes the old folder.
                env.Wmi["Win32_ComputerSystem"][0]["Model"] = "IXVEVO Elite Slice G2";
                env.SaveWmi();
                Assert.True(new CaaSOrchestrator().Load());
                Assert.False(Directory.Exists(oldFolder));
            }
        }

        [Fact]
        public void PolicyStartsTheProviderWhenAllowedAndStopsItWhenNot()
        {
            using (var env = new TestEnvironment())
            using (new PipeListener(PipeListener.RoomAgentPipe))
            using (var agent = new PipeListener())
            {
                var orchestrator = new CaaSOrchestrator();
                orchestrator.Load();

                // With the default configuration the provider is allowed, so it starts, its
                // baseline timer runs and the application type becomes MTR.
                orchestrator.Notified(new ProviderConfigResolverPublisher());
                Assert.True(PeripheralsChangeEvent.confTimer.bBaselineTimerON);
                Assert.Equal("MTR", CaaSConstants.ApplicationType);

                // Making the provider unavailable and notifying again stops it, which also turns
                // the baseline timer off.
                env.Configure(new { available = (bool?)null });
                orchestrator.Notified(new ProviderConfigResolverPublisher());
                Assert.False(PeripheralsChangeEvent.confTimer.bBaselineTimerON);

                // Going back to the default starts the provider once more.
                env.Configure(null);
                orchestrator.Notified(new ProviderConfigResolverPublisher());
                try
                {
                    var microphone = (JObject)env.Device(Microphone).DeepClone();
                    microphone["DeviceID"] = @"SWD\MMDEVAPI\{0.0.1.00000000}.{usb-mic}";
                    ((JArray)env.Wmi["Win32_PnPEntity"]).Add(microphone);
                    env.SaveWmi();
                    // A device added while the provider runs arrives as a detected event, which
                    // shows that the restarted provider watches WMI again.
                    Assert.NotNull(agent.WaitForEvent("CaaSEvent", e => (string)e["Detected"] == "detected"));
                }
                finally
                {
                    // Stopping in finally leaves the provider stopped even if the wait above
                    // fails.
                    env.Configure(new { available = (bool?)null });
                    orchestrator.Notified(new ProviderConfigResolverPublisher());
                }
            }
        }

        [Fact]
        public void StartSendsTheBaselineOfTheRoom()
        {
            using (var env = new TestEnvironment())
            using (new PipeListener(PipeListener.RoomAgentPipe))
            using (var agent = new PipeListener())
            {
                // Start alone, with no orchestrator, signs in to the agent, builds the UC baseline
                // from WMI and sends it.
                new PeripheralsChangeEvent().Start();

                var baseline = agent.WaitForEvent("CaaSBaseline");
                Assert.NotNull(baseline);
                Assert.Equal("UC", (string)baseline["ApplicationType"]);
                Assert.Equal(new[] { Microphone }, Names(baseline, "1"));
                Assert.Equal(new[] { Speaker }, Names(baseline, "3"));
                Assert.Equal(new[] { Camera }, Names(baseline, "4"));
                Assert.Equal(new[] { Display }, Names(baseline, "5"));
                // The first line the agent receives is the sign-in.
                Assert.Contains("\"class\":\"SignIn\"", agent.Received.First());

                // A room agent link whose subscribe reply was lost: Start stops, and says why.
                var log = env.CaptureLog();
                MTRPipeClientRunner.bIsMTRConnected = true;
                new PeripheralsChangeEvent().Start();
                // Matching the logger by suffix accepts its name with or without a namespace.
                Assert.Contains(log.GetEvents(), e => e.Level == log4net.Core.Level.Error && e.LoggerName.EndsWith(nameof(PeripheralsChangeEvent)));
            }
        }

        [Fact]
        public void DeviceChangesReachTheAgentAsCaaSEvents()
        {
            using (var env = new TestEnvironment())
            using (var agent = new PipeListener())
            {
                var provider = new PeripheralsChangeEvent();
                PeripheralsChangeEvent.CreateBaselineTracker();
                // Only the tracker and the WMI watcher are set up, not the whole Start.
                provider.RegisterWmiWatcher();
                try
                {
                    // The clones leave the fixed devices unchanged and get device IDs not yet in
                    // WMI. The keyboard is a device of no listed type.
                    var microphone = (JObject)env.Device(Microphone).DeepClone();
                    microphone["Name"] = "Microphone (USB Conference Mic)";
                    microphone["DeviceID"] = @"SWD\MMDEVAPI\{0.0.1.00000000}.{usb-mic}";
                    var keyboard = (JObject)env.Device(Keyboard).DeepClone();
                    keyboard["Name"] = "USB Keyboard";
                    keyboard["DeviceID"] = @"HID\VID_0001&PID_0002\1";
                    ((JArray)env.Wmi["Win32_PnPEntity"]).Add(microphone);
                    ((JArray)env.Wmi["Win32_PnPEntity"]).Add(keyboard);
                    // Both devices appear in one write, but only the microphone should produce an
                    // event.
                    env.SaveWmi();

                    var detected = agent.WaitForEvent("CaaSEvent", e => (string)e["Detected"] == "detected");
                    Assert.Equal("Microphone (USB Conference Mic)", (string)detected["DeviceName"]);
                    Assert.Equal(@"SWD\MMDEVAPI\{0.0.1.00000000}.{usb-mic}", (string)detected["DevicePnPID"]);
                    // On the wire, PeripheralType 1 is the microphone, matching baseline slot "1".
                    Assert.Equal(1, (int)detected["PeripheralType"]);

                    // The same object is changed and saved, so the device stays in WMI with an
                    // error status, which is reported as error.
                    microphone["Status"] = "Error";
                    env.SaveWmi();
                    Assert.NotNull(agent.WaitForEvent("CaaSEvent", e => (string)e["Detected"] == "error"));

                    // Removing it from the array takes the device out of WMI, which is reported as
                    // missing.
                    microphone.Remove();
                    env.SaveWmi();
                    Assert.NotNull(agent.WaitForEvent("CaaSEvent", e => (string)e["Detected"] == "missing"));

                    // Checked last, once later events have arrived, so a keyboard event from the
                    // first write has had time to come in.
                    Assert.DoesNotContain(agent.Events("CaaSEvent"), e => (string)e["DeviceName"] == "USB Keyboard");
                }
                finally
                {
                    // Unregistering in finally stops the watcher even when an assertion fails.
                    provider.UnRegisterWmiWatcher();
                }
            }
        }

        [Fact]
        public void AnEventTheAgentMissesIsSavedAndResentWhenItIsBack()
        {
            using (var env = new TestEnvironment())
            {
                var log = env.CaptureLog();
                // No agent pipe is served yet, yet the call still returns true: the event is
                // accepted and saved for later.
                Assert.True(new EventProcessor().ProcessWMIResult(Instance(Microphone), PeripheralStatus.detected, PeripheralType.Microphone));
                Assert.True(new EventProcessor().ProcessWMIResult(Instance(Speaker), PeripheralStatus.detected, PeripheralType.Speaker));
                Assert.Contains(Microphone, env.SavedEntries);

                using (var agent = new PipeListener())
                {
                    // The long wait leaves room for the retry timer, which resends saved entries
                    // once the agent's pipe is served.
                    Assert.NotNull(agent.WaitForEvent("CaaSEvent", e => (string)e["DeviceName"] == Microphone, 90));
                    // An entry that was resent is removed from the saved ones.
                    Assert.True(Eventually(() => !env.SavedEntries.Contains(Microphone)));
                    // One retry timer, however many sends failed.
                    Assert.False(Eventually(() => log.GetEvents().Count(e => e.RenderedMessage == "OnTimer(): Begin.") > 1, 5));
                }
            }
        }

        [Fact]
        public void BaselinePerApplicationType()
        {
            using (var env = new TestEnvironment())
            {
                // Each UpdateBaseline here follows a CreateSettingsTracker and fills the tracker
                // just made. With null, UC reads the devices from WMI; with room settings, MTR
                // takes the devices they name.
                var factory = new SettingsTrackerFactory();
                var uc = factory.CreateSettingsTracker(BaselineType.UC);
                Assert.True(factory.UpdateBaseline(null));
                Assert.Equal(new[] { Microphone }, uc._ConferenceMicrophone.Select(d => d.DeviceName));
                Assert.Equal(new[] { Speaker }, uc._DefaultSpeaker.Select(d => d.DeviceName));
                Assert.Equal(new[] { Camera }, uc._ContentCamera.Select(d => d.DeviceName));
                Assert.Equal(new[] { Display }, uc._CenterOfRoomConsole.Select(d => d.DeviceName));
                Assert.Equal(new[] { Microphone }, factory.GetConnectedMicrophones());

                var mtr = factory.CreateSettingsTracker(BaselineType.MTR);
                Assert.True(factory.UpdateBaseline(new global::HPCaaSClientLib.Code.Models.MTR.MTRSettingsTab
                {
                    audioCaptureCommunicationsDevice = Microphone,
                    audioRenderDefaultDevice = "Speakers (Unplugged)",
                    contentCameraId = (string)env.Device(Camera)["DeviceID"]
                }));
                // A named device that WMI has is detected. A named device WMI lacks is still
                // listed, marked missing.
                Assert.Equal("detected", mtr._ConferenceMicrophone.Single(d => d.DeviceName == Microphone).Detected);
                Assert.Equal("missing", mtr._DefaultSpeaker.Single(d => d.DeviceName == "Speakers (Unplugged)").Detected);
                // audioRenderCommunicationsDevice is left unset, so the conference speaker slot
                // stays empty.
                Assert.Empty(mtr._ConferenceSpeaker);
                // The camera is chosen by its device ID, while the audio slots are chosen by name.
                Assert.Equal(new[] { Camera }, mtr._ContentCamera.Select(d => d.DeviceName));
                // Two peripherals with the same DeviceName compare as equal.
                Assert.True(new ConferenceMicrophone { DeviceName = Microphone }.Equals(new ConferenceMicrophone { DeviceName = Microphone }));

                var zr = factory.CreateSettingsTracker(BaselineType.ZR);
                zr._ConferenceMicrophone.Add(new PeripheralPNPData { DeviceName = "Earlier" });
                // SetPeripherals adds to what the slot already holds instead of replacing it.
                zr.SetPeripherals(PeripheralType.Microphone, new List<string> { Microphone });
                Assert.Equal("Earlier", zr._ConferenceMicrophone[0].DeviceName);
                Assert.Contains(zr._ConferenceMicrophone, d => d.DeviceName == Microphone);

                // The JSON begins with a UTC timestamp to the millisecond, then slot "1" with the
                // microphone, whose entries have numbered fields.
                Assert.Matches("\"DateTime\":\"\\d{4}-\\d\\d-\\d\\dT\\d\\d:\\d\\d:\\d\\d\\.\\d{3}Z\",\"1\":\\[\\{\"1\"", uc.ToJson());
            }
        }

        [Fact]
        public void ClassifiesTheRoomsDevices()
        {
            using (var env = new TestEnvironment())
            {
                Assert.Equal(PeripheralType.Microphone, PeripheralInfo.GetPeripheralType(Instance(Microphone)));
                Assert.Equal(PeripheralType.Speaker, PeripheralInfo.GetPeripheralType(Instance(Speaker)));
                Assert.Equal(PeripheralType.Camera, PeripheralInfo.GetPeripheralType(Instance(Camera)));
                Assert.Equal(PeripheralType.CenterOfRoomConsole, PeripheralInfo.GetPeripheralType(Instance(Display)));
                // A device of no listed class, such as the keyboard, is NotListed.
                Assert.Equal(PeripheralType.NotListed, PeripheralInfo.GetPeripheralType(Instance(Keyboard)));
                // Passing a conference parent along with the speaker's instance makes it a
                // ConfSpeaker.
                Assert.Equal(PeripheralType.ConfSpeaker, PeripheralInfo.GetPeripheralType(Instance(Speaker), @"USB\VID_03F0&PID_0168&MI_00\7&1ddabefc&0&0000"));
            }
        }

        [Fact]
        public void BaselineTimerRefreshesAndResendsTheBaseline()
        {
            using (var env = new TestEnvironment())
            using (new PipeListener(PipeListener.RoomAgentPipe))
            using (var agent = new PipeListener())
            {
                new PeripheralsChangeEvent();
                PeripheralsChangeEvent.CreateBaselineTracker();
                // The camera is removed after the tracker exists, so an empty camera slot in the
                // resent baseline shows that the timer rebuilt it from WMI.
                env.Device(Camera).Remove();
                env.SaveWmi();

                // Runs the timer's handler directly, with a null sender and null arguments,
                // instead of waiting for the timer.
                new ConnectionTimer().On_Configtimer(null, null);

                var baseline = agent.WaitForEvent("CaaSBaseline");
                Assert.Empty(baseline["4"]);
                Assert.Equal(new[] { Microphone }, Names(baseline, "1"));
            }
        }

        [Fact]
        public void DeltaCheckerResendsTheBaselineOnlyWhenItDiffersFromItsClone()
        {
            using (new TestEnvironment())
            using (new PipeListener(PipeListener.RoomAgentPipe))
            using (var agent = new PipeListener())
            {
                var settings = new global::HPCaaSClientLib.Code.Models.MTR.MTRSettingsTab { audioCaptureCommunicationsDevice = Microphone };
                // Presets the stored subscribe reply with room settings naming only the
                // microphone, and marks the room agent link connected.
                MTRPipeClientRunner._SubscribeResponse = new MTR_SubscribeResponse
                {
                    response = new MTR_SubscribeResponse.SubscribeResponse
                    {
                        Responsestatus = "Success",
                        data = new MTR_SubscribeResponse.SubscribeData { currentState = new MTR_SubscribeResponse.CurrentState { settings = settings } }
                    }
                };
                MTRPipeClientRunner.bIsMTRConnected = true;
                new PeripheralsChangeEvent();
                // This first send stores the clone that the delta checker compares with.
                PeripheralsChangeEvent.SendBaseline();
                Assert.NotNull(agent.WaitForEvent("CaaSBaseline"));

                var timer = new ConnectionTimer();
                // Nothing has changed yet, so this check sends nothing; the count of two at the
                // end proves it.
                timer.On_MTRDeltaCheckerTimer(null, null);
                // The stored reply holds this same settings object, so changing it changes what
                // UpdateMTRBaseline reads.
                settings.audioCaptureCommunicationsDevice = "Microphone (Unplugged)";
                // As a refresh of the room agent link does with its new reply.
                MTRPipeClientRunner.UpdateMTRBaseline();
                timer.On_MTRDeltaCheckerTimer(null, null);

                var resent = agent.WaitForEvent("CaaSBaseline", b => Names(b, "1").Contains("Microphone (Unplugged)"));
                // The renamed microphone is not in WMI, so its field "4" (its status) is missing.
                Assert.Equal("missing", (string)resent["1"][0]["4"]);
                Assert.Equal(2, agent.Events("CaaSBaseline").Count());
            }
        }

        [Fact]
        public void RoomAgentSettingsBecomeTheMTRBaseline()
        {
            using (var env = new TestEnvironment())
            {
                var reply = "{\"id\":\"84372699373731\",\"response\":{\"status\":\"Success\",\"data\":{\"currentState\":{\"status\":{\"appState\":\"Idle\"},"
                            + "\"settings\":{\"teamsMeetingsEnabled\":true,\"audioCaptureCommunicationsDevice\":\"" + Microphone.Replace("&", "\\u0026")
                            + "\",\"audioRenderCommunicationsDevice\":\"" + Speaker + "\",\"audioRenderDefaultDevice\":\"\",\"contentCameraId\":\"\"}}}}}";
                MTRPipeClientRunner._SubscribeResponse = JsonConvert.DeserializeObject<MTR_SubscribeResponse>(reply);
                using (new PipeListener(PipeListener.RoomAgentPipe))
                {
                    // The link fails on this system, whatever an earlier reply said.
                    Assert.Equal(Response.Error, MTRPipeClientRunner.GenerateMTRConnectionForEvent());
                    // The failed link clears the connected flag.
                    Assert.False(MTRPipeClientRunner.bIsMTRConnected);
                }
                // With the room agent's pipe no longer served, a refresh fails too.
                Assert.False(MTRPipeClientRunner.RefreshtheMTRConnection());
                // Forcing the flag lets UpdateMTRBaseline build from the stored reply despite the
                // failed link.
                MTRPipeClientRunner.bIsMTRConnected = true;

                MTRPipeClientRunner.UpdateMTRBaseline();

                var baseline = PeripheralsChangeEvent.SettingsTracker;
                Assert.Equal("MTR", baseline.ApplicationType);
                Assert.Equal(new[] { Microphone }, baseline._ConferenceMicrophone.Select(d => d.DeviceName));
                // audioRenderCommunicationsDevice fills the conference speaker slot. The empty
                // default speaker and camera names leave their slots empty, unlike an unknown
                // name, which is listed as missing.
                Assert.Equal(new[] { Speaker }, baseline._ConferenceSpeaker.Select(d => d.DeviceName));
                Assert.Empty(baseline._DefaultSpeaker);
                Assert.Empty(baseline._ContentCamera);
            }
        }

        [Fact]
        public void ZoomRoomsIniChangesUpdateTheDefaultSlots()
        {
            using (var env = new TestEnvironment(new { ZREnable = true }))
            {
                // The test points XDG_CONFIG_HOME at a folder inside its data folder, where the
                // ini file is then read from ZoomRooms/viper.ini.
                var appData = Path.Combine(env.DataFolder, "config");
                var iniFolder = Path.Combine(appData, "ZoomRooms");
                Directory.CreateDirectory(iniFolder);
                var previous = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
                try
                {
                    new PeripheralsChangeEvent().DefaultSlotInitializer();

                    // Written until seen: the watchdog starts watching on its own task.
                    Assert.True(Eventually(() =>
                    {
                        File.WriteAllText(Path.Combine(iniFolder, "viper.ini"), "[Audio]\nMIC=Room Mic\nSPK=Room Speaker\n");
                        // SPK fills both the conference speaker and speaker default slots, and MIC
                        // fills the microphone slot.
                        return PeripheralInfo.DefaultPeripherals.TryGetValue(PeripheralType.ConfSpeaker, out var speaker) && speaker == "Room Speaker";
                    }));
                    Assert.Equal("Room Mic", PeripheralInfo.DefaultPeripherals[PeripheralType.Microphone]);
                    Assert.Equal("Room Speaker", PeripheralInfo.DefaultPeripherals[PeripheralType.Speaker]);
                }
                finally
                {
                    // Restores the variable, because environment variables are process-wide and
                    // outlive the test.
                    System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
                }
            }
        }

        [Fact]
        public void StopDeletesTheSnapshotAndStopsTheBaselineTimer()
        {
            using (var env = new TestEnvironment())
            {
                // The baseline snapshot kept under CaaSv2 in the data folder.
                var snapshot = Path.Combine(env.DataFolder, "CaaSv2", "Baseline.json");
                Directory.CreateDirectory(Path.GetDirectoryName(snapshot));
                File.WriteAllText(snapshot, "{}");
                PeripheralsChangeEvent.confTimer.StartBaselineTimer();

                // Unregistering does more than stop the watcher: it deletes the snapshot and turns
                // the baseline timer off.
                new PeripheralsChangeEvent().UnRegisterWmiWatcher();

                Assert.False(File.Exists(snapshot));
                Assert.False(PeripheralsChangeEvent.confTimer.bBaselineTimerON);
            }
        }
    }
}
