/*
 * Enumerates Win32_PnPEntity devices through WMI and turns the ones that pass a per-application
 * filter into PeripheralPNPData records. GetPeripheralData runs the query and reads each row. It
 * resolves the row's parent PnP ID and detected type through EventProcessor and PeripheralInfo. It
 * then decides whether to keep the row from the requested type, the application type string and a
 * list of names or PnP IDs. Kept rows get a detected or error status and serialize with numeric
 * JSON keys. Equality and hashing use six fields, while ordering uses only the UTC timestamp text.
 */
using System;
using Newtonsoft.Json;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using System.Collections.Generic;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline
{
    /// <summary>
    /// The baseline peripheral class
    /// </summary>
    public class PeripheralPNPData
    {
        /// <summary>
        /// Mirrors DevicePnPID and is kept out of JSON, so the PnP ID is written only once, under
        /// key "1".
        /// </summary>
        [JsonIgnore]
        public string ID { get { return DevicePnPID; } }
        /// <summary>
        /// UTC timestamp in fixed-width yyyyMMddTHHmmss form, most significant part first, so
        /// comparing two of these strings orders them in time; it is excluded from JSON but drives
        /// CompareTo.
        /// </summary>
        [JsonIgnore]
        public string DateTime { get; set; }
        /// <summary>
        /// Keys are the numeric strings "1" to "12", so renaming a property leaves the payload
        /// unchanged, but changing a key number breaks readers of existing data.
        /// </summary>
        [JsonProperty("1")]
        public string DevicePnPID { get; set; }
        /// <summary>
        /// Stored as an int; the default 1 is Peripherals.Microphone, and GetPeripheralData
        /// overwrites it with the cast PeripheralType, which uses the same numbering.
        /// </summary>
        [JsonProperty("2")]
        public int PeripheralType { get; set; } = (int)Peripherals.Microphone;
        [JsonProperty("3")]
        public string DeviceName { get; set; }
        /// <summary>
        /// Holds a PeripheralStatus member name; GetPeripheralData sets only "detected" or "error".
        /// </summary>
        [JsonProperty("4")]
        public string Detected { get; set; }
        [JsonProperty("5")]
        public string PnPDeviceClass { get; set; }
        [JsonProperty("6")]
        public string Manufacturer { get; set; }
        [JsonProperty("7")]
        public string HardwareID { get; set; }
        [JsonProperty("8")]
        public string DeviceService { get; set; }
        /// <summary>
        /// Copied from ConfigManagerErrorCode; any value above zero makes GetPeripheralData mark
        /// the device as error.
        /// </summary>
        [JsonProperty("9")]
        public int DeviceConfigurationError { get; set; }
        /// <summary>
        /// Lower-cased WMI Status text, or null when the row has none.
        /// </summary>
        [JsonProperty("10")]
        public string DeviceStatus { get; set; }
        [JsonProperty("11")]
        public string ParentPnPID { get; set; }
        [JsonProperty("12")]
        public string ClassGuid { get; set; }

        /// <returns>PeripheralPNPData object</returns>
        /// Constructor with default assignement 
        /// Initializes object with current time 
        /// and null data for PNPDeviceId
        public PeripheralPNPData()
        {
            // Uses the same format as GetPeripheralData, so records built either way compare
            // consistently by time.
            this.DateTime = System.DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss");
            // Records from this constructor have no PnP ID, so ID stays null until DevicePnPID is
            // set.
            this.DevicePnPID = null;
        }

        public override string ToString()
        {
            // Joins the same six fields that Equals compares, separated by "; ", with the error
            // code written as its number.
            return Detected + "; " + DeviceName + "; " + DevicePnPID + "; " + DeviceService + "; " + DeviceConfigurationError + "; " + DeviceStatus;
        }
        /// <param name="other">Target comparing object</param>
        /// <returns>Boolean result</returns>
        /// Equals method for comparing source with target object
        protected bool Equals(PeripheralPNPData other)
        {
            // Only these six fields count, so two snapshots of the same device taken at different
            // times, or differing only in type, manufacturer, hardware ID, class, parent or class
            // GUID, are equal; the static string.Equals treats two nulls as equal.
            return string.Equals(Detected, other.Detected) && string.Equals(DeviceName, other.DeviceName) && string.Equals(DevicePnPID, other.DevicePnPID) 
                && string.Equals(DeviceService, other.DeviceService) && DeviceConfigurationError == other.DeviceConfigurationError
                && string.Equals(DeviceStatus, other.DeviceStatus);
        }
        /// <returns>Boolean result</returns>
        /// Equals method for comparing object with current object
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so an instance of a subclass never equals a base
            // instance, even with identical fields.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((PeripheralPNPData)obj);
        }
        /// <returns>Integer result</returns>
        public override int GetHashCode()
        {
            // Multiplying by 397 can overflow; unchecked makes it wrap instead of throwing even
            // when the build enables overflow checks.
            unchecked
            {
                // Null strings contribute 0, and the hashed fields are exactly those Equals
                // compares, so equal objects always get equal hash codes.
                var hashCode = Detected != null ? Detected.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (DeviceName != null ? DeviceName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DevicePnPID != null ? DevicePnPID.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DeviceService != null ? DeviceService.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ DeviceConfigurationError;
                hashCode = (hashCode * 397) ^ (DeviceStatus != null ? DeviceStatus.GetHashCode() : 0);
                return hashCode;
            }
        }

        public int CompareTo(PeripheralPNPData obj)
        {
            // Orders by timestamp only, so a result of 0 does not imply Equals, and two different
            // devices captured in the same second compare as equal here.
            return this.DateTime.CompareTo(obj.DateTime);
        }

        public int CompareTo(Object obj)
        {
            // Any object whose type is not exactly PeripheralPNPData, subclasses included, sorts
            // before this one instead of raising an error.
            if (obj.GetType() != typeof(PeripheralPNPData))
                return -1;
            else
                return this.CompareTo((PeripheralPNPData)obj);//Delegating to customizable Compare method

        }
    }

    /// <summary>
    /// This class Preocess the WMI query result
    /// Iterates through the PnpDevice object list
    /// By applying filter conditions, adds them to preferered peripheral types
    /// </summary>
    public class WMIQueryProcess
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(WMIQueryProcess));

        /// <summary>
        /// Selects every column of every PnP entity; all filtering happens afterwards in
        /// GetPeripheralData, not in the query.
        /// </summary>
        private static ProviderDataQuery GetWmiQueryResult()
        {
            return new ProviderDataQuery("SELECT * FROM Win32_PnPEntity");
        }

        /// <param name="MTRList">Inclusive List</param>
        /// <param name="peripheralType">Peripheral type to collect</param>
        /// <returns>return List of Peripherals</returns>
        /// <summary>
        /// To collect all devices attached 
        /// Process the result object by applying filter conditions
        public static List<PeripheralPNPData> GetPeripheralData(List<string> MTRList, PeripheralType peripheralType, string applicationType)
        {
            PeripheralPNPData peripheralData;
            List<PeripheralPNPData> objOutputList = new List<PeripheralPNPData>();
            LOG.Debug("GetPeripheralData : Begin for "+ peripheralType.ToString());
            ProviderDataQuery objResultSet;

            // If the query cannot be created, the error is logged and an empty list is returned;
            // every path of this method returns a list, possibly empty.
            try
            {
                objResultSet = GetWmiQueryResult();
            }
            catch (Exception ex)
            {
                string strMsg = "GetPeripheralData: Error while fetching values from WMI: " + ex.Message;
                LOG.Warn(strMsg, ex);
                return objOutputList;
            }

            // Outer guard: if moving through the result set fails, the records collected so far
            // are still returned.
            try
            {
                LOG.Info("Enumerating all attached devices using WMI");

                while (objResultSet.MoveNext())
                {
                    // Per-device guard: a row that fails to read or classify is logged and
                    // skipped, and enumeration continues with the next row.
                    try
                    {
                        var deviceName = objResultSet.ReadString("Name");
                        var devicePnpId = objResultSet.ReadString("DeviceID");
                        var pnpClass = objResultSet.ReadString("PNPClass");

                        var parentPnpId = EventProcessor.GetParentPNPID(devicePnpId);
                        // The device's own type, derived from its PnP class, ID and parent ID, is
                        // used only by the final branch, for application types other than MTR and
                        // ZR.
                        PeripheralType deviceType = PeripheralInfo.GetPeripheralType(pnpClass, devicePnpId, parentPnpId);

                        // A device is excluded unless one of the rules below selects it.
                        bool skipDevice = true;

                        // Console requests accept every device at this stage; the monitor check
                        // after the hardware ID is read narrows them.
                        if (peripheralType == PeripheralType.CenterOfRoomConsole)
                        {
                            skipDevice = false;
                        }

                        // For MTR the list decides: cameras match on exact PnP ID, every other
                        // type on exact friendly name. For example, a Speaker request with the
                        // list ["Room Speaker"] keeps only devices named exactly "Room Speaker",
                        // and an empty list keeps none except under a console request.
                        if (applicationType == "MTR")
                        {
                            foreach (string MTRdevice in MTRList)
                            {
                                if (peripheralType == PeripheralType.Camera)
                                {
                                    if (devicePnpId == MTRdevice)
                                    {
                                        skipDevice = false;
                                        break;
                                    }
                                }
                                else if (deviceName == MTRdevice)
                                {
                                    skipDevice = false;
                                    break;
                                }
                            }
                        }
                        else if (applicationType == "ZR")
                        {
                            skipDevice = false;
                        }
                        else if (deviceType == peripheralType)
                        {
                            skipDevice = false;
                        }

                        if (skipDevice) continue;
                        // The hardware ID is read only for devices that passed selection, since
                        // the console check below needs it.
                        var hardwareId = EventProcessor.GetDeviceHardwareId(objResultSet.ReadStringArray("HardwareID"), false);

                        // Applies under every application type, so console requests drop any
                        // device that IsMonitorSupported rejects, even one named in the MTR list.
                        if (peripheralType == PeripheralType.CenterOfRoomConsole && !PeripheralInfo.IsMonitorSupported(deviceName, hardwareId))
                        {
                            continue;
                        }

                        LOG.Info("GetPeripheralData : Object collection for " + deviceName + " with Pnpid " + devicePnpId);
                        var ConfigManagerErrorCode = objResultSet.ReadInt("ConfigManagerErrorCode");
                        string status =objResultSet.ReadString("Status")?.ToLower();
                        var deviceStatus = PeripheralStatus.detected;

                        // Any error code above zero, or any status other than "ok" (including a
                        // missing status, since null is not "ok"), gives error. For example, code
                        // 0 with status "OK" lowers to "ok" and stays detected, while code 0 with
                        // no status becomes error.
                        if (ConfigManagerErrorCode > 0 || status != "ok")
                        {
                            deviceStatus = PeripheralStatus.error;
                        }

                        // The type stored is the requested one, not the derived deviceType, so
                        // under MTR or ZR each record carries the caller's type. Fields are read
                        // again from the current row, the parent ID is resolved a second time, and
                        // each record gets its own fresh timestamp.
                        peripheralData = new PeripheralPNPData
                        {
                            DateTime = System.DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss"),
                            DevicePnPID = devicePnpId,
                            PeripheralType = (int)peripheralType,
                            DeviceName = deviceName,
                            Detected = deviceStatus.ToString(),
                            HardwareID = hardwareId,
                            Manufacturer = objResultSet.ReadString("Manufacturer"),
                            PnPDeviceClass = objResultSet.ReadString("PNPClass"),
                            DeviceService = objResultSet.ReadString("Service"),
                            DeviceConfigurationError = objResultSet.ReadInt("ConfigManagerErrorCode"),
                            DeviceStatus = objResultSet.ReadString("Status")?.ToLower(),
                            ParentPnPID = EventProcessor.GetParentPNPID(devicePnpId),
                            ClassGuid = objResultSet.ReadString("ClassGuid")
                        };

                        objOutputList.Add(peripheralData);

                        LOG.Info("GetPeripheralData : Object collected with " + peripheralData.DevicePnPID);
                    }
                    catch (Exception ex)
                    {
                        LOG.Warn("GetPeripheralData:Could not parse PnP Device", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs how many records were collected before the failure; those records are still
                // returned below.
                LOG.WarnFormat("GetPeripheralData: Error iterating on PnPDevices. Fetched {0} records. Exception is: {1}", objOutputList.Count, ex.ToString());
            }
            return objOutputList;
        }
    }
}
