namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties
{
    // Make this class internal to protect clash with any other projects
    // That use IXVEVO.TouchpointAnalityicsClient.Commons library
    // Any clients using that library should not notice this class - hence it being internal
    internal class CaaSConstants
    {
        public const string MTR_Application = "MTR";
        public const string ZR_Application = "ZR";
        public const string UC_Application = "UC";

        public const string DATA_CLASS_DETECTED = "detected";
        public const string DATA_CLASS_MISSING = "missing";
        public static string PeripheralRootNull => @"HTREE\ROOT\0";
        /// <summary>
        /// This one is a mutable static, unlike the consts above. PnPDeviceDataClass defaults to
        /// MTR_Application instead.
        /// </summary>
        public static string ApplicationType = "UC";

        /// <summary>
        /// Same text as the built-in default model in SliceLoader's model lists.
        /// </summary>
        public const string SliceDeviceModel= "IXVEVO Elite Slice G2";

    }
}
