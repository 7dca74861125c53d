using System.Drawing;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// A tree record that can be dragged (cameras, users and groups).
    /// </summary>
    public interface IDraggableObject
    {
        Image DragImage { get; }
        string DragText { get; }
        bool AllowDrag { get; }
    }
}
