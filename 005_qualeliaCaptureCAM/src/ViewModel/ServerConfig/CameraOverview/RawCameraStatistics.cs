using System.Runtime.InteropServices;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview
{
    /// <summary>
    /// Fixed head of the camera statistics a server sends (CCDiagnoseType.CameraStatistics):
    /// frame rate and bit rate, each current, average, maximum and minimum; the history floats
    /// follow it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RawCameraStatistics
    {
        public float FpsCurrent;
        public float FpsAvg;
        public float FpsMax;
        public float FpsMin;
        public float BitrateCurrent;
        public float BitrateAvg;
        public float BitrateMax;
        public float BitrateMin;
    }
}
