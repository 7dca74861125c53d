using System;
using qualelia.CaptureCAM.Data;

namespace brisaRia.Interfaces
{
    public class GeneratedFrameEventArgs : EventArgs
    {
        /// <summary>Milliseconds since the first frame of the stream.</summary>
        public uint Timestamp { get; set; }
        public CVideoFrame Frame { get; set; }
    }
}
