/*
 * What double-clicking a status bar error does: nothing, or prompt for the admin password.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{

    public enum StatusBarErrorMessageDoubleClickAction
    { 
        None = 0,
        EnterAdminPwd
    }
}
