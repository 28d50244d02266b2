using System;
using System.IO;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Properties
{
    /// <summary>
    /// Where the providers keep their data and where the configuration file is; a host or a test
    /// may point either elsewhere.
    /// </summary>
    public static class TouchpointAnalyticsClientConstants
    {
        public static string ProviderDataFolderPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Provider Data");

        public static string ConfigurationFilePath { get; set; } =
            Path.Combine(AppContext.BaseDirectory, "TaConfigurationFile.json");
    }
}
