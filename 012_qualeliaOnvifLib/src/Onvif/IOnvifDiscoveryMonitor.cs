/*
 * Callback contract for device discovery: one method receives each device as it is found, the
 * other the array of found devices when discovery ends.
 */
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using qualelia.Logging;
using qualelia.CaptureCAM.Utility;

namespace qualelia.OnvifLib.Onvif
{
    public interface IOnvifDiscoveryMonitor
    {
        void OnDeviceInfoDiscovered(FoundDeviceInfo deviceInfo);
        void OnDiscoveryFinished(FoundDeviceInfo[] discoveredDevices);
    }
}
