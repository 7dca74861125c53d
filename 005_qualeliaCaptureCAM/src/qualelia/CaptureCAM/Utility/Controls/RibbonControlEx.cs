using DevExpress.XtraBars.Ribbon;

namespace qualelia.CaptureCAM.Utility.Controls
{
    /// <summary>
    /// The ribbon of the Manager's windows.
    /// </summary>
    public class RibbonControlEx : RibbonControl
    {
    }
}
