/*
 * Camera-view manager scopes, and camera-view purposes: normal or single-camera preview.
 */
namespace qualelia.CaptureCAM.ViewModel.LiveView.Channel
{
    public enum CamViewManagerNamespace { PtzConfig, Preview, DisplaySettings }
    public enum CamviewPurpose
    {
        Normal,
        SingleCamPreview
    }
}
