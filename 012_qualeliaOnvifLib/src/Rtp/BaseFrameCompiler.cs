namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// Base class for H264FrameComilier and Mpeg4FrameCompiler
    /// </summary>
    public abstract class BaseFrameCompiler
    {
        /// <summary>
        /// The state flags are set by derived compilers. FrameAvailable reflects only Finish().
        /// </summary>
        protected bool lastUnitReceived = false;
        protected bool bKeyFrame = false;
        protected bool bFinished = false;
        /// <summary>
        /// The pool is passed in so that a derived compiler can free the segments it allocated from
        /// the pool.
        /// </summary>
        internal abstract void Clear(BufferPool pool);
        internal abstract void Add(long sequenceNr, byte[] bytes, uint payloadOffset, bool bPadding, bool bMarker, BufferPool bufferPool);
        internal abstract uint GetLostPacketsAndFrameSize(out int framesize);
        internal abstract void WriteFrame(byte[] buffer, int dataOffset, byte[] sps, byte[] pps, BufferPool pool);

        /// <summary>
        /// Returns true if the frame compiler is ready with processing the frame
        /// </summary>
        public bool FrameAvailable => bFinished;

        public bool LastPacketReceived => lastUnitReceived;

        public void Finish() => bFinished = true;

        /// <summary>
        /// Returns true if the packed is a single NAL type 5 (Instantaneous Decoding Refresh)
        /// According to the live555 FAQ this usually indicates an I frame
        /// http://live555.com/liveMedia/faq.html#partialframes
        /// </summary>
        public bool IsKeyFrame => bKeyFrame;

        internal abstract int Width { get; }

        internal abstract int Height { get; }
    }
}
