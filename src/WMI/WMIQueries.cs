/*
 * Builds WQL query text over Win32_PnPEntity, Win32_SoundDevice and a few system classes; callers
 * run the strings, or the ProviderDataQuery wrappers, elsewhere. The name-based builders pass the
 * name through EscapeWqlString before placing it inside a quoted literal.
 */
using System;
using System.Management;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.WMI
{
    class WMIQueries
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(WMIQueries));

        /// <summary>
        /// GEt peripherals data
        /// </summary>
        /// <param name="peripheralName"></param>
        /// <returns></returns>
        public static string GetPeripheralsDataWMI(string peripheralName)
        {
            string safeName = EscapeWqlString(peripheralName);
            // Substring match on either column: a name of Camera matches any device whose Name or
            // PNPClass contains that text.
            return @"SELECT DeviceID,Name,ClassGuid,ConfigManagerErrorCode,PNPClass,Status,ErrorDescription FROM Win32_PnPEntity WHERE Name like '%" + safeName + @"%' OR PNPClass like '%" + safeName + "%'";

        }
       
        //GEt Parent id using device id
        public static string GetParentIDUsingDeviceIDWMI(string DeviceID)
        {
            return @"SELECT DeviceID,Parent FROM Win32_PnPEntity WHERE DeviceID ='" + DeviceID + "'";
        }
        
        //It will provide Wmi result using device id
        public static ProviderDataQuery GetWmiQueryResult(string DeviceID)
        {
            // Wraps the query text in a ProviderDataQuery rather than returning a string, unlike
            // most builders here.
            return new ProviderDataQuery(@"SELECT * FROM Win32_PnPEntity WHERE DeviceID ='" + DeviceID + "'");
        }

        //It will provide Wmi result using device deviceName
        public static ProviderDataQuery GetWmiQueryResultwithDeviceName(string deviceName)
        {
            return new ProviderDataQuery(@"SELECT * FROM Win32_PnPEntity WHERE name ='" + EscapeWqlString(deviceName) + "'");
        }

        public static string GetPeripheralsInfoUsingDeviceIDWMI(string DeviceID)
        {
            return @"SELECT ConfigManagerErrorCode,Status,Manufacturer,DeviceID ,ErrorDescription FROM Win32_PnPEntity WHERE DeviceID ='" + DeviceID + "'";
        }   

        /// <summary>
        /// Several builders return this same unfiltered Win32_PnPEntity query, so the query itself
        /// does not narrow results by device kind.
        /// </summary>
        public static string GetKeyboardWMI() 
        { 
            return @"SELECT * FROM Win32_PnPEntity"; 
        }

        public static string GetSoundDeviceWMI()
        {
            return @"Select * from Win32_SoundDevice";
        }

        public static string GetUSBHubWMI()
        {
            return @"SELECT * FROM Win32_PnPEntity";
        }

        public static string GetPointingDeviceWMI()
        {
            return @"SELECT * FROM Win32_PnPEntity";
        }

        public static string GetPnPCameraWMI()
        {
            return @"SELECT * FROM Win32_PnPEntity";
        }

        public static string GetHDMIWMI()
        {
            return @"SELECT * FROM Win32_PnPEntity";
        }

       

        public static string GetOSInfoWMI()
        {
            return @"SELECT * FROM Win32_OperatingSystem";
        }

        public static string GetHoursPoweredCount()
        {
            // WMI returns LastBootUpTime in its DMTF datetime string form.
            return @"SELECT LastBootUpTime From Win32_OperatingSystem";
        }


        public static string GetComputerSystemWMI()
        {
            return @"SELECT Manufacturer,Model FROM Win32_ComputerSystem";
        }

        public static string GetComputerSystemProductWMI()
        {
            return @"SELECT UUID From Win32_ComputerSystemProduct";
        }

        public static string GetBIOSWMI()
        {
            return @"SELECT SerialNumber FROM win32_BIOS";
        }

        /// <summary>
        /// Null and empty input come back unchanged. Backslashes are doubled before quotes are
        /// escaped, so the backslash added for a quote is not doubled again: O'Brien becomes
        /// O\'Brien and a\b becomes a\\b.
        /// </summary>
        internal static string EscapeWqlString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
