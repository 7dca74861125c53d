/*
 * Keeps a running interarrival jitter estimate for one RTP stream. Arrival is called once per
 * packet with its local arrival time and its RTP timestamp, and Jitter reports the smoothed value
 * with the fraction dropped.
 */
using System;

namespace qualelia.OnvifLib.Rtp
{
    class RTPPacketJitter
    {
        private long arrivalTimestampPrevious;
        private long timestampPrevious;
        private double jitter;

        public RTPPacketJitter()
        {
            Reset();
        }

        public void Reset()
        {
            arrivalTimestampPrevious = -1;
            jitter = 0;
        }

        public void Arrival(long arrivalTime, uint timestamp)
        {
            // The first packet after Reset only records its times, because there is no earlier
            // packet to compare it with.
            if (arrivalTimestampPrevious != -1)
            {
                // As specified in http://tools.ietf.org/html/rfc3550 6.4.1
                // "Interarrival jitter"
                long d = ((long)arrivalTime - arrivalTimestampPrevious) - ((long)timestamp - timestampPrevious);
                // Each new difference moves the estimate 1/16 of the way. Example: with arrivals
                // 400 apart and timestamps 300 apart, d is 100, and a jitter of 0 becomes 6.25.
                jitter = jitter + (Math.Abs(d) - jitter) / 16;
            }

            arrivalTimestampPrevious = arrivalTime;
            timestampPrevious = (long)timestamp;
        }

        public uint Jitter
        {
            get
            {
                return (uint)jitter;
            }
        }

    }
}
