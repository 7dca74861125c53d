// Printing helpers of the views (qualelia.Client.View): mapping screen bounds into a print
// rectangle, printing a child control and text scaled like the screen. Written from their callers
// in AATreeControl, CamControl and qualeliaPlayer.
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Maps rectangles of a screen area proportionally into a print area.
    /// </summary>
    public class ProportionalPrintLayout
    {
        private readonly Rectangle screen;
        private readonly Rectangle print;
        private readonly double scaleX;
        private readonly double scaleY;

        public ProportionalPrintLayout(Rectangle screen, Rectangle print)
        {
            this.screen = screen;
            this.print = print;
            scaleX = screen.Width == 0 ? 1.0 : (double)print.Width / screen.Width;
            scaleY = screen.Height == 0 ? 1.0 : (double)print.Height / screen.Height;
        }

        private double Uniform { get { return Math.Min(scaleX, scaleY); } }

        /// <summary>
        /// A screen width in print units; uniform scales by the smaller of both factors.
        /// </summary>
        public int GetWidth(int width, bool uniform)
        {
            return (int)Math.Round(width * (uniform ? Uniform : scaleX));
        }

        public int GetHeight(int height, bool uniform)
        {
            return (int)Math.Round(height * (uniform ? Uniform : scaleY));
        }

        public Size GetSize(Size size, bool uniform)
        {
            return new Size(GetWidth(size.Width, uniform), GetHeight(size.Height, uniform));
        }

        /// <summary>
        /// A rectangle of the screen area at its place in the print area.
        /// </summary>
        public Rectangle GetRectangle(Rectangle rect)
        {
            int left = print.X + (int)Math.Round((rect.X - screen.X) * scaleX);
            int top = print.Y + (int)Math.Round((rect.Y - screen.Y) * scaleY);
            int right = print.X + (int)Math.Round((rect.Right - screen.X) * scaleX);
            int bottom = print.Y + (int)Math.Round((rect.Bottom - screen.Y) * scaleY);
            return Rectangle.FromLTRB(left, top, right, bottom);
        }
    }

    public static class PrintHelper
    {
        /// <summary>
        /// The colour, or its inverse where it would not show on the background.
        /// </summary>
        public static Color EnsureVisibility(Color color, Color background)
        {
            int distance = Math.Abs(color.R - background.R) + Math.Abs(color.G - background.G) + Math.Abs(color.B - background.B);
            if (distance >= 96)
                return color;
            return Color.FromArgb(color.A, 255 - background.R, 255 - background.G, 255 - background.B);
        }

        /// <summary>
        /// Prints a control into the rectangle: a printable control prints itself, any other is drawn
        /// as it shows on screen.
        /// </summary>
        public static void Print(Graphics printGfx, Rectangle printRect, Control control)
        {
            if (control == null || printRect.Width <= 0 || printRect.Height <= 0)
                return;
            IPrintable printable = control as IPrintable;
            if (printable != null)
            {
                printable.Print(printGfx, printRect);
                return;
            }
            if (control.Width <= 0 || control.Height <= 0)
                return;
            using (Bitmap bmp = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                printGfx.DrawImage(bmp, printRect);
            }
        }

        /// <summary>
        /// Prints text aligned in the rectangle, its font scaled by the rectangle's width over the
        /// width the text has on screen.
        /// </summary>
        public static void PrintText(Graphics printGfx, string text, Font font, Brush brush, ContentAlignment alignment, int screenWidth, RectangleF rect)
        {
            if (string.IsNullOrEmpty(text) || font == null || brush == null)
                return;
            float scale = screenWidth > 0 ? rect.Width / screenWidth : 1f;
            using (Font printFont = new Font(font.FontFamily, Math.Max(1f, font.SizeInPoints * scale), font.Style, GraphicsUnit.Point))
            using (StringFormat format = new StringFormat())
            {
                int value = (int)alignment;
                format.Alignment = (value & 0x111) != 0 ? StringAlignment.Near : (value & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
                format.LineAlignment = (value & 0x007) != 0 ? StringAlignment.Near : (value & 0x070) != 0 ? StringAlignment.Center : StringAlignment.Far;
                printGfx.DrawString(text, printFont, brush, rect, format);
            }
        }
    }
}
