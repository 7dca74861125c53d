/*
 * Camera categories for camera configuration: analog, network, virtual, GigE or miscellaneous.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [System.Reflection.Obfuscation]
    public enum CameraCategory
    {
        Analog,
        Network,
        Virtual,
        GigE,
        Miscellaneous
    }
}
