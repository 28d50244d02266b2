using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Helper
{
    /// <summary>
    /// Keeps a provider's saved entries in its folder under the provider data folder, one file a
    /// day, one JSON entry a line.
    /// </summary>
    public class PnPMonitorHelper
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(PnPMonitorHelper));
        private static readonly object _fileMutex = new object();

        private const string EntriesExtension = ".entries";
        private const string BaselineFileName = "Baseline.json";

        private readonly string _name;
        private readonly string _dateFormat;

        public PnPMonitorHelper(string name) : this(name, "yyyyMMdd")
        {
        }

        public PnPMonitorHelper(string name, string dateFormat)
        {
            _name = name;
            _dateFormat = dateFormat;
        }

        private string Folder => Path.Combine(TouchpointAnalyticsClientConstants.ProviderDataFolderPath, _name);

        private string TodaysFile => Path.Combine(Folder, DateTime.Now.ToString(_dateFormat) + EntriesExtension);

        /// <summary>
        /// Appends the entry to the current day's file.
        /// </summary>
        public void SaveEntry(string json)
        {
            lock (_fileMutex)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(TodaysFile, json + Environment.NewLine);
            }
        }

        /// <summary>
        /// Returns today's entries and removes them (the caller saves again those it could not
        /// send), and deletes the files of earlier days.
        /// </summary>
        public List<string> GetTodaysEntriesAndDelOldData()
        {
            var entries = new List<string>();
            lock (_fileMutex)
            {
                if (!Directory.Exists(Folder))
                {
                    return entries;
                }

                var todaysFile = TodaysFile;
                foreach (var file in Directory.GetFiles(Folder, "*" + EntriesExtension))
                {
                    try
                    {
                        if (file == todaysFile)
                        {
                            entries.AddRange(File.ReadAllLines(file).Where(line => !string.IsNullOrWhiteSpace(line)));
                        }
                        else
                        {
                            LOG.Info("Deleting saved entries of an earlier day: " + file);
                        }
                        File.Delete(file);
                    }
                    catch (Exception e)
                    {
                        LOG.Warn("Error while reading saved entries of " + file, e);
                    }
                }
            }
            return entries;
        }

        /// <summary>
        /// Deletes the provider's baseline snapshot file where there is one.
        /// </summary>
        public void DeleteBaseLine()
        {
            lock (_fileMutex)
            {
                var baseline = Path.Combine(Folder, BaselineFileName);
                if (File.Exists(baseline))
                {
                    File.Delete(baseline);
                }
            }
        }

        /// <summary>
        /// The device's properties from the Win32_PnPEntity method GetDeviceProperties, as key
        /// name -> data; empty where the device is gone.
        /// </summary>
        public static Dictionary<string, object> GetDeviceProperties(ManagementBaseObject device, string[] keys)
        {
            var result = new Dictionary<string, object>();
            var deviceId = device.GetPropertyValue("DeviceID")?.ToString() ?? string.Empty;
            var query = new ProviderDataQuery("SELECT * FROM Win32_PnPEntity WHERE DeviceID = '"
                                              + WMIQueries.EscapeWqlString(deviceId) + "'");
            if (!query.MoveNext())
            {
                return result;
            }

            var args = new object[] { keys, null };
            if (Convert.ToUInt32(query.InvokeMethod("GetDeviceProperties", args)) == 0)
            {
                foreach (var property in (ManagementBaseObject[])args[1] ?? new ManagementBaseObject[0])
                {
                    var data = property.GetPropertyValue("Data");
                    if (data != null)
                    {
                        result[property.GetPropertyValue("KeyName").ToString()] = data;
                    }
                }
            }
            return result;
        }
    }
}
