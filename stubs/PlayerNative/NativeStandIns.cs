// Stand-ins for native parts of the player's DirectShow side (C++ in the product, not here): the
// live and replay source filters and the MP4 muxer the stream sinks hold pointers to, and the few
// native helper functions (GlobalFunctions) that managed code calls. Plain stand-ins that let the player run.
using System;
using System.Runtime.InteropServices;
using qualelia.CaptureCAM;

namespace qualelia.CaptureCAM.Filters
{
    /// <summary>Native live source filter; the stand-in graph reads the sink directly.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CLiveSourceFilter
    {
        private IntPtr sink;
    }

    /// <summary>Native replay source filter; the stand-in graph reads the sink directly.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CReplaySourceFilter
    {
        private IntPtr sink;
    }
}

namespace qualelia.CaptureCAM.Filters.mp4.muxer
{
    /// <summary>Native MP4 muxer of the export graph; the stand-in export writes the file itself.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Mpeg4Mux
    {
        private IntPtr file;
    }
}

/// <summary>Native helper functions called from managed code.</summary>
internal static partial class GlobalFunctions
{
    /// <summary>Frees native memory of a frame buffer.</summary>
    internal static unsafe void jld(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    internal static unsafe bool cds_is_image_adjustment(CDSGraphManager* graph)
    {
        return graph != null && graph->IsImageAdjustmentSupported();
    }

    internal static unsafe void cds_set_orientation(CDSGraphManager* graph, int rotation, bool flip)
    {
        graph->SetOrientation(rotation, flip);
    }
}
