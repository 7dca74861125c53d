/*
 * Orders strings naturally: each string is split into runs of digits and runs of other characters,
 * digit runs are compared by integer value and other runs as strings, and the first unequal pair
 * decides. CameraChannelIdComparer exposes this as an IComparer<string>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace qualelia.View.velveNor
{
    public class CameraChannelIdComparer : IComparer<string>
    {
        public CameraChannelIdComparer()
        {
        }

        public virtual int Compare(string id1, string id2)
        {
            return AlphanumComparator.Compare(id1, id2);
        }
    }

    public class AlphanumComparator
    {
        private enum ChunkType { Alphanumeric, Numeric }
        /// <summary>
        /// True when ch is of the same kind, digit or non-digit, as otherCh, the first character of
        /// the current chunk.
        /// </summary>
        private static bool InChunk(char ch, char otherCh)
        {
            var type = ChunkType.Alphanumeric;

            if (Char.IsDigit(otherCh))
            {
                type = ChunkType.Numeric;
            }

            if ((type == ChunkType.Alphanumeric && Char.IsDigit(ch)) ||
                (type == ChunkType.Numeric && !Char.IsDigit(ch)))
            {
                return false;
            }

            return true;
        }

        public static int Compare(string s1, string s2)
        {
            // A null on either side makes the pair compare as equal.
            if (s1 == null || s2 == null)
            {
                return 0;
            }

            int thisMarker = 0;

            int thatMarker = 0;
            int thatNumericChunk = 0;

            while ((thisMarker < s1.Length) || (thatMarker < s2.Length))
            {
                // When all earlier chunks matched, the string that ran out first sorts first:
                // "cam" comes before "cam1".
                if (thisMarker >= s1.Length)
                {
                    return -1;
                }
                else if (thatMarker >= s2.Length)
                {
                    return 1;
                }
                char thisCh = s1[thisMarker];
                char thatCh = s2[thatMarker];

                StringBuilder thisChunk = new StringBuilder();
                StringBuilder thatChunk = new StringBuilder();

                while ((thisMarker < s1.Length) && (thisChunk.Length == 0 || InChunk(thisCh, thisChunk[0])))
                {
                    thisChunk.Append(thisCh);
                    thisMarker++;

                    if (thisMarker < s1.Length)
                    {
                        thisCh = s1[thisMarker];
                    }
                }

                while ((thatMarker < s2.Length) && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0])))
                {
                    thatChunk.Append(thatCh);
                    thatMarker++;

                    if (thatMarker < s2.Length)
                    {
                        thatCh = s2[thatMarker];
                    }
                }

                int result = 0;
                // If both chunks contain numeric characters, sort them numerically
                if (Char.IsDigit(thisChunk[0]) && Char.IsDigit(thatChunk[0]))
                {
                    // "cam2" against "cam10" gives equal "cam" chunks, then 2 < 10, so -1. Leading
                    // zeros drop out, so "a07" and "a7" compare equal. A digit run beyond int
                    // range makes Convert.ToInt32 throw OverflowException.
                    int thisNumericChunk1 = Convert.ToInt32(thisChunk.ToString());
                    thatNumericChunk = Convert.ToInt32(thatChunk.ToString());

                    if (thisNumericChunk1 < thatNumericChunk)
                    {
                        result = -1;
                    }

                    if (thisNumericChunk1 > thatNumericChunk)
                    {
                        result = 1;
                    }
                }
                else
                {
                    // Also used when a digit run meets a non-digit run; string.CompareTo compares
                    // using the current culture.
                    result = thisChunk.ToString().CompareTo(thatChunk.ToString());
                }

                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }
    }
}
