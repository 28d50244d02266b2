// Stand-in for WMI (see WmiRepository): an instance with its methods.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(JObject instance) : base(instance)
        {
        }

        /// <summary>
        /// Only Win32_PnPEntity's GetDeviceProperties(string[] keys, out ManagementBaseObject[]
        /// properties): for each key, KeyName and Data from the instance's "DeviceProperties"
        /// object (no Data where it has none). Returns 0, WMI's success.
        /// </summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            if (methodName != "GetDeviceProperties")
            {
                throw new ArgumentException("Method not found: " + methodName);
            }

            var deviceProperties = GetPropertyValue("DeviceProperties") as JObject;
            var keys = args?.Length > 0 ? args[0] as string[] : null;
            var result = new List<ManagementBaseObject>();
            foreach (var key in keys ?? new string[0])
            {
                var data = deviceProperties?.GetValue(key, StringComparison.OrdinalIgnoreCase) as JValue;
                result.Add(new ManagementBaseObject(new Dictionary<string, object>
                {
                    ["KeyName"] = key,
                    ["Data"] = data?.Value
                }));
            }

            if (args?.Length > 1)
            {
                args[1] = result.ToArray();
            }
            return (uint)0;
        }
    }
}
