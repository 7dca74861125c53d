using System;
using System.Runtime.InteropServices;
using qualelia.CaptureCAM;

/// <summary>
/// The progress part of the exporter: hands the player's export progress (in percent of the
/// requested range) and its end to the native caller and signals its event.
/// </summary>
partial class CManagedExporter
{
    [DllImport("kernel32.dll")]
    static extern bool SetEvent(IntPtr hEvent);

    private long exportStartTime = -1L;

    public unsafe void Progress(long timeCode)
    {
        if (exportStartTime < 0)
            exportStartTime = timeCode;
        long range = exportEndTime - exportStartTime;
        int percent = range > 0 ? (int)Math.Max(0, Math.Min(100, (timeCode - exportStartTime) * 100 / range)) : 0;
        if (pProgress != null)
            pProgress->Progress(percent);
    }

    public unsafe void Finished(bool bSuccess, string error)
    {
        this.error = error;
        if (pProgress != null)
            pProgress->Finished(bSuccess);
        if (hEvent != null)
            SetEvent((IntPtr)hEvent);
    }
}
