/*
 * Helpers for the GigE capture code: they turn exceptions and per-result-code counters into log
 * text, look up a GenICam node on an image's node map, log device-discovery failures, copy eBUS
 * device info into a GigEStats record, and handle a MIL fatal-error hook. None of them keeps state
 * of its own; the MIL hook reaches the shared manager singleton to raise the error.
 */
using System;
using System.Collections.Generic;
using System.Text;

using qualelia.Capture.GigE;
using qualelia.Logging;

internal partial class GlobalFunctions
{
    #region user-defined code

    internal static string GetExceptionMessage(System.Exception ex)
    {
        string msg = ex == null ? String.Empty : ex.Message;

        // For eBUS exceptions the plain message is replaced by "(code) description" built from the
        // result.
        PvDotNet.PvException pex = ex as PvDotNet.PvException;
        if (pex != null)
            msg = String.Format("({0}) {1}", pex.Result.CodeString, pex.Result.Description);

        return msg;
    }

    internal static string ResultsToString(System.Collections.Generic.Dictionary<int, UInt32> results, string caption)
    {
        // A null or empty dictionary yields an empty string, so callers can append the result
        // unconditionally.
        if (results != null && results.Count > 0)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(System.Environment.NewLine).Append(caption).Append(":");
            foreach (int code in results.Keys)
            {
                builder.Append(System.Environment.NewLine).Append("\t\t");
                // The int key is cast back to PvResultCode so its enum name is printed, one
                // tab-indented line per entry after the caption.
                builder.Append(((PvDotNet.PvResultCode)code).ToString());
                builder.Append(":\t");
                builder.Append(results[code]);
            }
            return builder.ToString();
        }
        else return string.Empty;
    }

    internal static int GetGenICamNode(Cvb.SharedImg img, string name, ref Cvb.SharedNode node)
    {
        // Returns -1 when the image has no node map handle or the map is invalid; negative codes
        // from NMHGetNodeMap and NMGetNode's result pass through.
        if (!Cvb.Driver.INodeMapHandle.CanNodeMapHandle(img))
            return -1;

        Cvb.SharedNodeMap nm = null;
        int res = Cvb.Driver.INodeMapHandle.NMHGetNodeMap(img, ref nm);
        if (res < 0)
            return res;

        if (!Cvb.GenApi.IsNodeMap(nm))
            return -1;

        // Clearing the ref first keeps a failed lookup from leaving a stale node with the caller.
        node = null;
        return Cvb.GenApi.NMGetNode(nm, name, ref node);
    }

    internal static void LogDiscoveryException(Exception ex)
    {
        qualeliaLogger.LogFormat(Level.Exception, "CVB: exception occurred during device discovery: {0}", ex.Message);
        qualeliaLogger.Log(Level.Debug, ex.StackTrace);
    }

    internal static void LogEBUSDiscoveryException(Exception ex)
    {
        qualeliaLogger.LogFormat(Level.Exception, "eBUS: exception occurred during device discovery: {0}", ex.Message);
    }

    internal static GigEStats ProcessDeviceInfo(PvDotNet.PvDeviceInfoGEV di, string interfaceID)
    {
        // Null device info gives null stats rather than an empty record.
        if (di == null)
            return null;

        GigEStats stats = new GigEStats();

        stats.CameraModel = di.ModelName;
        stats.CameraVendor = di.VendorName;
        stats.IPAddress = di.IPAddress;
        stats.MACAddress = di.MACAddress;
        stats.CameraUsername = di.UserDefinedName;
        stats.NetworkAdapter = interfaceID;

        return stats;
    }

    internal static unsafe int OnMILFatalError(int HookType, int EventId, void* UserDataPtr)
    {
      qualeliaLogger.Log(Level.Exception, qualelia.CaptureCAM.Utility.Localizer.GetString("GigE_MIL_FatalError"));
      CGigEManager.Instance.MILManager.RaiseMilFatalError();
      return 0;
    }

    #endregion
}
