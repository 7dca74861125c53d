using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.OnvifLib
{
    /// <summary>
    /// Discovery result for one device; equality and ordering go by IPAddress only, so two entries
    /// with the same address count as the same device.
    /// </summary>
    public class FoundDeviceInfo : IComparable<FoundDeviceInfo>, IComparable<string>
    {
        public string IPAddress { get; set; }

        public string Name { get; set; }

        public int ProgressPercentage { get; set; }

        public Uri DeviceUri { get; set; }

        public string LoginName { get; set; }

        public string Password { get; set; }

        public string Profile { get; set; }

        public string Hardware { get; set; }

        public string Location { get; set; }

        public List<string> Type { get; set; }

        public string Types
        {
            get
            {
                if (Type == null) return string.Empty;
                // Joins the scope types with a trailing separator after each, so
                // ["video_encoder","ptz"] gives "video_encoder;ptz;".
                return Type.Aggregate(string.Empty, (acc, str) => acc + str + ';');
            }
        }

        /// <summary>
        /// A null other sorts before this instance; comparison ignores case and culture.
        /// </summary>
        public int CompareTo(FoundDeviceInfo other)
        {
            if (other == null) return 1;

            return string.Compare(IPAddress, other.IPAddress, StringComparison.OrdinalIgnoreCase);
        }

        public int CompareTo(string other)
        {
            string userValue = (other ?? string.Empty).Trim();

            // Blank or null input never matches any device.
            if (string.IsNullOrEmpty(userValue)) return 1;

            return string.Compare(IPAddress, userValue, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FoundDeviceInfo"/> class.
        /// </summary>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="deviceUri">Uri for the device.</param>
        /// <param name="loginName">Login</param>
        /// <param name="password">Password</param>
        /// <param name="deviceName">Nickname</param>
        public FoundDeviceInfo(string ipAddress, Uri deviceUri, string loginName, string password, string deviceName)
        {
            IPAddress = ipAddress;
            DeviceUri = deviceUri;
            LoginName = loginName;
            Password = password;
            Name = deviceName;
        }

        /// <summary>
        /// Gets the empty (initialized by default values) found device's info.
        /// </summary>
        public static FoundDeviceInfo Empty { get { return new FoundDeviceInfo(); } }

        /// <summary>
        /// Hides the standard constructor and initializes empty (default) device information.
        /// </summary>
        private FoundDeviceInfo()
        {
            // Strings start empty rather than null; discovery relies on IPAddress being non-null
            // to run its subnet check.
            IPAddress = string.Empty;
            DeviceUri = null;
            LoginName = string.Empty;
            Password = string.Empty;
            Name = string.Empty;
        }
        }
}
