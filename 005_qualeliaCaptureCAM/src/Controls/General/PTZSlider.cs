/*
 * Draws a horizontal slider for a value inside a settable float range, and lets the user change it
 * by dragging the marker or clicking the bar. SetRange supplies the bounds and enables the
 * control. CurrentValue clamps every write to those bounds, then repaints and raises a change for
 * two-way binding. OnPaint turns the value into a marker rectangle, which OnMouseMove hit-tests to
 * arm a drag, and MoveToX maps a pointer X back into the range. RelativeMove adds an increment
 * through the same clamping setter.
 */
using qualelia.OnvifLib.OnvifWSDL.PTZ;
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Data;

namespace qualelia.CaptureCAM.Controls.General
{
    /// <summary>
    /// A control that displays a slider with the settings from an Onvif PTZ server.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class PTZSlider : BaseBindingControl
    {
        /// <summary>
        /// Starting number of tick marks. OnPaint removes two at a time while ticks would be closer
        /// than MarkerWidth, so the count stays odd and keeps a centre tick.
        /// </summary>
        private const int DefaultTickAmount = 9;
        private const int MarkerWidth = 6;
        /// <summary>
        /// Set while the pointer hovers over the marker with no button pressed; a later move with
        /// the left button held then drags the value.
        /// </summary>
        private bool bMoveMarker = false;

        #region Binding properties
        #region CurrentValue

        private float _currentValue = 0;

        public const string CurrentValuePropName = "CurrentValue";

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.TwoWay)]
        public float CurrentValue
        {
            get { return _currentValue; }
            set
            {
                // Clamps to [minimum, maximum]: with the default range -1..1, a write of 1.5
                // stores 1 and a write of -3 stores -1.
                float newVal = value;
                if (newVal < minimum)
                    newVal = minimum;
                else if (newVal > maximum)
                    newVal = maximum;

                // The comparison runs after clamping, so a write that clamps to the value already
                // held neither repaints nor raises a change, for example repeated drags past an
                // end.
                if (_currentValue != newVal)
                {
                    _currentValue = newVal;
                    Invalidate();
                    RaisePropertyChanged(CurrentValuePropName);
                }
            }
        }
        #endregion

        #region IsEnabled

        private bool _isEnabled = false;

        public const string IsEnabledPropName = "IsEnabled";

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.TwoWay)]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    Invalidate();
                    RaisePropertyChanged(IsEnabledPropName);
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Default range until SetRange is called; the marker is drawn only while maximum is
        /// greater than minimum.
        /// </summary>
        private float minimum = -1;
        private float maximum = 1;
        /// <summary>
        /// Marker bounds from the last paint, used by OnMouseMove for hit-testing; it stays Empty
        /// until a paint draws the marker.
        /// </summary>
        Rectangle rMarker = Rectangle.Empty;

        /// <summary>
        /// The brushes are static, so every slider instance shares them.
        /// </summary>
        static Brush DisabledBrush = new SolidBrush(FormSkinManager.DefaultColors.DisabledLight);
        static Brush EnabledBrush = new SolidBrush(Color.White);
        static Brush LeftZoneBrush = new SolidBrush(FormSkinManager.QualeliaColors.Orange);
        static Brush RightZoneBrush = new SolidBrush(FormSkinManager.QualeliaColors.Blue);
        static Brush DisabledMarkerBrush = new SolidBrush(FormSkinManager.DefaultColors.DisabledDark);
        static Brush EnabledMarkerBrush = new SolidBrush(FormSkinManager.QualeliaColors.Green);

        public PTZSlider() : base()
        {
            // OptimizedDoubleBuffer with AllPaintingInWmPaint avoids flicker, Opaque skips
            // background erasing because OnPaint fills the area itself, and ResizeRedraw repaints
            // on every resize.
            SetStyle(ControlStyles.UserPaint
               | ControlStyles.Opaque
               | ControlStyles.ResizeRedraw
               | ControlStyles.AllPaintingInWmPaint
               | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// A null range is ignored and leaves the control as it was. The current value is not
        /// re-clamped to new bounds until it is next written.
        /// </summary>
        public void SetRange(FloatRange range)
        {
            if (range == null)
                return;

            this.minimum = range.Min;
            this.maximum = range.Max;

            IsEnabled = true;
        }

        public void RelativeMove(float increment)
        {
            this.CurrentValue += increment;
        }

        /// <summary>
        /// Maps a pixel X linearly onto the range: width 200, range -1..1 and x 50 give 2/200*50 -
        /// 1 = -0.5. Positions left or right of the control are clamped by CurrentValue.
        /// </summary>
        private void MoveToX(int x)
        {
            float value = ((maximum - minimum) / this.Width * x) + minimum;
            this.CurrentValue = value;
        }

        #region Painting
        protected override void OnPaint(PaintEventArgs e)
        {
            var bEnabled = this.IsEnabled;
            var ptzState = this.CurrentValue;

            // The frame and zones are sized from ClientRectangle, so they match the control
            // even when only part of it is being repainted.
            e.Graphics.FillRectangle(bEnabled ? EnabledBrush : DisabledBrush, e.ClipRectangle);
            // The outline uses Width - 1 and Height - 1 because GDI+ draws a rectangle outline one
            // pixel wider and taller than the given size.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);

            // check if it's enabled as we might have dragged outside of it
            if (bEnabled)
            {
                int height = this.ClientRectangle.Height - 2;
                // The interior between the one-pixel borders is split in two: for width 101,
                // middle is 49, the left zone covers x 1 to 49 and the right zone x 50 to 99.
                int middle = (this.ClientRectangle.Width - 2) / 2;
                e.Graphics.FillRectangle(LeftZoneBrush, 1, 1, middle, height);
                e.Graphics.FillRectangle(RightZoneBrush, middle + 1, 1, this.ClientRectangle.Width - 2 - middle, height);
            }

            int tickAmount = DefaultTickAmount;
            float spacing = ((float)this.ClientRectangle.Width / (float)(tickAmount + 1));
            // Drops ticks in pairs while they would be closer than the marker width: for width 50,
            // 50/10 = 5 is under 6, so tickAmount becomes 7 and spacing 50/7, about 7.1.
            while (spacing < MarkerWidth && tickAmount > 0)
            {
                tickAmount -= 2;
                if(tickAmount > 0)
                   spacing = ((float)this.ClientRectangle.Width / (float)(tickAmount));
            }

            if (tickAmount > 0)
            {
                float horHeight = (this.ClientRectangle.Height - 2) * 0.4f;
                float currXPos = spacing;
                // The middle tick, index 4 of 9, runs the full height to mark the centre; the
                // others reach 40% of the interior height.
                int middleItem = (tickAmount - 1) / 2;
                for (int i = 0; i < tickAmount; i++)
                {
                    e.Graphics.DrawLine(Pens.Black, currXPos, 0, currXPos, ((middleItem == i) ? base.Height : horHeight));
                    currXPos += spacing;
                }
            }

            // draw the marker
            if (maximum > minimum)
            {
                // Scales the value into pixels and clamps it so the whole marker stays visible:
                // width 200, range -1..1 and value 0 give x 100, while value 1 gives 200, which is
                // pulled back to 194.
                float xPos = ((this.ClientRectangle.Width) / (maximum - minimum)) * (ptzState - minimum);
                if (xPos < 0)
                    xPos = 0;
                else if (xPos > this.ClientRectangle.Width - MarkerWidth)
                    xPos = this.ClientRectangle.Width - MarkerWidth;

                // Stored for OnMouseMove hit-testing. The marker is still drawn, in the disabled
                // colour, when IsEnabled is false.
                rMarker = new Rectangle((int)xPos, 1, MarkerWidth, this.ClientRectangle.Height - 1);
                e.Graphics.FillRectangle(bEnabled ? EnabledMarkerBrush : DisabledMarkerBrush, rMarker);
            }
        }
        #endregion

        #region MouseInteraction
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // With the left button held, only an armed drag moves the value. With no left button,
            // hovering over the marker arms a drag and moving off it disarms.
            if (IsEnabled)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (bMoveMarker)
                    {
                        MoveToX(e.X);
                        return;
                    }
                }
                else
                {
                    if (rMarker.Contains(e.Location))
                    {
                        bMoveMarker = true;
                        Cursor = Cursors.SizeWE;
                        return;
                    }

                    Cursor = Cursors.Default;
                    bMoveMarker = false;

                    return;
                }
            }
            else
            {
                // A disabled slider shows the no-entry cursor and cancels any armed drag.
                Cursor = Cursors.No;
                bMoveMarker = false;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Releasing the left button ends an armed drag, or, if none was armed, falls through
            // to the click-to-position branch.
            if (e.Button == MouseButtons.Left)
            {
                Cursor = IsEnabled ? Cursors.Default : Cursors.No;

                if (bMoveMarker)
                {
                    bMoveMarker = false;
                }
                else if (IsEnabled)
                {
                    // A left click that was not a drag jumps the value to the clicked position,
                    // only while the slider is enabled.
                    MoveToX(e.X);
                }
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Only the cursor is reset here; bMoveMarker keeps its value until the next mouse move
            // or left release.
            Cursor = Cursors.Default;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
