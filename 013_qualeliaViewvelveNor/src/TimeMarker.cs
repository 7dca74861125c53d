/*
 * Keeps three time markers on a horizontal time strip: the begin and end of a marked range, plus a
 * current-time marker. It maps each marker between a DateTime and a pixel x. MarkerCollection owns
 * a fixed array indexed by MarkerType and converts through two delegates given at construction. No
 * marker is placed until the first UpdateTargetZone call stores the zone and seeds default
 * positions. After that, zone changes either re-anchor each marker's x from its stored DateTime or
 * recompute the dates from the current bounds. Each TimeMarker clamps its Bounds inside the zone,
 * and both types round-trip their state through XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Xml;
using System.Collections;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Holds one marker's DateTime and its screen rectangle. Bounds is set only by
    /// CalcMarkerBounds, which derives it from an x position and a target zone.
    /// </summary>
    class TimeMarker
    {
        /// <summary>
        /// All sizes are pixels. The current marker is 10 wide and hangs
        /// CurrentMarkerBottomOverflow pixels below the zone. Range markers are 3 wide and are
        /// shortened by MarginTop.
        /// </summary>
        public const int RangeMarkerBoundWidth = 3;
        public const int CurrentMarkerBoundWidth = 10;
        public const int MarginTop = 1;
        public const int CurrentMarkerBottomOverflow = 4;

        /// <summary>
        /// Gap between the marker's value x and its rectangle's left edge: 5 for the current marker
        /// and 1 for begin/end.
        /// </summary>
        int marginleft;

        #region Events

        public event EventHandler OnVisibleChanged;

        #endregion

        #region Construction

        public TimeMarker(bool isCurrentTimeMarker)
        {
            IsCurrentTimeMarker = isCurrentTimeMarker;
            marginleft = IsCurrentTimeMarker ? 5 : 1;
            IsVisible = isCurrentTimeMarker;   // only show current marker
        }

        #endregion

        #region Properties

        public DateTime Value { get; private set; }     // Marker Value
        public Rectangle Bounds { get; private set; }   // Bounding rect, in world coordinates
        // Show in current marker color, aka red line. Align center around value.
        public bool IsCurrentTimeMarker { get; private set; }

        // Show inside bounding rect, when begin/end marker is out-of-boundary. Only true for begin/end
        public bool IsInsideRange { get; private set; }         

        bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // The XOR turns an unchanged assignment into a no-op, so OnVisibleChanged fires
                // only on real transitions. MarkerCollection re-evaluates HasMarkedRange on each
                // of these events.
                if (_isVisible ^ value)
                {
                    _isVisible = value;
                    if (OnVisibleChanged != null)
                        OnVisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raw x passed to CalcMarkerBounds, kept even when Bounds is clamped.
        /// RecalcCurrentMarkerTime converts this value back to a date.
        /// </summary>
        public int ValueLocation { get; private set; }
        public Point Location { get; private set; }     // meant for ToolTip

        #endregion

        #region Public method

        /// <summary>
        /// Stores the date and positions the marker in one step. In MarkerCollection, posX comes
        /// from the value-to-pixel delegate or from a pixel the caller already has.
        /// </summary>
        public void SetMarkerValue(DateTime value, int posX, Rectangle targetzone, bool forceToVisible = false)
        {
            Value = value;
            CalcMarkerBounds(posX, targetzone, forceToVisible);
        }

        public void CalcMarkerBounds(int posX, Rectangle targetzone, bool forceToVisible = false)
        {
            int width = IsCurrentTimeMarker ? CurrentMarkerBoundWidth : RangeMarkerBoundWidth;
            ValueLocation = posX;
            // The inside test is strict on both ends. Example: a range marker (width 3, marginleft
            // 1) in a zone with Left 0 and Right 100 is inside for posX 2 to 97. At posX 1 or less
            // it clamps to x 1, and at 98 or more it clamps to 100 - 3 - 1 = 96, so the rectangle
            // never jumps at the edges.
            IsInsideRange = (posX > targetzone.Left + marginleft && posX < targetzone.Right - width + marginleft);

            // The current marker gets zone height + 4, so it extends below the zone. Range markers
            // get height - 1, which with the Y offset of MarginTop puts their bottom exactly at
            // the zone bottom.
            int height = IsCurrentTimeMarker ? targetzone.Height + CurrentMarkerBottomOverflow : targetzone.Height - MarginTop;

            if (IsInsideRange)
            {
                // The rectangle starts marginleft pixels left of posX. For the current marker that
                // places the value 5 pixels into a 10-pixel rectangle, which centres it.
                Bounds = new Rectangle(posX - marginleft, targetzone.Y + MarginTop, width, height);
            }
            else if (posX <= targetzone.Left + marginleft)
            {
                // outside left zone
                Bounds = new Rectangle(targetzone.Left + marginleft, targetzone.Y + MarginTop, width, height);
            }
            else
            {
                // outside right zone
                Bounds = new Rectangle(targetzone.Right - width - marginleft, targetzone.Y + MarginTop, width, height);
            }

            // Taken from Bounds, so it reflects the clamped position rather than posX.
            Location = new Point(Bounds.Location.X, Bounds.Location.Y);

            // This path only ever raises visibility. It is how UpdateMarkedRange and
            // PanMarkedRange make hidden range markers appear.
            if (forceToVisible && !IsVisible)
                IsVisible = true;
        }

        /// <summary>
        /// MarkerCollection uses this after converting existing pixel positions back to dates, when
        /// the drawn position must stay put.
        /// </summary>
        public void SetMarkerValueNotAnchored(DateTime value)
        {
            // Just update the Datetime Value field. Will not reposition it the marker.
            //  need to give another TimeUpdate, or call SetMarkerValue manually to update it's location
            Value = value;
        }

        #endregion

        #region Save/Load

        /// <summary>
        /// Ticks are written instead of a formatted date, so LoadFromXml rebuilds the exact
        /// DateTime. Bounds is not saved; the collection rebuilds it after loading.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "MarkerValue", Value.Ticks);
            XmlHelper.AddElement(xmlOut, "LocationX", ValueLocation);
            XmlHelper.AddElement(xmlOut, "IsCurrentTimeMarker", IsCurrentTimeMarker);
            XmlHelper.AddElement(xmlOut, "IsVisible", IsVisible);
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // Marker Value
            long ticks = XmlHelper.LoadElementInt64(xmlIn, "MarkerValue", 0);
            // A missing, zero or negative MarkerValue leaves the existing Value untouched instead
            // of resetting it.
            if (ticks > 0)
                Value = new DateTime(ticks);

            // Ticks <-> Coordinate X converter may differ on other platform
            ValueLocation = XmlHelper.LoadElementInt(xmlIn, "LocationX", 0);

            IsCurrentTimeMarker = XmlHelper.LoadElementBool(xmlIn, "IsCurrentTimeMarker", false);
            // This goes through the IsVisible setter, so loading can raise OnVisibleChanged.
            IsVisible = XmlHelper.LoadElementBool(xmlIn, "IsVisible", false);
        }

        #endregion
    }

    /// <summary>
    /// Handles all TimeMarkerCollection related functions, including entire product of TimeMarker, calc manager
    /// </summary>
    class MarkerCollection : IEnumerable<TimeMarker>, IDisposable
    {
        /// <summary>
        /// The member values 0, 1 and 2 double as indices into _markers. The array length is the
        /// number of members.
        /// </summary>
        public enum MarkerType
        {
            Begin,
            End,
            Current
        }

        TimeMarker[] _markers;
        /// <summary>
        /// Last zone passed to UpdateTargetZone or RecalcMarkerRange. Every placement and clamp
        /// uses it.
        /// </summary>
        Rectangle _targetzone;

        // Converter Delegates
        Func<DateTime, int> _valueToPixelFunc;
        /// <summary>
        /// Converters supplied by the owner. Dispose clears them, after which the methods that
        /// check them skip positioning.
        /// </summary>
        Func<int, DateTime> _pixelToValueFunc;

        /// <summary>
        /// Set by the first UpdateTargetZone or by LoadFromXml. Until then, RecalcMarkerRange only
        /// stores the zone.
        /// </summary>
        bool _isInitialised;

        #region Events

        public event OnMarkedRegionVisibilityChangedHandler OnMarkedRegionVisibilityChanged;

        /// <summary>
        /// Recalculate TimeMarker locations with newer interval, and adjust to match the slider position
        /// </summary>
        public event EventHandler OnPanMarkedRange;

        #endregion

        #region Construction

        /// <summary>
        /// The markers exist right away, but none is positioned until UpdateTargetZone supplies a
        /// zone.
        /// </summary>
        public MarkerCollection(Func<DateTime, int> valueToPxFunc, Func<int, DateTime> pxToValueFunc)
        {
            _valueToPixelFunc = valueToPxFunc;
            _pixelToValueFunc = pxToValueFunc;
            CreateCollection();
        }

        /// <summary>
        /// Only begin and end are hooked to the visibility handler, so showing or hiding the
        /// current marker raises no collection event.
        /// </summary>
        private void CreateCollection()
        {
            // add Begin and End marker
            TimeMarker beginMarker = new TimeMarker(false);
            TimeMarker endMarker = new TimeMarker(false);

            // Create Current Marker
            this[MarkerType.Current] = new TimeMarker(true);

            // Hook OnVisibleChange event handler
            beginMarker.OnVisibleChanged += OnMarkerVisibilityChanged;
            endMarker.OnVisibleChanged += OnMarkerVisibilityChanged;

            this[MarkerType.Begin] = beginMarker;
            this[MarkerType.End] = endMarker;

        }

        private void InitCollection()
        {
            // if delegate has not yet to be set, do not process any time calculation
            if (_pixelToValueFunc == null || _valueToPixelFunc == null)
                return;

            // later, position their location based on their type, and visibility state
            int rangeMarkerWidth = _targetzone.Width / 3;
            int rangeMarkerBegin = _targetzone.Left + rangeMarkerWidth;
            int rangeMarkerEnd = _targetzone.Left + _targetzone.Width - rangeMarkerWidth;

            DateTime now = DateTime.Now;
            // forceToVisible is not passed, so begin and end stay hidden until a range is marked.
            // The current marker is placed at the clock time, wherever that maps.
            this[MarkerType.Begin].SetMarkerValue(_pixelToValueFunc(rangeMarkerBegin),
                rangeMarkerBegin, _targetzone);
            this[MarkerType.End].SetMarkerValue(_pixelToValueFunc(rangeMarkerEnd),
                rangeMarkerEnd, _targetzone);
            this[MarkerType.Current].SetMarkerValue(now, _valueToPixelFunc(now), _targetzone);

        }

        #endregion

        #region Marker Specific Helper

        #region Marker Accessor

        public TimeMarker this[MarkerType type]
        {
            get
            {
                int idx = (int)type;
                // A missing array or an index past its end yields null instead of throwing.
                if (_markers == null || _markers.Length <= idx)
                    return null;
                return _markers[idx];
            }
            private set
            {
                if (_markers == null)
                    _markers = new TimeMarker[Enum.GetValues(typeof(MarkerType)).Length];

                int idx = (int)type;
                if (_markers.Length > idx && idx >= 0)
                    _markers[idx] = value;
            }
        }

        /// <summary>
        /// Hit test by x. It returns the first marker in Begin, End, Current order whose Bounds
        /// contains the point, so the earlier type wins where markers overlap. Hidden markers are
        /// tested too.
        /// </summary>
        public TimeMarker this[int posX]
        {
            get
            {
                if (_markers != null && posX >= 0)
                {
                    foreach (TimeMarker t in _markers)
                    {
                        if (t == null) continue;

                        //Only Y coordinate 1, as TimePosition always the same. Every time cares only the x depended move.
                        if (t.Bounds.Contains(posX, 1))
                        {
                            return t;
                        }
                    }
                }

                return null;
            }
        }
        #endregion

        #region Change of Coordinate or Interval

        /// <summary>
        /// The first call seeds default positions. Later calls keep each marker's DateTime and move
        /// it to the matching x in the new zone.
        /// </summary>
        public void UpdateTargetZone(Rectangle targetzone)
        {
            _targetzone = targetzone;
            
            if (_isInitialised)
            {
                CalcCollection(true);
            }
            else
            {
                _isInitialised = true;
                InitCollection();
            }
        }

        /// <summary>
        /// On Pan()/Zoom(), recalc all marker coordinates based on current DateTime, if any.
        /// </summary>
        public void RecalcMarkerRange(Rectangle targetzone, bool preserveDateTime)
        {
            _targetzone = targetzone;
           
            if (_isInitialised)
                CalcCollection(preserveDateTime);
        }

        private void CalcCollection(bool preserveDateTime)
        {
            if (_valueToPixelFunc == null || _pixelToValueFunc == null)
                return;

            if (preserveDateTime)
            {
                // Recalc All marker pos to anchored their datetime to specific x coordinate, for current interval
                this[MarkerType.Begin].CalcMarkerBounds(_valueToPixelFunc(this[MarkerType.Begin].Value), _targetzone);
                this[MarkerType.End].CalcMarkerBounds(_valueToPixelFunc(this[MarkerType.End].Value), _targetzone);
                this[MarkerType.Current].CalcMarkerBounds(_valueToPixelFunc(this[MarkerType.Current].Value), _targetzone);
            }
            else
            {
                // Update All marker DateTime value. No need to re-anchor to specific posX
                this[MarkerType.Begin].SetMarkerValueNotAnchored(_pixelToValueFunc(this[MarkerType.Begin].Bounds.Left + TimeMarker.MarginTop));
                this[MarkerType.End].SetMarkerValueNotAnchored(_pixelToValueFunc(this[MarkerType.End].Bounds.Left + TimeMarker.MarginTop));
                this[MarkerType.Current].SetMarkerValueNotAnchored(_pixelToValueFunc(this[MarkerType.End].Bounds.Left + TimeMarker.MarginTop));      // Current marker was set the same as end time marker pos
            }
        }

        #endregion

        #region Current Marker Wrappers

        /// <summary>
        /// DateTime.MinValue stands for no current marker.
        /// </summary>
        public DateTime GetSelectedTime()
        {
            TimeMarker marker = this[MarkerType.Current];
            return marker != null ? marker.Value : DateTime.MinValue;
        }

        public int GetSelectedValueLocation()
        {
            TimeMarker marker = this[MarkerType.Current];
            return marker != null ? marker.ValueLocation : 0;
        }

        /// <summary>
        /// Returns false without moving anything when no converter exists or the date equals the
        /// stored one. Returns true after repositioning.
        /// </summary>
        public bool SetSelectedTime(DateTime value)
        {
            TimeMarker marker = this[MarkerType.Current];

            if (marker == null || _valueToPixelFunc == null || marker.Value == value)
                return false;
            
            marker.SetMarkerValue(value, _valueToPixelFunc(value), _targetzone);
            return true;
        }

        #endregion

        #region LineSliderRange Wrappers

        /// <summary>
        /// Accepts the two pixels in either order; the smaller one becomes begin. Both markers are
        /// forced visible, begin first. So when both were hidden, the begin change reports false to
        /// OnMarkedRegionVisibilityChanged and the end change reports true.
        /// </summary>
        public void UpdateMarkedRange(int pX1, int pX2)
        {
            TimeMarker beginMarker = this[MarkerType.Begin];
            TimeMarker endMarker = this[MarkerType.End];

            int posX1, posX2;
            if (pX1 < pX2)
            {
                posX1 = pX1;
                posX2 = pX2;
            }
            else
            {
                posX2 = pX1;
                posX1 = pX2;
            }

            if (beginMarker != null && _pixelToValueFunc != null)
                beginMarker.SetMarkerValue(_pixelToValueFunc(posX1), posX1, _targetzone, true);
            if (endMarker != null)
                endMarker.SetMarkerValue(_pixelToValueFunc(posX2), posX2, _targetzone, true);
        }

        /// <summary>
        /// The dates are swapped if needed so begin is never after end. When either marker is
        /// hidden, both outputs stay DateTime.MinValue.
        /// </summary>
        public bool HasMarkedRange(out DateTime begin, out DateTime end)
        {
            TimeMarker beginMarker = this[MarkerType.Begin];
            TimeMarker endMarker = this[MarkerType.End];

            begin = DateTime.MinValue;
            end = DateTime.MinValue;

            if (beginMarker == null || !beginMarker.IsVisible ||
                endMarker == null || !endMarker.IsVisible)
                return false;

            begin = beginMarker.Value;
            end = endMarker.Value;

            if (begin > end)
            {
                // begin < end
                DateTime tmp = begin;
                begin = end;
                end = tmp;
            }

            return true;
        }

        /// <summary>
        /// Reports rectangle left edges rather than ValueLocation, so clamped markers report their
        /// clamped x. A pair of -1 values means there is no visible range.
        /// </summary>
        public bool HasMarkedRange(out int begin, out int end)
        {
            TimeMarker beginMarker = this[MarkerType.Begin];
            TimeMarker endMarker = this[MarkerType.End];

            begin = -1;
            end = -1;

            if (beginMarker == null || !beginMarker.IsVisible ||
                endMarker == null || !endMarker.IsVisible)
                return false;

            // get x position inside valid range (ExceptForValidX)
            begin = beginMarker != null ? beginMarker.Bounds.Left : -1;
            end = endMarker != null ? endMarker.Bounds.Left : -1;

            if (begin > end)
            {
                int tmp = begin;
                begin = end;
                end = tmp;
            }

            return true;
        }

        public bool HasMarkedRange(out int markerwidth)
        {
            int begin;
            int end;
            if (HasMarkedRange(out begin, out end))
            {
                // This is the gap between the two left edges, floored at 0. Example: edges 50 and
                // 120 give 70.
                markerwidth = Math.Max(0, end - begin);
                return true;
            }
            else
            {
                markerwidth = 0;
                return false;
            }
        }

        public bool HasMarkedRange()
        {
            TimeMarker beginMarker = this[MarkerType.Begin];
            TimeMarker endMarker = this[MarkerType.End];
            return (beginMarker != null && beginMarker.IsVisible &&
                endMarker != null && endMarker.IsVisible);
        }

        /// <summary>
        /// Begin is set before end, so each toggle can raise two region events. Showing both
        /// reports false then true; hiding both reports false twice.
        /// </summary>
        public void SetRegionMarkersVisibility(bool regionMarkersAreVisible)
        {
            TimeMarker beginMarker = this[MarkerType.Begin];
            TimeMarker endMarker = this[MarkerType.End];

            if (beginMarker != null)
                beginMarker.IsVisible = regionMarkersAreVisible;
            if (endMarker != null)
                endMarker.IsVisible = regionMarkersAreVisible;
        }

        public bool CurrentMarkerContainsLocation(Point location)
        {
            TimeMarker currentMarker = this[MarkerType.Current];
            // Tests the full point, including y, unlike the x-only indexer.
            if (currentMarker != null)
                return currentMarker.Bounds.Contains(location);
            return false;
        }

        /// <summary>
        /// Locate and position Begin and End(tail) slider to new location, with no resizing
        /// </summary>
        /// <param name="begin">start x location</param>
        /// <param name="width">marked region width</param>
        /// <returns></returns>
        public bool PanMarkedRange(int begin, int width)
        {
            TimeMarker beginMarker = this[MarkerType.Begin];
            TimeMarker endMarker = this[MarkerType.End];

            if (beginMarker == null || !beginMarker.IsVisible ||
                endMarker == null || !endMarker.IsVisible)
                return false;

            int end = begin + width;

            // Clamps the pair while keeping the width. Example: a zone from 0 to 500, begin 470
            // and width 60 give end 530, which exceeds Right. So end becomes 500 - 3 = 497 and
            // begin becomes 437. A begin left of the zone shifts the pair right to start at Left.
            if (begin < _targetzone.Left)
            {
                begin = _targetzone.Left;
                end = begin + width;
            }
            else if (end > _targetzone.Right)
            {
                end = _targetzone.Right - TimeMarker.RangeMarkerBoundWidth;
                begin = end - width;
            }

            if (_pixelToValueFunc != null)
            {
                beginMarker.SetMarkerValue(_pixelToValueFunc(begin), begin, _targetzone, true);
                endMarker.SetMarkerValue(_pixelToValueFunc(end), end, _targetzone, true);
            }

            // Raised whenever both markers are visible, even if no converter moved them.
            if (OnPanMarkedRange != null)
                OnPanMarkedRange(this, EventArgs.Empty);

            return true;
        }
        #endregion

        #region Other Helper

        /// <summary>
        /// Refresh and inform the current marker DateTime value, to reflect the same as its position 
        /// </summary>
        public void RecalcCurrentMarkerTime()
        {
            TimeMarker marker = this[MarkerType.Current];
            // Converts the stored ValueLocation back to a date without moving the marker, so the
            // date follows a changed pixel-to-date mapping.
            if (_pixelToValueFunc != null && marker != null)
                marker.SetMarkerValueNotAnchored(_pixelToValueFunc(marker.ValueLocation));
        }

        #endregion

        #endregion

        #region Event Method

        /// <summary>
        /// Passes the combined state, not the changed marker's own state. Listeners see true only
        /// while both begin and end are visible.
        /// </summary>
        private void OnMarkerVisibilityChanged(object sender, EventArgs e)
        {
            if (OnMarkedRegionVisibilityChanged != null)
                OnMarkedRegionVisibilityChanged(HasMarkedRange());
        }

        #endregion

        #region IEnumerator iface

        /// <summary>
        /// Yields the non-null markers in array order: Begin, End, Current.
        /// </summary>
        public IEnumerator<TimeMarker> GetEnumerator()
        {
            int index = 0;
            
            if (_markers == null)
                yield break;

            while (_markers.Length > index)
            {
                if (_markers[index] != null)
                    yield return _markers[index];
                ++index;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Detaches only the begin and end handlers, because only those were attached. The markers
        /// stay in the array.
        /// </summary>
        public void Dispose()
        {
            _valueToPixelFunc = null;
            _pixelToValueFunc = null;

            TimeMarker beginMarker = this[MarkerType.Begin];
            TimeMarker endMarker = this[MarkerType.End];

            if (beginMarker != null)
                beginMarker.OnVisibleChanged -= OnMarkerVisibilityChanged;
            if (endMarker != null)
                endMarker.OnVisibleChanged -= OnMarkerVisibilityChanged;
        }

        #endregion

        #region Save/Load

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("TimeLineMarkers");
            if (_markers != null)
            {
                for (int i = 0; i < _markers.Length; i++)
                {
                    xmlOut.WriteStartElement("TimeLineMarker");
                    // Each marker is written with its array index, so LoadFromXml can match it
                    // back regardless of element order.
                    XmlHelper.AddElement(xmlOut, "MarkerIndex", i);
                    _markers[i].SaveToXml(xmlOut);
                    xmlOut.WriteEndElement();
                }
            }
            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            if (_markers != null)
            {
                foreach (XmlNode node in xmlIn.ChildNodes)
                {
                    if (node.Name == "TimeLineMarker")
                    {
                        int idx = XmlHelper.LoadElementInt(node, "MarkerIndex", -1);

                        // Missing (-1) or out-of-range indices are skipped.
                        if (idx > -1 && idx < _markers.Length)
                            _markers[idx].LoadFromXml(node);
                    }
                }

                // force recalc markers to newly loaded DateTime value
                _isInitialised = true;
                // The collection is marked initialised first, so a later UpdateTargetZone
                // re-anchors the loaded dates instead of seeding defaults. This call places the
                // markers in the stored zone from their loaded DateTimes.
                CalcCollection(true);
            }
        }

        #endregion
    }
}
