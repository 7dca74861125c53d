/*
 * Registers a custom DevExpress toggle-switch editor that adds two drawing styles, CustomImage and
 * Rectangle, and otherwise falls back to the standard skin drawing. The static constructor of
 * either ToggleSwitchEx or RepositoryItemToggleSwitchEx adds an entry under the editor name. That
 * entry ties together the editor, its repository item, ToggleSwitchViewInfoEx and
 * ToggleSwitchPainterEx. The view info creates a SkinToggleObjectPainterEx bound to the repository
 * item, and that painter reads the style and optional images from it on each draw.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.General
{
    [ToolboxItem(true)]
    public class ToggleSwitchEx : DevExpress.XtraEditors.ToggleSwitch
    {
        static ToggleSwitchEx()
        {
            RepositoryItemToggleSwitchEx.RegisterCustomToggle();
        }

        /// <summary>
        /// Must return the registered name so DevExpress resolves the repository item, view info
        /// and painter from the registration.
        /// </summary>
        public override string EditorTypeName { get { return RepositoryItemToggleSwitchEx.EditorTypeNameEx; } }

        /// <summary>
        /// Content serialization makes the designer write out the nested settings, including
        /// ToggleSwitchStyle and ToggleSwitchImages, rather than the object reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemToggleSwitchEx Properties { get { return base.Properties as RepositoryItemToggleSwitchEx; } }
    }

    [UserRepositoryItem("RegisterCustomEdit")]
    public class RepositoryItemToggleSwitchEx : RepositoryItemToggleSwitch
    {
        public const string EditorTypeNameEx = "ToggleSwitchEx";
        static RepositoryItemToggleSwitchEx() { RegisterCustomToggle(); }

        public static void RegisterCustomToggle()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(
        EditorTypeNameEx, typeof(ToggleSwitchEx), typeof(RepositoryItemToggleSwitchEx), typeof(ToggleSwitchViewInfoEx), new ToggleSwitchPainterEx(), true));
        }

        /// <summary>
        /// BeginUpdate/EndUpdate batch the copy into one update. The finally block runs EndUpdate
        /// even on the early return taken when the source is a plain repository item, in which case
        /// only the base settings are copied.
        /// </summary>
        public override void Assign(RepositoryItem item)
        {
            BeginUpdate();
            try
            {
                base.Assign(item);
                RepositoryItemToggleSwitchEx source = item as RepositoryItemToggleSwitchEx;
                if (source == null) return;
                ToggleSwitchStyle = source.ToggleSwitchStyle;
                ToggleSwitchImages = source.ToggleSwitchImages;
            }
            finally
            {
                EndUpdate();
            }
        }
        
        public override string EditorTypeName { get { return EditorTypeNameEx; } }
        /// <summary>
        /// Near alignment keeps the glyph at the left, which matches CustomImage drawing that
        /// places the caption to the right of the image.
        /// </summary>
        public override DevExpress.Utils.HorzAlignment GlyphAlignment { get { return DevExpress.Utils.HorzAlignment.Near; } }

        public ToggleStyle ToggleSwitchStyle { get; set; }
        public DevExpress.Utils.ImageCollection ToggleSwitchImages { get; set; }
    }

    public class ToggleSwitchViewInfoEx : ToggleSwitchViewInfo
    {
        public ToggleSwitchViewInfoEx(RepositoryItem item) : base (item) { }

        protected override DevExpress.Utils.Drawing.BaseCheckObjectPainter CreateCheckPainter()
        {
            // Printing uses the fixed WindowsXP toggle painter, so the custom styles appear only
            // on screen. The cast below requires Item to be a RepositoryItemToggleSwitchEx.
            if (IsPrinting) return DevExpress.Utils.Drawing.TogglePainterHelper.GetPainter(DevExpress.LookAndFeel.ActiveLookAndFeelStyle.WindowsXP);

            return new SkinToggleObjectPainterEx(DevExpress.LookAndFeel.UserLookAndFeel.Default) { RepItem = (RepositoryItemToggleSwitchEx)Item };
        }
    }

    public class SkinToggleObjectPainterEx : DevExpress.Utils.Drawing.SkinToggleObjectPainter
    {
        /// <summary>
        /// bWithImage records that the repository item supplied usable images, which lets
        /// CheckImages skip the lookup on later draws.
        /// </summary>
        private bool bWithImage = false;
        private Image imgOn = null;
        private Image imgOff = null;

        public SkinToggleObjectPainterEx(DevExpress.Skins.ISkinProvider provider) : base (provider) { }
        public RepositoryItemToggleSwitchEx RepItem { private get; set; }

        public ToggleStyle ToggleSwitchStyle
        {
            get
            {
                if (RepItem == null)
                    return ToggleStyle.Default;

                return RepItem.ToggleSwitchStyle;
            }
        }

        protected override void DrawToggleSwitch(DevExpress.Utils.Drawing.ToggleObjectInfoArgs args)
        {
            switch (ToggleSwitchStyle)
            {
                case ToggleStyle.CustomImage:
                    // Without two images on the repository item, the built-in resource strip is
                    // split into 120 by 60 frames, frame 0 for off and frame 1 for on.
                    if (!CheckImages())
                    {
                        ImageList imgList = new ImageList();
                        imgList.ImageSize = new System.Drawing.Size(120, 60);
                        imgList.ColorDepth = ColorDepth.Depth32Bit;
                        imgList.Images.AddStrip(Properties.Resources.togglestrip);
                        imgOff = imgList.Images[0];
                        imgOn = imgList.Images[1];
                        imgList.Dispose();
                    }

                    DrawEllipseSwitch(args);
                    break;

                case ToggleStyle.Rectangle:
                    DrawRectangleSwitch(args);
                    break;

                default:
                    base.DrawToggleSwitch(args);
                    return;
            }
        }

        protected override void DrawToggleSwitchThumb(DevExpress.Utils.Drawing.ToggleObjectInfoArgs args)
        {
            switch (ToggleSwitchStyle)
            {
                case ToggleStyle.CustomImage:
                    // don't draw thumb
                    break;

                case ToggleStyle.Rectangle:
                    DrawRectangleThumb(args);
                    break;

                default:
                    base.DrawToggleSwitchThumb(args);
                    return;
            }
        }

        private void DrawEllipseSwitch(DevExpress.Utils.Drawing.ToggleObjectInfoArgs args)
        {
            Image img = null;
            if(args.IsOn)
            {
                img = imgOn;
            }
            else
            {
                img = imgOff;
            }

            // The image keeps the 2:1 shape of the strip frames, inset 2 pixels: a switch height
            // of 24 gives a 40 by 20 image at Bounds plus 2.
            int img_height = args.SwitchRect.Height - 4;
            int img_width = 2 * img_height;

            args.Graphics.DrawImage(img, new Rectangle(args.Bounds.X + 2, args.Bounds.Y + 2, img_width, img_height));

            // SwitchRect and CaptionRect are rewritten to fit the image, and the caption starts 6
            // pixels past the image width. With a 40-pixel image it begins at Bounds.X + 46, 2
            // pixels after the 44-pixel switch area.
            args.SwitchRect = new Rectangle(args.Bounds.X, args.Bounds.Y, img_width + 4, img_height + 4);
            
            args.CaptionRect = new Rectangle(args.Bounds.X + img_width + 6, args.CaptionRect.Y, args.CaptionRect.Width, args.CaptionRect.Height);
        }

        private void DrawRectangleSwitch(DevExpress.Utils.Drawing.ToggleObjectInfoArgs args)
        {
            // The outline starts at the left edge of Bounds, spans GlyphRect.Width - 2, and is 4
            // pixels shorter than the switch height.
            Rectangle rect = new Rectangle(args.Bounds.X, args.SwitchRect.Y, args.GlyphRect.Width - 2, args.SwitchRect.Height - 4);
            args.Graphics.DrawRectangle(Utility.FormSkinManager.QualeliaPens.ToggleSwitchBorderPen, rect);

            Brush fillBrush;
            if (args.IsOn)
                fillBrush = Utility.FormSkinManager.QualeliaBrushes.ToggleSwitchOnBrush;
            else
                fillBrush = Utility.FormSkinManager.QualeliaBrushes.ToggleSwitchOffBrush;

            // The fill is inset 2 pixels at the left and top and ends 1 pixel inside the border at
            // the right and bottom, so the outline stays visible around it.
            RectangleF fillRect = new RectangleF(rect.X + 2, rect.Y + 2, rect.Width - 3, rect.Height - 3);
            args.Graphics.FillRectangle(fillBrush, fillRect);
        }

        private void DrawRectangleThumb(DevExpress.Utils.Drawing.ToggleObjectInfoArgs args)
        {
            // The thumb fills whatever SwitchRect the args carry, using the thumb brush.
            args.Graphics.FillRectangle(Utility.FormSkinManager.QualeliaBrushes.ToggleSwitchThumbBrush, args.SwitchRect);
        }

        private bool CheckImages()
        {
            if (bWithImage) return true;

            var imgs = RepItem != null ? RepItem.ToggleSwitchImages : null;

            // Exactly two images are required, with index 0 used as off and index 1 as on, the
            // same order as the resource strip.
            if (imgs == null || imgs.Images.Count != 2)
            {
                bWithImage = false;
                return false;
            }
            try
            {
                imgOn = imgs.Images[1];
                imgOff = imgs.Images[0];
                bWithImage = true;
                return true;
            }
            catch (Exception ex)
            {
                // A failure is logged without surfacing and reported as false, so drawing falls
                // back to the resource strip.
                Utility.Logging.HandleSilent(ex, "SkinToggleObjectPainterEx InitImages");
                bWithImage = false;
                return false;
            }
        }
    }

    /// <summary>
    /// Registered as the painter for ToggleSwitchEx. Its change from the base painter is that both
    /// focus-drawing steps are empty, so no focus rectangle is shown.
    /// </summary>
    public class ToggleSwitchPainterEx : DevExpress.XtraEditors.Drawing.ToggleSwitchPainter
    {
        public ToggleSwitchPainterEx() : base() { }

        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            base.DrawContent(info);
        }

        protected override void DrawFocusRect(ControlGraphicsInfoArgs info)
        {
            //no focus rect
        }

        protected override void DrawFocusRectCore(ControlGraphicsInfoArgs info)
        {
            //no focus rect
        }
    }
}
