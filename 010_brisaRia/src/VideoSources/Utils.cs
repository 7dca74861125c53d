/*
 * Helpers for Annex B style byte streams. GetNALUs splits a buffer segment at 00 00 01 start codes
 * into NaluPosition entries. RemoveEmulationPrevention strips the 03 byte that follows two zero
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace brisaRia.VideoSources
{
    public static class Utils
    {
        /// <summary>
        /// Scans from offset for 00 00 01 while at least four bytes remain, so a start code in the
        /// final three bytes is not found. start marks the first byte of the zero run before the
        /// match, so 00 00 00 01 gives start at its first zero, and startData points just past the
        /// 01.
        /// </summary>
        private static bool GetStartCode(byte[] buffer, int bufferLength, int offset, out int start, out int startData)
        {
            start = startData = -1;
            if (buffer == null || offset >= bufferLength)
                return false;

            int i = offset;
            int rem = bufferLength - offset;
            while (rem >= 4)
            {
                if (start == -1)
                    start = i;
                if (buffer[i] == 0)
                {
                    if (buffer[i + 1] == 0 && buffer[i + 2] == 1)
                    {
                        startData = i + 3;
                        return true;
                    }
                }
                else
                    start = -1;

                rem = rem - 1;
                ++i;
            }
            return false;
        }

        /// <summary>
        /// Bytes before the first start code are not recorded. Each later NAL runs from startData
        /// to the next start, excluding the leading zeros, and the last one runs to the segment
        /// end. For example, 00 00 00 01 AA BB 00 00 01 CC at offset 0 yields (4,2) and (9,1). A
        /// segment with no start code becomes one entry covering all of it.
        /// </summary>
        public static List<NaluPosition> GetNALUs(ArraySegment<byte> bytes)
        {
            var naluIndexes = new List<NaluPosition>();
            var remLength = bytes.Count;
            var offset = bytes.Offset;
            var bufferLength = bytes.Offset + bytes.Count;
            while (remLength > 0)
            {
                if (GetStartCode(bytes.Array, bufferLength, offset, out int start, out int startData))
                {
                    if (offset != bytes.Offset)
                        naluIndexes.Add(new NaluPosition(offset, start - offset));

                    remLength -= (startData - offset);
                    offset = startData;
                }
                else
                {
                    naluIndexes.Add(new NaluPosition(offset, remLength));
                    remLength = 0;
                }
            }
            return naluIndexes;
        }

        /// <summary>
        /// Skips an 03 byte that follows two zero bytes and resets the zero count, so 00 00 03 01
        /// becomes 00 00 01.
        /// </summary>
        public static byte[] RemoveEmulationPrevention(ArraySegment<byte> source)
        {
            int zeros = 0;
            var segLength = source.Count;
            var offset = source.Offset;

            var ret = new List<byte>(segLength);
            for (int i = offset; i < offset + segLength; i++)
            {
                if (zeros == 2 && source.Array[i] == 3)
                {
                    ++i;
                    zeros = 0;
                }
                ret.Add(source.Array[i]);
                if (source.Array[i] == 0)
                    ++zeros;
                else
                    zeros = 0;
            }
            return ret.ToArray();
        }
    }
}
