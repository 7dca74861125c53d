/*
 * Lets a settings control re-evaluate its enabled-state bindings on request.
 */
namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    interface IEnabledBinder
    {
        void RefreshEnabledBindings();
    }
}
