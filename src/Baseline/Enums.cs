/*
 * Declares the application kinds a baseline is built for, and a peripheral enum whose values 1 to
 * 6 and descriptions match PeripheralType in the Properties namespace.
 */
using System.ComponentModel;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Baseline
{
    // enum BaselineType
    public enum BaselineType
    {
        MTR,
        ZR,
        UC
    }

    // enum Peripherals
    public enum Peripherals
    {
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
}
