using System;
using Newtonsoft.Json.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Converts a configuration object into T. With nullOnError, a value that doesn't convert
        /// gives null instead of an exception.
        /// </summary>
        public static T ConvertFromObject<T>(this object value, bool nullOnError) where T : class
        {
            try
            {
                return JToken.FromObject(value).ToObject<T>();
            }
            catch (Exception)
            {
                if (nullOnError)
                {
                    return null;
                }
                throw;
            }
        }
    }
}
