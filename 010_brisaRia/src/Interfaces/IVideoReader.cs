using System;
using System.Collections.Generic;
using qualelia.CaptureCAM.Data;

namespace brisaRia.Interfaces
{
    /// <summary>Reads the recorded frames of one camera; each frame handed out is released by the taker.</summary>
    public interface IVideoReader
    {
        /// <summary>Replay rights of the user reading (bit 0: may replay).</summary>
        void SetRights(uint rights);
        VideoFormat GetFormat();
        /// <summary>Moves to the key frame at or before time and returns up to maxFramesCount frames from there.</summary>
        List<CVideoFrame> Goto(DateTime time, int maxFramesCount = 1);
        /// <summary>The next frames; eos is set when the recording ends.</summary>
        List<CVideoFrame> Next(int maxFramesCount, ref bool eos);
        void CloseReader();
    }
}
