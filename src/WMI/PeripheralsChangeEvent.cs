/*
 * Watches WMI for Win32_PnPEntity creation, deletion and modification events and, for each device
 * the baseline factory reports as listed, hands it to a new EventProcessor with status detected,
 * missing or error. Start picks the runtime mode: it initialises slots, opens the pipe
 * connections, then either updates the MTR baseline or builds a UC tracker, sends the baseline and
 * starts the shared ConnectionTimer. Baseline state lives in static fields shared by every
 * instance: BaselineFactory, SettingsTracker and SettingsTrackerClone, the last being rebuilt
 * after each SendBaseline so event handling can consult it. RegisterWmiWatcher and
 * UnRegisterWmiWatcher form a pair, and unregistering also deletes the saved baseline file and
 * stops the timer.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;

using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Events;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.ZoomRooms;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting;

using Newtonsoft.Json;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Payload;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.PnpMonitor.Helper;
using System.Management;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI
{
    /// <summary>
    /// Each instance owns its three watchers and its watchdog, while baseline state is static, so
    /// every instance reads and replaces the same tracker objects.
    /// </summary>
    public class PeripheralsChangeEvent : IPeripheralsChangeEvent
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(PeripheralsChangeEvent));
        /// <summary>
        /// Shared by all instances; callers check bBaselineTimerON before StartBaselineTimer so the
        /// baseline timer is started only once while it runs.
        /// </summary>
        internal static ConnectionTimer confTimer = new ConnectionTimer();

        /// <summary>
        /// Static object to handle Baseline Creation
        /// </summary>
        public static SettingsTrackerFactory BaselineFactory = null;
        /// <summary>
        /// object to handle Baseline json
        /// </summary>
        public static SettingTracker SettingsTracker = null;
        /// <summary>
        /// object to handle Baseline json
        /// </summary>
        public static SettingTracker SettingsTrackerClone = null;

        /// <summary>
        /// Each watcher stays null until RegisterWmiWatcher creates it; a non-null field makes a
        /// later registration skip that watcher.
        /// </summary>
        private Win32PnPDeviceEventWatcher _deviceAddedWatcher = null;
        private Win32PnPDeviceEventWatcher _deviceRemovedWatcher = null;
        private Win32PnPDeviceEventWatcher _deviceModifiedWatcher = null;
        private ZoomRoomsWatchDog _zoomRoomsWatchDog = null;

        /// <summary>
        /// Every construction replaces the static factory, so any state held by a factory made
        /// earlier is dropped for all instances.
        /// </summary>
        public PeripheralsChangeEvent()
        {
            BaselineFactory = new SettingsTrackerFactory();     //Initiate BaselineCreation for ALL types of devices
        }
        public string Name
        {
            get
            {
                // Fixed provider name, independent of the mode the device runs in.
                return "PeripheralsProvider";
            }

        }

        /// <summary>
        /// Each watcher is set up inside its own try block, so a failure creating or starting one
        /// still lets the other two start.
        /// </summary>
        public void RegisterWmiWatcher()
        {
            LOG.Info("Registering WMIEventWatchers");
            try
            {
                try
                {
                    if (_deviceAddedWatcher == null)
                    {
                        // WITHIN 10 makes WMI poll for new instances every 10 seconds, so an
                        // insert can be reported up to about that long after the device appears.
                        string query = @"SELECT * FROM __InstanceCreationEvent WITHIN 10 WHERE TargetInstance ISA 'Win32_PnPEntity'";
                        _deviceAddedWatcher = new Win32PnPDeviceEventWatcher(query);
                        // StartEvent runs only when the handler was attached; if RegisterEvent
                        // returns false the watcher is kept in the field but not started.
                        if (_deviceAddedWatcher.RegisterEvent(DeviceInsertedEvent))
                        {
                            _deviceAddedWatcher.StartEvent();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOG.Warn("WMI watcher failed to start for INSERT - " + ex.Message);
                }

                try
                {
                    if (_deviceRemovedWatcher == null)
                    {
                        // Same polling interval as the insert query; the deleted instance arrives
                        // as TargetInstance, so the handler still sees its Name and DeviceID.
                        string query = @"SELECT * FROM __InstanceDeletionEvent WITHIN 10 WHERE TargetInstance ISA 'Win32_PnPEntity'";
                        _deviceRemovedWatcher = new Win32PnPDeviceEventWatcher(query);
                        if (_deviceRemovedWatcher.RegisterEvent(DeviceRemovedEvent))
                        {
                            _deviceRemovedWatcher.StartEvent();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOG.Warn("WMI watcher failed to start for REMOVE - " + ex.Message);
                }

                try
                {
                    if (_deviceModifiedWatcher == null)
                    {
                        // A modification event fires when any property of a PnP entity changes,
                        // and DeviceModifiedEvent treats every such event as an error status.
                        string query = @"SELECT * FROM __InstanceModificationEvent WITHIN 10 WHERE TargetInstance ISA 'Win32_PnPEntity'";
                        _deviceModifiedWatcher = new Win32PnPDeviceEventWatcher(query);
                        if (_deviceModifiedWatcher.RegisterEvent(DeviceModifiedEvent))
                        {
                            _deviceModifiedWatcher.StartEvent();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOG.Warn("WMI watcher failed to start for INSERT - " + ex.Message);
                }
            }
            catch (Exception ex1)
            {
                string str = "Device Watcher Register.Error : " + ex1.Message;
                LOG.Warn(str);
            }
            // Logged whether or not the individual watchers started.
            LOG.Info("Started watchers for CaaS Peripherals add and remove events");
        }

        /// <summary>
        /// Stops the watchers and clears their fields, so a later RegisterWmiWatcher creates and
        /// starts them again.
        /// </summary>
        public void UnRegisterWmiWatcher()
        {
            try
            {
                LOG.Info("UnRegistering WMIEventWatchers");
                try
                {
                    // The null-conditional call makes unregistering harmless when the watcher was
                    // never created; the field is cleared only after StopEvent returns, so if it
                    // throws, the old watcher stays and a later RegisterWmiWatcher will not
                    // replace it.
                    _deviceAddedWatcher?.StopEvent();
                    _deviceAddedWatcher = null;
                }
                catch (Exception ex)
                {
                    LOG.Warn("WMI watcher failed to start for INSERT - " + ex.Message);
                }

                try
                {
                    _deviceRemovedWatcher?.StopEvent();
                    _deviceRemovedWatcher = null;
                }
                catch (Exception ex)
                {
                    LOG.Warn("WMI watcher failed to start for REMOVE - " + ex.Message);
                }

                try
                {
                    _deviceModifiedWatcher?.StopEvent();
                    _deviceModifiedWatcher = null;
                }
                catch (Exception ex)
                {
                    LOG.Warn("WMI watcher failed to start for INSERT - " + ex.Message);
                }

                //sample snapshot file need to remove on watcher unsubscribe
                LOG.Debug("Removing sample snapshot file on Wmi event UnRegister");
                // The file helper is static on EventProcessor and may be null, hence the
                // null-conditional call; the baseline timer is stopped after the file is removed.
                EventProcessor._filehelper?.DeleteBaseLine();
                confTimer.StopBaselineTimer();
            }
            catch (Exception ex)
            {
                string str = "Device watcher Unregister. Error : " + ex.Message;
                LOG.Warn(str);
            }
            LOG.Info("Stop watchers for CaaS Peripherals add and remove events");
        }

        /// <summary>
        /// Seeds PeripheralInfo with one fixed device display name per peripheral type, five
        /// entries in all.
        /// </summary>
        private void InitialisePeripheralSlot()
        {
            PeripheralInfo.UpdateDictionary(PeripheralType.Microphone, "Microphone (IXVEVO Bang & Olufsen Audio Module)");
            PeripheralInfo.UpdateDictionary(PeripheralType.ConfSpeaker, "Speakers (IXVEVO Bang & Olufsen Audio Module)");
            PeripheralInfo.UpdateDictionary(PeripheralType.Speaker, "Speakers (IXVEVO Elite Slice HD Audio)");
            PeripheralInfo.UpdateDictionary(PeripheralType.Camera, "Microsoft LifeCam Studio");
            PeripheralInfo.UpdateDictionary(PeripheralType.CenterOfRoomConsole, "Generic PnP Monitor");
        }

        /// <summary>
        /// The ZoomRoom check wins over the MTR flag, so a device reporting both only gets the
        /// ZoomRooms initialiser; the timer is started afterwards in every case where it is not
        /// already on, even when neither mode applies.
        /// </summary>
        public void DefaultSlotInitializer() {
            try {
                if (SliceLoader.IsZoomRoomEnabled()) {
                    LOG.Warn("This is a Zoom Room Device. ZoomRoomsInitializer needs to be start.");
                    this.ZoomRoomsInitializer();
                } else if (MTRPipeClientRunner.bIsMTRConnected) {
                    PeripheralInfo.PeripheralsSlot();
                    LOG.Warn("This is a Microsoft Team Room supported Device. Configuration reader Timer needs to be start.");
                }
                if (!confTimer.bBaselineTimerON)
                    confTimer.StartBaselineTimer();
            } catch (Exception ex) {
                string str = "Default Slot initializer. Error : " + ex.Message;
                LOG.Warn(str);
            }
        }
        //Re-Written to support Mode Switching on HPCaaS embedded devices.
        //HPCaaS will switch mode of runtime processing from MTR to User Collab(UC) and vice versa. Both UC and MTR baselines will be re-initialized
        //on new data point arrival regardless of isZoomEnabled or isMTRConnected == true is a new data point arrival
        //Start() will be reinitialized to create MTR baseline if MTR = true
        //Start() will be reinitialized to create UC baseline if MTR = false and UC = true
        //Start() will be reinitialized to create MTR baseline if MTR = true and UC = true

        /// <summary>
        /// Initial start of HPCaaS device 
        /// </summary>
        public void Start() {
            // Order matters: slots and the agent pipe connection are set up first, then the MTR
            // connection decides which baseline path runs, and only then is the baseline sent and
            // pending events handled.
            try {
                DefaultSlotInitializer();

                //Registering for Agent Connection Retry
                TechPulsePipeClientRunner.GenerateConnectionForEvent();

                //if MTR , Generate Connection will create / update MTR baseline / return true if baseline is updated
                //if ( !isUpdatedMTR ) then it means UC baseline is PRIORITY
                if (MTRPipeClientRunner.GenerateMTRConnectionForEvent() == Response.Success || MTRPipeClientRunner.bIsMTRConnected) {
                    MTRPipeClientRunner.UpdateMTRBaseline();
                    LOG.Warn("This is a Microsoft Team Room supported Device. Configuration reader Timer needs to be start.");
                } else {
                    // Without an MTR connection the UC tracker is created and its baseline updated
                    // with no settings.
                    CreateBaselineTracker();
                }
                LogCaaSDeviceType();
                //BaselineCreation
                if (SliceLoader.IsBaselineEnabled()) {
                    SendBaseline();     //Sending Baseline to HPAnalytics when WMI is register
                    if (!confTimer.bBaselineTimerON)
                        confTimer.StartBaselineTimer();
                } else
                    LOG.Warn("Baseline is not enabled. Please update the Config if required.");

                // A null result from ProcessRealtimeEvents is treated as an empty list, and only a
                // non-empty list is passed to FailureHandle.
                List<Event> pendingRealtimeEvents = EventProcessor.ProcessRealtimeEvents() ?? new List<Event>();
                if (pendingRealtimeEvents.Count > 0) EventProcessor.FailureHandle(pendingRealtimeEvents);
                //Clean up old CaaSEvents folder
                CaaSProviderUtil.CleanUpOldCaaSFolder();
            } catch (Exception ex) {
                LOG.Error("Error during Start(). Error Message: " + ex.ToString());
            }

        }

        /// <summary>
        /// New Tracker create on Device Mode Switch
        /// </summary>
        public static void CreateBaselineTracker() {
            // The factory is created lazily, and a tracker is created only when none exists, typed
            // MTR when the MTR pipe is connected and UC otherwise; an existing tracker is kept as
            // is. The baseline is then updated on every call: with the subscribed MTR settings, or
            // with null in UC mode.
            LOG.Info("Create Baseline Tracker: Begin");
            try {
                if (BaselineFactory == null)
                    BaselineFactory = new SettingsTrackerFactory();

                if (SettingsTracker == null) {
                    var settingsTrackerType = BaselineType.UC;
                    if (MTRPipeClientRunner.bIsMTRConnected) {
                        settingsTrackerType = BaselineType.MTR;
                    }
                    SettingsTracker = BaselineFactory.CreateSettingsTracker(settingsTrackerType);
                }
                if (MTRPipeClientRunner.bIsMTRConnected) {
                    // The settings are read through a chain of members of the subscription
                    // response; if any link is null the exception is caught below and only logged
                    // as a warning.
                    BaselineFactory.UpdateBaseline(MTRPipeClientRunner._SubscribeResponse.response.data.currentState.settings);
                } else {
                    BaselineFactory.UpdateBaseline(null);
                }
                
            } catch (Exception ex) {
                string str = ".Create Baseline Tracker Error : " + ex.Message;
                LOG.Warn(str);
            }
            LOG.Info("Update MTR Baseline: End");
        }

        /// <summary>
        /// Sending Baseline Packet to HPAnalytics Channel
        /// </summary>
        public static void SendBaseline() {
            // GetBaseline replaces whatever tracker CreateBaselineTracker made, so SettingsTracker
            // afterwards is the factory's current baseline, and CloneBaseline must come after that
            // assignment to copy it.
            try {
                if (SettingsTracker == null)
                    CreateBaselineTracker();

                SettingsTracker = BaselineFactory.GetBaseline();
                //Don't change the order
                if (SettingsTracker != null) {
                    // Only when GeneratePayload returns false is the baseline wrapped in an Event,
                    // with the tracker serialised to JSON as payload and a fixed service key, and
                    // saved to file.
                    if (!EventPayloadCreator.GeneratePayload(SettingsTracker)) {
                        Event baselineEvent = new Event();
                        try {
                            LOG.Debug("SaveRTEntry(): Begin.");
                            baselineEvent.EventType = TechPulsePipeClientRunner.EVENT_TYPE_CaaSBASELINE;
                            baselineEvent.payloadData = JsonConvert.SerializeObject(SettingsTracker);
                            baselineEvent.service_key = "com.hp/caasIncident/v1";
                            string message = baselineEvent.ToJson();
                            if (!string.IsNullOrEmpty(message)) {
                                // ReadBool gives a nullable result; a missing setting counts as
                                // false, so the entry is saved only when CaaS.SaveEntry is
                                // explicitly true.
                                bool? saveEntryToggle = TaConfigurationFile.Instance.ReadBool("CaaS.SaveEntry");
                                if (saveEntryToggle ?? false) {
                                    LOG.Debug("In SendBaseline(), saveEntryToggle is true");
                                    EventProcessor._filehelper?.SaveEntry(message);
                                } else {
                                    LOG.Debug("In SendBaseline(), saveEntryToggle is false");
                                }
                            } else {
                                LOG.Debug("In SendBaseline(), Message is null or Empty");
                            }
                        } catch (Exception ex) {
                            LOG.Error("error saving pnp notification : " + ex.Message);
                        }
                    }
                }
                // Runs even when GetBaseline returned null; in that case CloneBaseline does
                // nothing and the previous clone stays in place.
                CloneBaseline();        // **Please DONOT REMOVE THIS** Clone Baseline is used for the decisioning on WMI Event Processing
            } catch (Exception ex) {
                string str = "Send Baseline.Error : " + ex.Message;
                LOG.Warn(str);
            }
        }

        /// <summary>
        /// Copies the current baseline peripherals into a new tracker used for WMI event decisioning
        /// </summary>
        private static void CloneBaseline() {
            // The clone is a new tracker of the same application name, and only the five
            // peripheral lists below are copied into it; any other tracker state comes from
            // CreateSettingsTracker alone.
            try
            {
                if (SettingsTracker != null) {
                    SettingsTrackerClone = BaselineFactory.CreateSettingsTracker(SettingsTracker.ApplicationName);
                    SettingsTrackerClone._DefaultSpeaker.AddRange(SettingsTracker._DefaultSpeaker);
                    SettingsTrackerClone._ContentCamera.AddRange(SettingsTracker._ContentCamera);
                    SettingsTrackerClone._ConferenceMicrophone.AddRange(SettingsTracker._ConferenceMicrophone);
                    SettingsTrackerClone._ConferenceSpeaker.AddRange(SettingsTracker._ConferenceSpeaker);
                    SettingsTrackerClone._CenterOfRoomConsole.AddRange(SettingsTracker._CenterOfRoomConsole);
                }
            }
            catch (Exception ex)
            {
                LOG.Error("error while CloneBaseline(): " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when a new watchdog was started; it returns false when one already
        /// exists, when the INI directory is absent or on an exception. The callback is registered
        /// before the directory check, and on a missing directory the watchdog is discarded so a
        /// later call tries again from scratch.
        /// </summary>
        private bool ZoomRoomsInitializer() {
            LOG.Info("Initialize ZoomRooms Initializer");
            try {
                if (_zoomRoomsWatchDog == null) {
                    _zoomRoomsWatchDog = new ZoomRoomsWatchDog();
                    _zoomRoomsWatchDog.InitWatchDog(OnINIFileChange);
                    if (!Directory.Exists(_zoomRoomsWatchDog.ZoomRoomsINIPath)) {
                        LOG.Info("Inexistent ZoomRooms " + _zoomRoomsWatchDog.ZoomRoomsINIPath + "viper.ini");
                        _zoomRoomsWatchDog = null;
                        return false;
                    }

                    LOG.Info("Initiating new ZoomRooms WatchDog");
                    // The watch loop runs as a separately started task, so this method returns
                    // without waiting for it.
                    _zoomRoomsWatchDog.RunWatchTask = new Task(() => _zoomRoomsWatchDog.TaskToWatchINIFile());
                    _zoomRoomsWatchDog.RunWatchTask.Start();
                    return true;
                }
            } catch (Exception ex) {
                string str = "ZoomRoomsInitializer.Error : " + ex.Message;
                LOG.Warn(str);
            }
            return false;
        }

        /// <summary>
        /// Drains the microphone events and then the speaker events into PeripheralInfo, clearing
        /// each list so the next change does not replay them; the slots are refreshed even when no
        /// watchdog exists.
        /// </summary>
        private void OnINIFileChange() {
            if (_zoomRoomsWatchDog != null) {
                LOG.Info("Events to viper.ini file received");
                _zoomRoomsWatchDog.ZoomRoomsINIMICEvents.ForEach(PrintMICEvents);
                _zoomRoomsWatchDog.ZoomRoomsINIMICEvents.Clear();
                _zoomRoomsWatchDog.ZoomRoomsINISPKEvents.ForEach(PrintSPKEvents);
                _zoomRoomsWatchDog.ZoomRoomsINISPKEvents.Clear();
            }
            PeripheralInfo.PeripheralsSlot();
        }

        /// <summary>
        /// Records the value as the Microphone entry of the ZoomRooms baseline after logging it.
        /// </summary>
        private void PrintMICEvents(string sVal) {
            LOG.Warn(" MIC \t: " + sVal);
            PeripheralInfo.SetPeripheralZoomRoomsBaseline(PeripheralType.Microphone, sVal);
        }

        /// <summary>
        /// Records the value as the Speaker entry of the ZoomRooms baseline after logging it.
        /// </summary>
        private void PrintSPKEvents(string sVal) {
            LOG.Warn(" SPK \t: " + sVal);
            PeripheralInfo.SetPeripheralZoomRoomsBaseline(PeripheralType.Speaker, sVal);
        }

        public void Stop()
        { 
        }

        /// <summary>
        /// Function gets called when there is a device insert event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceInsertedEvent(object sender, EventArrivedEventArgs e)
        {
            // A fresh EventProcessor is made for each event. Name and DeviceID can be null because
            // of the null-conditional reads; IsPeripheralListed with status detected maps the
            // device to a type, NotListed devices are ignored, and any exception is logged rather
            // than raised from the WMI callback.
            EventProcessor eventProcessor = new EventProcessor();
            try
            {
                ManagementBaseObject DeviceMsg = GetDeviceMsg(e.NewEvent);
                LOG.Info("Collecting peripheral information Message For inserted event: ");
                LOG.Info("Name of inserted device: " + DeviceMsg.GetPropertyValue("Name")?.ToString());
                LOG.Info("DevicePnPID of inserted device: " + DeviceMsg.GetPropertyValue("DeviceID")?.ToString());

                string sPeripheralName = DeviceMsg.GetPropertyValue("Name")?.ToString();
                string devicePnpId = DeviceMsg.GetPropertyValue("DeviceID")?.ToString();

                PeripheralType peripheralType = BaselineFactory.IsPeripheralListed(sPeripheralName, PeripheralStatus.detected, devicePnpId);
                if (PeripheralType.NotListed != peripheralType)
                {
                    LOG.Info("WMI started for Inserted of peripheral : " + sPeripheralName + " with type :" + peripheralType.ToString());
                    eventProcessor.ProcessWMIResult(DeviceMsg, PeripheralStatus.detected, peripheralType);                }
            }
            catch (System.Exception ex)
            {
                LOG.Warn("Exception getting properties while DeviceInsertedEvent: " + ex.Message);
            }
        }

        /// <summary>
        /// Function gets called when there is a device remove event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceRemovedEvent(object sender, EventArrivedEventArgs e)
        {
            // Same flow as the insert handler, but the lookup and the processing use status
            // missing.
            EventProcessor eventProcessor = new EventProcessor();
            try
            {
                ManagementBaseObject DeviceMsg = GetDeviceMsg(e.NewEvent);
                LOG.Info("Collecting peripheral information Message For Removed event: ");
                LOG.Info("Name of Removed device: " + DeviceMsg.GetPropertyValue("Name")?.ToString());
                LOG.Info("DevicePnPID of Removed device: " + DeviceMsg.GetPropertyValue("DeviceID")?.ToString());               

                string sPeripheralName = DeviceMsg.GetPropertyValue("Name")?.ToString();
                string devicePnpId = DeviceMsg.GetPropertyValue("DeviceID")?.ToString();
                PeripheralType peripheralType = BaselineFactory.IsPeripheralListed(sPeripheralName, PeripheralStatus.missing, devicePnpId);

                if (PeripheralType.NotListed != peripheralType)
                {
                    LOG.Info("WMI started for Removed of peripheral : " + sPeripheralName + " with type :" + peripheralType.ToString());
                    eventProcessor.ProcessWMIResult(DeviceMsg, PeripheralStatus.missing, peripheralType);                }
            }
            catch (Exception ex)
            {
                LOG.Warn("Exception getting properties while DeviceRemovedEvent : " + ex.Message);
            }
        }

        /// <summary>
        /// Function gets called when there is a device Modified event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceModifiedEvent(object sender, EventArrivedEventArgs e)
        {
            // Same flow as the insert handler, but every modification is looked up and processed
            // with status error.
            EventProcessor eventProcessor = new EventProcessor();
            try
            {
                ManagementBaseObject DeviceMsg = GetDeviceMsg(e.NewEvent);
                LOG.Info("Collecting peripheral information Message For modified event: ");
                LOG.Info("Name of modified device: " + DeviceMsg.GetPropertyValue("Name")?.ToString());
                LOG.Info("DevicePnPID of modified device: " + DeviceMsg.GetPropertyValue("DeviceID")?.ToString());
                string sPeripheralName = DeviceMsg.GetPropertyValue("Name")?.ToString();
                string devicePnpId = DeviceMsg.GetPropertyValue("DeviceID")?.ToString();
                PeripheralType peripheralType = BaselineFactory.IsPeripheralListed(sPeripheralName, PeripheralStatus.error, devicePnpId);

                if (PeripheralType.NotListed != peripheralType)
                {
                    LOG.Info("WMI started for Modify of peripheral : " + sPeripheralName + " with type :" + peripheralType.ToString());
                    eventProcessor.ProcessWMIResult(DeviceMsg, PeripheralStatus.error, peripheralType);                }
            }
            catch (Exception ex)
            {
                LOG.Warn("Exception getting properties DeviceModifiedEvent: " + ex.Message);
            }
        }

        /// <summary>
        /// Extract records from WMI evenr
        /// </summary>
        /// <param name="wmiEvent"></param>
        /// <returns></returns>
        private ManagementBaseObject GetDeviceMsg(ManagementBaseObject wmiEvent)
        {
            // For the intrinsic instance events used here, TargetInstance holds the
            // Win32_PnPEntity object that was created, deleted or modified; that object, not the
            // event, is returned.
            ManagementBaseObject targetinstance = (ManagementBaseObject)wmiEvent["TargetInstance"];
            PropertyData ClassGUID = targetinstance.Properties["ClassGuid"];
            return targetinstance;
        }

        /// <summary>
        /// Writes the current tracker's ApplicationType to the debug log.
        /// </summary>
        public static void LogCaaSDeviceType()
        {
            LOG.Debug("CaaS Device Type is " + SettingsTracker.ApplicationType);
        }

    }

}
