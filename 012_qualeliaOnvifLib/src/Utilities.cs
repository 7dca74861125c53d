/*
 * Big-endian conversions between unsigned integers and byte arrays at a given offset; reading or
 * writing past the array's end throws IndexOutOfRangeException.
 */
using System;

namespace qualelia.OnvifLib
{
    public class Utilities
    {
        /// <summary>
        /// Each pass shifts the total left one byte and adds the next, so the byte at offset ends
        /// up most significant: bytes 12 34 56 78 read as 0x12345678. The array needs offset plus 8
        /// bytes, as the 32- and 16-bit readers need 4 and 2.
        /// </summary>
        public static UInt64 ConvertBytesToUInt64(byte[] ba, uint offset)
        {
           UInt64 result = 0;
           for (uint i=0; i<8; i++)
           {
              result = result << 8;
              result += (UInt64)ba[offset+i];
           }
           return result;
        }

        public static UInt32 ConvertBytesToUInt32(byte[] ba, uint offset)
        {
           UInt32 result = 0;
           for (uint i=0; i<4; i++)
           {
              result = result << 8;
              result += (UInt32)ba[offset+i];
           }
           return result;
        }

        public static UInt16 ConvertBytesToUInt16(byte[] ba, uint offset)
        {
           UInt16 result = 0;
           for (uint i=0; i<2; i++)
           {
              result = (UInt16)(result << 8);
              result += (UInt16)ba[offset+i];
           }
           return result;
        }

        /// <summary>
        /// Writes from the last byte backwards, taking the low byte each time; only the low 16 bits
        /// are kept, so 0x12345 is stored as 23 45.
        /// </summary>
        public static void ConvertUInt16ToBytes(UInt32 value, byte[] ba, uint offset)
        {
            for (int i=1; i >= 0; --i)
            {
                ba[offset+i] = (byte)(value & 0xFF);
                value = value >> 8;
            }
        }

        public static void ConvertUInt32ToBytes(UInt32 value, byte[] ba, uint offset)
        {
            for (int i=3; i >= 0; --i)
            {
                ba[offset+i] = (byte)(value & 0xFF);
                value = value >> 8;
            }
        }

        /// <summary>
        /// Works like the 16-bit writer over three bytes; bits above the 24th are dropped.
        /// </summary>
        public static void ConvertUInt24ToBytes(UInt32 value, byte[] ba, uint offset)
        {
            for (int i = 2; i >= 0; --i)
            {
                ba[offset + i] = (byte)(value & 0xFF);
                value = value >> 8;
            }
        }
    }
}
