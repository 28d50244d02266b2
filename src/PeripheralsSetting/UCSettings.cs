/*
 * Holds the UC baseline's peripheral lists in fields inherited from SettingTracker and labels
 * itself as the UC application. SetPeripherals is what SettingsTrackerFactory calls. It queries
 * PnP data for the given names and reconciles the matching field with the result: stale entries
 * are removed, matches are updated in place and new devices are appended. The internal Set methods
 * instead replace a field outright with data for only the names not yet present in it. The getters
 * return the fields themselves and log their counts, returning null for a field that was never
 * set.
 */
namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting
{
    using Commons.LogWrapper;
    using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
    using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
   

    /// <summary>
    /// Serves as the tracker for BaselineType.UC. ApplicationType and ApplicationName serialize
    /// under fixed JSON names, and the read-only ClassVersion is still written by Json.NET because
    /// it is a public property.
    /// </summary>
    public class UCSettings: SettingTracker
    {
        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger(typeof(UCSettings));

        /// <summary>
        /// Class Version
        /// </summary>
        public string ClassVersion
            { get { return "1.0"; } }

        /// <summary>
        /// Gets or sets the application type.
        /// </summary>
        /// <value>
        /// The application type.
        /// </value>
        [JsonProperty("ApplicationType")]
        public override string ApplicationType { get; set; } = "UC";
        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        [JsonProperty("ApplicationName")]
        public override BaselineType ApplicationName { get; set; } = BaselineType.UC;
        
        /// <summary>
        /// Sets the peripherals.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="peripheral">The peripheral.</param>
        public override void SetPeripherals(PeripheralType type, List<string> peripheral)
        {
            // Any exception, whether from the query or from the list edits, is logged at error
            // level and leaves the field in whatever state the edits had reached.
            try
            {

                GetPeripherals(type);

               
                // The query gets the names and the UC application label. A null result skips every
                // case, so the stored list stays as it was.
                List<PeripheralPNPData> data = WMIQueryProcess.GetPeripheralData(peripheral, type,"UC");
                if (data != null)
                {
                    // The position comes from IndexOf, which compares by PeripheralPNPData
                    // equality, so what counts as the same device depends on that type's Equals.
                    int pos = -1;
                    List<PeripheralPNPData> PeripheralPNPDataList = new List<PeripheralPNPData>();
                    
                    switch (type)
                    {
                        // Every case applies the same three passes to its own field. For example,
                        // a stored [A, B, C] with query result [C, D] gives stale [A, B], then [C]
                        // after removal, then C replaced by the new instance in place and D
                        // appended, ending as [C, D].
                        case PeripheralType.Microphone:
                            PeripheralPNPDataList = new List<PeripheralPNPData>();
                            // An empty result replaces the field with a new empty list, which also
                            // covers a field that was still null. The passes below then have
                            // nothing to do, so the list ends empty.
                            if (data.Count == 0)
                            {
                                _ConferenceMicrophone = new List<PeripheralPNPData>();
                            }
                            // Stale entries are gathered first and removed in a separate loop,
                            // because removing from a List while enumerating it with foreach
                            // throws InvalidOperationException.
                            foreach (PeripheralPNPData _PeripheralPNPData in _ConferenceMicrophone)
                            {
                                pos = data.IndexOf(_PeripheralPNPData);
                                if (pos == -1)
                                {
                                    PeripheralPNPDataList.Add(_PeripheralPNPData);
                                }

                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in PeripheralPNPDataList)
                            {
                                // Remove drops only the first equal entry, but every stale copy
                                // was collected above, so a device stored twice and missing from
                                // the result loses both copies.
                                _ConferenceMicrophone.Remove(_PeripheralPNPData);
                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in data)
                            {
                                // Replacing a match in place keeps the surviving entries in their
                                // stored order while refreshing their data; only devices new to
                                // the field go to the end.
                                pos = _ConferenceMicrophone.IndexOf(_PeripheralPNPData);
                                if (pos != -1)
                                {
                                    _ConferenceMicrophone[pos] = _PeripheralPNPData;
                                }
                                else
                                {
                                    _ConferenceMicrophone.Add(_PeripheralPNPData);
                                }
                            }


                            break;
                        // The conference speaker field gets the same reset and three-pass
                        // reconcile as the microphone case.
                        case PeripheralType.ConfSpeaker:
                            if (data.Count == 0)
                            {
                                _ConferenceSpeaker = new List<PeripheralPNPData>();
                            }
                            PeripheralPNPDataList = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData _PeripheralPNPData in _ConferenceSpeaker)
                            {
                                pos = data.IndexOf(_PeripheralPNPData);
                                if (pos == -1)
                                {
                                    PeripheralPNPDataList.Add(_PeripheralPNPData);
                                }

                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in PeripheralPNPDataList)
                            {
                                _ConferenceSpeaker.Remove(_PeripheralPNPData);
                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in data)
                            {
                                pos = _ConferenceSpeaker.IndexOf(_PeripheralPNPData);
                                if (pos != -1)
                                {
                                    _ConferenceSpeaker[pos] = _PeripheralPNPData;
                                }
                                else
                                {
                                    _ConferenceSpeaker.Add(_PeripheralPNPData);
                                }
                            }
                            break;
                        // The default speaker field is reconciled the same way against the query
                        // result.
                        case PeripheralType.Speaker:
                            if (data.Count == 0)
                            {
                                _DefaultSpeaker = new List<PeripheralPNPData>();
                            }
                            PeripheralPNPDataList = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData _PeripheralPNPData in _DefaultSpeaker)
                            {
                                pos = data.IndexOf(_PeripheralPNPData);
                                if (pos == -1)
                                {
                                    PeripheralPNPDataList.Add(_PeripheralPNPData);
                                }

                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in PeripheralPNPDataList)
                            {
                                _DefaultSpeaker.Remove(_PeripheralPNPData);
                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in data)
                            {
                                pos = _DefaultSpeaker.IndexOf(_PeripheralPNPData);
                                if (pos != -1)
                                {
                                    _DefaultSpeaker[pos] = _PeripheralPNPData;
                                }
                                else
                                {
                                    _DefaultSpeaker.Add(_PeripheralPNPData);
                                }
                            }
                            break;
                        // The content camera field is reconciled the same way. The factory sends
                        // at most one camera id here, so the field normally ends with zero or one
                        // entry unless the query returns more.
                        case PeripheralType.Camera:
                            if (data.Count == 0)
                            {
                                _ContentCamera = new List<PeripheralPNPData>();
                            }
                            PeripheralPNPDataList = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData _PeripheralPNPData in _ContentCamera)
                            {
                                pos = data.IndexOf(_PeripheralPNPData);
                                if (pos == -1)
                                {
                                    PeripheralPNPDataList.Add(_PeripheralPNPData);
                                }

                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in PeripheralPNPDataList)
                            {
                                _ContentCamera.Remove(_PeripheralPNPData);
                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in data)
                            {
                                pos = _ContentCamera.IndexOf(_PeripheralPNPData);
                                if (pos != -1)
                                {
                                    _ContentCamera[pos] = _PeripheralPNPData;
                                }
                                else
                                {
                                    _ContentCamera.Add(_PeripheralPNPData);
                                }
                            }
                            break;
                        // The console field is reconciled the same way against the data for the
                        // monitor names supplied by the factory.
                        case PeripheralType.CenterOfRoomConsole:
                            if (data.Count == 0)
                            {
                                _CenterOfRoomConsole = new List<PeripheralPNPData>();
                            }
                            PeripheralPNPDataList = new List<PeripheralPNPData>();
                            foreach (PeripheralPNPData _PeripheralPNPData in _CenterOfRoomConsole)
                            {
                                pos = data.IndexOf(_PeripheralPNPData);
                                if (pos == -1)
                                {
                                    PeripheralPNPDataList.Add(_PeripheralPNPData);
                                }

                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in PeripheralPNPDataList)
                            {
                                _CenterOfRoomConsole.Remove(_PeripheralPNPData);
                            }
                            foreach (PeripheralPNPData _PeripheralPNPData in data)
                            {
                                pos = _CenterOfRoomConsole.IndexOf(_PeripheralPNPData);
                                if (pos != -1)
                                {
                                    _CenterOfRoomConsole[pos] = _PeripheralPNPData;
                                }
                                else
                                {
                                    _CenterOfRoomConsole.Add(_PeripheralPNPData);
                                }
                            }

                            break;

                    }
                   


                    
                }
               
            }
            catch (Exception ex)
            {
                LOG.Error("Exception while set Peripherals : " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the conference microphone.
        /// </summary>
        /// <param name="peripheral">The peripheral.</param>
        internal void SetConferenceMicrophone(List<string> peripheral)
        {
            // This local shadows the field of the same name, which is why the assignment at the
            // end uses this. If the getter returns null, the inner foreach throws a
            // NullReferenceException that this method does not catch.
            List<PeripheralPNPData> _ConferenceMicrophone = GetConferenceMicrophone();
            
            List<string> missingPeripherals = new List<string>();
            
            // For each requested name, every stored entry is scanned without an early exit, and
            // the name is kept only when no entry's DeviceName equals it.
            foreach (string str in peripheral)
            {
                bool bAvailable = false;
                foreach (PeripheralPNPData _PeripheralPNPData in _ConferenceMicrophone)
                {
                    if (_PeripheralPNPData.DeviceName == str)
                    {
                        bAvailable = true;
                    }
                }
                if (bAvailable == false)
                {
                    missingPeripherals.Add(str);
                }
            }
            // The field is replaced with data for the missing names alone, so entries that already
            // matched are not kept. For example, a stored [Mic A] with requested ["Mic A", "Mic
            // B"] leaves data for "Mic B" only; if every name is present, the query gets an empty
            // list.
            this._ConferenceMicrophone = WMIQueryProcess.GetPeripheralData(missingPeripherals, PeripheralType.Microphone, "UC");
        }

        /// <summary>
        /// Sets the conference speaker.
        /// </summary>
        /// <param name="peripheral">The peripheral.</param>
        internal void SetConferenceSpeaker(List<string> peripheral)
        {
            // Same missing-name filter as SetConferenceMicrophone, applied to conference speakers
            // and matched by DeviceName.
            List<PeripheralPNPData> _ConferenceSpeaker = GetConferenceSpeaker();
            List<string> missingPeripherals = new List<string>();
            foreach (string str in peripheral)
            {
                bool bAvailable = false;
                foreach (PeripheralPNPData _PeripheralPNPData in _ConferenceSpeaker)
                {
                    if (_PeripheralPNPData.DeviceName == str)
                    {
                        bAvailable = true;
                    }
                }
                if (bAvailable == false)
                {
                    missingPeripherals.Add(str);
                }
            }
            // The result replaces the field, so conference speakers that were already stored drop
            // out.
            this._ConferenceSpeaker = WMIQueryProcess.GetPeripheralData(missingPeripherals, PeripheralType.ConfSpeaker, "UC");
        }

        /// <summary>
        /// Sets the center of room console.
        /// </summary>
        /// <param name="peripheral">The peripheral.</param>
        internal void SetCenterOfRoomConsole(List<string> peripheral)
        {
            // Same filter for the center-of-room console, matched by DeviceName against the stored
            // entries.
            List<PeripheralPNPData> _CenterOfRoomConsole = GetCenterOfRoomConsole();
            List<string> missingPeripherals = new List<string>();
            foreach (string str in peripheral)
            {
                bool bAvailable = false;
                foreach (PeripheralPNPData _PeripheralPNPData in _CenterOfRoomConsole)
                {
                    if (_PeripheralPNPData.DeviceName == str)
                    {
                        bAvailable = true;
                    }
                }
                if (bAvailable == false)
                {
                    missingPeripherals.Add(str);
                }
            }
            // The console field ends up holding only the data returned for the names that were not
            // yet present.
            this._CenterOfRoomConsole = WMIQueryProcess.GetPeripheralData(missingPeripherals, PeripheralType.CenterOfRoomConsole, "UC");
        }

        /// <summary>
        /// Sets the content camera.
        /// </summary>
        /// <param name="peripheral">The peripheral.</param>
        internal void SetContentCamera(List<string> peripheral)
        {

            // Unlike the other setters, this one matches requested strings against DevicePnPID, so
            // the strings passed for cameras are expected to be PnP ids.
            List<PeripheralPNPData> _ContentCamera = GetContentCamera();
            List<string> missingPeripherals = new List<string>();
            foreach (string str in peripheral)
            {
                bool bAvailable = false;
                foreach (PeripheralPNPData _PeripheralPNPData in _ContentCamera)
                {
                        if (_PeripheralPNPData.DevicePnPID == str)
                    {
                        bAvailable = true;
                    }
                }
                if (bAvailable == false)
                {
                    missingPeripherals.Add(str);
                }
            }
            // The camera field is replaced by data for the ids that were not found, queried as
            // PeripheralType.Camera.
            this._ContentCamera = WMIQueryProcess.GetPeripheralData(missingPeripherals, PeripheralType.Camera, "UC");
        }

        /// <summary>
        /// Sets the default speaker.
        /// </summary>
        /// <param name="peripheral">The peripheral.</param>
        internal void SetDefaultSpeaker(List<string> peripheral)
        {

            // Same filter for the default speaker, matched by DeviceName.
            List<PeripheralPNPData> _DefaultSpeaker = GetDefaultSpeaker();
            List<string> missingPeripherals = new List<string>();
            foreach (string str in peripheral)
            {
                bool bAvailable = false;
                foreach (PeripheralPNPData _PeripheralPNPData in _DefaultSpeaker)
                {
                    if (_PeripheralPNPData.DeviceName == str)
                    {
                        bAvailable = true;
                    }
                }
                if (bAvailable == false)
                {
                    missingPeripherals.Add(str);
                }
            }
            // The default speaker field ends up holding only the data returned for the names that
            // were missing.
            this._DefaultSpeaker = WMIQueryProcess.GetPeripheralData(missingPeripherals, PeripheralType.Speaker, "UC");
        }

        

        /// <summary>
        /// Gets the conference microphone.
        /// </summary>
        /// <returns></returns>
        public override List<PeripheralPNPData> GetConferenceMicrophone()
        {
            // Returns the stored list object itself, so a caller that edits it changes this
            // baseline. A null return means the field was never set; the branches differ only in
            // what they log.
            if (_ConferenceMicrophone != null)
            {
                LOG.Debug("_ConferenceMicrophone is not null. Count = " + _ConferenceMicrophone.Count);
                return _ConferenceMicrophone;
            }
            LOG.Debug("_ConferenceMicrophone is null.");
            return null;
        }
        /// <summary>
        /// Gets the conference speaker.
        /// </summary>
        /// <returns></returns>
        public override List<PeripheralPNPData> GetConferenceSpeaker()
        {
            // Same pattern for conference speakers: the stored list itself, or null when the field
            // was never set.
            if (_ConferenceSpeaker != null)
            {
                LOG.Debug("_ConferenceSpeaker is not null. Count = " + _ConferenceSpeaker.Count);
                return _ConferenceSpeaker;
            }
            LOG.Debug("_ConferenceSpeaker is null.");
            return null;
        }
        /// <summary>
        /// Gets the default speaker.
        /// </summary>
        /// <returns></returns>
        public override List<PeripheralPNPData> GetDefaultSpeaker()
        {
            // Same pattern for the default speaker list.
            if (_DefaultSpeaker != null)
            {
                LOG.Debug("_DefaultSpeaker is not null. Count = " + _DefaultSpeaker.Count);
                return _DefaultSpeaker;
            }
            LOG.Debug("_DefaultSpeaker is null.");
            return null;
        }
        /// <summary>
        /// Gets the content camera.
        /// </summary>
        /// <returns></returns>
        public override List<PeripheralPNPData> GetContentCamera()
        {
            // Same pattern for the content camera list; a null here makes the factory's camera
            // lookup fall through to NotListed.
            if (_ContentCamera != null)
            {
                LOG.Debug("_ContentCamera is not null. Count = " + _ContentCamera.Count);
                return _ContentCamera;
            }
            LOG.Debug("_ContentCamera is null.");
            return null;
        }
        /// <summary>
        /// Gets the center of room console.
        /// </summary>
        /// <returns></returns>
        public override List<PeripheralPNPData> GetCenterOfRoomConsole()
        {
            // Same pattern for the center-of-room console list, the last one the factory's lookup
            // checks.
            if (_CenterOfRoomConsole != null)
            {
                LOG.Debug("_CenterOfRoomConsole is not null. Count = " + _CenterOfRoomConsole.Count);
                return _CenterOfRoomConsole;
            }
            LOG.Debug("_CenterOfRoomConsole is null.");
            return null;
        }
    }
}
