/*
 * Carries one newly found device to OnFindProgressChanged subscribers during discovery.
 */
namespace qualelia.OnvifLib
{
    using System;

    public class FoundDeviceInfoEventArgs : EventArgs
    {
        public FoundDeviceInfo DeviceInfo { get; set; }
    }
}
