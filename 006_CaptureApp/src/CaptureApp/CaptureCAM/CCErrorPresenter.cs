/*
 * Shows an error state as a black panel with a camera picture above yellow text and can show
 * optional Login and Change Password buttons. SetErrorText is the entry point from any thread. It
 * marshals to the UI thread, updates the button visibility and, only when the text, image index or
 * visibility changed, rebuilds the cached composite image through CreateImage. OnPaint scales that
 * cached image down to fit the client area, centres it and positions the two buttons around it.
 * GetErrorImage builds a separate bitmap of a given size with the same picture and text for use
 * outside the control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using qualelia.CaptureCAM.Utility;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace qualelia.CaptureCAM
{
    public class CCErrorPresenter : UserControl
    {
        /// <summary>
        /// Appended to "camera" to form the Localizer image key. If that lookup throws, the code
        /// falls back to "camera0".
        /// </summary>
        private int imageIndex;
        private string text;
        /// <summary>
        /// Cached composite of picture and text, drawn in OnPaint. It is rebuilt by CreateImage and
        /// disposed when replaced or when the control is disposed.
        /// </summary>
        private Image image;
        /// <summary>
        /// Vertical gap in pixels kept between the Login button and the Change Password button in
        /// OnPaint.
        /// </summary>
        private int padding;

        /// <summary>
        /// Re-entry guard for OnButtonSizeChanged, because setting a button's Width raises
        /// SizeChanged again.
        /// </summary>
        private bool bIgnoreSizeChanges = false;
        private Button btnLogin;
        private Button btnChangePwd;
        private bool bShowUserButtons;

        public CCErrorPresenter()
        {
            padding = 6;
            // If SetStyle or CreateUserButtons throws, the finally block disposes the half-built
            // control and the exception still propagates.
            bool bFinished = false;
            try
            {
                // ResizeRedraw repaints the whole control on every resize, so the centred image
                // and buttons never keep a stale layout.
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
                CreateUserButtons();
                bFinished = true;
            }
            finally
            {
                if (!bFinished)
                {
                    Dispose();
                }
            }
        }

        /// <summary>
        /// BeginInvoke queues the call on the UI thread and returns at once, so callers on other
        /// threads return before the change is applied.
        /// </summary>
        public void SetErrorText(string text, int imageIndex, bool bShowLogin)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => SetErrorText(text, imageIndex, bShowLogin)));
                return;
            }
            // Button visibility is applied on every call, even when the text and image index are
            // unchanged.
            bShowUserButtons = bShowLogin;
            ShowHideUserButtons();
            // Checking !Visible means a hidden control with the same text is still rebuilt and
            // shown again.
            if (this.text != text || this.imageIndex != imageIndex || !Visible)
            {
                this.text = text;
                this.imageIndex = imageIndex;
                // Empty or null text only hides the control. The cached image stays until the next
                // CreateImage call.
                if (!String.IsNullOrEmpty(text))
                {
                    CreateImage();
                    if (Visible)
                        Invalidate();
                    else
                        Show();
                }
                else
                    Hide();
            }
        }

        /// <summary>
        /// Gives back the current text and the matching camera picture, without the composed
        /// bitmap. When there is no text, the image is set to null.
        /// </summary>
        public void GetErrorImageAndText(ref Image errorImage, ref string errorText)
        {
            errorText = text;
            if (String.IsNullOrEmpty(text))
                errorImage = null;
            else
            {
                String s = "camera" + imageIndex;
                try
                {
                    errorImage = Localizer.GetImage(s);
                }
                catch (Exception)
                {
                    errorImage = Localizer.GetImage("camera0");
                }
            }

        }

        /// <summary>
        /// Returns a new width × height bitmap that the caller must dispose. The picture is centred
        /// horizontally with its bottom edge on the vertical midline, and the text is top-aligned
        /// in the lower half. For a 320×240 bitmap and a 64×64 picture, the picture goes at (128,
        /// 56) and the text area starts at y=120.
        /// </summary>
        public Bitmap GetErrorImage(int width, int height)
        {
            String s = "camera" + imageIndex;
            Image cameraImg = null;
            try
            {
                cameraImg = Localizer.GetImage(s);
            }
            catch (Exception)
            {
                cameraImg = Localizer.GetImage("camera0");
            }
            Font textFont = new Font("Arial", 12f);

            Bitmap img = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

            using (Graphics g = Graphics.FromImage(img))
            {
                g.FillRectangle(Brushes.Black, 0, 0, img.Width, img.Height);
                int imgY = (img.Height/2);
                g.DrawImageUnscaled(cameraImg, (img.Width - cameraImg.Width) / 2, imgY-cameraImg.Height);
                Rectangle textRect = new Rectangle(0, img.Height / 2, img.Width, img.Height / 2);
                StringFormat format = new StringFormat();
                format.LineAlignment = StringAlignment.Near;
                format.Alignment = StringAlignment.Center;
                RectangleF textRectF = textRect;
                g.DrawString(text, textFont, Brushes.Yellow, textRectF, format);
            }
            textFont.Dispose();

            return img;
        }

        /// <summary>
        /// A size change rebuilds the composite image and repaints it.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            CreateImage();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the clip area is filled black. ResizeRedraw makes that the whole control after
            // a resize.
            Rectangle rect = e.ClipRectangle;
            e.Graphics.FillRectangle(Brushes.Black, rect);

            if (image == null)
            {
                return;
            }
            Rectangle rectctrl = this.ClientRectangle;
            int width = image.Width;
            int height = image.Height;

            //if the image is too big, resize it
            if (image.Width > rectctrl.Width || image.Height > rectctrl.Height)
            {
                float fx = (float)rectctrl.Width / (float)image.Width;
                float fy = (float)rectctrl.Height / (float)image.Height;
                float minRatio = Math.Min(fx, fy);
                width = (int)(width * minRatio);
                height = (int)(height * minRatio);
            }

            Rectangle rectImg = new Rectangle((rectctrl.Width - width) / 2, (rectctrl.Height - height) / 2, width, height);
            e.Graphics.DrawImage(image, rectImg);

            if (btnLogin != null && btnLogin.Visible)
            {
                Point loc1 = new Point();
                Point loc2 = new Point();

                // Both buttons share one X, centred on the wider button. OnButtonSizeChanged
                // normally makes their widths equal anyway.
                int maxButtonWidth = Math.Max(btnLogin.Width, btnChangePwd.Width);
                loc1.X = (rectctrl.Width - maxButtonWidth) / 2;
                loc2.X = loc1.X;

                // The Change Password button is pinned 3 px above the bottom edge.
                int buttonHeight = 3 + btnChangePwd.Height;
                loc2.Y = rectctrl.Bottom - buttonHeight;


                // The Login button goes 7 px below the picture by default. If that overflows the
                // control, it moves to the vertical middle of the picture. If it would then come
                // within padding of the Change Password button, it is pushed up to sit exactly
                // padding above it.
                loc1.Y = rectImg.Bottom + 7;
                if (btnLogin.Height + loc1.Y > rectctrl.Bottom)
                {// if image fills out whole control skip the button loc up above bottom 
                    int midPoint = (rectImg.Height - btnLogin.Height) / 2;
                    loc1.Y = rectImg.Y + midPoint;
                }

                if (btnLogin.Height + loc1.Y > loc2.Y- padding)
                {// if image fills out whole control skip the button loc up above bottom 
                    loc1.Y = loc2.Y - padding - btnLogin.Height;
                }

                // Location is assigned only when it differs, which avoids move and layout work on
                // every paint.
                if (loc1 != btnLogin.Location)
                    btnLogin.Location = loc1;

                if (loc2 != btnChangePwd.Location)
                    btnChangePwd.Location = loc2;
            }
        }

        /// <summary>
        /// Rebuilds the cached image from text and imageIndex, or disposes it when the text is
        /// empty.
        /// </summary>
        private void CreateImage()
        {
            if (String.IsNullOrEmpty(text))
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }
            else
            {
                Image cameraImg = null;
                String s = "camera" + imageIndex;
                try
                {
                    cameraImg = Localizer.GetImage(s);
                }
                catch (Exception)
                {
                    cameraImg = Localizer.GetImage("camera0");
                }

                // A Graphics object for the screen is used only to measure the text before the
                // target bitmap exists.
                Graphics dummyGraphics = Graphics.FromHwnd(IntPtr.Zero);
                Font textFont = new Font("Arial", 12f);
                SizeF textSize;
                {
                    textSize = dummyGraphics.MeasureString(text, textFont);
                }
                dummyGraphics.Dispose();

                int textHeight = (int)textSize.Height;
                // The width is the larger of the picture and the text plus a 20 px margin. The
                // height stacks the picture, the text and 20 px. For a 64×64 picture and text
                // measuring 150×18, the bitmap is 170×102.
                Bitmap img = new Bitmap(Math.Max(cameraImg.Width, (int)textSize.Width + 20), cameraImg.Height + textHeight + 20, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                using (Graphics g = Graphics.FromImage(img))
                {
                    g.FillRectangle(Brushes.Black, 0, 0, img.Width, img.Height);
                    g.DrawImageUnscaled(cameraImg, (img.Width - cameraImg.Width) / 2, 0);
                    // The text is centred both ways in the band below the picture.
                    Rectangle textRect = new Rectangle(0, cameraImg.Height, img.Width, img.Height - cameraImg.Height);
                    StringFormat format = new StringFormat();
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Center;
                    RectangleF textRectF = textRect;
                    g.DrawString(text, textFont, Brushes.Yellow, textRectF, format);
                }

                // The earlier image is disposed before it is replaced.
                if (image != null)
                    image.Dispose();
                image = img;
            }
        }

        /// <summary>
        /// Creates both buttons hidden, because bShowUserButtons is still false at construction. It
        /// adds them as child controls and wires their clicks to the public events.
        /// </summary>
        private void CreateUserButtons()
        {
            btnLogin = new Button();
            btnLogin.UseVisualStyleBackColor = true;
            btnLogin.ForeColor = SystemColors.ControlText;
            btnLogin.BackColor = SystemColors.ButtonFace;
            btnLogin.Font = SystemFonts.DefaultFont;
            btnLogin.Click += btnLogin_Click;
            btnLogin.AutoSize = true;
            btnLogin.Location = new Point(0, 0);
            btnLogin.Visible = bShowUserButtons;
            btnLogin.Enabled = true;
            this.Controls.Add(btnLogin);

            btnChangePwd = new Button();
            btnChangePwd.UseVisualStyleBackColor = true;
            btnChangePwd.ForeColor = SystemColors.ControlText;
            btnChangePwd.BackColor = SystemColors.ButtonFace;
            btnChangePwd.Font = SystemFonts.DefaultFont;
            btnChangePwd.Click += btnChangePwd_Click;
            btnChangePwd.AutoSize = true;
            btnChangePwd.Location = new Point(0, 0);
            btnChangePwd.Visible = bShowUserButtons;
            btnChangePwd.Enabled = true;
            this.Controls.Add(btnChangePwd);

            // The SizeChanged handlers are attached before the texts are set. The AutoSize resize
            // caused by the text then equalises the widths straight away.
            btnLogin.SizeChanged += OnButtonSizeChanged;
            btnChangePwd.SizeChanged += OnButtonSizeChanged;

            // Two spaces on each side widen the auto-sized buttons beyond the bare text.
            btnLogin.Text = "  " + Localizer.GetString("LoginButtonText") + "  ";
            btnChangePwd.Text = "  " + Localizer.GetString("ChangePwdButtonText") + "  ";
        }

        public event EventHandler LoginButtonClicked;
        /// <summary>
        /// Re-raises the click with the button as sender. Nothing happens when no handler is
        /// attached.
        /// </summary>
        void btnLogin_Click(object sender, EventArgs e)
        {
            if (LoginButtonClicked != null)
                LoginButtonClicked(sender, e);
        }

        public event EventHandler ChangePwdButtonClicked;
        void btnChangePwd_Click(object sender, EventArgs e)
        {
            if (ChangePwdButtonClicked != null)
                ChangePwdButtonClicked(sender, e);
        }

        /// <summary>
        /// Marshals to the UI thread like SetErrorText. The null check covers calls made before
        /// CreateUserButtons has run.
        /// </summary>
        private void ShowHideUserButtons()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(ShowHideUserButtons));
                return;
            }

            if (btnLogin != null)
            {
                if (bShowUserButtons)
                {
                    btnLogin.Show();
                    btnChangePwd.Show();
                }
                else
                {
                    btnLogin.Hide();
                    btnChangePwd.Hide();
                }
            }
        }

        /// <summary>
        /// Sets both buttons to the width of the wider one, for example 90 and 120 both become 120.
        /// The flag stops the resulting nested SizeChanged events from recursing.
        /// </summary>
        private void OnButtonSizeChanged(object sender, EventArgs e)
        {
            if (!bIgnoreSizeChanges)
            {
                bIgnoreSizeChanges = true;
                int maxButtonWidth = Math.Max(btnLogin.Width, btnChangePwd.Width);
                btnChangePwd.Width = maxButtonWidth;
                btnLogin.Width = maxButtonWidth;
                bIgnoreSizeChanges = false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Image imageToDispose = image;
                    if (imageToDispose != null)
                    {
                        imageToDispose.Dispose();
                        image = null;
                    }
                }
                finally
                {
                    // base.Dispose runs in finally so base cleanup happens even if disposing the
                    // image throws.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
