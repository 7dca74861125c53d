/*
 * Live view display modes, from normal up to full screen on all screens.
 */
namespace qualelia.CaptureCAM.ViewModel.LiveView
{
    public enum ScreenModes {
        Normal, 
        Enlarged, 
        FullScreen, 
        FullAllScreens
    }
}
