/*
 * Camera management ribbon tab to select: Axis, ONVIF, GigE or PTZ.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public enum SelectCamMgmtRibbonTabMode
    {
        Axis = 0,
        Onvif = 1,
        GigE = 2,
        PTZ = 3
    }
}
