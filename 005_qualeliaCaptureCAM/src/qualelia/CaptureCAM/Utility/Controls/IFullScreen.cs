using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace qualelia.CaptureCAM.Utility.Controls
{
    /// <summary>
    /// A full screen window whose ribbon shows the given pages and categories and whose move
    /// button starts moving the window.
    /// </summary>
    public interface IFullScreen
    {
        RibbonPage[] Pages { get; }
        RibbonPageCategory[] Categories { get; }
        BarButtonItem MoveButton { get; }
        void StartMove();
    }
}
