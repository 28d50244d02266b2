/*
 * Holds one plug-and-play device observation for JSON serialization with Newtonsoft.Json, stamped
 * at construction with a UTC time string. Equals compares detection state, name, PnP ID, time
 * stamp, service, configuration error and status. The hash uses the same fields without the stamp,
 * and sorting orders records by the stamp alone.
 */
using System;
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Providers
{
    public class PnPDeviceDataClass : IComparable
    {
        #region Constructors

        public PnPDeviceDataClass()
        {
            // The property named DateTime hides the System type, hence the fully qualified
            // System.DateTime. The fixed-width, largest-unit-first format makes later stamps sort
            // after earlier ones as strings, to the second.
            this.DateTime = System.DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss");
        }

        #endregion

        #region Properties

        /// <summary>
        /// A constant; Json.NET still writes it, since among the properties only ID is marked to be
        /// skipped.
        /// </summary>
        public string ClassVersion
        {
            get { return "1.0"; }
        }

        /// <summary>
        /// Alias for DevicePnPID that is kept out of the JSON so the ID is not written twice.
        /// </summary>
        [JsonIgnore]
        public string ID
        {
            get
            {
                return this.DevicePnPID;
            }
        }

        public string DateTime
        {
            get; set;
        }

        [JsonProperty("ApplicationType")]
        public string ApplicationType { get; set; } = CaaSConstants.MTR_Application;

        /// <summary>
        /// Defaults to Microphone, and the enum is stored and serialized as its integer value
        /// rather than its name.
        /// </summary>
        [JsonProperty("PeripheralType")]
        public int PeripheralType { get; set; } = (int)Properties.PeripheralType.Microphone;

        [JsonProperty("DevicePnPID")]
        public string DevicePnPID
        {
            get; set;
        }

        [JsonProperty("DeviceName")]
        public string DeviceName
        {
            get; set;
        }

        [JsonProperty("Detected")]
        public string Detected { get; set; }

        [JsonProperty("PnPDeviceClass")]
        public string PnPDeviceClass
        {
            get; set;
        }

        [JsonProperty("Manufacturer")]
        public string Manufacturer
        {
            get; set;
        }

        [JsonProperty("HardwareID")]
        public string HardwareID
        {
            get; set;
        }

        [JsonProperty("DeviceService")]
        public string DeviceService
        {
            get; set;
        }

        [JsonProperty("DeviceConfigurationError")]
        public int DeviceConfigurationError
        {
            get; set;
        }

        [JsonProperty("DeviceStatus")]
        public string DeviceStatus
        {
            get; set;
        }

        [JsonProperty("ParentPnPID")]
        public string ParentPnPID
        {
            get; set;
        }

        [JsonProperty("ClassGuid")]
        public string ClassGuid
        {
            get; set;
        }

        #endregion

        #region String representation

        public override string ToString()
        {
            return ClassVersion + "; " + Detected + "; " + DeviceName + "; " + DevicePnPID + "; " + DeviceService + "; " +
                   DeviceConfigurationError + "; " + DeviceStatus;
        }

        #endregion
        #region Compare
        /// <summary>
        /// Manufacturer, HardwareID, PnPDeviceClass, ParentPnPID, ClassGuid, ApplicationType and
        /// PeripheralType are not compared, so records that differ only in those fields are equal.
        /// </summary>
        protected bool Equals(PnPDeviceDataClass other)
        {
            return String.Equals(this.Detected, other.Detected) && string.Equals(this.DeviceName, other.DeviceName) && string.Equals(this.DevicePnPID, other.DevicePnPID) && string.Equals(this.DateTime, other.DateTime) && string.Equals(this.DeviceService, other.DeviceService) && this.DeviceConfigurationError == other.DeviceConfigurationError && string.Equals(this.DeviceStatus, other.DeviceStatus);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires an exact type match, so an instance of a derived class never equals a base
            // instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((PnPDeviceDataClass)obj);
        }

        /// <summary>
        /// Uses the Equals fields except DateTime. Hashing a subset still gives equal objects equal
        /// hashes. unchecked lets the multiplication by 397 wrap instead of throwing in a checked
        /// build.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ((this.Detected != null ? this.Detected.GetHashCode() : 0) * 397) ^ (this.DeviceName != null ? this.DeviceName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.DevicePnPID != null ? this.DevicePnPID.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.DeviceService != null ? this.DeviceService.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.DeviceConfigurationError;
                hashCode = (hashCode * 397) ^ (this.DeviceStatus != null ? this.DeviceStatus.GetHashCode() : 0);
                return hashCode;
            }
        }
        #endregion
        /// <summary>
        /// Orders by the DateTime string, so two records stamped within the same second compare as
        /// 0.
        /// </summary>
        public int CompareTo(PnPDeviceDataClass obj)
        {
            return this.DateTime.CompareTo(obj.DateTime);
        }

        public int CompareTo(object obj)
        {
            // For any other type, including a derived class, this instance is reported as less,
            // with -1. A null argument throws from GetType.
            if (obj.GetType() != typeof(PnPDeviceDataClass))
                return -1;
            return this.CompareTo((PnPDeviceDataClass)obj);
        }
    }

}
