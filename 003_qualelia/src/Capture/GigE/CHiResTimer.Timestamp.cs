using System.Diagnostics;

namespace qualelia.CaptureCAM
{
    internal partial class CHiResTimer
    {
        /// <summary>
        /// The high-resolution counter now (ticks of Stopwatch.Frequency), the timestamp of a frame.
        /// </summary>
        public static long GetCurrentTimestamp()
        {
            return Stopwatch.GetTimestamp();
        }
    }
}
