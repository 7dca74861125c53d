/*
 * Provides playback-speed input built on a DevExpress track bar, plus toolstrip hosts for it and
 * for a repeat button. CreateTrackbarItems mirrors the sorted ribbon speeds around a central 0x
 * item, and InitSpeedVisuals scales the item values by TickFrequence and takes the speed limits
 * from the first and last items. Moving the slider goes through tbControl_EditValueChanged and
 * SetSpeed(int), which interpolates linearly between neighbouring items and assigns Speed. The
 * Speed setter clamps the value and raises OnSpeedChanged. In the other direction,
 * SetSpeed(double) and ChangeSpeed assign Speed and then SetSliderValue moves the thumb, while
 * currSliderValue is the position shared by Increase, Decrease and the change handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.View.velveNor.Properties;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraEditors.ViewInfo;

namespace qualelia.View.velveNor
{
    #region SpeedSliderStrip

    /// <summary>
    /// RepeatButton, that can be used in toolstrip
    /// </summary>
    [ToolboxItem(true)]
    class SpeedRepeatButton : System.Windows.Forms.ToolStripControlHost
    {
        /// <summary>
        /// Typed reference to the hosted button, so InitButton and SkipImageFps can reach
        /// RepeatButton members without casting again.
        /// </summary>
        private qualelia.View.Utility.RepeatButton button;
        private EventHandler OnClickHandler;

        public SpeedRepeatButton()
            : base(new qualelia.View.Utility.RepeatButton())
        {
            // The base constructor stores the control passed to it, so it is cast back here once;
            // a failed cast stops construction with an exception.
            button = base.Control as qualelia.View.Utility.RepeatButton;
            
            if (button == null)
            {
                throw new Exception("RepeatButton instance not referenced");
            }
        }

        /// <summary>
        /// The host width is set to the image width so the strip item fits the image exactly; a
        /// null image throws when its Width is read.
        /// </summary>
        public void InitButton(Image image, String tooltipText, EventHandler onClickHandler)
        {
            // Call the control's methods and/or set properties 
            button.Image = image;
            Width = image.Width;
            ToolTipText = tooltipText;
            OnClickHandler = onClickHandler;
        }

        /// <summary>
        /// The stored handler gets the inner button as sender, not this host, and runs before the
        /// base class raises its own Click event.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (OnClickHandler != null)
            {
                OnClickHandler(button, e);
            }
            base.OnClick(e);
        }


        /// <summary>
        /// Dropping the handler reference lets its target be collected; any exception from the base
        /// disposal is swallowed rather than passed on to the caller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detach events
                if (OnClickHandler != null)
                {
                    OnClickHandler = null;
                }
            }

            try
            {
                base.Dispose(disposing);
            }
            catch (Exception)
            {
                // there is an exception in the Designer
            }
        }


        /// <summary>
        /// Control instance
        /// </summary>
        public new qualelia.View.Utility.RepeatButton Control
        {
            get { return this.button; }
        }

        /// <summary>
        /// Skip image fps value
        /// </summary>
        public float SkipImageFps
        {
            set
            {
                // Frames per second become a repeat interval in milliseconds, truncated: 25 gives
                // 1000 / 25 = 40 ms, and 3 gives 333.33, which becomes 333.
                this.button.RepeatInterval = (int)(1000 / value);
            }
        }

    }

    /// <summary>
    /// Markers for the SpeedSlider
    /// </summary>
    class SpeedMarker
    {
        /// <summary>
        /// Index 0 is the lower bound and index 1 the upper bound; a null entry leaves that side
        /// open, and Min and Max then use the float extremes.
        /// </summary>
        private float?[] SpeedRange;

        public float Speed { get; private set; }
        public int Index { get; private set; }
        public Rectangle Bounds { get; private set; }

        public bool ContainsZero { get; private set; }
        public int SyncIndex { get; private set; }

        private float Min { get { return SpeedRange[0] ?? float.MinValue; } }
        private float Max { get { return SpeedRange[1] ?? float.MaxValue; } }

        /// <summary>
        /// Each bound is the midpoint to a neighbour, and CalcRange also writes the matching bound
        /// into that neighbour. A neighbour that is still null is skipped, so a shared boundary is
        /// set when the second marker of the pair is created.
        /// </summary>
        public SpeedMarker(float speed, int index, bool containsZero, int syncIndex, SpeedMarker prev, SpeedMarker next)
        {
            Speed = speed;
            Index = index;
            ContainsZero = containsZero;
            SyncIndex = syncIndex;

            SpeedRange = new float?[2];
            CalcRange( prev, false );
            CalcRange( next, true );
        }

        public void SetRange(float value, bool isNext)
        {
            SpeedRange[ (isNext) ? 1 : 0 ] = value;
        }

        /// <summary>
        /// The range is half-open, so a speed exactly on a boundary belongs to the upper marker:
        /// with markers 1 and 2 the boundary is 1.5, and 1.5 fits the marker for 2.
        /// </summary>
        public bool FitsRange(float speed)
        {
            return speed >= Min && speed < Max;
        }

        /// <summary>
        /// Markers sit left to right in equal cells by Index: index 3 with width 20 starts at x =
        /// 60.
        /// </summary>
        public void CalcBounds(int top, int width, int height)
        {
            Bounds = new Rectangle( width * Index, top, width, height );
        }
        public bool Contains(Point location)
        {
            return Bounds.Contains( location );
        }

        /// <summary>
        /// Example: speeds 2 and 5 give 3.5, which becomes this marker's upper bound and the next
        /// marker's lower bound, so the two ranges meet without a gap.
        /// </summary>
        private void CalcRange( SpeedMarker neighbour, bool isNext )
        {
            if( neighbour == null )
            {
                return;
            }
            
            float valMarker = (this.Speed + neighbour.Speed) / 2f;
            SpeedRange[ (isNext) ? 1 : 0 ] = valMarker;
            neighbour.SetRange(valMarker, !isNext);
        }
        public override string ToString()
        {
            // Speeds with magnitude below 1 are shown with at most two decimals, a point
            // separator, trailing zeros removed and no leading zero. For example 0.5 goes "0.50"
            // to ".5", and -0.05 goes "-0.05" to "-.05". Values that format as "0.00" use the
            // default ToString instead.
            if ( this.Speed < 1f && this.Speed > -1f)
            {
                // remove trailing zeros
                string speedString = this.Speed.ToString("0.00").Replace(',', '.');
                int p = speedString.IndexOf('.');
                if (speedString == "0.00" || p == -1 || p + 1 >= speedString.Length) return this.Speed.ToString();
                int i = speedString.Length - 1;
                while (i > p && speedString[i] == '0')
                    --i;
                // Only the digits after the point are kept, because the integer part is 0 in this
                // branch; the sign is put back in front.
                return string.Format("{1}.{0}", speedString.Substring(p + 1, i - p), this.Speed < 0 ? "-" : string.Empty);
            }
            return Speed.ToString();
        }
    }

    /// <summary>
    /// A subclass of TrackBarControl that reverses the move events when the control is RightToLeft
    /// So: if the track bar is RightToLeft, pressing the up arrow will move the thumb to the left
    /// </summary>
    class ReverseMoveThumbTrackBar : TrackBarControl
    {
        /// <summary>
        /// Up and PageUp (Prior) raise the value by SmallChange and LargeChange, capped at Maximum.
        /// Down and PageDown (Next) lower it, floored at Minimum. Returning true keeps the base
        /// class from handling the same key again. A value that does not parse as an integer, or
        /// any other key, goes to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            int val = 0;
            if (EditValue == null || !Int32.TryParse(EditValue.ToString(), out val))
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }

            switch (keyData)
            {
                case Keys.Up:
                    {
                        EditValue = Math.Min(val + Properties.SmallChange, Properties.Maximum);
                        return true;
                    }
                case Keys.Down:
                    {
                        EditValue = Math.Max(val - Properties.SmallChange, Properties.Minimum);
                        return true;
                    }
                case Keys.Prior:
                    {
                        EditValue = Math.Min(val + Properties.LargeChange, Properties.Maximum);
                        return true;
                    }
                case Keys.Next:
                    {
                        EditValue = Math.Max(val - Properties.LargeChange, Properties.Minimum);
                        return true;
                    }
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// Called after skins are applied so the view info exists before first layout; the
        /// calculation runs only when the view info is not ready, and a failure is logged without
        /// being rethrown.
        /// </summary>
        internal void UpdateAfterLookAndFeel()
        {
            TrackBarViewInfo viewinfo = this.ViewInfo;
            if (viewinfo != null)
            {
                if (!viewinfo.IsReady)
                {
                    try
                    {
                        viewinfo.CalcViewInfo();
                    }
                    catch (Exception ex)
                    {
                        qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "ReverseMoveThumbTrackBar UpdateAfterLookAndFeel");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Speedcontrol that allows to speed up or slow down the diskplayer. No other player functions are implemented
    /// </summary>
    class SpeedSliderControl : Control, ISpeedCommanderWithZero
    {
        // Settings
        private const int height = 16;
        /// <summary>
        /// These drawing objects are static and are created once in the static constructor, so all
        /// instances share them.
        /// </summary>
        private static Brush backBrush;
        private static Brush textBrush;
        private static Brush textEnabledBrush;
        private static Brush textSelectedBrush;
        private static Brush selectedBackBrush;
        private static Brush selectedBackBrushLight;
        private static LinearGradientBrush backGradBrush;
        private static Brush negativeSpeedBackBrush;
        private static Brush positiveSpeedBackBrush;
        private static Brush negativeSpeedTextBrush;
        private static Brush positiveSpeedTextBrush;
        private static Pen markerPen;
        private static Pen markerPenLight;
        private static Pen centerPen;

        // Speeds with custom tooltip texts
        private static float[] _allowedToolbarSpeeds = { 0.01f, 0.05f, 0.1f, 0.5f, 1f, 2f, 3f, 5f, 10f, 20f, 50f };
        /// <summary>
        /// This list feeds CreateTrackbarItems and thus the slider labels and speed limits; the
        /// toolbar list feeds CreateAllowedSpeeds.
        /// </summary>
        private static float[] _allowedRibbonSpeeds = { 0.1f, 1f, 2f, 5f, 10f, 50f };
        /// <summary>
        /// Layout from CreateAllowedSpeeds: backward markers of decreasing magnitude on the left,
        /// forward markers ascending on the right.
        /// </summary>
        private SpeedMarker[] allowedSpeeds;

        // Track Bar
        private int minSliderValue;
        /// <summary>
        /// The limits are in scaled slider units: six ribbon speeds give items -6..6, so the limits
        /// are -60 and 60.
        /// </summary>
        private int maxSliderValue;
        private List<CamviewRibbonTrackbarItem> speedCollection;
        /// <summary>
        /// Slider units between two labelled items. The interpolation in SetSliderValue and
        /// SetSpeed(int) uses a literal 10, so the two must agree.
        /// </summary>
        public const int TickFrequence = 10;
        /// <summary>
        /// Last slider position applied by this control. Increase and Decrease step from it, and
        /// its sign decides which side of zero the change handler jumps to when zero is rejected.
        /// </summary>
        private int currSliderValue;
        private ReverseMoveThumbTrackBar tbControl;

        /// <summary>
        /// Starts at 0. The constructor assigns it before the limits are parsed, so that first
        /// value is stored without clamping.
        /// </summary>
        private double _speed;

        /// <summary>
        /// Event raised if the speed changes
        /// </summary>
        public event OnSpeedChangedHandler OnSpeedChanged;

        /// <summary>
        /// Raise the OnSpeedChanged event
        /// </summary>
        private void RaiseSpeedChanged(double oldSpeed)
        {
            // The delegate is copied to a local so it cannot become null between the check and the
            // call.
            OnSpeedChangedHandler handler = OnSpeedChanged;
            if (handler != null) handler(oldSpeed, this.Speed);
        }

        /// <summary>
        /// Provides custom texts for marker tooltips
        /// _allowedToolbarSpeeds: sorted property with all acceptable speeds as floats. Speed stepping is the same as density, if user changed density via the register, he has to change this list too.
        ///                        The mouse hover effect will only work if _allowedSpeeds contains elements in ascending order. No negative (i.e. backwards) speed is allowed and speeds between -1*Density and
        ///                        0 replace it with speed 0.
        /// _allowedRibbonSpeeds: property for icons displayed in the ribbon bar only.
        /// </summary>
        public static float[] RibbonSpeeds
        {
            // Returns the shared static array itself, not a copy.
            get
            {
                return _allowedRibbonSpeeds;
            }
        }

        /// <summary>
        /// Returns the speed steps required for a given speed
        /// </summary>
        public static SpeedMarker[] CreateAllowedSpeeds( bool forRibbon = false)
        {
            // Non-positive entries are removed, and the list sorted, only when such entries exist;
            // otherwise the input order is kept. With n speeds the result has 2n markers. Indices
            // 0..n-1 hold the negated speeds in reverse order and n..2n-1 the positive speeds. The
            // pair at n-1 and n is the smallest speed in both directions, marked ContainsZero. For
            // example, the 11 toolbar speeds give 22 markers with -0.01 at index 10 and 0.01 at
            // index 11.
            float[] speeds = forRibbon ? _allowedRibbonSpeeds : _allowedToolbarSpeeds;

            // Check if entries above zero exist - remove zero
            if( speeds.Any( sp => sp <= 0f ))
            {
                List<float> speedsList = speeds.ToList();
                speedsList.RemoveAll( sp => sp <= 0f );
                speeds = speedsList.OrderBy(val => val).ToArray();
            }

            int middle = speeds.Length;
            int count = middle + middle;
            SpeedMarker[] values = new SpeedMarker[ count ];

            if( count > 0 )
            {
                for ( int i = 0; i < speeds.Length; i++ )
                {
                    // On iteration i, the inner neighbour of the backward marker was built in the
                    // previous iteration, or is the still-null slot n when i is 0, while the outer
                    // neighbour does not exist yet.
                    SpeedMarker spPrevBack = ( speeds.Length - i - 2 >= 0 ) ? values[ speeds.Length - i - 2 ] : null;
                    SpeedMarker spNextBack = values[ speeds.Length - i ];
                    values[ speeds.Length - i - 1 ] = new SpeedMarker( -1f * speeds[ i ], speeds.Length - i - 1, (i == 0), i, spPrevBack, spNextBack );

                    // The inner neighbour always exists here: at i = 0 it is the backward marker
                    // built just above, which puts the boundary between -0.01 and 0.01 at exactly
                    // 0.
                    SpeedMarker spPrev = values[ i + speeds.Length - 1 ];
                    SpeedMarker spNext = ( i + speeds.Length + 1 < count ) ? values[ i + speeds.Length + 1 ] : null;
                    values[ i + speeds.Length ] = new SpeedMarker( speeds[ i ], i + speeds.Length, (i == 0), i, spPrev, spNext );
                }
            }
            return values;
        }

        /// <summary>
        /// Static constructor: Defines drawing objects that are shared between instances
        /// </summary>
        static SpeedSliderControl()
        {
            // Only called once per type; the two shared brush assignments below make negative
            // backgrounds and positive text the same black brush, and the reverse the same white
            // brush.
            backBrush = new SolidBrush(Color.FromArgb(192, 192, 192));
            backGradBrush = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), Color.FromArgb(236, 239, 244), Color.White);
            selectedBackBrush = new SolidBrush(Color.FromArgb(115, 100, 100));
            selectedBackBrushLight = new SolidBrush(Color.FromArgb(200, 180, 180));
            negativeSpeedBackBrush = positiveSpeedTextBrush = new SolidBrush(Color.Black);
            positiveSpeedBackBrush = negativeSpeedTextBrush = new SolidBrush(Color.White);
            textBrush = new SolidBrush(Color.FromArgb(75, 75, 75));
            textSelectedBrush = new SolidBrush(Color.Black);
            textEnabledBrush = new SolidBrush(Color.FromArgb(50, 50, 50));
            markerPen = new Pen(Color.FromArgb(100, 100, 100), 3);
            markerPenLight = new Pen(Color.FromArgb(200, 200, 200), 3);
            centerPen = new Pen(Color.Black, 2);
        }

        /// <summary>
        /// With n sorted ribbon speeds, the result has 2n + 1 items, and slot n holds "0x" with
        /// value 0. The speed at i goes to slot n+i+1 with value i+1, and its mirror to slot n-i-1
        /// with value -(i+1). The ribbon list gives values -6..6, labelled -50x up to 50x.
        /// </summary>
        public static List<CamviewRibbonTrackbarItem> CreateTrackbarItems()
        {
            List<float> acceptedSpeeds = RibbonSpeeds.ToList();
            acceptedSpeeds.Sort();

            CamviewRibbonTrackbarItem[] speedCollection = new CamviewRibbonTrackbarItem[acceptedSpeeds.Count*2 + 1];
            int startforward = acceptedSpeeds.Count;
            speedCollection[startforward] = new CamviewRibbonTrackbarItem(0, "0x", 0);

            for (int i=0; i<acceptedSpeeds.Count; i++)
            {
                string textSpeed = string.Empty;
                float value = acceptedSpeeds[i];
                if (value < 0f) value *= -1f;
                int integralPart = (int)value;

                // Values below 1 keep two decimals under 0.1 and one otherwise, for example
                // "0.05x" and "0.5x". Values of 1 or more show only the integer part, so 2.5 would
                // be labelled "2x".
                if (integralPart < 1 && value != 0f)
                {
                    if (value < 0.1f)
                        textSpeed = String.Format("{0:0.00}x",acceptedSpeeds[i]);
                    else
                        textSpeed = String.Format("{0:0.0}x",acceptedSpeeds[i]);
                }
                else
                {
                    textSpeed = String.Format("{0}x", integralPart);
                }

                speedCollection[startforward + i + 1] = new CamviewRibbonTrackbarItem(i + 1, textSpeed, acceptedSpeeds[i]);

                // backward part of the track bar
                speedCollection[startforward - i - 1] = new CamviewRibbonTrackbarItem((i + 1) * -1, 
                    "-" + textSpeed,
                    acceptedSpeeds[i] * -1);
            }
            return speedCollection.ToList();
        }

        /// <summary>
        /// NaN until InitSpeedVisuals parses the last item's Tag.
        /// </summary>
        public double MaxSpeed { get { return maxSpeed; } }

        public bool ShowToolTip { get { return tbControl.Properties.ShowValueToolTip; } set { tbControl.Properties.ShowValueToolTip = value; } }

        /// <summary>
        /// Minimum speed
        /// </summary>
        private double minSpeed = double.NaN;

        /// <summary>
        /// Maximum speed
        /// </summary>
        private double maxSpeed = double.NaN;
        /// <summary>
        /// Constructor: Initializes the trackbar and its visuals
        /// </summary>
        public SpeedSliderControl()
        {
            // The order matters here: the markers and the first Speed come first, the skin and
            // colors are applied before UpdateAfterLookAndFeel, and the change handler is attached
            // before InitSpeedVisuals fills the collection. The tooltip text is built each time it
            // is shown, so it reports the current Speed.
            if (_allowedToolbarSpeeds == null || _allowedToolbarSpeeds.Length == 0) { throw new Exception("No allowed speeds defined, this control cannot be used"); }

            this.allowedSpeeds = CreateAllowedSpeeds( );
            // speedCollection is still null at this point, so no slider position is derived from
            // this value.
            this.Speed = -0.001f;


            this.tbControl = new ReverseMoveThumbTrackBar();
            this.tbControl.Dock = DockStyle.Fill;
            this.tbControl.Properties.ShowValueToolTip = true;
            this.tbControl.Properties.BeforeShowValueToolTip += delegate (Object sender, TrackBarValueToolTipEventArgs e)
            {
                e.ShowArgs.ToolTip =
                    Properties.Resources.PlaySpeed + " = "
                    + this.Speed + "x";
            };

            this.tbControl.AutoSize = true;
            FormSkinManager.ApplyLookAndFeel(this.tbControl, FormSkinManager.Skins.Office_2013);
            FormSkinManager.ApplyQualeliaColors(this.tbControl);
            this.tbControl.UpdateAfterLookAndFeel();

            this.tbControl.EditValueChanged += new EventHandler(tbControl_EditValueChanged);
            Controls.Add(tbControl);


            // Initializes the track bar
            InitSpeedVisuals();
        }


        /// <summary>
        /// Initializes the trackbar control and its visuals
        /// </summary>
        private void InitSpeedVisuals()
        {
            // Item values are multiplied by TickFrequence after Minimum and Maximum are taken from
            // the unscaled ends times the same factor, so the two stay consistent: -6..6 becomes
            // -60..60. LargeChange then moves one label and SmallChange a tenth of one. If a Tag
            // does not parse, TryParse leaves the limit at 0, and the slider limits are set only
            // when both end Tags are present.
            speedCollection = CreateTrackbarItems();

            if (speedCollection != null && speedCollection.Count > 0)
            {
                this.tbControl.Properties.Minimum = speedCollection[0].Value * TickFrequence;
                this.tbControl.Properties.Maximum = speedCollection[speedCollection.Count - 1].Value * TickFrequence;

                for (int i = 0; i < speedCollection.Count; i++)
                    speedCollection[i].Value *= TickFrequence;

                this.tbControl.Properties.LargeChange = TickFrequence;
                this.tbControl.Properties.SmallChange = 1;


                if (speedCollection[0].Tag != null && speedCollection[speedCollection.Count - 1].Tag != null)
                {
                    double.TryParse(speedCollection[0].Tag.ToString(), out minSpeed);
                    double.TryParse(speedCollection[speedCollection.Count - 1].Tag.ToString(), out maxSpeed);
                    minSliderValue = speedCollection[0].Value;
                    maxSliderValue = speedCollection[speedCollection.Count - 1].Value;
                }

                this.tbControl.Properties.ShowLabels = true;
                this.tbControl.Properties.TickStyle = TickStyle.None;
                this.tbControl.Properties.TickFrequency = TickFrequence;

                this.tbControl.Properties.LabelAppearance.Font = new Font("Tahoma", 6);


                for (int i = 0; i < speedCollection.Count; i++)
                {
                    CamviewRibbonTrackbarItem item = ((CamviewRibbonTrackbarItem)speedCollection[i]);

                    if (item != null)
                    {
                        this.tbControl.Properties.Labels.Add(new TrackBarLabel(item.Text, item.Value, true));
                    }
                }
            }


            // calculations to make the control fit perfectly
            this.Width = 300;
            Size labelSize = tbControl.CalcBestSize();
            this.Height = labelSize.Height + 6;

            this.MinimumSize = new Size(Width, Height);
            this.MaximumSize = new Size(Width, Height);
        }

        /// <summary>
        /// If true, the Speed can be 0
        /// </summary>
        public bool AllowZero { get; set; }


        /// <summary>
        /// Replay speed, limited to the range between the minimum and the maximum speed
        /// </summary>
        public double Speed
        {
            // Known limits clamp the value, so with the ribbon speeds 80 becomes 50. The event
            // fires only on a real change and carries the previous speed; the setter is private,
            // so callers outside the class use SetSpeed or ChangeSpeed.
            get
            {
                return _speed;
            }
            private set
            {
                double newSpeed = value;

                if (!Double.IsNaN(minSpeed) && value < minSpeed)
                {
                    newSpeed = minSpeed;
                }
                else if (!Double.IsNaN(maxSpeed) && value > maxSpeed)
                {
                    newSpeed = maxSpeed;
                }

                if (_speed != newSpeed)
                {
                    double oldSpeed = _speed;
                    _speed = newSpeed;
                    RaiseSpeedChanged(oldSpeed);
                }
            }
        }

        /// <summary>
        /// Changes the replay speed by the fraction value based on CaptureCAM Speedcontrol MinSpeed and MaxSpeed
        /// </summary>
        /// <param name="fraction"></param>
        /// <param name="bForward"></param>
        public void ChangeSpeed(double fraction, bool bForward)
        {
            // The absolute value of fraction, capped at 1, scales the speed limit for the chosen
            // direction. With limits of -50 and 50, fraction 0.2 gives 10 forward and -10
            // backward. A fraction of zero, or limits that are not known yet, set the speed to 0
            // instead.
            if (fraction == 0 || double.IsNaN(minSpeed) || double.IsNaN(maxSpeed))
            {
                Speed = 0;
                SetSliderValue();
                return;
            }

            if (fraction < 0)
                fraction = Math.Abs(fraction);

            if (fraction > 1)
                fraction = 1;

            if (bForward)
            {
                Speed = fraction * maxSpeed;
            }
            else
            {
                Speed = fraction * minSpeed;
            }

            SetSliderValue();
        }

        #region Interface Implementation

        /// <summary>
        /// Increment replay speed
        /// </summary>
        /// <returns></returns>
        public bool Increase()
        {
            // Steps one slider unit, a tenth of a label gap, and skips 0 so a step never lands on
            // 0x: -1 goes to 1. The result is capped at maxSliderValue, and the speed follows
            // through the track bar's value change.
            currSliderValue++;
            if (currSliderValue == 0)
                currSliderValue++;

            if (currSliderValue > maxSliderValue)
                currSliderValue = maxSliderValue;

            this.tbControl.EditValue = (int)currSliderValue;
            return true;
        }

        /// <summary>
        /// Decrement replay speed
        /// </summary>
        /// <returns></returns>
        public bool Decrease()
        {
            // Mirror of Increase: 1 goes to -1, and the value is floored at minSliderValue.
            currSliderValue--;
            if (currSliderValue == 0)
                currSliderValue--;

            if (currSliderValue < minSliderValue)
                currSliderValue = minSliderValue;

            this.tbControl.EditValue = (int)currSliderValue;
            return true;
        }

        /// <summary>
        /// Replay speed, that can be set and get
        /// </summary>
        /// <param name="speed"></param>
        public void SetSpeed(double speed)
        {
            // An unchanged speed returns early, so the slider is not repositioned; otherwise the
            // clamped speed is stored before the thumb is placed from it.
            if (this.Speed == speed)
                return;
            else
            {
                this.Speed = speed;
                SetSliderValue();
            }
        }

        /// <summary>
        /// Is the control enabled?
        /// </summary>

        bool ISpeedCommander.Enabled
        {
            get { return Enabled; }
        }

        /// <summary>
        /// For compatibility with old ISpeedCommander only - does nothing
        /// </summary>
        public void DetachEvents()
        {
            // nothing to do in this implementation
        }

        #endregion

        /// <summary>
        /// Sets the slider value related to the current speed
        /// </summary>
        private void SetSliderValue()
        {
            // Finds the first item whose speed is above the current speed and places the thumb
            // between that item and the one before it. A speed below the first item uses the first
            // item. A speed at or above the last item's speed, and any case where no neighbouring
            // pair parses, uses the last item.
            if (speedCollection == null || speedCollection.Count == 0)
            {
                this.tbControl.EditValue = (int)0;
                currSliderValue = 0;
                return;
            }

            double checkSpeed = Speed;
            for (int i = 0; i < speedCollection.Count; i++)
            {
                double speedValue;
                if (speedCollection[i].Tag != null && Double.TryParse(speedCollection[i].Tag.ToString(), out speedValue))
                {
                    if (checkSpeed < speedValue)
                    {
                        if (i == 0)
                        {
                            this.tbControl.EditValue = speedCollection[0].Value;
                            currSliderValue = speedCollection[0].Value;
                            return;
                        }
                        else
                        {
                            double speedValue1;
                            if (speedCollection[i - 1].Tag != null && Double.TryParse(speedCollection[i - 1].Tag.ToString(), out speedValue1))
                            {
                                // Linear interpolation across the 10 units between two items,
                                // truncated toward zero. Speed 3 between 2 (at 20) and 5 (at 30)
                                // gives (int)(10/3 × 1) = 3, so slider 23. Speed -3 between -5 (at
                                // -30) and -2 (at -20) gives (int)(10/3 × 2) = 6, so slider -24.
                                int calcValue = (int)(10 / (speedValue - speedValue1) * (checkSpeed - speedValue1));

                                currSliderValue = speedCollection[i - 1].Value + calcValue;

                                if (currSliderValue < minSliderValue)
                                    currSliderValue = minSliderValue;
                                else
                                    if (currSliderValue > maxSliderValue)
                                    currSliderValue = maxSliderValue;

                                this.tbControl.EditValue = (int)currSliderValue;
                                return;
                            }
                        }
                    }
                }
            }

            currSliderValue = speedCollection[speedCollection.Count - 1].Value;
            this.tbControl.EditValue = (int)currSliderValue;
        }

        /// <summary>
        /// Sets the speed value at the desired sliderValue
        /// </summary>
        private void SetSpeed(int sliderValue)
        {
            // Inverse of SetSliderValue. The first item with a value above the slider position is
            // found, and the speed is interpolated up from the item before it. Slider 23 gives 2 +
            // 3 × (5 - 2) / 10 = 2.9, and a position exactly on an item, such as 20, gives that
            // item's speed, 2. Positions below the first item take its speed; positions at or
            // above the last item take the last speed.
            if (speedCollection == null)
                return;


            bool bFoundValue = false;
            for (int i = 0; i < speedCollection.Count; i++)
            {
                if (sliderValue < speedCollection[i].Value)
                {
                    double value;
                    if (i == 0 && speedCollection[i].Tag != null && Double.TryParse(speedCollection[i].Tag.ToString(), out value))
                    {
                        this.Speed = value;
                    }
                    else
                    if (i > 0 && speedCollection[i - 1].Tag != null && Double.TryParse(speedCollection[i - 1].Tag.ToString(), out value))
                    {
                        double subValue;
                        if (speedCollection[i].Tag != null && Double.TryParse(speedCollection[i].Tag.ToString(), out subValue))
                        {
                            double addValue = (subValue - value) / 10;
                            double calcValue = (sliderValue - speedCollection[i - 1].Value) * addValue;

                            this.Speed = value + calcValue;
                        }

                    }

                    bFoundValue = true;
                    break;

                }
            }

            if (!bFoundValue && speedCollection.Count > 0)
            {
                double speedValue;
                if (speedCollection[speedCollection.Count - 1].Tag != null && Double.TryParse(speedCollection[speedCollection.Count - 1].Tag.ToString(), out speedValue))
                {
                    this.Speed = speedValue;
                }
            }
        }

        /// <summary>
        /// Slider Control value change handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbControl_EditValueChanged(object sender, EventArgs e)
        {
            // A value that does not parse as an integer is ignored. Without AllowZero, 0 becomes
            // -1 when the previous position was positive and 1 otherwise, so crossing zero carries
            // on to the other side. The track bar value itself is not rewritten; only
            // currSliderValue and Speed use the adjusted value.
            int val = 0;
            if (this.tbControl.EditValue == null || !Int32.TryParse(this.tbControl.EditValue.ToString(), out val))
                return;

            if (val == 0 && !AllowZero)
            {
                val = currSliderValue > 0 ? -1 : 1;
            }
            currSliderValue = val;
            
            if (currSliderValue < minSliderValue)
                currSliderValue = minSliderValue;
            else
                if (currSliderValue > maxSliderValue)
                currSliderValue = maxSliderValue;

            this.SetSpeed(currSliderValue);

        }

        /// <summary>
        /// The handler is removed before the track bar is disposed; a new delegate for the same
        /// method removes the existing subscription, and nulling the field makes a second call skip
        /// this block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.tbControl != null)
            {
                this.tbControl.EditValueChanged -= new EventHandler(tbControl_EditValueChanged);
                this.tbControl.Dispose();
                this.tbControl = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// SpeedSliderControl that can be used as ToolStripControlHost in a toolstrip
    /// </summary>
    [ToolboxItem(typeof(SpeedSliderControl))]
    class SpeedSliderStrip : ToolStripControlHost
    {
        /// <summary>
        /// Either a control built by the default constructor or the one passed in; both
        /// constructors stop with an exception if there is none.
        /// </summary>
        private SpeedSliderControl speedControl;

        /// <summary>
        /// Constructor
        /// </summary>
        public SpeedSliderStrip()
            : base(new SpeedSliderControl())
        {
            // The base constructor stores the new control, and the cast recovers the typed
            // reference exposed by Control.
            speedControl = base.Control as SpeedSliderControl;
            if (speedControl == null)
            {
                throw new System.Exception("SpeedSliderControl is mandatory");
            }
        }

        public SpeedSliderStrip(SpeedSliderControl speedslider)
            : base(speedslider)
        {
            if (speedslider == null)
            {
                throw new System.Exception("SpeedSliderControl is mandatory");
            }
            speedControl = speedslider;
        }

        /// <summary>
        /// SpeedSliderControl property, that represents this control
        /// </summary>
        public new SpeedSliderControl Control
        {
            // Hides the base Control property with the typed slider, so callers need no cast.
            get { return speedControl; }
        }
    }

    #endregion
}
