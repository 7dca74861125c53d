/*
 * Shows a centred dialog titled with the GenICam caption and the camera name. It holds two
 * property grids stacked vertically: the upper one inspects the eBUS device object and the lower
 * one its stream object.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PvDotNet;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE
{
    /// <summary>
    /// The GenICam properties of an eBUS camera's device and stream.
    /// </summary>
    public class eBUSGenICamForm : XtraForm
    {
        public eBUSGenICamForm(string cameraName, PvDevice device, PvStream stream)
        {
            Name = "eBUSGenICamForm";
            Text = string.Format("{0} - {1}", Properties.Resources.GenICamProperties, cameraName);
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(480, 520);
            // Horizontal orientation splits the form into top and bottom, so Panel1 sits above
            // Panel2.
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = device });
            split.Panel2.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = stream });
            Controls.Add(split);
        }
    }
}
