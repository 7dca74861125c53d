using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using System.Drawing;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// This class represents a slider object for the Ribbon interface of the View application.
    /// (The original DevExpress slider did not support custom color of the current movable value.)
    /// </summary>
    public class DevExpressRepositoryItemTrackbar : RepositoryItemTrackBar
    {
        /// <summary>
        /// The RibbonSpeedSlider object that connects to this repository item
        /// </summary>
        public DevExpressRibbonSpeedslider SpeedSlider
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the appearance for this object.
        /// </summary>
        public override AppearanceObject LabelAppearance
        {
            get
            {
                var appearanceObject = base.LabelAppearance;
                if (SpeedSlider == null)
                {
                    return appearanceObject;
                }
               
                // Changes the shared base appearance object, so the color set here persists until
                // the next read.
                appearanceObject.ForeColor = SpeedSlider.Enabled ? Color.Black : Color.FromArgb(154, 154, 166);
                return appearanceObject;
            }
        }

        /// <summary>
        /// Handles a click on the slider. Calculates the new value based on the clicked point, the current value and the width
        /// of the slider's bar.
        /// </summary>
        /// <param name="p">The clicked point, relative to the slider control.</param>
        /// <param name="width">The width of the slider's bar.</param>
        /// <param name="currValue">The value for the current slider button.</param>
        /// <param name="newValue">The calculated value for the new slider button value.</param>
        /// <returns>True of the calculation was succesful. False if a divide-by-zero exception would occur.</returns>
        public bool HandleSpeedClick(Point p, double width, int currValue, out int newValue)
        {
            int diff = Maximum - Minimum;
            if (diff <= 0)
            {
                newValue = 0;
                return false;
            }

            // Five pixels of margin at each end are excluded, for example width 110 and range 0 to
            // 10 gives 10 pixels per step.
            double factor = (width - 10) / diff;
            // Widths of 10 or less leave no usable track, so no value is computed.
            if (factor <= 0)
            {
                newValue = 0;
                return false;
            }

            // With that example a click at X 55 gives Minimum plus 5; the result is not clamped
            // and can fall outside Minimum and Maximum near the ends.
            newValue = Minimum + (int)((p.X - 5) / factor);
            return true;
        }
    }
}
