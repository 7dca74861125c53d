/*
 * Holds one timeline row: a list of time ranges with their total span, a checkbox selection state,
 * and the pixel geometry of the row and of its current-time marker. Ranges are added with Add,
 * which merges intersecting ones, or with AddNonIntersecting. CalcVisuals then sorts them and
 * turns the ranges visible in a TimeLine into rectangles that Paint draws, while SetTop only moves
 * those rectangles vertically. The marker rectangle takes its vertical band from
 * SetCurrentLocationVerticales. Its x comes from either a marker callback or the time-to-pixel
 * transform, chosen by the clipping flag that ControlStateChanged and the Clip methods maintain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace qualelia.View.velveNor
{
    // ====================================================================================
    // class: LineData
    // base class for lines
    // ====================================================================================
    internal class LineData
    {
        /// <summary>
        /// A painted rectangle carrying the Protected and Locked flags of the range it came from;
        /// Paint picks brush and pen from these flags, with Locked taking precedence.
        /// </summary>
        private class RectangleData
        {
            public Rectangle Rect;
            public bool Protected;
            public bool Locked;

            public RectangleData( int x, int y, int width, int height, bool bProtected, bool bLocked )
            {
                this.Rect = new Rectangle( x, y, width, height );
                this.Protected = bProtected;
                this.Locked = bLocked;
            }
        }

        /// <summary>
        /// Maps the selected and disabled flags plus mouse input to a CheckBoxState for drawing the
        /// row's checkbox; while disabled the box stays in a Pressed variant, because ChangeState
        /// ignores input then.
        /// </summary>
        internal class LineDataSelectionStateConverter
        {
            private bool _isSelected;
            private bool _isDisabled;

            public CheckBoxState State { get; private set; }

            public LineDataSelectionStateConverter( bool isSelected, bool isDisabled )
            {
                SetSelection( isSelected, isDisabled );
            }

            public void SetSelection( bool isSelected, bool isDisabled )
            {
                _isSelected = isSelected;
                _isDisabled = isDisabled;

                // Disabled maps to the Pressed variants and enabled to the Normal ones; the
                // selected flag picks checked or unchecked.
                CheckBoxState trueState = isDisabled ? CheckBoxState.CheckedPressed : CheckBoxState.CheckedNormal;
                CheckBoxState falseState = isDisabled ? CheckBoxState.UncheckedPressed : CheckBoxState.UncheckedNormal;

                SetSelection( trueState, falseState );
            }

            private void SetSelection( CheckBoxState trueState, CheckBoxState falseState )
            {
                State = _isSelected ? trueState : falseState;
            }

            /// <summary>
            /// Updates the visual state from mouse input and reports whether it differs from
            /// before, so a caller can repaint only then. A button release toggles the selection
            /// and shows it pressed, a held button shows pressed, hover shows hot, and anything
            /// else shows normal. When several flags are true, release wins over press and press
            /// over hover. A disabled converter ignores input and returns false.
            /// </summary>
            public bool ChangeState( bool isMouseOver, bool isLeftKeyDown, bool isLeftKeyUp )
            {
                if ( _isDisabled )
                    return false;

                var oldState = State;

                if ( isLeftKeyUp )
                {
                    _isSelected = !_isSelected;
                    SetSelection( CheckBoxState.CheckedPressed, CheckBoxState.UncheckedPressed );
                }
                else if ( isLeftKeyDown )
                {
                    SetSelection( CheckBoxState.CheckedPressed, CheckBoxState.UncheckedPressed );
                }
                else if ( isMouseOver )
                {
                    SetSelection( CheckBoxState.CheckedHot, CheckBoxState.UncheckedHot );
                }
                else
                {
                    SetSelection( CheckBoxState.CheckedNormal, CheckBoxState.UncheckedNormal );
                }

                return oldState != State;
            }
        }

        string name;                                // the name of the line, displayed in the name panel

        DateTime dtCurrent;          // contains the current time that is displayed on the gfx screen
        DateTime dtMinRing;          // current minimal timestamp over all lines

        bool bIsMoving;             // true if line is currently moving (while timer is running :)
        bool bSorted;               // are ranges kept sorted?
        bool selected;              // Is the line selected (this is also kept by the GroupBox) (writable)
        bool disableSelection;      // Is changing the selection of the line disabled?

        LineRange totalRange;       // Range of total line (0->last stamp for permanent, first stamp for temp -> last stamp for temp)
        readonly List<LineRange> ranges;            // list of ranges
        readonly List<RectangleData> paintRects;    // list of rectangles, corresponding to the ranges

        private LineDataSelectionStateConverter selectionStateConverter;

        private Rectangle rCurrentLocation;         // Rectangular location of the current control

        /// <summary>
        /// Width in pixels of the current-time marker; SetCurrentLocation centres it on x by
        /// starting one pixel to the left.
        /// </summary>
        readonly static int CurrentLocatonWidth = 3;

        /// <summary>
        /// Top and bottom pixel of the marker, set by SetCurrentLocationVerticales and read by
        /// SetCurrentLocation.
        /// </summary>
        int currY1, currY2;

        /// <summary>
        /// Last x passed to SetCurrentLocation.
        /// </summary>
        int currX;

        // current time
        bool clippedToCurrentMarker;

        // set externally
        public bool IsMoving {
            get { return bIsMoving; }
            set { bIsMoving = value; }
        }

        public bool ClippedToCurrentMarker {
            get { return clippedToCurrentMarker; }
        }

        public Rectangle CurrentTimeLocation {
            get { return rCurrentLocation; }
        }

        public int CurrHorizontal
        {
            get { return currX; }
        }

        public int CurrVerticleTop
        {
            get { return currY1; }
        }

        public int CurrVerticleBottom
        {
            get { return currY2; }
        }

        // ================================================================================
        // LineData::LineData()
        // ================================================================================
        // Description:
        //  Constructor
        // ================================================================================
        public LineData()
        {
            name = "";
            bSorted = false;
            // New lines start selected with selection disabled, so the converter starts in
            // CheckedPressed.
            selected = true;
            disableSelection = true;
            selectionStateConverter = new LineDataSelectionStateConverter( selected, disableSelection );
            // dtCurrent starts at DateTime.MinValue and dtMinRing at DateTime.MaxValue until they
            // are set through CurrentTime and MinTempRing.
            dtCurrent = DateTime.MinValue;
            dtMinRing = DateTime.MaxValue;
            totalRange = new LineRange();
            ranges = new List<LineRange>();
            paintRects = new List<RectangleData>();
        }

        // ================================================================================
        // LineData::PreAdd()
        // ================================================================================
        // Description:
        //  Calculates total range
        // ================================================================================
        private void PreAdd( LineRange newRange )
        {
            #region if ranges == 0
            // first time
            if (ranges.Count == 0)
            {
                // With no ranges yet, the new range becomes the total as is. This is why Add and
                // AddNonIntersecting call PreAdd before changing the list: afterwards the count
                // would not be zero, and the range would be combined with the default totalRange.
                totalRange = newRange;
                return;
            }
            #endregion

            #region else
            // combine to total range
            totalRange = new LineRange(
                        newRange.Begin < totalRange.Begin ? newRange.Begin : totalRange.Begin,
                        newRange.End > totalRange.End ? newRange.End : totalRange.End
                        );
            #endregion
        }

        // ================================================================================
        // LineData::Add(LineRange)
        // ================================================================================
        // Description:
        //  Adds a range to the list of ranges and invalidates totalRange
        // ================================================================================
        public void Add( LineRange newRange )
        {
            // Any addition invalidates the sort order; CalcVisuals re-sorts before building
            // rectangles.
            bSorted = false;
            PreAdd( newRange );
            // collect all intersecting ranges
            List<LineRange> intercepting = new List<LineRange>();
            intercepting.Add( newRange );
            // Every stored range that intersects the new one is moved into the merge list; i is
            // decremented after RemoveAt so the element shifted into slot i is not skipped.
            for ( int i = 0; i < ranges.Count; i++ )
            {
                if ( newRange.Intersects( ranges[i] ) )
                {
                    intercepting.Add( ranges[i] );
                    ranges.RemoveAt( i );
                    i--;
                }
            }
            // union for result
            var unioned = LineRange.Union( intercepting );
            // The single merged range replaces all removed ones and is appended at the end, so the
            // list is unsorted until the next CalcVisuals.
            ranges.Add( unioned );
        }

        // ================================================================================
        // LineData::AddNonIntersecting(newRange)
        // ================================================================================
        // Description:
        //  Adds a new range, guraranteeing that the ranges it does not intersect with
        //  existing ones.
        // ================================================================================
        public void AddNonIntersecting( LineRange newRange )
        {
            // No intersection scan is done, so the caller must make sure newRange intersects no
            // stored range; otherwise overlapping ranges are kept side by side.
            bSorted = false;
            PreAdd( newRange );
            ranges.Add( newRange );
        }

        // ================================================================================
        // LineData::Seek(DateTime dateTime, bool bNext)
        // ================================================================================
        // Description:
        //  Finds the LineRange that contains dateTime.
        //  if none does and bNext is true, take the first range after dateTime
        //  otherwise, take the last range before dateTime
        // ================================================================================
        public LineRange Seek( DateTime dateTime, bool bNext )
        {
            // An empty list returns a default LineRange, the same value used below when nothing is
            // found.
            if (ranges.Count == 0)
                return new LineRange();

            // ranges is sorted by ascending begin date
            // so do a binary search to determine pMedium

            #region binary search
            int low = 0, high = ranges.Count - 1;
            int pMedium = low + (high - low) / 2;

            LineRange range; 

            // The search relies on the list being sorted by Begin with no overlaps, as CalcVisuals
            // leaves it.
            while (low <= high)
            {
                range = ranges[pMedium];
                // A range matches only when Begin < dateTime < End; a time exactly on Begin or End
                // counts as outside, and the neighbour logic below decides.
                if (range.Begin >= dateTime)
                { // pMedium too high
                    high = pMedium - 1;
                }
                else
                {
                    range = ranges[pMedium];
                    if (range.End <= dateTime)
                    { // pMedium too low
                        low = pMedium + 1;
                    }
                    else
                    {
                        // match!
                        return ranges[pMedium];
                    }
                }
                pMedium = low + (high - low) / 2;
            }
            #endregion

            // After the loop, low is the first index whose range lies after dateTime and high =
            // low - 1 is the last before it. Example: ranges 1-3 and 5-7 with dateTime 4. Index 0
            // has End 3 <= 4, so low = 1; index 1 has Begin 5 >= 4, so high = 0. bNext returns
            // 5-7, otherwise 1-3. Off either end, a default LineRange is returned.
            if (bNext)
            {
                // get first from above
                if (low != ranges.Count)
                    return ranges[low];
                else
                    return new LineRange();
            }
            else
            {
                // get first from below
                if (high != -1)
                    return ranges[high];
                else
                    return new LineRange();
            }
        }

        #region Managed Members

        // total range
        // used for calculating visuals offline and censoring
        public LineRange TotalRange {
            get { return totalRange; }
        }

        // total time span
        public TimeSpan TotalSpan {
            get
            {
                // Derived on each read from the first Begin and the last End in list order, which
                // matches time order only after CalcVisuals has sorted; TotalRange is instead
                // maintained by PreAdd.
                return (ranges.Count == 0) ? new TimeSpan( 0 ) : 
                    ranges[ranges.Count - 1].End - ranges[0].Begin;
            }
        }

        // currenttime
        public DateTime CurrentTime {
            get { return dtCurrent; }
            set { dtCurrent = value; }
        }

        // mintempring
        public DateTime MinTempRing {
            get { return dtMinRing; }
            set { dtMinRing = value; }
        }

        // name
        public string Name {
            get { return name; }
            // null is stored as an empty string, so Name never returns null.
            set { name = value == null ? "" : value; }
        }

        public bool IsSelected {
            get { return selected; }
            set
            {
                // The converter is only reset on a real change, so repeated assignment of the same
                // value keeps a hot or pressed look.
                if (selected != value)
                {
                    if (selectionStateConverter != null)
                        selectionStateConverter.SetSelection( value, disableSelection );

                    selected = value;
                }

                // Creates the converter if none exists yet, from the new value and the current
                // disable flag.
                if (selectionStateConverter == null)
                    selectionStateConverter = new LineDataSelectionStateConverter( value, disableSelection );
            }
        }

        public bool DisableSelection
        {
            get { return disableSelection; }
            set
            {
                // Re-derives the checkbox look so enabled and disabled variants swap; for example
                // CheckedNormal becomes CheckedPressed when disabling.
                if (disableSelection != value)
                {
                    disableSelection = value;
                    // do _not_ change the selection
                    selectionStateConverter.SetSelection( this.selected, value );
                }
            }
        }

        public List<LineRange> Ranges {
            get { return ranges; }
        }

        public LineDataSelectionStateConverter SelectionStateConverter
        {
            get { return this.selectionStateConverter; }
        }

        public int Top {
            // Top pixel of the row as last set by CalcVisuals or SetTop; zero before either runs.
            get { return linetop; }
        }

        public bool IsEmpty {
            get { return ranges == null || ranges.Count == 0; }
        }

        /// <summary>
        /// Builds the three-pixel-wide marker rectangle centred on x, spanning currY1 to currY2, so
        /// SetCurrentLocationVerticales must run first. Example: x = 100, currY1 = 41 and currY2 =
        /// 60 give X 99, width 3 and height 19.
        /// </summary>
        public Rectangle SetCurrentLocation( int x )
        {
            currX = x;

            rCurrentLocation = new Rectangle(x - 1, currY1, CurrentLocatonWidth, currY2 - currY1);
            return rCurrentLocation;
        }

        /// <summary>
        /// When the line is selected, clipped to the marker and not moving, the marker follows the
        /// callback's x; otherwise it goes to the pixel of CurrentTime. With fnGetSelectedMarkerX
        /// null it falls back to the transform, and with both callbacks null the location is left
        /// unchanged.
        /// </summary>
        public void RecalcCurrentLocation( Func<DateTime, int> fnTransformToPixel, Func<int> fnGetSelectedMarkerX )
        {
            if ( selected && clippedToCurrentMarker && !IsMoving && fnGetSelectedMarkerX != null )
            {
                SetCurrentLocation( fnGetSelectedMarkerX.Invoke() );
                return;
            }

            if ( fnTransformToPixel != null )
            {
                SetCurrentLocation( fnTransformToPixel.Invoke( CurrentTime ) );
                return;
            }
        }

        /// <summary>
        /// The row's band follows from its order and the line height. Example: lineHeight 20 and
        /// order 2 give currY1 = 41 and currY2 = 60.
        /// </summary>
        public void SetCurrentLocationVerticales( int lineHeight, int order )
        {
            currY1 = order * lineHeight + 1;
            currY2 = ( order + 1 ) * lineHeight;
        }

        /// <summary>
        /// Removes the marker rectangle from the given region, if any, before emptying the stored
        /// location; with a null region only the location is cleared.
        /// </summary>
        public void ResetLocation( Region rgUnion )
        {
            // clear exclusion
            
            if (rgUnion != null)
                rgUnion.Exclude( rCurrentLocation );

            // clear location
            rCurrentLocation = Rectangle.Empty;
        }

        /// <summary>
        /// Moves the marker to x and sets the clip flag, so RecalcCurrentLocation follows the
        /// marker callback while the line is selected and not moving.
        /// </summary>
        public void ClipToCurrentMarker( int x )
        {
            SetCurrentLocation( x );
            clippedToCurrentMarker = true;
        }

        /// <summary>
        /// Returns the marker to the pixel of CurrentTime when a transform is given, and clears the
        /// clip flag either way.
        /// </summary>
        public void UnclipFromCurrentMarker( Func<DateTime, int> fnTransformToPixel )
        {
            if (fnTransformToPixel != null)
                SetCurrentLocation( fnTransformToPixel.Invoke( CurrentTime ) );

            clippedToCurrentMarker = false;
        }


        // ================================================================================
        // LineData::ControlStateChanged()
        // ================================================================================
        // Description:
        //  Updates the clipping to the current marker when the control state changes
        // ================================================================================
        public void ControlStateChanged( CamState state, double speed )
        {
            // On Disconnected the marker is clipped and CurrentTime is reset to the local clock.
            // In Replay an existing clip survives only while speed is 0, and once cleared Replay
            // does not set it again. Other states leave the flag unchanged.
            if (state == CamState.Disconnected)
            {
                // Resetting times
                clippedToCurrentMarker = true;
                CurrentTime = DateTime.Now;
            }
            else if (state == CamState.Replay)
            {
                if (clippedToCurrentMarker)
                    clippedToCurrentMarker = speed == 0.0; // don't move yet
            }
        }
        #endregion

        #region Line Functions

        // ================================================================================
        // LineData::CalcVisuals()
        // ================================================================================
        // Description:
        //  Padding is not taken into account!
        // ================================================================================
        public void CalcVisuals( TimeLine line, int top, int height, int offsetX )
        {
            // Rebuilds paintRects from scratch for the visible part of the given TimeLine and
            // records top and bottom for Paint; with no ranges the list stays empty, but the row
            // position is still updated.
            paintRects.Clear();
            bottom = top + height;
            linetop = top;

            LineRange lr = line.Range;
            
            // return when no ranges
            if (ranges == null || ranges.Count == 0)
                return;

            // sort first!
            if ( !bSorted )
            {
                // Sorting uses LineRange's own comparison; the flag avoids resorting until the
                // next addition.
                ranges.Sort();
                bSorted = true;
            }

            int left = 0;   // left pixel coordinate of next rect
            int right;  // right pixel coordinate of next rect
            int lastRight = -1; // right pixel coordinate of the previous rectangle (if any)
            bool lastWasProtected = false;
            bool lastWasLocked = false;

            if (offsetX < 0) { // line starts inbetween left and right slider
                offsetX = 0;   // left must be the 0th pixel
            }

            foreach ( LineRange ri in ranges )
            {
                // Ranges outside the timeline's visible range produce no rectangle.
                if (!lr.Intersects(ri))
                    continue;

                // The right edge is computed first because a range whose end pixel does not pass
                // the previous rectangle adds no new pixels.
                right = line.TransFormToPixel( ri.End );

                // right !<= lastRight, don't render something already rendered
                if ( right <= lastRight )
                {
                    // this bit joins a range that has been dropped because of the left
                    // slider with the range that shows over it.
                    // joins privileges, but only on borders (to display strong line at
                    // the correct position)
                    if (lastWasLocked == false && ri.Locked)
                    {
                        // A hidden range with Locked set after an unlocked one still gets its
                        // border shown. The previous rectangle loses its last pixel column, and a
                        // one-pixel locked rectangle is added at the range's end pixel. A previous
                        // rectangle only one pixel wide is simply flagged Locked.
                        if (paintRects.Count > 0)
                        {
                            var rtemp = paintRects[paintRects.Count - 1].Rect;
                            if (rtemp.Width == 1)
                                paintRects[paintRects.Count - 1].Locked = true;
                            else
                            {
                                rtemp.Width -= 1;
                                paintRects[paintRects.Count - 1].Rect = rtemp;
                                paintRects.Add( new RectangleData( right, top, 1, height, false, true ) );
                                right++;
                            }
                        }
                        lastWasProtected = ri.Protected;
                        lastWasLocked = ri.Locked;
                    }
                    else if (lastWasProtected == false && ri.Protected) // keep strong border
                    {
                        // Same border handling for a Protected range after an unprotected one;
                        // Locked is checked first, so a range that triggers both gets only the
                        // locked border.
                        if (paintRects.Count > 0)
                        {
                            var rtemp = paintRects[paintRects.Count - 1].Rect;
                            if (rtemp.Width == 1)
                                paintRects[paintRects.Count - 1].Protected = true;
                            else
                            {
                                rtemp.Width -= 1;
                                paintRects[paintRects.Count - 1].Rect = rtemp;
                                paintRects.Add( new RectangleData( right, top, 1, height, true, false ) );
                                right++;
                            }
                        }
                        lastWasProtected = ri.Protected;
                        lastWasLocked = ri.Locked;
                    }

                    // remember transformation for next rect
                    lastRight = right;
                    continue;
                }

                // left <= lastRight, cut off
                left = line.TransFormToPixel( ri.Begin );
                // The left edge is clamped to the slider offset, then pushed past the previous
                // rectangle so this one starts after it. Example: previous right 40 and range
                // pixels 38 to 55 give left 41 and width 14.
                if ( left < offsetX )   // for leftslider
                    left = offsetX;
                if ( left <= lastRight ) 
                    left = lastRight + 1;

                // The right edge is clamped to the timeline width.
                if ( right > line.Width )   // cut off rect if out of bounds (rightslider)
                    right = line.Width;

                // keep the rect at least one pixel wide
                if (left == right)
                    right += 1;

                // create rect
                paintRects.Add( new RectangleData( left, top, right - left, height, ri.Protected, ri.Locked ) );

                // The flags and lastRight feed the border joining and the clamping of the next
                // range.
                lastWasProtected = ri.Protected;
                lastWasLocked = ri.Locked;

                // remember transformation for next rect
                lastRight = right;
            }
        }

        /// <summary>
        /// Moves existing rectangles to a new vertical position and height without recomputing the
        /// time-to-pixel mapping; x, width and flags are copied into new RectangleData objects.
        /// </summary>
        public void SetTop( int top, int height )
        {
            bottom = top + height;
            linetop = top;

            for ( int i = 0; i < paintRects.Count; i++ )
            {
                paintRects[i] = new RectangleData(
                    paintRects[i].Rect.X,
                    top,
                    paintRects[i].Rect.Width,
                    height,
                    paintRects[i].Protected,
                    paintRects[i].Locked
                    );
            }
        }

        /// <summary>
        /// Bottom pixel of the row, where Paint draws the baseline; set together with linetop by
        /// CalcVisuals and SetTop.
        /// </summary>
        private int bottom;
        private int linetop;

        // ================================================================================
        // LineData::Paint(Graphics, pXMargin)
        // ================================================================================
        public void Paint( Graphics gfx, int pXMargin )
        {
            Pen perm, temp, locked;
            Brush brushperm, brushtemp, brushlocked;
            
            // Unselected rows use the gray pens and brushes of TimeLine.
            if ( selected )
            {
                perm = TimeLine.PenPerm;
                temp = TimeLine.PenTemp;
                locked = TimeLine.PenLocked;
                brushperm = TimeLine.BrushPerm;
                brushtemp = TimeLine.BrushTemp;
                brushlocked = TimeLine.BrushLocked;
            }
            else
            {
                perm = TimeLine.PenPermGray;
                temp = TimeLine.PenTempGray;
                locked = TimeLine.PenLockedGray;
                brushperm = TimeLine.BrushPermGray;
                brushtemp = TimeLine.BrushTempGray;
                brushlocked = TimeLine.BrushLockedGray;
            }

            // The baseline runs across the clip area starting pXMargin past its left edge;
            // rectangles wholly outside the clip bounds are skipped.
            var clipb = gfx.ClipBounds;
            gfx.DrawLine( TimeLine.PenLine, clipb.Left + pXMargin, bottom, clipb.Right, bottom );

            int previousHorEnd = -1;
            bool previousWasProtected = false;
            bool previousWasLocked = false;
            foreach ( RectangleData rd in paintRects )
            {
                var r = rd.Rect;

                // don't render what is clipped
                if (r.Left > clipb.Right || r.Right < clipb.Left)
                    continue;

                // Locked wins over Protected, and ranges with neither use the temp style.
                gfx.FillRectangle( rd.Locked ? brushlocked : ( rd.Protected ? brushperm : brushtemp ), r );
                gfx.DrawRectangle( rd.Locked ? locked : ( rd.Protected ? perm : temp ), r );

                // draw extra separating line if there is any
                if (previousHorEnd == r.Left)
                {
                    // Where a rectangle starts exactly at the previous one's right edge, a
                    // one-pixel vertical line is drawn just left of it in the previous rectangle's
                    // style to mark the boundary. The shared pen's width is set to 1 for this line
                    // and then to 2.
                    Pen p = previousWasLocked ? locked : ( previousWasProtected ? perm : temp );
                    p.Width = 1f;
                    gfx.DrawLine( p, r.Left - 1, r.Top - 1, r.Left - 1, r.Bottom );
                    p.Width = 2f;
                }

                previousHorEnd = r.Right; // concatinate bounds
                previousWasProtected = rd.Protected;
                previousWasLocked = rd.Locked;
            }
        }


        #endregion // Line Functions
    }
}
