/*
 * Turns Windows PnP device data from WMI into peripheral records, then sends them or saves them to
 * a file. GetPeripheralData enumerates every Win32_PnPEntity and looks up each device's parent
 * through GetParentID. It keeps only the devices that PeripheralInfo classifies as the requested
 * type. ProcessWMIResult builds one record from a WMI device object and resolves its parent
 * through the shared static ParentIds cache or a device-property query. It then hands the record
 * to EventPayloadCreator, and when that fails it wraps the record in an Event and appends it
 * through the static PnPMonitorHelper; ProcessRealtimeEvents later reads today's entries back and
 * resends them, and FailureHandle saves the failures again.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.Events;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Payload;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Providers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;



namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing
{
    /// <summary>
    /// Instances hold only _captured, a per-instance list of recent records; the parent cache, the
    /// file helper and every other member are static and shared by all instances.
    /// </summary>
    class EventProcessor
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(EventProcessor));

        /// <summary>
        /// Device property key requested through the WMI GetDeviceProperties method to read a
        /// device's parent PnP ID.
        /// </summary>
        private const string _parentPropertyKey = "DEVPKEY_Device_Parent";
        private const string _wmiMethodName = "GetDeviceProperties";

        /// <summary>
        /// Records kept by ProcessWMIResult when a device's parent was not cached, so that
        /// GetMissingParent can search them and remove a match. The list is created on first add,
        /// so it is null until then.
        /// </summary>
        private List<PnPDeviceDataClass> _captured;

        /// <summary>
        /// Maps device PnP ID to parent PnP ID. Only ProcessWMIResult fills it, and only with
        /// non-empty parents. Dictionary.Add throws on a duplicate key, so entries are added only
        /// after a ContainsKey check.
        /// </summary>
        public static Dictionary<string, string> ParentIds = new Dictionary<string, string>();
        static string _hash;

        public static string Name => "CaaSv2";

        /// <summary>
        /// File store written by SaveRTEntry. It is built once in the static constructor, with Name
        /// as its identifier.
        /// </summary>
        internal static PnPMonitorHelper _filehelper { get; private set; }

        /// <summary>
        /// If the helper cannot be created, the error is logged and rethrown with only its message.
        /// The type then fails to initialize, so any later use of EventProcessor raises
        /// TypeInitializationException.
        /// </summary>
        static EventProcessor()
        {
            try
            {
                _filehelper = new PnPMonitorHelper(Name);
            }
            catch (Exception e)
            {
                var err = $"cannot start Event processing : {e.Message}";
                LOG.Warn(err);
                throw new Exception(err);
            }
        }

        private static ProviderDataQuery GetWmiQueryResult()
        {
            // Query over every PnP entity; callers step through it with MoveNext and read columns
            // by name.
            return new ProviderDataQuery("SELECT * FROM Win32_PnPEntity");
        }

        /// <summary>
        /// Returns one record per PnP device of the requested type, or an empty list when the query
        /// cannot be created. A failure on one device is logged and that device is skipped. A
        /// failure in MoveNext ends enumeration but keeps the records already collected. Each
        /// device also costs a separate WMI query for its parent ID before it is classified.
        /// </summary>
        public static List<PeripheralPNPData> GetPeripheralData(PeripheralType peripheralType)
        {
            PeripheralPNPData peripheralData;
            var peripheralPNPData = new List<PeripheralPNPData>();

            ProviderDataQuery providerData;
            try
            {
                providerData = GetWmiQueryResult();
            }
            catch (Exception e)
            {
                string errmsg = "GetPeripheralData: Error while fetching values from WMI: " + e.Message;
                LOG.Warn(errmsg, e);
                return peripheralPNPData;
            }
            try
            {
                LOG.Info("Enumerating all attached devices using WMI");
                while (providerData.MoveNext())
                {
                    try
                    {
                        string deviceName = providerData.ReadString("Name");
                        string deviceID = providerData.ReadString("DeviceID");
                        string pnpclass = providerData.ReadString("PNPClass");
                        // The parent ID is used here only for classification; the record built
                        // below sets ParentPnPID to null.
                        string parentID = GetParentID(deviceID);
                        if (PeripheralInfo.GetPeripheralType(pnpclass, deviceID, parentID) != peripheralType)
                            continue;
                        // Takes the first entry of the HardwareID array, or an empty string when
                        // the array is null or empty.
                        string hardwareID = GetDeviceHardwareId(providerData.ReadStringArray("HardwareID"));
                        LOG.Info("GetPeripheralData : Object collection for " + deviceName + " with Pnpid " + deviceID);

                        // The timestamp is UTC with no separators: four-digit year, month and day,
                        // a literal T, then 24-hour hours, minutes and seconds.
                        peripheralData = new PeripheralPNPData()
                        {
                            Detected = "detected",
                            DeviceName = deviceName,
                            DevicePnPID = providerData.ReadString("DeviceID"),
                            DeviceService = providerData.ReadString("Service"),
                            DeviceConfigurationError = providerData.ReadInt("ConfigManagerErrorCode"),
                            DeviceStatus = providerData.ReadString("Status")?.ToLower(),
                            HardwareID = hardwareID,
                            Manufacturer = providerData.ReadString("Manufacturer"),
                            PnPDeviceClass = pnpclass,
                            ClassGuid = providerData.ReadString("ClassGuid"),
                            ParentPnPID = null,//etting it as null as we are not deriving this property anymore. This is only for completeness on the cloud.
                            DateTime = DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss")
                        };

                        peripheralPNPData.Add(peripheralData);
                        LOG.Info($"GetPeripheralData : Object collected with {peripheralData.DevicePnPID}");
                    }
                    catch (Exception e)
                    {
                        LOG.Warn("GetPeripheralData:Could not parse PnP Device", e);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.WarnFormat("GetPeripheralData: Error iterating on PnPDevices. Fetched {0} records. Exception is: {1}", peripheralPNPData.Count, e.ToString());
            }

            return peripheralPNPData;
        }

        /// <summary>
        /// Picks the first ID, or the last one when getBase is set; null or empty input gives an
        /// empty string. For {"A","B","C"} it returns "A", or "C" with getBase.
        /// </summary>
        public static string GetDeviceHardwareId(string[] hardwareIds, bool getBase = false)
        {
            string result = string.Empty;

            if (hardwareIds != null && hardwareIds.Length != 0)
            {
                result = getBase ? hardwareIds.Last() : hardwareIds.First();
            }

            return result;
        }

        /// <summary>
        /// Converts one WMI device event into a payload and sends it, saving it to file when the
        /// send fails. Returns true once handled, including skipped NotListed types, and false when
        /// the device is the root-null ID or an exception occurs.
        /// </summary>
        public bool ProcessWMIResult(ManagementBaseObject device, PeripheralStatus status, PeripheralType PType)
        {
            PnPDeviceDataClass pnpDeviceData = new PnPDeviceDataClass();

            try
            {
                // If DeviceID is null, ToString throws here; the catch then logs it and the method
                // returns false.
                if (CaaSConstants.PeripheralRootNull != device.GetPropertyValue("DeviceID").ToString())
                {
                    pnpDeviceData.DateTime = DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss");
                    pnpDeviceData.DevicePnPID = device.GetPropertyValue("DeviceID")?.ToString();
                    pnpDeviceData.PeripheralType = (int)PType;
                    // ApplicationType reflects the MTR pipe flag at the moment this event is
                    // processed, not when the device changed.
                    if (MTRPipeClientRunner.bIsMTRConnected)
                    {
                        pnpDeviceData.ApplicationType = "MTR";
                    }
                    else
                    {
                        pnpDeviceData.ApplicationType = "UC";
                    }


                    pnpDeviceData.Manufacturer = device.GetPropertyValue("Manufacturer")?.ToString();
                    pnpDeviceData.DeviceName = device.GetPropertyValue("Name")?.ToString();
                    pnpDeviceData.DeviceService = device.GetPropertyValue("Service")?.ToString();
                    pnpDeviceData.ClassGuid = device.GetPropertyValue("ClassGuid")?.ToString();
                    // Convert.ToInt16 turns a null error code into 0, which the capture test below
                    // then treats as no error.
                    pnpDeviceData.DeviceConfigurationError = Convert.ToInt16(device.GetPropertyValue("ConfigManagerErrorCode"));
                    pnpDeviceData.Detected = status.ToString();
                    pnpDeviceData.DeviceStatus = device.GetPropertyValue("Status")?.ToString().ToLower();
                    // The cast and ids[0] throw when HardwareID is null or empty. The catch then
                    // returns false, so the event is neither sent nor saved.
                    var ids = (String[])device["HardwareID"];
                    pnpDeviceData.HardwareID = ids[0];
                    pnpDeviceData.PnPDeviceClass = device.GetPropertyValue("PnpClass")?.ToString();
                    // A cached parent skips both the device-property query and the _captured
                    // bookkeeping.
                    if (ParentIds.ContainsKey(pnpDeviceData.DevicePnPID))
                    {
                        pnpDeviceData.ParentPnPID = ParentIds[pnpDeviceData.DevicePnPID];
                    }
                    else
                    {
                        // GetDeviceProperty gives an empty string when the property is absent or
                        // the query fails.
                        pnpDeviceData.ParentPnPID = GetDeviceProperty(device, _parentPropertyKey);

                        //Added this code to handle missing parentID - Without common pattern of missing of parentID, can't selectively integrate this logic.
                        if (status == PeripheralStatus.detected || pnpDeviceData.DeviceConfigurationError == 0)
                        {
                            // Only detected events, or events with no configuration error, are
                            // captured. The record is added before the empty-parent check below,
                            // so the list GetMissingParent searches already includes it.
                            if (_captured == null)
                            {
                                _captured = new List<PnPDeviceDataClass>();
                            }
                            _captured.Add(pnpDeviceData);
                        }

                        // An empty parent is taken from _captured and is not cached. A non-empty
                        // parent is cached, so the next event for this device skips the WMI
                        // lookup.
                        if (pnpDeviceData.ParentPnPID.Length == 0)
                        {
                            pnpDeviceData.ParentPnPID = GetMissingParent(pnpDeviceData.DevicePnPID);
                        }
                        else
                        {
                            ParentIds.Add(pnpDeviceData.DevicePnPID, pnpDeviceData.ParentPnPID);
                        }
                    }

                    //If the Peripheral type is not defined in the Client Library, we skip to process and simply return.
                    if (pnpDeviceData.PeripheralType == (int)PeripheralType.NotListed)
                    {
                        LOG.Warn("peripheral Skipped: " + pnpDeviceData.DeviceName + " as not listed");
                        // NotListed types still pass through the parent handling above before
                        // returning true, so their parent may already be cached.
                        return true;
                    }

                    LOG.Warn($"peripheral event in process: {pnpDeviceData.DeviceName} with the type {pnpDeviceData.PeripheralType}");

                    // if sending the payload failed
                    if (!EventPayloadCreator.GeneratePayload(pnpDeviceData))
                    {
                        // GeneratePayload returns false both when the pipe cannot be reached and
                        // when sending fails. In either case the record is saved for
                        // ConnectionTimer.OnTimer to resend later.
                        LOG.Info("SendEvent(): Begin.");

                        //create payload
                        Event event1 = new Event
                        {
                            EventType = TechPulsePipeClientRunner.EVENT_TYPE_CaaS,
                            payloadData = JsonConvert.SerializeObject(pnpDeviceData),
                            service_key = "com.hp/caasIncident/v1"
                        };

                        // Save the PnP event to file in case of a connection issue
                        SaveRTEntry(event1);

                    }


                    return true;
                }
            }
            catch (Exception e)
            {
                LOG.Warn("Exception getting properties : " + e.Message);
                return false;
            }
            // Reached only when DeviceID equals the root-null ID.
            return false;
        }

        /// <summary>
        /// Reads only the ParentIds cache and returns an empty string for a device that is not
        /// cached; it never queries WMI.
        /// </summary>
        public static string GetParentPNPID(string DevicePnPID)
        {
            string sparentPnpID = "";

            if (ParentIds.ContainsKey(DevicePnPID))
            {
                sparentPnpID = ParentIds[DevicePnPID];
            }

            return sparentPnpID;
        }

#region RT Saving/Sending

        /// <summary>
        /// Forces the service key, then appends the event's JSON to the file store. Nothing is
        /// written when the helper is null or the JSON is empty, and errors are logged rather than
        /// thrown.
        /// </summary>
        public static void SaveRTEntry(Event levent)
        {
            try
            {
                LOG.Debug("SaveRTEntry(): Begin.");

                // We need to indicate to the TPClientLib that the Service Key should be: com.hp/caasIncident/v1 
                levent.service_key = "com.hp/caasIncident/v1";

                //Journaling the event object to be saved into file
                var json = levent.ToJson();

                if (!string.IsNullOrEmpty(json))
                {
                    _filehelper?.SaveEntry(json);     //This is needed to re-send the failed RT events once connection is established again
                }
            }
            catch (Exception err)
            {
                LOG.Error("error saving pnp notification : " + err.Message);
            }
        }

        /// <summary>
        /// Entries come from a new helper built with a yyyyMMdd pattern, not from _filehelper. Each
        /// entry is deserialized and sent over the TechPulse pipe. Failed sends are returned for
        /// FailureHandle to save again. Entries that fail to deserialize or throw while sending are
        /// only logged and are not returned.
        /// </summary>
        public static List<Event> ProcessRealtimeEvents()
        {
            LOG.Info("getting persisted entries");
            var failureEventsList = new List<Event>();
            var entries = new PnPMonitorHelper(Name, "yyyyMMdd").GetTodaysEntriesAndDelOldData();
            foreach (var jsonEntry in entries ?? Enumerable.Empty<string>())
            {
                try
                {
                    // Local deserialize to make sure that we are still able to deserialize.

                    Event PnPevent = JsonConvert.DeserializeObject<Event>(jsonEntry);

                    if (!TechPulsePipeClientRunner._techPulsePipeClient.SendMessage(PnPevent.ToJson())) //sendevent failed
                    {
                        failureEventsList.Add(PnPevent);
                    }
                    else
                    {
                        LOG.Warn("payload restored and sent to TM " + PnPevent.ToJson() + " ");
                    }
                }
                catch (Exception e)
                {
                    LOG.Debug("Err deserializing" + e.Message);
                }
            }
            if (failureEventsList.Count > 0)
            {
                LOG.Warn($"Failed to sent [{failureEventsList.Count}] events. Stored into Provider data.");
            }

            return failureEventsList;
        }
        /// <summary>
        /// SaveRTEntry catches its own errors for each event, so the outer catch only covers
        /// failures while enumerating the list.
        /// </summary>
        public static void FailureHandle(List<Event> FailureEventsList)
        {
            try
            {
                foreach (Event pnpevent in FailureEventsList)
                {
                    SaveRTEntry(pnpevent);
                }
            }
            catch (Exception err)
            {
                LOG.Error("error saving pnp notification : " + err.Message);
            }
        }
#endregion

#region Private Helpers

        /// <summary>
        /// Finds a captured record whose ID equals the device ID, returns its parent and removes it
        /// from _captured. Returns an empty string when none matches or the list is null. Any
        /// exception is rethrown as a plain Exception, which ProcessWMIResult catches and turns
        /// into false.
        /// </summary>
        private string GetMissingParent(string pnpDeviceID)
        {
            string parentPnpDeviceID = string.Empty;
            try
            {
                if (_captured != null)
                {
                    var device = _captured.Find(cp => cp.ID == pnpDeviceID);
                    if (device != null)
                    {
                        parentPnpDeviceID = device.ParentPnPID;
                        _captured.Remove(device);
                        LOG.Debug(pnpDeviceID + " found in real-time, removing");
                    }
                }
            }
            catch (Exception e)
            {
                var err = "cannot start subscriber : " + e.Message;
                LOG.Info(err);
                throw new Exception(err);
            }

            LOG.Debug("Found parent " + parentPnpDeviceID);
            return parentPnpDeviceID;
        }


#endregion

      
        /// <summary>
        /// Requests one named property through PnPMonitorHelper.GetDeviceProperties and returns its
        /// value as a string. A missing key gives an empty string, and so does an exception, after
        /// it is logged.
        /// </summary>
        public static string GetDeviceProperty(ManagementBaseObject obj, string property)
        {
            string rval = string.Empty;
            var properties = new[] { property };
            try
            {
                var ev = PnPMonitorHelper.GetDeviceProperties(obj, properties);
                if (ev != null && ev.Count > 0 && ev.ContainsKey(property))
                {
                    rval = ev[property].ToString();
                }
            }
            catch (Exception e)
            {
                var errmsg = "Error while GetDeviceProperty: " + e.Message;
                LOG.Warn(errmsg, e);
                return "";
            }
            return rval;
        }
        /// <summary>
        /// Runs a per-device WMI query and reads the parent property from each row. With several
        /// rows the last successful read wins, and a row that throws keeps the previous value. A
        /// query that cannot be created gives an empty string.
        /// </summary>
        public static string GetParentID(String DevicePnPID)
        {
            string parentID = "";
            ProviderDataQuery providerData;
            try
            {
                providerData = WMI.WMIQueries.GetWmiQueryResult(DevicePnPID);
            }
            catch (Exception e)
            {
                string errmsg = "Error while fetching values from WMI: " + e.Message;
                LOG.Warn(errmsg, e);
                return "";
            }

            try
            {
                LOG.Warn("Enumerating all attached devices using WMI");
                while (providerData.MoveNext())
                {
                    try
                    {
                        parentID = GetPropertyFromQuery(providerData, _parentPropertyKey);
                    }
                    catch (Exception e)
                    {
                        LOG.Warn("Could not parse PnP Device", e);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.WarnFormat("Error ", e);
            }

            return parentID;
        }
        /// <summary>
        /// Invokes the WMI GetDeviceProperties method with a one-key array at index 0 and an output
        /// slot at index 1. A return code of 0 means success, and the Data value of the first
        /// returned object is then read. A non-zero code or an exception gives an empty string; a
        /// null Data gives null.
        /// </summary>
        public static string GetPropertyFromQuery(ProviderDataQuery wmiResult, string property)
        {
            string rval = string.Empty;
            var methodArgs = new object[] { new[] { property }, null };
            try
            {
                var result = wmiResult.InvokeMethod(_wmiMethodName, methodArgs);
                if ((uint)result == 0)
                {
                    rval = ((ManagementBaseObject[])methodArgs[1])[0].GetPropertyValue("Data")?.ToString();
                }
            }
            catch (Exception e)
            {
                LOG.Warn("Error getting property value : " + e.Message);
            }

            return rval;
        }
    }
}
