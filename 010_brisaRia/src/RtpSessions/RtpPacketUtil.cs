/*
 * Turns one encoded H.264 frame into a lazy sequence of RTP packets, each a new byte array that
 * starts with a 12-byte header. GetNALUs locates the NAL units. A unit of at most PACKET_MTU bytes
 * goes whole into one packet. A longer unit is cut into FU-A fragments, each with two extra
 * payload bytes. The private writers put big-endian header fields at fixed offsets. Every packet
 * gets the same timestamp, and sequence number and SSRC are written as 0.
 */
using System;
using System.Collections.Generic;

using brisaRia.Enums;
using brisaRia.VideoSources;

namespace brisaRia.RtpSessions
{
    public class RtpPacketUtil
    {
        /// <summary>
        /// Largest NAL unit sent in a single packet, and the largest payload slice of one FU-A
        /// fragment.
        /// </summary>
        public const int PACKET_MTU = 1386;
        public const int RTP_HEADER_SIZE_BYTES = 12;

        /// <summary>
        /// Byte 0 holds version, padding, extension and CSRC count; byte 1 holds the marker and a
        /// 7-bit payload type. Version 2 gives 0x80, and marker 1 with payload type 96 gives 0xE0.
        /// </summary>
        private static void WriteHeader(
            byte[] rtp_packet,
            int rtp_version,
            int rtp_padding,
            int rtp_extension,
            int rtp_csrc_count,
            int rtp_marker,
            int rtp_payload_type)
        {
            rtp_packet[0] = (byte)((rtp_version << 6) | (rtp_padding << 5) | (rtp_extension << 4) | (rtp_csrc_count));
            rtp_packet[1] = (byte)((rtp_marker << 7) | (rtp_payload_type & 0x7F));
        }

        private static void WriteTS(byte[] rtp_packet, uint ts)
        {
            rtp_packet[4] = (byte)((ts >> 24) & 0xFF);
            rtp_packet[5] = (byte)((ts >> 16) & 0xFF);
            rtp_packet[6] = (byte)((ts >> 8) & 0xFF);
            rtp_packet[7] = (byte)(ts & 0xFF);
        }

        /// <summary>
        /// Keeps only the low 16 bits, stored big-endian in bytes 2 and 3, so 0x12345 is written as
        /// 0x23 0x45.
        /// </summary>
        public static void WriteSequenceNumber(byte[] rtp_packet, uint empty_sequence_id)
        {
            rtp_packet[2] = (byte)((empty_sequence_id >> 8) & 0xFF);
            rtp_packet[3] = (byte)((empty_sequence_id & 0xFF));
        }

        public static void WriteSSRC(byte[] rtp_packet, uint ssrc)
        {
            rtp_packet[8] = (byte)((ssrc >> 24) & 0xFF);
            rtp_packet[9] = (byte)((ssrc >> 16) & 0xFF);
            rtp_packet[10] = (byte)((ssrc >> 8) & 0xFF);
            rtp_packet[11] = (byte)(ssrc & 0xFF);
        }

        // Splits the h264 NALUs into packages of maximum size: MTU
        public static IEnumerable<byte[]> PackVideoFrame(ArraySegment<byte> frame, uint rtp_timestamp, VideoType payloadType)
        {
            // A segment without an array or with a non-positive count yields no packets.
            if (frame.Array != null)
            {
                if (frame.Count <= 0)
                    yield break;

                List<NaluPosition> nalUnits = VideoSources.Utils.GetNALUs(frame);
                foreach (var nalUnit in nalUnits)
                {
                    // Marks the final NAL unit so only packets that end the frame carry the RTP
                    // marker bit.
                    bool bLastNalu = (object)nalUnit == (object)nalUnits[nalUnits.Count - 1];

                    var offset = nalUnit.Offset;
                    var original_length = nalUnit.Length;

                    // The whole unit, including its NAL header byte, follows the RTP header, so
                    // the packet is at most 1398 bytes.
                    if (original_length <= RtpPacketUtil.PACKET_MTU)
                    {
                        var rtp_packet = new byte[RtpPacketUtil.RTP_HEADER_SIZE_BYTES + original_length];

                        RtpPacketUtil.WriteHeader(rtp_packet, 2, 0, 0, 0, (bLastNalu) ? 1 : 0, (int)payloadType);

                        const uint empty_sequence_id = 0;
                        RtpPacketUtil.WriteSequenceNumber(rtp_packet, empty_sequence_id);
                        RtpPacketUtil.WriteTS(rtp_packet, rtp_timestamp);
                        const uint ssrc = 0;
                        RtpPacketUtil.WriteSSRC(rtp_packet, ssrc);

                        Array.Copy(frame.Array, offset, rtp_packet, RtpPacketUtil.RTP_HEADER_SIZE_BYTES, original_length);

                        yield return rtp_packet;
                        continue;
                    }

                    int data_remaining = original_length;

                    int nal_pointer = offset;

                    // The start flag is set only on the first fragment (cleared after each yield);
                    // the end flag is set once the remaining data fits in one fragment.
                    byte bit_S = 1;
                    byte end_bit = 0;

                    //Skip the Nal Unit Type
                    byte first_byte = frame.Array[nal_pointer++];
                    // The original NAL header byte is not copied; its NRI and type are carried in
                    // the FU indicator and FU header.
                    data_remaining--;

                    while (data_remaining > 0)
                    {
                        // A 3000-byte unit leaves 2999 bytes after its header, giving fragments of
                        // 1386, 1386 and 227 bytes, so packets of 1400, 1400 and 241 bytes.
                        int current_fragment_size = Math.Min(RtpPacketUtil.PACKET_MTU, data_remaining);
                        if (data_remaining - current_fragment_size == 0)
                        {
                            end_bit = 1;
                        }

                        byte[] rtp_packet = new byte[RtpPacketUtil.RTP_HEADER_SIZE_BYTES + 2 + current_fragment_size];

                        // The marker is set only on the end fragment of the frame's last unit.
                        RtpPacketUtil.WriteHeader(rtp_packet, 2, 0, 0, 0, (bLastNalu) ? end_bit : 0, (int)payloadType);
                        RtpPacketUtil.WriteSequenceNumber(rtp_packet, 0);
                        RtpPacketUtil.WriteTS(rtp_packet, rtp_timestamp);
                        RtpPacketUtil.WriteSSRC(rtp_packet, 0);

                        byte fu_indicator = 0;
                        const byte NRI_MASK = (3 << 5);
                        byte nri = (byte)((first_byte & NRI_MASK) >> 5);
                        const byte FU_A_TYPE = 28;
                        // fu_indicator is 0, so the shift leaves the forbidden bit clear; the
                        // result is the original NRI in bits 5-6 plus type 28.
                        fu_indicator = (byte)((fu_indicator << 7) + (nri << 5) + FU_A_TYPE);

                        rtp_packet[RTP_HEADER_SIZE_BYTES] = fu_indicator;

                        byte fu_header = 0;
                        // S in bit 7, E in bit 6, a zero reserved bit, then the original 5-bit NAL
                        // type.
                        fu_header = (byte)((bit_S << 7) + (end_bit << 6) + (first_byte & 0x1F));

                        rtp_packet[1 + RTP_HEADER_SIZE_BYTES] = fu_header;

                        Array.Copy(frame.Array, nal_pointer, rtp_packet, 2 + RtpPacketUtil.RTP_HEADER_SIZE_BYTES, current_fragment_size);

                        nal_pointer += current_fragment_size;
                        data_remaining -= current_fragment_size;

                        yield return rtp_packet;
                        bit_S = 0;
                    }
                }
            }
        }
    }
}
