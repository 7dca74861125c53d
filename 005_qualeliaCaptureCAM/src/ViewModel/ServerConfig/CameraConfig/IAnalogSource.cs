using System.Collections.Generic;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    /// <summary>
    /// A source configuration of an analog board input; it is told the cameras already
    /// configured when it is made.
    /// </summary>
    public interface IAnalogSource
    {
        void InitSource(List<global::qualelia.CaptureCAM.CameraConfig> cameras);
    }
}
