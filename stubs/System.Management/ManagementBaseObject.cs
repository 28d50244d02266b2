// Stand-in for WMI (see WmiRepository): an instance read from the repository file.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties;

        /// <summary>
        /// Property names are case-insensitive, as in WMI. A JSON array becomes a string[]; an
        /// object (such as DeviceProperties) stays as it is.
        /// </summary>
        internal ManagementBaseObject(JObject instance)
        {
            Source = instance;
            _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in instance.Properties())
            {
                _properties[property.Name] = ToValue(property.Value);
            }
        }

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            _properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        internal JObject Source { get; }

        public object this[string propertyName] => GetPropertyValue(propertyName);

        public PropertyDataCollection Properties => new PropertyDataCollection(this);

        /// <summary>
        /// Null where the instance holds no such property.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out var value) ? value : null;
        }

        private static object ToValue(JToken token)
        {
            switch (token)
            {
                case JArray array:
                    return array.Select(item => item.Type == JTokenType.Null ? null : item.ToString()).ToArray();
                case JObject item:
                    return item;
                case JValue value:
                    return value.Value;
                default:
                    return null;
            }
        }
    }
}
