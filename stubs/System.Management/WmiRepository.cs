// Stand-in for WMI, the Windows device host: not the real System.Management. Instances are read
// anew at each query from the JSON file named by the environment variable WMI_REPOSITORY
// (class name -> array of instances), so devices can change while a program runs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    internal static class WmiRepository
    {
        private static readonly Regex SelectQuery = new Regex(
            @"^\s*SELECT\s+.+?\s+FROM\s+(?<class>\w+)(\s+WHERE\s+(?<property>\w+)\s*=\s*'(?<value>(\\.|[^'\\])*)')?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex EventQuery = new Regex(
            @"^\s*SELECT\s+\*\s+FROM\s+(?<event>__Instance(Creation|Deletion|Modification)Event)\s+WITHIN\s+(?<within>\d+)\s+WHERE\s+TargetInstance\s+ISA\s+'(?<class>\w+)'\s*$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// The instances of a class as they stand in the repository file now.
        /// </summary>
        internal static List<ManagementObject> GetInstances(string className)
        {
            var path = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("WMI is not available: WMI_REPOSITORY names no repository file");
            }

            var repository = JObject.Parse(File.ReadAllText(path));
            var instances = repository.GetValue(className, StringComparison.OrdinalIgnoreCase) as JArray;
            return instances?.OfType<JObject>().Select(instance => new ManagementObject(instance)).ToList()
                   ?? new List<ManagementObject>();
        }

        /// <summary>
        /// Runs "SELECT ... FROM class [WHERE property = 'value']"; WQL compares strings without
        /// regard to case.
        /// </summary>
        internal static List<ManagementObject> Select(string query)
        {
            var match = SelectQuery.Match(query ?? string.Empty);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid or unsupported WQL query: " + query);
            }

            var instances = GetInstances(match.Groups["class"].Value);
            if (!match.Groups["property"].Success)
            {
                return instances;
            }

            var property = match.Groups["property"].Value;
            var value = Unescape(match.Groups["value"].Value);
            return instances.Where(instance =>
                string.Equals(instance.GetPropertyValue(property)?.ToString(), value, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        internal static Match ParseEventQuery(string query)
        {
            var match = EventQuery.Match(query ?? string.Empty);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid or unsupported WQL event query: " + query);
            }
            return match;
        }

        /// <summary>
        /// WQL string literals escape with a backslash: the character after it stands for itself.
        /// </summary>
        private static string Unescape(string value)
        {
            var result = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                }
                result.Append(value[i]);
            }
            return result.ToString();
        }
    }
}
