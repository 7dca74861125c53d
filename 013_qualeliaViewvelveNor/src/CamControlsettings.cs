/*
 * Holds CamControl's shared fields and the code that lays out the info bar, tracks recording mode,
 * fits the video to the image's aspect ratio, saves and restores the control as XML, and exports
 * or prints the current image. UpdateInfo chooses which labels show, sizes them for the control
 * and places them along the bottom edge. LoadFromXml creates a control, binds it to its channel
 * and restores player settings, replay position, overlay and zoom stack in turn. Print uses the
 * brushes and pen from InitPrint and clears them at its end, so InitPrint must come before each
 * Print.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Xml;
using qualelia.Logging;
using System.IO;
using System.Collections.Generic;
using qualelia.CaptureCAM;
using qualelia.Client.Data;
using System.Linq;
using qualelia.View.velveNor.Dialogs;
using qualelia.View.Utility;
using System.Xml.Serialization;

namespace qualelia.View.velveNor
{
    partial class CamControl
    {
        #region Private members

        /// <summary>
        /// Spinner frames shown in the recording label while the recording state is not yet shown.
        /// </summary>
        private readonly char[] timerCountdownSymbols = { '-', '\\', '|', '/' };

        /// <summary>
        /// States in which CanBeMasterCam allows this camera to be synchronization master.
        /// </summary>
        private readonly List<CamState> allowedMasterStates = new List<CamState> { CamState.Replay, CamState.Paused };

        #endregion

        #region Members

        private ICamPlayer player;
        /// <summary>
        /// Zoom levels with the innermost last, stored relative to the image so they survive
        /// format, flip and rotation changes.
        /// </summary>
        private List<ZoomData> zoomStack;

        private Timer lightingTimer;
        private UserControl lightingControl;
        private TrackBar contrastBar;
        private TrackBar brightnessBar;
        private TrackBar saturationBar;
        private TrackBar hueBar;

        private ToolTip toolTip;

        private string overlayText;
        private StringFormat overlayFormat;
        private Timer timer;

        /// <summary>
        /// Replay speed multiplier, 1.0 by default. A zero speed passed to GoOffline or
        /// GoLiveOffset leaves it unchanged.
        /// </summary>
        private double _speed = 1.0;
        private LineData _lineData;

        private bool bDisposed;
        private bool bIsMaster;
        private bool bForceAsMaster;

        /// <summary>
        /// Both flags must be set in panningMode for panning to be active.
        /// </summary>
        private PanMode PanningAllowed = PanMode.LButtonDown | PanMode.AltKeyDown;

        private PTZClass ptz;

        private InfoControl infoState;
        private InfoControl infoTime;
        private InfoControl infoName;
        private InfoControl infoSpeed;
        private InfoControl infoKey;
        private InfoControl infoRecord;
        private InfoControl infoJoystick;
        private InfoControl infoSync;

        private string cameraName = "";

        private string channelId;
        private IChannelInfo2 camInfo;
        private string savedVideoServer;
        private string savedCameraId;

        private string[] textIds;
        private ITextChannelInfo[] textInfos;

        private int timerCountdownSymbol;
        private Timer recordingModeUpdateCountdownTimer;
        /// <summary>
        /// The first non-recording check shows '-' and leaves the spinner running. Later checks
        /// show STOP.
        /// </summary>
        private bool bFirstTime = true;

        private CamState state;
        private CCPlayerCommand? PrevCommand;

        private ZoomState stateZoom;
        private Point pMouseDown;
        private Rectangle zoomRect;
        private bool leaveLightingBounds;
        private PanMode panningMode;
        private bool bJoystickActive;

        private bool showStateInfo;
        private bool showTimeInfo;
        private bool showNameInfo;
        private bool showSpeedInfo;
        private bool showKeyInfo;
        private bool showRecordInfo;
        private bool showLighting;
        #endregion

        #region Info bar

        /// <summary>
        /// Stores which labels and the lighting panel may show, then lays out the info bar again.
        /// </summary>
        public void ShowInfo(bool state, bool time, bool name, bool speed, bool key, bool recording, bool lighting)
        {
            this.showTimeInfo = time;
            this.showNameInfo = name;
            this.showStateInfo = state;
            this.showSpeedInfo = speed;
            this.showKeyInfo = key;
            this.showRecordInfo = recording;
            this.showLighting = lighting;
            this.UpdateInfo(true);
        }

        /// <summary>
        /// NoRecords and AccessDenied show the state label even when state info is off. Speed, time
        /// and key labels need a player in a video mode, and speed is hidden while live. Returns
        /// early after dispose.
        /// </summary>
        private void UpdateInfoVisibility(bool changeRecModeFlag)
        {
            if (bDisposed)
            {
                return;
            }

            this.infoName.Visible =
                (this.camInfo != null && this.showNameInfo);
            this.infoState.Visible = 
                (this.state == CamState.NoRecords || this.state == CamState.AccessDenied || this.showStateInfo);
            this.infoSync.Visible = bIsMaster;

            if (changeRecModeFlag)
                this.UpdateRecordingModeControl();

            // videoMode is true when a player exists and either video is visible or the state is
            // neither Error nor AccessDenied.
            bool videoMode =
                (player != null && (player.VideoVisible || (state != CamState.Error && state != CamState.AccessDenied)));
            this.infoSpeed.Visible = (videoMode && this.showSpeedInfo && state != CamState.Live);
            this.infoTime.Visible = (videoMode && this.showTimeInfo);
            this.infoKey.Visible = (videoMode && this.showKeyInfo && player.KeyFramesOnly);
            
            infoJoystick.Visible = JoystickActive && PTZClass.IsJoystickAvailable && PtzSupported;

            ReorderControls();
        }

        /// <summary>
        /// Font size steps with the control size: 8 when width or height is below 250 px, 9 below
        /// 500, otherwise 10. Marshals to the UI thread with BeginInvoke.
        /// </summary>
        private void UpdateInfo(bool changeRecModeFlag)
        {
            if (Disposing || IsDisposed)
                return;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(UpdateInfo), changeRecModeFlag);
                return;
            }

            this.UpdateInfoVisibility(changeRecModeFlag);

            int totalWidth = 0;
            int fontHeight = (this.Width < 250 || this.Height < 250) ? 8 : ((this.Width < 500 || this.Height < 500) ? 9 : 10);

            // Order matters: the first seven are placed left to right, and infoName comes last and
            // is placed separately.
            List<InfoControl> infos = new List<InfoControl>(
            new InfoControl[] { infoState, infoSync, infoRecord, infoJoystick, infoKey, infoSpeed, infoTime, infoName }
            );
            foreach (InfoControl ic in infos)
            {
                ic.PreLayout(fontHeight);
                if (ic != infoName)
                {
                    if (ic.Visible)
                    {
                        // Adds each visible label's width plus a 2 px gap, so labels 30, 40 and 60
                        // wide give 138.
                        totalWidth += (2 + ic.Width);
                    }
                }
            }

            Point p;
            Point pName = new Point(2, this.Height - this.infoName.Height - 2);

            // render name
            if (this.infoName.Visible)
            {
                // If the name at 1.5 times its width doesn't fit beside the other labels, the bar
                // uses two rows, and the wider of the name and the label group stays on the bottom
                // row. With width 300, labels 200 and name 80, 300-200-120 < 0 and the name is
                // narrower, so it moves up one row.
                if ((this.Width - totalWidth - (3 * this.infoName.Width / 2)) < 0)
                {
                    if (this.infoName.Width < totalWidth)
                    {
                        p = new Point(2, this.Height - 2 * (this.infoName.Height + 2));
                    }
                    else
                    {
                        p = new Point(2, this.Height - this.infoName.Height - 2);
                        pName = new Point(2, this.Height - 2 * (this.infoName.Height + 2));
                    }
                }
                else
                {
                    // Enough room, so the name is right-aligned on the bottom row.
                    p = new Point(this.Width - 2 - this.infoName.Width, this.Height - this.infoName.Height - 2);
                }

                this.infoName.Location = p;
            }

            // render all other infos from left to right
            foreach (InfoControl ic in infos.GetRange(0, 7))
            {
                if (ic.Visible)
                {
                    ic.Location = pName;
                    pName.X += ic.Width + 2;
                    ic.Invalidate();
                }
            }
        }

        /// <summary>
        /// Sets a fixed z-order with the lighting panel in front of the labels. Exceptions are
        /// logged through HandleException instead of thrown.
        /// </summary>
        public void ReorderControls()
        {
            if (this.bDisposed)
            {
                return;
            }

            try
            {
                this.Controls.SetChildIndex(this.lightingControl, 0);
                this.Controls.SetChildIndex(this.infoSpeed, 1);
                this.Controls.SetChildIndex(this.infoState, 2);
                this.Controls.SetChildIndex(this.infoRecord, 3);
                this.Controls.SetChildIndex(this.infoJoystick, 4);
                this.Controls.SetChildIndex(this.infoTime, 5);
                this.Controls.SetChildIndex(this.infoName, 6);
                this.Controls.SetChildIndex(this.infoKey, 7);
                this.Controls.SetChildIndex(this.infoSync, 8);
            }
            catch (Exception e)
            {
                e.HandleException("CamControl ReorderControls");
            }
        }
        #endregion

        #region Miscellaneous state
        /// <summary>
        /// While live with recording info on, it shows REC with an icon when recording, or STOP
        /// after the first check, and both stop the spinner. In any other state the label is
        /// hidden.
        /// </summary>
        private void UpdateRecordingModeControl()
        {
            if (bDisposed)
            {
                return;
            }

            if (player == null)
            {
                this.infoRecord.Visible = false;
                return;
            }

            if (this.state == CamState.Live && showRecordInfo)
            {
                if (player.RecordingMode)
                {
                    if (this.recordingModeUpdateCountdownTimer != null)
                        this.recordingModeUpdateCountdownTimer.Stop();
                    this.infoRecord.Image = Properties.Resources.recordbutton_16;
                    this.infoRecord.Text = "REC";
                }
                else if (bFirstTime)
                {
                    this.infoRecord.Text = "-";
                    bFirstTime = false;
                }
                else
                {
                    if (this.recordingModeUpdateCountdownTimer != null)
                        this.recordingModeUpdateCountdownTimer.Stop();
                    this.infoRecord.Image = Properties.Resources.media_stop_16;
                    this.infoRecord.Text = "STOP";
                }

                this.infoRecord.Visible = true;
            }
            else
            {
                this.infoRecord.Visible = false;
            }
        }

        /// <summary>
        /// True when the label no longer matches the player's recording mode. While live and
        /// enabled, the text must be REC or STOP and the label visible. In other states, any
        /// visible label counts as a change.
        /// </summary>
        private bool RecordingModeChanged()
        {
            if (player == null || bDisposed)
                return false;

            bool changed = false;
            if (state == CamState.Live && showRecordInfo)
            {
                if (player.IsRecordingMode())
                {
                    changed = infoRecord.Text != "REC";
                }
                else
                {
                    changed = infoRecord.Text != "STOP";
                }
                changed = !infoRecord.Visible == true ? true : changed;
            }
            else
            {
                changed = infoRecord.Visible;
            }

            return changed;
        }

        /// <summary>
        /// Polling entry point. It lays out the bar again only when RecordingModeChanged reports a
        /// difference.
        /// </summary>
        public void UpdateRecordingMode()
        {
            if (player == null)
                return;

            if (this.RecordingModeChanged())
            {
                this.UpdateInfo(true);
            }
        }

        /// <summary>
        /// Cycles through the four spinner frames every 100 ms, wrapping back to '-' after '/'.
        /// </summary>
        void recordingModeUpdateCountdownTimer_Tick(object sender, EventArgs e)
        {
            if (this.player == null)
                return;

            this.infoRecord.Text = string.Format("{0}", this.timerCountdownSymbols[(this.timerCountdownSymbol)]);

            if (this.timerCountdownSymbol < (this.timerCountdownSymbols.Length - 1))
            {
                this.timerCountdownSymbol++;
            }
            else
            {
                timerCountdownSymbol = 0;
            }

        }

        /// <summary>
        /// Shows two decimals below 0.1× so slow speeds stay readable: 0.05 gives '0.05x', 1.5
        /// gives '1.5x' and 2 gives '2x'. Posted to the UI thread when needed.
        /// </summary>
        private void SetSpeedInfo()
        {
            if(Disposing || IsDisposed)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action(SetSpeedInfo));
                return;
            }

            if (Math.Abs(_speed) < 0.1)
                this.infoSpeed.Text = _speed.ToString("0.##") + "x";
            else
                this.infoSpeed.Text = _speed.ToString("0.#") + "x";
        }

        /// <summary>
        /// Fits the image into srcRect, with width and height swapped at 90° and 270°, centered
        /// along the unused axis. For 1920×1080 into 800×600: a = 0.417 ≤ b = 0.556, so the height
        /// becomes 800 × 0.5625 = 450 with a y offset of (600-450)/2 = 75. Without a player,
        /// srcRect is returned unchanged.
        /// </summary>
        internal Rectangle MaintainAspectRatio(Rectangle srcRect)
        {
            Rectangle dstRect = srcRect;

            if (this.player != null)
            {
                int width = this.player.ImageWidth;
                int height = this.player.ImageHeight;
                if (player.Rotation == 90 || player.Rotation == 270)
                {
                    width = this.player.ImageHeight;
                    height = this.player.ImageWidth;
                }

                double a = (double)srcRect.Width / width;
                double a2;
                double b = (double)srcRect.Height / height;
                if (a <= b)
                {
                    a2 = (double)height / width;
                    dstRect.Size = new Size(srcRect.Width, (int)(srcRect.Width * a2));
                    dstRect.Location = new Point(srcRect.X, srcRect.Y + (srcRect.Height - dstRect.Height) / 2);
                }
                else
                {
                    a2 = (double)width / height;
                    dstRect.Size = new Size((int)(srcRect.Height * a2), srcRect.Height);
                    dstRect.Location = new Point(srcRect.X + (srcRect.Width - dstRect.Width) / 2, srcRect.Y);
                }
            }

            return dstRect;
        }

        /// <summary>
        /// Sizes the player to the fitted rectangle and pins the lighting panel 2 px from the
        /// top-right corner.
        /// </summary>
        internal void DoResize()
        {
            if (bDisposed)
            {
                return;
            }

            if (this.player != null)
            {
                Rectangle r = this.MaintainAspectRatio(this.ClientRectangle);
                this.player.DoResize(r);
            }

            this.lightingControl.Location = new Point(this.Width - this.lightingControl.Width - 2, 2);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.DoResize();
            this.UpdateInfo(true);
        }
        #endregion

        #region Serialize / Deserialize

        /// <summary>
        /// Writes a CamControl element with channel, server, camera, state, PlayerMode (1 live, 2
        /// replay or paused, 0 otherwise), speed, replay time in ticks, lighting, rotation, flip,
        /// stream choice, and the joystick and master flags. An Overlay element follows, and when
        /// zoomed the current zoom and the full stack. LoadFromXml reads the same element names.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("CamControl");
            XmlHelper.AddElement(xmlOut, "channelId", this.channelId);
            if (this.savedVideoServer != null)
            {
                XmlHelper.AddElement(xmlOut, "savedVideoServer", this.savedVideoServer);
            }
            if (this.savedCameraId != null)
            {
                XmlHelper.AddElement(xmlOut, "savedCameraId", this.savedCameraId);
            }
            XmlHelper.AddElement(xmlOut, "state", (int)this.state);

            int playerMode = 0;
            if (player != null && player.IsLiveMode)
            {
                playerMode = 1;
            }
            else if ((player != null && player.IsReplayMode) || state == CamState.Paused)
            {
                playerMode = 2;
            }
            XmlHelper.AddElement(xmlOut, "PlayerMode", playerMode);
            XmlHelper.AddElement(xmlOut, "replaySpeed", this.ReplaySpeed);
            // Player time in ticks, or DateTime.MinValue ticks without a player.
            XmlHelper.AddElement(xmlOut, "replayDateTime", this.player == null ? DateTime.MinValue.Ticks : this.player.CurrentTime.Ticks);
            
            XmlHelper.AddElement(xmlOut, "contrast", this.player != null ? this.player.Contrast : 0.0);
            XmlHelper.AddElement(xmlOut, "brightness", this.player != null ? this.player.Brightness : 0.0);
            XmlHelper.AddElement(xmlOut, "saturation", this.player != null ? this.player.Saturation : 0.0);
            XmlHelper.AddElement(xmlOut, "hue", this.player != null ? this.player.Hue : 0.0);
            XmlHelper.AddElement(xmlOut, "rotation", this.player != null ? this.player.Rotation : 0);
            XmlHelper.AddElement(xmlOut, "flip", this.player != null ? this.player.Flip : false);
            XmlHelper.AddElement(xmlOut, "liveStreamSelection", this.player != null ? (int)player.LiveStreamSelection : -1);
            XmlHelper.AddElement(xmlOut, "joystickActive", this.JoystickActive);

            XmlHelper.AddElement(xmlOut, "isReplayMaster", bForceAsMaster);

            xmlOut.WriteStartElement("Overlay");
            foreach (string textId in this.textIds)
            {
                XmlHelper.AddElement(xmlOut, "channelId", textId);
            }
            XmlHelper.AddElement(xmlOut, "font", this.overlayFont);
            XmlHelper.AddElement(xmlOut, "back", this.overlayBack);
            XmlHelper.AddElement(xmlOut, "fore", this.overlayFore);
            XmlHelper.AddElement(xmlOut, "alignX", (int)this.overlayAlignX);
            XmlHelper.AddElement(xmlOut, "alignY", (int)this.overlayAlignY);
            xmlOut.WriteEndElement();

            if (this.IsZoomed)
            {
                ZoomData z;
                if (this.player != null)
                {
                    z = this.player.GetZoom();
                }
                else
                {
                    z = new ZoomData();
                }

                XmlHelper.AddElement(xmlOut, "zoomFactor", z.Factor);
                XmlHelper.AddElement(xmlOut, "zoomCenter", z.Center);
                if (this.zoomStack != null)
                {
                    xmlOut.WriteStartElement("zoomstack");
                    foreach (ZoomData z2 in this.zoomStack)
                    {
                        xmlOut.WriteStartElement("zoomdata");
                        XmlHelper.AddElement(xmlOut, "factor", z2.Factor);
                        XmlHelper.AddElement(xmlOut, "center", z2.Center);
                        XmlHelper.AddElement(xmlOut, "isRelative", z2.IsRelative);
                        xmlOut.WriteEndElement();
                    }
                    xmlOut.WriteEndElement();
                }
            }

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Order matters: SetCamInfo creates the player before lighting and orientation are applied
        /// to it. The play mode is restored next, then the overlay channels, then the zoom stack,
        /// and finally the joystick and master flags.
        /// </summary>
        public static CamControl LoadFromXml(XmlNode xmlIn, CamView view)
        {
            CamControl view2 = new CamControl(view);

            view2.savedVideoServer = XmlHelper.LoadElementString(xmlIn, "savedVideoServer", null);
            view2.savedCameraId = XmlHelper.LoadElementString(xmlIn, "savedCameraId", null);
            string id = XmlHelper.LoadElementString(xmlIn, "channelId", "");

            IChannelInfo2[] infos;
            view.Provider.AddReferencesEx(new string[] { id }, out infos);
            view2.SetCamInfo(infos != null ? infos[0] : null, id, false);

            if (view2.player != null)
            {
                view2.player.Brightness = XmlHelper.LoadElementDouble(xmlIn, "brightness", 0);
                // Each slider is set from the value the player reports back, not straight from the
                // file.
                view2.brightnessBar.Value = (int)(view2.player.Brightness*100);
                view2.player.Contrast = XmlHelper.LoadElementDouble(xmlIn, "contrast", 0);
                view2.contrastBar.Value = (int)(view2.player.Contrast*100);
                view2.player.Saturation = XmlHelper.LoadElementDouble(xmlIn, "saturation", 0);
                view2.saturationBar.Value = (int)(view2.player.Saturation*100);
                view2.player.Hue = XmlHelper.LoadElementDouble(xmlIn, "hue", 0);
                view2.hueBar.Value = (int)(view2.player.Hue*100);
                // Older files stored two flip flags. A vertical flip becomes a 180° rotation,
                // which already mirrors horizontally, so the flip flag is inverted: flipH and
                // flipV both true give rotation 180 with flip false.
                if (xmlIn["flipHorizontal"] != null || xmlIn["flipVertical"] != null)
                {
                    // old style
                    bool flipH = XmlHelper.LoadElementBool(xmlIn, "flipHorizontal", false);
                    bool flipV = XmlHelper.LoadElementBool(xmlIn, "flipVertical", false);
                    if (flipV)
                    {
                        view2.player.Rotation = 180;
                        view2.player.Flip = !flipH;
                    }
                    else
                    {
                        view2.player.Rotation = 0;
                        view2.player.Flip = flipH;
                    }
                }
                else
                {
                    view2.player.Rotation = XmlHelper.LoadElementInt(xmlIn, "rotation", 0);
                    view2.player.Flip = XmlHelper.LoadElementBool(xmlIn, "flip", false);
                }
                // A missing element keeps the player's current selection.
                view2.player.LiveStreamSelection = (CCPlayerLiveStream)XmlHelper.LoadElementInt(xmlIn, "liveStreamSelection", (int)view2.player.LiveStreamSelection);
            }

            CamState savedState = (CamState)XmlHelper.LoadElementInt(xmlIn, "state", (int)CamState.Live);
            int savedPlayerMode = XmlHelper.LoadElementInt(xmlIn, "PlayerMode", 0);
            double savedSpeed = XmlHelper.LoadElementDouble(xmlIn, "replaySpeed", 0.0);
            DateTime savedReplayTime = DateTime.MinValue;
            // Newer files store replayDateTime as ticks, older ones a file time under replayTime.
            // Any parse error falls back to MinValue.
            try
            {
                long replayTicks = XmlHelper.LoadElementInt64(xmlIn, "replayDateTime", -1);
                if (replayTicks != -1)
                {
                    savedReplayTime = new DateTime(replayTicks);
                }
                else
                {
                    replayTicks = XmlHelper.LoadElementInt64(xmlIn, "replayTime", 0);
                    savedReplayTime = DateTime.FromFileTime(replayTicks);
                }
            }
            catch (Exception /*e*/)
            {
                savedReplayTime = DateTime.MinValue;
            }

            // A saved speed of zero keeps the default 1.0.
            if (savedSpeed != 0)
            {
                view2._speed = savedSpeed;
            }
            if (savedPlayerMode == 1)
            {
                view2.GoLive();
            }
            else if (savedPlayerMode == 2)
            {
                view2.GoOffline(savedSpeed, savedReplayTime, true, (savedState == CamState.Paused));
            }
            else
            {
                // Files without PlayerMode fall back to the saved state, and replay resumes only
                // when a channel was resolved.
                if ((savedState == CamState.Replay || savedState == CamState.Paused)
                    && view2.camInfo != null)
                {
                    view2.GoOffline(savedSpeed, savedReplayTime, true, (savedState == CamState.Paused));
                }
                else
                {
                    view2.GoLive();
                }
            }

            XmlNode overlay = xmlIn["Overlay"];
            List<string> overlayIds = new List<string>();
            if (overlay != null)
            {
                foreach (XmlNode node in overlay.SelectNodes("child::channelId"))
                {
                    overlayIds.Add(node.InnerText);
                }
                view2.overlayFore = XmlHelper.LoadElementColor(overlay, "fore", view2.overlayFore);
                view2.overlayBack = XmlHelper.LoadElementColor(overlay, "back", view2.overlayBack);
                view2.overlayFont = XmlHelper.LoadElementFont(overlay, "font", view2.overlayFont);
                view2.overlayAlignX = (StringAlignment)XmlHelper.LoadElementInt(overlay, "alignX", (int)view2.overlayAlignX);
                view2.overlayAlignY = (StringAlignment)XmlHelper.LoadElementInt(overlay, "alignY", (int)view2.overlayAlignY);
            }
            // Text channels are referenced even when the list is empty, which replaces the
            // constructor's empty set.
            view.Provider.AddReferencesEx(overlayIds.ToArray(), out infos);
            view2.SetTextInfos(infos, overlayIds.ToArray(), false, false);

            XmlNode zoomStackNode = xmlIn["zoomstack"];
            if (zoomStackNode != null)
            {
                bool foundNullZoom = false;
                foreach (XmlNode node in zoomStackNode.ChildNodes)
                {
                    ZoomData z = new ZoomData();
                    z.Factor = XmlHelper.LoadElementDouble(node, "factor", z.Factor);
                    z.Center = XmlHelper.LoadElementPoint(node, "center", z.Center);
                    z.IsRelative = XmlHelper.LoadElementBool(node, "isRelative", z.IsRelative);
                    // Only the first identity zoom (factor 1, empty center) is kept, and later
                    // ones are skipped.
                    if (z.Factor == 1.0 && z.Center.IsEmpty)
                    {
                        // skip nullzoom
                        if (foundNullZoom)
                        {
                            continue;
                        }
                        foundNullZoom = true;
                    }
                    qualeliaLogger.DebugFormat("Loading zoom data: ({0}, {1}) {2}x ({3})", z.Center.X, z.Center.Y, z.Factor, z.IsRelative ? "RELATIVE" : "ABSOLUTE");
                    view2.zoomStack.Add(z);
                }
            }

            // compatibility
            ZoomData zoom = new ZoomData();
            // Older files stored a single absolute zoom. It is applied to the player, and used as
            // the stack only if no stack was read.
            zoom.Factor = XmlHelper.LoadElementDouble(xmlIn, "zoomFactor", zoom.Factor);
            zoom.Center = XmlHelper.LoadElementPoint(xmlIn, "zoomCenter", zoom.Center);

            if (zoom.Center != Point.Empty)
            {
                qualeliaLogger.DebugFormat("Set zoom: {0}, {1}; {2}", zoom.Center.X, zoom.Center.Y, zoom.Factor);
                // sets absolute zoom
                if (view2.player != null)
                    view2.player.SetZoom(zoom);

                if (view2.zoomStack.Count == 0)
                {
                    view2.zoomStack.Add(zoom);
                }
            }
            // Setting through the property activates the PTZ joystick when the saved value is
            // true.
            view2.JoystickActive = XmlHelper.LoadElementBool(xmlIn, "joystickActive", false);

            view2.bForceAsMaster = XmlHelper.LoadElementBool(xmlIn, "isReplayMaster", false);

            return view2;
        }
        #endregion

        #region Mini control and print

        /// <summary>
        /// Delegates to the player, and returns null when there is none.
        /// </summary>
        public qualelia.View.velveNor.IMiniCamControl CreateMiniCamControl()
        {
            if (player != null)
            {
                return player.CreateMiniCamControl();
            }
            return null;
        }

        #endregion

        #region Export to image/video

        /// <summary>
        /// Export counts as allowed when there is no player.
        /// </summary>
        public bool IsExportAllowed()
        {
            return player == null? true:player.IsExportAllowed();
        }

        /// <summary>
        /// Creates the target directory if needed. Failures are shown in an error message box over
        /// the host form instead of being thrown.
        /// </summary>
        public void ExportToImage(string dir, string filename)
        {
            if(player == null)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(dir);
                player.ExportToImage(Path.Combine(dir, filename));
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(FindForm(), Properties.Resources.ExportImageFailure + "\n\n" + ex.Message, Properties.Resources.ExportError, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs the export in a modal progress dialog centered over the host form. Errors are
        /// reported in a message box.
        /// </summary>
        public void ExportToVideo(string dir, string filename, DateTime from, DateTime to)
        {
            if (player == null)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(dir);
                using (ProgressForm f = new ProgressForm(dir + "\\" + filename, from, to, player))
                {
                    f.StartPosition = FormStartPosition.CenterParent;
                    f.ShowDialog(FindForm());
                }           
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(FindForm(), Properties.Resources.ExportVideoFailure + "\n\n" + ex.Message, Properties.Resources.ExportError,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Client.View.IPrintable Members

        /// <summary>
        /// The print layout size equals the on-screen client size.
        /// </summary>
        public Size PixelSize
        {
            get { return this.ClientSize; }
        }

        private Pen printPen;
        private Brush printBrushBack;
        private Brush printBrushFore;

        /// <summary>
        /// Must be called before each Print, which clears these fields at its end.
        /// </summary>
        public void InitPrint(Brush backBrush, Brush foreBrush, Pen forePen)
        {
            this.printPen = forePen;
            this.printBrushFore = foreBrush;
            this.printBrushBack = backBrush;
        }

        /// <summary>
        /// Fills printRect and lets the player draw the image. The on-screen caption rectangle is
        /// mapped proportionally into the printed image. The info labels are then printed left to
        /// right along the bottom, and the name label right-aligned, or one row above when it
        /// doesn't fit with a 6 px margin.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect)
        {
            if (bDisposed)
            {
                return;
            }

            if (this.printBrushFore == null || this.printBrushBack == null || this.printPen == null)
                return;

            printGfx.FillRectangle(this.printBrushBack, printRect);
            // draw image data as picture
            Rectangle imageRect;
            if (this.player != null && this.player.Print(printGfx, printRect, printBrushFore, printBrushBack, out imageRect))
            {
                if (!string.IsNullOrEmpty(overlayText))
                {
                    // print overlay captions
                    Rectangle lastDisplayRect = player.Bounds;
                    lastDisplayRect.Offset(-lastDisplayRect.Left, -lastDisplayRect.Top);
                    ProportionalPrintLayout lIn = new ProportionalPrintLayout(lastDisplayRect, imageRect);
                    // overlayRect is relative to the video, so it matches lastDisplayRect after
                    // that is moved to origin 0,0.
                    Rectangle captionRect = lIn.GetRectangle(Rectangle.Round(this.overlayRect));
                    using (Brush brushBack = new SolidBrush(overlayBack))
                    using (Brush brushText = new SolidBrush(overlayFore))
                    {
                        printGfx.FillRectangle(brushBack, captionRect);

                        // draw border, if not transparent
                        if (this.overlayBack.A == 255)
                        using (Pen brushFore = new Pen(overlayFore))
                        printGfx.DrawRectangle(brushFore, captionRect);
                        printGfx.DrawString(overlayText, this.overlayFont, brushText, captionRect, this.overlayFormat);
                    }
                }
            }

            // draw infos at top
            Point location = new Point(printRect.Left, printRect.Bottom);
            location = this.PrintInfo(printGfx, infoState, printRect, location);
            location = this.PrintInfo(printGfx, infoSync, printRect, location);
            location = this.PrintInfo(printGfx, infoRecord, printRect, location);
            location = this.PrintInfo(printGfx, infoJoystick, printRect, location);
            location = this.PrintInfo(printGfx, infoKey, printRect, location);
            location = this.PrintInfo(printGfx, infoSpeed, printRect, location);
            location = this.PrintInfo(printGfx, infoTime, printRect, location);

            // print name label
            if (this.infoName.Visible)
            {
                RectangleF nameRect;
                if (this.infoName.Width + 6 < printRect.Right - location.X)
                {
                    nameRect = new RectangleF(
                        printRect.Right - this.infoName.Width - 3,
                        printRect.Bottom - this.infoName.Height - 2,
                        this.infoName.Width, this.infoName.Height);
                }
                else
                {
                    nameRect = new RectangleF(
                        printRect.X + 3,
                        location.Y - this.infoName.Height - 2,
                        this.infoName.Width, this.infoName.Height);
                }

                printGfx.FillRectangle(printBrushBack, nameRect);
                PrintHelper.PrintText(printGfx, infoName.Text, infoName.Font, printBrushFore, ContentAlignment.MiddleCenter, infoName.Width, nameRect);
                nameRect.Offset(-printPen.Width / 2, -printPen.Width / 2);
                printGfx.DrawRectangle(printPen, nameRect.X, nameRect.Y, nameRect.Width, nameRect.Height);
            }

            // Cleared so a later Print without a new InitPrint returns early.
            printPen = null;
            printBrushFore = null;
            printBrushBack = null;
        }

        /// <summary>
        /// Draws one visible label 3 px right of the previous one at the bottom of printRect, and
        /// returns its top-right corner as the start for the next label. A hidden label leaves the
        /// position unchanged.
        /// </summary>
        private Point PrintInfo(Graphics printGfx, InfoControl ic, Rectangle printRect, Point bottomLeft)
        {
            if (ic.Visible)
            {
                RectangleF icRect = new RectangleF(
                    bottomLeft.X + 3,
                    printRect.Bottom - ic.Height - 2,
                    ic.Width, ic.Height);

                bottomLeft = new Point((int)icRect.Right, (int)icRect.Top);

                printGfx.FillRectangle(printBrushBack, icRect);
                if (ic.Image != null)
                {
                    printGfx.DrawImage(ic.Image, icRect);
                }
                if (!string.IsNullOrEmpty(ic.Text))
                {
                    PrintHelper.PrintText(printGfx, ic.Text, ic.Font, printBrushFore, ContentAlignment.MiddleCenter, ic.Width, icRect);
                }
                icRect.Offset(-printPen.Width / 2, -printPen.Width / 2);
                printGfx.DrawRectangle(printPen, icRect.X, icRect.Y, icRect.Width, icRect.Height);
            }

            return bottomLeft;
        }

        #endregion
    }
}
