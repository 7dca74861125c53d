using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    internal class CamviewToolstripRenderer : ToolStripProfessionalRenderer
    {
        public const int OverflowButtonPadding = 3;

        private Bitmap unPressedoverflowButtonImage;
        private Bitmap pressedOverflowButtonImage;

        /// <summary>
        /// Overrides drawing and renderering of separator,
        /// To render always the same and make them more visible
        /// </summary>
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // Only items that are exactly ToolStripSeparator are drawn here; subclasses of it fail
            // the exact type check and keep the default look.
            if ((e.Item == null) || (e.Item.GetType() != typeof(ToolStripSeparator)))
            {
                //If its not any of our separators use the default behaviour
                base.OnRenderSeparator(e);
                return;
            }
            int x = e.Item.Width / 2;

            // Draws a 2 px line in semi-transparent grey (alpha 100) down the middle of the item,
            // so it looks the same whatever the theme.
            using (Pen p = new Pen(Color.FromArgb(100, 75, 75, 75), 2))
            {
                e.Graphics.DrawLine(p, x, 0, x, e.Item.Height);
            }
        }

        /// <summary>
        /// Overrides drawing and rendering of the OverflowButton,
        /// To make its position fixed and always change images and color regardless of the
        /// number of items currently present in overflow or being added or removed
        /// </summary>
        protected override void OnRenderOverflowButtonBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripOverflowButton overflowButton = e.Item as ToolStripOverflowButton;
            if (overflowButton == null) return;

            // Create the bitmap the first time, same will work for all

            if (unPressedoverflowButtonImage == null || pressedOverflowButtonImage == null)
            {
                int width = overflowButton.Width - (2 * OverflowButtonPadding);
                int height = overflowButton.Height - (2 * OverflowButtonPadding);

                unPressedoverflowButtonImage = new Bitmap(width, height);
                pressedOverflowButtonImage = new Bitmap(width, height);

                //Draw unpressed state
                using (Graphics gr = Graphics.FromImage(unPressedoverflowButtonImage))
                {
                    gr.DrawImage(Resources.collapse, new Rectangle(0, 0, width, height));
                }

                //Draw pressed state
                using (Graphics gr = Graphics.FromImage(pressedOverflowButtonImage))
                {
                    gr.DrawImage(Resources.expand, new Rectangle(0, 0, width, height));
                }
            }

            PushButtonState state = PushButtonState.Normal;
            bool isPressed = false;

            if (overflowButton.Pressed)
            {
                state = PushButtonState.Pressed;
                isPressed = true;
            }
            else if (overflowButton.Selected)
            {
                state = PushButtonState.Hot;
            }

            Image imgToDraw;
            if (isPressed)
            {
                imgToDraw = pressedOverflowButtonImage;
                overflowButton.ToolTipText = Resources.ToolbarOverflowButton_Collapse_ToolTip;
            }
            else
            {
                imgToDraw = unPressedoverflowButtonImage;
                overflowButton.ToolTipText = Resources.ToolbarOverflowButton_Expand_ToolTip;
            }

            // The button face is painted first, then the glyph inset by the padding on top of it;
            // reversing the order would hide the glyph.
            ButtonRenderer.DrawButton(e.Graphics, new Rectangle(0, 0, overflowButton.Width, overflowButton.Height), state);

            e.Graphics.DrawImage(imgToDraw, new Point(OverflowButtonPadding, OverflowButtonPadding));
        }
    }
}
