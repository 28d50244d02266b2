/*
 * Writes DateTime and DateTime? values as UTC strings with millisecond precision, and parses such
 * strings back as UTC.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Json
{
    /// <summary>
    /// Writes a DateTime as UTC in one fixed ISO 8601 form, and reads it back.
    /// </summary>
    public class TouchpointAnalyticsClientDateTimeConverter : JsonConverter
    {
        private const string Format = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Local and unspecified values are shifted to UTC first, so 14:30:05.1239 at UTC+2 is
            // written as T12:30:05.123Z; ticks below a millisecond are truncated.
            writer.WriteValue(((DateTime)value).ToUniversalTime().ToString(Format, CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                // A JSON null gives null for DateTime? and DateTime.MinValue for DateTime.
                return objectType == typeof(DateTime?) ? null : (object)default(DateTime);
            }
            // The reader may already have parsed the string into a DateTime; that value is
            // normalised to UTC as well.
            if (reader.Value is DateTime dateTime)
            {
                return dateTime.ToUniversalTime();
            }
            return DateTime.ParseExact(reader.Value.ToString(), Format, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
