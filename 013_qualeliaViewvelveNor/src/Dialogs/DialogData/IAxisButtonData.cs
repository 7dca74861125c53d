/*
 * Read-only description of one device button: its caption, owning device, numeric value and image,
 * and whether a grid shows the caption.
 */
using qualelia.View.velveNor.Axis.ControlBoard;
using System.Drawing;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    public interface IAxisButtonData
    {
        string Caption { get; }

        AxisDevices Device { get; }

        string DeviceDescription { get; }

        int ButtonValue { get; }

        Image ButtonImage { get; }

        bool ShowCaptionInGrid { get; }
    }
}
