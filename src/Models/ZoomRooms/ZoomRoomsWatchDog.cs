/*
 * Watches the room app's viper.ini and, after each create, change or rename of it, rereads the
 * whole file, appends its MIC and SPK values to the two public lists and runs the callback given
 * to InitWatchDog. TaskToWatchINIFile blocks in a loop, so it belongs on its own task, after
 * InitWatchDog. Each read appends, so a value still in the file is added again at every change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.ZoomRooms
{
    /// <summary>
    /// Watches the room app's viper.ini. At each change it puts the microphone ("MIC=") and
    /// speaker ("SPK=") device names the file holds into the event lists and calls back.
    /// </summary>
    public class ZoomRoomsWatchDog
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(ZoomRoomsWatchDog));
        private const string INIFileName = "viper.ini";

        /// <summary>
        /// Null until InitWatchDog runs; the loop then skips the callback instead of failing.
        /// </summary>
        private Action _onChange;

        /// <summary>
        /// The folder that holds viper.ini, under the user's application data.
        /// </summary>
        public string ZoomRoomsINIPath { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZoomRooms");

        public Task RunWatchTask { get; set; }

        public List<string> ZoomRoomsINIMICEvents { get; } = new List<string>();

        public List<string> ZoomRoomsINISPKEvents { get; } = new List<string>();

        public void InitWatchDog(Action onChange)
        {
            _onChange = onChange;
        }

        /// <summary>
        /// Runs until the process ends, reading viper.ini at each change.
        /// </summary>
        public void TaskToWatchINIFile()
        {
            try
            {
                // Throws if the folder doesn't exist, which ends the watch through the catch below
                // with only a warning.
                using (var watcher = new FileSystemWatcher(ZoomRoomsINIPath, INIFileName))
                {
                    while (true)
                    {
                        // No timeout, so the loop is left only through an exception.
                        watcher.WaitForChanged(WatcherChangeTypes.Created | WatcherChangeTypes.Changed | WatcherChangeTypes.Renamed);
                        ReadINIFile();
                        _onChange?.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Warn("ZoomRooms watchdog stopped: " + ex.Message);
            }
        }

        private void ReadINIFile()
        {
            try
            {
                foreach (var line in File.ReadAllLines(Path.Combine(ZoomRoomsINIPath, INIFileName)))
                {
                    // Splits at the first '=' only: "MIC=Echo=2" gives key "MIC" and value
                    // "Echo=2". Lines with no '=' or a blank value are skipped.
                    var pair = line.Split(new[] { '=' }, 2);
                    if (pair.Length != 2 || pair[1].Trim().Length == 0)
                    {
                        continue;
                    }
                    // Keys match in any case and with surrounding spaces, so " mic = X " adds "X".
                    if (pair[0].Trim().Equals("MIC", StringComparison.OrdinalIgnoreCase))
                    {
                        ZoomRoomsINIMICEvents.Add(pair[1].Trim());
                    }
                    else if (pair[0].Trim().Equals("SPK", StringComparison.OrdinalIgnoreCase))
                    {
                        ZoomRoomsINISPKEvents.Add(pair[1].Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed read only skips this change; the callback still runs afterwards.
                LOG.Warn("Error while reading " + INIFileName + ": " + ex.Message);
            }
        }
    }
}
