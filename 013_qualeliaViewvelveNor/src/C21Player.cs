// The player of a camera tile on a legacy C21 server (qualelia.View.velveNor): the C21 display
// control plays live ("LIVE") or from a time code ("REPLAY") at a replay speed; everything the C21
// display lacks (image adjustment but brightness/contrast, zoom, overlay, alternative live streams,
// export, recorded segments) answers as "not there". Written from its callers in CamControl and the
// ICamPlayer contract.
using System;
using System.Drawing;
using System.Windows.Forms;
using AxC21Display;
using C21Display;
using qualelia.CaptureCAM;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Every mode check compares display.Command with the strings below, so the player's mode lives
    /// in the display control, not in a field here.
    /// </summary>
    internal class C21Player : ICamPlayer
    {
        private const string CmdLive = "LIVE";
        private const string CmdStop = "STOP";
        private const string CmdReplay = "REPLAY";

        private readonly CamControl parentControl;
        private AxCC21TrackerDisplay display;
        private string cameraId;
        private LoginData loginData;
        private ZoomData zoom = new ZoomData();
        /// <summary>
        /// The last replay target. In replay, CurrentTime reports this value, not the position
        /// reached while playing.
        /// </summary>
        private DateTime gotoTime = DateTime.MinValue;
        private bool freeze;

        public event EventHandler<CamStateChangedEventArgs> StateChanged;
        public event EventHandler<CCCommandChangedEventArgs> CommandChanged;
        /// <summary>
        /// Accessors with an empty add and remove drop every subscription, so these events are
        /// never raised.
        /// </summary>
        public event EventHandler VideoSegmentsChanged { add { } remove { } }
        public event EventHandler<CCLoginEventArgs> LoginChanged { add { } remove { } }
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseDoubleClick;
        public event EventHandler RedrawOverlay { add { } remove { } }
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event EventHandler OnPtzSupportChanged { add { } remove { } }
        public event EventHandler EosReached { add { } remove { } }
        public event EventHandler VideoFormatChanged { add { } remove { } }
        public event EventHandler SpeedChanged;
        public event EventHandler KeyFramesOnlyChanged;

        public C21Player(CamControl camControl)
        {
            // SetState and JumpTo use parentControl, so the player cannot work without one.
            if (camControl == null)
                throw new Exception("Unreferenced CamControl passed to C21Player ctor");
            parentControl = camControl;

            display = new AxCC21TrackerDisplay();
            // The init pair runs before any property of the display is set.
            display.BeginInit();
            display.EndInit();
            display.ReversePlay = true;
            display.KeyFrameOnly = false;
            display.ShowOverlay(false, false);
            display.Annotations = ANNOTATIONTYPE.ANNOTATION_NONE;
            display.NetworkStatusChange += display_NetworkStatusChange;
            // Forwarded with this player as sender, so subscribers never see the display control
            // itself.
            display.MouseUp += (s, e) => MouseUp?.Invoke(this, e);
            display.MouseDown += (s, e) => MouseDown?.Invoke(this, e);
            display.MouseMove += (s, e) => MouseMove?.Invoke(this, e);
            display.MouseDoubleClick += (s, e) => MouseDoubleClick?.Invoke(this, e);
            display.KeyDown += (s, e) => KeyDown?.Invoke(this, e);
            display.KeyUp += (s, e) => KeyUp?.Invoke(this, e);
        }

        private void display_NetworkStatusChange(object sender, _IC21TrackerDisplayEvents_NetworkStatusChangeEvent e)
        {
            CamState state = CamState.Error;
            // Without a network failure, the state follows the current command. Replay at speed 0
            // is reported as Paused, and any command other than LIVE or REPLAY as Connected.
            if (!e.failure)
            {
                if (display.Command == CmdLive)
                    state = CamState.Live;
                else if (display.Command == CmdReplay)
                    state = display.ReplaySpeed == 0 ? CamState.Paused : CamState.Replay;
                else
                    state = CamState.Connected;
            }
            SetState(state);
        }

        private void SetState(CamState state)
        {
            // The local copy keeps the handler valid if the last subscriber leaves between the
            // null check and the call.
            EventHandler<CamStateChangedEventArgs> handler = StateChanged;
            if (handler == null)
                return;
            // Off the UI thread the event is only queued, so it can arrive after the caller has
            // already issued its next command.
            if (parentControl.InvokeRequired)
                parentControl.BeginInvoke(handler, this, new CamStateChangedEventArgs(state));
            else
                handler(this, new CamStateChangedEventArgs(state));
        }

        private void SetCommand(string command, CCPlayerCommand playerCommand)
        {
            // The command is set before the event, so handlers that read IsLiveMode or
            // IsReplayMode see the new mode.
            display.Command = command;
            CommandChanged?.Invoke(this, new CCCommandChangedEventArgs(playerCommand));
        }

        #region Properties

        public bool VideoVisible { get { return display.Visible; } }
        public Rectangle Bounds { get { return display.Bounds; } }
        public int ImageWidth { get { return display.ImageWidth; } }
        public int ImageHeight { get { return display.ImageHeight; } }
        public bool VideoOk { get { return !display.NetworkFailure && display.Command != CmdStop; } }

        // The C21 display has no image adjustment (CamControl disables the sliders for it).
        public double Contrast { get; set; }
        public double Brightness { get; set; }
        public double Saturation { get; set; }
        public double Hue { get; set; }
        public bool IsImageAdjustmentSupported { get { return false; } }
        public int Rotation { get; set; }
        public bool Flip { get; set; }
        public bool MouseCapture { get { return display.Capture; } set { display.Capture = value; } }

        public DateTime CurrentTime
        {
            // Live reports the local clock. Before any replay target has been set, this is
            // DateTime.MinValue.
            get { return display.Command == CmdLive ? DateTime.Now : gotoTime; }
        }

        public string Server { get { return display.ControlAddress; } }
        public bool ServerVersionIsV4 { get { return false; } }
        public string CameraId { get { return cameraId; } }
        public string UserName { get { return loginData == null ? null : loginData.UserName; } }
        public string Password { get { return loginData == null ? null : loginData.Pwd; } }
        /// <summary>
        /// Always the whole display; the stored zoom is never applied to the picture.
        /// </summary>
        public Rectangle ZoomRect { get { return new Rectangle(Point.Empty, display.Size); } }

        public bool KeyFramesOnly
        {
            get { return display.KeyFrameOnly; }
            set
            {
                // Raises KeyFramesOnlyChanged only on an actual change.
                if (display.KeyFrameOnly == value)
                    return;
                display.KeyFrameOnly = value;
                KeyFramesOnlyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsSelected { get; set; }
        public TimeSpan FrameDuration { get { return TimeSpan.Zero; } }
        public StreamMode LiveStreamMode { get; set; }
        public bool IsLiveMode { get { return display.Command == CmdLive; } }
        public bool IsReplayMode { get { return display.Command == CmdReplay; } }
        public bool RecordingMode { get { return false; } }

        public bool Freeze
        {
            get { return freeze; }
            set
            {
                // Clearing Freeze does not restore the speed; ChangeSpeed or Resume has to start
                // playback again.
                freeze = value;
                if (value)
                    display.ReplaySpeed = 0;
            }
        }

        public Control PlayerControl { get { return display; } }
        public bool IsSynchronizationMaster { get { return false; } }
        public bool CanBeSynchronizationMaster { get { return false; } }
        public CCPlayerLiveStream LiveStreamSelection { get; set; }
        public int CurrentLiveStream { get { return 0; } }
        public CCLiveStreamData[] LiveStreams { get { return null; } }

        #endregion

        #region Methods

        public void SetCamInfo(string channelId, string serverName, string cameraId, string cameraName, string username, string password, bool bSetToLive)
        {
            SetCamInfo(channelId, serverName, cameraId, cameraName, new LoginData(username, password), bSetToLive);
        }

        public void SetCamInfo(string channelId, string serverName, string cameraId, string cameraName, LoginData logindata, bool bSetToLive)
        {
            this.cameraId = cameraId;
            loginData = logindata;
            display.ControlAddress = serverName;
            display.SourceName = cameraName;
            if (bSetToLive)
                GoLive();
        }

        public void DoResize(Rectangle arRect)
        {
            display.Bounds = arRect;
        }

        public void ChangeSpeed(double speed)
        {
            // The display takes speed in percent: 1.0 becomes 100, 0.5 becomes 50, and 0 pauses.
            display.ReplaySpeed = speed * 100.0;
            SpeedChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsExportAllowed()
        {
            return false;
        }

        public void ExportToImage(string destFileName)
        {
            // Bitmap rejects a zero width or height, so a 0×0 display yields a 1×1 image instead
            // of an exception.
            using (Bitmap bmp = new Bitmap(Math.Max(1, display.Width), Math.Max(1, display.Height)))
            {
                display.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                bmp.Save(destFileName);
            }
        }

        public Graphics BeginPaintOverlay()
        {
            return null;
        }

        public void EndPaintOverlay(Graphics g, bool bCompose)
        {
        }

        public void DisableOverlay()
        {
            display.ShowOverlay(false, false);
        }

        public DateTime ConvertTimeCode(long timeCode)
        {
            // Time codes are Windows file times (100 ns ticks since 1601 UTC), converted here to
            // local time.
            return DateTime.FromFileTime(timeCode);
        }

        public LineData GetVideoSegments()
        {
            return new LineData();
        }

        public void UpdateVideoSegments()
        {
        }

        public void SetLogin(string userName, string password)
        {
            loginData = new LoginData(userName, password);
        }

        public void SetLogin(LoginData logindata)
        {
            loginData = logindata;
        }

        public void SetZoom(ZoomData zoomData)
        {
            zoom = zoomData ?? new ZoomData();
        }

        public ZoomData GetZoom()
        {
            return zoom;
        }

        public DateTime GetMaxValidReplayTime()
        {
            DateTime min, max;
            GetMinMax(out min, out max);
            return max;
        }

        private void GetMinMax(out DateTime min, out DateTime max)
        {
            // A ring bound of 0 means no time code and maps to DateTime.MinValue instead of the
            // year 1601.
            min = display.MinTimeCodeRing0 == 0 ? DateTime.MinValue : DateTime.FromFileTime(display.MinTimeCodeRing0);
            max = display.MaxTimeCodeRing0 == 0 ? DateTime.MinValue : DateTime.FromFileTime(display.MaxTimeCodeRing0);
        }

        public void NextImage()
        {
        }

        public void PrevImage()
        {
        }

        public void GoLive()
        {
            SetState(CamState.Busy);
            SetCommand(CmdLive, CCPlayerCommand.GoLive);
        }

        public void GoLiveOffset(DateTime liveTime, double replaySpeed, TimeSpan offset)
        {
            // With no recording, the newest time is also MinValue, so the check below falls
            // through to live.
            if (liveTime == DateTime.MinValue)
                liveTime = GetMaxValidReplayTime();
            // The check keeps the subtraction from going below DateTime.MinValue. For example,
            // liveTime 10:00:30 with a 30 s offset replays from 10:00:00.
            if (liveTime > DateTime.MinValue + offset)
                GoOffline(replaySpeed, liveTime - offset, false);
            else
                GoLive();
        }

        public void GoOffline(double replaySpeed, DateTime stamp, bool isPaused)
        {
            SetState(CamState.Busy);
            // The speed is set before the time code and the command, so replay starts at the
            // intended speed; when paused it starts at 0.
            display.ReplaySpeed = isPaused ? 0 : replaySpeed * 100.0;
            gotoTime = stamp;
            // ToFileTime treats a stamp that is not DateTimeKind.Utc as local time.
            display.GotoTimeCode = stamp.ToFileTime();
            SetCommand(CmdReplay, CCPlayerCommand.Goto);
        }

        public void JumpTo(DateTime camTime, bool bPausePlayer)
        {
            GoOffline(parentControl.ReplaySpeed, camTime, bPausePlayer);
        }

        public bool Pause()
        {
            // Stays in REPLAY and raises no SpeedChanged; a later network status change reports
            // Paused.
            display.ReplaySpeed = 0;
            return true;
        }

        public bool Resume(DateTime resumeTime)
        {
            // Only from live does resumeTime matter; in replay, just the parent control's speed is
            // restored.
            if (display.Command == CmdLive)
                GoOffline(parentControl.ReplaySpeed, resumeTime, false);
            else
                ChangeSpeed(parentControl.ReplaySpeed);
            return true;
        }

        public bool IsRecordingMode()
        {
            return false;
        }

        public bool Print(Graphics printGfx, Rectangle printRect, Brush foreBrush, Brush backBrush, out Rectangle printDisplayRect)
        {
            printDisplayRect = printRect;
            // Without a target or a background brush, nothing is drawn and the result is false.
            if (printGfx == null || backBrush == null)
                return false;
            printGfx.FillRectangle(backBrush, printRect);
            using (Bitmap bmp = new Bitmap(Math.Max(1, display.Width), Math.Max(1, display.Height)))
            {
                display.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                printGfx.DrawImage(bmp, printRect);
            }
            return true;
        }

        public IMiniCamControl CreateMiniCamControl()
        {
            // Passes the address and source name as they are now; a later SetCamInfo does not
            // reach the mini control.
            return new C21MiniCamControl(display.ControlAddress, display.SourceName);
        }

        public void Dispose()
        {
            // The null check makes a second Dispose a no-op.
            if (display != null)
            {
                display.NetworkStatusChange -= display_NetworkStatusChange;
                display.Dispose();
                display = null;
            }
        }

        #endregion
    }
}
