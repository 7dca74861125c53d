/*
 * Exposes the player's view settings — rotation, flip, lighting, image size and PTZ configuration
 * — with fixed fallbacks when no player exists. It also builds the context menu for rotation, flip
 * and live stream choice. Lighting setters go through ChangeLighting in slider units, rotation and
 * flip apply only to a qualeliaPlayer and are posted to the UI thread, and SetZoom replaces the
 * zoom stack with at most one relative entry.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Drawing;
using qualelia.CaptureCAM;
using qualelia.Client.Data;
using qualelia.Logging;
using System.Net.NetworkInformation;

namespace qualelia.View.velveNor
{
    partial class CamControl :
        ICamControl
    {
        #region Public members
        public static int SegmentRefreshMs = 10000;

        /// <summary>
        /// Reads the name stored on the camera channel. Empty for no info or a non-camera channel.
        /// </summary>
        public string GetCameraName()
        {
            if (this.camInfo == null)
            {
                return string.Empty;
            }

            ICameraChannel cameraChannel = this.camInfo.Channel as ICameraChannel;
            if (cameraChannel == null)
                return string.Empty;
            return cameraChannel.Name;
        }

        public AxisJoystickConfiguration[] JoystickAxisConfiguration
        {
            get
            {
                return this.ptz.AxisConfiguration;
            }
        }

        public MousePTZConfiguration MousePTZConfiguration
        {
            get
            {
                return this.ptz.MouseConfiguration;
            }
            set
            {
                this.ptz.MouseConfiguration = value;
            }
        }


        /// <summary>
        /// Without a player, reading gives 0 and setting does nothing, because Rotate accepts only
        /// a qualeliaPlayer.
        /// </summary>
        public int Rotation
        {
            get
            {
                return this.player != null ? this.player.Rotation : 0;
            }

            set
            {
                Rotate(value);
            }
        }

        public bool Flip
        {
            get
            {
                return this.player != null ? this.player.Flip : false;
            }

            set
            {
                DoFlip(value);
            }
        }

        /// <summary>
        /// Setting multiplies by 100 and truncates, so 0.257 becomes 25 slider units. Without a
        /// player, reading gives 0.5 and setting does nothing.
        /// </summary>
        public double Brightness
        {
            get
            {
                return this.player != null ? this.player.Brightness : 0.5;
            }

            set
            {
                ChangeLighting(LightingChange.Brightness, (int)(value * 100));
            }
        }

        public double Contrast
        {
            get
            {
                return this.player != null ? this.player.Contrast : 0.5;
            }

            set
            {
                ChangeLighting(LightingChange.Contrast, (int)(value * 100));
            }
        }

        public double Saturation
        {
            get
            {
                return this.player != null ? this.player.Saturation : 0.5;
            }

            set
            {
                ChangeLighting(LightingChange.Saturation, (int)(value * 100));
            }
        }

        public double Hue
        {
            get
            {
                return this.player != null ? this.player.Hue : 0.5;
            }

            set
            {
                ChangeLighting(LightingChange.Hue, (int)(value * 100));
            }
        }

        public int ImageWidth
        {
            get
            {
                return this.player != null ? this.player.ImageWidth : 0;
            }
        }

        public int ImageHeight
        {
            get
            {
                return this.player != null ? this.player.ImageHeight : 0;
            }
        }

        /// <summary>
        /// Applies a zoom given relative to the image. It clears the stack, converts the zoom to
        /// absolute for the player, and keeps it as the only entry unless the factor is 1. Posted
        /// to the UI thread when called from another thread. InternalZoomChanged fires unless
        /// suppressed, and ZoomChanged fires in every case.
        /// </summary>
        public void SetZoom(Point zoomCenter, double zoomFactor)
        {
            if (player == null || Disposing || IsDisposed)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action<Point, double>(SetZoom), zoomCenter, zoomFactor);
                return;
            }

            ZoomData z = new ZoomData(zoomFactor, zoomCenter, true);
            this.zoomStack.Clear();
            this.player.SetZoom(z.MakeAbsolute(this.player.ImageWidth, this.player.ImageHeight, this.player.Flip, this.player.Rotation));
            
            if (zoomFactor != 1.0)
            {
                this.zoomStack.Add(z);
            }

            if (InternalZoomChanged != null && !SuppressEventHandling)
            {
                InternalZoomChanged(this);
            }
            // Copies the handler to a local, so an unsubscription between the null check and the
            // call can't cause a null call.
            EventHandler<ZoomChangedEventArgs> zoomChanged = ZoomChanged;
            if (zoomChanged != null)
                zoomChanged(this, new ZoomChangedEventArgs(z.Center, z.Factor));
        }

        public event EventHandler<ZoomChangedEventArgs> ZoomChanged;
        #endregion

        #region Context menu

        /// <summary>
        /// Adds items only for a qualeliaPlayer: a rotation submenu with the current angle checked,
        /// a Flip toggle, and a live stream submenu. At least three numbered streams are listed.
        /// Entries the player doesn't report are disabled, except the main stream, and reported
        /// ones show their size and frame rate.
        /// </summary>
        public void AddContextMenuItems(ContextMenuStrip menu)
        {
            if (player is qualeliaPlayer)
            {
                ToolStripMenuItem rotateItem = new ToolStripMenuItem(Properties.Resources.Rotate, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_rotate));
                menu.Items.Add(rotateItem);
                rotateItem.DropDownItems.Add(Properties.Resources.Rotate_0, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_rotate_0), OnRotate);
                // Each angle item carries its angle in Tag, which OnRotate reads.
                rotateItem.DropDownItems[0].Tag = 0;
                rotateItem.DropDownItems.Add(Properties.Resources.Rotate_90, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_rotate_90), OnRotate);
                rotateItem.DropDownItems[1].Tag = 90;
                rotateItem.DropDownItems.Add(Properties.Resources.Rotate_180, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_rotate_180), OnRotate);
                rotateItem.DropDownItems[2].Tag = 180;
                rotateItem.DropDownItems.Add(Properties.Resources.Rotate_270, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_rotate_270), OnRotate);
                rotateItem.DropDownItems[3].Tag = 270;

                for (int index = 0; index < rotateItem.DropDownItems.Count; index++)
                {
                    ToolStripMenuItem angleItem = rotateItem.DropDownItems[index] as ToolStripMenuItem;
                    angleItem.Checked = (int)angleItem.Tag == player.Rotation;
                }

                ToolStripMenuItem flipItem = new ToolStripMenuItem(Properties.Resources.Flip, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.img_flip), OnFlip);
                flipItem.Checked = player.Flip;
                menu.Items.Add(flipItem);

                ToolStripMenuItem streamItem = new ToolStripMenuItem(Properties.Resources.LiveStreams, (Image)null);
                menu.Items.Add(streamItem);
                streamItem.DropDownItems.Add(Properties.Resources.LiveStreamAuto, (Image)null, OnLiveStreamSelection);

                CCLiveStreamData[] streams = player.LiveStreams;
                int streamCount = 3;
                if (streams != null && streams.Length > streamCount)
                {
                    streamCount = streams.Length;
                }

                for (int index = 0; index < streamCount; index++)
                {
                    bool enabled = true;
                    string text = index == 0 ? Properties.Resources.LiveStreamMain : string.Format(Properties.Resources.LiveStreamAlternative, index);
                    if (streams != null && index < streams.Length && streams[index] != null)
                    {
                        CCLiveStreamData stream = streams[index];
                        if (stream.FrameDuration > 0)
                        {
                            // Frame rate from the frame duration in ticks: 400000 ticks gives 10^7
                            // / 400000 = 25 fps, using integer division.
                            text = string.Format("{0} ({1}x{2} {3} fps)", text, stream.Width, stream.Height, TimeSpan.TicksPerSecond / stream.FrameDuration);
                        }
                        else
                        {
                            text = string.Format("{0} ({1}x{2})", text, stream.Width, stream.Height);
                        }
                    }
                    else if (index > 0)
                    {
                        enabled = false;
                    }
                    streamItem.DropDownItems.Add(text, (Image)null, OnLiveStreamSelection).Enabled = enabled;
                }

                // The Auto item sits at index 0, so index-1 maps Auto to -1 and each stream item
                // to its stream number. The third dropdown item, alternative 1, gets 1.
                for (int index = 0; index < streamItem.DropDownItems.Count; index++)
                {
                    ToolStripMenuItem selectionItem = streamItem.DropDownItems[index] as ToolStripMenuItem;
                    CCPlayerLiveStream selection = (CCPlayerLiveStream)(index - 1);
                    selectionItem.Tag = selection;
                    selectionItem.Checked = selection == player.LiveStreamSelection;
                }
            }
        }

        /// <summary>
        /// Toggles the current flip. A player must exist.
        /// </summary>
        public void OnFlip(object sender, EventArgs e)
        {
            DoFlip(!player.Flip);
        }

        /// <summary>
        /// Flip applies only to a qualeliaPlayer. Other players are left as they are, and calls
        /// from other threads are posted.
        /// </summary>
        private void DoFlip(bool flip)
        {
            if (!(player is qualeliaPlayer))
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(DoFlip), flip);
                return;
            }

            player.Flip = flip;
        }

        /// <summary>
        /// Menu items carry the angle in Tag. A missing or non-integer Tag is ignored.
        /// </summary>
        private void OnRotate(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null || item.Tag == null || !(item.Tag is int))
            {
                return;
            }

            Rotate((int)item.Tag);
        }

        /// <summary>
        /// Only a qualeliaPlayer is rotated. The degrees value is passed to the player unchanged.
        /// </summary>
        public void Rotate(int degrees)
        {
            if (!(player is qualeliaPlayer))
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(Rotate), degrees);
                return;
            }

            player.Rotation = degrees;
        }

        /// <summary>
        /// Runs synchronously on the UI thread and applies the stream stored in the item's Tag.
        /// Items without one are ignored.
        /// </summary>
        public void OnLiveStreamSelection(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler(OnLiveStreamSelection), sender, e);
                return;
            }

            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null && item.Tag is CCPlayerLiveStream)
            {
                player.LiveStreamSelection = (CCPlayerLiveStream)item.Tag;
            }
        }
        #endregion

        #region internal members
        /// <summary>
        /// Raised through SelectCameraForJoystick with the direction flag.
        /// </summary>
        internal delegate void OnSelectCameraForJoystickDelegate(bool bNextCam);
        internal event OnSelectCameraForJoystickDelegate OnSelectCameraForJoystick;
        #endregion
    }
}
