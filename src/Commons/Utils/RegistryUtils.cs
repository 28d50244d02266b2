using System;
using Microsoft.Win32;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    public static class RegistryUtils
    {
        /// <summary>
        /// The value converted to T, or null where the key or the value is absent, as everything
        /// is on a machine with no registry.
        /// </summary>
        public static object ReadValue<T>(RegistryHive hive, string subKey, string name)
        {
            if (!OperatingSystem.IsWindows())
            {
                return null;
            }

            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (var key = baseKey.OpenSubKey(subKey))
            {
                var value = key?.GetValue(name);
                return value == null ? null : (object)(T)Convert.ChangeType(value, typeof(T));
            }
        }
    }
}
