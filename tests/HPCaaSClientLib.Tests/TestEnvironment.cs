/*
 * Gives each test an isolated setup: a temporary folder holding the configuration file, the
 * provider data folder, and a JSON WMI repository named by the WMI_REPOSITORY variable. It also
 * clears static library state so baselines, trackers and pipe state do not carry over between
 * tests. Because the paths and state are static, two environments alive at once would overwrite
 * each other. PipeListener runs TMAgent.Program.Listen on a pipe and queues each received line,
 * which tests poll through Eventually and WaitForEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.EventProcessing;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.PipeClientRunner;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Models.TMLocalMessages;
using log4net.Appender;
using log4net.Config;
using Newtonsoft.Json.Linq;

namespace HPCaaSClientLib.Tests
{
    /// <summary>
    /// A test's own configuration file, provider data folder and WMI repository (the sample
    /// room), with the library's static state reset; all removed on Dispose.
    /// </summary>
    internal sealed class TestEnvironment : IDisposable
    {
        /// <summary>
        /// Device names from the sample wmi.json. Device and the tests look them up by exact Name.
        /// </summary>
        public const string Microphone = "Microphone (IXVEVO Bang & Olufsen Audio Module)";
        public const string Speaker = "Speakers (IXVEVO Elite Slice HD Audio)";
        public const string Camera = "Microsoft LifeCam Studio";
        public const string Display = "Generic PnP Monitor";
        public const string Keyboard = "HID Keyboard Device";

        /// <summary>
        /// The field initializer runs before the constructor, so each instance gets a new folder,
        /// which Dispose deletes recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("caas-tests").FullName;

        public TestEnvironment(object caas = null)
        {
            // The static paths must point here before Configure runs, because Configure writes to
            // ConfigurationFilePath.
            DataFolder = Path.Combine(_folder, "Provider Data");
            TouchpointAnalyticsClientConstants.ProviderDataFolderPath = DataFolder;
            TouchpointAnalyticsClientConstants.ConfigurationFilePath = Path.Combine(_folder, "config.json");
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", Path.Combine(_folder, "wmi.json"));
            Configure(caas);
            // Loads the shipped sample room from the output directory and writes it to the test's
            // own file. Edits made through Wmi and SaveWmi never touch the shipped copy.
            Wmi = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "wmi.json")));
            SaveWmi();

            // Stops any baseline timer still running from an earlier test, then clears the static
            // factory, trackers, pipe flags, parent IDs and default peripherals.
            PeripheralsChangeEvent.confTimer.StopBaselineTimer();
            PeripheralsChangeEvent.BaselineFactory = null;
            PeripheralsChangeEvent.SettingsTracker = null;
            PeripheralsChangeEvent.SettingsTrackerClone = null;
            MTRPipeClientRunner.bIsMTRConnected = false;
            MTRPipeClientRunner._SubscribeResponse = null;
            EventProcessor.ParentIds.Clear();
            PeripheralInfo.DefaultPeripherals.Clear();
        }

        public string DataFolder { get; }

        public JObject Wmi { get; }

        /// <summary>
        /// Concatenates the contents of every file in CaaSv2 under the data folder in GetFiles
        /// order. It returns an empty string when that folder does not exist.
        /// </summary>
        public string SavedEntries => string.Concat(Directory.Exists(Path.Combine(DataFolder, "CaaSv2"))
            ? Directory.GetFiles(Path.Combine(DataFolder, "CaaSv2")).Select(File.ReadAllText)
            : Enumerable.Empty<string>());

        /// <summary>
        /// The shipped CaaS section with the given keys replaced (a null value removes the key).
        /// </summary>
        public void Configure(object caas)
        {
            // Each call starts again from the shipped file, so earlier calls do not accumulate.
            // For example, Configure(new { Version2 = true }) after a call that removed available
            // brings the shipped available back.
            var section = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TaConfigurationFile.json")))["CaaS"];
            if (caas != null)
            {
                foreach (var property in JObject.FromObject(caas).Properties())
                {
                    // JObject.FromObject keeps a null property as a Null token, which is how a
                    // null value turns into removing the key.
                    if (property.Value.Type == JTokenType.Null)
                    {
                        section.Remove(property.Name);
                    }
                    else
                    {
                        section[property.Name] = property.Value;
                    }
                }
            }
            // The written file holds only the CaaS section.
            File.WriteAllText(TouchpointAnalyticsClientConstants.ConfigurationFilePath, new JObject { ["CaaS"] = section }.ToString());
        }

        public JObject Device(string name)
        {
            // Single throws unless exactly one device has that name. The returned object is live
            // inside Wmi, so edits to it need SaveWmi to reach the file.
            return ((JArray)Wmi["Win32_PnPEntity"]).OfType<JObject>().Single(device => (string)device["Name"] == name);
        }

        public void SaveWmi()
        {
            var path = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            // Writes a temporary file and moves it over the repository with overwrite. The
            // repository is replaced by one rename rather than rewritten in place.
            File.WriteAllText(path + ".tmp", Wmi.ToString());
            File.Move(path + ".tmp", path, true);
        }

        public static ManagementBaseObject Instance(string name)
        {
            // Queries WMI through System.Management, and Single throws unless exactly one instance
            // matches.
            return new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Name = '" + name + "'").Get().Single();
        }

        /// <summary>
        /// Collects what the library logs, until Dispose.
        /// </summary>
        public MemoryAppender CaptureLog()
        {
            var log = new MemoryAppender();
            // Attaches the appender to the log4net repository of the library's assembly. Dispose
            // resets that repository's configuration.
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(PeripheralsChangeEvent).Assembly), log);
            return log;
        }

        /// <summary>
        /// Checks the condition, then every 100 ms, returning true as soon as it holds. It returns
        /// false once a failed check falls after the deadline, so the default 30 seconds gives
        /// about 300 checks.
        /// </summary>
        public static bool Eventually(Func<bool> condition, int seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        public void Dispose()
        {
            // The timer is stopped and logging reset before the folder and everything in it are
            // deleted.
            PeripheralsChangeEvent.confTimer.StopBaselineTimer();
            log4net.LogManager.GetRepository(typeof(PeripheralsChangeEvent).Assembly).ResetConfiguration();
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// Serves a named pipe in-process with the agent stand-in's code: the telemetry agent's by
    /// default, or the room agent's, so that its connect returns at once.
    /// </summary>
    internal sealed class PipeListener : IDisposable
    {
        public const string RoomAgentPipe = "TeamsWindowsAgentPipe";

        /// <summary>
        /// Cancelled in Dispose to stop the listener.
        /// </summary>
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public PipeListener(string pipeName = null)
        {
            // Without a name, it listens on TMAgentLocalMessage.ServerPipeName, and each received
            // line is enqueued.
            TMAgent.Program.Listen(pipeName ?? TMAgentLocalMessage.ServerPipeName, Received.Enqueue, _stop.Token);
        }

        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The payload of the first received event of that type that matches.
        /// </summary>
        public JObject WaitForEvent(string eventType, Func<JObject, bool> match = null, int seconds = 30)
        {
            JObject found = null;
            // A missing match accepts every event. found is assigned inside the polled condition
            // and stays null if the wait times out.
            TestEnvironment.Eventually(() => (found = Events(eventType).FirstOrDefault(match ?? (_ => true))) != null, seconds);
            return found;
        }

        public IEnumerable<JObject> Events(string eventType)
        {
            // Filters by a substring with no spaces around the colon, then parses the line and
            // parses its payload string a second time, so payload must itself be a JSON string.
            return Received.Where(line => line.Contains("\"event_type\":\"" + eventType + "\""))
                .Select(line => JObject.Parse((string)JObject.Parse(line)["payload"]));
        }

        public void Dispose()
        {
            _stop.Cancel();
        }
    }
}
