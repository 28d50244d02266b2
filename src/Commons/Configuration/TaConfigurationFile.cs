using System.Collections.Generic;
using System.IO;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using Newtonsoft.Json.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Configuration
{
    /// <summary>
    /// The host's JSON configuration file. Each read takes a dotted path such as
    /// "CaaS.Timers.MTRChecker" and reads the file anew, so an edit is seen without a restart; an
    /// absent path or file gives null.
    /// </summary>
    public class TaConfigurationFile
    {
        public static TaConfigurationFile Instance { get; } = new TaConfigurationFile();

        private TaConfigurationFile()
        {
        }

        public string ReadString(string path)
        {
            return Read(path)?.ToObject<string>();
        }

        public bool? ReadBool(string path)
        {
            return Read(path)?.ToObject<bool?>();
        }

        public int? ReadInt(string path)
        {
            return Read(path)?.ToObject<int?>();
        }

        public List<T> ReadList<T>(string path)
        {
            return Read(path)?.ToObject<List<T>>();
        }

        public object ReadObject(string path)
        {
            return Read(path);
        }

        private static JToken Read(string path)
        {
            var file = TouchpointAnalyticsClientConstants.ConfigurationFilePath;
            if (!File.Exists(file))
            {
                return null;
            }

            var token = JObject.Parse(File.ReadAllText(file)).SelectToken(path);
            return token == null || token.Type == JTokenType.Null ? null : token;
        }
    }
}
