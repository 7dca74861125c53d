/*
 * Parses an incoming RTCP sender report. It keeps the sender SSRC, plus as many of the NTP
 * timestamp, RTP timestamp and sender counters as the declared length covers. LastSR exposes the
 * value that a later receiver report sends back in its last-SR field.
 */
namespace qualelia.OnvifLib.Rtp
{
    class RtcpSenderReport : RtcpPacketBase
    {
        private ulong ntpTimestamp = 0;
        private uint rtpTimestamp = 0;
        private uint sendersPacketCount = 0;
        private uint sendersOctetCount = 0;

        private uint lastSR = 0;

        public RtcpSenderReport(byte[] packet, uint offset)
        {
            byte version = packet[offset];
            byte actualCount = packet[offset];

            // The header length counts 32-bit words minus one, so 1 is added to get the packet's
            // size in words.
            int length = Utilities.ConvertBytesToUInt16(packet, offset + 2) + 1;

            ssrcSender = Utilities.ConvertBytesToUInt32(packet, offset + 4);
            
            if (length >= 4)
            {
                ntpTimestamp = Utilities.ConvertBytesToUInt64(packet, offset + 8);

                // Bytes offset + 10 to offset + 13 are the middle 32 bits of the 64-bit NTP
                // timestamp that starts at offset + 8.
                lastSR = Utilities.ConvertBytesToUInt32(packet, offset + 10);
                if (length >= 5)
                {
                    rtpTimestamp = Utilities.ConvertBytesToUInt32(packet, offset + 16);
                    if (length > 6)
                    {
                        sendersPacketCount = Utilities.ConvertBytesToUInt32(packet, offset + 20);
                        sendersOctetCount = Utilities.ConvertBytesToUInt32(packet, offset + 24);
                    }
                }
            }
        }

        public uint LastSR
        {
            get { return lastSR; }
        }
    }
}
