/*
 * Carries the device array handed to OnFindComplete subscribers after discovery.
 */
namespace qualelia.OnvifLib
{
    using System;

    public class FindDeviceCompleteArgs : EventArgs
    {
        public FoundDeviceInfo[] DevicesInfo { get; set; }
    }
}
