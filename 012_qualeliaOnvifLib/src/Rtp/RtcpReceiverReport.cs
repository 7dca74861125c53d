/*
 * Builds RTCP receiver reports that carry one report block, optionally followed in the same buffer
 * by an SDES packet, and reads the header of incoming ones. The loss, sequence, jitter and
 * sender-report timing figures are computed by the caller, and the constructors only place them at
 * their fixed offsets within the 32-byte report.
 */
using System;

namespace qualelia.OnvifLib.Rtp
{
    class RtcpReceiverReport : RtcpPacketBase
    {
        public RtcpReceiverReport(uint ssrcSender, uint ssrcReceiver,
                                  byte fractionLost, uint cumulativeNumberPacketsLost,
                                  uint extendedHighestSequenceNumberReceived, uint interarrivalJitter,
                                  uint lastSR, uint delaySinceLastSR)
        {
            bytes = new byte[32]; // one receiver block

            bytes[0] = 0x81; // version 2, padding 0, SC 1 source
            // Packet type 201 marks a receiver report. The length field 7 counts 32-bit words
            // minus one, so it describes 8 words, which are the 32 bytes allocated above.
            bytes[1] = 201;
            Utilities.ConvertUInt16ToBytes(7, bytes, 2);

            // The ssrcReceiver argument fills the report's own SSRC field, and the ssrcSender
            // argument fills the report block's source field.
            Utilities.ConvertUInt32ToBytes(ssrcReceiver, bytes, 4);
            Utilities.ConvertUInt32ToBytes(ssrcSender, bytes, 8);

            bytes[12] = fractionLost;
            // The lost-packet count fills bytes 13 to 15, right after the one-byte fraction lost.
            Utilities.ConvertUInt24ToBytes(cumulativeNumberPacketsLost, bytes, 13);

            Utilities.ConvertUInt32ToBytes(extendedHighestSequenceNumberReceived, bytes, 16);
            Utilities.ConvertUInt32ToBytes(interarrivalJitter, bytes, 20);
            Utilities.ConvertUInt32ToBytes(lastSR, bytes, 24);
            Utilities.ConvertUInt32ToBytes(delaySinceLastSR, bytes, 28);
        }

        public RtcpReceiverReport(uint ssrcSender, uint ssrcReceiver,
                                  byte fractionLost, uint cumulativeNumberPacketsLost,
                                  uint extendedHighestSequenceNumberReceived, uint interarrivalJitter,
                                  uint lastSR, uint delaySinceLastSR, RtcpSourceDescription sourceDescReport)
        {
            // The SDES packet is copied whole after the 32 report bytes, which makes a compound
            // packet in which the first part still declares its own length of 7.
            bytes = new byte[32 + sourceDescReport.PacketSize]; // one receiver block + source description block

            bytes[0] = 0x81; // version 2, padding 0, SC 1 source
            bytes[1] = 201;
            Utilities.ConvertUInt16ToBytes(7, bytes, 2);

            Utilities.ConvertUInt32ToBytes(ssrcReceiver, bytes, 4);
            Utilities.ConvertUInt32ToBytes(ssrcSender, bytes, 8);

            bytes[12] = fractionLost;
            Utilities.ConvertUInt24ToBytes(cumulativeNumberPacketsLost, bytes, 13);

            Utilities.ConvertUInt32ToBytes(extendedHighestSequenceNumberReceived, bytes, 16);
            Utilities.ConvertUInt32ToBytes(interarrivalJitter, bytes, 20);
            Utilities.ConvertUInt32ToBytes(lastSR, bytes, 24);
            Utilities.ConvertUInt32ToBytes(delaySinceLastSR, bytes, 28);

            Buffer.BlockCopy(sourceDescReport.Packet, 0, bytes, 32, (int)sourceDescReport.PacketSize);
        }

        /// <summary>
        /// Only the SSRC at offset + 4 is kept from an incoming report; its report blocks are not
        /// read.
        /// </summary>
        public RtcpReceiverReport(byte[] packet, uint offset)
        {
            byte version = packet[offset];
            byte actualCount = packet[offset];

            ushort length = Utilities.ConvertBytesToUInt16(packet, offset + 2);
            ssrcSender = Utilities.ConvertBytesToUInt32(packet, offset + 4);
        }  
    }
}
