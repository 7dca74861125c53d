using System;
using System.Collections.Generic;

namespace qualelia.CaptureCAM
{
    // Answers of the server's diagnose provider about its RTSP server and its time
    // synchronisation (CCDiagnoseType.RTSPServerStatus, CC_DIAG_GET_ADAPTERS, CC_DIAG_TIMESYNC).
    // The client reads them after ObjectSerializer decoded them, hence [Serializable].

    /// <summary>Receives the answers to the diagnose requests it asked a server to repeat.</summary>
    public interface IDiagnoseResponseHandler
    {
        void HandleDiagnoseInfo(string serverName, int requestId, List<object> res);
    }

    /// <summary>Diagnose requests are the same request when type and request id are.</summary>
    public class SimpleDiagnoseRequestComparer : IEqualityComparer<DiagnoseRequest>
    {
        public bool Equals(DiagnoseRequest x, DiagnoseRequest y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.Type == y.Type && x.RequestId == y.RequestId;
        }

        public int GetHashCode(DiagnoseRequest obj)
        {
            return obj == null ? 0 : ((int)obj.Type * 397) ^ obj.RequestId;
        }
    }

    [Serializable]
    public enum RTSPStatus
    {
        NotRunning,
        Running,
        Disabled,
        Error
    }

    /// <summary>State of the server's RTSP server.</summary>
    [Serializable]
    public class RTSPServerDiag
    {
        public RTSPStatus Status;
        public int PortNr;
        public string ErrorMessage;
    }

    /// <summary>The network adapters PTP can run on: display names and their NDIS names (same order).</summary>
    [Serializable]
    public class NdisAdaptersList
    {
        public List<string> Names = new List<string>();
        public List<string> NdisNames = new List<string>();
    }

    /// <summary>State of the time synchronisation: offset (ms) and clock adjustment (ppm) against its source.</summary>
    [Serializable]
    public class TimeSyncInfo
    {
        public double OffsetFromSource;
        public double SysClockAdjustment;
        /// <summary>Diagnostics of the source, e.g. <see cref="PTPDiag"/>.</summary>
        public object SourceDiag;
    }

    /// <summary>State of the PTP port (port state 8 = slave) and its message counters.</summary>
    [Serializable]
    public class PTPDiag
    {
        public int PortState;
        public string Status;
        public List<byte[]> ForeignMasterAddress = new List<byte[]>();
        public int BestForeignMasterIndex;
        public int SyncMsgCounter;
        public int FollowupMsgCounter;
        public int DelayReqMsgCounter;
        public int DelayRespMsgCounter;
        public int ManagementMsgCounter;
        public int AnnounceMsgCounter;
        public int PeerDelayReqMsgCounter;
        public int PeerDelayRespMsgCounter;
        public int PeerDelayRespFollowupMsgCounter;
    }
}
