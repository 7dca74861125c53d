// Stand-in for the legacy C21 server's display ActiveX (interop assemblies AxC21Display and C21Display):
// a black control with the members the viewer's C21 camera tile and player call. No C21 server exists
// here, so a LIVE or REPLAY command reports a network failure, as the real display does when it
// cannot reach its server.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C21Display
{
    public enum ANNOTATIONTYPE
    {
        ANNOTATION_NONE = 0,
        ANNOTATION_TIME = 1,
        ANNOTATION_NAME = 2,
    }

    public class _IC21TrackerDisplayEvents_NetworkStatusChangeEvent
    {
        public bool failure;

        public _IC21TrackerDisplayEvents_NetworkStatusChangeEvent(bool failure)
        {
            this.failure = failure;
        }
    }

    public delegate void _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler(object sender, _IC21TrackerDisplayEvents_NetworkStatusChangeEvent e);
}

namespace AxC21Display
{
    using C21Display;

    public class AxCC21TrackerDisplay : Control, ISupportInitialize
    {
        private string command = "STOP";

        public AxCC21TrackerDisplay()
        {
            BackColor = Color.Black;
            ImageWidth = 640;
            ImageHeight = 480;
        }

        public event _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler NetworkStatusChange;

        public void BeginInit() { }
        public void EndInit() { }

        public bool ReversePlay { get; set; }
        public bool KeyFrameOnly { get; set; }
        public ANNOTATIONTYPE Annotations { get; set; }
        public string ControlAddress { get; set; }
        public string SourceName { get; set; }
        public double ReplaySpeed { get; set; }
        public long GotoTimeCode { get; set; }
        public int ImageWidth { get; private set; }
        public int ImageHeight { get; private set; }
        public bool NetworkFailure { get; private set; }
        public long MinTimeCodeRing0 { get; private set; }
        public long MaxTimeCodeRing0 { get; private set; }
        public bool OverlayVisible { get; private set; }

        public void ShowOverlay(bool show, bool transparent)
        {
            OverlayVisible = show;
        }

        /// <summary>
        /// "LIVE", "REPLAY" or "STOP". Playing needs the C21 server, which is not there: the display
        /// reports a network failure for LIVE and REPLAY.
        /// </summary>
        public string Command
        {
            get { return command; }
            set
            {
                command = value;
                NetworkFailure = value == "LIVE" || value == "REPLAY";
                NetworkStatusChange?.Invoke(this, new _IC21TrackerDisplayEvents_NetworkStatusChangeEvent(NetworkFailure));
            }
        }
    }
}
