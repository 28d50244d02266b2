/*
 * Holds five lists of peripheral data, one for each peripheral role, and serializes them to JSON
 * under the short keys "1" to "5". Subclasses supply the application name and type, the
 * role-specific getters and SetPeripherals, while this base maps a PeripheralType to its list and
 * compares two trackers. Equals first checks the application type, then walks each list in a fixed
 * order and stops at the first mismatch. The copy constructor shares list instances with its
 * source instead of copying them, and SetBaselineDateTime stamps the current UTC time on the
 * instance.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PeripheralsSetting
{
    public abstract class SettingTracker : ISettingsTracker
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(SettingTracker));
        /// <summary>
        /// Has no JsonProperty attribute, so it is serialized under its own property name, unlike
        /// the five lists below.
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>
        /// The JSON key is the number, not the property name, so renaming a property leaves the
        /// JSON unchanged, but changing a number breaks data written with the old key.
        /// </summary>
        [JsonProperty("1")]
        public List<PeripheralPNPData> _ConferenceMicrophone { get; set; }
        [JsonProperty("2")]
        public List<PeripheralPNPData> _ConferenceSpeaker { get; set; }
        [JsonProperty("3")]
        public List<PeripheralPNPData> _DefaultSpeaker { get; set; }
        [JsonProperty("4")]
        public List<PeripheralPNPData> _ContentCamera { get; set; }
        [JsonProperty("5")]
        public List<PeripheralPNPData> _CenterOfRoomConsole { get; set; }
        public abstract BaselineType ApplicationName { get; set; }
        public abstract string ApplicationType { get; set; }
        public abstract List<PeripheralPNPData> GetCenterOfRoomConsole();
        public abstract List<PeripheralPNPData> GetConferenceMicrophone();
        public abstract List<PeripheralPNPData> GetConferenceSpeaker();
        public abstract List<PeripheralPNPData> GetContentCamera();
        public abstract List<PeripheralPNPData> GetDefaultSpeaker();
        public abstract void SetPeripherals(PeripheralType type, List<string> peripheral);
        /// <summary>
        /// Returns the tracker's own list instance, not a copy, so a caller that adds to or clears
        /// the result changes this tracker. Any PeripheralType outside the five cases falls through
        /// to the final null.
        /// </summary>
        internal List<PeripheralPNPData> GetPeripherals(PeripheralType type)
        {
            try
            {
                switch (type)
                {
                    case PeripheralType.Microphone:
                        return this._ConferenceMicrophone;
                    case PeripheralType.ConfSpeaker:
                        return this._ConferenceSpeaker;
                    case PeripheralType.Speaker:
                        return this._DefaultSpeaker;
                    case PeripheralType.Camera:
                        return this._ContentCamera;
                    case PeripheralType.CenterOfRoomConsole:
                        return this._CenterOfRoomConsole;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                LOG.Error("Exception while GetPeripherals: " + e.Message);
                return null;
            }
            return null;
        }


        /// <summary>
        /// Starting every list empty rather than null lets Equals and GetPeripherals work on a
        /// fresh instance without null checks.
        /// </summary>
        public SettingTracker()
        {
            _ConferenceMicrophone = new List<PeripheralPNPData>();
            _ConferenceSpeaker = new List<PeripheralPNPData>();
            _DefaultSpeaker = new List<PeripheralPNPData>();
            _ContentCamera = new List<PeripheralPNPData>();
            _CenterOfRoomConsole = new List<PeripheralPNPData>();
        }


        /// <summary>
        /// The lists are shared by reference, so a later change through either tracker shows up in
        /// both. DateTime is not copied and keeps its default value.
        /// </summary>
        public SettingTracker(SettingTracker tracker)
        {
            this._ConferenceMicrophone = tracker._ConferenceMicrophone;
            this._ConferenceSpeaker = tracker._ConferenceSpeaker;
            this._DefaultSpeaker = tracker._DefaultSpeaker;
            this._ContentCamera = tracker._ContentCamera;
            this._CenterOfRoomConsole = tracker._CenterOfRoomConsole;
        }

        /// <summary>
        /// Serializes the runtime object's public properties, including DateTime and the subclass's
        /// ApplicationName and ApplicationType, with each list under its numeric key.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Compares ApplicationType and the five lists only, so two trackers with different
        /// DateTime or ApplicationName values can still be equal. Lists must match in order: [A, B]
        /// and [B, A] are unequal even though they hold the same items.
        /// </summary>
        public bool Equals(SettingTracker other)
        {
            bool @equals = true;

            if (other == null)
            {
                return false;
            }

            /* Check each and every property*/

            if (!this.ApplicationType.Equals(other.ApplicationType))
            {
                return false;
            }

            try
            {
                // A count mismatch ends the comparison at once. For example, 2 microphones here
                // against 3 in the other tracker returns false without comparing any element.
                if (this._ConferenceMicrophone.Count() == other._ConferenceMicrophone.Count())
                {
                    for (int i = 0; i < this._ConferenceMicrophone.Count; i++)
                    {
                        // Each element is compared with its own Equals, index by index, and the
                        // first false returns immediately.
                        if ((!this._ConferenceMicrophone[i].Equals(other._ConferenceMicrophone[i])))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                if (this._ConferenceSpeaker.Count() == other._ConferenceSpeaker.Count())
                {
                    for (int i = 0; i < this._ConferenceSpeaker.Count; i++)
                    {
                        if (!this._ConferenceSpeaker[i].Equals(other._ConferenceSpeaker[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                if (this._DefaultSpeaker.Count() == other._DefaultSpeaker.Count())
                {
                    for (int i = 0; i < this._DefaultSpeaker.Count; i++)
                    {
                        if (!this._DefaultSpeaker[i].Equals(other._DefaultSpeaker[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                if (this._ContentCamera.Count() == other._ContentCamera.Count())
                {
                    for (int i = 0; i < this._ContentCamera.Count; i++)
                    {
                        if (!this._ContentCamera[i].Equals(other._ContentCamera[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                if (this._CenterOfRoomConsole.Count() == other._CenterOfRoomConsole.Count())
                {
                    for (int i = 0; i < this._CenterOfRoomConsole.Count; i++)
                    {
                        if (!this._CenterOfRoomConsole[i].Equals(other._CenterOfRoomConsole[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

            }

            catch (Exception ex)
            {
                // A failure anywhere in the comparison, such as a list set to null on either side,
                // is logged and reported as not equal instead of being thrown to the caller.
                @equals = false;
                LOG.Error("Exception while Equals() method of SettingTracker class : " + ex.Message);
            }

            // Still true here only when all five lists passed both the count check and the element
            // checks.
            return @equals;
        }

        public void SetBaselineDateTime()
        {
            LOG.Debug("SetBaseline DateTime");
            // Uses UTC, so the stamp does not depend on the machine's time zone.
            this.DateTime = System.DateTime.UtcNow;
        }
    }
}
