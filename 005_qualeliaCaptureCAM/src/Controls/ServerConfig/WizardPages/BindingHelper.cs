/*
 * Wizard page kinds for camera config, and the source object and property name controlling
 * AllowNext.
 */
namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages
{
    public enum CamConfigControlType
    { 
        None = -1,
        Info = 0,
        Settings,
        Storage
    }

    public interface IWizardBinder
    {
        object AllowNextSourceObject { get; }
        string AllowNextPropName { get; }
    }
}
