/*
 * Holds pan, tilt and zoom values edited by three spin editors bound to this control's own
 * properties. Each property raises a change notification only when its value changes. The editors
 * start at -1 to 1 for pan and tilt and 0 to 1 for zoom, stepping by 0.01, until InitLimits
 * replaces the bounds with a camera's reported range.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.PTZ
{
    /// <summary>
    /// The absolute pan, tilt and zoom position of a camera, each within the range the camera
    /// reports.
    /// </summary>
    public class PTZMoveControl : BaseQualeliaDxControl
    {
        private float pan;
        private float tilt;
        private float zoom;
        private SpinEdit sePan;
        private SpinEdit seTilt;
        private SpinEdit seZoom;

        public PTZMoveControl()
        {
            Name = "PTZMoveControl";
            EditorTable table = new EditorTable();
            sePan = table.AddSpin("Pan", this, "Pan", -1, 1);
            seTilt = table.AddSpin("Tilt", this, "Tilt", -1, 1);
            seZoom = table.AddSpin("Zoom", this, "Zoom", 0, 1);
            foreach (SpinEdit se in new[] { sePan, seTilt, seZoom })
            {
                se.Properties.Increment = 0.01m;
            }
            Controls.Add(table);
        }

        public float Pan
        {
            get { return pan; }
            // The float comparison is exact, so setting the same value raises no notification.
            set { if (pan != value) { pan = value; RaisePropertyChanged("Pan"); } }
        }

        public float Tilt
        {
            get { return tilt; }
            set { if (tilt != value) { tilt = value; RaisePropertyChanged("Tilt"); } }
        }

        public float Zoom
        {
            get { return zoom; }
            set { if (zoom != value) { zoom = value; RaisePropertyChanged("Zoom"); } }
        }

        public void InitLimits(PTZPositionZoomCapabilities range)
        {
            // A null range keeps the default bounds.
            if (range == null)
                return;
            SetLimits(sePan, range.PanMin, range.PanMax);
            SetLimits(seTilt, range.TiltMin, range.TiltMax);
            SetLimits(seZoom, range.ZoomMin, range.ZoomMax);
        }

        /// <summary>
        /// Converts the float bounds to the decimal type the spin editor uses.
        /// </summary>
        private static void SetLimits(SpinEdit se, float min, float max)
        {
            se.Properties.MinValue = (decimal)min;
            se.Properties.MaxValue = (decimal)max;
        }
    }
}
