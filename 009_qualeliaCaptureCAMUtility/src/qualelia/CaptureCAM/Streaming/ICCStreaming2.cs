/*
 * Declares a WCF service contract whose [OperationContract] methods become calls on the client
 * proxy. A started live session's SessionId is what KeepSessionAlive and EndSession later take,
 * together with the same camera id.
 */
using System;
using System.ServiceModel;

namespace qualelia.CaptureCAM.Streaming
{
    /// <summary>Live and recorded streaming sessions of the recording server (service "CCStreaming").</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCStreaming2
    {
        [OperationContract]
        CCStreamingInfo GetCameraStreamInfo(string cameraId);

        [OperationContract]
        CCLiveStreamInfo StartLiveSession(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, string username, string password);

        /// <summary>
        /// Same request as StartLiveSession, but the credentials come as one LoginData.
        /// </summary>
        [OperationContract]
        CCLiveStreamInfo StartLiveSessionV4(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, LoginData logindata);

        [OperationContract]
        void KeepSessionAlive(string cameraId, int sessionId, bool bKeyFrameOnly);

        [OperationContract]
        void EndSession(string cameraId, int sessionId);

        [OperationContract]
        bool IsAlternativeLiveStreamReady(string altStreamId);
    }
}
