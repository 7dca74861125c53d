/*
 * Draws a horizontal gauge of Value against MaxValue: the current number in the top right corner,
 * a framed bar with five tick labels below it, and a fill up to the clamped value. The Value and
 * MaxValue setters recompute IsReady and raise OnInvalidateRequest, so a host such as a bar item
 * can repaint or hide the gauge. SetPropValueInt lets MaxValue be set by name. Fonts are created
 * lazily in OnPaint and shrunk to fit the control height.
 */
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Utility;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.General
{
    public class ExhaustionBar : BaseQualeliaDxControl, ICustomEditor
    {
        private const string BarFontFamily = "Tahoma";
        /// <summary>
        /// Static pen shared by every instance for the frame and tick lines.
        /// </summary>
        static private Pen BorderPen = new Pen(Color.Black, 1.5f);

        private Font fBar;
        private Font fValue;

        #region public properties
        private int _value;
        public int Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    UpdateIsReady();
                    RaiseInvalidateRequest();
                }
            }
        }

        public const string MaxValuePropName = "MaxValue";
        /// <summary>
        /// Any other property name is ignored.
        /// </summary>
        public void SetPropValueInt(string propName, int value)
        {
            if(propName == MaxValuePropName)
            {
                MaxValue = value;
            }
        }

        public event EventHandler<bool> IsReadyChanged;
        private bool _isReady;
        public bool IsReady
        {
            get { return _isReady; }
            set
            {
                if (_isReady != value)
                {
                    _isReady = value;
                    var ev = IsReadyChanged;
                    if (ev != null)
                        ev(this, _isReady);
                }
            }
        }
        private void UpdateIsReady()
        {
            // Value above MaxValue still counts as ready; the bar then shows full and the number
            // uses the not-licensed brush.
            IsReady = Value >= 0 && MaxValue > 0;
        }

        public event EventHandler OnInvalidateRequest;
        private void RaiseInvalidateRequest()
        {
            var ev = OnInvalidateRequest;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        private int _max;
        public int MaxValue
        {
            get { return _max; }
            set
            {
                if (_max != value)
                {
                    _max = value;
                    UpdateIsReady();
                    RaiseInvalidateRequest();
                }
            }
        }
        #endregion

        public ExhaustionBar()
        {
            
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (fBar != null) fBar.Dispose();
            if (fValue != null) fValue.Dispose();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var cr = ClientRectangle;
            var height = cr.Height;

            if (fBar == null) fBar = new Font(BarFontFamily, 8.25f, FontStyle.Bold);
            // Tick labels get at most half the height. The font loses 0.25 pt per pass until the
            // height of "0" fits, and the loop stops below 4 pt even if it still does not fit.
            var maxH = (int)height / 2;
            var sz = Size.Empty;
            while ((sz = Size.Truncate(e.Graphics.MeasureString("0", fBar))).Height > maxH)
            {
                var saveSize = fBar.SizeInPoints;
                if (saveSize < 4)
                    break;
                fBar.Dispose();
                fBar = new Font(BarFontFamily, saveSize - 0.25f, FontStyle.Bold);
            }

            if (fValue == null) fValue = new Font(BarFontFamily, 8.25f, FontStyle.Bold);
            var valSz = Size.Empty;
            var valW = "9999";
            // The value text gets the height left above the tick label row. Measuring "9999"
            // reserves the same width at the right whatever the actual value's digit count.
            var valHLimit = height - sz.Height;
            while ((valSz = Size.Truncate(e.Graphics.MeasureString(valW, fValue))).Height > valHLimit)
            {
                var saveSize = fValue.SizeInPoints;
                if (saveSize < 4)
                    break;
                fValue.Dispose();
                fValue = new Font(BarFontFamily, saveSize - 0.25f, FontStyle.Bold);
            }

            var valStr = Value.ToString();
            cr = ClientRectangle;
            // The bar area ends where the value text begins: one pixel from the right edge, minus
            // that reserved width.
            int valX = cr.Width - 1 - valSz.Width;

            e.Graphics.DrawString(valStr, fValue, Value > MaxValue ?
                FormSkinManager.QualeliaBrushes.ExhaustionBarForegroundNotLicensedBrush : FormSkinManager.QualeliaBrushes.ExhaustionBarForegroundLicensedBrush, valX, 1);

            Rectangle barRect = new Rectangle(ClientRectangle.X, ClientRectangle.Y, valX, ClientRectangle.Height);


            // No bar is drawn when there is no room or MaxValue is not positive, which also keeps
            // the divisions by MaxValue below from running.
            if(!sz.IsEmpty && MaxValue > 0 && valHLimit > 0)
            {
                // Tick values use integer division, so MaxValue 10 gives 0, 2, 5, 7, 10.
                int[] barEx = new int[] { 0, MaxValue / 4, MaxValue / 2, 3 * MaxValue / 4, MaxValue };
                int leftSubW = (int)(e.Graphics.MeasureString(barEx[0].ToString(), fBar).Width / 2) + 1;
                // Half the width of the first and last labels is kept free at each end, so the
                // centred end labels stay inside the bar area.
                int left = 1 + leftSubW;
                int rightSubW = (int)(e.Graphics.MeasureString(barEx[barEx.Length - 1].ToString(), fBar).Width / 2) + 1;
                int right = barRect.Width - 1 - rightSubW;

                for(int i = 0; i < barEx.Length; i++)
                {
                    var barExStr = barEx[i].ToString();
                    // Each tick sits at its fraction of the span: left 10, right 110, MaxValue 100
                    // and tick 25 give x 35. The label is then centred on that position.
                    var barExPos = left + (int)((right - left) * (double)((double)barEx[i] / (double)MaxValue));
                    var barExXPos = barExPos - ((int)(e.Graphics.MeasureString(barExStr, fBar).Width / 2) + 1);
                    e.Graphics.DrawString(barExStr, fBar, Brushes.Black, barExXPos, valHLimit);
                    e.Graphics.DrawLine(BorderPen, barExPos, 1, barExPos, valHLimit - 2);
                }

                e.Graphics.DrawLine(BorderPen, left, 1, right, 1);
                e.Graphics.DrawLine(BorderPen, left, valHLimit - 2, right, valHLimit - 2);

                // Value is clamped to 0..MaxValue, so 150 of 100 fills the whole bar, and 0 or
                // negative values leave only the one-pixel start of the fill.
                var barVal = Math.Max(0, Math.Min(MaxValue, Value));
                // The fill starts at y 2 and stops above the bottom frame line at valHLimit - 2.
                var barH = valHLimit - 4;
                var barWidth = (int)((right - left) * (double)((double)barVal / (double)MaxValue));

                if (barH > 0)
                {
                    e.Graphics.FillRectangle(FormSkinManager.QualeliaBrushes.ExhaustionBarValueBrush, left, 2, barWidth + 1, barH);
                }
            }
        }
    }
}
