/*
 * How a camera config wizard ends: finish with or without applying, or cancel.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{

    public enum CustomWizardCommand
    {
        FinishWithApply,
        FinishWithoutApply,
        Cancel
    }
}
