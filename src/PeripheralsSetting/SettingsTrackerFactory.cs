/*
 * Builds one settings tracker for the MTR, ZR or UC baseline type and keeps it in a single field
 * that every other method here reads, so CreateSettingsTracker has to run before any of them.
 * UpdateBaseline fills that tracker's peripheral lists. With MTR settings it uses the configured
 * devices; without them it passes empty device lists plus the center-of-room console names.
 * IsPeripheralListed refreshes the baseline when a device is detected, then searches the tracker's
 * lists in a fixed order and reports the first list that holds the device. The getters pass
 * straight through to the tracker, and GetBaseline also stamps its baseline time before returning
 * it.
 */
namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
    using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
    using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
    using global::HPCaaSClientLib.Code.Models.MTR;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <summary>
    /// SettingsTrackerFactory for create MTR,ZR and UC Settings tracker 
    /// </summary>
    public class SettingsTrackerFactory
    {

        /// <summary>
        /// Settings tracker access object
        /// </summary>
        private SettingTracker _settingsTracker;

        /// <summary>
        /// Logger Related
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger(typeof(SettingsTrackerFactory));
        /// <summary>
        /// Creates the settings tracker.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public virtual SettingTracker CreateSettingsTracker(BaselineType type)
        {
            // The new tracker replaces the shared field that UpdateBaseline, GetBaseline, the
            // getters and IsPeripheralListed all act on, so each call here switches the factory to
            // a newly constructed tracker.
            LOG.Debug("Create Settings Tracker: Begin");
            try
            {
                // A type outside these three cases leaves the field unchanged, so the previous
                // tracker, or null if none was made, is returned.
                switch (type)
                {
                    case BaselineType.MTR:
                        _settingsTracker = new MTRSettings();
                        break;
                    case BaselineType.ZR:
                        _settingsTracker = new ZRSettings();
                        break;
                    case BaselineType.UC:
                        _settingsTracker = new UCSettings();
                        break;
                }
            }
            catch (Exception e)
            {
                // A constructor that throws is only logged as a warning, and the method then
                // returns whatever the field held before.
                string Log = "Create Baseline Tracker .Error : " + e.Message;
                LOG.Warn(Log);
            }
            LOG.Debug("Create Settings Tracker: End");
            return _settingsTracker;
        }



        /// <summary>
        /// Updates the baseline.
        /// </summary>
        /// <param name="_Response">The _ response.</param>
        /// <returns></returns>
        public bool UpdateBaseline(MTRSettingsTab _Response)
        {
            // A null response selects the UC path, which returns true early. Any exception on
            // either path is logged and turns into false.
            try
            {

                // This one empty list is passed for all four device types on the UC path, and only
                // then is it replaced by the console names.
                List<string> Peripherals = new List<string>();
                if (_Response == null)
                {
                    LOG.Debug("Update UC Baseline -Begin");
                    // Only the UC path stamps the baseline time here; on the MTR path that is left
                    // to the caller, as IsPeripheralListed does right after its refresh.
                    _settingsTracker.SetBaselineDateTime();
                    LOG.Warn("MTR Connection is failed means it's UC application.");


                    _settingsTracker.SetPeripherals(PeripheralType.Microphone, Peripherals);
                    _settingsTracker.SetPeripherals(PeripheralType.ConfSpeaker, Peripherals);
                    _settingsTracker.SetPeripherals(PeripheralType.Speaker, Peripherals);
                    _settingsTracker.SetPeripherals(PeripheralType.Camera, Peripherals);
                    // Console names come from the monitor list on both paths, so the
                    // center-of-room console is filled the same way whether or not MTR settings
                    // exist.
                    Peripherals = GetCenterOfRoomConsoleNames();
                    _settingsTracker.SetPeripherals(PeripheralType.CenterOfRoomConsole, Peripherals);
                    return true;
                }

                // The console list is set first, then each device type gets a list of at most one
                // entry taken from the matching settings field.
                LOG.Debug("Update MTR Baseline -Begin");

                Peripherals = new List<string>();
                Peripherals = GetCenterOfRoomConsoleNames();
                _settingsTracker.SetPeripherals(PeripheralType.CenterOfRoomConsole, Peripherals);

                Peripherals = new List<string>();
                // A null or empty setting yields an empty list rather than a skipped call, so
                // SetPeripherals still runs for that type; for example, an empty capture device
                // sends an empty microphone list.
                if (_Response.audioCaptureCommunicationsDevice != null && _Response.audioCaptureCommunicationsDevice != "")
                {
                    Peripherals.Add(_Response.audioCaptureCommunicationsDevice);
                }
                _settingsTracker.SetPeripherals(PeripheralType.Microphone, Peripherals);

                Peripherals = new List<string>();
                if (_Response.audioRenderCommunicationsDevice != null && _Response.audioRenderCommunicationsDevice != "")
                {
                    Peripherals.Add(_Response.audioRenderCommunicationsDevice);
                }
                _settingsTracker.SetPeripherals(PeripheralType.ConfSpeaker, Peripherals);

                Peripherals = new List<string>();
                if (_Response.audioRenderDefaultDevice != null && _Response.audioRenderDefaultDevice != "")
                {
                    Peripherals.Add(_Response.audioRenderDefaultDevice);
                }
                _settingsTracker.SetPeripherals(PeripheralType.Speaker, Peripherals);


                Peripherals = new List<string>();
                if (_Response.contentCameraId != null && _Response.contentCameraId != "")
                {
                    Peripherals.Add(_Response.contentCameraId);
                }
                else
                {
                    // A missing camera is logged at error level, but the empty list is still
                    // passed on below, so the camera type is updated like the others.
                    LOG.Error("Camera is not selected in the settings. Getting null values for camera.");
                }
                _settingsTracker.SetPeripherals(PeripheralType.Camera, Peripherals);

            }
            catch (Exception e)
            {
                LOG.Error("Exception while Factory UpdateBaseline : " + e.Message);
                return false;
            }
            LOG.Debug("Update Baseline : End");
            return true;
        }


        /// <summary>
        /// Gets the connected microphones.
        /// </summary>
        /// <returns></returns>
        public List<string> GetConnectedMicrophones()
        {
            var microPhoneList = new List<string>();
            // The list is handed to the query while it is still empty, with the UC baseline name
            // as the application argument. The device names of whatever entries the query returns
            // are then appended to that same list.
            microPhoneList.AddRange(WMIQueryProcess.GetPeripheralData(microPhoneList, PeripheralType.Microphone, BaselineType.UC.ToString()).ConvertAll(data => data.DeviceName));
            return microPhoneList;
        }
        /// <summary>
        /// Gets the center of room console names.
        /// </summary>
        /// <returns></returns>
        public List<string> GetCenterOfRoomConsoleNames()
        {
            List<string> ConsoleNamesCenterOfRoom = new List<string>();
            try
            {
                // If the monitor lookup throws, the warning below is logged and the list is
                // returned as it stands, so callers always get a non-null list.
                ConsoleNamesCenterOfRoom.AddRange(SliceLoader._SupportedMonitorNames());
            }
            catch (Exception e)
            {
                string Log = "Get Center existing list of room of Console.Error : " + e.Message;
                LOG.Warn(Log);
            }
            return ConsoleNamesCenterOfRoom;
        }
        /// <summary>
        /// Get Baseline Tracker Information
        /// </summary>
        /// <returns></returns>
        public virtual SettingTracker GetBaseline()
        {
            try
            {
                // The handed-out tracker carries the time of this call. If no tracker was created,
                // the error is only logged and null is returned.
                _settingsTracker.SetBaselineDateTime();
            }
            catch (Exception e)
            {
                string Log = "Get Baseline. Error : " + e.Message;
                LOG.Warn(Log);
            }

            return _settingsTracker;
        }

        /// <summary>
        /// Gets the conference microphone.
        /// </summary>
        /// <returns></returns>
        public virtual List<PeripheralPNPData> GetConferenceMicrophone()
        {
            // This getter and the four below call the tracker made by CreateSettingsTracker; for a
            // UCSettings tracker, a list that was never set comes back as null.
            return _settingsTracker.GetConferenceMicrophone();
        }

        /// <summary>
        /// Gets the conference speaker.
        /// </summary>
        /// <returns></returns>
        public virtual List<PeripheralPNPData> GetConferenceSpeaker()
        {
            return _settingsTracker.GetConferenceSpeaker();
        }

        /// <summary>
        /// Gets the default speaker.
        /// </summary>
        /// <returns></returns>
        public virtual List<PeripheralPNPData> GetDefaultSpeaker()
        {
            return _settingsTracker.GetDefaultSpeaker();
        }
        /// <summary>
        /// Gets the content camera.
        /// </summary>
        /// <returns></returns>
        public virtual List<PeripheralPNPData> GetContentCamera()
        {
            return _settingsTracker.GetContentCamera();
        }
        /// <summary>
        /// Gets the center of room console.
        /// </summary>
        /// <returns></returns>
        public virtual List<PeripheralPNPData> GetCenterOfRoomConsole()
        {
            return _settingsTracker.GetCenterOfRoomConsole();
        }


        /// <summary>
        /// Check the peripheral is availbale in the current baseline.
        /// </summary>
        /// <param name="PeripheralName">The peripheral name.</param>
        /// <param name="status">The detection status.</param>
        /// <param name="devicePNPId">The device PnP id.</param>
        /// <returns></returns>
        public PeripheralType IsPeripheralListed(string PeripheralName,PeripheralStatus status,string devicePNPId)
        {
            // The device is looked up in this order: microphone, conference speaker, default
            // speaker, content camera, center-of-room console. The first list that holds it wins,
            // and NotListed is returned when nothing matches or anything throws.
            LOG.Debug("IsPeripheralLIsted -Begin");

            try
            {
                // Only a detected device triggers a baseline refresh; other statuses are checked
                // against the lists as they already stand.
                if (status == PeripheralStatus.detected)
                {
                    // When MTR is connected but no subscribe response has arrived, no refresh
                    // happens at all. When MTR is not connected, the UC path of UpdateBaseline
                    // runs with empty device lists.
                    if (PipeClientRunner.MTRPipeClientRunner.bIsMTRConnected)
                    {
                        if (PipeClientRunner.MTRPipeClientRunner._SubscribeResponse != null)
                        {
                            // The settings are reached through several nested members; a null
                            // anywhere in that chain throws, the exception is caught below and the
                            // method returns NotListed.
                            UpdateBaseline(PipeClientRunner.MTRPipeClientRunner._SubscribeResponse.response.data.currentState.settings);
                        }
                    }
                    else
                    {
                        //Always UC as default
                        UpdateBaseline(null);
                    }
                }
                
                // The time is stamped on every call, whether or not a refresh ran.
                _settingsTracker.SetBaselineDateTime();

                LOG.Debug("IsPeripheralLIsted -List = " + Newtonsoft.Json.JsonConvert.SerializeObject(_settingsTracker));

                List<PeripheralPNPData> list = new List<PeripheralPNPData>();
                if (_settingsTracker != null)
                {
                    list = _settingsTracker.GetConferenceMicrophone();
                    
                    foreach (PeripheralPNPData data in list)
                    {
                        // Either argument can match: the name against DeviceName, or the PnP id
                        // against DevicePnPID. Because string equality treats two nulls as equal,
                        // a null devicePNPId matches an entry whose DevicePnPID is also null.
                        if (data.DeviceName == PeripheralName || data.DevicePnPID == devicePNPId)
                        {
                            LOG.Info("IsPeripheralLIsted -Microphone" + data.DeviceName);
                            return PeripheralType.Microphone;
                        }
                    }
                    
                    list = _settingsTracker.GetConferenceSpeaker();
                    foreach (PeripheralPNPData data in list)
                    {
                        if (data.DeviceName == PeripheralName || data.DevicePnPID == devicePNPId)
                        {
                            LOG.Info("IsPeripheralLIsted -Conference Speaker" + data.DeviceName);
                            // Because the lists are checked in order, a device present in both
                            // speaker lists is reported as ConfSpeaker and never as Speaker.
                            return PeripheralType.ConfSpeaker;
                        }
                    }

                    list = _settingsTracker.GetDefaultSpeaker();
                    foreach (PeripheralPNPData data in list)
                    {
                        if (data.DeviceName == PeripheralName || data.DevicePnPID == devicePNPId)
                        {
                            LOG.Info("IsPeripheralLIsted - Default Speaker" + data.DeviceName);
                            return PeripheralType.Speaker;
                        }
                    }

                    list = _settingsTracker.GetContentCamera();
                    foreach (PeripheralPNPData data in list)
                    {
                        // Cameras and consoles compare DevicePnPID against both arguments, so the
                        // name argument only matches here when it holds a PnP id.
                        if (data.DevicePnPID == PeripheralName || data.DevicePnPID == devicePNPId)
                        {
                            LOG.Info("IsPeripheralLIsted - Content Camera" + data.DeviceName);
                            return PeripheralType.Camera;
                        }
                    }

                    list = _settingsTracker.GetCenterOfRoomConsole();
                    foreach (PeripheralPNPData data in list)
                    {
                        if (data.DevicePnPID == PeripheralName || data.DevicePnPID == devicePNPId)
                        {
                            LOG.Info("IsPeripheralLIsted - Center of Room Console" + data.DeviceName);
                            return PeripheralType.CenterOfRoomConsole;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A null list from the tracker makes its foreach throw and lands here, so the
                // caller sees NotListed rather than an exception.
                LOG.Warn("IsPeripheralLIsted : " + ex.Message);
            }
            
            return PeripheralType.NotListed;
        }

    }
}
