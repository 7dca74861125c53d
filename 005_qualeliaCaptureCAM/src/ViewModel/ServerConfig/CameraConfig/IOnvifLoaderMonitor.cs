/*
 * Receives start and stop notices around ONVIF loading.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{

    public interface IOnvifLoaderMonitor
    {
        void StartOnvifLoading();
        void StopOnvifLoading();
    }
}
