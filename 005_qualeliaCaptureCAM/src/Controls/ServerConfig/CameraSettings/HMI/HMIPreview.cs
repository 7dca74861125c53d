using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.HMI;
using qualelia.Utility;
using qualelia.CaptureCAM.Forms;
using DevExpress.XtraEditors;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.HMI
{
    /// <summary>
    /// Shows a live capture image and, while selecting, the unscaled image with a draggable crop
    /// rectangle, auto-scroll, a zoom window and optional monitor outlines. Drag points are kept in
    /// unscrolled image coordinates and shifted by AutoScrollPosition only when drawn.
    /// </summary>
    class HMIPreview : ScrollableControl
    {
        private Image currentImage; //the image to be shown

        private string ErrorText { get; set; } //in case current image is null
        private StringFormat strFormat; //used for text placement

        private Rectangle selectRect;
        private bool bSelecting;
        private bool bDragging;
        private Point refPoint;
        private Point curPoint;

        private bool bDisplayMonitorIDs;
        private List<MonitorInfo> currentMonitors;
        private Rectangle currentVirtualScreen; //we need to remember this in case the size changes while we're selecting
        private Pen monitorPen;
        private Font monitorFont;

        private bool bBorder;

        //automatically scrolls if the mouse cursor is near the edge of the control while selecting a region
        private Timer scrollTimer;
        /// <summary>
        /// Auto-scroll speed is ScrollMultiplier times how deep the cursor sits inside this margin.
        /// At x = 5 that is 3 * (15 - 5) = 30 px per tick.
        /// </summary>
        private static readonly int ScrollMargin = 15;
        private static readonly int ScrollMultiplier = 3;

        //an on-screen form displayed above the fullscreen camera image, shows the zoom image and mouse position
        private HMIZoomForm zoomForm;

        public event EventHandler SelectedRegionChanged;

        //in fullscreen mode, this event is triggered to stop the preview window, but still show the fullscreen form
        protected EventHandler StopSelection;

        public HMIPreview()
        {
            bBorder = true;

            // Opaque means no background is erased, so OnPaint must cover every pixel on each
            // path. The null-image branch fills white for this reason.
            SetStyle(ControlStyles.UserPaint |
            ControlStyles.Opaque |
            ControlStyles.ResizeRedraw |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer, true);
            Font = new Font("Arial", 18, FontStyle.Bold);
            strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;

            scrollTimer = new Timer();
            scrollTimer.Interval = 100;
            scrollTimer.Tick += scrollTimer_Tick;

            monitorPen = new Pen(Color.Red, 4);
            monitorPen.DashStyle = DashStyle.Dash;
            monitorFont = new Font(FontFamily.GenericSerif, 72, FontStyle.Bold);

            Dock = DockStyle.Fill;
            ErrorText = Properties.Resources.CameraConfiguration_HMIPreview_DefaultError;
        }

        //a preview with no border, when displayed in fullscreen
        private HMIPreview(bool bBorder)
            : this()
        {
            this.bBorder = bBorder;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                //WS_BORDER - get a border around the control
                if (bBorder)
                {
                    // WS_BORDER. CreateParams is read when the handle is created, so bBorder must
                    // be set before that happens.
                    cp.Style |= 0x00800000;
                }

                return cp;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                scrollTimer.Stop();
                scrollTimer.Dispose();
                if (strFormat != null)
                    strFormat.Dispose();
                if (monitorPen != null)
                    monitorPen.Dispose();
                if (monitorFont != null)
                    monitorFont.Dispose();
                if (currentImage != null)
                    currentImage.Dispose();
                if (zoomForm != null)
                    zoomForm.Dispose();
                if (fullscreenPreview != null)
                    fullscreenPreview.Dispose();
                if (fullscreenForm != null)
                    fullscreenForm.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (currentImage == null)
            {
                //null image, show white with error message
                e.Graphics.FillRectangle(System.Drawing.Brushes.White, e.ClipRectangle);
                RectangleF textRect = new RectangleF(0, 0, Width, Height);
                e.Graphics.DrawString(ErrorText, Font, Brushes.Black, textRect, strFormat);
                return;
            }

            if (bSelecting)
            {
                //we're busy selecting a region, so paint the unscaled image (we'll draw the rectangle on top later)
                PaintUnscaledImage(e);
                return;
            }
            else
            {
                PaintScaledImage(e);
            }
        }

        private void PaintUnscaledImage(PaintEventArgs e)
        {
            //paint unscaled, allow autoscrolled controls to effectively zoom in
            Rectangle srcRect = new Rectangle(-AutoScrollPosition.X, -AutoScrollPosition.Y, ClientSize.Width, ClientSize.Height);
            e.Graphics.DrawImage(currentImage, ClientRectangle, srcRect, GraphicsUnit.Pixel);

            //draw the selection while we're busy dragging the mouse
            if (bDragging)
            {
                // Normalise so that dragging up or left still gives a positive width and height.
                Rectangle r = new Rectangle(Math.Min(refPoint.X, curPoint.X), Math.Min(refPoint.Y, curPoint.Y),
                    Math.Abs(refPoint.X - curPoint.X), Math.Abs(refPoint.Y - curPoint.Y));

                r.Offset(AutoScrollPosition); //adjust for autoscroll
                e.Graphics.DrawRectangle(Pens.Red, r);
            }

            if (bDisplayMonitorIDs && currentMonitors != null)
            {
                Point offset = AutoScrollPosition;
                // Monitor rectangles are in virtual-screen coordinates, which can be negative.
                // Subtracting the virtual-screen origin maps them to image pixels. For example, a
                // monitor at (-1920, 0) with origin (-1920, 0) is drawn at (0, 0).
                Point screenOsset = new Point(-currentVirtualScreen.Location.X, -currentVirtualScreen.Location.Y);
                foreach (MonitorInfo mi in currentMonitors)
                {
                    Rectangle r = mi.Dimensions;
                    r.Offset(offset); //adjust for autoscroll
                    r.Offset(screenOsset); //adjust for virutal screen 

                    e.Graphics.DrawRectangle(monitorPen, r);
                    e.Graphics.DrawString(mi.Index.ToString(), monitorFont, Brushes.Red, new PointF(r.Left + r.Width / 2, r.Top + r.Height / 2), strFormat);
                }
            }
        }

        private void PaintScaledImage(PaintEventArgs e)
        {
            //if the user is not busy selecting a region, scale the image to fit the preview window completely
            e.Graphics.DrawImage(currentImage, 0, 0, ClientSize.Width, ClientSize.Height);

            if (!selectRect.IsEmpty)
            {
                //we scale accordingly, so if the user predefines a crop region, it will be correctly displayed here
                float xFactor = (float)ClientSize.Width / (float)currentImage.Width;
                float yFactor = (float)ClientSize.Height / (float)currentImage.Height;

                // The 1 px is subtracted because DrawRectangle paints one pixel past width and
                // height, and a full-size region would otherwise fall outside the client.
                e.Graphics.DrawRectangle(System.Drawing.Pens.Red, (selectRect.X - currentVirtualScreen.X) * xFactor, (selectRect.Y - currentVirtualScreen.Y) * yFactor, selectRect.Width * xFactor - 1, selectRect.Height * yFactor - 1);
            }
        }

        void scrollTimer_Tick(object sender, EventArgs e)
        {
            // Cursor position is polled instead of using mouse events, so scrolling continues
            // while the mouse is held still at an edge.
            Point p = PointToClient(Cursor.Position);
            Rectangle fullArea = new Rectangle(0, 0, Width, Height);
            if (!fullArea.Contains(p))
                return; //the mouse is not on this control, don't update the zoom window or anything

            Point newPos = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);

            // Clamp to the client area so that a captured cursor outside the control cannot give
            // an unbounded scroll step.
            int imgX = Math.Max(0, Math.Min(p.X, ClientRectangle.Width - 1));

            if (HScroll)
            {
                //scroll left if mouse is beyond the left margin
                if (imgX < ScrollMargin)
                    newPos.X -= (int)(ScrollMultiplier * (ScrollMargin - imgX));

                //scroll right if mouse is beyond the right margin
                else if (imgX > ClientRectangle.Right - ScrollMargin)
                    newPos.X += (int)(ScrollMultiplier * (imgX - ClientRectangle.Right + ScrollMargin));
            }

            int imgY = Math.Max(0, Math.Min(p.Y, ClientRectangle.Height - 1));
            if (VScroll)
            {
                //scroll up if mouse is beyond the top margin
                if (imgY < ScrollMargin)
                    newPos.Y -= (int)(ScrollMultiplier * (ScrollMargin - imgY));

                //scroll down if mouse is beyond the bottom margin
                else if (imgY > ClientRectangle.Bottom - ScrollMargin)
                    newPos.Y += (int)(ScrollMultiplier * (imgY - ClientRectangle.Bottom + ScrollMargin));
            }

            // Only assign when the position changed, because setting AutoScrollPosition scrolls
            // and repaints.
            if (newPos.X != -AutoScrollPosition.X || newPos.Y != -AutoScrollPosition.Y)
            {
                AutoScrollPosition = newPos;
            }

            //this is the position of the mouse if no autoscrolling had taken place
            Point realPos = new Point(imgX - AutoScrollPosition.X, imgY - AutoScrollPosition.Y);
            if (zoomForm != null)
            {
                zoomForm.UpdatePosition(realPos);
            }

            // curPoint is advanced only here, so the dragged rectangle follows the cursor in steps
            // of at most one timer interval (100 ms).
            if (bDragging && curPoint != realPos)
            {
                curPoint = realPos;
                Invalidate();
            }
        }

        //the configured region, this is in real image coordinates and not scaled
        public Rectangle SelectedRegion
        {
            get { return selectRect; }
            set
            {
                // An unchanged value raises no event and causes no repaint.
                if (selectRect == value)
                    return;

                selectRect = value;
                Invalidate();
                if (SelectedRegionChanged != null)
                    SelectedRegionChanged(this, EventArgs.Empty);
            }
        }

        //whether we are currently selecting the crop region
        public bool IsSelecting
        {
            get { return bSelecting; }
        }

        //start interactively selecting the crop region
        //usual loop: StartSelectRegion->MouseDown, MouseMove, MouseUp -> registers selection
        //abort: KeyDown with Esc
        public void StartSelectRegion()
        {
            if (currentImage == null)
                return; //don't select a region when no image is given

            bSelecting = true;

            // Scrollbars now cover the full image size, so large captures can be scrolled while
            // selecting.
            AutoScrollMinSize = currentImage.Size; //this will display the image in its orignal resolution
            scrollTimer.Start();

            // The zoom window receives the virtual-screen origin so it can relate image pixels to
            // screen positions.
            zoomForm = new HMIZoomForm(currentImage, currentVirtualScreen.Location);
            zoomForm.UpdatePosition(PointToClient(Cursor.Position));
            // Placed at the top-left of the screen that holds this control.
            zoomForm.Location = Screen.FromControl(this).Bounds.Location;
            zoomForm.Show(FindForm());

            Invalidate();
            Focus();
        }

        //stop interactively selecting the crop region
        //if a rectangle was dragged: it is registered as a new selected rectangle and the StopSelectRegion is called
        //if no rectangle was dragged: the current selected region remains
        //StopSelectRegion can be called without a prior StartSelectRegion: does nothing
        public void StopSelectRegion()
        {
            // Guard so that the repeated calls from mouse-up, right click, Esc and the fullscreen
            // owner run the teardown only once.
            if (!bSelecting)
                return; //we weren't even selecting a region

            bSelecting = false;
            bDragging = false;
            scrollTimer.Stop();
            AutoScrollMinSize = new Size(); //determine scrollbars from the (resized) client area again
            if (zoomForm != null)
            {
                zoomForm.Hide();
                zoomForm.Dispose();
                zoomForm = null;
            }

            Invalidate();

            // In fullscreen mode this reaches the owning preview, which copies the region and
            // closes the form.
            if (StopSelection != null)
                StopSelection(this, EventArgs.Empty);
        }

        private Form fullscreenForm;
        private HMIPreview fullscreenPreview;

        public void StartFullscreenSelectRegion()
        {
            if (currentImage == null || fullscreenPreview != null)
                return; //just in case something goes wrong, only display 1 fullscreen form

            fullscreenForm = new Form();
            fullscreenForm.FormBorderStyle = FormBorderStyle.None;
            fullscreenForm.StartPosition = FormStartPosition.Manual;

            Screen currentScreen = Screen.FromControl(this);
            fullscreenForm.Bounds = currentScreen.Bounds;

            // This preview is borderless, so it fills the whole screen form without a frame.
            fullscreenPreview = new HMIPreview(false);
            fullscreenPreview.Dock = DockStyle.Fill;
            fullscreenPreview.UpdateImage(currentImage, currentMonitors, currentVirtualScreen);
            fullscreenForm.Controls.Add(fullscreenPreview);

            fullscreenForm.Show();

            // Subscribe before starting, so ending the selection by any route closes the
            // fullscreen form.
            fullscreenPreview.StopSelection += OnFullScreenStopSelection;
            fullscreenPreview.StartSelectRegion();
        }

        public void StopFullscreenSelectRegion()
        {
            if (fullscreenPreview == null)
                return;

            // Unsubscribe first. StopSelectRegion raises StopSelection, which would otherwise call
            // back into this method while it is tearing down.
            fullscreenPreview.StopSelection -= OnFullScreenStopSelection;
            fullscreenPreview.StopSelectRegion();
            // Copy the region before disposing, so the change event fires on this preview with the
            // result.
            SelectedRegion = fullscreenPreview.SelectedRegion;
            fullscreenForm.Close();
            fullscreenPreview.currentImage = null; //the image is still shown by this preview
            fullscreenPreview.Dispose();
            fullscreenForm.Dispose();
            fullscreenPreview = null;
            fullscreenForm = null;
        }

        void OnFullScreenStopSelection(object sender, EventArgs args)
        {
            StopFullscreenSelectRegion();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (bSelecting && e.Button == MouseButtons.Left)
            {
                //remember where the mouse button was pressed - we'll drag the rectangle from there
                refPoint = new Point(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
                Capture = true;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (bSelecting && e.Button == MouseButtons.Left && Capture)
            {
                //determine the mouse position in unscrolled image coordinates
                Point p = new Point(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
                if (!bDragging)
                {
                    // A movement of 10 px or less counts as a click, not a drag, so a plain click
                    // leaves the previous region in place.
                    if (Math.Abs(p.X - refPoint.X) > 10 || Math.Abs(p.Y - refPoint.Y) > 10)
                    {
                        bDragging = true; //start dragging a rectangle
                    }
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (bSelecting && e.Button == MouseButtons.Left)
            {
                //register selected rectangle
                if (bDragging)
                {
                    bDragging = false;

                    // The region is stored in virtual-screen coordinates by adding back the origin
                    // that was subtracted for display.
                    SelectedRegion = new Rectangle(
                        Math.Min(refPoint.X, curPoint.X) + currentVirtualScreen.X, Math.Min(refPoint.Y, curPoint.Y) + currentVirtualScreen.Y,
                        Math.Abs(refPoint.X - curPoint.X), Math.Abs(refPoint.Y - curPoint.Y)
                        );

                    // Selection ends after the first completed drag.
                    StopSelectRegion();
                }
                Capture = false;
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (bSelecting && e.Button == MouseButtons.Right)
            {
                //right click aborts region selection, but keeps previous selected region current
                StopSelectRegion();
            }

            base.OnMouseClick(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!bSelecting)
                return base.ProcessCmdKey(ref msg, keyData); //don't capture any key actions

            if (keyData == Keys.Escape)
            {
                //abort selection, revert to last selected rectangle
                StopSelectRegion();
                return true;
            }
            else if (keyData == Keys.Tab)
            {
                // Tab toggles the monitor outlines, and only during selection.
                bDisplayMonitorIDs = !bDisplayMonitorIDs;
                this.Invalidate();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        public void UpdateImage(string error)
        {
            // An unchanged error text is ignored to avoid repeated repaints.
            if (ErrorText == error)
                return; //we don't want to keep refreshing if there's nothing new

            ErrorText = error;
            currentImage = null;
            Invalidate();
        }

        public void UpdateImage(Image newImage)
        {
            // The error is cleared even when the image is ignored during selection, so a later
            // null image falls back to the empty text.
            ErrorText = "";
            if (bSelecting)
                return; //don't update image while selecting, it may confuse the user but never click the mouse button on accident

            currentImage = newImage;
            Invalidate();
        }

        public void UpdateImage(Image newImage, List<MonitorInfo> monitors, Rectangle virtualScreen)
        {
            // An incomplete update is shown as not connected and does not replace the stored
            // monitors or virtual screen.
            if (newImage == null || monitors == null || virtualScreen == Rectangle.Empty)
            {
                UpdateImage(Properties.Resources.CameraConfiguration_HMIPreview_NotConnected);
                return;
            }

            ErrorText = "";
            if (bSelecting)
                return; //don't update image while selecting, it may confuse the user but never click the mouse button on accident

            currentImage = newImage;
            currentMonitors = monitors;
            currentVirtualScreen = virtualScreen;
            Invalidate();
        }
    }
}
