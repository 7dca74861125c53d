/*
 * Show and hide callbacks for camera tabs, passing the calling camera config view model.
 */
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview
{
    public interface ICameraTabbedInfo
    {
        void OnShown(CameraConfigViewModel callingVm);
        void OnHide(CameraConfigViewModel callingVm);
    }
}
