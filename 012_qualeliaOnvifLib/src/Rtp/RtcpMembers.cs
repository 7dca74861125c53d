/*
 * Tracks the members of the RTCP session by SSRC and works out how long to wait before the next
 * RTCP report. Callers feed packet sizes into RTCPPacketSize, record members through CheckSSRC and
 * ByeReceived, prune stale entries with CleanUp, and then ask TransmissionInterval for a
 * randomized delay. SetSent raises the minimum interval that TransmissionInterval uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.OnvifLib.Rtp
{
    class RtcpMembers
    {
        private int rtcp_average_packet_size;

        private List<rtcp_member_item> rtcpMemberTable;

        private Random rnd = new Random();

        /// <summary>
        /// Lower bound on the unrandomized interval in TransmissionInterval; SetSent raises it from
        /// 2500 to 5000.
        /// </summary>
        private int Tmin = 2500;

        private int rtcp_bw = 5000;

        public RtcpMembers()
        {
            rtcp_average_packet_size = 0;
            rnd = new Random();
            rtcpMemberTable = new List<rtcp_member_item>();
        }

        public void RTCPPacketSize(int size)
        {
            // Running average that gives each new packet a weight of 1/16, in integer arithmetic.
            // Example: starting from 0, a 160-byte packet gives 10, and a second one gives 10 +
            // 150/16 = 19.
            rtcp_average_packet_size = ((size / 16) + ((15 * rtcp_average_packet_size) / 16));
        }

        public void CheckSSRC(uint ssrc, bool sender)
        {
            CheckSSRC(ssrc, sender, false);
        }

        /// <summary>
        /// Finds the member by a linear search. A known SSRC has its sender flag and last-seen time
        /// refreshed, and the edited copy is stored back at the same index. An unknown SSRC is
        /// appended, so this method never adds a second entry for an SSRC that is already in the
        /// table.
        /// </summary>
        private void CheckSSRC(uint ssrc, bool sender, bool updateBye)
        {
            bool add = true;
            for (int i = 0; i < rtcpMemberTable.Count; i++)
            {
                if (rtcpMemberTable[i].ssrc == ssrc)
                {
                    rtcp_member_item item = rtcpMemberTable[i];
                    item.sender = sender;
                    item.last_seen = DateTime.Now;
                    if (updateBye)
                    {
                        item.bye_received = item.last_seen;
                    }
                    rtcpMemberTable[i] = item;
                    add = false;
                    break;
                }
            }

            if (add)
            {
                rtcp_member_item item = new rtcp_member_item();
                item.ssrc = ssrc;
                item.sender = sender;
                item.last_seen = DateTime.Now;
                if (updateBye)
                {
                    item.bye_received = item.last_seen;
                }
                else
                {
                    item.bye_received = DateTime.MinValue;
                }

                rtcpMemberTable.Add(item);
            }
        }

        public void ByeReceived(uint ssrc)
        {
            // A BYE also marks the member as a non-sender and stamps its BYE time, which CleanUp
            // then uses to drop it once five seconds have passed.
            CheckSSRC(ssrc, false, true);
        }

        public void CleanUp()
        {
            List<rtcp_member_item> item_list = new List<rtcp_member_item>();
            DateTime now = DateTime.Now;
            for (int i = 0; i < rtcpMemberTable.Count; i++)
            {
                TimeSpan timeFromLast = now - rtcpMemberTable[i].last_seen;
                // An entry is kept only if it was seen within 15 s as a sender or within 40 s as a
                // non-sender. An entry that sent a BYE is also kept only during the first 5 s
                // after it, and every other entry is left out of the rebuilt list.
                if ((rtcpMemberTable[i].sender && timeFromLast.TotalSeconds < 15.0) ||
                     (!rtcpMemberTable[i].sender && timeFromLast.TotalSeconds < 40.0))
                {
                    if (rtcpMemberTable[i].bye_received != DateTime.MinValue)
                    {
                        TimeSpan fromBye = now - rtcpMemberTable[i].bye_received;
                        if (fromBye.TotalSeconds < 5.0)
                        {
                            item_list.Add(rtcpMemberTable[i]);
                        }
                    }
                    else
                    {
                        item_list.Add(rtcpMemberTable[i]);
                    }

                }
            }
            rtcpMemberTable = item_list;
        }

        public int TransmissionInterval(bool bImSender)
        {
            int deterministic_interval = 0;
            int n = 1;
            // With an empty table the ratio is 0/0, which is NaN and fails this test, so the else
            // branch runs with n = 0 and Tmin alone sets the result. Otherwise, when senders make
            // up at most a quarter of the members, senders share a quarter of the bandwidth and
            // receivers share the rest.
            if ((double)NumberOfSenders() / (double)rtcpMemberTable.Count <= 0.25)
            {
                if (bImSender)
                {
                    deterministic_interval = (int)(rtcp_average_packet_size / (rtcp_bw * 0.25));
                    n = NumberOfSenders();
                }
                else
                {
                    deterministic_interval = (int)(rtcp_average_packet_size / (rtcp_bw * 0.75));
                    n = rtcpMemberTable.Count - NumberOfSenders();
                }
            }
            else
            {
                deterministic_interval = rtcp_average_packet_size / rtcp_bw;
                n = rtcpMemberTable.Count;
            }

            int retVal = Math.Max(Tmin, n * deterministic_interval);

            // The base value is spread uniformly over [0.5, 1.5) of itself and divided by e - 1.
            // Example: with Tmin at 2500 and an average size small enough that the product stays
            // under it, the result falls between about 727 and 2182.
            return (int)(rnd.Next((int)(retVal * 0.5), (int)(retVal * 1.5)) / (Math.E - 1));
        }

        public void SetSent()
        {
            Tmin = 5000;
        }

        private int NumberOfSenders()
        {
            int retVal = 0;
            for (int i = 0; i < rtcpMemberTable.Count; i++)
            {
                if (rtcpMemberTable[i].sender)
                    retVal++;
            }
            return retVal;
        }
    }
}
