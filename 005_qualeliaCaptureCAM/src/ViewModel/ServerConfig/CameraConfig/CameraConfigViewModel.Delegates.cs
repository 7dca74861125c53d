/*
 * Delegates for storage-path and category callbacks, RTSP server kinds ending in an EndOfEnum
 * sentinel, and a discovery monitor notified for each device and at completion.
 */
using System;
using System.Collections.Generic;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public delegate void StoragePathChangedHandler(String path);
    public delegate void ShowCategoryDelegate(int index);

    public enum RtspServers 
    {
        None = 0,
        Axis,
        EndOfEnum
    }

    public interface IDiscoveryMonitor<T>
    {
        void OnDeviceDiscovered(T device);
        void OnDiscoveryCompleted(IEnumerable<T> devices);
    }

}
