/*
 * Describes one discovered network camera by host, port, name, model and serial number. Two
 * devices count as the same when their IP address and port match, and the other fields are
 * ignored. Equals, the hash code and both operators all follow that rule, so Contains checks on a
 * list de-duplicate by endpoint.
 */
using System;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class AxisDevice : IEquatable<AxisDevice>
    {
        #region Properties
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public string FriendlyName { get; set; }
        public string Hardware { get; set; }
        public string SerialNumber { get; set; }

        /// <summary>
        /// Every read returns a new instance with empty strings and port 80, so comparisons against
        /// it rely on the value-based == operator and not on reference identity.
        /// </summary>
        public static AxisDevice Empty
        {
            get { return new AxisDevice(); }
        }
        #endregion

        #region Constructors
        public AxisDevice(string friendlyName, string url, string serialNumber, string modelNumber) : this()
        {
            this.FriendlyName = friendlyName;
            // Only the host and port are kept from the URL. The Uri constructor throws on a
            // relative or malformed string. A URL without an explicit port gets the scheme
            // default, for example 80 for http.
            var uri = new Uri(url);
            this.IPAddress = uri.Host;
            this.Port = uri.Port;
            this.Hardware = modelNumber;
            this.SerialNumber = serialNumber;
        }

        private AxisDevice()
        {
            this.FriendlyName = string.Empty;
            this.IPAddress = string.Empty;
            this.Hardware = string.Empty;
            this.SerialNumber = string.Empty;
            this.Port = 80;
        }
        #endregion

        public bool Equals(AxisDevice other)
        {
            return other != null &&
                this.IPAddress.Equals(other.IPAddress) &&
                this.Port == other.Port;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var other = obj as AxisDevice;
            if (other == null)
            {
                return false;
            }
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Adding the two hashes gives equal devices (same address and port) the same hash,
            // which keeps it consistent with Equals.
            return this.IPAddress.GetHashCode() + this.Port.GetHashCode();
        }

        public static bool operator ==(AxisDevice axisDevice1, AxisDevice axisDevice2)
        {
            // Casting to object avoids re-entering this operator. When either side is null,
            // Object.Equals is true only if both are null.
            if (((object)axisDevice1 == null) || ((object)axisDevice2 == null))
            {
                return Object.Equals(axisDevice1, axisDevice2);
            }
            return axisDevice1.Equals(axisDevice2);
        }

        public static bool operator !=(AxisDevice axisDevice1, AxisDevice axisDevice2)
        {
            if (((object)axisDevice1 == null) || ((object)axisDevice2 == null))
            {
                return !Object.Equals(axisDevice1, axisDevice2);
            }
            return !(axisDevice1.Equals(axisDevice2));
        }
    }
}
