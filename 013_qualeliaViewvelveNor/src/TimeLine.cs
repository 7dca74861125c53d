using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using qualelia.Logging;
using qualelia.View.velveNor.Properties;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Implements IMessageFilter only so it can be added with Application.AddMessageFilter while a
    /// zoom or marker rectangle is being dragged; SetDrawingRectX adds it and StopDrawingRect or
    /// Dispose removes it.
    /// </summary>
    internal class TimeLine : Control, IMessageFilter
    {
        /// <summary>
        /// Returns a message number that is the same for every caller passing the same string, so
        /// time lines in separate windows or processes agree on the cancel message; it is called
        /// only through RegisterMessage.
        /// </summary>
        [DllImport("user32", EntryPoint = "RegisterWindowMessage")]
        public static extern int RegisterWindowMessage(string message);
        /// <summary>
        /// Used by BroadcastMessage with HWND_BROADCAST so the cancel message is posted to every
        /// top-level window, including each time line's hidden MessageDispatcher window.
        /// </summary>
        [DllImport("user32", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Set in OnMouseDown from what was hit, or in OnMouseMove when a left drag over empty line
        /// area passes 5 pixels (DrawZoom or DrawMarkerZone); OnMouseUp and OnMouseLeave put it
        /// back to Nothing. CancelDrawRect marks a drag that was aborted, so the following move or
        /// release only restores the cursor clip instead of zooming.
        /// </summary>
        enum MouseMode { Nothing, Panning, DrawZoom, MoveRangeMarker, ClickCollapseButton, SelectLine, CancelDrawRect, MoveCurrentTimeMarker, DrawMarkerZone, MoveMarkerZone, ClickMarkerSettings }
        /// <summary>
        /// Mapped to a PushButtonState in DrawCollapseButton; UpdateCollapseButtonState invalidates
        /// the scale header cell only when the state really changes.
        /// </summary>
        enum CollapseButtonState { Normal, Hot, Clicked }

        /// <summary>
        /// Read once at type initialisation, before any drag has clipped the cursor; each end or
        /// cancellation of a drag assigns it back to Cursor.Clip to undo the confinement to the
        /// lines area.
        /// </summary>
        private static readonly Rectangle UnclippedCursorRectangle = Cursor.Clip;

        /// <summary>
        /// Row height in pixels shared by all instances: row k of the lines area starts at k *
        /// lineHeight, and UpdateHeight sizes the control to data.Length * lineHeight plus the
        /// scale strip.
        /// </summary>
        private static int lineHeight;

        private static LinearGradientBrush BrushZoomRect;
        private static LinearGradientBrush BrushMarkerRect;
        private static Pen PenNoMarker;
        private static Pen PenTick;
        private static Pen PenMarkerRange;
        private static Pen PenMarkerCurr;
        private static Pen PenMarkerCurrGray;
        public static Pen PenLine;
        public static Pen PenPerm;
        public static Pen PenPermGray;
        public static Pen PenTemp;
        public static Pen PenTempGray;
        public static Pen PenLocked;
        public static Pen PenLockedGray;
        public static Pen PenButton;
        public static Pen PenButtonBold;
        public static Pen PenRect;
        public static Brush BrushPerm;
        public static Brush BrushTemp;
        public static Brush BrushPermGray;
        public static Brush BrushTempGray;
        public static Brush BrushName;
        public static Brush BrushLocked;
        public static Brush BrushLockedGray;
        public static Brush BrushText;
        public static Brush BrushTextGray;
        public static Brush BrushDateTimePopup;

        /// <summary>
        /// Pixels per tick, equal to wScale / spanTicks after UpdateRatio. For example 1000 pixels
        /// over two days (1,728,000,000,000 ticks) gives about 5.8e-10, so one pixel covers about
        /// 172.8 seconds.
        /// </summary>
        private double ratio;
        /// <summary>
        /// Ticks of the time drawn at the control's right edge; End returns it and Begin subtracts
        /// spanTicks from it.
        /// </summary>
        private long maxTicks;
        /// <summary>
        /// Visible duration in ticks; every change must be followed by UpdateRatio or an explicit
        /// rescale of ratio, or pixel conversions keep using the old width-per-span.
        /// </summary>
        private long spanTicks;
        /// <summary>
        /// Vertical offset added to each row's y position in CalcLines, UpdateLines and the
        /// checkbox position in DrawSelectionRowHeader.
        /// </summary>
        private const int top = 3;
        private const int margin = 2;

        /// <summary>
        /// Parallel to order: data[i] is drawn in row order[i]. SetData refuses arrays of different
        /// length, and the drawing and hit-test loops rely on that.
        /// </summary>
        private LineData[] data;
        private int[] order;
        /// <summary>
        /// Header cell per data index, built by CalcHeaderVisuals from order; hit-tested by
        /// TranformToHeaderRectIndex and used to invalidate a single row.
        /// </summary>
        private Rectangle[] rDataHeaders;
        /// <summary>
        /// Data index of the header row under the mouse, or -1 when the mouse is over no row, the
        /// header is collapsed, or the control has been left.
        /// </summary>
        private int currentHeaderLineIndex = -1;
        /// <summary>
        /// Stays true until the first non-empty SetData, which fits the view to the data with
        /// AutoScale; later data keeps the user's current zoom and pan.
        /// </summary>
        private bool firstData = true;
        /// <summary>
        /// Makes only the first call to SetData that does not auto-scale invalidate the header
        /// column together with the lines.
        /// </summary>
        private bool firstInvalidated = true;
        /// <summary>
        /// True when there are zero or one lines; copied into every line in CalcLines as its
        /// DisableSelection flag.
        /// </summary>
        private bool bDisableSelection = true;
        /// <summary>
        /// Set by UpdateDataSelection so the next non-live SetTimeData repaints once even when no
        /// line's time moved by a whole pixel.
        /// </summary>
        private bool selectionChangedRegisteredForTimeSet;
        /// <summary>
        /// Lower and upper bounds on the visible span for CenterZoom; ZoomTicks applies only the 50
        /// ms minimum.
        /// </summary>
        private static long minSpan = TimeSpan.FromMilliseconds(50).Ticks;
        private static long maxSpan = TimeSpan.FromDays(36500).Ticks;
        /// <summary>
        /// Target distance in pixels between ticks. CalcTicks turns it into a duration per tick:
        /// with wScale 1000 and a two-day span, 125 / 1000 * 2 days = 6 hours is passed to
        /// TimeFormat and DateFormat.
        /// </summary>
        private const int tickSpanGoal = 125;

        private Cursor cursHandOpen;
        private Cursor cursHandClose;

        private TimeFormat timeFormat;
        private DateFormat dateFormat;
        private TickCollection ticks;

        private int prevWidth;
        private int prevHeight;

        /// <summary>
        /// hTick is the tick mark length (a fifth of the font height), hScale the height of the
        /// scale strip holding the date and time tick rows, and wScale the width of the time area,
        /// which is the control width minus the header column.
        /// </summary>
        private int hTick;
        private int hScale;
        private int wScale;

        /// <summary>
        /// Set together in OnResize: rLines is the time area above the scale, rScales the time area
        /// below it, and rHeaderLines and rHeaderScales the header column beside each of them.
        /// </summary>
        private Rectangle rScales;
        private Rectangle rLines;
        private Rectangle rHeaderScales;
        private Rectangle rHeaderLines;

        /// <summary>
        /// Hit areas of the move and settings icons drawn inside a marked range. OnResize empties
        /// them, and OnPaint sets each one only when its icon fits.
        /// </summary>
        private Rectangle rMoveRect;
        private Rectangle rSettingsRect;

        /// <summary>
        /// Previous view ranges pushed by ZoomTicks and popped by UndoZoom; IsZoomed reports
        /// whether it holds any entries, and AutoScale does not clear it.
        /// </summary>
        private System.Collections.Generic.List<LineRange> zoomStack;

        private MarkerCollection markers;
        private bool markerChangeOnDrag;
        private bool isLiveMode;
        private MouseMode mouseMode;
        private CollapseButtonState collapseButtonState;
        private bool bIsVisible;

        private string txtDateTimePopup;
        private const int DateTimePopupMargin = 2;
        /// <summary>
        /// prevLocation is the anchor of the current drag: the button-down point, or the last point
        /// already applied while panning or moving a marker. prevMoveLocation is the last mouse
        /// position and decides where the hover popup appears and which area OnMouseLeave resets.
        /// </summary>
        private Point prevLocation;
        private Point prevMoveLocation;
        private bool bDrawDateTimePopup;
        private bool bDrawRectangle;
        /// <summary>
        /// Left edge and width in pixels of the rubber-band rectangle between prevLocation.X and
        /// the mouse, as computed in SetDrawingRectX.
        /// </summary>
        private int xRect;
        private int wRect;
        /// <summary>
        /// Width of the marked range in pixels, captured by HasMarkedRange when a drag of the move
        /// icon starts and passed to every PanMarkedRange call during that drag.
        /// </summary>
        private int xMarkerWidth;
        /// <summary>
        /// Marker under the mouse at button down, or the edge of the marked range that follows the
        /// mouse while a marker zone is drawn; OnPaint uses it to pick the opposite edge for the
        /// popup.
        /// </summary>
        private TimeMarker activeMarker;
        /// <summary>
        /// Format used for every popup time; CalcTicks rebuilds it from the date and time formats
        /// chosen for the current span.
        /// </summary>
        private string format = "dd/MM/yyyy HH:mm:ss";

        /// <summary>
        /// Set while the mouse hovers the settings icon; the first later move that is not over the
        /// icon, or leaving the control past its left or top edge, clears it and raises
        /// OverMarkerContextMoved(false, ...) once.
        /// </summary>
        private bool bResetOverMarkerContextChangedEvent;

        public event EventHandler MarkerChanged;
        public event CurrentMarkerMovedHandler CurrentMarkerMoved;
        public event CollapseButtonClickedHandler CollapseButtonClicked;
        public event SelectionChangedHandler SelectionChanged;
        public event OverMarkerContextMovedHandler OverMarkerContextMoved;
        public event OnMarkedRegionVisibilityChangedHandler OnMarkedRegionVisibilityChanged;
        public event EventHandler OnPanMarkedRange;
        public event EventHandler OnHeightChanged;

        /// <summary>
        /// Creates the pens, brushes and fonts once for all instances; instances share them and
        /// none of them is disposed in this class.
        /// </summary>
        static TimeLine()
        {
            lineHeight = 20;
            nameFont = new Font("Arial", 8f);
            BrushName = new SolidBrush(Color.FromArgb(100, Color.Silver));
            PenNoMarker = new Pen(Color.Blue);
            PenNoMarker.DashStyle = DashStyle.Dot;
            PenMarkerRange = new Pen(Color.Blue);
            PenMarkerRange.DashStyle = DashStyle.Solid;
            PenMarkerCurr = new Pen(Color.DodgerBlue, 2f);
            PenMarkerCurr.DashStyle = DashStyle.Dot;
            PenMarkerCurrGray = new Pen(Color.FromArgb(123, 123, 123), 2f);
            PenMarkerCurrGray.DashStyle = DashStyle.Dot;
            BrushPerm = new SolidBrush(Color.FromArgb(100, 165, 240, 0));
            BrushPermGray = new SolidBrush(Color.FromArgb(100, Color.DarkSeaGreen));
            BrushTemp = new SolidBrush(Color.FromArgb(150, Color.FromArgb(255, 215, 0)));
            BrushTempGray = new SolidBrush(Color.FromArgb(60, Color.FromArgb(255, 215, 0)));
            BrushLocked = new SolidBrush(Color.FromArgb(100, 165, 0, 240));
            BrushLockedGray = new SolidBrush(Color.FromArgb(100, Color.DarkSlateBlue));
            PenLine = new Pen(Color.Gray, 2f);
            PenPerm = new Pen(Color.FromArgb(105, 160, 50), 2f);
            PenPermGray = new Pen(Color.FromArgb(155, 180, 155), 2f);
            PenTemp = new Pen(Color.FromArgb(240, 160, 50), 2f);
            PenTempGray = new Pen(Color.FromArgb(215, 190, 95), 2f);
            PenButton = new Pen(Color.Black, 1f);
            PenButtonBold = new Pen(Color.Black, 3f);
            PenLocked = new Pen(Color.FromArgb(105, 50, 160), 2f);
            PenLockedGray = new Pen(Color.FromArgb(155, 155, 180), 2f);
            PenTick = new Pen(Color.FromArgb(185, 185, 185));
            // Built over a 1 x 1 rectangle on purpose: OnPaintBackground sets a translate, scale
            // and rotate transform so the same brush stretches over each area it fills.
            brushBack = new LinearGradientBrush(new Rectangle(0, 0, 1, 1), Color.Silver, Color.WhiteSmoke, 0f);
            BrushText = Brushes.Black;
            BrushTextGray = Brushes.DarkGray;
            BrushDateTimePopup = new SolidBrush(Color.FromArgb(200, 0, 0, 0));
            PenRect = new Pen(Color.Black, 1f);
            PenRect.DashStyle = DashStyle.Dash;
            // Unit-square gradients as well; DrawRectangleRegion scales them to the rectangle
            // being filled.
            BrushZoomRect = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), Color.FromArgb(200, 180, 180, 180), Color.FromArgb(200, 217, 217, 217));
            BrushMarkerRect = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), Color.FromArgb(100, 81, 104, 252), Color.FromArgb(100, 129, 145, 252));
        }

        /// <summary>
        /// Assigns ticks to the referenced field only when it lies between 0 and
        /// DateTime.MaxValue.Ticks; otherwise it logs the value with the caller's name and the
        /// field keeps its previous value. Because span and max are set by separate calls, one of
        /// them can be rejected while the other is stored.
        /// </summary>
        private void SetTicks(ref long ticksVar, long ticks, string traceMethod)
        {
            if (ticks > DateTime.MaxValue.Ticks)
            {
                qualeliaLogger.LogFormat(Level.Exception, "Could not set ticks {0} because it exceeds the maxvalue. Calling method = {1}", ticks, traceMethod);
            }
            else if (ticks < 0)
            {
                qualeliaLogger.LogFormat(Level.Exception, "Could not set ticks {0} because negative values are not allowed. Calling method = {1}", ticks, traceMethod);
            }
            else
            {
                ticksVar = ticks;
            }
        }

        /// <summary>
        /// Starts with a window ending 8 hours after the current time and spanning two days, empty
        /// data, and a hidden message window for the cancel broadcast.
        /// </summary>
        public TimeLine()
        {
            // The control paints everything itself, double-buffered, and ResizeRedraw repaints the
            // whole surface on every size change.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);

            base.Font = new Font("Arial", 7f);
            SetTicks(ref maxTicks, DateTime.Now.Ticks + TimeSpan.FromHours(8).Ticks, "TimeLine constructor");
            SetTicks(ref spanTicks, TimeSpan.FromDays(2).Ticks, "TimeLine constructor");
            markerChangeOnDrag = false;

            // The markers get the two conversion methods so they can translate between pixels and
            // times with whatever view is current at the moment they call them.
            markers = new MarkerCollection(TransFormToPixel, TransformToScale);
            markers.OnMarkedRegionVisibilityChanged += markers_OnMarkedRegionVisibilityChanged;
            markers.OnPanMarkedRange += markers_OnPanMarkedRange;

            ticks = new TickCollection();

            // Empty arrays establish the initial height from the scale strip alone; firstData
            // stays true because there is nothing to auto-scale yet.
            SetData(new LineData[0], new int[0]);

            zoomStack = new System.Collections.Generic.List<LineRange>(4);
            

            cursHandClose = Cursors.Hand;
            cursHandOpen = Cursors.Hand;

            _msgDispatcher = new MessageDispatcher(this);
            // Creating a handle gives the NativeWindow a real window, which is what lets a
            // broadcast PostMessage reach its WndProc.
            _msgDispatcher.CreateHandle(new CreateParams { Caption = string.Empty });
        }

        #region Time properties

        /// <summary>
        /// maxTicks - spanTicks; if that is negative, SetTicks logs it and leaves 0, so Begin reads
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime Begin
        {
            get
            {
                long ticks = 0;
                SetTicks(ref ticks, maxTicks - spanTicks, "Begin getter");
                return new DateTime(ticks); 
            }
        }

        public DateTime End { get { return new DateTime(maxTicks); } }

        public LineRange Range { get { return new LineRange(Begin, End); } }

        /// <summary>
        /// The setter repaints the lines and scale only when markers.SetSelectedTime reports that
        /// the selected time changed.
        /// </summary>
        public DateTime SelectedMarkerTime
        {
            get
            {
                return markers.GetSelectedTime();
            }
            set
            {
                if (markers.SetSelectedTime(value))
                    Invalidate(WithoutHeaderFullRectangle);
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when the collection has no marker of the requested type.
        /// </summary>
        public DateTime GetMarkerTime(MarkerCollection.MarkerType type)
        {
            TimeMarker m = markers[type];
            if (m == null)
                return DateTime.MinValue;
            return m.Value;
        }

        public bool GetMarkedRange(out DateTime begin, out DateTime end)
        {
            return markers.HasMarkedRange(out begin, out end);
        }

        /// <summary>
        /// When true, UpdateMarker raises MarkerChanged on every drag step of the current-time
        /// marker; when false, only on button up.
        /// </summary>
        public bool ContinuousMarkerChange
        {
            set { markerChangeOnDrag = value; }
        }

        /// <summary>
        /// Keeps its own flag beside Visible because Control.Visible also reads false while a
        /// parent is hidden; the getter returns the last value assigned here.
        /// </summary>
        public bool IsVisible
        {
            get { return bIsVisible; }
            set
            {
                bIsVisible = value;
                this.Visible = value;
            }
        }

        /// <summary>
        /// Header column plus time area above the scale, used when header checkboxes or counts must
        /// be repainted with the lines.
        /// </summary>
        private Rectangle FullLineRectangle
        {
            get { return new Rectangle(rHeaderLines.X, rHeaderLines.Y, rHeaderLines.Width + rLines.Width, rHeaderLines.Height); }
        }

        /// <summary>
        /// Time area including the scale strip, without the header column; the default region for
        /// repaints after view or marker changes.
        /// </summary>
        private Rectangle WithoutHeaderFullRectangle
        {
            get { return new Rectangle(rLines.X, rLines.Y, rLines.Width, rLines.Height + rScales.Height); }
        }

        /// <summary>
        /// The XOR makes the setter do nothing unless the value really changes. Leaving live mode
        /// hides the region markers; in either direction each selected line gets IsMoving equal to
        /// the new mode and is clipped at the selected marker's pixel.
        /// </summary>
        public bool IsLiveMode
        {
            get { return isLiveMode; }
            set
            {
                if (isLiveMode ^ value)
                {
                    isLiveMode = value;
                    if (!isLiveMode)
                        markers.SetRegionMarkersVisibility(false);

                    if (data != null)
                    {
                        int selValueLoc = markers.GetSelectedValueLocation();
                        for (int i = 0; i < data.Length; i++)
                        {
                            if (data[i].IsSelected)
                            {
                                data[i].IsMoving = isLiveMode;
                                data[i].ClipToCurrentMarker(selValueLoc);
                            }
                        }
                    }

                    Invalidate(WithoutHeaderFullRectangle);
                }
            }
        }

        /// <summary>
        /// Read in CalcTicks when marker ranges are recalculated, and in the panning button-up,
        /// where it keeps the current marker's time from being recomputed.
        /// </summary>
        public bool AnchorMarkers { private get; set; }
        public bool Collapsed { get; set; }

        #endregion
        #region Data

        /// <summary>
        /// Null or length-mismatched arrays are ignored and the previous data stays. The height is
        /// updated before layout so OnResize can rebuild the rectangles for the new row count.
        /// </summary>
        public void SetData(LineData[] data, int[] order)
        {
            if (data == null || order == null || data.Length != order.Length)
                return;

            this.data = data;
            this.order = order;
            UpdateHeight();

            UpdateLineVerticales();
            bDisableSelection = data.Length <= 1;

            // The first non-empty data is fitted with AutoScale(false). Later calls recompute line
            // visuals including current-time locations; after the first invalidation, repaint
            // waits while a mouse action is in progress and includes the header only when
            // collapsed, where the group counts may have changed.
            if (data.Length != 0 && firstData)
            {
                AutoScale(false);
                firstData = false;
            }
            else
            {
                CalcLines(true);
                if (firstInvalidated)
                {
                    firstInvalidated = false;
                    Invalidate(FullLineRectangle);
                }
                else if (mouseMode == MouseMode.Nothing)
                {
                    if (!Collapsed)
                        Invalidate(WithoutHeaderFullRectangle);
                    else
                        Invalidate(FullLineRectangle);
                }
            }
        }

        /// <summary>
        /// Ignored while collapsed. Otherwise it moves every line to its new row, updates the
        /// current-time verticals and header cells, and repaints header and lines; the new array is
        /// not checked against data's length.
        /// </summary>
        public int[] LineOrder
        {
            set
            {
                if (Collapsed)
                    return;
                order = value;
                UpdateLines();
                UpdateLineVerticales();
                CalcHeaderVisuals();
                Invalidate(FullLineRectangle);
            }
        }

        /// <summary>
        /// Expects one entry per line, in data order, and ignores everything while collapsed. In
        /// non-live mode a line is updated only when its new time maps to another pixel: at 172.8
        /// seconds per pixel, a 60-second advance on the same pixel changes nothing and causes no
        /// repaint.
        /// </summary>
        public void SetTimeData(UpdateTimeData[] times)
        {
            if (Collapsed || times == null || data == null || times.Length != data.Length)
                return;

            if (!IsLiveMode)
            {
                bool dataChanged = false;
                for (int i = 0; i < times.Length; i++)
                {
                    if (i < times.Length)
                    {
                        DateTime t = times[i].LineTime;
                        data[i].IsMoving = times[i].IsMoving;
                        int currPix = TransFormToPixel(data[i].CurrentTime);
                        int newPix = TransFormToPixel(t);
                        if (currPix != newPix)
                        {
                            dataChanged = true;
                            data[i].CurrentTime = t;
                            data[i].RecalcCurrentLocation(TransFormToPixel, markers.GetSelectedValueLocation);
                        }
                    }
                }

                if (dataChanged || selectionChangedRegisteredForTimeSet)
                {
                    selectionChangedRegisteredForTimeSet = false;
                    Invalidate(WithoutHeaderFullRectangle);
                }
            }
            else
            {
                // In live mode every line jumps to the current time. The old position is the
                // shared pixel when all lines had the same time; otherwise the left edge of the
                // lines area, so the repainted band covers every old position.
                DateTime now = DateTime.Now;

                var possibleOldTimes = data.Select(dat => dat.CurrentTime).Distinct();
                int oldMarkerPosition = possibleOldTimes.Count() == 1 ? TransFormToPixel(possibleOldTimes.First()) : rLines.Left;
                int newMarkerPosition = TransFormToPixel(now);

                for (int i = 0; i < data.Length; i++)
                {
                    data[i].CurrentTime = now;
                    data[i].SetCurrentLocation(newMarkerPosition);
                }

                if (markers.SetSelectedTime(now))
                {
                    // Orders the two positions so the invalidated width is positive; old 300 and
                    // new 305 give a rectangle from x 295 that is 15 pixels wide, 5 pixels of
                    // slack on each side.
                    int old_x, new_x;
                    if (oldMarkerPosition < newMarkerPosition)
                    {
                        old_x = oldMarkerPosition;
                        new_x = newMarkerPosition;
                    }
                    else
                    {
                        old_x = newMarkerPosition;
                        new_x = oldMarkerPosition;
                    }

                    // Skipped during a mouse action so a live tick does not repaint in the middle
                    // of a drag.
                    if (mouseMode == MouseMode.Nothing)
                        Invalidate(new Rectangle(old_x - 5, rLines.Top + 1, new_x - old_x + 10, rLines.Height + 4));
                }
            }
        }

        /// <summary>
        /// Flags the selection change for the next SetTimeData and repaints headers and lines now.
        /// </summary>
        public void UpdateDataSelection()
        {
            if (data != null)
            {
                selectionChangedRegisteredForTimeSet = true;
                Invalidate(FullLineRectangle);
            }
        }

        #endregion
        #region Scale

        /// <summary>
        /// Shifts the view without changing the span when the current marker comes within one
        /// marker width of either end of the time area. With wScale 1000, the new right edge
        /// becomes the time 200 pixels to the right of the marker, leaving the marker 200 pixels
        /// from the right edge; on the left side the time 200 pixels before the marker becomes
        /// Begin.
        /// </summary>
        public void ScaleAroundMarker()
        {
            TimeMarker m = markers[MarkerCollection.MarkerType.Current];
            if (m == null)
                return;

            bool hasScaled = false;

            int currMarkerPix = TransFormToPixel(m.Value);
            Rectangle r = m.Bounds;
            if (currMarkerPix > wScale - r.Width)
            {
                SetTicks(ref maxTicks, TransformToScale(currMarkerPix + wScale / 5).Ticks, "ScaleAroundMarker");
                hasScaled = true;
            }
            else if (currMarkerPix < r.Width)
            {
                SetTicks(ref maxTicks, TransformToScale(currMarkerPix - wScale / 5).Ticks + spanTicks, "ScaleAroundMarker");
                hasScaled = true;
            }
            if (hasScaled)
            {
                CalcTicks();
                CalcLines(false);
                Invalidate(WithoutHeaderFullRectangle);
            }
        }

        #endregion
        #region Drawing

        /// <summary>
        /// Lays out each line in row order[i] at order[i] * lineHeight + top, 6 pixels shorter than
        /// the row, starting at the header width. With recalcLocation it also recomputes each
        /// line's current-time pixel from the selected marker.
        /// </summary>
        private void CalcLines(bool recalcLocation = false)
        {
            int h = lineHeight - 6;
            for (int i = 0; i < data.Length; i++)
            {
                data[i].DisableSelection = bDisableSelection;
                data[i].CalcVisuals(this, order[i] * lineHeight + top, h, Width - wScale);
                if (recalcLocation)
                    data[i].RecalcCurrentLocation(TransFormToPixel, markers.GetSelectedValueLocation);
            }
        }

        /// <summary>
        /// Moves lines to their new rows without recomputing horizontal visuals; LineOrder relies
        /// on this after a reorder.
        /// </summary>
        private void UpdateLines()
        {
            int h = lineHeight - 6;
            for (int i = 0; i < data.Length; i++)
                data[i].SetTop(order[i] * lineHeight + top, h);
        }

        private void UpdateLineVerticales()
        {
            if (data != null && order != null && data.Length == order.Length)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i].SetCurrentLocationVerticales(lineHeight, order[i]);
                }
            }
        }

        /// <summary>
        /// Hit-tests only the y coordinate, at x 0, against the header cells. Rectangle.Contains
        /// excludes the bottom edge, so with 20-pixel rows y 20 belongs to the second row; no hit,
        /// or hits in more than one cell (two lines sharing a row), returns -1.
        /// </summary>
        private int TranformToHeaderRectIndex(int pY)
        {
            if (rDataHeaders == null)
                return -1;

            var indies = rDataHeaders.Select((rHL, iHL) => new { rHL = rHL, iHL = iHL }).Where(rDat => rDat.rHL.Contains(0, pY)).Select(rDat => rDat.iHL).ToList();

            if (indies.Count != 1)
                return -1;
            return indies[0];
        }

        /// <summary>
        /// Pairs each time's pixel with its label in the given format; the result is what
        /// DrawScaleTicks and DrawLineTicks draw.
        /// </summary>
        public LineTick[] TransFormToTicks(DateTime[] dts, string format)
        {
            LineTick[] lts = new LineTick[dts.Length];
            for (int i = 0; i < dts.Length; i++)
                lts[i] = new LineTick(TransFormToPixel(dts[i]), dts[i].ToString(format));
            return lts;
        }

        /// <summary>
        /// Sets the view from stored values without invalidating, for LoadFromXml. Each value
        /// passes through SetTicks, so a rejected value keeps the old one.
        /// </summary>
        public void LoadTicks(long max, long span)
        {
            SetTicks(ref maxTicks, max, "LoadTicks-Maxticks");
            SetTicks(ref spanTicks, span, "LoadTicks-Spanticks");
            UpdateRatio();
            CalcTicks();
            CalcLines(false);
        }

        /// <summary>
        /// Returns early while wScale is 0, before the first resize, so the 125 / wScale factor is
        /// never computed. The popup format is the date part, a space only when the time part is
        /// non-empty, then the time part.
        /// </summary>
        public void CalcTicks()
        {
            if (wScale == 0)
                return;
            double factor = ((double)tickSpanGoal) / wScale;
            long temp = spanTicks;
            SetTicks(ref temp, (long)(factor * spanTicks), "CalcTicks");
            TimeSpan span = new TimeSpan(temp);
            timeFormat = new TimeFormat(span);
            dateFormat = new DateFormat(span);
            string timeFormatString = timeFormat.Format;
            format = string.Format("{0}{1}", dateFormat.PopupFormat, string.Format("{0}{1}", string.IsNullOrEmpty(timeFormatString) ? string.Empty : " ", timeFormatString));
            DateTime[] timeTicks = timeFormat.CalcTicks(new DateTime(maxTicks), new TimeSpan(spanTicks));
            DateTime[] dateTicks = dateFormat.CalcTicks(new DateTime(maxTicks), new TimeSpan(spanTicks));
            ticks.TimeTicks = TransFormToTicks(timeTicks, timeFormat.Format);
            ticks.DateTicks = TransFormToTicks(dateTicks, dateFormat.Format);
            // Marker ranges are recalculated last so they use the tick state just computed;
            // AnchorMarkers is passed through.
            markers.RecalcMarkerRange(rLines, AnchorMarkers);
        }

        public void HideRegionMarkers()
        {
            markers.SetRegionMarkersVisibility(false);
        }

        /// <summary>
        /// Handlers run first; afterwards every selected line is clipped at the marker's pixel the
        /// first time and only moved on later calls. Those line updates sit inside the subscriber
        /// check, so they happen only when MarkerChanged has a handler.
        /// </summary>
        private void RaiseMarkerChanged(bool bMouseUp)
        {
            if (MarkerChanged != null)
            {
                MarkerChanged(this, EventArgs.Empty);

                if (data != null)
                {
                    int selValueLoc = markers.GetSelectedValueLocation();
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (data[i].IsSelected)
                        {
                            if (!data[i].ClippedToCurrentMarker)
                                data[i].ClipToCurrentMarker(selValueLoc);
                            else
                                data[i].SetCurrentLocation(selValueLoc);
                        }
                    }
                }
            }
        }

        public void InvalidateAfterMarkerChange()
        {
            Invalidate(rLines);
        }

        public bool HasMarkedRange
        {
            get { return markers.HasMarkedRange(); }
        }

        /// <summary>
        /// Places the marked range over the middle third of the time area; with rLines at x 20 and
        /// 900 pixels wide it spans x 320 to 620.
        /// </summary>
        public void ShowRegionMarkers()
        {
            ShowRegionMarkers(rLines.Left + rLines.Width / 3, rLines.Width / 3);
        }

        private void ShowRegionMarkers(int regionX, int regionWidth)
        {
            xRect = regionX;
            wRect = regionWidth;
            markers.UpdateMarkedRange(regionX, regionX + regionWidth);
            // Makes the end edge the active marker, the same edge a left-to-right drag would leave
            // active.
            activeMarker = markers[MarkerCollection.MarkerType.End];
        }

        /// <summary>
        /// Relays the collection's visibility change to this control's own event.
        /// </summary>
        private void markers_OnMarkedRegionVisibilityChanged(bool isVisible)
        {
            if (OnMarkedRegionVisibilityChanged != null)
                OnMarkedRegionVisibilityChanged(isVisible);
        }

        /// <summary>
        /// Relays the collection's pan notification with this control as sender.
        /// </summary>
        private void markers_OnPanMarkedRange(object sender, EventArgs e)
        {
            if (OnPanMarkedRange != null)
                OnPanMarkedRange(this, e);
        }

        /// <summary>
        /// Must run after wScale or spanTicks change unless ratio is rescaled directly, as
        /// CenterZoom and ZoomTicks do.
        /// </summary>
        private void UpdateRatio()
        {
            ratio = wScale / (double)spanTicks;
        }

        /// <summary>
        /// Counts pixels back from the right edge: x = Width - ceil(ratio * (maxTicks - t)). With
        /// Width 1100 and 1000 pixels for two days, a time one day before maxTicks lands at 600.
        /// Times after maxTicks give x beyond Width; results outside the int range are clamped
        /// before the cast.
        /// </summary>
        public int TransFormToPixel(DateTime dt)
        {
            double tmp1 = Math.Ceiling(ratio * (maxTicks - dt.Ticks));
            if ((Width - tmp1) > int.MaxValue)
                return int.MaxValue;
            if ((Width - tmp1) < int.MinValue)
                return int.MinValue;

            return Width - (int)tmp1;
        }

        /// <summary>
        /// Inverse of TransFormToPixel with half a pixel added. At 172.8 seconds per pixel, x 600
        /// with Width 1100 gives 500.5 pixels, one day and 86.4 seconds before maxTicks; results
        /// are clamped to the DateTime range.
        /// </summary>
        public DateTime TransformToScale(int pix)
        {
            long ticksVal = maxTicks - (long)((0.5 + Width - pix) / ratio);
            if (ticksVal < DateTime.MinValue.Ticks)
                return DateTime.MinValue;
            if (ticksVal> DateTime.MaxValue.Ticks)
                return DateTime.MaxValue;
            return new DateTime(ticksVal);
        }

        /// <summary>
        /// Fits the union of all lines' total ranges and adds 10 percent, half on each side: data
        /// from 10:00 to 20:00 gives a span of 11 hours ending at 20:30, so Begin is 09:30. A
        /// zero-length union leaves the view unchanged.
        /// </summary>
        private void AutoScale(bool invalidate)
        {
            if (data.Length != 0)
            {
                LineRange[] ranges = new LineRange[data.Length];
                for (int i = 0; i < data.Length; i++)
                    ranges[i] = data[i].TotalRange;
                LineRange range = LineRange.Union(ranges);
                if (range.Span.Ticks > 0)
                {
                    long amp = range.Span.Ticks / 10;
                    SetTicks(ref spanTicks, range.Span.Ticks + amp, "AutoScale - set span");
                    SetTicks(ref maxTicks, range.End.Ticks + amp / 2, "AutoScale - set max");
                    UpdateRatio();
                    CalcTicks();
                    CalcLines(false);
                    if (invalidate)
                        Invalidate(WithoutHeaderFullRectangle);
                }
            }
        }

        /// <summary>
        /// fctZoomCenter is the position of the fixed point from the left (0 to 1) and fctZoom
        /// scales the span (0.5 zooms in, 2 zooms out); other values are ignored. With span 8 h
        /// ending 16:00, center 0.25 and zoom 0.5: the point is 10:00, the new span 4 h, the new
        /// end 13:00, so 10:00 stays a quarter of the way in.
        /// </summary>
        public void CenterZoom(double fctZoomCenter, double fctZoom)
        {
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < .5 || fctZoom > 2)
                return;
            fctZoomCenter = 1 - fctZoomCenter;

            long center = maxTicks - (long)(fctZoomCenter * spanTicks);

            long newSpan = (long)(fctZoom * spanTicks);

            if (newSpan > maxSpan)
                newSpan = maxSpan;
            else if (newSpan < minSpan)
                newSpan = minSpan;

            long newMax = center + (long)(fctZoomCenter * newSpan);
            // Keeps the whole window inside the DateTime range by moving its end, keeping the
            // clamped span.
            if (newMax > DateTime.MaxValue.Ticks)
                newMax = DateTime.MaxValue.Ticks;
            else if (newMax - newSpan < DateTime.MinValue.Ticks)
                newMax = DateTime.MinValue.Ticks + newSpan;
            // Returns without recomputing anything when clamping left the view unchanged.
            if (newSpan == spanTicks && newMax == maxTicks)
                return;
            // Equivalent to wScale / newSpan when ratio was current; it uses the old span, so it
            // must come before spanTicks is replaced.
            ratio = ratio * spanTicks / newSpan;
            SetTicks(ref spanTicks, newSpan, "CenterZoom - set span");
            SetTicks(ref maxTicks, newMax, "CenterZoom - set max");
            CalcTicks();
            CalcLines(false);
            Invalidate(WithoutHeaderFullRectangle);
        }

        /// <summary>
        /// Converts the dragged pixel interval to times and zooms to it; the order of the two
        /// pixels does not matter.
        /// </summary>
        public void Zoom(int pixFrom, int pixTo)
        {
            long from = TransformToScale(pixFrom).Ticks;
            long to = TransformToScale(pixTo).Ticks;
            ZoomTicks(from, to);
        }
        /// <summary>
        /// Pushes the current view for UndoZoom, then centers the new window on the requested
        /// interval. From 12:00 to 14:00 gives a 2 h span ending 14:00; an interval shorter than 50
        /// ms is widened to 50 ms around its midpoint.
        /// </summary>
        private void ZoomTicks(long from, long to)
        {
            long min = maxTicks;
            SetTicks(ref min, maxTicks - spanTicks, "ZoomTicks - set minTicks");
            zoomStack.Add(new LineRange(new DateTime(min), new DateTime(maxTicks)));

            long min1 = from < to ? from : to;
            long max1 = from < to ? to : from;

            // ratio * spanTicks is the pixel width of the time area, so dividing it by the new
            // span gives the new pixels-per-tick.
            double oldRatio = ratio * spanTicks;
            SetTicks(ref spanTicks, (max1 - min1), "ZoomTicks - set spanTicks");
            if (spanTicks < minSpan)
                SetTicks(ref spanTicks, minSpan, "ZoomTicks - set spanTicks to minSpane");
            SetTicks(ref maxTicks, (min1 + (max1 - min1) / 2) + spanTicks / 2, "ZoomTicks - set maxTicks");
            ratio = oldRatio / spanTicks;
            CalcTicks();
            CalcLines(false);
            Invalidate(WithoutHeaderFullRectangle);
        }

        public bool IsZoomed()
        {
            return zoomStack.Count > 0;
        }

        /// <summary>
        /// Restores the most recently pushed range; calls with an empty stack do nothing.
        /// </summary>
        public void UndoZoom()
        {
            if (IsZoomed())
            {
                LineRange range = zoomStack[zoomStack.Count - 1];
                zoomStack.RemoveAt(zoomStack.Count - 1);
                SetTicks(ref maxTicks, range.End.Ticks, "UndoZoom - set maxTicks");
                SetTicks(ref spanTicks, range.Span.Ticks, "UndoZoom - set spanTicks");
                UpdateRatio();
                CalcTicks();
                CalcLines(false);
                Invalidate(WithoutHeaderFullRectangle);
            }
        }

        public void ZoomOutAll()
        {
            AutoScale(true);
        }

        /// <summary>
        /// Moves the window by the time between the two pixels: dragging from x 500 to 600 makes
        /// newMax earlier by 100 pixels of time, so the content follows the mouse to the right.
        /// Clamped to the DateTime range; line visuals are not recomputed here, which the panning
        /// button-up does with CalcLines.
        /// </summary>
        public void Pan(int pixFrom, int pixTo, bool invalidate)
        {
            long from = TransformToScale(pixFrom).Ticks;
            long to = TransformToScale(pixTo).Ticks;
            long newMax = maxTicks + from - to;
            if (newMax > DateTime.MaxValue.Ticks)
                newMax = DateTime.MaxValue.Ticks;
            else if (newMax - spanTicks < DateTime.MinValue.Ticks)
                newMax = DateTime.MinValue.Ticks + spanTicks;
            if (newMax == maxTicks)
                return;
            SetTicks(ref maxTicks, newMax, "Pan");
            CalcTicks();
            if (invalidate)
                Invalidate(WithoutHeaderFullRectangle);
        }

        /// <summary>
        /// Zooms to the marked range if one exists, pushing the current view so UndoZoom can
        /// return.
        /// </summary>
        public void StretchMarkedRegion()
        {
            DateTime b, e;
            if (markers.HasMarkedRange(out b, out e))
                ZoomTicks(b.Ticks, e.Ticks);
        }
        #endregion
        #region OnControlBehaviour

        /// <summary>
        /// With a font 11 pixels high, hTick is 2 and hScale 2 * (2 + 11 + 3) = 32, so five lines
        /// make the control 5 * 20 + 32 = 132 pixels high. OnHeightChanged is raised only when the
        /// height actually changes.
        /// </summary>
        private void UpdateHeight()
        {
            hTick = Font.Height / 5;
            hScale = 2 * (hTick + Font.Height + 3);
            int oldHeight = Height;
            Height = data.Length * lineHeight + hScale;

            if(oldHeight != Height)
            {
                if (OnHeightChanged != null)
                    OnHeightChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Changing the font changes tick and label heights, so the setter recalculates the height
        /// and runs the resize layout directly.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                UpdateHeight();
                OnResize(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Makes the arrow keys reach OnKeyDown instead of moving focus to another control.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Nothing is laid out at zero width. The header column is as wide as the wider collapse or
        /// expand image; ratio, ticks and lines are recomputed only when the time area's width
        /// changed, and markers get a new target zone only when the lines area's height changed.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (Width == 0)
                return;
            int headerWidth = Math.Max(Resources.collapse.Width, Resources.expand.Width);
            wScale = Math.Max(0, Width - headerWidth);
            rScales = new Rectangle(headerWidth, Height - hScale, wScale, hScale);
            rLines = new Rectangle(headerWidth, 0, wScale, Height - hScale);
            rHeaderScales = new Rectangle(0, Height - hScale, headerWidth, hScale);
            rHeaderLines = new Rectangle(0, 0, headerWidth, Height - hScale);

            // Emptied so a stale icon position cannot be hit before the next paint sets it again.
            rMoveRect = new Rectangle();
            rSettingsRect = new Rectangle();

            CalcHeaderVisuals();

            if (wScale != prevWidth)
            {
                UpdateRatio();
                CalcTicks();
                CalcLines(false);
                prevWidth = wScale;
            }
            if (rLines.Height != prevHeight)
            {
                markers.UpdateTargetZone(rLines);
                prevHeight = rLines.Height;
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Builds one header cell per line at row order[i] across the full header width, without
        /// the top offset that the lines use.
        /// </summary>
        private void CalcHeaderVisuals()
        {
            if (data != null)
            {
                rDataHeaders = new Rectangle[data.Length];
                for (int i = 0; i < data.Length; i++)
                    rDataHeaders[i] = new Rectangle(0, order[i] * lineHeight, rHeaderLines.Width, lineHeight);
            }
            else
            {
                rDataHeaders = null;
            }
        }

        /// <summary>
        /// Each label is centered under its tick and pushed right so it does not start inside the
        /// header column. A label is drawn only when it ends left of the left edge of the last
        /// label drawn; if the last was at x 400, a 50-pixel label at x 360 ends at 410 and is
        /// skipped.
        /// </summary>
        private void DrawScaleTicks(Graphics gfx, LineTick[] lts, int yTick, bool textAboveTick)
        {
            int lastplaced = int.MaxValue;
            int yText = textAboveTick ? yTick - Font.Height - 1 : yTick + hTick + 1;
            foreach (LineTick lt in lts)
            {
                gfx.DrawLine(Pens.Black, lt.pixel, yTick, lt.pixel, yTick + hTick);
                var size = TextRenderer.MeasureText(lt.text, Font);
                int x = Math.Max(Width - wScale, lt.pixel - (size.Width / 2));
                if (x + size.Width < lastplaced)
                {
                    TextRenderer.DrawText(gfx, lt.text, Font, new Point(x, yText), Color.Black);
                    lastplaced = x;
                }
            }
        }

        /// <summary>
        /// Draws each tick as a light vertical grid line over the whole lines area.
        /// </summary>
        private void DrawLineTicks(Graphics gfx, LineTick[] lts)
        {
            foreach (LineTick lt in lts)
                gfx.DrawLine(PenTick, lt.pixel, 0, lt.pixel, rLines.Bottom - 1);
        }

        private static Font nameFont;

        /// <summary>
        /// The current-time marker gets a 10-pixel-high black triangle at its bottom, plus a
        /// vertical line only in live mode, because outside live mode each line draws its own
        /// segment in OnPaint. Other markers get a dotted or solid line with lineHeight / 4 caps at
        /// top and bottom.
        /// </summary>
        private void DrawMarker(Graphics gfx, TimeMarker m)
        {
            if (m == null || !m.IsVisible)
                return;
            if (rLines.Height > 0)
            {
                Pen p;
                if (m.IsCurrentTimeMarker)
                    p = PenMarkerCurr;
                else if (m.IsInsideRange)
                    p = PenMarkerRange;
                else
                    p = PenNoMarker;

                Rectangle r = m.Bounds;
                if (m.IsCurrentTimeMarker)
                {
                    int x = (r.Left + r.Right) / 2;

                    if (IsLiveMode)
                        gfx.DrawLine(p, x, r.Top, x, r.Bottom - 1);

                    SolidBrush sb = new SolidBrush(Color.Black);
                    gfx.FillPolygon(sb, new[] { new Point(r.Left, r.Bottom ), new Point(r.Right, r.Bottom), new Point(x, r.Bottom - 10) });
                }
                else
                {
                    SolidBrush sb = new SolidBrush(p.Color);
                    int hh = lineHeight / 4;
                    gfx.FillRectangle(sb, r.Left, r.Top, r.Width, hh);
                    gfx.FillRectangle(sb, r.Left, r.Bottom - hh, r.Width, hh);

                    int x = (r.Left + r.Right) / 2;
                    gfx.DrawLine(p, x, r.Top, x, r.Bottom - 1);
                }
            }
        }

        /// <summary>
        /// Each area is drawn only when the clip rectangle touches it, so small invalidations such
        /// as a single header row or the collapse button skip the rest.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            RectangleF clip = e.Graphics.ClipBounds;
            if (clip.IntersectsWith(rScales))
            {
                DrawScaleTicks(e.Graphics, ticks.TimeTicks, Height - hTick - 1, true);
                DrawScaleTicks(e.Graphics, ticks.DateTicks, Height - hScale, false);
                TimeMarker current = markers[MarkerCollection.MarkerType.Current];
                if (current != null)
                    DrawMarker(e.Graphics, current);
            }
            if (clip.IntersectsWith(rHeaderScales))
                DrawCollapseButton(e.Graphics, Collapsed ? Resources.expand : Resources.collapse);

            if (clip.IntersectsWith(rHeaderLines))
            {
                if (!Collapsed)
                {
                    int indexOfCurrentLine = -1;
                    // When only part of the header is invalid, drawing starts at the row hit by
                    // the clip's top edge and covers clip height / lineHeight rows by position,
                    // mapped back to data with Array.IndexOf. A clip at y 40 and 40 high draws the
                    // lines in rows 2 and 3; if the top hits no single row, every header is drawn.
                    if (rHeaderLines.Contains(e.ClipRectangle))
                    {
                        indexOfCurrentLine = TranformToHeaderRectIndex(e.ClipRectangle.Y);
                        if (indexOfCurrentLine >= 0)
                        {
                            int numLines = e.ClipRectangle.Height / lineHeight;
                            if (data != null && order != null && rDataHeaders != null && order.Length > indexOfCurrentLine && data.Length == rDataHeaders.Length)
                            {
                                int startRectIndex = order[indexOfCurrentLine];
                                for (int i = startRectIndex; i < numLines + startRectIndex; i++)
                                {
                                    int index = Array.IndexOf(order, i);
                                    if (index >= 0 && data.Length > index)
                                        DrawSelectionRowHeader(e.Graphics, data[index], rDataHeaders[index]);
                                }
                            }
                        }
                        else
                        {
                            DrawSelectionRowHeaders(e.Graphics);
                        }
                    }
                    else
                    {
                        DrawSelectionRowHeaders(e.Graphics);
                    }
                }
                else
                {
                    DrawCollapsedRowHeaders(e.Graphics);
                }
            }

            if (clip.IntersectsWith(rLines))
            {
                DrawLineTicks(e.Graphics, ticks.TimeTicks);
                DrawLineTicks(e.Graphics, ticks.DateTicks);
                // Measures the widest name so the translucent backdrop behind the names is exactly
                // that wide.
                float maxWidth = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    // The header width is passed only when the clip covers the whole header
                    // column, otherwise 0.
                    data[i].Paint(e.Graphics, clip.Contains(rHeaderLines) ? rHeaderLines.Width : 0);
                    data[i].RecalcCurrentLocation(TransFormToPixel, markers.GetSelectedValueLocation);
                    int currentLocation = data[i].CurrHorizontal;
                    // Outside live mode each line draws its own current-time segment, selected
                    // lines in the bright pen, but only strictly inside the time area.
                    if (!IsLiveMode && rLines.Left < currentLocation && currentLocation < Width)
                        e.Graphics.DrawLine(data[i].IsSelected ? PenMarkerCurr : PenMarkerCurrGray, currentLocation, data[i].CurrVerticleTop, currentLocation, data[i].CurrVerticleBottom);

                    maxWidth = Math.Max(maxWidth, e.Graphics.MeasureString(data[i].Name, nameFont).Width);
                }
                Rectangle r = new Rectangle(Width - wScale, 0, (int)maxWidth, rLines.Height);
                if (clip.IntersectsWith(r))
                {
                    e.Graphics.FillRectangle(BrushName, r);
                    int extraTop = (lineHeight - nameFont.Height) / 2;
                    for (int i = 0; i < data.Length; i++)
                    {
                        // White text one pixel down and right under the black text gives the names
                        // a light shadow.
                        e.Graphics.DrawString(data[i].Name, nameFont, Brushes.White, new PointF(r.X + 3, order[i] * lineHeight + extraTop + 1));
                        e.Graphics.DrawString(data[i].Name, nameFont, Brushes.Black, new PointF(r.X + 2, order[i] * lineHeight + extraTop));
                    }
                }

                //Draw Markers
                foreach (TimeMarker marker in markers)
                    DrawMarker(e.Graphics, marker);

                int tmpBegin, tmpEnd;
                // A marked range wider than 2 pixels is filled; the move icon sits at its left end
                // and the settings icon at its right end, each only if it fits beside the other
                // and vertically. With 16-pixel icons and a 40-pixel range, 19 < 24, so both are
                // drawn.
                if (markers.HasMarkedRange(out tmpBegin, out tmpEnd))
                {
                    int width = tmpEnd - tmpBegin;
                    if (width > 2)
                    {
                        DrawRectangleRegion(e.Graphics, tmpBegin, width, BrushMarkerRect);

                        Bitmap spread = Resources.arrow_spread_16;
                        Bitmap setting = Resources.gearwheel_16;
                        if (spread.Width + 3 < width - setting.Width && spread.Height + 3 < rLines.Height)
                        {
                            rMoveRect = new Rectangle(tmpBegin + 3, 3, spread.Width, spread.Height);
                            e.Graphics.DrawImage(spread, rMoveRect.Location);
                        }
                        if (setting.Width + 3 < width - spread.Width && setting.Height + 3 < rLines.Height)
                        {
                            rSettingsRect = new Rectangle(tmpEnd - setting.Width - 3, 3, setting.Width, setting.Height);
                            e.Graphics.DrawImage(setting, rSettingsRect.Location);
                        }
                    }
                }

                // While dragging, a zoom draw shows the rubber band; a marker-zone draw shows a
                // popup with the time of the edge opposite the one following the mouse.
                if (bDrawRectangle)
                {
                    if (mouseMode == MouseMode.DrawZoom)
                    {
                        DrawRectangleRegion(e.Graphics, xRect, wRect,BrushZoomRect);
                    }
                    else if (mouseMode == MouseMode.DrawMarkerZone)
                    {
                        if (activeMarker != null)
                        {
                            TimeMarker beginMarker = markers[MarkerCollection.MarkerType.Begin];
                            TimeMarker endMarker = markers[MarkerCollection.MarkerType.End];
                            TimeMarker otherMarker = activeMarker == beginMarker ? endMarker : beginMarker;
                            if (otherMarker != null)
                                DrawDatetimePopup(e.Graphics, otherMarker.Value.ToString(format), otherMarker.Location);
                        }
                    }
                }
                else if (mouseMode == MouseMode.MoveMarkerZone)
                {
                    TimeMarker beginMarker = markers[MarkerCollection.MarkerType.Begin];
                    TimeMarker endMarker = markers[MarkerCollection.MarkerType.End];
                    if (beginMarker != null && endMarker != null)
                    {
                        DrawDatetimePopup(e.Graphics, beginMarker.Value.ToString(format), beginMarker.Location);
                        DrawDatetimePopup(e.Graphics, endMarker.Value.ToString(format), endMarker.Location);
                    }
                }
            }
            // The hover popup appears only over the lines area or the current marker, when text
            // exists, and never over the settings icon.
            if (bDrawDateTimePopup && (rLines.Contains(prevMoveLocation) || markers.CurrentMarkerContainsLocation(prevMoveLocation)) && !String.IsNullOrEmpty(txtDateTimePopup) && !rSettingsRect.Contains(prevMoveLocation))
                DrawDatetimePopup(e.Graphics, txtDateTimePopup, prevMoveLocation);
            // The one-pixel border is drawn last so nothing paints over it.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
            base.OnPaint(e);
        }
        private static LinearGradientBrush brushBack;
        /// <summary>
        /// Maps the unit gradient onto each area with translate and scale, and the -90 degree
        /// rotation makes the colors change vertically instead of horizontally; the scale strip and
        /// the lines area each get their own full gradient.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Matrix transform = new Matrix();
            transform.Translate(rHeaderScales.X, rHeaderScales.Y);
            transform.Scale(rScales.Width + rHeaderScales.Width, rScales.Height);
            transform.Rotate(-90);
            brushBack.Transform = transform;
            e.Graphics.FillRectangle(brushBack, rHeaderScales.X, rHeaderScales.Y, rHeaderScales.Width + rScales.Width, rScales.Height);

            if (rLines.Height > 0)
            {
                transform = new Matrix();
                transform.Translate(rHeaderLines.X, rLines.Y);
                transform.Scale(rLines.Width + rHeaderLines.Width, rLines.Height);
                transform.Rotate(-90);
                brushBack.Transform = transform;
                e.Graphics.FillRectangle(brushBack, rHeaderLines.X, rHeaderLines.Y, rHeaderLines.Width + rLines.Width, rLines.Height);
            }

            e.Graphics.DrawLine(Pens.Black, 0, rScales.Y, wScale, rScales.Y);
        }

        /// <summary>
        /// Draws a push button 2 pixels shorter at top and bottom in the header scale cell, with
        /// the collapse or expand image centered on it.
        /// </summary>
        private void DrawCollapseButton(Graphics gfx, Image img)
        {
            int x = Math.Max(0, (rHeaderScales.Width - img.Width) / 2);
            int y = Math.Max(0, (rHeaderScales.Height - img.Height) / 2);
            System.Windows.Forms.VisualStyles.PushButtonState pState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            if (collapseButtonState == CollapseButtonState.Hot)
                pState = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
            else if (collapseButtonState == CollapseButtonState.Clicked)
                pState = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
            ButtonRenderer.DrawButton(gfx, new Rectangle(rHeaderScales.Left, rHeaderScales.Top + 2, rHeaderScales.Width, rHeaderScales.Height - 4), pState);
            gfx.DrawImage(img, x, rHeaderScales.Top + y);
        }

        /// <summary>
        /// Rebuilds the header cells when they are missing or out of step with data, so the loop
        /// can index rDataHeaders by data index.
        /// </summary>
        private void DrawSelectionRowHeaders(Graphics gfx)
        {
            if (data == null)
                return;
            if (rDataHeaders == null || rDataHeaders.Length != data.Length)
            {
                CalcHeaderVisuals();
            }
            for (int i = 0; i < data.Length; i++)
            {
                var curData = data[i];
                DrawSelectionRowHeader(gfx, curData, rDataHeaders[i]);
            }
        }
        
        /// <summary>
        /// Centers the checkbox horizontally in the header column and places it at the row top plus
        /// the same top offset the lines use.
        /// </summary>
        private void DrawSelectionRowHeader(Graphics gfx, LineData linedata, Rectangle rLineHeader)
        {
            if (linedata == null)
                return;

            var state = linedata.SelectionStateConverter.State;
            Size glyphSize = CheckBoxRenderer.GetGlyphSize(gfx, state);
            int x = Math.Max(0, (rHeaderLines.Width - glyphSize.Width) / 2);
            CheckBoxRenderer.DrawCheckBox(gfx, new Point(x, rLineHeader.Top + top), state);
        }

        /// <summary>
        /// Takes GroupedAmount from the first selected and the first unselected grouped line,
        /// without summing. Tahoma starts at 10 and shrinks by 0.5 until both numbers fit or size 4
        /// is reached; the selected count is drawn in black on data[0]'s row and the unselected
        /// count in gray on data[1]'s row, only when it is above zero.
        /// </summary>
        private void DrawCollapsedRowHeaders(Graphics gfx)
        {
            if (data == null)
                return;
            int amountSelected = 0, amountNotSelected = 0;
            for (int i = 0; i < data.Length; i++)
            {
                GroupedLineData line = data[i] as GroupedLineData;
                if (line != null)
                {
                    if (line.IsSelected && amountSelected == 0)
                        amountSelected = line.GroupedAmount;
                    else if (!line.IsSelected && amountNotSelected == 0)
                        amountNotSelected = line.GroupedAmount;
                    if (amountSelected > 0 && amountNotSelected > 0)
                        break;
                }
            }

            string[] texts = new string[] { amountSelected.ToString(), amountNotSelected.ToString() };

            float emSize = 10;
            const float minSize = 4;
            var font = new Font("Tahoma", emSize);
            while (emSize > minSize && !FontFitsInHeader(gfx, texts, font))
            {
                emSize -= 0.5f;
                font.Dispose();
                font = new Font("Tahoma", emSize);
            }

            int i1 = 0;
            if (data.Length > i1)
            {
                DrawCollapsedRowHeader(gfx, data[i1], texts[0], font, BrushText);
                i1++;
            }
            if (amountNotSelected > 0 && data.Length > i1)
            {
                DrawCollapsedRowHeader(gfx, data[i1], texts[1], font, BrushTextGray);
            }
            font.Dispose();
        }

        /// <summary>
        /// A text fits when its measured height is at most lineHeight - 3 (17 with 20-pixel rows)
        /// and its width at most the header width minus 4; an empty or null list counts as fitting.
        /// </summary>
        private bool FontFitsInHeader(Graphics gfx, string[] values, Font f)
        {
            if (values == null || values.Length == 0)
                return true;

            return values.Select(val => gfx.MeasureString(val, f)).ToArray().All(size => lineHeight - 3 >= size.Height && rHeaderLines.Width - 4 >= size.Width);
        }

        private void DrawCollapsedRowHeader(Graphics gfx, LineData linedata, string text, Font font, Brush brush)
        {
            if (linedata == null || String.IsNullOrEmpty(text))
                return;
            gfx.DrawString(text, font, brush, new Point(2, linedata.Top));
        }

        /// <summary>
        /// Draws a dashed outline, then fills the inside 1 pixel in from each side with the brush
        /// scaled to that inner rectangle. A 1 or 2 pixel wide region would give an inner width of
        /// 0 or less, which is raised to 1 so the scale factor is never zero.
        /// </summary>
        private void DrawRectangleRegion(Graphics gfx, int begin, int width, LinearGradientBrush b)
        {
            Rectangle r = new Rectangle(begin, 0, width, rLines.Height);
            gfx.DrawRectangle(PenRect, r);
            Rectangle ri = new Rectangle(begin + 1, 1, width - 2, rLines.Height - 2);
            if (ri.Width <= 0)
                ri.Width = 1;
            Matrix transform = new Matrix();
            transform.Translate(ri.X, ri.Y);
            transform.Scale(ri.Width, ri.Height);
            b.Transform = transform;
            gfx.FillRectangle(b, ri);
        }

        /// <summary>
        /// Draws a rounded label: two circles as wide as the label is high at the ends and a
        /// rectangle between them. The label is moved up or left so it stays inside the lines area;
        /// text measured 80 x 13 gives an 84 x 17 label with end radius 8.5.
        /// </summary>
        private void DrawDatetimePopup(Graphics gfx, string txt, Point location)
        {
            SizeF sf = gfx.MeasureString(txt, nameFont);
            Size s = new Size((int)sf.Width + 2 * DateTimePopupMargin, (int)sf.Height + 2 * DateTimePopupMargin);

            if (location.Y + s.Height >= rLines.Height)
                location.Y = rLines.Height - s.Height - 1;
            if (location.X + s.Width >= Width)
                location.X = Width - s.Width - 1;
            float edgeR = s.Height / 2f;

            Rectangle r = new Rectangle(location, s);

            gfx.FillEllipse(BrushDateTimePopup, r.X, r.Y, edgeR * 2, edgeR * 2);
            gfx.FillEllipse(BrushDateTimePopup, r.X + r.Width - edgeR * 2, r.Y, edgeR * 2, edgeR * 2);
            gfx.FillRectangle(BrushDateTimePopup, r.X + edgeR, r.Y, r.Width - edgeR * 2, r.Height);

            gfx.DrawString(txt ?? String.Empty, nameFont, Brushes.White, location.X + DateTimePopupMargin, location.Y + DateTimePopupMargin);
        }

        /// <summary>
        /// Hidden window that receives the broadcast cancel message; since every TimeLine creates
        /// one, a right-button release during any drag cancels the drawing in each time line that
        /// sees the message.
        /// </summary>
        private class MessageDispatcher : NativeWindow
        {
            TimeLine _timeline;
            public MessageDispatcher(TimeLine tl)
            {
                _timeline = tl;
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_QUALELIA_CC_CANCELDRAWINGRECT)
                {
                    _timeline.StopDrawingRect(true);
                }
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Destroys the hidden window, removes the message filter when a drag left it installed,
        /// and detaches from and disposes the markers; exceptions from the first two steps are
        /// ignored so disposal continues.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_msgDispatcher != null)
                {
                    try
                    {
                        _msgDispatcher.DestroyHandle();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (bMessageFilterRectDrawAdded)
                {
                    try
                    {
                        Application.RemoveMessageFilter(this);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (markers != null)
                {
                    markers.OnMarkedRegionVisibilityChanged -= markers_OnMarkedRegionVisibilityChanged;
                    markers.OnPanMarkedRange -= markers_OnPanMarkedRange;
                    markers.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Escape cancels a zoom or marker-zone drag the same way a right-button release does.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (mouseMode == MouseMode.DrawMarkerZone || mouseMode == MouseMode.DrawZoom)
                    StopDrawingRect(true);
            }
            base.OnKeyDown(e);
        }

        #endregion

        #region Mouse Handling

        /// <summary>
        /// Builds the rectangle between the drag anchor and x: anchor 300 and x 250 give xRect 250
        /// and wRect 50. The message filter is added once per drag. For a marker zone the range
        /// follows the rectangle, the edge under the mouse becomes the active marker, and the
        /// current marker moves with the mouse.
        /// </summary>
        private void SetDrawingRectX(int x)
        {
            bDrawRectangle = true;
            if (!bMessageFilterRectDrawAdded)
            {
                bMessageFilterRectDrawAdded = true;
                Application.AddMessageFilter(this);
            }
            xRect = Math.Min(prevLocation.X, x);
            wRect = Math.Abs(xRect - Math.Max(prevLocation.X, x));

            if (mouseMode == MouseMode.DrawMarkerZone)
            {
                markers.UpdateMarkedRange(xRect, xRect + wRect);
                activeMarker = xRect == x ? markers[MarkerCollection.MarkerType.Begin] : markers[MarkerCollection.MarkerType.End];
                TimeMarker m = markers[MarkerCollection.MarkerType.Current];
                if (m != null)
                    UpdateMarker(m, x, false);
            }
        }

        /// <summary>
        /// Removes the filter if it was added. On cancel a marker zone being drawn is hidden and
        /// mouseMode becomes CancelDrawRect, so the coming button-up neither zooms nor keeps the
        /// zone.
        /// </summary>
        private void StopDrawingRect(bool cancel = false)
        {
            bDrawRectangle = false;
            if (bMessageFilterRectDrawAdded)
            {
                bMessageFilterRectDrawAdded = false;
                Application.RemoveMessageFilter(this);
            }
            if (cancel)
            {
                if (mouseMode == MouseMode.DrawMarkerZone)
                {
                    markers.SetRegionMarkersVisibility(false);
                }
                mouseMode = MouseMode.CancelDrawRect;
                Invalidate(WithoutHeaderFullRectangle);
            }
        }

        /// <summary>
        /// Repaints only the union of the marker's old and new bounds. A current-time marker raises
        /// MarkerChanged when continuous change is on or the button was released; any other marker
        /// drags the current marker to the same x as well.
        /// </summary>
        private void UpdateMarker(TimeMarker m, int x, bool mouseUp)
        {
            if (m == null)
                return;

            Region regionToRedraw = new Region(m.Bounds);

            m.SetMarkerValue(TransformToScale(x), x, rLines, false);

            regionToRedraw.Union(m.Bounds);
            Invalidate(regionToRedraw);
            
            if (m.IsCurrentTimeMarker && (markerChangeOnDrag | mouseUp))
            {
                RaiseMarkerChanged(mouseUp);
            }
            else
            {
                if (!m.IsCurrentTimeMarker)
                {
                    TimeMarker currentMarker = markers[MarkerCollection.MarkerType.Current];
                    if (currentMarker != null)
                        UpdateMarker(currentMarker, x, mouseUp);
                }
            }
        }

        private void UpdateCollapseButtonState(CollapseButtonState state)
        {
            if (collapseButtonState != state)
            {
                collapseButtonState = state;
                Invalidate(rHeaderScales);
            }
        }

        /// <summary>
        /// Repaints the old and new hovered header rows; when both exist, one band covers them, so
        /// tops 20 and 60 give a rectangle from y 20 that is 60 pixels high. -1 stands for "no
        /// row", which is distinct from a row at top 0.
        /// </summary>
        private void UpdateCurrentHeaderLineIndex(int index)
        {
            if (Collapsed)
            {
                currentHeaderLineIndex = -1;
                return;
            }
            if (currentHeaderLineIndex != index)
            {
                int iold = -1, inew = -1;
                Rectangle outrect;
                if (GetCurrentHeaderRect(out outrect))
                    iold = outrect.Top;

                currentHeaderLineIndex = index;
                if (GetCurrentHeaderRect(out outrect))
                    inew = outrect.Top;

                if (iold == -1 && inew == -1)
                    return;
                if (iold == -1)
                    Invalidate(new Rectangle(0, inew, rHeaderLines.Width, lineHeight));
                else if (inew == -1)
                    Invalidate(new Rectangle(0, iold, rHeaderLines.Width, lineHeight));
                else
                    Invalidate(new Rectangle(0, Math.Min(inew, iold), rHeaderLines.Width, Math.Abs(inew - iold) + lineHeight));
            }
        }

        /// <summary>
        /// Returns the hovered row's checkbox to its plain state and forgets the hovered row.
        /// </summary>
        private void ResetCurrentHeaderLine()
        {
            LineData currData = GetCurrentLineData();
            if (currData != null)
                currData.SelectionStateConverter.ChangeState(false, false, false);
            UpdateCurrentHeaderLineIndex(-1);
        }

        /// <summary>
        /// Returns the hovered line with its header cell, or null with the whole header column as
        /// rectangle, which callers then invalidate.
        /// </summary>
        private LineData GetCurrentLineData(out Rectangle headerRectangle)
        {
            LineData line = GetCurrentLineData();
            if (line != null && GetCurrentHeaderRect(out headerRectangle))
            {
                headerRectangle = rDataHeaders[currentHeaderLineIndex];
                return line;
            }
            headerRectangle = rHeaderLines;
            return null;
        }

        /// <summary>
        /// Returns null when collapsed, when the index is negative, or when it is past the end of
        /// data.
        /// </summary>
        private LineData GetCurrentLineData(int? index = null)
        {
            if (!index.HasValue)
                index = currentHeaderLineIndex;
            if (!Collapsed && index.Value >= 0 && data != null && data.Length > index.Value)
                return data[index.Value];
            return null;
        }

        private bool GetCurrentHeaderRect(out Rectangle headerRectangle)
        {
            if (currentHeaderLineIndex >= 0 && rDataHeaders != null && rDataHeaders.Length > currentHeaderLineIndex)
            {
                headerRectangle = rDataHeaders[currentHeaderLineIndex];
                return true;
            }
            headerRectangle = rHeaderLines;
            return false;
        }

        /// <summary>
        /// Hit areas are tried in order: collapse button, header rows, move icon, settings icon, a
        /// marker at this x, then the scale strip for panning. A press anywhere else in the lines
        /// area stays Nothing: a later drag turns it into a rectangle and a plain release places
        /// the current marker. The middle button fits the view to the data.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused)
                Focus();

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (rHeaderScales.Contains(e.Location))
                {
                    mouseMode = MouseMode.ClickCollapseButton;
                    UpdateCollapseButtonState(CollapseButtonState.Clicked);
                }
                else if (rHeaderLines.Contains(e.Location))
                {
                    mouseMode = MouseMode.SelectLine;
                    Rectangle outrect;
                    LineData ld = GetCurrentLineData(out outrect);
                    if (ld != null)
                    {
                        ld.SelectionStateConverter.ChangeState(false, true, false);
                        Invalidate(outrect);
                    }
                }
                else if (!IsLiveMode && rMoveRect.Contains(e.Location) && markers.HasMarkedRange(out xMarkerWidth))
                {
                    mouseMode = MouseMode.MoveMarkerZone;
                    this.Cursor = cursHandClose;
                }
                else if (!isLiveMode && rSettingsRect.Contains(e.Location))
                {
                    mouseMode = MouseMode.ClickMarkerSettings;
                    this.Cursor = Cursors.Arrow;
                }
                else if ((activeMarker = markers[e.X]) != null)
                {
                    mouseMode = activeMarker.IsCurrentTimeMarker ? MouseMode.MoveCurrentTimeMarker: MouseMode.MoveRangeMarker;

                    if (CurrentMarkerMoved != null)
                        CurrentMarkerMoved(false);
                }
                else if (rScales.Contains(e.Location))
                {
                    mouseMode = MouseMode.Panning;
                }
                else
                {
                    mouseMode = MouseMode.Nothing;
                }

                // Every left press stores its location as the anchor for thresholds, rectangles
                // and panning deltas.
                prevLocation = e.Location;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                AutoScale(true);
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Without buttons it only chooses the cursor and hover states; with the left button it
        /// advances the drag that OnMouseDown started.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            prevMoveLocation = e.Location;
            bool invalidate = false;
            if (e.Button == System.Windows.Forms.MouseButtons.None)
            {
                //Set Cursor
                bool cursorIsSet = false;
                bool bSetHeaderSelectable = false;
                bool bOverSettingRect = false;

                // Marker edges take priority, so hovering a marker shows the resize cursor even
                // over icons or the scale.
                foreach (TimeMarker tm in markers)
                {
                    if (tm.IsVisible)
                    {
                        if (tm.Bounds.Contains(e.Location))
                        {
                            this.Cursor = Cursors.SizeWE;
                            cursorIsSet = true;
                            invalidate = true;
                            break;
                        }
                    }
                }
                if (!cursorIsSet)
                {
                    if (!IsLiveMode && rMoveRect.Contains(e.Location))
                    {
                        this.Cursor = cursHandOpen;
                    }
                    else if (!isLiveMode && rSettingsRect.Contains(e.Location))
                    {
                        // Over the settings icon the lines are repainted at once with Update, and
                        // the hover flag is set so the context event fires when the mouse moves
                        // away.
                        this.Cursor = Cursors.Arrow;

                        Invalidate(WithoutHeaderFullRectangle);
                        Update();

                        bResetOverMarkerContextChangedEvent = true;
                        bOverSettingRect = true;
                    }
                    else if (rScales.Contains(e.Location))
                    {
                        this.Cursor = Cursors.NoMoveHoriz;
                    }
                    else if (rHeaderScales.Contains(e.Location))
                    {
                        this.Cursor = Cursors.Arrow;
                        UpdateCollapseButtonState(CollapseButtonState.Hot);
                        ResetCurrentHeaderLine();
                        bSetHeaderSelectable = true;
                    }
                    else if (rHeaderLines.Contains(e.Location))
                    {
                        if (Collapsed)
                        {
                            this.Cursor = Cursors.No;
                        }
                        else
                        {
                            this.Cursor = Cursors.Arrow;
                            UpdateCollapseButtonState(CollapseButtonState.Normal);
                            int index = TranformToHeaderRectIndex(e.Y);
                            if (index != currentHeaderLineIndex)
                            {
                                LineData ldOld = GetCurrentLineData();
                                if (ldOld != null)
                                    ldOld.SelectionStateConverter.ChangeState(false, false, false);
                                LineData ldNew = GetCurrentLineData(index);
                                if (ldNew != null)
                                    ldNew.SelectionStateConverter.ChangeState(true, false, false);
                                UpdateCurrentHeaderLineIndex(index);
                            }
                            bSetHeaderSelectable = true;
                        }
                    }
                    else
                    {
                        invalidate = true;
                        this.Cursor = Cursors.Cross;
                    }
                }
                // Any position outside the header resets the collapse button and the hovered row
                // in one place.
                if (!bSetHeaderSelectable)
                {
                    UpdateCollapseButtonState(CollapseButtonState.Normal);
                    ResetCurrentHeaderLine();
                }

                // Runs only on the first move away from the settings icon after hovering it.
                if (bResetOverMarkerContextChangedEvent && !bOverSettingRect)
                {
                    bResetOverMarkerContextChangedEvent = false;
                    if (OverMarkerContextMoved != null)
                        OverMarkerContextMoved(false, e.Location);
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (mouseMode == MouseMode.Nothing)
                {
                    // A drag becomes a rectangle only after more than 5 pixels in x or y, and the
                    // cursor is then confined to the lines area in screen coordinates; Ctrl
                    // selects a marker zone and leaves live mode through the property.
                    if (Math.Abs(prevLocation.X - e.X) > 5 || Math.Abs(prevLocation.Y - e.Y) > 5)
                    {
                        Cursor.Clip = new Rectangle(PointToScreen(new Point(rLines.X, 0)), new Size(rLines.Width, rLines.Height));
                        invalidate = true;
                        if ((ModifierKeys & Keys.Control) == Keys.Control)
                        {
                            mouseMode = MouseMode.DrawMarkerZone;
                            IsLiveMode = false;
                        }
                        else
                        {
                            mouseMode = MouseMode.DrawZoom;
                        }
                        SetDrawingRectX(e.X);
                    }
                }

                // Each step pans by the movement since the last step and moves the anchor, so the
                // total shift equals the total mouse movement.
                if (mouseMode == MouseMode.Panning)
                {
                    if (prevLocation != e.Location)
                    {
                        Pan(prevLocation.X, e.X, true);
                        prevLocation = e.Location;
                    }
                }
                else if (mouseMode == MouseMode.DrawZoom || mouseMode == MouseMode.DrawMarkerZone)
                {
                    SetDrawingRectX(e.X);
                    invalidate = true;
                }
                else if (mouseMode == MouseMode.MoveRangeMarker || mouseMode == MouseMode.MoveCurrentTimeMarker)
                {
                    // Assigns the field, not IsLiveMode, so dragging a marker does not hide the
                    // region markers or clip the selected lines as the setter would.
                    isLiveMode = false;
                    UpdateMarker(activeMarker, e.X, false);
                    prevLocation = e.Location;
                    invalidate = true;
                    if (mouseMode == MouseMode.MoveRangeMarker && OnPanMarkedRange != null)
                        OnPanMarkedRange(this, EventArgs.Empty);
                }
                else if (mouseMode == MouseMode.MoveMarkerZone)
                {
                    if (markers.PanMarkedRange(e.X, xMarkerWidth))
                        Invalidate(WithoutHeaderFullRectangle);
                }
                else if (mouseMode == MouseMode.CancelDrawRect)
                {
                    // The first move after a cancelled drag restores the cursor and re-anchors, so
                    // a new drag needs another 5 pixels.
                    Cursor.Clip = UnclippedCursorRectangle;
                    prevLocation = e.Location;
                    mouseMode = MouseMode.Nothing;
                }
                if (mouseMode != MouseMode.ClickCollapseButton)
                    UpdateCollapseButtonState(CollapseButtonState.Normal);

                if (mouseMode != MouseMode.SelectLine)
                    ResetCurrentHeaderLine();
            }

            // The popup shows the time under the cursor in the format for the current span.
            if (invalidate)
            {
                txtDateTimePopup = TransformToScale(e.X).ToString(format);
                bDrawDateTimePopup = true;
                Invalidate(WithoutHeaderFullRectangle);
            }

            // While a rectangle is shown, any horizontal movement not already handled repaints it.
            if (bDrawRectangle && !invalidate && prevLocation.X != e.X)
            {
                Invalidate(WithoutHeaderFullRectangle);
            }

            // Hides a popup left from a previous move when this move did not request one.
            if (!invalidate && bDrawDateTimePopup)
            {
                bDrawDateTimePopup = false;
                Invalidate(WithoutHeaderFullRectangle);
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Acts on the mode chosen at button down; mouseMode returns to Nothing at the end.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                switch (mouseMode)
                {
                    // A left click with no drag leaves live mode, notifies listeners, and places
                    // the current marker at the click with mouse-up semantics.
                    case MouseMode.Nothing:
                        IsLiveMode = false;
                        if (CurrentMarkerMoved != null)
                            CurrentMarkerMoved(true);
                        UpdateMarker(markers[MarkerCollection.MarkerType.Current], e.X, true);
                        break;
                    case MouseMode.Panning:
                        if (prevLocation != e.Location)
                        {
                            Pan(prevLocation.X, e.X, false);
                            prevLocation = e.Location;
                        }
                        // Unless markers are anchored or the control is in live mode, the current
                        // marker's time is recomputed for the new view and MarkerChanged is
                        // raised.
                        if (!AnchorMarkers && !IsLiveMode)
                        {
                            markers.RecalcCurrentMarkerTime();
                            RaiseMarkerChanged(true);
                        }
                        CalcLines(false);
                        Invalidate(WithoutHeaderFullRectangle);

                        break;
                    // Ends the rectangle first, which removes the message filter, then zooms from
                    // the anchor to the release point.
                    case MouseMode.DrawZoom:
                        StopDrawingRect();
                        Zoom(prevLocation.X, e.X);
                        Cursor.Clip = UnclippedCursorRectangle;
                        break;
                    case MouseMode.DrawMarkerZone:
                        StopDrawingRect();
                        Cursor.Clip = UnclippedCursorRectangle;
                        break;
                    case MouseMode.MoveRangeMarker:
                        if (prevLocation.X != e.Location.X)
                            UpdateMarker(activeMarker, e.X, true);
                        break;
                    // A click on the current marker without moving it still raises MarkerChanged,
                    // unless continuous change is on.
                    case MouseMode.MoveCurrentTimeMarker:
                        if (prevLocation.X != e.Location.X)
                            UpdateMarker(activeMarker, e.X, true);
                        else
                        {
                            if (markerChangeOnDrag)
                                break;
                            RaiseMarkerChanged(true);
                        }
                        break;
                    // Passes the present Collapsed value to listeners; this control does not
                    // change Collapsed itself.
                    case MouseMode.ClickCollapseButton:
                        UpdateCollapseButtonState(CollapseButtonState.Clicked);
                        CollapseButtonClickedHandler collapseButtonClicked = CollapseButtonClicked;
                        if (collapseButtonClicked != null)
                            collapseButtonClicked(this.Collapsed);
                        break;
                    // Checks the clicked row and reports its data index, not its row position,
                    // through SelectionChanged.
                    case MouseMode.SelectLine:
                        {
                            if (Collapsed)
                                return;

                            Rectangle outrect;
                            LineData ld = GetCurrentLineData(out outrect);
                            if (ld != null)
                            {
                                ld.SelectionStateConverter.ChangeState(false, false, true);
                                Invalidate(outrect);
                            }
                            if (currentHeaderLineIndex >= 0 && SelectionChanged != null)
                                SelectionChanged(currentHeaderLineIndex);
                            break;
                        }
                    case MouseMode.CancelDrawRect:
                        Cursor.Clip = UnclippedCursorRectangle;
                        break;
                    case MouseMode.ClickMarkerSettings:
                        if(this.OverMarkerContextMoved != null)
                            this.OverMarkerContextMoved(true, e.Location);
                        break;
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Ctrl plus right release, with no other modifier, undoes one zoom step; any other
                // right release only moves the anchor.
                if (ModifierKeys == Keys.Control)
                {
                    UndoZoom();
                }
                else
                {
                    prevLocation = e.Location;
                }
            }
            mouseMode = MouseMode.Nothing;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Clears whichever hover state the last mouse position belonged to and hides the popup.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            if (rHeaderScales.Contains(prevMoveLocation))
                UpdateCollapseButtonState(CollapseButtonState.Normal);
            else if (rHeaderLines.Contains(prevMoveLocation))
                ResetCurrentHeaderLine();
            if (bDrawDateTimePopup)
            {
                bDrawDateTimePopup = false;
                Invalidate(WithoutHeaderFullRectangle);
            }
            if (bResetOverMarkerContextChangedEvent)
            {
                Point mousePos = this.PointToClient(Cursor.Position);
                // The context event is reset only when the cursor left past the left or top edge,
                // where client coordinates become negative.
                if (mousePos.X < 0 || mousePos.Y < 0)
                {
                    bResetOverMarkerContextChangedEvent = false;
                    if (OverMarkerContextMoved != null)
                        OverMarkerContextMoved(false, Point.Empty);
                }
            }
            mouseMode = MouseMode.Nothing;
            base.OnMouseLeave(e);
        }

        #endregion

        /// <summary>
        /// A time outside the view (equality with Begin or End counts as inside) is centered: with
        /// a 4 h span, going to 08:00 makes the view 06:00 to 10:00. The selected marker is then
        /// set in either case.
        /// </summary>
        public void Goto(DateTime gotoTime)
        {
            if (gotoTime < Begin || gotoTime > End)
            {
                SetTicks(ref maxTicks, gotoTime.Ticks + spanTicks / 2, string.Format("Goto, gotoTime = <<{0:dd/MM/yyyy HH:mm:ss}>>, spanticks = {1}", gotoTime, spanTicks));
                CalcTicks();
                CalcLines(false);
                Invalidate(WithoutHeaderFullRectangle);
            }

            SelectedMarkerTime = gotoTime;
        }

        /// <summary>
        /// The Win32 handle value that makes PostMessage deliver to every top-level window.
        /// </summary>
        private const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Registered once per process at type initialisation and shared by all instances, so a
        /// time line can match the number other time lines broadcast.
        /// </summary>
        public static readonly int WM_QUALELIA_CC_CANCELDRAWINGRECT = RegisterMessage("WM_QUALELIA_CC_CANCELDRAWINGRECT");

        // Where the system has no user32 (Mono on Linux) the message gets a number of the range of
        // registered messages and is posted to this process's time lines only.
        private static int RegisterMessage(string message)
        {
            // On failure the hash is masked to 14 bits and added to 0xC000, giving a value from
            // 49152 to 65535.
            try { return RegisterWindowMessage(message); }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { return 0xC000 + (message.GetHashCode() & 0x3FFF); }
        }

        /// <summary>
        /// Broadcasts through user32 when it exists; otherwise every open form, copied to a list
        /// first, queues a search for its time lines on its own UI thread and cancels their
        /// drawing.
        /// </summary>
        private static void BroadcastMessage(int msg)
        {
            try { PostMessage((IntPtr)HWND_BROADCAST, msg, IntPtr.Zero, IntPtr.Zero); }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.BeginInvoke(new System.Action(() => { foreach (TimeLine line in FindTimeLines(form)) line.StopDrawingRect(true); }));
            }
        }

        /// <summary>
        /// Walks the control tree depth-first and yields every TimeLine at any depth, including
        /// ones nested inside another TimeLine.
        /// </summary>
        private static IEnumerable<TimeLine> FindTimeLines(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is TimeLine) yield return (TimeLine)child;
                foreach (TimeLine line in FindTimeLines(child)) yield return line;
            }
        }
        /// <summary>
        /// Win32 message numbers for right button down, up and double click.
        /// </summary>
        private const int WM_RBUTTONDOWN = 0x204;
        private const int WM_RBUTTONUP = 0x205;
        private const int WM_RBUTTONDBLCLK = 0x206;
        MessageDispatcher _msgDispatcher;
        /// <summary>
        /// Records whether this instance is currently registered as a message filter, so adding and
        /// removing happen once per drag.
        /// </summary>
        bool bMessageFilterRectDrawAdded;

        #region IMessageFilter Members
        /// <summary>
        /// During a rectangle drag, or right after one was cancelled, right-button messages passing
        /// through this thread's message loop are consumed (returning true stops their dispatch);
        /// the release also broadcasts the cancel message. All other messages pass through.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_RBUTTONDOWN || m.Msg == WM_RBUTTONUP || m.Msg == WM_RBUTTONDBLCLK)
            {
                if (mouseMode == MouseMode.DrawZoom || mouseMode == MouseMode.DrawMarkerZone || mouseMode == MouseMode.CancelDrawRect)
                {
                    qualeliaLogger.DebugFormat("GOT MESSAGE : {0}", m.Msg);
                    if (m.Msg == WM_RBUTTONUP)
                        BroadcastMessage(WM_QUALELIA_CC_CANCELDRAWINGRECT);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Save and Load from XML

        /// <summary>
        /// Writes a TimeLine element with the view end and span in ticks, followed by whatever the
        /// markers write.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("TimeLine");
            XmlHelper.AddElement(xmlOut, "MaxTicks", maxTicks);
            XmlHelper.AddElement(xmlOut, "SpanTicks", spanTicks);
            if (markers != null)
                markers.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Restores the view only when both stored values are positive (a missing element reads as
        /// 0), then loads markers from a TimeLineMarkers child if present. It does not invalidate.
        /// </summary>
        public void LoadFromXml(System.Xml.XmlNode xmlIn)
        {
            long tmpMaxTicks = XmlHelper.LoadElementInt64(xmlIn, "MaxTicks", 0);
            long tmpSpanTicks = XmlHelper.LoadElementInt64(xmlIn, "SpanTicks", 0);
            if (tmpMaxTicks > 0 && tmpSpanTicks > 0)
                LoadTicks(tmpMaxTicks, tmpSpanTicks);

            XmlNode markerNode = xmlIn["TimeLineMarkers"];
            if (markerNode != null)
                markers.LoadFromXml(markerNode);
        }

        #endregion
    }
}
