/*
 * Draws the button column cells of the mapping grid through a text-edit repository item whose
 * painter is one static instance. For cells holding button data it draws the button image at the
 * left and, when the data asks for it, the caption next to the image. When neither was drawn, it
 * falls back to the standard text drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Registrator;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// Devexpress repository item 
    /// allows the drawing of button caption/image inside the button column
    /// </summary>
    [UserRepositoryItem("repAxisButtonRepository")]
    internal class AxisButtonRepository : RepositoryItemTextEdit
    {
        /// <summary>
        /// Shared by all instances; the painter keeps no per-cell state.
        /// </summary>
        private static AxisButtonRepositoryPainter painter = new AxisButtonRepositoryPainter();

        /// <summary>
        /// devexpress painter factory method
        /// </summary>
        /// <returns>a drawing class instance</returns>
        public override BaseEditPainter CreatePainter()
        {
            return painter;
        }
    }

    /// <summary>
    /// Devexpress repository item painter 
    /// draws the button column cell
    /// </summary>
    internal class AxisButtonRepositoryPainter : TextEditPainter
    {
        protected override void DrawText(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info)
        {
            // Records whether anything custom was drawn, so the base text drawing runs only as a
            // fallback.
            bool bDone = false;
            var item = info.ViewInfo as BaseEditViewInfo;
            if (item != null)
            {
                var data = item.EditValue as IAxisButtonData;
                if (data != null)
                {
                    var cr = item.ContentRect;
                    var p = item.ContentRect.Location;
                    var image = data.ButtonImage;
                    if (image != null)
                    {
                        // The image is 1 pixel in and vertically centred, and the text starts 5
                        // pixels past it; for example, a 16-pixel image at left 0 moves the text
                        // to x = 22 (1 + 16 + 5).
                        p = new Point(p.X + 1, p.Y + (cr.Height - image.Height) / 2);
                        var r = cr.Right;
                        cr.X = p.X + image.Width + 5;
                        cr.Width = r - cr.X;
                        info.Graphics.DrawImage(image, p.X, p.Y, image.Width, image.Height);
                        bDone = true;
                    }
                    var caption = data.Caption;
                    // The caption is drawn only when ShowCaptionInGrid is set and the caption is
                    // non-empty; an image alone already counts as drawn, which suppresses the base
                    // text.
                    if (data.ShowCaptionInGrid && !string.IsNullOrEmpty(caption))
                    {
                        item.Appearance.DrawString(info.Cache, data.Caption, cr);
                        bDone = true;
                    }
                }
            }
            if (!bDone)
            {
                // Reached for values that are not button data, or for button data with no image
                // and no caption shown.
                base.DrawText(info);
            }
        }
    }
}
