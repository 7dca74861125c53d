using System;
using qualelia.CaptureCAM.Data;

namespace brisaRia.Interfaces
{
    /// <summary>A camera of the host that the RTSP server can stream, live and recorded.</summary>
    public interface IRtspReadyCamera
    {
        string GetCameraName();
        string GetCameraId();
        /// <summary>A new reader of the camera's recordings.</summary>
        IVideoReader GetCameraReader();
        /// <summary>The last live key frame (the taker releases it); null when there is none.</summary>
        CVideoFrame GetKeyFrame();
        /// <summary>Raised for every live frame.</summary>
        event EventHandler<CVideoFrame> LiveFrameReceived;
    }
}
