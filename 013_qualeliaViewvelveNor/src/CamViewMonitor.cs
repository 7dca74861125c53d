// Small parts of the view that came without their files (qualelia.View.velveNor).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.Client.View;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Keeps the cameras a view shows, as the view reports them.
    /// </summary>
    internal class CamViewMonitor : IDisposable
    {
        private CamView view;
        private readonly List<CamControl> cams = new List<CamControl>();

        public CamViewMonitor(CamView view)
        {
            this.view = view;
        }

        public CamControl[] Cams
        {
            get { lock (cams) return cams.ToArray(); }
        }

        public void NotifyCamCollectionChanged(IEnumerable<CamControl> current)
        {
            lock (cams)
            {
                cams.Clear();
                if (current != null)
                    cams.AddRange(current);
            }
        }

        public void Dispose()
        {
            lock (cams)
                cams.Clear();
            view = null;
        }
    }

    /// <summary>
    /// Editor of a rule's trigger settings.
    /// </summary>
    internal class FormTrigger : BaseQualeliaDxForm
    {
        private readonly PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Fill };
        private readonly IViewHost host;

        public FormTrigger(IViewHost host)
        {
            this.host = host;
            Width = 400;
            Height = 400;
            var buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(grid);
            Controls.Add(buttons);
        }

        public TriggerSettings Settings
        {
            get { return grid.SelectedObject as TriggerSettings; }
            set { grid.SelectedObject = value; }
        }
    }
}
