using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Struct to represent a single time range on a trend line
    /// </summary>
    internal struct LineRange : IEquatable<LineRange>, IComparable<LineRange>
    {
        /// <summary>
        /// Start of the range
        /// </summary>
        private DateTime begin;

        /// <summary>
        /// End of the range
        /// </summary>
        private DateTime end;

        /// <summary>
        /// marked as "protected" by the user
        /// </summary>
        private bool bProtected;

        /// <summary>
        /// marked as "locked" by the user
        /// </summary>
        private bool bLocked;


        /// <summary>
        /// Create a new range with begin t1 and end t2, doesn't matter in what order t1 and t2 are passed
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        public LineRange(DateTime t1, DateTime t2)
        {
            // The bounds are sorted on construction, so Begin never lies after End.
            if (t1 < t2)
            {
                this.begin = t1;
                this.end = t2;
            }
            else
            {
                this.begin = t2;
                this.end = t1;
            }
            bProtected = false;
            bLocked = false;
        }


        /// <summary>
        /// Create a new range with begin t1 and end t2, doesn't matter in what order t1 and t2 are passed
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        public LineRange(DateTime t1, DateTime t2, bool bProtected, bool bLocked)
        {
            if (t1 < t2)
            {
                this.begin = t1;
                this.end = t2;
            }
            else
            {
                this.begin = t2;
                this.end = t1;
            }
            this.bProtected = bProtected;
            this.bLocked = bLocked;
        }


        /// <summary>
        /// All empty ranges compare equal to each other, whatever their position. Non-empty ranges
        /// compare only their bounds, and the Protected and Locked flags are ignored.
        /// </summary>
        public static bool operator ==(LineRange r1, LineRange r2)
        {
            if (r1.IsEmpty())
                return r2.IsEmpty();

            return r1.begin == r2.begin && r1.end == r2.end;
        }

        public static bool operator !=(LineRange r1, LineRange r2)
        {
            return !(r1 == r2);
        }

        public bool Equals(LineRange other)
        {
            return this == other;
        }

        public override bool Equals(Object obj)
        {
            return obj is LineRange && this == (LineRange)obj;
        }

        public override int GetHashCode()
        {
            // Only begin and end are hashed. Empty ranges at different times are equal to each
            // other but hash differently.
            return (begin.GetHashCode() + end.GetHashCode()) / 2;
        }

        public int CompareTo(LineRange other)
        {
            // Ordering uses only Begin, so ranges with the same start compare as 0 even when their
            // ends differ.
            return begin.CompareTo(other.begin);
        }


        #region properties

        /// <summary>
        /// Start of the range
        /// </summary>
        public DateTime Begin
        {
            get
            {
                return begin;
            }
        }

        /// <summary>
        /// End of the range
        /// </summary>
        public DateTime End
        {
            get
            {
                return end;
            }
            // Setting End does not reorder the bounds, so a value before Begin gives a negative
            // Span.
            set
            {
                end = value;
            }
        }

        /// <summary>
        /// Length of the range
        /// </summary>
        public TimeSpan Span
        {
            get
            {
                return end - begin;
            }
        }

        public bool Protected
        {
            get { return bProtected; }
            set { bProtected = value; }
        }

        public bool Locked
        {
            get { return bLocked; }
            set { bLocked = value; }
        }

        #endregion

        /// <summary>
        /// Checks if the interval is zero length
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            return begin == end;
        }

        /// <summary>
        /// Returns true of multiple non-empty intervals are both not empty and they have at least one time in common
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public bool Intersects(LineRange range)
        {
            // A range of zero length never intersects anything, not even itself.
            if (this.IsEmpty() || range.IsEmpty()) //ranges with length 0 are treated as empty, also filters out empty ranges with begin=max or end=min
                return false;

            // The bounds are inclusive, so ranges that only touch at one instant count as
            // intersecting.
            return range.end >= this.begin && range.begin <= this.end;
        }

        /// <summary>
        /// Union operator for an enumerable set of range objects
        /// </summary>
        /// <param name="ranges"></param>
        /// <returns></returns>
        public static LineRange Union(IEnumerable<LineRange> ranges)
        {
            DateTime minB = DateTime.MaxValue, maxE = DateTime.MinValue;
            if (ranges != null)
            {
                foreach (LineRange range in ranges)
                {
                    if (!range.IsEmpty()) //empty ranges are excluded from the range
                    {
                        if (minB > range.begin)
                            minB = range.begin;
                        if (maxE < range.end)
                            maxE = range.end;
                    }
                }
            }

            // Without any non-empty input the sentinels are left untouched, and a default empty
            // range is returned.
            if (minB == DateTime.MaxValue && maxE == DateTime.MinValue)
                return new LineRange(); //empty
            else
                return new LineRange(minB, maxE);
        }

        /// <summary>
        /// Gets the union of intervals that belong to the same segment, returns one interval for each segment
        /// </summary>
        /// <param name="ranges"></param>
        /// <returns></returns>
        public static List<LineRange> HorizontalUnion(IEnumerable<List<LineRange>> ranges)
        {
            if (ranges == null || !ranges.Any())
                return new List<LineRange>(); //no ranges given -> empty list

            //join them up into a single horizontal list
            List<LineRange> allRanges = new List<LineRange>();
            foreach (List<LineRange> roList in ranges)
            {
                allRanges.AddRange(roList);
            }

            // Sorting by Begin and then End lets a single pass merge the ranges. Only range.Begin
            // > tempEnd starts a new section, so ranges that touch are joined.
            LineRange[] allRangesArr = allRanges.OrderBy(range => range.Begin).ThenBy(range => range.End).ToArray();
            if (allRangesArr.Length == 0)
                return new List<LineRange>(); //only empty lists given -> empty list
            List<LineRange> unionRanges = new List<LineRange>();


            LineRange first = allRangesArr[0];
            DateTime tempEnd = first.End;
            // Merged ranges are rebuilt without the Protected and Locked flags, so both end up
            // false.
            LineRange tempRange = new LineRange(first.Begin, tempEnd);

            //merge the intervals. If an interval cuts into another, then it will be joined
            for (int i = 1; i < allRangesArr.Length; ++i)
            {
                LineRange range = allRangesArr[i];
                if (range.End > tempEnd)    // no need to care about ranges that end before the end of the union
                {
                    if (range.Begin > tempEnd) //at least a tiny gap is present - create new section
                    {
                        tempRange.End = tempEnd;           // end the old one
                        unionRanges.Add(tempRange);
                        tempRange = new LineRange(range.Begin, range.End);    // create a new starting from the begin of the range
                    }
                    tempEnd = range.End;
                }
            }
            tempRange.End = tempEnd;   // end the one we didn't finish yet with the end of the union
            unionRanges.Add(tempRange);

            return unionRanges;
        }

    }
}
