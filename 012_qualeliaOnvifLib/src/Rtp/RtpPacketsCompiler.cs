/*
 * Assembles RTP packet payloads into video frames, with one frame compiler per RTP timestamp in a
 * concurrent dictionary. AddBytes extends the 16-bit sequence number with a wrap count, finds or
 * creates the frame for the packet's timestamp, and forces older frames outside the delay window
 * to finish. It signals the AutoResetEvent whenever a frame finishes. The consumer calls
 * FrameAvailable to inspect the oldest frame and WriteFrame to copy it out and remove it. Frames
 * with lost packets are dropped and counted. All frames share one buffer pool, and when that pool
 * allocates a new block the oldest frames are trimmed.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using qualelia.Logging;

namespace qualelia.OnvifLib.Rtp
{
    // The RTP packets compiler
    // Collect RTP payloads into a frame
    internal class RtpPacketsCompiler
    {
        #region Public members
        /// <summary>
        /// Selects which frame compiler AddBytes creates; for any other value no frame is created
        /// and the packet is ignored.
        /// </summary>
        public enum RtpPayloadType
        {
            H264 = 0,
            Mpeg4 = 1,
        };
        #endregion

        #region Private members
        bool extendedLogging;
        /// <summary>
        /// Holds the smallest dictionary key after overflow handling. While it is still zero, an
        /// overflow only records the minimum and drops nothing.
        /// </summary>
        long timestampToCheck;
        BufferPool bufferPool;
        String logPrefix;
        RtpPayloadType payloadType;
        /// <summary>
        /// Number of times the 16-bit sequence number has wrapped; it forms the upper half of the
        /// extended sequence number.
        /// </summary>
        private int WrapAroundCounter { get; set; }
        byte[] sps;
        byte[] pps;
        AutoResetEvent onVideoFrameLocal = null;
        /// <summary>
        /// Compared with differences of RTP timestamps, so it is measured in RTP timestamp units,
        /// not milliseconds.
        /// </summary>
        int delayWaitingPacketsArrival;
        DateTime dtLastReportLostFramesDetected;
        uint packetsLostSinceLastReport;
        Int32 timePeriodBetweenFramesInMs;
        DateTime dtPreviousFrame;
        /// <summary>
        /// Keyed by RTP timestamp, so the minimum key is the oldest frame and the next one to
        /// present.
        /// </summary>
        ConcurrentDictionary<Int64, BaseFrameCompiler> dictFrames;
        uint extendedHighestSeqNr;
        uint cumulativeNrLostPackets;
        /// <summary>
        /// Snapshot taken when CumulativeNumberPacketsLost is read; FractionLost is measured
        /// against it.
        /// </summary>
        uint previousCumulativeNrLostPackets;
        int width, height; //Resolution of incoming video
        #endregion

        #region Constructor
        public RtpPacketsCompiler(byte[] spsParam,
                                    byte[] ppsParam,
                                    AutoResetEvent onVideoFrame,
                                    RtpPayloadType payloadType,
                                    String logPrefix,
                                    int delayWaitingPacketsArrival,
                                    bool withLogging)
        {
            this.payloadType = payloadType;
            this.logPrefix = logPrefix;
            this.delayWaitingPacketsArrival = delayWaitingPacketsArrival;
            this.extendedLogging = withLogging;
            this.cumulativeNrLostPackets = 0;
            this.previousCumulativeNrLostPackets = 0;
            this.extendedHighestSeqNr = 0;
            this.sps = spsParam;
            this.pps = ppsParam;
            this.onVideoFrameLocal = onVideoFrame;
            this.WrapAroundCounter = 0;
            this.timePeriodBetweenFramesInMs = 0;
            this.dtPreviousFrame = DateTime.MinValue;
            this.dictFrames = new ConcurrentDictionary<Int64, BaseFrameCompiler>();
            this.timestampToCheck = 0;
            this.bufferPool = new BufferPool(logPrefix, false, 1);
            // Each new pool block means frames are piling up, so the handler drops old frames to
            // free buffers.
            this.bufferPool.OnNewBlockAllocated += bufferPool_OnNewBlockAllocated;
            this.dtLastReportLostFramesDetected = DateTime.Now;
        }

        // trigger on overlow of Buffer Pool; clear all frames without get part of stream
        private void bufferPool_OnNewBlockAllocated()
        {
            if (this.dictFrames == null)
                return;

            lock (this.dictFrames)
            {
                if (this.dictFrames.Count > 0)
                {
                    // Trimming needs an earlier recorded minimum; the first overflow falls through
                    // and only records it.
                    if (this.timestampToCheck != 0 && TryGetMinTimestamp(out this.timestampToCheck))
                    {
                        int nDerelictFrames = this.dictFrames.Count;
                        const int maxNumNotDerelictFrames = 2;

                        // Example: with 5 frames pending, 3 are dropped, each time taking the
                        // current smallest timestamp, and the 2 newest stay.
                        if (nDerelictFrames > maxNumNotDerelictFrames)
                        {
                            nDerelictFrames -= maxNumNotDerelictFrames;
                            qualeliaLogger.DebugFormat("{0}. RTP Buffer pool overflow! There are too much ({1}) derelict frames, they are will be dropped.", this.logPrefix, nDerelictFrames);

                            BaseFrameCompiler frame = null;
                            for (; nDerelictFrames > 0; nDerelictFrames--)
                            {
                                if (!TryGetMinTimestamp(out this.timestampToCheck))
                                    break;
                                if (this.dictFrames.TryRemove(this.timestampToCheck, out frame))
                                    frame.Clear(this.bufferPool);
                            }
                        }
                    }
                    // Refreshes the recorded minimum after the trim, or zero if the dictionary
                    // became empty.
                    TryGetMinTimestamp(out this.timestampToCheck);
                }
            }
        }

        // get the smallest rtp timestamp (corresponds to first frame on the bufferPool array)
        private bool TryGetMinTimestamp(out long min)
        {
            // Min throws on an empty key set; that case is turned into false with min set to 0.
            try
            {
                min = this.dictFrames.Keys.Min();
                return true;
            }
            catch (Exception)
            {
                min = 0;
                return false;
            }
        }
        #endregion

        #region Public methods
        //Clear all internal buffers.
        public void Clear()
        {
            // Frames are removed oldest first, and each returns its buffers to the pool before the
            // pool itself is cleared.
            if (this.dictFrames != null)
            {
                BaseFrameCompiler frame = null;
                lock (dictFrames)
                {
                    while (dictFrames.Count > 0)
                    {
                        long timestamp = dictFrames.Keys.Min();
                        if (dictFrames.TryRemove(timestamp, out frame))
                            frame.Clear(bufferPool);
                    }
                }
            }
            this.bufferPool.Clear();
        }

		//Add the current packet to the payload
		public void AddBytes(byte[] packetBytes, 
                             uint sequenceNumber, 
                             long packetTimestamp, 
                             bool bMarker,
                             uint payloadOffset,
                             bool bPadding,
                             bool bitStreamWithStartCode) //The first 4 bytes are not needed for ffmpeg to decode a frame.
        {
            // Start of Wraparound calculation
            uint highestLowSeqNr = this.extendedHighestSeqNr & 0xFFFF;
            int wrapCount = WrapAroundCounter;
            // Example: with a highest low part of 65530, sequence 3 is 65527 lower, more than
            // 0x8000, so the counter rises. With a highest low part of 3, sequence 65534 uses the
            // counter minus one.
            if (sequenceNumber < highestLowSeqNr && highestLowSeqNr - sequenceNumber > 0x8000)
                wrapCount = ++WrapAroundCounter;
            else if (sequenceNumber > highestLowSeqNr && sequenceNumber - highestLowSeqNr > 0x8000 && WrapAroundCounter > 0)
                wrapCount--;
            // Sequence numbers are 16 bits, so the wrap count goes into the upper half. Example:
            // after one wrap, sequence 5 gives (1 << 16) + 5 = 65541. A wrap is counted when the
            // sequence number jumps back by more than half the range from the highest one seen,
            // and a late packet from before the wrap keeps the previous wrap count.
            uint ui32ExtendedSeqNrOfLastPacket = ((uint)(wrapCount << 16)) + sequenceNumber;
            // The highest value only moves forward, so late or reordered packets never lower it.
            if (this.extendedHighestSeqNr < ui32ExtendedSeqNrOfLastPacket)
                this.extendedHighestSeqNr = ui32ExtendedSeqNrOfLastPacket;
            // End of Wraparound calculation

            BaseFrameCompiler frame = null;
            // The same lock guards the overflow handler and Clear, so frames are not created or
            // trimmed at the same time.
            lock (dictFrames)
            {
                if (!dictFrames.TryGetValue(packetTimestamp, out frame))
                {
                    DateTime now = DateTime.Now;
                    // The gap is measured only when a new timestamp first appears and is averaged
                    // with the previous value. Example: gaps of 40 and 20 ms give 30 ms.
                    if (dtPreviousFrame != DateTime.MinValue)
                    {
                        if (timePeriodBetweenFramesInMs == 0)
                            timePeriodBetweenFramesInMs = (int)(now - dtPreviousFrame).TotalMilliseconds;
                        else
                            timePeriodBetweenFramesInMs = (timePeriodBetweenFramesInMs + (int)(now - dtPreviousFrame).TotalMilliseconds) / 2;
                    }
                    dtPreviousFrame = now;

                    BaseFrameCompiler badFrame = null;
                    // Any pending frame whose timestamp is at least the delay away from the new
                    // packet is finished even if packets are missing, and the consumer is
                    // signalled. The frame stays in the dictionary until FrameAvailable drops it
                    // or WriteFrame takes it.
                    foreach (Int64 ts in dictFrames.Keys)
                    {
                        // By that technique we trying to synchronize stream with payloads
                        if (Math.Abs(packetTimestamp - ts) >= delayWaitingPacketsArrival)
                        {
                            if (dictFrames.TryGetValue(ts, out badFrame))
                            {
                                badFrame.Finish();
                                onVideoFrameLocal.Set();
                            }
                        }
                    }

                    // SPS and PPS lengths tell the H264 compiler how much room to reserve; a null
                    // parameter counts as length 0.
                    if (payloadType == RtpPayloadType.H264)
                        frame = new H264FrameCompiler(sps == null ? (short)0 : (short)sps.Length,
                                                pps == null ? (short)0 : (short)pps.Length);
                    else if (payloadType == RtpPayloadType.Mpeg4)
                        frame = new Mpeg4FrameCompiler(extendedLogging);

                    if (frame != null)
                        dictFrames.TryAdd(packetTimestamp, frame);
                }
            }

            // Adding to the frame happens after the lock is released.
            if (frame != null)
            {
                frame.Add(ui32ExtendedSeqNrOfLastPacket,
                          packetBytes,
                          payloadOffset,
                          bPadding,
                          bMarker,
                          bufferPool);

                // Only positive sizes are kept, so packets that carry no resolution leave the last
                // known values unchanged.
                if (frame.Width > 0)
                    width = frame.Width;
                if (frame.Height > 0)
                    height = frame.Height;

                int dataSize;
                // A frame finishes early as soon as its marker packet has arrived and no sequence
                // gaps remain.
                if (frame.LastPacketReceived && frame.GetLostPacketsAndFrameSize(out dataSize) == 0)
                {
                    frame.Finish();
                    onVideoFrameLocal.Set();
                }
            }
        }

        // Returns approximate number of frames per second
        public int MeasuredFrameRate
        {
            // Integer division. Example: a 40 ms average gives 25 fps, and the rate stays 0 until
            // a second timestamp has been seen.
            get { return timePeriodBetweenFramesInMs == 0 ? 0 : 1000 / timePeriodBetweenFramesInMs; }
        }

        // Check if a frame is available for presentation
        public bool FrameAvailable(out bool bKeyFrame, out long timestamp, out int frameSize)
        {
            bKeyFrame = false;
            timestamp = 0;
            frameSize = 0;

            BaseFrameCompiler frame = null;
            // Only the oldest frame is examined. A newer complete frame waits until the oldest one
            // is finished, either by its marker or by the delay window in AddBytes.
            while (this.dictFrames != null)
            {
                frame = null;

                if (this.dictFrames.Count == 0)
                    break;

                // min timestamp frame is the first one that must be displayed
                timestamp = this.dictFrames.Keys.Min();

                if (!this.dictFrames.TryGetValue(timestamp, out frame))
                    break;

                if (!frame.FrameAvailable)
                    break;

                bKeyFrame = frame.IsKeyFrame;
                uint nrLostFramesInSeq = frame.GetLostPacketsAndFrameSize(out frameSize);
                this.cumulativeNrLostPackets += nrLostFramesInSeq;
                this.packetsLostSinceLastReport += nrLostFramesInSeq;

                // A complete frame stays in the dictionary; the caller is expected to take it with
                // WriteFrame using the returned timestamp.
                if (nrLostFramesInSeq == 0)
                    return true;

                // Frames with losses are discarded, and the loop moves on to the next oldest
                // frame.
                RemoveFrame(timestamp);

                DateTime now = DateTime.Now;
                TimeSpan ts = now - this.dtLastReportLostFramesDetected;
                const double reportInterval = 60;
                // Losses are reported at most once per 60 seconds, and only when a lossy frame is
                // dropped. The hint is added above one lost packet per second. Example: 90 lost
                // over 61 seconds is about 1.48 per second.
                if (ts.TotalSeconds > reportInterval)
                {
                    const double coef = 1.0;
                    qualeliaLogger.DebugFormat("{0}. There are {1} lost packets detected since {2}.{3}",
                                            this.logPrefix,
                                            this.packetsLostSinceLastReport,
                                            this.dtLastReportLostFramesDetected.ToString("dd MMM HH:mm:ss.fff"),
                                            (float)this.packetsLostSinceLastReport / ts.TotalSeconds > coef ? " Please check network stability and overload." : string.Empty);

                    this.dtLastReportLostFramesDetected = now;
                    this.packetsLostSinceLastReport = 0;
                }
            }
            return false;
        }

        // Fills given buffer with prepared for decode frame bytes
        public void WriteFrame(byte[] buffer, int dataOffset, long timestamp)
        {
            // Expects a timestamp from a FrameAvailable call that returned true. If that timestamp
            // is no longer present, nothing is written.
            BaseFrameCompiler frame = null;
            if (dictFrames.TryRemove(timestamp, out frame))
                frame.WriteFrame(buffer, dataOffset, sps, pps, bufferPool);
        }

        public void RemoveFrame(long timestamp)
        {
            BaseFrameCompiler frame = null;
            if (dictFrames.TryRemove(timestamp, out frame))
                frame.Clear(bufferPool);
        }
        #endregion

        #region Public accessors
        public uint ExtendedHighestSequenceNumberReceived   { get { return this.extendedHighestSeqNr; } }
        /// <summary>
        /// Reading this property records a snapshot, so a later FractionLost gives the losses since
        /// that read. Example: 300 at the read and 310 later gives 10. The result keeps only the
        /// low 8 bits.
        /// </summary>
        public uint CumulativeNumberPacketsLost             { get { this.previousCumulativeNrLostPackets = this.cumulativeNrLostPackets; return this.cumulativeNrLostPackets; } }
        public byte FractionLost                            { get { return (byte)(this.cumulativeNrLostPackets - this.previousCumulativeNrLostPackets); } }
        internal int Width                                  { get { return width; } }
        internal int Height                                 { get { return height; } }
        #endregion
    }
}
