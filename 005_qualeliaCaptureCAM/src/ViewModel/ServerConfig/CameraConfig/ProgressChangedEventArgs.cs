/*
 * Carries one newly found camera for the worker's ProgressChanged event.
 */
using System;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public AxisDevice Device { get; private set; }

        public ProgressChangedEventArgs(AxisDevice device)
        {
            this.Device = device;
        }
    }
}
