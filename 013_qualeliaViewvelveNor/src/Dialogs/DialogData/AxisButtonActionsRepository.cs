/*
 * Draws the action column cells of a grid through a custom popup-container repository item whose
 * painter is one static instance. The painter shows the assigned action key's image and caption,
 * or the "none" text when no key is set. For keypad rows it may replace the caption with a
 * per-button text looked up in a dictionary on the repository item's Tag. The cell background is
 * light gray only for the "none" text and white otherwise.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Registrator;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// Devexpress repository item 
    /// allows the drawing of action image/text inside the action column
    /// </summary>
    [UserRepositoryItem("repAxisButtonActionsRepository")]
    internal class AxisButtonActionsRepository : RepositoryItemPopupContainerEdit
    {
        /// <summary>
        /// One painter reused by all instances of this item; it keeps no per-cell state, since
        /// everything comes from the draw arguments.
        /// </summary>
        private static AxisButtonActionsRepositoryPainter painter = new AxisButtonActionsRepositoryPainter();

        /// <summary>
        /// Devexpress painter factory method
        /// </summary>
        /// <returns>a drawing class for the repo item</returns>
        public override BaseEditPainter CreatePainter()
        {
            return painter;
        }
    }

    /// <summary>
    /// Devexpress repository item painter 
    /// draws the action column cell
    /// </summary>
    internal class AxisButtonActionsRepositoryPainter : ButtonEditPainter
    {
        protected override void DrawText(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info)
        {
            // Only popup-edit view infos are drawn; for any other view info this method draws
            // nothing.
            var item = info.ViewInfo as PopupBaseEditViewInfo;
            if (item != null)
            {
                var val = item.EditValue as AxisButtonActionKey;
                var defaultval = Properties.Resources.AxisJogDialButtonActionNone;

                // A cell with no action key shows the "none" resource text and no image.
                var caption = val != null ? val.Caption : defaultval;
                var image = val != null ? val.Image : null;

                // handle keypad case
                var info2 = item.Tag as GridCellInfo;
                // Grid cell info is present only when the view info's Tag carries it. The row is
                // then scanned for the first column whose Tag is the boolean true, and that cell's
                // value is taken as the row's button data.
                if (info2 != null)
                {
                    IAxisButtonData data = null;
                    foreach (var cell in info2.RowInfo.Cells)
                    {
                        if (cell != null && cell.Column != null && cell.Column.Tag != null)
                        {
                            var type = cell.Column.Tag.GetType();
                            // Checking the type first keeps the unboxing cast from throwing on
                            // column tags of other types.
                            if (type == typeof(bool) && (bool)cell.Column.Tag)
                            {
                                data = cell.CellValue as IAxisButtonData;
                                break;
                            }
                        }
                    }
                    if (data != null)
                    {
                        // technically the tag could be an arbitrary object, but it will always be a Dictionary<int, string>
                        var dict = (item.Item != null) ? item.Item.Tag as Dictionary<int, string> : null;
                        var extendedCaption = string.Empty;
                        // The button value is the dictionary key, so an entry for, say, button 14
                        // replaces the action caption with that text; on a miss the caption stays
                        // as it was.
                        if (dict != null && dict.TryGetValue(data.ButtonValue, out extendedCaption))
                        {
                            caption = extendedCaption;
                        }
                    }
                }
                var cr = item.ContentRect;
                var p = item.ContentRect.Location;
                // Strings compare by value here: only the exact "none" text gives the gray
                // background, so an overridden caption on an unset action is drawn on white.
                info.Graphics.FillRectangle(caption != defaultval ? System.Drawing.Brushes.White : System.Drawing.Brushes.LightGray, cr);
                if (image != null)
                {
                    // The image sits 1 pixel from the left and is vertically centred; for example,
                    // content height 20 and image height 16 give a top offset of 2. With the
                    // content left at 0 and a 16-pixel image, the text then starts at x = 19 (1 +
                    // 16 + 2) and keeps the original right edge.
                    p = new Point(p.X + 1, p.Y + (cr.Height - image.Height) / 2);
                    var r = cr.Right;
                    cr.X = p.X + image.Width + 2;
                    cr.Width = r - cr.X;
                    info.Graphics.DrawImage(image, p.X, p.Y, image.Width, image.Height);
                }
                item.Appearance.DrawString(info.Cache, caption, cr);
            }
        }
    }
}
