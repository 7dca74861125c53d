/*
 * Carries the final camera list as a read-only wrapper over the list given to the constructor,
 * which the worker creates as a fresh copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class ProgressCompletedEventArgs : EventArgs
    {
        public ReadOnlyCollection<AxisDevice> Devices { get; private set; }

        public ProgressCompletedEventArgs(List<AxisDevice> devices)
        {
            this.Devices = devices.AsReadOnly();
        }
    }
}
