using System;

namespace qualelia.OnvifLib.Rtp
{
    // Calculation of Jitter between a sender and receiver
    // used for statistics, can be used for dynamical lowering of video quality 
    internal class RTPPacketJitter
    {
        #region Private members
        int transit;                        // difference between sender and receiver
        int previousTransit;                // previous difference
        bool hasPreviousTransit;            // previous difference is known
        double jitter;                      // result
        #endregion

        #region Constructor
        public RTPPacketJitter()
        {
            this.transit = 0;
            this.previousTransit = 0;
            this.jitter = 0;
        }
        #endregion

        #region Public methods
        // Note: should be called in the same thread
        // Parameters:
        // nowTimestamp - timestamp of the receiving PC
        // packetTimestamp - sender timestamp in the packet
        public void Arrival(long nowTimestamp, uint packetTimestamp)
        {
            // Both timestamps must be in the same clock units. The result is cast to int, so only
            // differences are meaningful.
            transit = (int)(nowTimestamp - packetTimestamp);
            if (!hasPreviousTransit)
            {
                previousTransit = transit;
                hasPreviousTransit = true;
            }
            Int32 difference = transit - previousTransit;
            previousTransit = transit;

            if (difference < 0)
                difference = -difference;

            // Running estimate with gain 1/16: with jitter 0 and a difference of 32, the jitter
            // becomes 2.
            this.jitter += (1.0 / 16.0) * ((double)difference - this.jitter);
        }
        #endregion

        #region Public accessors
        public uint Jitter { get { return (uint)this.jitter; } }
        #endregion
    };
}
