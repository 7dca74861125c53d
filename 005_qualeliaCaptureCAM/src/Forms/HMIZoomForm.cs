/*
 * Shows a small always-on-top magnifier window. A nested control paints a five-times enlarged,
 * nearest-neighbour crop of an image centred on a given pixel, with a red crosshair. The form
 * shows that pixel's coordinates shifted by a fixed offset. Callers push positions through
 * UpdatePosition, which first moves the window to another corner if the cursor is over it, then
 * repaints the crop and labels only when the position has changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Forms
{
    public class HMIZoomForm : Form
    {
        private class ZoomControl : Control
        {
            private static readonly int zoomFactor = 5;

            private Image image;

            private Point pos;

            private Pen crosshairPen;

            public ZoomControl(Image image)
            {
                this.image = image;
                // Opaque and AllPaintingInWmPaint leave every pixel to OnPaint, which starts with
                // a black fill, so there is no background erase. Double buffering avoids flicker
                // when the position changes often.
                this.SetStyle(ControlStyles.UserPaint |
                       ControlStyles.Opaque | ControlStyles.ResizeRedraw
                       | ControlStyles.AllPaintingInWmPaint
                       | ControlStyles.OptimizedDoubleBuffer, true);
                crosshairPen = new Pen(Color.Red, 3);
            }


            public void UpdatePosition(Point pos)
            {
                this.pos = pos;
                this.Invalidate();
            }

            /// <summary>
            /// clipWidth and clipHeight are the number of source pixels shown on each side of pos.
            /// With a 200x200 client, midX is 100 and clipWidth is 20, so in the central case 40
            /// source pixels fill 200 destination pixels.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.FillRectangle(Brushes.Black, this.ClientRectangle);
                int midX = this.ClientSize.Width / 2;
                int midY = this.ClientSize.Height / 2;
                int clipWidth = midX / zoomFactor;
                int clipHeight = midY / zoomFactor;

                Rectangle clipRectangle = new Rectangle();
                Rectangle destRectangle = this.ClientRectangle;
                // Near an image edge the crop is cut at the edge and the destination shrinks to
                // match, which keeps pos under the centre. For pos.X = 5, the clip is 0..25 and
                // the destination starts at 100 - 25 = 75 and is 125 wide. Pixel 5 therefore lands
                // at 75 + 25 = 100, and the black fill shows to its left.
                if (pos.X < clipWidth)
                {
                    clipRectangle.X = 0;
                    clipRectangle.Width = clipWidth + pos.X;
                    destRectangle.X = midX - pos.X * zoomFactor;
                    destRectangle.Width = midX + pos.X * zoomFactor;
                }
                else if (pos.X > image.Width - clipWidth)
                {
                    clipRectangle.X = pos.X - clipWidth;
                    clipRectangle.Width = clipWidth + image.Width - pos.X;
                    destRectangle.X = 0;
                    destRectangle.Width = midX + (image.Width - pos.X) * zoomFactor;
                }
                else
                {
                    clipRectangle.X = pos.X - clipWidth;
                    clipRectangle.Width = 2 * clipWidth;
                }

                if (pos.Y < clipHeight)
                {
                    clipRectangle.Y = 0;
                    clipRectangle.Height = clipHeight + pos.Y;
                    destRectangle.Y = midY - pos.Y * zoomFactor;
                    destRectangle.Height = midY + pos.Y * zoomFactor;
                }
                else if (pos.Y > image.Height - clipHeight)
                {
                    clipRectangle.Y = pos.Y - clipHeight;
                    clipRectangle.Height = clipHeight + image.Height - pos.Y;
                    destRectangle.Y = 0;
                    destRectangle.Height = midY + (image.Height - pos.Y) * zoomFactor;
                }
                else
                {
                    clipRectangle.Y = pos.Y - clipHeight;
                    clipRectangle.Height = 2 * clipHeight;
                }

                InterpolationMode oldInterpolationMode = e.Graphics.InterpolationMode;
                // Nearest-neighbour keeps magnified pixels as sharp blocks; the previous mode is
                // restored after drawing.
                e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                e.Graphics.DrawImage(image, destRectangle, clipRectangle, GraphicsUnit.Pixel);

                e.Graphics.InterpolationMode = oldInterpolationMode;

                // The arms stop short of the centre by zoomFactor / 2, which is 2 with integer
                // division. With midX 100, the left arm ends at 98 and the right arm starts at
                // 103, so the centre pixel stays visible.
                e.Graphics.DrawLine(crosshairPen, 0, midY, midX - zoomFactor / 2, midY);
                e.Graphics.DrawLine(crosshairPen, midX + zoomFactor / 2 + 1, midY, midX * 2, midY);
                e.Graphics.DrawLine(crosshairPen, midX, 0, midX, midY - zoomFactor / 2);
                e.Graphics.DrawLine(crosshairPen, midX, midY + zoomFactor / 2 + 1, midX, midY * 2);
            }
        }
        ZoomControl zoom;

        /// <summary>
        /// The last position passed in, in image coordinates without the offset; it starts at (0,
        /// 0).
        /// </summary>
        Point currentPos;
        /// <summary>
        /// Added to the image position only for the displayed coordinates.
        /// </summary>
        Point offset = Point.Empty;

        private IContainer components = null;
        private SplitContainer splitContainer1;
        private Label lbXVal;
        private Label lbY;
        private Label lbYVal;
        private Label lbX;
        private Label lbInfo;

        public HMIZoomForm(Image image, Point offset)
        {
            InitializeComponent();

            this.currentPos = new Point();

            this.offset = offset;

            // Dock fill inside the fixed first panel overrides the 200x200 size.
            zoom = new ZoomControl(image);
            zoom.Location = new Point(0, 0);
            zoom.Size = new Size(200, 200);
            zoom.Dock = DockStyle.Fill;
            splitContainer1.Panel1.Controls.Add(zoom);

            // Replaces the sizable tool-window border set in InitializeComponent with a fixed one.
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        }

        /// <summary>
        /// Repeating the same position only re-checks window placement. Point is a value type, so
        /// Offset changes only the local copy. With pos (10, 20) and offset (100, 50), the zoom
        /// gets (10, 20) and the labels show 110 and 70.
        /// </summary>
        public void UpdatePosition(Point pos)
        {
            CheckLocation();
            if (pos == currentPos)
                return; //already updated

            currentPos = pos;
            zoom.UpdatePosition(pos);
            
            pos.Offset(offset);

            lbXVal.Text = pos.X.ToString();
            lbYVal.Text = pos.Y.ToString();
        }

        /// <summary>
        /// If the cursor is over the form, the form jumps to another corner of its screen's working
        /// area. It goes to bottom-right when it sits at the top edge and to top-left otherwise,
        /// moving out from under the pointer.
        /// </summary>
        private void CheckLocation()
        {
            if (Bounds.Contains(Cursor.Position))
            {
                Rectangle bounds = Screen.FromControl(this).WorkingArea;
                if (Location.Y == bounds.Top)
                    Location = new Point(bounds.Right - Width, bounds.Bottom - Height);
                else
                    Location = new Point(bounds.Left, bounds.Top);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HMIZoomForm));
            this.splitContainer1 = new SplitContainer();
            this.lbXVal = new Label();
            this.lbY = new Label();
            this.lbYVal = new Label();
            this.lbX = new Label();
            this.lbInfo = new Label();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = Color.RoyalBlue;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel2.Controls.Add(this.lbXVal);
            this.splitContainer1.Panel2.Controls.Add(this.lbY);
            this.splitContainer1.Panel2.Controls.Add(this.lbYVal);
            this.splitContainer1.Panel2.Controls.Add(this.lbX);
            this.splitContainer1.Panel2.Controls.Add(this.lbInfo);
            // 
            // lbXVal
            // 
            this.lbXVal.ForeColor = Color.White;
            resources.ApplyResources(this.lbXVal, "lbXVal");
            this.lbXVal.Name = "lbXVal";
            // 
            // lbY
            // 
            this.lbY.ForeColor = Color.White;
            resources.ApplyResources(this.lbY, "lbY");
            this.lbY.Name = "lbY";
            // 
            // lbYVal
            // 
            this.lbYVal.ForeColor = Color.White;
            resources.ApplyResources(this.lbYVal, "lbYVal");
            this.lbYVal.Name = "lbYVal";
            // 
            // lbX
            // 
            this.lbX.ForeColor = Color.White;
            resources.ApplyResources(this.lbX, "lbX");
            this.lbX.Name = "lbX";
            // 
            // lbInfo
            // 
            this.lbInfo.ForeColor = Color.White;
            resources.ApplyResources(this.lbInfo, "lbInfo");
            this.lbInfo.Name = "lbInfo";
            // 
            // HMIZoomForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "HMIZoomForm";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
