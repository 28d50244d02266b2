/*
 * Sorts Windows plug-and-play devices into peripheral types and decides whether this machine and
 * its configuration qualify for the CaaS features. Lookups fall back to built-in defaults when the
 * configuration file has no entry. PeripheralInfo reads lists and strings from TaConfigurationFile
 * and checks a WMI device's PNPClass, Name, DeviceID and parent ID against them in a fixed order,
 * giving a PeripheralType, or NotListed when nothing matches or an error occurs. It also keeps the
 * static DefaultPeripherals map of the selected device per type, written only through
 * UpdateDictionary. SliceLoader reads the system model through WMI and the CaaS switches from
 * configuration. IsCaaSDevice sets PeripheralInfo.IsSliceModelSupported as a side effect, and most
 * methods log their own exceptions and return a default instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.MTR;
using static IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner.MTRPipeClientRunner;
namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties
{

    // Make this class internal to protect clash with any other projects
    // That use IXVEVO.TouchpointAnalityicsClient.Commons library
    // Any clients using that library should not notice this class - hence it being internal
    internal class PeripheralInfo
    {
        #region Fields
        private static readonly ILog LOG = LogManager.GetLogger(typeof(PeripheralInfo));//log file variable
        /// <summary>
        /// Written only by SliceLoader.IsCaaSDevice, from whether the system model matches the
        /// slice model list, so it stays false until that method has run.
        /// </summary>
        public static bool IsSliceModelSupported = false;
        /// <summary>
        /// Current default device per PeripheralType, kept by UpdateDictionary. Shared by all
        /// callers as static state.
        /// </summary>
        public static Dictionary<PeripheralType, string> DefaultPeripherals= new Dictionary<PeripheralType, string>();
        #endregion Fields

        #region read from ini

        /// <summary>
        /// Returns the text of the enum member's DescriptionAttribute, or the member name when it
        /// has none. Any failure in the reflection lookup is logged and gives an empty string
        /// rather than an exception.
        /// </summary>
        private static string GetEnumDescription(Enum value)
        {
            try
            {
                // GetField looks up the member by its name, so the attribute is read from the
                // declared enum field that matches value.
                var attributes =
                value.GetType()
                   .GetField(value.ToString())
                   .GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
                if (attributes != null && attributes.Any())
                {
                    return attributes.First().Description;
                }

                return value.ToString();
            }
            catch (Exception e)
            {
                LOG.Warn("GetEnumDescription : " + e.Message + " for Enum " + value.ToString());
            }
            return "";

        }

        /// <summary>
        /// Reads a string list for a configuration key. Built-in defaults are added only when
        /// ReadList returns null, and only for the three keys tested below, so any other
        /// unconfigured key gives an empty array.
        /// </summary>
        private static string[] _supportedPNPIDs(string field)
        {
            List<string> list = new List<string>();
            try
            {
                // If this throws, list keeps its initial empty, non-null value, so the null test
                // below is false and no defaults are added.
                list = TaConfigurationFile.Instance.ReadList<string>(field);
            }
            catch (Exception e)
            {
                string msg = "Error while getting _supportedPNPIDs : " + e.Message;
                LOG.Warn(msg);
            }

            try
            { 
                // An empty configured list is not null, so it stays empty and suppresses the
                // defaults.
                if (list == null)
                {
                    list = new List<string>();
                    if (field == "CaaS.CenterOfRoomDisplay.HardwareID")
                    {
                        list.Add("MONITOR\\HPN3567");
                    }
                    if (field == "CaaS.Audio.Microphone.DeviceID")
                    {
                        list.Add(@"SWD\MMDEVAPI\{0.0.1.00000000}.");
                    }

                    if (field == "CaaS.Audio.Speaker.DeviceID")
                    {
                        list.Add(@"SWD\MMDEVAPI\{0.0.0.00000000}.");
                    }
                }
            }
            catch (Exception e)
            {
                string msg = "Error while adding default _supportedPNPIDs : " + e.Message;
                LOG.Warn(msg);
            }

            return list.ToArray();
        }


        /// <summary>
        /// Reads one configuration string, and when the result is null or empty it substitutes a
        /// built-in class name for the three PNPClass keys below. For any other key the result is
        /// what ReadString gave (possibly null), or an empty string when the instance is null or
        /// the read throws.
        /// </summary>
        public static string ConfigValue(string field)
        {
            string value = "";
            try
            {
                TaConfigurationFile Config = TaConfigurationFile.Instance;

                if (Config != null)
                {
                    // This inner catch lets a failed read fall through to the defaults below,
                    // where the outer catch would skip them.
                    try
                    {
                        value = Config.ReadString(field);
                    }
                    catch (Exception e)
                    {
                        string msg = "Error while ReadString of ConfigValue : " + e.Message;
                        LOG.Warn(msg);
                    }
                }
                if (value == null || value == "")
                {
                    if (field == "CaaS.Camera.PNPClass")
                    {
                        // Uses the enum member name, the same text GetPeripheralType compares a
                        // device's PNPClass with when it detects cameras.
                        value = PeripheralName.Camera.ToString();
                    }

                    if (field == "CaaS.CenterOfRoomDisplay.PNPClass")
                    {
                        value = "Monitor";
                    }

                    if (field == "CaaS.Audio.PNPClass")
                    {
                        value = "AudioEndpoint";
                    }
                }
            }
            catch (Exception e)
            {
                string msg = "Exception while reading ConfigValue : " + e.Message;
                LOG.Warn(msg);
            }
            return value;
        }


        /// <summary>
        /// Returns the configured list for a key when ReadList gives non-null. Otherwise it returns
        /// a one-element array whose element is chosen by substring tests on the key, with later
        /// tests overriding earlier ones. A key that matches none of the four keeps the element set
        /// first, which is the same ID as the microphone key's default. The catch repeats the same
        /// selection, so a throwing read and a missing entry give the same result.
        /// </summary>
        public static string[] _supportedIDs(string value)
        {
            string[] supported_Ids = new[] { @"SWD\MMDEVAPI\{0.0.1.00000000}." };
            try
            {
                List<string> list = TaConfigurationFile.Instance.ReadList<string>(value);

                // An empty configured list is returned as an empty array, so every match against
                // it fails.
                if (list != null)
                {
                    return list.ToArray();
                }

                // Contains rather than equality, so any key string that includes one of these
                // names, for instance with a prefix, also selects that default.
                if (value.Contains("CaaS.CenterOfRoomDisplay.HardwareID"))
                {
                    supported_Ids[0] = "MONITOR\\HPN3567";
                }

                if (value.Contains("CaaS.Audio.Microphone.DeviceID"))
                {
                    supported_Ids[0] = @"SWD\MMDEVAPI\{0.0.1.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.DeviceID"))
                {
                    supported_Ids[0] = @"SWD\MMDEVAPI\{0.0.0.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.ConfSpeaker.ParentPnPID"))
                {
                    supported_Ids[0] = @"USB\VID_03F0&PID_0168&MI_00\7&1ddabefc&0&0000";
                }

                return supported_Ids;
            }
            catch (Exception e)
            {
                LOG.Debug(string.Format("Exception getting {0} : {1}", value, e));


                if (value.Contains("CaaS.CenterOfRoomDisplay.HardwareID"))
                {
                    supported_Ids[0] = "MONITOR\\HPN3567";
                }

                if (value.Contains("CaaS.Audio.Microphone.DeviceID"))
                {
                    supported_Ids[0] = @"SWD\MMDEVAPI\{0.0.1.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.DeviceID"))
                {
                    supported_Ids[0] = @"SWD\MMDEVAPI\{0.0.0.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.ConfSpeaker.ParentPnPID"))
                {
                    supported_Ids[0] = @"USB\VID_03F0&PID_0168&MI_00\7&1ddabefc&0&0000";
                }


                return supported_Ids;
            }
        }

        /// <summary>
        /// Follows the same lookup and fallback as _supportedIDs, but its starting element is a
        /// monitor display name instead of an ID. A key that matches none of the four tests
        /// therefore returns that name.
        /// </summary>
        private static string[] _supportedMonitors(string value)
        {
            string[] supported_Monitors = new[] { "Generic PnP Monitor" };
            try
            {
                List<string> list = TaConfigurationFile.Instance.ReadList<string>(value);

                if (list != null)
                {
                    return list.ToArray();
                }

                if (value.Contains("CaaS.CenterOfRoomDisplay.HardwareID"))
                {
                    supported_Monitors[0] = "MONITOR\\HPN3567";
                }

                if (value.Contains("CaaS.Audio.Microphone.DeviceID"))
                {
                    supported_Monitors[0] = @"SWD\MMDEVAPI\{0.0.1.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.DeviceID"))
                {
                    supported_Monitors[0] = @"SWD\MMDEVAPI\{0.0.0.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.ConfSpeaker.ParentPnPID"))
                {
                    supported_Monitors[0] = @"USB\VID_03F0&PID_0168&MI_00\7&1ddabefc&0&0000";
                }


                return supported_Monitors;
            }
            catch (Exception e)
            {
                LOG.Debug(string.Format("Exception getting {0} : {1}", value, e));


                if (value.Contains("CaaS.CenterOfRoomDisplay.HardwareID"))
                {
                    supported_Monitors[0] = "MONITOR\\HPN3567";
                }

                if (value.Contains("CaaS.Audio.Microphone.DeviceID"))
                {
                    supported_Monitors[0] = @"SWD\MMDEVAPI\{0.0.1.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.DeviceID"))
                {
                    supported_Monitors[0] = @"SWD\MMDEVAPI\{0.0.0.00000000}.";
                }

                if (value.Contains("CaaS.Audio.Speaker.ConfSpeaker.ParentPnPID"))
                {
                    supported_Monitors[0] = @"USB\VID_03F0&PID_0168&MI_00\7&1ddabefc&0&0000";
                }

                return supported_Monitors;
            }
        }


        /// <summary>
        /// True when any supported ID for the configuration key is a substring of HWID, so a
        /// configured prefix matches every device ID that contains it. An empty list gives false,
        /// and a null HWID throws inside the loop, which is logged and also gives false.
        /// </summary>
        private static bool IsAudioSupported(string value, string HWID)
        {
            try
            {
                foreach (string supported_ID in _supportedIDs(value))
                {
                    if (HWID.Contains(supported_ID))
                    {
                        return true;
                    }

                }
            }
            catch (Exception e)
            {
                string msg = "IsAudioSupported : Error : " + e.Message;
                LOG.Warn(msg);
            }
            return false;
        }

        /// <summary>
        /// Applies two gates in order. The name in value must be in the supported monitor names,
        /// then HWID must equal, not merely contain, one of the center-of-room hardware IDs. Here
        /// value is a display name, not a configuration key as in IsAudioSupported.
        /// </summary>
        public static bool IsMonitorSupported(string value, string HWID)
        {
            try
            {
                // If this check throws, the catch logs it and the method goes on to the
                // hardware-ID gate, so only the ID decides.
                bool isModelEnabled = SliceLoader.IsMonitorNameSupported(value);
                if (!isModelEnabled)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                string msg = "IsMonitorSupported (MonitorNames): Error : " + e.Message;
                LOG.Warn(msg);
            }

            try
            {
                foreach (string supported_ID in _supportedIDs("CaaS.CenterOfRoomDisplay.HardwareID"))
                {
                    if (HWID == supported_ID)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                string msg = "IsMonitorSupported(Hardware IDs) : Error : " + e.Message;
                LOG.Warn(msg);
            }
            return false;
        }


        /// <summary>
        /// Checks a WMI device in order: Camera when PNPClass equals the Camera enum name;
        /// CenterOfRoomConsole when PNPClass equals the configured display class and Name is a
        /// supported monitor name; otherwise, for the audio endpoint class, Microphone, ConfSpeaker
        /// and Speaker in that order. Since ConfSpeaker is tested on the parent ID before Speaker,
        /// a device under a configured parent counts as ConfSpeaker even if its own ID is in the
        /// speaker list. Anything else, or any exception, gives NotListed.
        /// </summary>
        public static PeripheralType GetPeripheralType(ManagementBaseObject device, string parentID = "temp")
        {
            LOG.Info("Get Peripheral type-Begin");
            try
            {
                #region Update from config file
                //Based on config file
                //  Description
                //  PNPClass
                //  Device ID
                string deviceID = device.GetPropertyValue("DeviceID")?.ToString();
                // Holds the device Name, not its class; the monitor-name check and the log lines
                // use this value.
                string pnpClass = device.GetPropertyValue("Name")?.ToString();
                LOG.Warn("Peripheral Name : " + pnpClass);

                // The Description text of PeripheralParameter.AudioEndpoint, or its member name
                // when it has none, is the PNPClass that routes a device into the audio checks.
                string descriptionConfig = GetEnumDescription(PeripheralParameter.AudioEndpoint);
                string pnpClassConfig = ConfigValue("CaaS.CenterOfRoomDisplay.PNPClass");
                if (pnpClassConfig == null)
                {
                    pnpClassConfig = GetEnumDescription(PeripheralParameter.Monitor);
                }
                // There is no null-conditional here: a device without a PNPClass value throws, and
                // the catch returns NotListed.
                string actual_pnpclass = device.GetPropertyValue("PNPClass").ToString();
                LOG.Warn("PNPClass : " + actual_pnpclass);

                if (ConfigValue("CaaS.Camera.PNPClass") == null)
                {
                    pnpClassConfig = PeripheralName.Camera.ToString();
                }

                if (PeripheralName.Camera.ToString() == actual_pnpclass)
                {
                    string msg = "Peripheral Type: Camera: " + pnpClass;
                    LOG.Info(msg);
                    return PeripheralType.Camera;
                }

                if (pnpClassConfig == actual_pnpclass)
                {
                    // A display whose class matches but whose Name is not in the supported list
                    // does not return here. It falls through to the audio checks below.
                    bool _IsMonitorSupport = SliceLoader.IsMonitorNameSupported(pnpClass);

                    if (_IsMonitorSupport)
                    {
                        string msg = "Peripheral Type: Center Room Of Console: " + pnpClass;
                        LOG.Info(msg);
                        return PeripheralType.CenterOfRoomConsole;
                    }
                }

                if (descriptionConfig == actual_pnpclass)
                {
                    // Example: an audio endpoint whose DeviceID contains a configured microphone
                    // ID returns Microphone before its parent ID is looked at.
                    if (IsAudioSupported("CaaS.Audio.Microphone.DeviceID", deviceID))
                    {
                        string msg = "Peripheral Type: Microphone of device : " + pnpClass;
                        LOG.Info(msg);
                        return PeripheralType.Microphone;
                    }

                    // This uses parentID, not deviceID, and a substring match, so any child of a
                    // configured parent device matches.
                    if (IsAudioSupported("CaaS.Audio.Speaker.ConfSpeaker.ParentPnPID", parentID))
                    {
                        string msg = "Peripheral Type: Conference Speaker of device : " + pnpClass;
                        LOG.Info(msg);
                        return PeripheralType.ConfSpeaker;
                    }

                    if (IsAudioSupported("CaaS.Audio.Speaker.DeviceID", deviceID))
                    {
                        string msg = "Peripheral Type: Default Speaker of device : " + pnpClass;
                        LOG.Info(msg);
                        return PeripheralType.Speaker;
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                string msg = "GetPeripheralType : " + e.Message;
                LOG.Warn(msg);
            }
            return PeripheralType.NotListed;
        }
        /// <summary>
        /// Uses the same order as the WMI overload but works from plain strings and has no display
        /// branch. It can return only Camera, Microphone, ConfSpeaker, Speaker or NotListed, and it
        /// logs nothing when it succeeds. A null DevicePnPID makes both device-ID checks false
        /// through IsAudioSupported's catch, leaving only the parent-ID check.
        /// </summary>
        public static PeripheralType GetPeripheralType(string PNPClass,string DevicePnPID=null, string parentID = "temp")
        {
            try
            {
                #region Update from config file
                //Based on config file
                //  Description
                //  PNPClass
                //  Device ID

                string descriptionConfig = GetEnumDescription(PeripheralParameter.AudioEndpoint);
                string pnpClassConfig = ConfigValue("CaaS.CenterOfRoomDisplay.PNPClass");
                if (pnpClassConfig==null)
                {
                    pnpClassConfig = GetEnumDescription(PeripheralParameter.Monitor);
                }

                if (ConfigValue("CaaS.Camera.PNPClass") == null)
                {
                    pnpClassConfig = PeripheralName.Camera.ToString();
                }

                // Matched on the class string alone: every device reported with the Camera class
                // counts as Camera, with no ID list.
                if (PeripheralName.Camera.ToString() == PNPClass)
                {
                    return PeripheralType.Camera;
                }

                if (descriptionConfig == PNPClass)
                {
                    
                    if (IsAudioSupported("CaaS.Audio.Microphone.DeviceID", DevicePnPID))
                    {
                        return PeripheralType.Microphone;
                    }

                    if (IsAudioSupported("CaaS.Audio.Speaker.ConfSpeaker.ParentPnPID", parentID))
                    {
                        return PeripheralType.ConfSpeaker;
                    }

                    if (IsAudioSupported("CaaS.Audio.Speaker.DeviceID", DevicePnPID))
                    {
                        return PeripheralType.Speaker;
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                string msg = "Exception while GetPeripheralType : " + e.Message;
                LOG.Warn(msg);
            }
            return PeripheralType.NotListed;
        }

        /// <summary>
        /// True only when the WMI system model equals the literal below exactly, with case and
        /// spacing included. Any other model, an empty model or a failure gives false.
        /// </summary>
        public static bool IsZoomRoomDevice()
        {
            try
            {
                string model = SliceLoader.GetModelNameFromSystemInfo();
                if (model == "IXVEVO EliteDesk 800 G6 Desktop Mini PC")
                {
                    
                    LOG.Warn("IsZoomRoomDevice : true...");
                    return true;
                }

                LOG.Warn("IsZoomRoomDevice : false...");
                return false;
            }
            catch (Exception e)
            {
                LOG.Error("Exception while Invoking IsZoomRoomDevice ...: " + e.Message);
            }
            LOG.Warn("IsZoomRoomDevice : false...");
            return false;
        }

        /// <summary>
        /// Writes each DefaultPeripherals entry to the log. A null stored value throws on ToString
        /// and stops the listing at that entry; the catch logs it.
        /// </summary>
        public static void PeripheralsSlot()
        {
            LOG.Warn("Peripherals Slot:");
            try
            {
                foreach (KeyValuePair<PeripheralType, string> entry in DefaultPeripherals)
                {
                    LOG.Warn(entry.Key.ToString() + " : " + entry.Value.ToString());
                }
            }
            catch (Exception e)
            {
                LOG.Warn("PeripheralsSlot : " + e.Message);
            }
        }
        #endregion Install

        /// <summary>
        /// Copies four selections from _SubscribeResponse, brought in by the static using of
        /// MTRPipeClientRunner, into DefaultPeripherals. The communications render device goes to
        /// ConfSpeaker, the default render device to Speaker, the communications capture device to
        /// Microphone and the content camera to Camera. A null setting stores an empty string, so
        /// after success all four slots exist. The method returns false when the response is null
        /// or any step throws, such as a null link in the response chain, and the slots are logged
        /// only on success.
        /// </summary>
        public static bool UpdateMTRBaseline(MTR_SubscribeResponse device)
        {
            LOG.Info("UpdateMTRBaseline -Begin");
            try
            {
                // Checking whether if device is null
                if (_SubscribeResponse == null)
                {
                    LOG.Error("UpdateMTRBaseline: _SubscribeResponse is empty.");
                    return false;
                }

                if (_SubscribeResponse.response.data.currentState.settings.audioRenderCommunicationsDevice != null)
                {
                    UpdateDictionary(PeripheralType.ConfSpeaker, _SubscribeResponse.response.data.currentState.settings.audioRenderCommunicationsDevice);
                }
                else
                {
                    // An empty string rather than removing the entry, so the slot still exists and
                    // a later real value is logged as a change from empty.
                    UpdateDictionary(PeripheralType.ConfSpeaker, "");
                }


                //Speaker device
                if (_SubscribeResponse.response.data.currentState.settings.audioRenderDefaultDevice != null)
                {
                    UpdateDictionary(PeripheralType.Speaker, _SubscribeResponse.response.data.currentState.settings.audioRenderDefaultDevice);
                }
                else
                {
                    UpdateDictionary(PeripheralType.Speaker, "");
                }


                if (_SubscribeResponse.response.data.currentState.settings.audioCaptureCommunicationsDevice != null)
                {
                    UpdateDictionary(PeripheralType.Microphone, _SubscribeResponse.response.data.currentState.settings.audioCaptureCommunicationsDevice);
                }
                else
                {
                    UpdateDictionary(PeripheralType.Microphone, "");
                }

                //Camera
                if (_SubscribeResponse.response.data.currentState.settings.contentCameraId != null)
                {
                    UpdateDictionary(PeripheralType.Camera, _SubscribeResponse.response.data.currentState.settings.contentCameraId);
                }
                else
                {
                    UpdateDictionary(PeripheralType.Camera, "");
                    LOG.Error("Camera is not selected in the settings. Getting null values for camera.");
                }

            }
            catch (Exception e)
            {
                LOG.Error("Exception while UpdateMTRBaseline : " + e.Message);
                return false;
            }
            LOG.Info("UpdateMTRBaseline : End");
            PeripheralsSlot();

            return true;

        }

        /// <summary>
        /// A speaker is stored in both the Speaker and ConfSpeaker slots so the two agree.
        /// UpdateDictionary catches its own errors, so this returns true even when nothing was
        /// stored.
        /// </summary>
        public static bool SetPeripheralZoomRoomsBaseline(PeripheralType type, string sDeviceName)
        {
            LOG.Info("SetPeripheralZoomRoomsBaseline : Begin");
            try
            {
                UpdateDictionary(type, sDeviceName);

                if (type == PeripheralType.Speaker)
                {
                    UpdateDictionary(PeripheralType.ConfSpeaker, sDeviceName);
                }

            }
            catch (Exception e)
            {
                LOG.Error("Exception while SetPeripheralZoomRoomsBaseline : " + e.Message);
                return false;
            }
            LOG.Info("SetPeripheralZoomRoomsBaseline : End");
            return true;
        }

        /// <summary>
        /// Adds the type when it is absent, and replaces and logs the value when it differs; an
        /// equal value is left alone without logging. With a null peripheral, an existing entry
        /// makes Equals throw, which is logged and leaves the entry unchanged, while a missing
        /// entry stores null.
        /// </summary>
        public static void UpdateDictionary(PeripheralType type, string peripheral)
        {
            try
            {
                string value;
                if (DefaultPeripherals.TryGetValue(type, out value))
                {
                    // The comparison is ordinal and case-sensitive, so a name differing only in
                    // case counts as a change and is logged.
                    if (peripheral.Equals(value))
                    {
                        return;
                    }
                    else
                    {
                        DefaultPeripherals[type] = peripheral;
                        LOG.Warn(string.Format("Peripheral Type {0} is changed from {1} to {2}", type, value, peripheral));
                    }
                }
                else
                {
                    DefaultPeripherals.Add(type, peripheral);
                }
            }
            catch(Exception e)
            {
                LOG.Warn("Exception while UpdateDictionary : " + e.Message);
            }
            
        }


    }


    /// <summary>
    /// Reads the system model through WMI and compares it with configured model lists, and reads
    /// the CaaS switches from TaConfigurationFile. Each list reader returns a one-element built-in
    /// array when its key has no entry or the read fails.
    /// </summary>
    public class SliceLoader
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(SliceLoader));//log file variable


        /// <summary>
        /// Takes the Model of the first Win32_ComputerSystem instance whose value is non-empty;
        /// later instances are skipped once one is found. On an error the message is logged and the
        /// value read so far is returned.
        /// </summary>
        public static string GetModelNameFromSystemInfo()
        {
            String systemModel = "";
            try
            {
                ManagementClass wmi = new ManagementClass("Win32_ComputerSystem");

                foreach (ManagementObject mo in wmi.GetInstances())
                {
                    if (systemModel.Equals(string.Empty))
                    {
                        systemModel = mo.GetPropertyValue("Model")?.ToString();
                    }
                }
                if (systemModel.Equals(string.Empty))
                {
                    return systemModel;
                }
            }
            catch (Exception e)
            {
                LOG.Error("Error while getting periphrals info by using Device ID. Error Message: " + e.Message + e.StackTrace + e.InnerException);
            }

            return systemModel;
        }

        /// <summary>
        /// Returns the configured CaaS.SupportedSliceModels list, or the single built-in model name
        /// when the key has no entry or the read throws. It logs which list is in use.
        /// </summary>
        private static String[] _supportedSliceModelNames()
        {
            string[] supported_names = new[] {"IXVEVO Elite Slice G2"};
            try
            {
                List<string> list = TaConfigurationFile.Instance.ReadList<string>("CaaS.SupportedSliceModels");
                if (list != null)
                {
                    LOG.Info("supportedList : " + string.Join(",", list.ToArray()));
                    return list.ToArray();
                }
                LOG.Info("supportedList : " + string.Join(",", supported_names));
                return supported_names;
            }
            catch (Exception e)
            {
                LOG.Debug(string.Format("Exception getting _supportedSliceModelNames : {0}", e));
            }

            LOG.Debug("Supported manufacturers : " + String.Join(",", supported_names));
            return supported_names;
        }

        /// <summary>
        /// Works like _supportedSliceModelNames but reads CaaS.SupportedNonSliceModels. Its
        /// built-in fallback is the same single model name, so with neither key configured both
        /// lists agree.
        /// </summary>
        private static String[] _supportedNonSliceModelNames()
        {
            string[] supported_names = new[] {"IXVEVO Elite Slice G2"};
            try
            {
                List<string> list = TaConfigurationFile.Instance.ReadList<string>("CaaS.SupportedNonSliceModels");
                if (list != null)
                {
                    LOG.Info("supportedList : " + string.Join(",", list.ToArray()));
                    return list.ToArray();
                }
                LOG.Info("supportedList : " + string.Join(",", supported_names));
                return supported_names;
            }
            catch (Exception e)
            {
                LOG.Debug(string.Format("Exception getting _supportedSliceModelNames : {0}", e));
            }

            LOG.Debug("Supported manufacturers : " + String.Join(",", supported_names));
            return supported_names;
        }

        /// <summary>
        /// Reads the same CaaS.SupportedSliceModels key as _supportedSliceModelNames, without
        /// logging the list, so ZR support follows the slice model list.
        /// </summary>
        private static String[] _ZRsupportedSystemNames()
        {
            string[] supported_names = new[] { "IXVEVO Elite Slice G2" };
            try
            {
                List<string> list = TaConfigurationFile.Instance.ReadList<string>("CaaS.SupportedSliceModels");
                if (list != null)
                {
                    return list.ToArray();
                }
                return supported_names;
            }
            catch (Exception e)
            {
                LOG.Debug(string.Format("Exception getting _ZRsupportedSystemNames : {0}", e));
            }

            LOG.Debug("Supported manufacturers : " + String.Join(",", supported_names));
            return supported_names;
        }

        /// <summary>
        /// Also reads CaaS.SupportedSliceModels with the same default, so for a given configuration
        /// it returns the same list as _ZRsupportedSystemNames.
        /// </summary>
        private static String[] _MTRsupportedSystemNames()
        {
            string[] supported_names = new[] { "IXVEVO Elite Slice G2" };
            try
            {
                List<string> list = TaConfigurationFile.Instance.ReadList<string>("CaaS.SupportedSliceModels");
                if (list != null)
                {
                    return list.ToArray();
                }
                return supported_names;
            }
            catch (Exception e)
            {
                LOG.Debug(string.Format("Exception getting _ZRsupportedSystemNames : {0}", e));
            }

            LOG.Debug("Supported manufacturers : " + String.Join(",", supported_names));
            return supported_names;
        }



        /// <summary>
        /// Supported center-of-room display names from CaaS.CenterOfRoomDisplay.Name, or the single
        /// generic monitor name when that key is absent or unreadable.
        /// </summary>
        public static String[] _SupportedMonitorNames()
        {
            string[] default_supported_monitors = new[] { "Generic PnP Monitor" };
            try
            {
                List<string> list = TaConfigurationFile.Instance.ReadList<string>("CaaS.CenterOfRoomDisplay.Name");
                if (list != null)
                {
                    return list.ToArray();
                }
                return default_supported_monitors;
            }
            catch (Exception e)
            {
                LOG.Debug(string.Format("Exception getting _defaultSupportedMonitors : {0}", e));
            }

            LOG.Debug("Supported manufacturers : " + String.Join(",", default_supported_monitors));
            return default_supported_monitors;
        }
        /// <summary>
        /// Exact, case-sensitive match of a device Name against that list. Unlike the model checks
        /// below, a longer name that contains a supported one does not match.
        /// </summary>
        public static bool IsMonitorNameSupported (string sModelName)
        {
            foreach (string supported_name in _SupportedMonitorNames())
            {
                if (sModelName == supported_name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Substring match: a system model matches when it contains any supported name, so a
        /// supported "ABC" matches the model "ABC Plus". A null model throws here and the exception
        /// reaches the caller.
        /// </summary>
        public static bool IsSliceModelSupported(string sModelName)
        {
            foreach (string supported_name in _supportedSliceModelNames())
            {
                if (sModelName.Contains(supported_name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same substring rule, applied to the non-slice model list.
        /// </summary>
        private static bool IsNonSliceModelSupported(string sModelName)
        {
            foreach (string supported_name in _supportedNonSliceModelNames())
            {
                if (sModelName.Contains(supported_name))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsSystemMTRSupported(string sModelName)
        {
            foreach (string supported_name in _MTRsupportedSystemNames())
            {
                if (sModelName.Contains(supported_name))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsSystemZRSupported(string sModelName)
        {
            foreach (string supported_name in _ZRsupportedSystemNames())
            {
                if (sModelName.Contains(supported_name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false at once when CaaS.available is explicitly false. Otherwise CaaS.Version2
        /// decides when it is true, and when it is false or missing, CaaS.Version1 decides. Missing
        /// keys, a null configuration or an exception give false. Example: available missing,
        /// Version2 false and Version1 true returns true.
        /// </summary>
        public static bool IsCaaSFeatureAvailable_and_Enabled()
        {
            bool caasFeature = false;
            try
            {
                TaConfigurationFile Config = TaConfigurationFile.Instance;
                if (Config != null)
                {
                    Nullable<bool> isEnabled = null;
                    isEnabled = Config.ReadBool("CaaS.available");
                    // A missing CaaS.available key (no value) does not block the feature; only an
                    // explicit false does.
                    if (isEnabled.HasValue && Convert.ToBoolean(isEnabled) == false)
                    {
                        return false;
                    }

                    isEnabled = null;
                    isEnabled = Config.ReadBool("CaaS.Version2");
                    if (isEnabled.HasValue)
                    {
                        caasFeature = Convert.ToBoolean(isEnabled);

                    }

                    if (caasFeature == false)
                    {
                        isEnabled = null;
                        isEnabled = Config.ReadBool("CaaS.Version1");
                        if (isEnabled.HasValue)
                        {
                            caasFeature = Convert.ToBoolean(isEnabled);

                        }
                    }

                }

                return caasFeature;
            }
            catch (Exception e)
            {
                string msg = "Error while SliceLoader::IsCaaSFeatureEnabled.Error : " + e.Message;
                LOG.Warn(msg);
            }
            return caasFeature;


        }

        /// <summary>
        /// Returns the CaaS.Baseline value; a missing key, a null configuration or a read error
        /// gives false.
        /// </summary>
        public static bool IsBaselineEnabled()
        {
            bool isBaseline_By_Default = false;
            try
            {
                TaConfigurationFile Config = TaConfigurationFile.Instance;
                if (Config != null)
                {
                    Nullable<bool> isEnabled = new Nullable<bool>(false);
                    isEnabled = Config.ReadBool("CaaS.Baseline");
                    if (isEnabled.HasValue)
                    {
                        isBaseline_By_Default = Convert.ToBoolean(isEnabled);

                        if (isBaseline_By_Default == false)
                        {
                            return false;
                        }
                    }

                }

                return isBaseline_By_Default;
            }
            catch (Exception e)
            {
                string msg = "Error while SliceLoader::IsCaaSFeatureEnabled.Error : " + e.Message;
                LOG.Warn(msg);
            }
            return isBaseline_By_Default;
        }


        /// <summary>
        /// Returns CaaS.ZREnable, with false when the key is missing, the configuration is null or
        /// the read throws.
        /// </summary>
        public static bool IsZoomRoomEnabled()
        {
            bool value = false;
            try
            {
                TaConfigurationFile Config = TaConfigurationFile.Instance;
                if (Config != null)
                {
                    Nullable<bool> _value = null;
                    _value = Config.ReadBool("CaaS.ZREnable");
                    if (_value.HasValue)
                    {
                        value = Convert.ToBoolean(_value);
                    }
                }

                return value;
            }
            catch (Exception e)
            {
                string msg = "Error while SliceLoader::IsZoomRoomEnabled.Error : " + e.Message;
                LOG.Warn(msg);
            }
            return value;


        }
        /// <summary>
        /// Returns true only when the CaaS feature is enabled and the model matches the slice or
        /// the non-slice list. The ZR and MTR checks run after that match but do not change the
        /// result.
        /// </summary>
        public static bool IsCaaSDevice()
        {

            try
            {
                LOG.Info("IsCaaSDevice : Checking the device Model Name...");
                string model = GetModelNameFromSystemInfo();
                // Runs before the feature switches are read, so the shared flag is refreshed even
                // when CaaS turns out to be off.
                PeripheralInfo.IsSliceModelSupported = IsSliceModelSupported(model);
               
                if (IsCaaSFeatureAvailable_and_Enabled())
                {
                    if (PeripheralInfo.IsSliceModelSupported || IsNonSliceModelSupported(model))
                    {
                        if (!IsSystemZRSupported(model))
                        {
                            IsSystemMTRSupported(model);
                        }
                        return true;
                    }
                }

            }
            catch (Exception e)
            {
                // A null model makes the substring check at the top throw before the flag is
                // assigned. This catch turns that into false, and the flag keeps its previous
                // value.
                LOG.Error("Exception while Invoking CaaS event Loader ...: " + e.Message);

            }
            return false;
        }
    }
}
