/*
 * Enumerations shared by the client: event and config record kinds, peripheral types numbered 1 to
 * 6, peripheral display names numbered 0 to 4, detection statuses, and parameters used to identify
 * devices. Description attributes carry text forms, while the numeric values are what records
 * store.
 */
using System.ComponentModel;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties
{
    // Enum types
    public enum Types
    {
        [Description("MTREvent")]
        MTREvent = 0,

        [Description("MTR_Config")]
        MTR_Config = 1,

        [Description("ZoomRoomEvent")]
        ZoomRoomEvent = 2,

        [Description("ZoomRoomConfig")]
        ZoomRoomConfig = 3,

        [Description("CaaSEvent")]
        CaaSEvent = 4
    }

    // Peripheral object types
    public enum PeripheralType
    {
        /// <summary>
        /// Values 1 to 6 equal those of Baseline's Peripherals, so GetPeripheralData can cast this
        /// to the int held in PeripheralPNPData.PeripheralType.
        /// </summary>
        [Description("ConferenceMicrophone")]
        Microphone = 1,

        [Description("ConferenceSpeaker")]
        ConfSpeaker = 2,

        [Description("DefaultSpeaker")]
        Speaker = 3,

        [Description("Camera")]
        Camera = 4,

        [Description("CenterOfRoomConsole")]
        CenterOfRoomConsole = 5,

        [Description("")]
        NotListed = 6
    }

    // Peripheral Names as in CaaS Schema
    public enum PeripheralName
    {
        /// <summary>
        /// Numbered from 0 and in another order than PeripheralType; for example, Microphone is 0
        /// here but 1 there, and CenterOfRoomConsole is 3 here but 5 there, so casting an int
        /// between the two does not map like to like.
        /// </summary>
        [Description("Conference Microphone")]
        Microphone = 0,
        [Description("Conference Speaker")]
        ConfSpeaker = 1,
        [Description("Default Speaker")]
        Speaker = 2,
        [Description("Center of Room Console")]
        CenterOfRoomConsole = 3,
        [Description("Camera")]
        Camera = 4
    }

    // Peripheral status types
    public enum PeripheralStatus
    {
        /// <summary>
        /// GetPeripheralData stores ToString() of this enum, which yields the member name; every
        /// member name here matches its description text.
        /// </summary>
        [Description("detected")]
        detected = 1,

        [Description("missing")]
        missing = 2,

        [Description("error")]
        error = 3,

        [Description("removed")]
        removed = 4
    }

    public enum PeripheralParameter
    {
        [Description("Monitor")]
        Monitor = 1,
        [Description("MONITOR\\HPN3567")]
        MonitorID = 2,

        [Description("vid_03f0&pid_0e67")]
        USBingestHidDevice = 3,

        [Description("AudioEndpoint")]
        AudioEndpoint = 4,
        [Description("SWD\\MMDEVAPI\\{0.0.1.00000000}.")]
        MicrophoneDeviceID = 5,
        [Description("SWD\\MMDEVAPI\\{0.0.0.00000000}.")]
        SpeakerDeviceID = 6,

        [Description("Headphones")]
        Headphones = 7,
        [Description("Headset")]
        Headset = 8,
        [Description("Microphone")]
        ExternalMicrophone = 9
    }
}
