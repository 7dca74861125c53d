using System;

namespace qualelia.OnvifLib.Rtsp
{
    /// <summary>
    /// RTSP methods; one value names the request awaiting its reply, several or-ed together the
    /// methods a server lists in its OPTIONS reply (Public header).
    /// </summary>
    [Flags]
    public enum RTSPCommand
    {
        None = 0,
        Options = 1,
        Describe = 2,
        Setup = 4,
        Play = 8,
        Teardown = 16,
        GetParameter = 32,
        SetParameter = 64,
    }
}
