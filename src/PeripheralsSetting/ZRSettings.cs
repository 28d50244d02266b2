/*
 * Keeps per-type device lists for the ZR baseline, filled from WMI through
 * WMIQueryProcess.GetPeripheralData with "ZR" as the application type. SetPeripherals removes
 * requested entries already matched by name or PnP ID in the list GetPeripherals gives for that
 * type. It passes the remaining entries to the query and appends any results to the matching
 * inherited list. The internal per-type setters do the same check on one field but replace their
 * list instead. The getters hand back the inherited lists unchanged. Serialization reports
 * ApplicationType "UC" together with ApplicationName ZR.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting
{
    /// <summary>
    /// Class for managing the ZR Provisioned details
    /// </summary>
    public class ZRSettings : SettingTracker
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(ZRSettings));

        public string ClassVersion { get { return "1.0"; } }

        /// <summary>
        /// ApplicationType is "UC" while ApplicationName is ZR; GetPeripheralData receives neither
        /// of these, only the string "ZR" built from BaselineType.
        /// </summary>
        [JsonProperty("ApplicationType")]
        public override string ApplicationType { get; set; } = "UC";
        [JsonProperty("ApplicationName")]
        public override BaselineType ApplicationName { get; set; } = BaselineType.ZR;

        /// <param name="type">peripheral type</param>
        /// <param name="peripheral">peripheral preference list</param>
        /// To Aggregate peripheral list to respective object list
        public override void SetPeripherals(PeripheralType type, List<string> peripheral)
        {
            // The records already held for this type are used only to filter the incoming entries,
            // not to rebuild the list.
            List<PeripheralPNPData> FetchedData = GetPeripherals(type);

            List<string> UpdatedList = new List<string>();
            // An entry counts as present when any stored record has it as friendly name or PnP ID,
            // so one list can mix camera PnP IDs with other devices' names. For example, with "Mic
            // A" stored and ["Mic A", "Mic B"] passed in, only ["Mic B"] goes to the query.
            foreach (string item in peripheral)
            {
                bool IsExisting = false;
                foreach (PeripheralPNPData attachedItem in FetchedData)
                {
                    if (attachedItem.DeviceName == item || attachedItem.DevicePnPID == item)
                    {
                        IsExisting = true;
                    }
                }

                if (!IsExisting)
                {
                    UpdatedList.Add(item);
                }
            }
            // The remaining entries are passed with "ZR" as the application type, which selects
            // the ZR branch of the device filter.
            FetchedData = WMIQueryProcess.GetPeripheralData(UpdatedList, type, BaselineType.ZR.ToString());

            // A null or empty result leaves every stored list untouched.
            if (FetchedData != null && FetchedData.Count > 0)
            {

                // Results are appended, so lists grow across calls; NotListed has no case, and
                // results for it are dropped.
                switch (type)
                {
                    case PeripheralType.Microphone:
                        _ConferenceMicrophone.AddRange(FetchedData);

                        break;
                    case PeripheralType.ConfSpeaker:
                        _ConferenceSpeaker.AddRange(FetchedData);
                        break;
                    case PeripheralType.Speaker:
                        _DefaultSpeaker.AddRange(FetchedData);
                        break;
                    case PeripheralType.Camera:
                        _ContentCamera.AddRange(FetchedData);
                        break;

                    case PeripheralType.CenterOfRoomConsole:
                        _CenterOfRoomConsole.AddRange(FetchedData);
                        break;
                }
            }
        }

        /// <summary>
        /// GetConferenceMicrophone
        /// </summary>
        /// <returns>_ConferenceMicrophone list</returns>
        public override List<PeripheralPNPData> GetConferenceMicrophone()
        {
            // Returns the stored list as is, which is null only when the inherited list has not
            // been created; the other getters follow the same rule.
            if (_ConferenceMicrophone != null)
                return _ConferenceMicrophone;
            else
                return null;
        }
        /// <summary>
        /// GetConferenceSpeaker
        /// </summary>
        /// <returns>_ConferenceSpeaker list</returns>
        public override List<PeripheralPNPData> GetConferenceSpeaker()
        {
            if (_ConferenceSpeaker != null)
                return _ConferenceSpeaker;
            else
                return null;
        }
        /// <summary>
        /// GetDefaultSpeaker
        /// </summary>
        /// <returns>_DefaultSpeaker list</returns>
        public override List<PeripheralPNPData> GetDefaultSpeaker()
        {
            if (_DefaultSpeaker != null)
                return _DefaultSpeaker;
            else
                return null;
        }
        /// <summary>
        /// GetContentCamera
        /// </summary>
        /// <returns>_ContentCamera list</returns>
        public override List<PeripheralPNPData> GetContentCamera()
        {
            if (_ContentCamera != null)
                return _ContentCamera;
            else
                return null;
        }
        /// <summary>
        /// GetCenterOfRoomConsole
        /// </summary>
        /// <returns> _CenterOfRoomConsole list</returns>
        public override List<PeripheralPNPData> GetCenterOfRoomConsole()
        {
            if (_CenterOfRoomConsole != null)
                return _CenterOfRoomConsole;
            else
                return null;
        }


        /// <param name="peripheral">peripheral list to be added</param>
        /// To set Microphone object list
        internal void SetConferenceMicrophone(List<string> peripheral)
        {
            // Unlike SetPeripherals, this matches on DeviceName only, and the stored list must
            // already be non-null because it is iterated.
            List<PeripheralPNPData> FetchedData = GetConferenceMicrophone();

            List<string> UpdatedList = new List<string>();
            foreach (string item in peripheral)
            {
                bool IsExisting = false;
                foreach (PeripheralPNPData attachedItem in FetchedData)
                {
                    if (attachedItem.DeviceName == item)
                    {
                        IsExisting = true;
                    }
                }

                if (!IsExisting)
                {
                    UpdatedList.Add(item);
                }
            }
            // Assigns the query result, discarding the earlier microphone records instead of
            // appending to them.
            _ConferenceMicrophone = WMIQueryProcess.GetPeripheralData(UpdatedList, PeripheralType.Microphone, BaselineType.ZR.ToString());
        }
        /// <param name="peripheral">peripheral list to be added</param>
        /// To set ConferenceSpeaker object list
        internal void SetConferenceSpeaker(List<string> peripheral)
        {
            List<PeripheralPNPData> FetchedData = GetConferenceSpeaker();

            List<string> UpdatedList = new List<string>();
            foreach (string item in peripheral)
            {
                bool IsExisting = false;
                foreach (PeripheralPNPData attachedItem in FetchedData)
                {
                    if (attachedItem.DeviceName == item)
                    {
                        IsExisting = true;
                    }
                }

                if (!IsExisting)
                {
                    UpdatedList.Add(item);
                }
            }
            // Replaces the conference speaker list with the query result.
            _ConferenceSpeaker = WMIQueryProcess.GetPeripheralData(UpdatedList, PeripheralType.ConfSpeaker, BaselineType.ZR.ToString());
        }
        /// <param name="peripheral">peripheral list to be added</param>
        /// To set CenterOfRoomConsole object list
        internal void SetCenterOfRoomConsole(List<string> peripheral)
        {
            List<PeripheralPNPData> FetchedData = GetCenterOfRoomConsole();

            List<string> UpdatedList = new List<string>();
            foreach (string item in peripheral)
            {
                bool IsExisting = false;
                foreach (PeripheralPNPData attachedItem in FetchedData)
                {
                    if (attachedItem.DeviceName == item)
                    {
                        IsExisting = true;
                    }
                }

                if (!IsExisting)
                {
                    UpdatedList.Add(item);
                }
            }
            // Replaces the console list; the query still applies the monitor check to console
            // requests.
            _CenterOfRoomConsole = WMIQueryProcess.GetPeripheralData(UpdatedList, PeripheralType.CenterOfRoomConsole, BaselineType.ZR.ToString());
        }
        /// <param name="peripheral">peripheral list to be added</param>
        /// To set ContentCamera object list
        internal void SetContentCamera(List<string> peripheral)
        {
            // Cameras match on PnP ID rather than name, as cameras are matched in the MTR branch
            // of GetPeripheralData.
            List<PeripheralPNPData> FetchedData = GetContentCamera();

            List<string> UpdatedList = new List<string>();
            foreach (string item in peripheral)
            {
                bool IsExisting = false;
                foreach (PeripheralPNPData attachedItem in FetchedData)
                {
                    if (attachedItem.DevicePnPID == item)
                    {
                        IsExisting = true;
                    }
                }

                if (!IsExisting)
                {
                    UpdatedList.Add(item);
                }
            }
            // Replaces the camera list with the query result.
            _ContentCamera = WMIQueryProcess.GetPeripheralData(UpdatedList, PeripheralType.Camera, BaselineType.ZR.ToString());
        }
        /// <param name="peripheral">peripheral list to be added</param>
        /// To set DefaultSpeaker object list
        internal void SetDefaultSpeaker(List<string> peripheral)
        {
            List<PeripheralPNPData> FetchedData = GetDefaultSpeaker();

            List<string> UpdatedList = new List<string>();
            foreach (string item in peripheral)
            {
                bool IsExisting = false;
                foreach (PeripheralPNPData attachedItem in FetchedData)
                {
                    if (attachedItem.DeviceName == item)
                    {
                        IsExisting = true;
                    }
                }

                if (!IsExisting)
                {
                    UpdatedList.Add(item);
                }
            }
            // Replaces the default speaker list with the query result.
            _DefaultSpeaker = WMIQueryProcess.GetPeripheralData(UpdatedList, PeripheralType.Speaker, BaselineType.ZR.ToString());
        }
    }
}
