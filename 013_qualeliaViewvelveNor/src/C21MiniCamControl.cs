/*
 * Hosts a tracker display control as a child of a black panel, points it at a host and a named
 * camera, and keeps it centred at the image's aspect ratio whenever the panel is resized. The
 * display's network status changes are turned into Live, Replay or Error through the StatusChanged
 * event. Replay seeking and the time range of the first recording ring are reached through the
 * display's properties. If the display cannot be created, it is torn down in the constructor and
 * the field is left null, which the resize and dispose code check for.
 */
namespace qualelia.View.velveNor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;

    using AxC21Display;

    using C21Display;

    [ToolboxItem(false)]
    internal class C21MiniCamControl : Control, IMiniCamControl
    {
        /// <summary>
        /// Child display that does the video work; null after a failed construction.
        /// </summary>
        private AxCC21TrackerDisplay display;
        private const string CmdLive = "LIVE";
        private const string CmdStop = "STOP";
        private const string CmdReplay = "REPLAY";
             
        #region Constructor / Destructor

        public C21MiniCamControl(string host, string camName) 
        {                           
            this.BackColor = Color.Black;
            try
            {
                this.display = new AxCC21TrackerDisplay();

                // The display is added to Controls between BeginInit and EndInit, and only then
                // configured with playback and overlay settings, the host and the camera name.
                this.display.BeginInit();
                this.Controls.Add(this.display);
                this.display.EndInit();

                this.display.ReversePlay = true;
                this.display.KeyFrameOnly = false;
                this.display.ShowOverlay(false, false);
                this.display.Annotations = ANNOTATIONTYPE.ANNOTATION_NONE;

                this.display.ControlAddress = host;
                this.display.SourceName = camName;
                
                // The handler is removed again in Dispose, before the display itself is disposed.
                this.display.NetworkStatusChange += this.display_NetworkStatusChange;
            }
            catch (Exception)
            {
                //needed when Verdi not installed on machine --> display is not instantiated correctly
                GC.SuppressFinalize(typeof(AxHost).GetField("oleSite", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this.display)); //this is a finalizer right away, but needed to simulate Dispose
                this.Controls.Remove(this.display);
                this.display.Dispose();
                this.display = null;
            }
        }
        private void display_NetworkStatusChange(object sender, _IC21TrackerDisplayEvents_NetworkStatusChangeEvent e)
        {
            // Works on a local copy of the field rather than reading it again for each test.
            AxCC21TrackerDisplay display = this.display;
            // Any failure, or any command other than LIVE or REPLAY, leaves the state as Error.
            CamState camState = CamState.Error;
            if (!e.failure && (display.Command == CmdLive || display.Command == CmdReplay))
            {
                if (display.Command == CmdLive)
                {
                    camState = CamState.Live;
                }

                if (display.Command == CmdReplay)
                {
                    camState = CamState.Replay;
                }
            }
            if (this.StatusChanged != null)
            {
                this.StatusChanged(this, new CamStateChangedEventArgs(camState));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (this.display!=null)
            {
                // Fits the image inside the panel without distortion. For example, an 800x400
                // panel and a 640x480 image give scales 1.25 and 0.83, so height wins: size
                // 533x400 at (133, 0).
                double scaleWidth = (double)Width / this.display.ImageWidth;
                double scaleHeight = (double)Height / this.display.ImageHeight;
                if (scaleWidth <= scaleHeight)
                {// resize according to width
                    double aspect = (double)this.display.ImageHeight / this.display.ImageWidth;
                    this.display.Size = new Size(Width, (int)(Width * aspect));
                    this.display.Location = new Point(0, (Height - this.display.Height) / 2);                    
                }
                else
                {// resize according to height
                    double aspect = (double)this.display.ImageWidth / this.display.ImageHeight;
                    this.display.Size = new Size((int)(Height * aspect), Height);
                    this.display.Location = new Point((Width - this.display.Width) / 2, 0);                    
                }
            }
        }
        #endregion

        #region IMiniCamControl Members

        #region Events

        public event EventHandler<CamStateChangedEventArgs> StatusChanged;
        #endregion

        #region Properties

        public bool NetworkFailure => this.display.NetworkFailure;

        public Control VideoControl => this;

        Control IMiniCamControl.Parent
        {
            set { this.Parent = value; }
        }
        #endregion

        #region Methods

        // ReSharper disable once InconsistentNaming
        public void SetGotoTimeCode(DateTime timeCode)
        {
            try
            {
                // Replay speed is set to 0 both before and after the seek, with 5 ms pauses around
                // it.
                this.display.ReplaySpeed = 0;
                Thread.Sleep(5);

                // ToFileTime converts the local DateTime to UTC in 100 ns units since 1601, the
                // same unit the display's time codes use.
                this.display.GotoTimeCode = timeCode.ToFileTime();
                this.display.Command = CmdReplay;
                
                Thread.Sleep(5);
                this.display.ReplaySpeed = 0;
            }
            catch (Exception)
            {
                // Failures are not rethrown; they are reported to listeners as an Error state.
                if (this.StatusChanged != null)
                {
                    this.StatusChanged(this, new CamStateChangedEventArgs(CamState.Error));
                }
            }
        }

        public void GetMinMax(out DateTime min, out DateTime max)
        {
            // TimeSpan ticks and file time are both 100 ns units, so the earliest time reported is
            // one minute after the ring's real minimum.
            min = DateTime.FromFileTime(this.display.MinTimeCodeRing0 + TimeSpan.FromMinutes(1).Ticks);
            max = DateTime.FromFileTime(this.display.MaxTimeCodeRing0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.display != null)
                {
                    // Unsubscribing first stops status events from arriving once the display is
                    // being disposed.
                    this.display.NetworkStatusChange -= this.display_NetworkStatusChange;
                    this.display.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion
    }
}
