using System;

namespace qualelia.OnvifLib
{
    /// <summary>
    /// Handles the internal device time for calculation of the nonce
    /// </summary>
    class DeviceDateTimeUtility
    {
        public DateTime DeviceDateTime { get; set; }
        public DateTime SystemDatetIme { get; set; }

        /// <summary>
        /// Projects the current local time onto the device clock. For example, a device running 30
        /// s ahead gives Now+30 s.
        /// </summary>
        public DateTime CreatedDateTime()
        {
            TimeSpan diff = DeviceDateTime - SystemDatetIme;
            return DateTime.Now.Add(diff);
        }
    }
}
