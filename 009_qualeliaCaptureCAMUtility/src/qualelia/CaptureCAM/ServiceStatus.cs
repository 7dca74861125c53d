using System;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// State of the recording server's Windows service as the client sees it; several names are kept
    /// for one state, as the callers use them.
    /// </summary>
    public enum CCServiceStatus
    {
        Invalid = -1,
        StatusNotAvailable = 0,
        NotFound,
        AccessDenied,
        Loading,
        Stopped,
        StartPending,
        StopPending,
        Running,
        SERVICE_STATUS_UNKNOWN = StatusNotAvailable,
        SERVICE_STATUS_HARDSTOP = Stopped,
        SERVICE_STATUS_ONLINE = Running,
        Starting = StartPending,
        Stopping = StopPending,
    }
}
