// Axis control board devices (jog dial, keypad) and the small parts of the view that came without their
// files (qualelia.View.velveNor). The Axis device modules are hardware: these workers are plain stand-ins
// for "no device attached" (never activated, no button events), so the view's code runs without them.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.Client.View;

namespace qualelia.View.velveNor
{
    internal delegate void JogDialButtonHandler(JogDialButton button);
    internal delegate void JogMoveHandler(JogDialDirection direction);
    internal delegate void ShuttleMoveHandler(JogDialDirection direction, JogDialState state);
    internal delegate void KeyPadButtonHandler(KeyPadButton button);

    /// <summary>
    /// Stand-in for the Axis jog dial module: no device attached.
    /// </summary>
    internal class AxisJogDialWorker : IDisposable
    {
        public event JogDialButtonHandler OnJogDialButtonUp;
        public event JogMoveHandler OnJogMove;
        public event ShuttleMoveHandler OnShuttleMove;

        public bool IsActivated { get { return false; } }

        public void Dispose()
        {
            OnJogDialButtonUp = null;
            OnJogMove = null;
            OnShuttleMove = null;
        }
    }

    /// <summary>
    /// Stand-in for the Axis keypad module: no device attached.
    /// </summary>
    internal class AxisKeypadWorker : IDisposable
    {
        public event KeyPadButtonHandler OnKeyPadButtonUp;

        public bool IsActivated { get { return false; } }

        public bool HasAccessViolation { get { return false; } }

        /// <summary>
        /// Zero to Nine and the two keys after them (Tab, Alt) are the numeric block.
        /// </summary>
        public static bool IsNumeric(int buttonIndex)
        {
            return buttonIndex >= (int)KeyPadButton.Zero && buttonIndex <= (int)KeyPadButton.Alt;
        }

        public void SetBackLight(int buttonIndex, bool turnOn)
        {
        }

        public void Dispose()
        {
            OnKeyPadButtonUp = null;
        }
    }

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
