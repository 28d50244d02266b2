/*
 * Keeps per-type lists of PeripheralPNPData for an "MTR" setup (microphones, conference speakers,
 * default speakers, cameras and the center-of-room console), refreshes them from
 * WMIQueryProcess.GetPeripheralData, and reconciles them against the device names the caller
 * expects. SetPeripherals merges a fresh scan into the stored list for one type, keeps expected
 * devices that vanished as entries flagged missing, and drops anything else that vanished. The
 * Set* helpers query only the names not yet stored, and the getters return the stored lists
 * themselves. The remaining classes describe the same devices for JSON: ConferenceMicrophone is a
 * flat record with value equality, the other device classes wrap a PeripheralPNPData, and
 * PeripheralsSettings groups one of each under its own JSON names.
 */
namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting
{
    #region Namespace Reference
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.Runtime.CompilerServices;
    using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
    using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
    using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
    using Newtonsoft.Json;
    #endregion

    /// <summary>
    /// The per-type lists this class reads and writes (_ConferenceMicrophone, _ConferenceSpeaker,
    /// _DefaultSpeaker, _ContentCamera, _CenterOfRoomConsole) come from SettingTracker; every
    /// method here works on those shared instances.
    /// </summary>
    public class MTRSettings: SettingTracker
    {
        /// <summary>
        /// One logger shared by every instance; SetPeripherals and the getters write debug traces
        /// to it, and failures are logged instead of thrown.
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger(typeof(MTRSettings));
        public string ClassVersion
        {
            get
            {
                // Fixed value, the same for every instance and unaffected by any stored data.
                return "1.0";
            }
        }

        [JsonProperty("ApplicationName")]
        public override BaselineType ApplicationName { get; set; }


        /// <summary>
        /// Defaults to "MTR", the same literal every WMIQueryProcess.GetPeripheralData call in this
        /// class passes as its application type.
        /// </summary>
        [JsonProperty("ApplicationType")]
        public override string ApplicationType { get; set; } = "MTR";


        /// <summary>
        /// Reconciles the stored list for one peripheral type with a fresh scan of the expected
        /// names in peripheral. Each switch case runs the same three passes over its own list:
        /// merge, detect vanished entries, then keep or drop those. For example, with stored
        /// [A(pnp1), B(pnp2)], scan [A'(pnp1), C(pnp3)] and peripheral ["A","B"], the merge gives
        /// [A', B, C], B is found to have vanished, and because "B" is expected it stays with
        /// Detected set to missing. Without "B" in peripheral it would be removed. Types without a
        /// case leave all lists unchanged.
        /// </summary>
        public override void SetPeripherals(PeripheralType type, List<string> peripheral)
        {
            LOG.Debug("SetPeripherals: Begin");
            try
            {
                List<PeripheralPNPData> _Peripherals = this.GetPeripherals(type);

                // The list reconciled below is the one WMIQueryProcess returns for the expected
                // names, this type and the "MTR" application type.
                _Peripherals = WMIQueryProcess.GetPeripheralData(peripheral, type, "MTR");

                LOG.Debug("Peripheral List Count= " + _Peripherals.Count + " and peripheral.Count= " + peripheral.Count + " for " + type);
                PeripheralPNPData missingPeripheral = new PeripheralPNPData();


                // When the scan finds nothing but names were expected, a single placeholder is
                // built from the first expected name only. For ["Cam1","Cam2"] with an empty scan,
                // one entry "Cam1" marked missing is added. The center-of-room console is
                // excluded, so an empty console scan adds nothing here and its stored entries go
                // through the vanished-entry pass alone.
                if (_Peripherals.Count == 0 && peripheral.Count != 0 && type != PeripheralType.CenterOfRoomConsole)
                {
                    LOG.Debug("Peripherals Count: " + _Peripherals.Count + " for " + type);
                    missingPeripheral.DeviceName = peripheral[0];
                    missingPeripheral.PeripheralType = (int)type;
                    missingPeripheral.Detected = PeripheralStatus.missing.ToString();
                    _Peripherals.Add(missingPeripheral);
                }

                if (_Peripherals != null)
                {
                    // Shared scratch index for the IndexOf lookups in the active case.
                    int _index = 0;
                    List<PeripheralPNPData> _nonExisting = new List<PeripheralPNPData>();

                    switch (type)
                    {
                        // Merge pass: a scanned item replaces the first stored entry whose
                        // DevicePnPID or DeviceName equals its own. If nothing matches, the item
                        // is appended. Because string == treats two nulls as equal, entries with
                        // null PnP IDs all match one another.
                        case PeripheralType.Microphone:
                            _nonExisting = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData item in _Peripherals)
                            {
                                bool isExist = false;
                                foreach (PeripheralPNPData item2 in _ConferenceMicrophone)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        _index = _ConferenceMicrophone.IndexOf(item2);
                                        _ConferenceMicrophone[_index] = item;
                                        isExist = true;
                                        break;
                                    }
                                }

                                if (!isExist)
                                {
                                    _ConferenceMicrophone.Add(item);
                                }
                            }

                            // Vanished pass: collects stored entries that match no scanned item by
                            // the same PnP ID or name rule. They go into a separate list so the
                            // removals below do not change the list being enumerated.
                            foreach (PeripheralPNPData item in _ConferenceMicrophone)
                            {
                                bool isRemoved = true;
                                foreach (PeripheralPNPData item2 in _Peripherals)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        isRemoved = false;
                                        break;
                                    }
                                }

                                if (isRemoved)
                                {
                                    _nonExisting.Add(item);
                                }
                            }

                            // An expected vanished entry is flagged missing in place and kept. Any
                            // other vanished entry is removed, so the stored list ends up holding
                            // only scanned devices plus expected devices that are absent.
                            foreach (PeripheralPNPData item in _nonExisting)
                            {
                                bool isRemoved = false;
                                foreach (string peripheralName in peripheral)
                                {
                                    if (peripheralName == item.DeviceName)
                                    {
                                        item.Detected = PeripheralStatus.missing.ToString();
                                        _index = _ConferenceMicrophone.IndexOf(item);
                                        // The entry is only kept when IndexOf still finds it.
                                        // Otherwise isRemoved stays false and Remove runs.
                                        if (_index > -1)
                                        {
                                            _ConferenceMicrophone[_index] = item;
                                            isRemoved = true;
                                        }
                                    }
                                }

                                if (!isRemoved)
                                {
                                    _ConferenceMicrophone.Remove(item);
                                }
                            }

                            break;

                        // Same three passes as the microphone case, applied to the conference
                        // speaker list.
                        case PeripheralType.ConfSpeaker:
                            _nonExisting = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData item in _Peripherals)
                            {
                                bool isExist = false;
                                foreach (PeripheralPNPData item2 in _ConferenceSpeaker)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        _index = _ConferenceSpeaker.IndexOf(item2);
                                        _ConferenceSpeaker[_index] = item;
                                        isExist = true;
                                        break;
                                    }
                                }

                                if (!isExist)
                                {
                                    _ConferenceSpeaker.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _ConferenceSpeaker)
                            {
                                bool isRemoved = true;
                                foreach (PeripheralPNPData item2 in _Peripherals)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        isRemoved = false;
                                        break;
                                    }
                                }

                                if (isRemoved)
                                {
                                    _nonExisting.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _nonExisting)
                            {
                                bool isRemoved = false;
                                foreach (string peripheralName in peripheral)
                                {
                                    if (peripheralName == item.DeviceName)
                                    {
                                        item.Detected = PeripheralStatus.missing.ToString();
                                        _index = _ConferenceSpeaker.IndexOf(item);
                                        if (_index > -1)
                                        {
                                            _ConferenceSpeaker[_index] = item;
                                            isRemoved = true;
                                        }
                                    }
                                }

                                if (!isRemoved)
                                {
                                    _ConferenceSpeaker.Remove(item);
                                }
                            }

                            break;

                        // Same three passes, applied to the default speaker list.
                        case PeripheralType.Speaker:
                            _nonExisting = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData item in _Peripherals)
                            {
                                bool isExist = false;
                                foreach (PeripheralPNPData item2 in _DefaultSpeaker)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        _index = _DefaultSpeaker.IndexOf(item2);
                                        _DefaultSpeaker[_index] = item;
                                        isExist = true;
                                        break;
                                    }
                                }

                                if (!isExist)
                                {
                                    _DefaultSpeaker.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _DefaultSpeaker)
                            {
                                bool isRemoved = true;
                                foreach (PeripheralPNPData item2 in _Peripherals)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        isRemoved = false;
                                        break;
                                    }
                                }

                                if (isRemoved)
                                {
                                    _nonExisting.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _nonExisting)
                            {
                                bool isRemoved = false;
                                foreach (string peripheralName in peripheral)
                                {
                                    if (peripheralName == item.DeviceName)
                                    {
                                        item.Detected = PeripheralStatus.missing.ToString();
                                        _index = _DefaultSpeaker.IndexOf(item);
                                        if (_index > -1)
                                        {
                                            _DefaultSpeaker[_index] = item;
                                            isRemoved = true;
                                        }
                                    }
                                }

                                if (!isRemoved)
                                {
                                    _DefaultSpeaker.Remove(item);
                                }
                            }

                            break;

                        // Same three passes, applied to the content camera list.
                        case PeripheralType.Camera:
                            _nonExisting = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData item in _Peripherals)
                            {
                                bool isExist = false;
                                foreach (PeripheralPNPData item2 in _ContentCamera)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        _index = _ContentCamera.IndexOf(item2);
                                        _ContentCamera[_index] = item;
                                        isExist = true;
                                        break;
                                    }
                                }

                                if (!isExist)
                                {
                                    _ContentCamera.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _ContentCamera)
                            {
                                bool isRemoved = true;
                                foreach (PeripheralPNPData item2 in _Peripherals)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        isRemoved = false;
                                        break;
                                    }
                                }

                                if (isRemoved)
                                {
                                    _nonExisting.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _nonExisting)
                            {
                                bool isRemoved = false;
                                foreach (string peripheralName in peripheral)
                                {
                                    if (peripheralName == item.DeviceName)
                                    {
                                        item.Detected = PeripheralStatus.missing.ToString();
                                        _index = _ContentCamera.IndexOf(item);
                                        if (_index > -1)
                                        {
                                            _ContentCamera[_index] = item;
                                            isRemoved = true;
                                        }
                                    }
                                }

                                if (!isRemoved)
                                {
                                    _ContentCamera.Remove(item);
                                }
                            }

                            break;

                        // Same three passes, applied to the console list. This is the only type
                        // that never receives the empty-scan placeholder above.
                        case PeripheralType.CenterOfRoomConsole:
                            _nonExisting = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData item in _Peripherals)
                            {
                                bool isExist = false;
                                foreach (PeripheralPNPData item2 in _CenterOfRoomConsole)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        _index = _CenterOfRoomConsole.IndexOf(item2);
                                        _CenterOfRoomConsole[_index] = item;
                                        isExist = true;
                                        break;
                                    }
                                }

                                if (!isExist)
                                {
                                    _CenterOfRoomConsole.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _CenterOfRoomConsole)
                            {
                                bool isRemoved = true;
                                foreach (PeripheralPNPData item2 in _Peripherals)
                                {
                                    if (item2.DevicePnPID == item.DevicePnPID || item2.DeviceName == item.DeviceName)
                                    {
                                        isRemoved = false;
                                        break;
                                    }
                                }

                                if (isRemoved)
                                {
                                    _nonExisting.Add(item);
                                }
                            }

                            foreach (PeripheralPNPData item in _nonExisting)
                            {
                                bool isRemoved = false;
                                foreach (string peripheralName in peripheral)
                                {
                                    if (peripheralName == item.DeviceName)
                                    {
                                        item.Detected = PeripheralStatus.missing.ToString();
                                        _index = _CenterOfRoomConsole.IndexOf(item);
                                        if (_index > -1)
                                        {
                                            _CenterOfRoomConsole[_index] = item;
                                            isRemoved = true;
                                        }
                                    }
                                }

                                if (!isRemoved)
                                {
                                    _CenterOfRoomConsole.Remove(item);
                                }
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the WMI query or a null stored list, is logged
                // and swallowed. Passes that already ran keep their changes, so the list can be
                // left partly reconciled.
                LOG.Error("Exception while Set Peripherals: " + ex.Message);
            }

            LOG.Debug("SetPeripherals: End");
        }

        /// <summary>
        /// Appends WMI data for the expected names that are not yet stored, matching by DeviceName.
        /// For example, with stored [Mic1] and peripheral ["Mic1","Mic2"], only "Mic2" is queried
        /// and its results are added. The stored list must be non-null, because the getter returns
        /// null otherwise and the foreach would throw.
        /// </summary>
        internal void SetConferenceMicrophone(List<string> peripheral)
        {
            List<PeripheralPNPData> _Peripherals = this.GetConferenceMicrophone();
            List<string> tempMissingPeripherals = new List<string>();

            foreach (var DetectedPeripheral in peripheral)
            {
                bool _Found = false;
                foreach (PeripheralPNPData SettingsPeripheral in _Peripherals)
                {
                    // The loop does not stop at the first match; a later match only sets the flag
                    // again, so the result is the same.
                    if (SettingsPeripheral.DeviceName == DetectedPeripheral)
                    {
                        _Found = true;
                    }
                }

                if (!_Found)
                {
                    tempMissingPeripherals.Add(DetectedPeripheral);
                }
            }

            // Only the names not already stored are sent to the query. An empty list is passed
            // through as is when every name is already stored.
            _Peripherals = WMIQueryProcess.GetPeripheralData(tempMissingPeripherals, PeripheralType.Microphone, "MTR");
            _ConferenceMicrophone.AddRange(_Peripherals);
        }

        /// <summary>
        /// Works out the unstored names like SetConferenceMicrophone, but assigns the query result
        /// instead of appending it. Afterwards the stored list holds only what came back for names
        /// that were not already present. With stored [S1] and peripheral ["S1","S2"], the list
        /// becomes the data found for "S2" alone.
        /// </summary>
        internal void SetConferenceSpeaker(List<string> peripheral)
        {
            List<PeripheralPNPData> _Peripherals = this.GetConferenceSpeaker();
            List<string> tempMissingPeripherals = new List<string>();

            foreach (var DetectedPeripheral in peripheral)
            {
                bool _Found = false;
                foreach (PeripheralPNPData SettingsPeripheral in _Peripherals)
                {
                    if (SettingsPeripheral.DeviceName == DetectedPeripheral)
                    {
                        _Found = true;
                    }
                }

                if (!_Found)
                {
                    tempMissingPeripherals.Add(DetectedPeripheral);
                }
            }

            _ConferenceSpeaker = WMIQueryProcess.GetPeripheralData(tempMissingPeripherals, PeripheralType.ConfSpeaker, "MTR");
        }

        /// <summary>
        /// Returns true only when HWID exactly equals, by case-sensitive ordinal string comparison,
        /// one of the IDs that PeripheralInfo._supportedIDs returns for the
        /// "CaaS.CenterOfRoomDisplay.HardwareID" key. A null HWID matches only if the list contains
        /// null.
        /// </summary>
        public static bool IsMonitorhasSupportedHWID(string HWID)
        {
            try
            {
                // Any failure while loading or scanning the IDs is logged as a warning, and the
                // method falls through to false.
                List<string> supportedIDs = PeripheralInfo._supportedIDs("CaaS.CenterOfRoomDisplay.HardwareID").ToList();
                foreach (string id in supportedIDs)
                {
                    if (HWID == id)
                        return true;
                }
            }
            catch (Exception ex)
            {
                string str = "IsMonitorSupported(Hardware IDs) : Error : " + ex.Message;
                LOG.Warn(str);
            }


            return false;
        }

        /// <summary>
        /// Like SetConferenceSpeaker, this matches by DeviceName and then replaces the console list
        /// with the result for the unstored names only.
        /// </summary>
        internal void SetCenterOfRoomConsole(List<string> peripheral)
        {
            List<PeripheralPNPData> _Peripherals = this.GetCenterOfRoomConsole();
            List<string> tempMissingPeripherals = new List<string>();

            foreach (var DetectedPeripheral in peripheral)
            {
                bool _Found = false;
                foreach (PeripheralPNPData SettingsPeripheral in _Peripherals)
                {
                    if (SettingsPeripheral.DeviceName == DetectedPeripheral)
                    {
                        _Found = true;
                    }
                }

                if (!_Found)
                {
                    tempMissingPeripherals.Add(DetectedPeripheral);
                }
            }

            _CenterOfRoomConsole = WMIQueryProcess.GetPeripheralData(tempMissingPeripherals, PeripheralType.CenterOfRoomConsole, "MTR");
        }

        /// <summary>
        /// The only Set helper that matches stored entries by DevicePnPID rather than DeviceName,
        /// so the strings in peripheral are compared as PnP IDs here. They are still passed to the
        /// query unchanged, and the camera list is replaced by the result.
        /// </summary>
        internal void SetContentCamera(List<string> peripheral)
        {
            List<PeripheralPNPData> _Peripherals = this.GetContentCamera();
            List<string> tempMissingPeripherals = new List<string>();

            foreach (var DetectedPeripheral in peripheral)
            {
                bool _Found = false;
                foreach (PeripheralPNPData SettingsPeripheral in _Peripherals)
                {
                    if (SettingsPeripheral.DevicePnPID == DetectedPeripheral)
                    {
                        _Found = true;
                    }
                }

                if (!_Found)
                {
                    tempMissingPeripherals.Add(DetectedPeripheral);
                }
            }

            _ContentCamera = WMIQueryProcess.GetPeripheralData(tempMissingPeripherals, PeripheralType.Camera, "MTR");
        }

        /// <summary>
        /// Matches by DeviceName and replaces the default speaker list with the query result for
        /// the unstored names only.
        /// </summary>
        internal void SetDefaultSpeaker(List<string> peripheral)
        {
            List<PeripheralPNPData> _Peripherals = this.GetDefaultSpeaker();
            List<string> tempMissingPeripherals = new List<string>();

            foreach (var DetectedPeripheral in peripheral)
            {
                bool _Found = false;
                foreach (PeripheralPNPData SettingsPeripheral in _Peripherals)
                {
                    if (SettingsPeripheral.DeviceName == DetectedPeripheral)
                    {
                        _Found = true;
                    }
                }

                if (!_Found)
                {
                    tempMissingPeripherals.Add(DetectedPeripheral);
                }
            }

            _DefaultSpeaker = WMIQueryProcess.GetPeripheralData(tempMissingPeripherals, PeripheralType.Speaker, "MTR");
        }

        #region GettersSetters
        /// <summary>
        /// Returns the stored list instance itself, not a copy. The Set helpers read it to decide
        /// which names are already present, and callers that modify it change the tracked state.
        /// Returns null when the list has not been assigned.
        /// </summary>
        public override List<PeripheralPNPData> GetConferenceMicrophone()
        {
            if (_ConferenceMicrophone != null)
            {
                LOG.Debug("_ConferenceMicrophone is not null. Count = " + _ConferenceMicrophone.Count);
                return (_ConferenceMicrophone);
            }
            else
            {
                LOG.Debug("_ConferenceMicrophone is null.");
                return null;
            }
        }

        /// <summary>
        /// Returns the live conference speaker list, or null when it has not been assigned, logging
        /// its count either way.
        /// </summary>
        public override List<PeripheralPNPData> GetConferenceSpeaker()
        {
            if (_ConferenceSpeaker != null)
            {
                LOG.Debug("_ConferenceSpeaker is not null. Count = " + _ConferenceSpeaker.Count);
                return (_ConferenceSpeaker);
            }
            else
            {
                LOG.Debug("_ConferenceSpeaker is null.");
                return null;
            }
        }

        /// <summary>
        /// Returns the live default speaker list, or null when it has not been assigned.
        /// </summary>
        public override List<PeripheralPNPData> GetDefaultSpeaker()
        {
            if (_DefaultSpeaker != null)
            {
                LOG.Debug("_DefaultSpeaker is not null. Count = " + _DefaultSpeaker.Count);
                return (_DefaultSpeaker);
            }
            else
            {
                LOG.Debug("_DefaultSpeaker is null.");
                return null;
            }
        }

        /// <summary>
        /// Returns the live content camera list, or null when it has not been assigned.
        /// </summary>
        public override List<PeripheralPNPData> GetContentCamera()
        {
            if (_ContentCamera != null)
            {
                LOG.Debug("_ContentCamera is not null. Count = " + _ContentCamera.Count);
                return (_ContentCamera);
            }
            else
            {
                LOG.Debug("_ContentCamera is null.");
                return null;
            }
        }

        /// <summary>
        /// Returns the live console list, or null when it has not been assigned.
        /// </summary>
        public override List<PeripheralPNPData> GetCenterOfRoomConsole()
        {
            if (_CenterOfRoomConsole != null)
            {
                LOG.Debug("_CenterOfRoomConsole is not null. Count = " + _CenterOfRoomConsole.Count);
                return (_CenterOfRoomConsole);
            }
            else
            {
                LOG.Debug("_CenterOfRoomConsole is null.");
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Flat JSON record of one microphone. It carries its own "MTR" application type and the
    /// Microphone peripheral type code as defaults, so a new instance serializes them without being
    /// set.
    /// </summary>
    public class ConferenceMicrophone
    {
        /// <summary>
        /// Read-only alias of DevicePnPID, kept out of the JSON so the PnP ID is serialized once.
        /// </summary>
        [JsonIgnore]
        public string ID
        {
            get { return DevicePnPID; }
        }

        [JsonProperty("ApplicationType")]
        public string ApplicationType { get; set; } = "MTR";

        [JsonProperty("PeripheralType")]
        public int PeripheralType { get; set; } = (int)Properties.PeripheralType.Microphone;

        /// <summary>
        /// Not serialized, but still compared by Equals and used as the sort key in CompareTo.
        /// </summary>
        [JsonIgnore]
        public string DateTime { get; set; }

        [JsonProperty("DevicePnPID")]
        public string DevicePnPID { get; set; }

        [JsonProperty("DeviceName")]
        public string DeviceName { get; set; }

        [JsonProperty("Detected")]
        public string Detected { get; set; }

        [JsonProperty("PnPDeviceClass")]
        public string PnPDeviceClass { get; set; }

        [JsonProperty("Manufacturer")]
        public string Manufacturer { get; set; }

        [JsonProperty("HardwareID")]
        public string HardwareID { get; set; }

        [JsonProperty("DeviceService")]
        public string DeviceService { get; set; }

        [JsonProperty("DeviceConfigurationError")]
        public int DeviceConfigurationError { get; set; }

        [JsonProperty("DeviceStatus")]
        public string DeviceStatus { get; set; }

        [JsonProperty("ParentPnPID")]
        public string ParentPnPID { get; set; }

        [JsonProperty("ClassGuid")]
        public string ClassGuid { get; set; }

        /// <summary>
        /// Semicolon-separated summary of the status and identity fields. Null fields appear as
        /// empty text, and the error code always appears as a number.
        /// </summary>
        public override string ToString()
        {
            return Detected + "; " + DeviceName + "; " + DevicePnPID + "; " + DeviceService + "; " + DeviceConfigurationError + "; " + DeviceStatus;
        }

        /// <summary>
        /// Value equality over seven fields: Detected, DeviceName, DevicePnPID, DateTime,
        /// DeviceService, DeviceConfigurationError and DeviceStatus. PnPDeviceClass, Manufacturer,
        /// HardwareID, ParentPnPID and ClassGuid are ignored, so two records that differ only in
        /// those fields are equal. The string comparisons are ordinal and case-sensitive.
        /// </summary>
        protected bool Equals(ConferenceMicrophone other)
        {
            return string.Equals(Detected, other.Detected) &&
                   string.Equals(DeviceName, other.DeviceName) &&
                   string.Equals(DevicePnPID, other.DevicePnPID) &&
                   string.Equals(DateTime, other.DateTime) &&
                   string.Equals(DeviceService, other.DeviceService) &&
                   DeviceConfigurationError == other.DeviceConfigurationError &&
                   string.Equals(DeviceStatus, other.DeviceStatus);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance is never equal to a
            // base instance even when every field matches.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ConferenceMicrophone)obj);
        }

        /// <summary>
        /// Combines six of the fields Equals compares, leaving out DateTime. Since every hashed
        /// field is also compared, equal objects always get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplying by 397 may overflow, and unchecked lets it wrap instead of throwing.
            // With all strings null and DeviceConfigurationError 5, the steps give 0, 0, 0, 0,
            // then (0*397)^5 = 5, then (5*397)^0 = 1985.
            unchecked
            {
                var hashCode = (Detected != null ? Detected.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DeviceName != null ? DeviceName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DevicePnPID != null ? DevicePnPID.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DeviceService != null ? DeviceService.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DeviceConfigurationError);
                hashCode = (hashCode * 397) ^ (DeviceStatus != null ? DeviceStatus.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Orders by the DateTime strings using culture-sensitive string comparison, not by parsed
        /// dates. It throws a NullReferenceException when this record's DateTime is null.
        /// </summary>
        public int CompareTo(PeripheralPNPData obj)
        {
            return (DateTime.CompareTo(obj.DateTime));
        }

        public int CompareTo(object obj)
        {
            // Anything whose runtime type is not exactly PeripheralPNPData sorts before this
            // record (-1). A null obj throws on GetType.
            if (obj.GetType() != typeof(PeripheralPNPData)) return (-1);
            return (CompareTo((PeripheralPNPData)obj));
        }
    }

    /// <summary>
    /// Wrapper pairing a name and device ID with the full PeripheralPNPData. Name and DeviceID are
    /// JSON-ignored, so only the wrapped data is serialized.
    /// </summary>
    public class ConferenceSpeaker
    {
        [JsonIgnore]
        public string Name { get; set; }
        [JsonIgnore]
        public string DeviceID { get; set; }

        public PeripheralPNPData _PeripheralPNPData { get; set; }
    }

    /// <summary>
    /// Same shape as ConferenceSpeaker, used for the default speaker; only the wrapped data is
    /// serialized.
    /// </summary>
    public class DefaultSpeaker
    {
        [JsonIgnore]
        public string Name { get; set; }
        [JsonIgnore]
        public string DeviceID { get; set; }

        public PeripheralPNPData _PeripheralPNPData { get; set; }
    }

    /// <summary>
    /// Same shape, used for the content camera; only the wrapped data is serialized.
    /// </summary>
    public class ContentCamera
    {
        [JsonIgnore]
        public string Name { get; set; }
        [JsonIgnore]
        public string DeviceID { get; set; }

        public PeripheralPNPData _PeripheralPNPData { get; set; }
    }

    /// <summary>
    /// Unlike the other wrappers, DeviceID here has no JsonIgnore, so it is serialized alongside
    /// the wrapped data.
    /// </summary>
    public class CenterOfRoomConsole
    {
        [JsonIgnore]
        public string Name { get; set; }

        public string DeviceID { get; set; }

        public PeripheralPNPData _PeripheralPNPData { get; set; }
    }

    /// <summary>
    /// Groups one entry per peripheral kind. The JSON names differ from the property names
    /// (ConfMicrophone, ConfSpeaker, Speaker, Camera, CenterRoomConsole), so renaming a property
    /// leaves the JSON unchanged, but changing an attribute changes the serialized form.
    /// </summary>
    public class PeripheralsSettings
    {
        /// <summary>
        /// The microphone is held as the flat ConferenceMicrophone record, while every other kind
        /// holds a wrapper around PeripheralPNPData, so the two shapes serialize differently.
        /// </summary>
        [JsonProperty("ConfMicrophone")]
        public ConferenceMicrophone ConferenceMicrophone { get; set; }

        [JsonProperty("ConfSpeaker")]
        public ConferenceSpeaker ConferenceSpeaker { get; set; }

        [JsonProperty("Speaker")]
        public DefaultSpeaker DefaultSpeaker { get; set; }

        [JsonProperty("Camera")]
        public ContentCamera ContentCamera { get; set; }

        [JsonProperty("CenterRoomConsole")]
        public CenterOfRoomConsole CenterOfRoomConsole { get; set; }

    }
}
