/*
 * Shows one camera's video inside a WinForms control and routes all interaction with it.
 * SetCamInfo picks a player type from the channel's video server string, creates it with
 * CreatePlayer, wires its events and hands it channel and login data from UsersCache. Player
 * events come back through handlers that update CamState, the info bar, the speed label and the
 * text overlay, and are raised again as this control's own events. Mouse and Alt-key input drives
 * a small state machine for rubber-band zoom, wheel zoom and panning, with zoom levels kept
 * relative in zoomStack, unless PTZ mode takes the input. A 100 ms timer polls the player's time
 * for the time label and overlay, while a hover panel of four track bars adjusts brightness,
 * contrast, saturation and hue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using qualelia.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using qualelia.Client;
using qualelia.CaptureCAM;
using qualelia.Client.Data;
using qualelia.View.velveNor.Dialogs;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    [ToolboxItem(false)]
    internal partial class CamControl : Control, Client.View.IPrintable, ICamControl
    {
        #region Control members

        /// <summary>
        /// Raised again from the player's LoginChanged in player_LoginChanged, with this control as
        /// sender. It is a public delegate field, not an event, so outside code can also assign or
        /// invoke it directly.
        /// </summary>
        public EventHandler<CCLoginEventArgs> LoginChanged;

        /// <summary>
        /// Raised by SetState after it accepts a new state, with this control as argument. It is
        /// not raised when leaving AccessDenied is refused because UsersCache has no user for the
        /// server.
        /// </summary>
        public event CamChangeEventHandler StateChanged;

        /// <summary>
        /// Raised by PanView, ZoomIn, ZoomInByWheel and SetZoom when SuppressEventHandling is
        /// false. ZoomOut and ZoomClear raise only ZoomChanged.
        /// </summary>
        public event CamChangeEventHandler InternalZoomChanged;

        /// <summary>
        /// Forwarded from the player's end-of-stream event by player_EosReached, unless
        /// SuppressEventHandling is set.
        /// </summary>
        public event CamChangeEventHandler EosReached;

        /// <summary>
        /// Owning view. It supplies Provider, Settings, ChannelParser, Host and AllowZoom, and
        /// receives speed-bar and segment-update calls from this control.
        /// </summary>
        private readonly CamView view;

        /// <summary>
        /// Set together with livePdaTime by AdvanceTime. The difference liveCamTime - livePdaTime
        /// shifts a PDA timestamp to camera time in GoOffline, and UpdateOverlayText applies it in
        /// reverse. Both reset to MinValue when the channel has no time code at the sampled
        /// position, or when SetCamInfo binds a new channel.
        /// </summary>
        private DateTime liveCamTime;     // 'Camera' time when going offline
        private DateTime livePdaTime;     // 'PDA' time when going offline

        /// <summary>
        /// Last player time seen by OnTimerTick. UpdateOverlayText does nothing while it is still
        /// MinValue, so no overlay text appears before the first tick with a player.
        /// </summary>
        private DateTime lastCamTime;     // last known time
        public CamView CamView { get { return view; } }
        /// <summary>
        /// Null before the view exists. Otherwise it is whatever the view exposes.
        /// </summary>
        public VideoSegmentsHelper VideoSegmentsHelper { get { return view == null ? null : view.VideoSegmentsHelper; } }

        
        public ICamPlayer CamPlayer { get { return player; } }

        /// <summary>
        /// Never returns null: until UpdateLineData stores fetched segments, each call returns a
        /// fresh empty LineData.
        /// </summary>
        public LineData LineData { get { return _lineData ?? new LineData(); } }

        #endregion

        #region ICamControl members

        /// <summary>
        /// Written by SetMasterVisibility, restored from the saved isReplayMaster element, and
        /// saved again by SaveToXml.
        /// </summary>
        public bool ForceCamAsMaster { get { return bForceAsMaster; } }

        #endregion

        #region Construction / Destruction

        /// <summary>
        /// Builds the child controls with layout suspended: eight info labels, the lighting panel
        /// with four vertical track bars, the overlay string format and profile defaults, the PTZ
        /// helper and the tooltip. It then requests the Error state. The 100 ms poll timer is
        /// created disabled; CreatePlayer enables it once a player exists. No player is created
        /// here; SetCamInfo or LoadFromXml does that.
        /// </summary>
        public CamControl(CamView view)
        {
            this.view = view;

            SuspendLayout();

            BackColor = Color.Black;
            Font = new Font("Arial", 12.0f);

            lastCamTime = DateTime.MinValue;
            liveCamTime = DateTime.MinValue;
            livePdaTime = DateTime.MinValue;
            infoName = new InfoControl();
            infoState = new InfoControl();
            infoSpeed = new InfoControl();
            infoTime = new InfoControl();
            infoKey = new InfoControl();
            infoRecord = new InfoControl();
            infoJoystick = new InfoControl();
            infoSync = new InfoControl();
            // Every label is suspended here and resumed together at the end of the constructor, so
            // the many property writes below don't each trigger a layout pass.
            InfoControl[] allInfos = { infoName, infoSpeed, infoState, infoTime, infoKey, infoRecord, infoJoystick, infoSync };
            foreach (InfoControl ic in allInfos) ic.SuspendLayout();
            

            infoName.MouseClick += infoName_MouseClick;
            infoName.MouseEnter += infoName_MouseEnter;

            // The record label starts hidden. UpdateRecordingModeControl shows it only while live
            // and when recording info is enabled.
            infoRecord.Visible = false;
            infoJoystick.Image = Properties.Resources.joystick;
            infoSpeed.Text = "0x";
            infoTime.Text = "";
            // The formatted player time can change length, for example when milliseconds lose
            // trailing digits, so the time label re-measures itself when its text length changes.
            infoTime.RecalcWidthOnTextChange = true;
            infoKey.Image = Properties.Resources.img_keyframe;

            // Hides the lighting panel 1.5 s after the last mouse activity over it.
            // lighting_MouseMove and OnMouseMove restart it.
            lightingTimer = new Timer();
            lightingTimer.Interval = 1500;
            lightingTimer.Tick += lightingTimer_Tick;

            infoSync.Visible = false;
            infoSync.Image = Properties.Resources.mastersync;

            brightnessBar = new TrackBar();
            contrastBar = new TrackBar();
            saturationBar = new TrackBar();
            hueBar = new TrackBar();

            brightnessBar.SuspendLayout();
            contrastBar.SuspendLayout();
            saturationBar.SuspendLayout();
            hueBar.SuspendLayout();

            // Shared setup for all four sliders. They don't take part in validation, so focusing
            // or leaving them never blocks on validation.
            brightnessBar.Orientation = contrastBar.Orientation = saturationBar.Orientation = hueBar.Orientation = Orientation.Vertical;
            brightnessBar.BackColor = contrastBar.BackColor = saturationBar.BackColor = hueBar.BackColor = SystemColors.Control;
            brightnessBar.CausesValidation = contrastBar.CausesValidation = saturationBar.CausesValidation = hueBar.CausesValidation = false;
            brightnessBar.TickStyle = contrastBar.TickStyle = saturationBar.TickStyle = hueBar.TickStyle = System.Windows.Forms.TickStyle.None;
            brightnessBar.LargeChange = contrastBar.LargeChange = saturationBar.LargeChange = hueBar.LargeChange = 1;
            brightnessBar.SmallChange = contrastBar.SmallChange = saturationBar.SmallChange = hueBar.SmallChange = 1;
            // Slider units are hundredths of the player value: lighting_ValueChanged divides by
            // 100, so the range -80..80 covers player values -0.8 to 0.8 in steps of 0.01.
            brightnessBar.Minimum = contrastBar.Minimum = saturationBar.Minimum = hueBar.Minimum = -80;
            brightnessBar.Maximum = contrastBar.Maximum = saturationBar.Maximum = hueBar.Maximum = 80;
            brightnessBar.Height = contrastBar.Height = saturationBar.Height = hueBar.Height = 60;
            // The x positions -1, 24, 49 and 74 sit under the icons that lightingPanel_Paint draws
            // at x 1, 26, 51 and 76. lighting_MouseMove and lightingControl_MouseUp hit-test those
            // same icon boxes.
            hueBar.Location = new Point(74, 17);
            saturationBar.Location = new Point(49, 17);
            contrastBar.Location = new Point(24, 17);
            brightnessBar.Location = new Point(-1, 17);

            // A click on a slider moves focus back to this control through disable_focus, so key
            // handling such as Alt for panning stays with the camera control.
            contrastBar.GotFocus += disable_focus;
            contrastBar.MouseMove += lighting_MouseMove;
            contrastBar.ValueChanged += lighting_ValueChanged;

            brightnessBar.GotFocus += disable_focus;
            brightnessBar.ValueChanged += lighting_ValueChanged;
            brightnessBar.MouseMove += lighting_MouseMove;

            saturationBar.GotFocus += disable_focus;
            saturationBar.ValueChanged += lighting_ValueChanged;
            saturationBar.MouseMove += lighting_MouseMove;

            hueBar.GotFocus += disable_focus;
            hueBar.ValueChanged += lighting_ValueChanged;
            hueBar.MouseMove += lighting_MouseMove;

            // Fixed 100×80 panel that hosts the four sliders. DoResize pins it to the top-right
            // corner, and OnMouseMove shows it only when the cursor is over its bounds.
            lightingControl = new UserControl();
            lightingControl.SuspendLayout();
            lightingControl.BorderStyle = BorderStyle.FixedSingle;
            lightingControl.BackColor = SystemColors.Control;
            lightingControl.ForeColor = Color.LightGray;
            lightingControl.CausesValidation = false;
            lightingControl.Size = new Size(100, 80);
            lightingControl.Visible = false;
            lightingControl.Paint += lightingPanel_Paint;
            lightingControl.MouseMove += lighting_MouseMove;
            lightingControl.MouseUp += lightingControl_MouseUp;
            lightingControl.MouseLeave += lightingControl_MouseLeave;
            lightingControl.MouseDown += lightingControl_MouseDown;

            lightingControl.Controls.Add(hueBar);
            lightingControl.Controls.Add(saturationBar);
            lightingControl.Controls.Add(contrastBar);
            lightingControl.Controls.Add(brightnessBar);

            // The player's control is not added here. CreatePlayer adds it later, and
            // ReorderControls sets the z-order of these children explicitly.
            Controls.AddRange(new System.Windows.Forms.Control[] { lightingControl, infoName, infoSpeed, infoState, infoTime, infoKey, infoRecord, infoJoystick, infoSync });
            zoomStack = new List<ZoomData>();

            overlayFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoFontFallback);
            overlayFormat.LineAlignment = StringAlignment.Center;
            overlayFormat.Alignment = StringAlignment.Center;
            // Loads profile colors, font and alignment. overlayText must be non-null before
            // UpdateOverlay runs, because that method calls Trim on it.
            LoadOverlayDefaults(true);
            overlayText = "";
            // Empty arrays rather than null, so GetChannels, SaveToXml and SetTextInfos can loop
            // over them before any overlay channel is set.
            textIds = new string[] { };
            textInfos = new ITextChannelInfo[] { };

            brightnessBar.Value = 0;
            contrastBar.Value = 0;

            // PTZClass receives this control now and the player later, in SetCamInfo through
            // ptz.Initialize.
            ptz = new PTZClass(this);

            // The initial state goes through SetState, so the state icon and the info bar are set
            // up like on any later change.
            SetState(CamState.Error);

            MinimumSize = new Size(100, 100);

            // Poll timer for the time label and overlay text. OnTimerTick switches it off while it
            // works and on again at the end, so ticks cannot overlap.
            timer = new Timer();
            timer.Interval = 100;
            timer.Enabled = false;
            timer.Tick += OnTimerTick;

            // The tooltip on infoName shows the server and live stream. With no animation, no
            // fading and a 20 s AutoPopDelay, it appears at once and stays readable.
            toolTip = new ToolTip();
            toolTip.ShowAlways = true;
            toolTip.UseAnimation = false;
            toolTip.UseFading = false;
            toolTip.AutoPopDelay = 20000;

            SuppressEventHandling = false;


            lightingControl.ResumeLayout(false);

            brightnessBar.ResumeLayout(false);
            contrastBar.ResumeLayout(false);
            saturationBar.ResumeLayout(false);
            hueBar.ResumeLayout(false);
            foreach (InfoControl ic in allInfos) ic.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Sets bDisposed first, so timer, mouse and lighting handlers that still fire during
        /// teardown return early. It then releases the PTZ helper, the provider's reference to the
        /// camera channel, the player, the timers, the GDI overlay objects and the child controls,
        /// and only then calls the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            bDisposed = true;

            if (ptz != null)
            {
                ptz.Dispose();
            }

            ptz = null;

            // Releases the reference the provider holds for this channel. It pairs with
            // AddReferencesEx in OnChannelUpdated and LoadFromXml.
            if(camInfo != null && view.Provider != null)
            {
                view.Provider.RemoveReferences(camInfo.Id);
            }
            DisposePlayer();

            if (toolTip != null)
            {
                toolTip.Dispose();
            }
            toolTip = null;

            if (lightingTimer != null)
            {
                lightingTimer.Tick -= lightingTimer_Tick;
                lightingTimer.Dispose();
            }
            lightingTimer = null;

            if (timer != null)
            {
                timer.Tick -= OnTimerTick;
                timer.Dispose();
            }
            timer = null;

            // The countdown timer exists only after the first SetCamInfo call, which is why it is
            // null-checked separately.
            if (recordingModeUpdateCountdownTimer != null)
            {
                recordingModeUpdateCountdownTimer.Tick -= recordingModeUpdateCountdownTimer_Tick;
                recordingModeUpdateCountdownTimer.Dispose();
                recordingModeUpdateCountdownTimer = null;
            }            

            // Disposes the Arial 12 font that the constructor assigned to this control.
            Font.Dispose();

            if (overlayFont != null)
            {
                overlayFont.Dispose();
            }

            if (overlayPenTrans != null)
            {
                overlayPenTrans.Dispose();
            }

            if (overlayPenZoom != null)
            {
                overlayPenZoom.Dispose();
            }

            if (overlayPenFore != null)
            {
                overlayPenFore.Dispose();
            }

            if (overlayBrushTrans != null)
            {
                overlayBrushTrans.Dispose();
            }

            if (overlayBrushBack != null)
            {
                overlayBrushBack.Dispose();
            }

            if (overlayBrushFore != null)
            {
                overlayBrushFore.Dispose();
            }

            if (overlayFormat != null)
            {
                overlayFormat.Dispose();
            }

            DisposeControls();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unhooks the handlers wired in the constructor, disposes each info label, slider and the
        /// lighting panel, and nulls each field, so a second call skips them. It finishes by
        /// clearing the Controls collection.
        /// </summary>
        private void DisposeControls()
        {
            if (infoName != null)
            {
                infoName.MouseClick -= infoName_MouseClick;
                infoName.Dispose();
                infoName = null;
            }

            if (infoState != null)
            {
                infoState.Dispose();
                infoState = null;
            }

            if (infoSpeed != null)
            {
                infoSpeed.Dispose();
                infoSpeed = null;
            }

            if (infoTime != null)
            {
                infoTime.Dispose();
                infoTime = null;
            }

            if (infoKey != null)
            {
                infoKey.Dispose();
                infoKey = null;
            }
            
            if (infoRecord != null)
            {
                infoRecord.Dispose();
                infoRecord = null;
            }
            
            if (infoJoystick != null)
            {
                infoJoystick.Dispose();
                infoJoystick = null;
            }

            if (infoSync != null)
            {
                infoSync.Dispose();
                infoSync = null;
            }

            if (brightnessBar != null)
            {
                brightnessBar.GotFocus -= disable_focus;
                brightnessBar.ValueChanged -= lighting_ValueChanged;
                brightnessBar.MouseMove -= lighting_MouseMove;
                brightnessBar.Dispose();
                brightnessBar = null;
            }

            if (contrastBar != null)
            {
                contrastBar.GotFocus -= disable_focus;
                contrastBar.ValueChanged -= lighting_ValueChanged;
                contrastBar.MouseMove -= lighting_MouseMove;
                contrastBar.Dispose();
                contrastBar = null;
            }

            if (saturationBar != null)
            {
                saturationBar.GotFocus -= disable_focus;
                saturationBar.ValueChanged -= lighting_ValueChanged;
                saturationBar.MouseMove -= lighting_MouseMove;
                saturationBar.Dispose();
                saturationBar = null;
            }

            if (hueBar != null)
            {
                hueBar.GotFocus -= disable_focus;
                hueBar.ValueChanged -= lighting_ValueChanged;
                hueBar.MouseMove -= lighting_MouseMove;
                hueBar.Dispose();
                hueBar = null;
            }

            if (lightingControl != null)
            {
                lightingControl.Paint -= lightingPanel_Paint;
                lightingControl.MouseMove -= lighting_MouseMove;
                lightingControl.MouseUp -= lightingControl_MouseUp;
                lightingControl.MouseLeave -= lightingControl_MouseLeave;
                lightingControl.MouseDown -= lightingControl_MouseDown;
                lightingControl.Dispose();
                lightingControl = null;
            }

            Controls.Clear();
        }

        /// <summary>
        /// Marshals to the UI thread, because the player owns a child control. It detaches the
        /// player's event handlers before disposing it, so the old player can't call back into this
        /// control, then clears the field so later calls see no player.
        /// </summary>
        protected void DisposePlayer()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(DisposePlayer));
                return;
            }
            if (player != null)
            {
                player.StateChanged -= player_StateChanged;
                player.RedrawOverlay -= player_RedrawOverlay;
                player.MouseDown -= player_MouseDown;
                player.MouseUp -= player_MouseUp;
                player.MouseDoubleClick -= player_MouseDoubleClick;
                player.MouseMove -= player_MouseMove;
                player.KeyDown -= player_KeyDown;
                player.KeyUp -= player_KeyUp;
                player.VideoSegmentsChanged -= player_VideoSegmentsChanged;
                player.LoginChanged -= player_LoginChanged;               
                player.CommandChanged -= player_CommandChanged;
                player.EosReached -= player_EosReached;
                player.OnPtzSupportChanged -= OnPtzSupportChanged;
                player.SpeedChanged -= player_SpeedChanged;
                player.KeyFramesOnlyChanged -= player_KeyFramesOnlyChanged;
                // The default-display and synchronization events exist only on a qualeliaPlayer's
                // Display, so they are removed through a cast.
                if (player is qualeliaPlayer)
                {
                    (player as qualeliaPlayer).Display.DefaultDisplayLoaded -= OnDefaultSettingsLoaded;
                    (player as qualeliaPlayer).Display.SynchronizationUpdated -= OnSynchronizationUpdated;
                }
                player.Dispose();
                player = null;
            }
        }

        /// <summary>
        /// Replaces any current player with a qualeliaPlayer or a C21Player and subscribes this
        /// control's handlers to its events. It applies the view's live stream mode, adds the
        /// player's control as a child and enables the poll timer. Marshals to the UI thread first,
        /// because it creates and adds controls.
        /// </summary>
        protected void CreatePlayer(bool bQualeliaPlayer)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { CreatePlayer(bQualeliaPlayer); }));
                return;
            }

            // The old player is detached and disposed first, so two players never report into the
            // same handlers.
            if (player != null)
            {
                DisposePlayer();
            }

            if (bQualeliaPlayer)
            {
                player = new qualeliaPlayer(this);
            }
            else
            {
                player = new C21Player(this);
            }

            player.StateChanged += player_StateChanged;
            player.RedrawOverlay += player_RedrawOverlay;
            player.MouseDown += player_MouseDown;
            player.MouseUp += player_MouseUp;
            player.MouseDoubleClick += player_MouseDoubleClick;
            player.MouseMove += player_MouseMove;
            player.KeyDown += player_KeyDown;
            player.KeyUp += player_KeyUp;
            player.VideoSegmentsChanged += player_VideoSegmentsChanged;
            player.LoginChanged += player_LoginChanged;
            player.CommandChanged += player_CommandChanged;
            player.EosReached += player_EosReached;
            player.OnPtzSupportChanged += OnPtzSupportChanged;
            player.VideoFormatChanged += player_VideoFormatChanged;
            player.SpeedChanged += player_SpeedChanged;
            player.KeyFramesOnlyChanged += player_KeyFramesOnlyChanged;
            if (bQualeliaPlayer)
            {
                (player as qualeliaPlayer).Display.DefaultDisplayLoaded += OnDefaultSettingsLoaded;
                (player as qualeliaPlayer).Display.SynchronizationUpdated += OnSynchronizationUpdated;
            }

            player.LiveStreamMode = view.Settings.LiveStreamMode;

            // The player's own control becomes a child, so its video is drawn inside this control.
            // DoResize later sizes it to the fitted rectangle.
            Controls.Add(player.PlayerControl);

            timer.Enabled = true;
        }

        /// <summary>
        /// When true, EosReached and InternalZoomChanged are not raised. Only the setter is public.
        /// </summary>
        public bool SuppressEventHandling { private get; set; }

        #endregion

        #region Setup, Accessors

        /// <summary>
        /// Empty string rather than null when no channel info is bound.
        /// </summary>
        public string ChannelId
        {
            get
            {
                return camInfo == null ? "" : camInfo.Id;
            }
        }

        public qualeliaPlayer QualeliaPlayer
        {
            get
            {
                return player as qualeliaPlayer;
            }
        }

        /// <summary>
        /// Guid.Empty when there is no player or the player is a C21Player.
        /// </summary>
        public Guid PlayerId
        {
            get
            {
                if (QualeliaPlayer == null) return Guid.Empty;
                return QualeliaPlayer.Id;
            }
        }

        public bool IsQualeliaServer
        {
            get { return player is qualeliaPlayer; }
        }

        /// <summary>
        /// Binds the control to a channel. It releases the old channel reference, reads the video
        /// server and camera id from a camera channel, and recreates the player only when the
        /// player type must change. It then passes login data from UsersCache, refreshes labels and
        /// size, starts the recording spinner and re-initializes PTZ. bSetToLive is passed on to
        /// the player.
        /// </summary>
        public void SetCamInfo(IChannelInfo2 info, string id, bool bSetToLive)
        {
            // After Dispose the child controls and the player are gone, so nothing is done.
            if (bDisposed) return;

            channelId = id;

            if (camInfo != null && view.Provider != null)
            {
                view.Provider.RemoveReferences(camInfo.Id);
            }

            camInfo = info;
            // Starts from the saved server and camera id, so a null info (a channel the provider
            // couldn't resolve) still reconnects to the last known camera.
            string ip = savedVideoServer;
            string camId = savedCameraId;
            if (camInfo != null)
            {
                // camera info
                ICameraChannel cam = camInfo.Channel as ICameraChannel;
                if (cam != null)
                {
                    ip = cam.VideoServer;
                    camId = cam.Camera;
                }
                else if (camInfo.Channel != null)
                {
                    // A non-camera channel clears both values, so no player switch is forced below
                    // and no server is passed.
                    ip = null;
                    camId = null;
                }

                channelId = camInfo.Id;
                cameraName = view.ChannelParser.GetDisplayName(camInfo.Id);
            }

            savedVideoServer = ip;
            savedCameraId = camId;

            bool bQualeliaPlayer = false;
            // Example: with no server and an existing C21Player, bQualeliaPlayer is false and that
            // player is kept. With no player at all, !(null is C21Player) is true, so a
            // qualeliaPlayer is chosen.
            if (ip == null)
            {
                // if no ip is defined but a player exists, don't create a new one
                bQualeliaPlayer = !(player is C21Player);
            }
            else
            {
                // The 'qualelia\\' prefix selects a qualeliaPlayer and is cut off (9 characters),
                // so 'qualelia\\srv' becomes 'srv' before it is used as server and cache key.
                bQualeliaPlayer = ip.StartsWith("qualelia\\");
                if (bQualeliaPlayer)
                    ip = ip.Substring(9);
            }
            // A player is created only when none exists or its type differs from the required one.
            // Otherwise the existing player is reused with the new channel data.
            if (player == null || bQualeliaPlayer != (player is qualeliaPlayer))
            {
                // create new player only if necessary - possible compatibility problem
                CreatePlayer(bQualeliaPlayer);
            }

            // Offsets measured for a previous channel no longer apply. The camera/PDA time mapping
            // stays empty until AdvanceTime runs again.
            liveCamTime = DateTime.MinValue;
            livePdaTime = DateTime.MinValue;

            // Looks up cached credentials by server. Without an entry, user 'admin' with an empty
            // password is used. An extended cache entry passes its LoginData instead of a name and
            // password.
            UserCacheEntry e = UsersCache.GetUser(ip);
            UserCacheEntryEx exEntry = null;
            if (e == null)
            {
                e = new UserCacheEntry("admin", "", false);
            }
            else
            {
                exEntry = e as UserCacheEntryEx;
            }
            if (exEntry != null)
            {
                player.SetCamInfo(channelId, ip, camId, cameraName, exEntry.GetLoginData(), bSetToLive);
            }
            else
            {
                player.SetCamInfo(channelId, ip, camId, cameraName, e.UserName, e.Password, bSetToLive);
            }
            // The name label and tooltip use the parser's display name and the stripped server.
            // The mouse-enter and click handlers later append the live stream line to the tooltip.
            infoName.Text = cameraName;
            toolTip.SetToolTip(infoName, ip);

            UpdateInfo(true);
            DoResize();

            // Created on first use and reused afterwards. It spins the recording label every 100
            // ms until UpdateRecordingModeControl stops it.
            if (recordingModeUpdateCountdownTimer == null)
            {
                recordingModeUpdateCountdownTimer = new Timer() {Interval = 100};
                recordingModeUpdateCountdownTimer.Tick += recordingModeUpdateCountdownTimer_Tick;
            }
            recordingModeUpdateCountdownTimer.Start();

            // PTZ is re-initialized on every call, because the player may have been replaced
            // above.
            ptz.Initialize(player);
        }

        /// <summary>
        /// Replaces the overlay text channels. Each new info is cast to ITextChannelInfo (a
        /// non-text info throws InvalidCastException; null entries are kept). It releases the
        /// provider references of the old channels, optionally reloads profile defaults, and forces
        /// an overlay rebuild. newInfos must not be null.
        /// </summary>
        public void SetTextInfos(IChannelInfo[] newInfos, string[] textIds, bool defaults, bool defaultAlign)
        {
            this.textIds = textIds;

            var oldInfos = textInfos;
            textInfos = new ITextChannelInfo[newInfos.Length];
            for (var i = 0; i < newInfos.Length && i < textInfos.Length; i++) textInfos[i] = (ITextChannelInfo)newInfos[i];

            List<string> oldTechnoIds = new List<string>();
            foreach (ITextChannelInfo oldInfo in oldInfos)
            {
                if (oldInfo != null) oldTechnoIds.Add(oldInfo.Id);
            }
            // Old references are released after the new array is built, so a channel present in
            // both lists keeps the reference taken by the caller.
            view.Provider.RemoveReferences(oldTechnoIds.ToArray());

            // defaultAlign chooses whether profile alignment also replaces the current alignment,
            // for example one picked by SetOverlay from the drop point.
            if (defaults) LoadOverlayDefaults(defaultAlign);

            UpdateOverlayText(true);
        }
        #endregion

        #region Update

        /// <summary>
        /// Appends the camera channel id and each non-null text channel id to the caller's list.
        /// Duplicates are not filtered.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (camInfo != null)
            {
                channels.Add(camInfo.Id);
            }
            foreach(var textInfo in textInfos)
            {
                if (textInfo != null) channels.Add(textInfo.Id);
            }
        }

        /// <summary>
        /// Re-resolves the stored channelId through the provider and rebinds with SetCamInfo
        /// without switching to live. When called off the UI thread, it posts itself to the main
        /// control with BeginInvoke and returns at once.
        /// </summary>
        public void OnChannelUpdated()
        {
            var view = this.view;
            if (view.MainControl.InvokeRequired)
            {
                view.MainControl.BeginInvoke((MethodInvoker)OnChannelUpdated);
                return;
            }
           
            IChannelInfo2[] info;
            // The reference taken here is the one SetCamInfo releases on the next rebind or on
            // Dispose. A null array leaves the saved server and camera in use.
            view.Provider.AddReferencesEx(new string[] { channelId }, out info);
            SetCamInfo(info != null ? info[0] : null, channelId, false);
        }

        /// <summary>
        /// Samples the camera channel at a shared timeline position shifted back by the channel's
        /// Timebase, and records the matching camera and PDA times. Example: timeRef 1000 with
        /// Timebase 100 reads the channel at 900 and sets livePdaTime to tick 900. A missing sample
        /// (long.MinValue) resets both to MinValue.
        /// </summary>
        public void AdvanceTime(long timeRef)
        {
            if (camInfo != null)
            {
                IChannelData data = camInfo.Data;
                if (data != null)
                {
                    long timeCode = data.GetLong(timeRef - data.Timebase);
                    if (timeCode == long.MinValue)
                    {
                        liveCamTime = DateTime.MinValue;
                        livePdaTime = DateTime.MinValue;
                    }
                    else
                    {
                        livePdaTime = new DateTime(timeRef - data.Timebase);
                        if (player != null)
                        {
                            // Without a player there is no way to convert the time code, so the
                            // camera time is cleared instead.
                            liveCamTime = player.ConvertTimeCode(timeCode);
                        }
                        else
                        {
                            liveCamTime = DateTime.MinValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same mapping, but the position comes from the entry for this channel's provider and no
        /// Timebase shift is applied. advanceInfos must have an entry at camInfo.ProviderId, or the
        /// index throws.
        /// </summary>
        public void AdvanceTime(Client.View.AdvanceInfo[] advanceInfos)
        {
            if (camInfo != null)
            {
                long timeRef = advanceInfos[camInfo.ProviderId].AdvanceTime;
                IChannelData data = camInfo.Data;
                if (data != null)
                {
                    long timeCode = data.GetLong(timeRef);
                    if (timeCode == long.MinValue)
                    {
                        liveCamTime = DateTime.MinValue;
                        livePdaTime = DateTime.MinValue;
                    }
                    else
                    {
                        livePdaTime = new DateTime(timeRef);
                        if (player != null)
                        {
                            liveCamTime = player.ConvertTimeCode(timeCode);
                        }
                        else
                        {
                            liveCamTime = DateTime.MinValue;
                        }
                    }
                }
            }
        }

        #endregion

        #region State

        public CamState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Applies a new state on the UI thread: it picks the state icon, refreshes the info bar
        /// and overlay, then raises StateChanged. Leaving AccessDenied is accepted only when
        /// UsersCache has a user for the server. Otherwise the state stays AccessDenied and no
        /// event fires, though the info bar and overlay are still refreshed. An unchanged state
        /// does nothing.
        /// </summary>
        private void SetState(CamState newState)
        {
            // The info controls may already be disposed, so nothing is done during or after
            // disposal.
            if (Disposing || IsDisposed)
                return;

            if (InvokeRequired)
            {
                // Invoke waits for the UI thread, so the state is applied before the calling
                // thread continues.
                Invoke(new Action<CamState>(SetState), newState);
                return;
            }

            CamState oldState = state;

            if (oldState != newState)
            {
                bool raiseEvents = true;
                if (oldState == CamState.AccessDenied)
                {
                    UserCacheEntry e = UsersCache.GetUser(Server);
                    if (e == null || ! e.ContainsUser)
                    {
                        raiseEvents = false;
                    }
                }

                if(raiseEvents)
                {
                    // update state
                    state = newState;

                    // update info
                    switch (newState)
                    {
                        case CamState.Live:
                            infoState.Image = CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_ctrl_error);
                            break;

                        case CamState.Replay:
                            infoState.Image = CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_replay);
                            break;

                        case CamState.Paused:
                            infoState.Image = CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_pause);
                            break;

                        case CamState.Busy:
                            infoState.Image = Properties.Resources.img_busy;
                            break;

                        case CamState.NoRecords:
                            infoState.Image = Properties.Resources.img_norecords;
                            break;

                        case CamState.AccessDenied:
                            infoState.Image = CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_accessdenied);
                            break;

                        // Error and any state not listed above show the error icon.
                        default:
                            infoState.Image = Properties.Resources.img_error;
                            break;
                    }
                }
                
                UpdateInfo(true);
                UpdateOverlay();

                // notify
                if (raiseEvents && StateChanged != null)
                {
                    StateChanged(this);
                }
            }
        }

        /// <summary>
        /// True when the player is selected, the state is Replay or Paused, and the player allows
        /// being synchronization master. Reads CamPlayer directly, so a player must exist.
        /// </summary>
        internal bool CanBeMasterCam
        {
            get
            {
                return CamPlayer.IsSelected && allowedMasterStates.Contains(state) && CamPlayer.CanBeSynchronizationMaster;
            }
        }


        /// <summary>
        /// A state change may come with a new video size, so the display is refitted after the
        /// state is applied.
        /// </summary>
        void player_StateChanged(object sender, CamStateChangedEventArgs e)
        {
            SetState(e.State);
            DoResize();
        }

        /// <summary>
        /// Reapplies the top zoom level after a format change. The stack stores zoom relative to
        /// the image, and MakeAbsolute converts it with the new width, height, flip and rotation.
        /// </summary>
        void player_VideoFormatChanged(object sender, EventArgs e)
        {
            DoResize();
            if(IsZoomed)
            {
                ZoomData z = zoomStack.Last<ZoomData>();
                player.SetZoom(z.MakeAbsolute(player.ImageWidth, player.ImageHeight, player.Flip, player.Rotation));
            }
        }

        /// <summary>
        /// A qualeliaPlayer reports its replay speed in percent: 200 becomes 2.0 through
        /// ReplaySpeed, which also updates the label and speed bar. A zero speed, or any other
        /// player type, only refreshes the label.
        /// </summary>
        void player_SpeedChanged(object sender, EventArgs e)
        {
            var replaySpeed = (player as qualeliaPlayer)?.Display.ReplaySpeed ?? 0;
            if (replaySpeed != 0) ReplaySpeed = replaySpeed / 100.0;
            else SetSpeedInfo();
            UpdateInfo(false);
        }

        void player_KeyFramesOnlyChanged(object sender, EventArgs e)
        {
            UpdateInfo(false);
        }

        public bool VideoOk
        {
            get
            {
                return player != null && player.VideoOk;
            }
        }

        public bool IsLiveMode
        {
            get
            {
                return player != null && player.IsLiveMode;
            }
        }

        public bool IsReplayMode
        {
            get
            {
                return player != null && player.IsReplayMode;
            }
        }

        /// <summary>
        /// True only for a qualeliaPlayer whose display command is Play with a nonzero replay
        /// speed.
        /// </summary>
        public bool IsPlayingInReplayMode()
        {
            qualeliaPlayer qualeliaPlayer = player as qualeliaPlayer;
            if (qualeliaPlayer == null) return false;
            return qualeliaPlayer.Display.Command == CCPlayerCommand.CC_Play && qualeliaPlayer.Display.ReplaySpeed != 0;
        }

        void player_EosReached(object sender, EventArgs e)
        {
            if (EosReached != null && !SuppressEventHandling)
            {
                EosReached(this);
            }
        }

        public event CamPlayerModeChangedHandler CamPlayerModeChanged;

        /// <summary>
        /// Raises CamPlayerModeChanged, with true meaning Record, when no previous command is known
        /// or the command switches between Record and Play. Other command changes are not reported.
        /// </summary>
        void player_CommandChanged(object sender, CCCommandChangedEventArgs e)
        {
            if (CamPlayerModeChanged != null)
            {
                if (!PrevCommand.HasValue
                    || (PrevCommand.Value == CCPlayerCommand.CC_Record && e.Command == CCPlayerCommand.CC_Play)
                    || (PrevCommand.Value == CCPlayerCommand.CC_Play && e.Command == CCPlayerCommand.CC_Record))
                    CamPlayerModeChanged(this, e.Command == CCPlayerCommand.CC_Record);
            }
        }

        /// <summary>
        /// Setting a new value stores it and forwards it to the player, except for a paused
        /// qualeliaPlayer, where it is only remembered. It then updates the speed label and the
        /// view's speed bar. Setting the same value does nothing.
        /// </summary>
        public double ReplaySpeed
        {
            get { return _speed; }
            set
            {
                double speed = value;
                if (_speed != speed)
                {
                    _speed = speed;
                    if (player != null
                        && (QualeliaPlayer == null || state != CamState.Paused))
                        player.ChangeSpeed(_speed);
                    SetSpeedInfo();
                    view.UpdateSpeedbar(_speed);
                }
            }
        }

        public void Pause()
        {
            if (player != null)
            {
                // The label is refreshed after the player has paused, so it shows the state the
                // player ended in.
                player.Pause();
                SetSpeedInfo();
            }
        }

        /// <summary>
        /// DateTime.MinValue means resume at the player's current time.
        /// </summary>
        public void Resume(DateTime resumeTime)
        {
            if (player != null)
            {
                if (resumeTime == DateTime.MinValue)
                {
                    resumeTime = CurrentTime;
                }

                player.Resume(resumeTime);
                SetSpeedInfo();
            }
        }

        public StreamMode LiveStreamMode
        {
            get
            {
                if (player == null)
                {
                    return StreamMode.AutoSelect;
                }

                return player.LiveStreamMode;
            }
            set
            {
                if (player != null)
                {
                    player.LiveStreamMode = value;
                }
            }
        }

        /// <summary>
        /// Stamps the segment data's CurrentTime with the local clock and refreshes the speed
        /// label, even when there is no player.
        /// </summary>
        public void GoLive()
        {
            if (player != null)
            {
                player.GoLive();
            }

            var lineData = this.LineData;
            if (lineData != null) lineData.CurrentTime = DateTime.Now;

            SetSpeedInfo();
        }

        /// <summary>
        /// Latest time the player can replay to, or MinValue without a player. The caller uses it
        /// before SyncExecuteOffline.
        /// </summary>
        public DateTime SyncPrepareOffline()
        {
            if(player != null)
            {
                return player.GetMaxValidReplayTime();
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Jumps only while video is running, and keeps the player paused if this control is
        /// paused.
        /// </summary>
        public void SyncExecuteOffline(DateTime camTime)
        {
            if(VideoOk)
            {
                JumpTo(camTime, state == CamState.Paused);
            }
        }

        public void JumpTo(DateTime camTime, bool bPausePlayer)
        {
            if(player != null)
            {
                player.JumpTo(camTime, bPausePlayer);
            }
            SetSpeedInfo();
        }

        /// <summary>
        /// Starts replay at stamp. When camTime is false, stamp is a PDA time shifted by the camera
        /// offset: with liveCamTime 12:00:05 and livePdaTime 12:00:00, a stamp of 11:30:00 becomes
        /// 11:30:05. A zero speed keeps the previous _speed.
        /// </summary>
        public void GoOffline(double replaySpeed, DateTime stamp, bool camTime, bool isPaused = false)
        {
            if(player != null)
            {
                if(!camTime)
                    stamp = stamp + (liveCamTime - livePdaTime);

                if (replaySpeed != 0)
                    _speed = replaySpeed;

                player.GoOffline(replaySpeed, stamp, isPaused);
                SetSpeedInfo();
            }
        }

        /// <summary>
        /// Replays at an offset from the last live camera time recorded by AdvanceTime. A zero
        /// speed keeps the previous _speed.
        /// </summary>
        public void GoLiveOffset(double replaySpeed, TimeSpan offset)
        {
            if (player != null)
            {
                if (replaySpeed != 0)
                    _speed = replaySpeed;
                player.GoLiveOffset(liveCamTime, replaySpeed, offset);
            }
            SetSpeedInfo();
        }

        public void NextImage()
        {
            if (player != null)
            {
                player.NextImage();
            }
        }

        public void PrevImage()
        {
            if (player != null)
            {
                player.PrevImage();
            }
        }

        /// <summary>
        /// Seeks forward in LineData from the player time. It returns the range start when the
        /// player is more than one tick before it, otherwise one tick past the range end. Example:
        /// at 10 s with range 12–15 s it returns 12 s; at 12 s it returns 15 s plus one tick.
        /// Returns false without a player or when Seek gives an empty range.
        /// </summary>
        public bool GetNextEvent(out DateTime dateTime)
        {
            dateTime = default(DateTime);
            if (player == null) return false;
            var currentTime = player.CurrentTime;
            var range = LineData.Seek(currentTime, true);
            if (range.IsEmpty()) return false;
            dateTime = currentTime.Ticks < range.Begin.Ticks - 1 ? range.Begin : range.End.AddTicks(1);
            return true;
        }

        /// <summary>
        /// Backward counterpart of GetNextEvent. It returns the range end when the player is more
        /// than one tick past it, otherwise the range start. Example: at 20 s with range 12–15 s it
        /// returns 15 s; at 14 s it returns 12 s.
        /// </summary>
        public bool GetPreviousEvent(out DateTime dateTime)
        {
            dateTime = default(DateTime);
            if (player == null) return false;
            var currentTime = player.CurrentTime;
            var range = LineData.Seek(currentTime, false);
            if (range.IsEmpty()) return false;
            dateTime = currentTime.Ticks > range.End.Ticks + 1 ? range.End : range.Begin;
            return true;
        }

        #endregion

        #region Player properties

        /// <summary>
        /// Setting it also tells the view whether to pause video segment updates. Without a player,
        /// setting has no effect and reading returns false.
        /// </summary>
        public bool Freeze
        {
            get
            {
                return player != null && player.Freeze;
            }
            set
            {
                if (player != null)
                {
                    player.Freeze = value;
                    view.SetVideoSegmentsUpdateState(value);
                }
            }
        }

        public bool KeyFramesOnly
        {
            get
            {
                if(player == null)
                {
                    return false;
                }

                return player.KeyFramesOnly;
            }
            set
            {
                if(player != null)
                {
                    player.KeyFramesOnly = value;
                }
            }
        }

        #endregion

        #region Member functions

        /// <summary>
        /// Copies another control's replay position and speed. A replaying source is followed at
        /// its speed and camera time, and a paused source is jumped to and paused. Live or other
        /// source states copy nothing, and a null source is ignored.
        /// </summary>
        public void CloneCamState(CamControl source)
        {
            if(InvokeRequired)
            {
                Invoke(new Action<CamControl>(CloneCamState), source);
                return;
            }

            if(source == null)
            {
                return;
            }
            
            if(source.state == CamState.Replay)
            {
                GoOffline(source.ReplaySpeed, source.CurrentTime, true);
            }
            else if(source.state == CamState.Paused)
            {
                ReplaySpeed = source.ReplaySpeed;
                JumpTo(source.CurrentTime, true);
            }
        }

        #endregion

        #region Timer

        /// <summary>
        /// Runs every 100 ms. Disabling first keeps a slow tick from re-entering. The early returns
        /// on dispose or no player leave the timer off; CreatePlayer turns it on again.
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
            timer.Enabled = false;

            if (bDisposed)
            {
                return;
            }

            if (player == null)
            {
                return;
            }

            DateTime t = player.CurrentTime;
            // Compares at millisecond resolution, so changes smaller than 1 ms neither reformat
            // the label nor rebuild the overlay text.
            if (lastCamTime.Ticks / TimeSpan.TicksPerMillisecond != t.Ticks / TimeSpan.TicksPerMillisecond)
            {
                infoTime.Text = t.ToString(qualelia.CaptureCAM.Utility.Formats.DateTimeFormatPlayer);
                lastCamTime = t;
                UpdateOverlayText(false);
            }
            else
            {
                lastCamTime = t;
            }

            timer.Enabled = true;
        }

        #endregion

        #region Player events

        /// <summary>
        /// The player requests a redraw, and the overlay is recomposed with compose set to true.
        /// </summary>
        void player_RedrawOverlay(object sender, EventArgs e)
        {
            DrawOverlay(true);
        }

        /// <summary>
        /// In PTZ mode the press goes to ptz. Otherwise a single left press stores the start point
        /// relative to the video. It then either enters panning, when Alt is already held, or arms
        /// a rubber-band zoom if the view allows zoom. In every case the event is raised again on
        /// this control, which also takes focus.
        /// </summary>
        void player_MouseDown(object sender, MouseEventArgs e)
        {
            if (ptz.Mode)
            {
                ptz.MouseDown(e, ClientRectangle);
            }
            else if (e.Button == MouseButtons.Left && e.Clicks <= 1)
            {
                Rectangle r = player.Bounds;
                pMouseDown = new Point(e.X - r.X, e.Y - r.Y);
                if (RegisterPanMode(PanMode.LButtonDown))
                {
                    stateZoom = ZoomState.NotZooming;
                }
                else if (view.AllowZoom)
                {
                    stateZoom = ZoomState.StartZoom;
                }
            }
            OnMouseDown(e);
        }

        /// <summary>
        /// UnregisterPanMode runs for every left release, clearing the button flag, and returns
        /// true when a pan was in progress. Only a release that didn't end a pan finishes PTZ,
        /// completes a zoom drag, or disarms an unused zoom. Ctrl+right release zooms out one
        /// level; a middle release goes to ptz.
        /// </summary>
        void player_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !UnregisterPanMode(PanMode.LButtonDown))
            {
                if (ptz.Mode)
                {
                    ptz.MouseUp();
                }
                else if (stateZoom == ZoomState.Zooming)
                {
                    StopZooming(new Point(e.X, e.Y), true);
                }
                else if (stateZoom == ZoomState.StartZoom)
                {
                    stateZoom = ZoomState.NotZooming;
                }
            }
            else if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                if (ModifierKeys == Keys.Control && view.AllowZoom)
                {
                    ZoomOut();
                }
            }
            else if ((e.Button & MouseButtons.Middle) == MouseButtons.Middle)
            {
                ptz.MouseWheelUp();
            }
            OnMouseUp(e);
        }

        void player_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Three paths: PTZ dragging, panning (which cancels any zoom drag and pans by the distance
        /// from the last anchor), or the zoom state machine. StartZoom becomes Zooming only after
        /// the mouse moves more than 10 px in x or y, so a plain click draws no rectangle.
        /// </summary>
        void player_MouseMove(object sender, MouseEventArgs e)
        {
            if (ptz.Mode)
            {
                ptz.MouseMove(e, ClientRectangle, player.Bounds);
            }
            else if ((panningMode & PanningAllowed) == PanningAllowed)
            {
                if (stateZoom != ZoomState.NotZooming)
                {
                    StopZooming();
                }

                // Get player location
                Rectangle r = player.Bounds;

                // Calculate absolute mouse position
                Point pMouse = new Point(e.X - r.X, e.Y - r.Y);

                // Perform panning
                if (PanView(pMouse))
                {
                    // The anchor moves only when PanView actually shifted the view, so small moves
                    // add up until they pass its 5 px threshold.
                    pMouseDown = pMouse;
                }
            }
            else if (stateZoom != ZoomState.NotZooming)
            {
                Rectangle r = player.Bounds;

                Point pMouse = new Point(e.X - r.X, e.Y - r.Y);

                if (stateZoom == ZoomState.StartZoom)
                {
                    if (Math.Abs(pMouse.X - pMouseDown.X) > 10 || Math.Abs(pMouse.Y - pMouseDown.Y) > 10)
                    {
                        zoomRect = Rectangle.Empty;
                        stateZoom = ZoomState.Zooming;
                        player.MouseCapture = true;
                        UpdateOverlay();
                    }
                }
                else if (stateZoom == ZoomState.Zooming)
                {
                    // Clamps the drag point to the video. Example: dragging from (50,40) to
                    // (20,90) gives a rectangle at x 20, y 40 with width 30 and height 50.
                    Point p = ForceInsideDisplay(pMouse);
                    
                    zoomRect = new Rectangle();
                    zoomRect.X = Math.Min(p.X, pMouseDown.X);
                    zoomRect.Y = Math.Min(p.Y, pMouseDown.Y);
                    zoomRect.Width = Math.Abs(p.X - pMouseDown.X);
                    zoomRect.Height = Math.Abs(p.Y - pMouseDown.Y);

                    DrawOverlay(true);
                }
                else
                {
                    StopZooming();
                }
            }

            OnMouseMove(e);
        }

        // This method must be called to alter the form Focused state or Mouse down.
        // It is exposed to client classes as a means to help them to work around a
        // bug in the hosting macro-based form, which misses sending the proper events.
        internal void SetOnMouseDown()
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
        }

        /// <summary>
        /// Takes focus on any press, so arrow and Alt keys reach this control afterwards.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused)
            {
                Focus();
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Shows the lighting panel when the cursor is over its bounds, no pan or zoom is active,
        /// video is visible and lighting is enabled. leaveLightingBounds blocks reopening until the
        /// cursor has left the area once after the panel hid. Moving outside restarts the 1.5 s
        /// hide timer while the panel is visible.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if(bDisposed)
            {
                return;
            }

            // Continue
            if ((panningMode & PanningAllowed) != PanningAllowed
                && player.VideoVisible
                && stateZoom == ZoomState.NotZooming)
            {
                if (lightingControl.Bounds.Contains(e.Location))
                {
                    if (showLighting && !leaveLightingBounds)
                    {
                        lightingTimer.Start();
                        ShowLightingControl();
                    }
                }
                else
                {
                    leaveLightingBounds = false;
                    if (lightingControl.Visible)
                    {
                        lightingTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// If the cursor enters the control already over the panel area, the panel stays closed
        /// until the cursor leaves and comes back.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            if(bDisposed)
            {
                return;
            }

            leaveLightingBounds = lightingControl.Bounds.Contains(PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Clamps to 0..Width-1 and 0..Height-1 of the player bounds. With width 640, x -5 becomes
        /// 0 and x 700 becomes 639.
        /// </summary>
        private Point ForceInsideDisplay(Point p)
        {
            Rectangle r = player.Bounds;
            return new Point(p.X < 0 ? 0 : p.X >= r.Width ? r.Width - 1 : p.X,
                             p.Y < 0 ? 0 : p.Y >= r.Height ? r.Height - 1 : p.Y);
        }

        /// <summary>
        /// Null when not live. Stream 0 is the main stream; any other number is shown with the
        /// alternative-stream format.
        /// </summary>
        private string GetLiveStreamTooltipText()
        {
            if (!player.IsLiveMode)
            {
                return null;
            }

            if (player.CurrentLiveStream == 0)
            {
                return Properties.Resources.LiveStreams + ": " + Properties.Resources.LiveStreamMain;
            }

            return Properties.Resources.LiveStreams + ": " +
                string.Format(Properties.Resources.LiveStreamAlternative, player.CurrentLiveStream);
        }

        /// <summary>
        /// Keeps the first tooltip line (the server) and appends the current live stream. The
        /// tooltip is reset only when the text actually changed.
        /// </summary>
        void infoName_MouseEnter(object sender, EventArgs e)
        {
            string vs = toolTip.GetToolTip(infoName);
            if (string.IsNullOrEmpty(vs))
                return;
            string s = vs.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0];
            string liveStreamText = GetLiveStreamTooltipText();
            if (!string.IsNullOrEmpty(liveStreamText))
            {
                s = s + "\r\n" + liveStreamText;
            }
            if (s != vs)
                toolTip.SetToolTip(infoName, s);
        }

        /// <summary>
        /// Shift+click shows the channel id string instead of the server, which has its 9-character
        /// prefix removed. Returns early when camInfo is not a camera channel.
        /// </summary>
        void infoName_MouseClick(object sender, MouseEventArgs e)
        {
            if(bDisposed)
            {
                return;
            }

            ICameraChannel cc = camInfo as ICameraChannel;
            if (cc == null) return;
            string s = "";
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                s = ((IChannel)cc).IdString;
            else
            {
                s = cc.VideoServer;
                if (s.StartsWith("qualelia\\"))
                    s = s.Substring(9, s.Length - 9);
            }

            string liveStreamText = GetLiveStreamTooltipText();
            if (!string.IsNullOrEmpty(liveStreamText))
            {
                s = s + "\r\n" + liveStreamText;
            }
            if (s != toolTip.GetToolTip(infoName))
                toolTip.SetToolTip(infoName, s);
        }

        /// <summary>
        /// Returns true when the wheel input was used. It is ignored outside the video and while
        /// panning. PTZ mode passes it to ptz. Without a zoom drag, scrolling forward zooms in at
        /// the cursor by √2 times the notch count (Delta 120 with a 120 scroll delta gives about
        /// 1.414), and scrolling back pops one zoom level.
        /// </summary>
        public bool HandleMouseWheel(MouseEventArgs e)
        {
            if (!player.Bounds.Contains(e.Location)) return false;
            if ((panningMode & PanningAllowed) == PanningAllowed) return false;
            if (ptz.Mode)
            {
                ptz.MouseWheel(e);
                return true;
            }

            if (stateZoom == ZoomState.NotZooming)
            {
                Rectangle r = player.Bounds;

                Point p;
                p = new Point();
                p.X = e.X - r.X;
                p.Y = e.Y - r.Y;

                if (e.Delta > 0)
                {
                    ZoomInByWheel(p, Math.Sqrt(2) * e.Delta / SystemInformation.MouseWheelScrollDelta);
                }
                else if (e.Delta < 0)
                {
                    ZoomOut();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only Alt (Keys.Menu) is handled here: it leaves pan mode and is marked handled.
        /// </summary>
        void player_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == (int)Keys.Menu)
            {
                OnAltKeyUp();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Alt press enters pan mode and is marked handled. Other keys pass through.
        /// </summary>
        void player_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == (int)Keys.Menu)
            {
                OnAltKeyDown();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Entering pan mode cancels any zoom drag in progress.
        /// </summary>
        public void OnAltKeyDown()
        {
            if (RegisterPanMode(PanMode.AltKeyDown))
            {
                if (stateZoom != ZoomState.NotZooming)
                {
                    StopZooming();
                }
            }
        }

        /// <summary>
        /// If the left button is still held when Alt is released, a zoom drag is armed again from
        /// the current anchor.
        /// </summary>
        public void OnAltKeyUp()
        {
            UnregisterPanMode(PanMode.AltKeyDown);

            if ((panningMode & PanMode.LButtonDown) == PanMode.LButtonDown)
            {
                stateZoom = ZoomState.StartZoom;
            }
        }

        /// <summary>
        /// Keys pressed on this control go through the same Alt handling as keys from the player.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            player_KeyDown(this, e);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            player_KeyUp(this, e);
            base.OnKeyUp(e);
        }

        #endregion

        #region Overlay

        /// <summary>
        /// Maps colors for the overlay bitmap. Black is what ClearOverlay fills, so any non-opaque
        /// color maps to it, and opaque black is moved to (0,0,1) so it differs from that fill.
        /// </summary>
        private static Color ToOverlay(Color color)
        {
            if (color.A < 255)
			{
                // probably transparent, either way set to opaque
                color = Color.Black;
            }
            else if (color.ToArgb() == Color.Black.ToArgb())
            {
                // opaque black overlay becomes transparent black
                color = Color.FromArgb(0, 0, 1);
            }
            return color;
        }

        /// <summary>
        /// Tests a point in control coordinates against the last drawn caption rectangle, which is
        /// stored relative to the video. False when there is no visible video or no text.
        /// </summary>
        public bool InsideOverlay(Point pCam)
        {
            bool validOverlay = player.VideoVisible && !string.IsNullOrEmpty(overlayText);
            Point offset = player.Bounds.Location;
            return validOverlay && overlayRect.Contains(pCam.X - offset.X, pCam.Y - offset.Y);
        }

        /// <summary>
        /// Called by the main form to remove the overlay text.
        /// </summary>
        public void OnOverlayRemove(object sender, EventArgs e)
        {
            // A single empty id with a null info clears the text channels. Defaults and alignment
            // are reloaded from the profile.
            string[] technoIds = new string[] { "" };
            IChannelInfo[] newInfos = new IChannelInfo[1];
            SetTextInfos(newInfos, technoIds, true, true);
        }
        
        /// <summary>
        /// Called by the main form to open overlay settings.
        /// </summary>
        public void OnOverlaySettings(object sender, EventArgs e)
        {
            // The dialog edits font, colors, alignment and the first text signal id. On OK the new
            // id is referenced through the provider and replaces the text channels without
            // reloading defaults.
            using (FormOverlay d = new FormOverlay(view.Host))
            {
                d.Font = overlayFont;
                d.Fore = overlayFore;
                d.Back = overlayBack;
                d.SetAlign(overlayAlignX, overlayAlignY);
                d.SignalId = textIds != null && textIds.Length > 0 ? textIds[0] : "";
                if (d.ShowDialog(this) == DialogResult.OK)
                {
                    overlayFont = d.Font;
                    overlayFore = d.Fore;
                    overlayBack = d.Back;
                    overlayAlignX = d.AlignX;
                    overlayAlignY = d.AlignY;

                    string[] technoIds = new string[] { d.SignalId };
                    IChannelInfo[] newInfos = view.Provider.AddReferences(technoIds);
                    SetTextInfos(newInfos, technoIds, false, false);                    
                }
            }
        }

        /// <summary>
        /// Reads from the profile with defaults of red text, transparent background, Arial 10 and
        /// top-center alignment. Alignment is reset only when align is true.
        /// </summary>
        private void LoadOverlayDefaults(bool align)
        {
            // load from registry
            overlayFore = CamViewPlugin.Profiler.ReadProfileColor("", "overlayFore", Color.Red);
            overlayBack = CamViewPlugin.Profiler.ReadProfileColor("", "overlayBack", Color.Transparent);
            overlayFont = CamViewPlugin.Profiler.ReadProfileFont("", "overlayFont", new Font("Arial", 10.0f));
            if (align)
            {
                overlayAlignY = (StringAlignment)CamViewPlugin.Profiler.ReadProfileInt("", "overlayAlignY", (int)StringAlignment.Near);
                overlayAlignX = (StringAlignment)CamViewPlugin.Profiler.ReadProfileInt("", "overlayAlignX", (int)StringAlignment.Center);
            }
        }

        /// <summary>
        /// A drop point inside the video picks alignment by thirds. With width 600 starting at x 0,
        /// x 150 gives Near, 350 gives Center and 500 gives Far; vertical works the same way.
        /// Defaults load only while no overlay text exists, and profile alignment applies only when
        /// the point lies outside the video.
        /// </summary>
        public void SetOverlay(string technoId, Point pCam)
        {
            if (player != null && player.VideoVisible)
            {
                // check alignment
                Rectangle r = player.Bounds;
                if (r.Contains(pCam))
                {
                    int thirdW = r.Width / 3;
                    if (pCam.X < r.X + thirdW)
                    {
                        overlayAlignX = StringAlignment.Near;
                    }
                    else if (pCam.X < r.X + 2 * thirdW)
                    {
                        overlayAlignX = StringAlignment.Center;
                    }
                    else
                    {
                        overlayAlignX = StringAlignment.Far;
                    }

                    int thirdH = r.Height / 3;
                    if (pCam.Y < r.Y + thirdH)
                    {
                        overlayAlignY = StringAlignment.Near;
                    }
                    else if (pCam.Y < r.Y + 2 * thirdH)
                    {
                        overlayAlignY = StringAlignment.Center;
                    }
                    else
                    {
                        overlayAlignY = StringAlignment.Far;
                    }
                }

                string[] technoIds = new string[] { technoId };
                SetTextInfos(view.Provider.AddReferences(technoIds), technoIds, string.IsNullOrEmpty(overlayText), !r.Contains(pCam));
            }
        }

        /// <summary>
        /// Builds one line per text channel from the value valid at the current camera time,
        /// converted to PDA time. A channel whose first sample in the window comes after that time
        /// shows '[?]', and channels without data are skipped. Redraws only when forced or when the
        /// text changed.
        /// </summary>
        private void UpdateOverlayText(bool forceUpdate)
        {
            if (lastCamTime == DateTime.MinValue) return;
            string text = "";
            DateTime time = lastCamTime;
            // Converts camera time to PDA time. If the PDA is 5 s behind the camera, player time
            // 12:00:05 reads text data at 12:00:00.
            long keyTime = time.Ticks + (livePdaTime - liveCamTime).Ticks;
            foreach (var info in textInfos)
            {
                if (info == null || info.Channel == null) continue;
                ITextChannelData d = info.GetTextData();
                if (d == null) continue;
                // Reads a window one channel Timebase long starting at keyTime.
                ITextChannelDataIterator it = d.Read(new TimeRange(keyTime, keyTime + info.Channel.Timebase));
                if (it == null) continue;
                if (it.CurrentX <= keyTime) text += it.CurrentValue + "\n";
                else text += "[?]" + "\n";
            }

            if (text.Length > 0)
            {
                // Removes the trailing newline that the loop leaves after the last line.
                text = text.Remove(text.Length - 1, 1);
            }
            if (forceUpdate || text != overlayText)
            {
                overlayText = text;
                UpdateOverlay();
            }
        }

        /// <summary>
        /// The overlay is shown while a zoom rectangle is being dragged or while the text is not
        /// blank. Otherwise the player's overlay is switched off.
        /// </summary>
        private void UpdateOverlay()
        {
            if (player != null)
            {
                overlayShown = (stateZoom == ZoomState.Zooming || !string.IsNullOrEmpty(overlayText.Trim()));
                if (overlayShown)
                {
                    DrawOverlay(true);
                }
                else
                {
                    player.DisableOverlay();
                }
            }
        }

        /// <summary>
        /// Created lazily as one set, with overlayPenZoom marking whether it exists, and freed
        /// together by DisposeOverlayRes. Colors are read at creation, so new fore/back colors take
        /// effect on the next creation.
        /// </summary>
        private void CreateOverlayRes()
        {
            if (overlayPenZoom == null)
            {
                overlayPenZoom = new Pen(Color.Red);
                overlayPenTrans = new Pen(Color.Black);
                overlayBrushTrans = new SolidBrush(Color.Black);
                overlayPenFore = new Pen(ToOverlay(overlayFore));
                overlayBrushFore = new SolidBrush(ToOverlay(overlayFore));
                overlayBrushBack = new SolidBrush(ToOverlay(overlayBack));
            }
        }

        private void DisposeOverlayRes()
        {
            if (overlayPenZoom != null)
            {
                overlayPenZoom.Dispose();
                overlayPenZoom = null;

                overlayPenFore.Dispose();
                overlayPenTrans.Dispose();
                overlayBrushTrans.Dispose();
                overlayBrushFore.Dispose();
                overlayBrushBack.Dispose();
            }
        }

        /// <summary>
        /// Fills the whole video area at origin 0,0 with black, the color ToOverlay keeps out of
        /// real content.
        /// </summary>
        private void ClearOverlay(Graphics gfx)
        {
            if (player != null && gfx != null)
            {
                Rectangle r = player.Bounds;
                r.Offset(-r.Left, -r.Top);
                gfx.FillRectangle(overlayBrushTrans, r);
            }
        }

        /// <summary>
        /// Places the text with a 3 px margin according to alignment. With width 640 and text 100
        /// px wide, Far gives x 537 and Center gives x 270. overlayRect is stored for hit testing
        /// and printing.
        /// </summary>
        private void DrawOverlayText(Graphics gfx)
        {
            if (player != null && gfx != null)
            {
                const int z = 3;

                Rectangle r = player.Bounds;
                PointF p = new PointF(z, z);
                SizeF s = gfx.MeasureString(overlayText, overlayFont, int.MaxValue, overlayFormat);

                if (overlayAlignX == StringAlignment.Center)
                {
                    p.X = Math.Abs(r.Width - s.Width) / 2;
                }
                else if (overlayAlignX == StringAlignment.Far)
                {
                    p.X = r.Width - s.Width - z;
                }

                if (overlayAlignY == StringAlignment.Center)
                {
                    p.Y = Math.Abs(r.Height - s.Height) / 2;
                }
                else if (overlayAlignY == StringAlignment.Far)
                {
                    p.Y = r.Height - s.Height - z;
                }

                overlayRect = new RectangleF(p, s);

                gfx.FillRectangle(overlayBrushBack, overlayRect);

                // draw border, if not transparent
                if (overlayBack.A == 255)
                    gfx.DrawRectangle(overlayPenFore, Rectangle.Round(overlayRect));

                gfx.DrawString(overlayText, overlayFont, overlayBrushFore, overlayRect, overlayFormat);
            }
        }

        private void DrawOverlayRect(Graphics gfx)
        {
            if (stateZoom == ZoomState.Zooming)
            {
                gfx.DrawRectangle(overlayPenZoom, zoomRect);
            }
        }

        /// <summary>
        /// Composes the overlay in the player's overlay graphics: clear, text, then zoom rectangle.
        /// Resources are freed afterwards unless a zoom drag is ongoing, so repeated redraws during
        /// a drag reuse them. Nothing is drawn without visible video or when the overlay is off.
        /// </summary>
        private void DrawOverlay(bool compose)
        {
            if (player != null && player.VideoVisible && overlayShown)
            {
                CreateOverlayRes();
                Graphics gfx = player.BeginPaintOverlay();
                if (gfx == null)
                {
                    return;
                }

                // With a background that isn't fully opaque, text is drawn without antialiasing.
                if (overlayBack.A < 255)
                {
                    gfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                }

                ClearOverlay(gfx);
                DrawOverlayText(gfx);
                DrawOverlayRect(gfx);

                player.EndPaintOverlay(gfx, compose);
                if (stateZoom == ZoomState.NotZooming)
                {
                    DisposeOverlayRes();
                }
            }
        }



        public delegate void DoDrawPTZOverlayDelegate(bool stop, float x, float y, float z);
        /// <summary>
        /// PTZ feedback overlay. It draws a crosshair, adds a zoom pointer when z is nonzero and a
        /// direction arrow when x or y is nonzero, and stop clears it. Marshals to the UI thread,
        /// and exceptions are swallowed so a failing draw doesn't reach the PTZ caller.
        /// </summary>
        public void DoDrawPTZOverlay(bool stop, float x, float y, float z)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new DoDrawPTZOverlayDelegate(DoDrawPTZOverlay), new object[] { stop, x, y, z, });
                    return;
                }

                if (stop)
                {
                    player.DisableOverlay();
                    DisposeOverlayRes();
                }
                else
                {
                    CreateOverlayRes();
                    Graphics gfx = player.BeginPaintOverlay();
                    if (gfx == null)
                    {
                        return;
                    }

                    if (overlayBack.A < 255)
                    {
                        gfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    }

                    ClearOverlay(gfx);
                    DrawOverlayPTZ(gfx, x, y, z);

                    player.EndPaintOverlay(gfx, false);
                }

            }
            catch (System.Exception /*ex*/)
            {
            }
        }

        /// <summary>
        /// Reused between draws. DoCalc recomputes it from the video center on every call.
        /// </summary>
        private PTZGfxData ptzGfxDataCached = new PTZGfxData();
        private void DrawOverlayPTZ(Graphics gfx, float x, float y, float z)
        {
            Point center = new Point(player.Bounds.Width / 2, player.Bounds.Height / 2);
            ptzGfxDataCached.DoCalc(center);

            gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.CrossHairPointsLeftTop);
            gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.CrossHairPointsRightTop);
            gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.CrossHairPointsLeftBottom);
            gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.CrossHairPointsRightBottom);

            if (z != 0)
            {
                ptzGfxDataCached.DoCalcZoomPointer(z);
                gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.ZoomPointerPointsLeftTop);
                gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.ZoomPointerPointsRightTop);
                gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.ZoomPointerPointsRightBottom);
                gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.ZoomPointerPointsLeftBottom);
            }

            if (x != 0 || y != 0)
            {
                ptzGfxDataCached.DoCalcArrow(x, y);
                // The arc spans 60°, centered on the movement direction.
                gfx.DrawArc(overlayPenZoom, ptzGfxDataCached.CrosshairRect, ptzGfxDataCached.VectorAngleInDegrees - 30, 60);
                gfx.DrawLines(overlayPenZoom, ptzGfxDataCached.ArrowPointPoints);
            }
        }

        #endregion

        #region Pan-Mode

        /// <summary>
        /// Panning needs both LButtonDown and AltKeyDown, the combination stored in PanningAllowed.
        /// </summary>
        [Flags]
        private enum PanMode
        {
            None = 0,
            LButtonDown = 1,
            AltKeyDown = 2,
        }

        public bool IsLButtonDown
        {
            get
            {
                return (panningMode & PanMode.LButtonDown) == PanMode.LButtonDown;
            }
        }

        /// <summary>
        /// Adds a flag. Once both flags are set, it shows the hand cursor and returns true.
        /// </summary>
        private bool RegisterPanMode(PanMode panmode)
        {
            panningMode |= panmode;

            if ((panningMode & PanningAllowed) == PanningAllowed)
            {
                Cursor = new Cursor(Properties.Resources.Hand.Handle);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Casting 255 masks out every defined flag bit, clearing all flags.
        /// </summary>
        private void UnregisterPanMode()
        {
            UnregisterPanMode((PanMode)255);
        }

        /// <summary>
        /// Returns whether panning was active before the flag was removed. A mode of 0 clears all
        /// flags. The cursor is reset to the default in every case.
        /// </summary>
        private bool UnregisterPanMode(PanMode panmode)
        {
            bool ret = false;
            if ((panningMode & PanningAllowed) == PanningAllowed)
            {
                ret = true;
            }

            if (panmode == 0)
                panningMode = PanMode.None;
            else
                panningMode &= ~panmode;

            Cursor = Cursors.Default;

            return ret;
        }

        #endregion

        #region Zoom

        /// <summary>
        /// NotZooming becomes StartZoom on a left press, and Zooming after a drag of more than 10
        /// px. It returns to NotZooming on release or cancel.
        /// </summary>
        private enum ZoomState
        {
            NotZooming,
            StartZoom,
            Zooming,
        }

        public bool IsZoomed
        {
            get
            {
                return zoomStack.Count > 0;
            }
        }

        /// <summary>
        /// Moves the zoom center by the mouse delta scaled from screen to image pixels. With 320
        /// image px visible in a 640 px display, a 20 px drag moves the center 10 image px. Deltas
        /// under 5 px on both axes, or ones that scale to zero, return false, so the caller keeps
        /// the old anchor. Each stack level receives the new relative center.
        /// </summary>
        public bool PanView(Point p)
        {
            if (player != null)
            {
                ZoomData zoom = player.GetZoom();
                Rectangle visibleRect = player.ZoomRect;
                Size displaySize = player.Bounds.Size;
                double scaleX = (double)visibleRect.Width / (double)displaySize.Width;
                double scaleY = (double)visibleRect.Height / (double)displaySize.Height;

                int deltaX = pMouseDown.X - p.X;
                int deltaY = pMouseDown.Y - p.Y;
                if (Math.Abs(deltaX) < 5 && Math.Abs(deltaY) < 5)
                {
                    return false;
                }

                int imageDeltaX = (int)(deltaX * scaleX);
                int imageDeltaY = (int)(deltaY * scaleY);
                if (imageDeltaX == 0 && imageDeltaY == 0)
                {
                    return false;
                }

                zoom.Center.Offset(new Point(imageDeltaX, imageDeltaY));
                player.SetZoom(zoom);

                ZoomData relativeZoom = zoom.MakeRelative(player.ImageWidth, player.ImageHeight, player.Flip, player.Rotation);
                foreach (ZoomData stackEntry in zoomStack)
                {
                    stackEntry.Center = relativeZoom.Center;
                }

                if (InternalZoomChanged != null && !SuppressEventHandling)
                {
                    InternalZoomChanged(this);
                }
                ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(relativeZoom.Center, relativeZoom.Factor));
            }

            return true;
        }

        /// <summary>
        /// Zooms to the rectangle from pMouseDown to p. Its center is mapped to image coordinates,
        /// and the factor is multiplied by the smaller of the display/selection ratios so the whole
        /// selection fits. With a 640×480 display and a 160×240 selection that is min(4, 2) = 2.
        /// Selections under 10 px wide or high are ignored.
        /// </summary>
        public void ZoomIn(Point p)
        {
            if (player != null)
            {
                Point selectionCenter = new Point((pMouseDown.X + p.X) / 2, (pMouseDown.Y + p.Y) / 2);
                Rectangle visibleRect = player.ZoomRect;
                Size displaySize = player.Bounds.Size;
                double scaleX = (double)visibleRect.Width / (double)displaySize.Width;
                double scaleY = (double)visibleRect.Height / (double)displaySize.Height;

                Point imageCenter = new Point();
                imageCenter.X = visibleRect.X + (int)(selectionCenter.X * scaleX);
                imageCenter.Y = visibleRect.Y + (int)(selectionCenter.Y * scaleY);

                int selectionWidth = Math.Max(1, Math.Abs(p.X - pMouseDown.X));
                int selectionHeight = Math.Max(1, Math.Abs(p.Y - pMouseDown.Y));
                if (selectionWidth < 10 || selectionHeight < 10)
                {
                    return;
                }

                double factorX = (double)displaySize.Width / (double)selectionWidth;
                double factorY = (double)displaySize.Height / (double)selectionHeight;

                // false marks the center as absolute image coordinates. The stack receives the
                // relative form below.
                ZoomData zoom = new ZoomData(player.GetZoom().Factor * (factorX < factorY ? factorX : factorY), imageCenter, false);
                player.SetZoom(zoom);

                ZoomData relativeZoom = zoom.MakeRelative(player.ImageWidth, player.ImageHeight, player.Flip, player.Rotation);
                zoomStack.Add(relativeZoom);

                if (InternalZoomChanged != null && !SuppressEventHandling)
                {
                    InternalZoomChanged(this);
                }
                ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(relativeZoom.Center, relativeZoom.Factor));
            }
        }

        /// <summary>
        /// Uses the control's center together with the current pMouseDown, so the result depends on
        /// the last press point.
        /// </summary>
        public void ZoomIn()
        {
            ZoomIn(new Point(Width / 2, Height / 2));
        }

        /// <summary>
        /// Zooms around the image point under p and pushes the relative zoom. It then moves the
        /// mouse cursor onto the same image point in the new view, clamped to the video rectangle,
        /// so repeated scrolling stays on that point.
        /// </summary>
        public void ZoomInByWheel(Point p, double factor)
        {
            if (player != null)
            {
                Rectangle visibleRect = player.ZoomRect;
                Rectangle displayRect = player.Bounds;
                Size displaySize = displayRect.Size;
                double scaleX = (double)visibleRect.Width / (double)displaySize.Width;
                double scaleY = (double)visibleRect.Height / (double)displaySize.Height;

                Point imageOffset = new Point((int)(p.X * scaleX), (int)(p.Y * scaleY));
                Point imageCenter = new Point();
                imageCenter.X = visibleRect.X + imageOffset.X;
                imageCenter.Y = visibleRect.Y + imageOffset.Y;

                ZoomData zoom = new ZoomData(player.GetZoom().Factor * factor, imageCenter, false);
                player.SetZoom(zoom);

                ZoomData relativeZoom = zoom.MakeRelative(player.ImageWidth, player.ImageHeight, player.Flip, player.Rotation);
                zoomStack.Add(relativeZoom);

                // keep the cursor above the zoomed image point
                visibleRect = player.ZoomRect;
                scaleX = (double)visibleRect.Width / (double)displaySize.Width;
                scaleY = (double)visibleRect.Height / (double)displaySize.Height;

                int cursorX = displayRect.X + (int)((imageCenter.X - visibleRect.X) / scaleX);
                int cursorY = displayRect.Y + (int)((imageCenter.Y - visibleRect.Y) / scaleY);
                if (cursorX < displayRect.X)
                {
                    cursorX = displayRect.X;
                }
                if (cursorY < displayRect.Y)
                {
                    cursorY = displayRect.Y;
                }
                if (cursorX > displayRect.Right)
                {
                    cursorX = displayRect.Right;
                }
                if (cursorY > displayRect.Bottom)
                {
                    cursorY = displayRect.Bottom;
                }
                Cursor.Position = PointToScreen(new Point(cursorX, cursorY));

                if (InternalZoomChanged != null && !SuppressEventHandling)
                {
                    InternalZoomChanged(this);
                }
                ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(relativeZoom.Center, relativeZoom.Factor));
            }
        }

        /// <summary>
        /// Pops one level. The previous stack entry is converted back to absolute and applied, or
        /// the default ZoomData when only one level exists. Nothing happens when not zoomed.
        /// </summary>
        public void ZoomOut()
        {
            if (player != null && IsZoomed)
            {
                ZoomData zoom;
                if (zoomStack.Count > 1)
                {
                    zoom = zoomStack[zoomStack.Count - 2].MakeAbsolute(player.ImageWidth, player.ImageHeight, player.Flip, player.Rotation);
                }
                else
                {
                    zoom = new ZoomData();
                }

                player.SetZoom(zoom);
                zoomStack.RemoveAt(zoomStack.Count - 1);

                ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(zoom.Center, zoom.Factor));
            }
        }

        /// <summary>
        /// Resets to factor 1 with an empty center and empties the stack.
        /// </summary>
        public void ZoomClear()
        {
            if (player != null && IsZoomed)
            {
                player.SetZoom(new ZoomData(1.0, Point.Empty, false));
                zoomStack.Clear();

                ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(Point.Empty, 1.0));
            }
        }

        private void StopZooming()
        {
            StopZooming(Point.Empty, false);
        }

        /// <summary>
        /// With finishZoom and a location, it zooms to the dragged rectangle. Cancelling sets
        /// pMouseDown to the current cursor, so a following pan or zoom starts there. Both paths
        /// switch off the overlay, release mouse capture and free overlay resources.
        /// </summary>
        private void StopZooming(Point location, bool finishZoom)
        {
            if (finishZoom && stateZoom == ZoomState.Zooming && !location.IsEmpty)
            {
                Rectangle r = player.Bounds;
                Point pDisplay = new Point(location.X - r.X, location.Y - r.Y);
                ZoomIn(ForceInsideDisplay(pDisplay));
            }
            else if (!finishZoom && player != null)
            {
                Point pCursor = PointToClient(Cursor.Position);
                pMouseDown = new Point(pCursor.X - player.Bounds.X, pCursor.Y - player.Bounds.Y);
            }

            if (player != null)
            {
                player.DisableOverlay();
                player.MouseCapture = false;
            }

            stateZoom = ZoomState.NotZooming;
            DisposeOverlayRes();
        }

        #endregion

        #region PTZ

        public bool PtzSupported
        {
            get
            {
                return this.ptz != null && this.ptz.Supported;
            }
        }

        public bool PtzHomeSupported
        {
            get
            {
                return this.ptz != null && this.ptz.HomeSupported;
            }
        }

        public bool PtzMode { get => ptz.Mode; set => ptz.MouseWheelUp(); }

        public bool PtzAllowed
        {
            get
            {
                return this.ptz != null && this.ptz.Allowed;
            }
        }

        /// <summary>
        /// Only a change of value activates or deactivates the axis joystick and refreshes the info
        /// bar, where the joystick icon may appear.
        /// </summary>
        public bool JoystickActive
        {
            get
            {
                return this.bJoystickActive;
            }

            set
            {
                if(bJoystickActive == value)
                {
                    return;
                }
                else
                {
                    bJoystickActive = value;
                    if(bJoystickActive)
                    {
                        ptz.ActivateAxisJoystick();
                    }
                    else
                    {
                        ptz.DeactivateAxisJoystick();
                    }
                    UpdateInfo(true);
                }
            }
        }

        public string[] GetJoystickButtons()
        {
            return ptz.GetJoystickButtons();
        }

        public PTZClass.JoystickButtonActions[] GetJoystickButtonActions()
        {
            return ptz.GetJoystickButtonActions();
        }

        public PTZClass.JoystickButtonActions GetJoystickButtonAction(int button, out int preset_index)
        {
            return ptz.GetJoystickButtonAction(button, out preset_index);
        }

        public void SetJoystickButtonAction(int button, PTZClass.JoystickButtonActions action, int preset_index, bool applyToAll)
        {
            ptz.SetJoystickButtonAction(button, action, preset_index, applyToAll);
        }

        public void SetJoystickConfiguration(int axisNr, int deadZone, int overlap, int threshold, float sensitivity, float curveCoeff, bool inverted)
        {
            ptz.SetJoystickConfiguration(axisNr, deadZone, overlap, threshold, sensitivity, curveCoeff, inverted);
        }

        public void JoystickAxisConfigurationReset()
        {
            ptz.JoystickAxisConfigurationReset();
        }

        public void OnPtzSupportChanged(object sender, EventArgs e)
        {
            UpdateInfo(false);
        }

        public void PtzGotoHome()
        {
            ptz.GotoHome();
        }

        public void PtzGotoPreset(string presetToken)
        {
            ptz.GotoPreset(presetToken);
        }

        PTZPreset[] presets;
        DateTime dtPresetUpdate = DateTime.MinValue;
        public PTZPreset[] PtzGetPresets()
        {
            return PtzGetPresets(30);
        }

        /// <summary>
        /// Caches the presets for cacheInSecs, measured in UTC. The parameterless overload uses 30
        /// s. A null result is fetched again on the next call.
        /// </summary>
        public PTZPreset[] PtzGetPresets(int cacheInSecs)
        {
            if (presets != null)
            {
                if ((DateTime.UtcNow - dtPresetUpdate).TotalSeconds <= cacheInSecs)
                {
                    return presets;
                }
            }

            presets = ptz.GetPresets();
            dtPresetUpdate = DateTime.UtcNow;

            return this.presets;
        }

        public PTZStatus PtzGetStatus()
        {
            return ptz.GetStatus();
        }

        /// <summary>
        /// Raises OnSelectCameraForJoystick with the direction flag, if anyone subscribed.
        /// </summary>
        internal void SelectCameraForJoystick(bool bNextCam)
        {
            if (OnSelectCameraForJoystick != null)
            {
                OnSelectCameraForJoystick(bNextCam);
            }
        }

        #endregion

        #region Gdi stuff

        private Font overlayFont;               // font for overlay texts
        private StringAlignment overlayAlignX;  // text overlay horizontal alignment
        private StringAlignment overlayAlignY;  // text overlay vertical alignment
        private Color overlayFore;              // text overlay foreground color
        private Color overlayBack;              // text overlay background color
        private bool overlayShown;              // is the overlay shown?
        private RectangleF overlayRect;         // the background rectangle of the overlay
        private Pen overlayPenTrans;            // opaque pen
        private Pen overlayPenZoom;             // pen for drawing zoom rectangle
        private Pen overlayPenFore;             // pen for drawing back/trans rectangle
        private Brush overlayBrushTrans;        // opaque brush
        private Brush overlayBrushBack;         // back brush
        private Brush overlayBrushFore;         // fore brush (for drawing text)

        #endregion

        #region Lighting

        /// <summary>
        /// Hover flags for the four reset icons. lighting_MouseMove sets one only while its slider
        /// is not at 0.
        /// </summary>
        private bool overBright = false;
        private bool overContr = false;
        private bool overSat = false;
        private bool overHue = false;
        /// <summary>
        /// Press flags for the reset icons, set on mouse down over a hovered icon and cleared on
        /// every mouse up.
        /// </summary>
        private bool downBright = false;
        private bool downContr = false;
        private bool downSat = false;
        private bool downHue = false;
        /// <summary>
        /// Refreshed by each ShowLightingControl call. While false, hovering shows the
        /// not-supported tooltip.
        /// </summary>
        private bool bImageAdjustmentSupported = true;
        private Size imageAdjustmentTextSize;

        /// <summary>
        /// Set while code writes slider values, so lighting_ValueChanged doesn't push them back to
        /// the player.
        /// </summary>
        private bool bSuppressLightingChangeHandling = false;

        public enum LightingChange
        {
            Brightness = 0,
            Contrast,
            Saturation,
            Hue,
        }

        private void disable_focus(object sender, EventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Enables sliders according to the player's capability. A C21Player gets only brightness
        /// and contrast, and without a player all four are enabled.
        /// </summary>
        private void ShowLightingControl()
        {
            if (bDisposed)
            {
                return;
            }

            if (!showLighting)
            {
                return;
            }

            bImageAdjustmentSupported = player != null ? player.IsImageAdjustmentSupported : true;

            if(!bImageAdjustmentSupported)
            {
                brightnessBar.Enabled = false;
                contrastBar.Enabled = false;
                saturationBar.Enabled = false;
                hueBar.Enabled = false;
            }
            else
            {
                brightnessBar.Enabled = true;
                contrastBar.Enabled = true;
                saturationBar.Enabled = !(player is C21Player);
                hueBar.Enabled = !(player is C21Player);
            }

            lightingControl.Visible = true;
        }

        /// <summary>
        /// Hides the panel after 1.5 s without activity. It then records whether the cursor is
        /// still over the panel, so OnMouseMove doesn't reopen it at once.
        /// </summary>
        private void lightingTimer_Tick(object sender, EventArgs e)
        {
            lightingTimer.Stop();

            if(bDisposed)
            {
                return;
            }


            lightingControl.Visible = false;
            leaveLightingBounds = lightingControl.Bounds.Contains(PointToClient(Cursor.Position));
            // just for safety
            if (toolTip.Tag == lightingControl)
            {
                toolTip.Tag = null;
                toolTip.Hide(lightingControl);
            }
        }

        /// <summary>
        /// Restarts the hide timer on each move. Over the panel itself, hovering a changed slider's
        /// icon (brightness x 1–17, contrast 26–42, saturation 51–66, hue 76–92, y 2–18) marks it
        /// for a reset click. The panel repaints only when a flag flips.
        /// </summary>
        private void lighting_MouseMove(object sender, MouseEventArgs e)
        {
            lightingTimer.Stop();

            if (bDisposed)
            {
                return;
            }

            lightingTimer.Start();

            // show tooltip if image adjustment isn't supported
            if (!bImageAdjustmentSupported && toolTip.Tag != lightingControl)
            {
                toolTip.Tag = lightingControl;

                // Measured once with the default font and cached, to center the tooltip under the
                // panel.
                if(imageAdjustmentTextSize.Width == 0)
                {
                    using (Graphics g = lightingControl.CreateGraphics())
                    {
                        SizeF s = g.MeasureString(Properties.Resources.ImageAdjustmentNotSupported, SystemFonts.DefaultFont);
                        imageAdjustmentTextSize = new Size((int)Math.Ceiling(s.Width), (int)Math.Ceiling(s.Height));
                    }
                }
                toolTip.Show(
                    Properties.Resources.ImageAdjustmentNotSupported, 
                    lightingControl, 
                    lightingControl.Width / 2 - imageAdjustmentTextSize.Width / 2, 
                    lightingControl.Bottom);
            }

            if (sender == lightingControl)
            {
                bool t;
                if ((t = brightnessBar.Value != 0 && 1 <= e.X && e.X <= 17 && 2 <= e.Y && e.Y <= 18 + 0) != overBright)
                {
                    overBright = t;
                    lightingControl.Invalidate();
                }
                if ((t = contrastBar.Value != 0 && 26 <= e.X && e.X <= 42 && 2 <= e.Y && e.Y <= 18 + 0) != overContr)
                {
                    overContr = t;
                    lightingControl.Invalidate();
                }
                if ((t = saturationBar.Value != 0 && 51 <= e.X && e.X <= 66 && 2 <= e.Y && e.Y <= 18 + 0) != overSat)
                {
                    overSat = t;
                    lightingControl.Invalidate();
                }
                if ((t = hueBar.Value != 0 && 76 <= e.X && e.X <= 92 && 2 <= e.Y && e.Y <= 18 + 0) != overHue)
                {
                    overHue = t;
                    lightingControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Leaving the panel clears every hover flag.
        /// </summary>
        private void lightingControl_MouseLeave(object sender, EventArgs e)
        {
            if(bDisposed)
            {
                return;
            }
            overContr = overBright = overSat = overHue = false;
            lightingControl.Invalidate();
        }

        /// <summary>
        /// A left press over a highlighted icon arms its reset. Only the first matching icon is
        /// taken.
        /// </summary>
        private void lightingControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (bDisposed)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                if (overBright)
                {
                    overBright = false;
                    downBright = true;
                    lightingControl.Invalidate();
                }
                else if (overContr)
                {
                    overContr = false;
                    downContr = true;
                    lightingControl.Invalidate();
                }
                else if (overSat)
                {
                    overSat = false;
                    downSat = true;
                    lightingControl.Invalidate();
                }
                else if (overHue)
                {
                    overHue = false;
                    downHue = true;
                    lightingControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Releasing inside the same icon box resets that slider to 0, which reaches the player
        /// through lighting_ValueChanged. All press flags are cleared either way.
        /// </summary>
        private void lightingControl_MouseUp(object sender, MouseEventArgs e)
        {
            if(bDisposed)
            {
                return;
            }

            if (downBright && 1 <= e.X && e.X <= 17 && 2 <= e.Y && e.Y <= 18 + 0)
            {
                brightnessBar.Value = 0;
                lightingControl.Invalidate();
            }
            else if (downContr && 26 <= e.X && e.X <= 42 && 2 <= e.Y && e.Y <= 18 + 0)
            {
                contrastBar.Value = 0;
                lightingControl.Invalidate();
            }
            else if (downSat && 51 <= e.X && e.X <= 66 && 2 <= e.Y && e.Y <= 18 + 0)
            {
                saturationBar.Value = 0;
                lightingControl.Invalidate();
            }
            else if (downHue && 76 <= e.X && e.X <= 92 && 2 <= e.Y && e.Y <= 18 + 0)
            {
                hueBar.Value = 0;
                lightingControl.Invalidate();
            }
            downBright = downContr = downSat = downHue = false;
        }

        /// <summary>
        /// Icons are drawn at x 1, 26, 51 and 76, the same boxes the hit tests use.
        /// </summary>
        private void lightingPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImage(CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_brightness), new Point(1, 2));
            e.Graphics.DrawImage(CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_contrast), new Point(26, 2));
            e.Graphics.DrawImage(CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_saturation), new Point(51, 2));
            e.Graphics.DrawImage(CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_hue), new Point(76, 2));
        }

        /// <summary>
        /// Pushes a user's slider change to the player as value/100, so 25 becomes 0.25.
        /// </summary>
        private void lighting_ValueChanged(object sender, EventArgs e)
        {
            if (bSuppressLightingChangeHandling || bDisposed)
                return;

            if (player != null)
            {
                if (sender == contrastBar)
                {
                    player.Contrast = contrastBar.Value / 100.0;
                }
                else if (sender == brightnessBar)
                {
                    player.Brightness = brightnessBar.Value / 100.0;
                }
                else if (sender == saturationBar)
                {
                    player.Saturation = saturationBar.Value / 100.0;
                }
                else if (sender == hueBar)
                {
                    player.Hue = hueBar.Value / 100.0;
                }
            }
        }

        /// <summary>
        /// Sets the player and the slider from code while lighting_ValueChanged is suppressed.
        /// value is in slider units, so 30 sets the player to 0.3. Marshals to the UI thread and
        /// does nothing without a player.
        /// </summary>
        public void ChangeLighting(LightingChange lightingChange, int value)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<LightingChange, int>(ChangeLighting), lightingChange, value);
                return;
            }

            if (player == null || bDisposed)
                return;

            bSuppressLightingChangeHandling = true;

            // set slider and player but don't save to profile
            switch (lightingChange)
            {
                case LightingChange.Brightness:
                    player.Brightness = ((double)value) / 100; 
                    brightnessBar.Value = value;
                    break;

                case LightingChange.Contrast:
                    player.Contrast = ((double)value / 100);
                    contrastBar.Value = value;
                    break;

                case LightingChange.Saturation:
                    player.Saturation = ((double)value) / 100;
                    saturationBar.Value = value;
                    break;

                case LightingChange.Hue:
                    player.Hue = ((double)value) / 100;
                    hueBar.Value = value;
                    break;
            }

            bSuppressLightingChangeHandling = false;
        }

        /// <summary>
        /// When the player has loaded its defaults, the sliders are synced to its lighting values
        /// times 100. The zoom stack is rebuilt from the player's zoom (one relative entry unless
        /// the factor is 1), and the video is refitted.
        /// </summary>
        private void OnDefaultSettingsLoaded(object sender, EventArgs e)
        {
            if (Disposing || IsDisposed || player == null)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action<object, EventArgs>(OnDefaultSettingsLoaded), sender, e);
                return;
            }

            bSuppressLightingChangeHandling = true;
            brightnessBar.Value = (int)(player.Brightness * 100);
            contrastBar.Value = (int)(player.Contrast * 100);
            saturationBar.Value = (int)(player.Saturation * 100);
            hueBar.Value = (int)(player.Hue * 100);
            
            bSuppressLightingChangeHandling = false;

            // load zoom factor to player
            zoomStack.Clear();

            ZoomData z = player.GetZoom();
            if (z.Factor != 1)
            {
                zoomStack.Add(z.MakeRelative(player.ImageWidth, player.ImageHeight, player.Flip, player.Rotation));
            }

            Rectangle r = MaintainAspectRatio(ClientRectangle);
            player.DoResize(r);
        }

        #endregion

        #region Info bar

        /// <summary>
        /// Small bordered label in the info bar that shows an optional square icon and text in
        /// Courier New. Its width is recomputed in PreLayout after the image, text or font size
        /// changed.
        /// </summary>
        private class InfoControl : Control
        {
            public InfoControl()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
                fontHeight = 8;
                font = new Font("Courier New", fontHeight);
                // Starts square, 16×16 for font size 8.
                Size = new Size(fontHeight + 8, fontHeight + 8);
                Enabled = true;
                Visible = false;
                img = null;
                text = "";
            }

            private Image img;

            public Image Image
            {
                get
                {
                    return this.img;
                }

                set
                {
                    newWidth = true;
                    this.img = value;
                    Invalidate();
                }
            }

            private bool _recalcWidthOnTextChange;

            public bool RecalcWidthOnTextChange
            {
                set
                {
                    _recalcWidthOnTextChange = value;
                }
            }

            private string text;

            /// <summary>
            /// Marks the width for recomputation. With RecalcWidthOnTextChange, it measures at once
            /// when the text length changes or the text becomes or stops being empty, so '12:00:00'
            /// to '12:00:01' keeps the width.
            /// </summary>
            public new string Text
            {
                get
                {
                    return this.text;
                }

                set
                {
                    if (this.text != value)
                    {
                        newWidth = true;
                        bool recalc = false;
                        if (_recalcWidthOnTextChange)
                        {
                            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(text))
                            {
                                recalc = true;
                            }
                            else
                            {
                                recalc = text.Length != value.Length;
                            }
                        }
                        this.text = value;
                        if (recalc)
                        {
                            CalcWidth(text);
                        }
                    }

                    Invalidate();
                }
            }

            /// <summary>
            /// The width is the measured text rounded up, plus Height for the icon square.
            /// Exceptions while measuring are ignored, leaving the previous width.
            /// </summary>
            private void CalcWidth(string s)
            {
                try
                {
                    Graphics gfx = CreateGraphics();
                    Width = (s == null) ? 0 : (int)Math.Ceiling(gfx.MeasureString(s, this.font).Width);
                    if (img != null)
                    {
                        Width += Height;
                    }
                    gfx.Dispose();
                }
                catch (Exception /*e*/)
                {
                }
            }

            private int fontHeight;

            /// <summary>
            /// Height follows the font size plus 8 px, and the font is recreated at the new size.
            /// </summary>
            public new int FontHeight
            {
                set
                {
                    if (value != this.fontHeight)
                    {
                        newWidth = true;
                        this.fontHeight = value;
                        Height = this.fontHeight + 8;
                        this.font.Dispose();
                        this.font = new Font("Courier New", fontHeight);
                    }
                }
            }

            private Font font;

            public new Font Font
            {
                get
                {
                    return this.font;
                }
            }

            private bool newWidth;

            /// <summary>
            /// Applies the font size chosen by UpdateInfo and recalculates the width if it is
            /// marked stale. A label without text becomes square.
            /// </summary>
            public void PreLayout(int fontHeight)
            {
                this.FontHeight = fontHeight;

                if (this.newWidth)
                {
                    if (this.text != "")
                    {
                        CalcWidth(this.text);
                    }
                    else
                    {
                        this.Width = this.Height;
                    }
                    this.newWidth = false;
                }
            }

            private static Pen forePen = new Pen(Color.Silver);
            private static Brush foreBrush = new SolidBrush(Color.Silver);

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (img != null)
                {
                    // The icon is drawn square at the left with a 1 px inset.
                    e.Graphics.DrawImage(img, new Rectangle(1, 1, Height - 2, Height - 2));
                }
                if (!string.IsNullOrEmpty(text))
                {
                    SizeF s = e.Graphics.MeasureString(text, font);
                    if (img != null)
                    {
                        // With an icon, the text is shifted 4 px to the right.
                        e.Graphics.DrawString(text, font,
                            foreBrush, (Width - s.Width) / 2 + 4, (Height - s.Height) / 2 - 0.5F);
                    }
                    else
                    {
                        e.Graphics.DrawString(text, font,
                            foreBrush, (Width - s.Width) / 2, (Height - s.Height) / 2 - 0.5F);
                    }
                }

                e.Graphics.DrawRectangle(forePen, new Rectangle(0, 0, Width - 1, Height - 1));
            }

            /// <summary>
            /// Forwards mouse-up to the parent in the parent's coordinates, so releasing over a
            /// label acts like releasing on the camera control.
            /// </summary>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);

                CamControl cc = this.Parent as CamControl;
                if (cc != null)
                {
                    Point newLoc = cc.PointToClient(PointToScreen(e.Location));
                    cc.OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, newLoc.X, newLoc.Y, e.Delta));
                }
            }
        }

        #endregion

        #region Video segments

        public event EventHandler VideoSegmentsChanged;

        /// <summary>
        /// Fetches segments from the player and labels them with the name label's text. Returns
        /// null after dispose, and keeps the last data when there is no player.
        /// </summary>
        public LineData UpdateLineData()
        {
            if (bDisposed)
            {
                return null;
            }

            if (player != null)
            {
                _lineData = player.GetVideoSegments();
            }

            if (_lineData != null)
            {
                _lineData.Name = infoName.Text;
            }

            return _lineData;
        }

        public DateTime CurrentTime
        {
            get
            {
                return player != null ? player.CurrentTime : DateTime.MinValue;
            }
        }

        public TimeSpan FrameDuration
        {
            get
            {
                if (player != null)
                {
                    return player.FrameDuration;
                }

                // TimeSpan.MinValue signals that there is no player.
                qualeliaLogger.DebugFormat("player is null, returning {0} as FrameDuration", TimeSpan.MinValue);
                return TimeSpan.MinValue;
            }
        }

        public void UpdateVideoSegments()
        {
            if (player != null)
            {
                player.UpdateVideoSegments();
            }
        }

        /// <summary>
        /// Raised asynchronously on the UI thread, and only once a window handle exists, since
        /// BeginInvoke needs one.
        /// </summary>
        void player_VideoSegmentsChanged(object sender, EventArgs e)
        {
            if (VideoSegmentsChanged != null && !IsDisposed && IsHandleCreated)
            {
                BeginInvoke(VideoSegmentsChanged, this, e);
            }
        }

        /// <summary>
        /// Raises VideoSegmentsChanged once the handle exists, covering player notifications that
        /// arrived before it.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (VideoSegmentsChanged != null)
            {
                BeginInvoke(VideoSegmentsChanged, this, e);
            }
        }

        #endregion

        #region Other stuff

        /// <summary>
        /// Arrow keys count as input keys, so they reach OnKeyDown instead of moving focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// The info bar is laid out again each time the control becomes visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                UpdateInfo(true);
            }
        }

        void player_LoginChanged(object sender, CCLoginEventArgs e)
        {
            if (LoginChanged != null)
            {
                LoginChanged(this, e);
            }
        }

        #endregion
    }
}
