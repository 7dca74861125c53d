/*
 * Builds and parses RTCP source description (SDES) packets. The building constructor writes one
 * chunk for a single SSRC holding at most a CNAME item, followed by zeros up to a 32-bit boundary.
 * The parsing constructor walks the chunks of an incoming packet and collects each chunk's items
 * as "TYPE:::text" strings keyed by SSRC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace qualelia.OnvifLib.Rtp
{
    class RtcpSourceDescription : RtcpPacketBase
    {
        public enum SDESItemType
        {
            CNAME = 1,
            NAME = 2,
            EMAIL = 3,
            PHONE = 4,
            LOC = 5,
            TOOL = 6,
            NOTE = 7,
            PRIV = 8
        }

        private Dictionary<uint, string[]> sdesList;

        public RtcpSourceDescription(uint ssrcReceiver, string cname)
        {
            uint sdes_length = 1;
            uint actual_length = 1; // null item that ends the list

            if (!string.IsNullOrEmpty(cname))
            {
                // The item takes a type byte, a length byte and at most 255 bytes of UTF-8 text.
                uint cnameLength = (uint)(Math.Min(Encoding.UTF8.GetByteCount(cname), 255) + 2);
                actual_length += cnameLength;
            }

            // The word count covers the SSRC word plus the items and the null terminator rounded
            // up. Example: a 10-byte CNAME takes 12 bytes plus 1 terminator byte, which gives 4
            // words, so sdes_length is 5 and the buffer is 24 bytes.
            sdes_length += (actual_length / 4);
            if ((actual_length % 4) > 0)
                sdes_length++;

            // One more word is added for the 4-byte RTCP header. sdes_length excludes that word,
            // so it can be written directly as the length field, which counts words minus one.
            bytes = new byte[(sdes_length + 1) * 4];

            bytes[0] = 0x81; // version 2, padding 0, SC 1 source
            // Packet type 202 marks a source description packet.
            bytes[1] = 202;
            Utilities.ConvertUInt16ToBytes(sdes_length, bytes, 2);
            Utilities.ConvertUInt32ToBytes(ssrcReceiver, bytes, 4);

            int offset = 8;

            if (!string.IsNullOrEmpty(cname))
            {
                bytes[offset++] = (byte)SDESItemType.CNAME;
                int len = Math.Min(Encoding.UTF8.GetByteCount(cname), 255);
                bytes[offset++] = (byte)len;
                byte[] a = Encoding.UTF8.GetBytes(cname);
                Buffer.BlockCopy(a, 0, bytes, offset, len);
                offset += a.Length;
            }

            // Zeros run from the end of the CNAME to the end of the buffer; they serve as the
            // item-list terminator and as the alignment padding.
            while (offset < (sdes_length + 1) * 4)
            {
                bytes[offset] = 0;
                offset++;
            }
        }

        public RtcpSourceDescription(byte[] packet, uint offset)
        {
            byte version = packet[offset];
            // The low five bits of the first byte hold the chunk count.
            int actualCount = packet[offset] & 31;

            int length = Utilities.ConvertBytesToUInt16(packet, offset + 2) + 1;

            ssrcSender = Utilities.ConvertBytesToUInt32(packet, offset + 4);

            sdesList = new Dictionary<uint, string[]>();

            // Chunks start right after the 4-byte header, so the first chunk's SSRC is the same
            // word that was read into ssrcSender.
            uint offset_sdes = offset + 4;
            // Chunk parsing stops after the declared chunk count, at the end of the declared
            // length, or when fewer than four bytes remain for a chunk SSRC.
            for (int i = 0; (i < actualCount) && (offset_sdes < (long)offset + length * 4) && ((long)offset_sdes + 4 <= packet.Length); i++)
            {
                uint ssrc = Utilities.ConvertBytesToUInt32(packet, offset_sdes);

                List<string> arr = new List<string>();
                offset_sdes += 4;
                while ((offset_sdes < packet.Length) && (packet[offset_sdes] != 0))
                {
                    // A truncated item moves the cursor to the end of the packet, which ends both
                    // this chunk and the outer loop.
                    if ((long)offset_sdes + 2 > packet.Length)
                    {
                        offset_sdes = (uint)packet.Length;
                        break;
                    }
                    SDESItemType type = (SDESItemType)packet[offset_sdes];
                    offset_sdes++;
                    byte len = packet[offset_sdes];
                    offset_sdes++;
                    if ((long)offset_sdes + len > packet.Length)
                    {
                        offset_sdes = (uint)packet.Length;
                        break;
                    }
                    string str = Encoding.UTF8.GetString(packet, (int)offset_sdes, (int)len);
                    // The type is written by its enum name, as in "CNAME:::cam", and a type number
                    // outside the enum is written as that number.
                    arr.Add(String.Format("{0}:::{1}", type, str));
                    offset_sdes += len;
                }

                // Skips the null terminator and the padding before the next chunk, without going
                // past the declared length.
                while ((offset_sdes < packet.Length) && (packet[offset_sdes] == 0) && (offset_sdes < (long)offset + length * 4))
                {
                    offset_sdes++;
                }

                // A repeated SSRC replaces the items stored earlier for it.
                sdesList[ssrc] = arr.ToArray();
            }
        }
    }
}
