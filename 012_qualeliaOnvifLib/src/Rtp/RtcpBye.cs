/*
 * Builds RTCP BYE packets, either alone or appended to a receiver report as one compound packet.
 * It also reads the sender SSRC from a received BYE.
 */
using System;

namespace qualelia.OnvifLib.Rtp
{
    class RtcpBye : RtcpPacketBase
    {
        public RtcpBye(uint ssrcReceiver)
        {
            // The packet is 8 bytes: header byte with version 2 and one source, type 203, length 1
            // (two 32-bit words), then the SSRC.
            bytes = new byte[8];
            //|V =2|P|SC =1| PT = BYE =203 | length = 1 |
            bytes[0] = 0x01 | (0x02 << 6);
            bytes[1] = 203;
            Utilities.ConvertUInt16ToBytes(1, bytes, 2);

            Utilities.ConvertUInt32ToBytes(ssrcReceiver, bytes, 4);
        }

        public RtcpBye(uint ssrcReceiver, RtcpReceiverReport receiverReport)
        {
            // The report bytes come first, and the same 8-byte BYE follows at PacketSize.
            bytes = new byte[receiverReport.PacketSize + 8];
            Buffer.BlockCopy(receiverReport.Packet, 0, bytes, 0, (int)receiverReport.PacketSize);
            //|V =2|P|SC =1| PT = BYE =203 | length = 1 |
            bytes[receiverReport.PacketSize] = 0x01 | (0x02 << 6);
            bytes[receiverReport.PacketSize + 1] = 203;
            Utilities.ConvertUInt16ToBytes(1, bytes, receiverReport.PacketSize + 2);

            Utilities.ConvertUInt32ToBytes(ssrcReceiver, bytes, receiverReport.PacketSize + 4);
        }

        public RtcpBye(byte[] packet, uint offset)
        {
            // Input shorter than 8 bytes leaves ssrcSender unset.
            if (offset + 8 <= packet.Length)
                ssrcSender = Utilities.ConvertBytesToUInt32(packet, offset + 4);
        }
    }
}
