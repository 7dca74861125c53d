// TEMPORARY placeholders (to be deleted): the recording-server contracts, clients and data (009, branch
// f-server) and qualelia.CaptureCAM.Data (009, branch c-010rtsp) that the player needs, until those land on
// main. Only the members the player calls; the bodies of the clients do nothing useful.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace qualelia.CaptureCAM.Data
{
	public enum FrameType
	{
		I = 0,
		P = 1,
		B = 2,
		KeyFrame = I
	}

	[DataContract]
	public class VideoFormat
	{
		[DataMember] public int Width { get; set; }
		[DataMember] public int Height { get; set; }
		[DataMember] public long FrameDuration { get; set; }
		[DataMember] public int GopSize { get; set; }
		[DataMember] public uint ColorFormat { get; set; }
	}

	public class CVideoFrame
	{
		private int refCount;
		private CVideoFramePool pool;

		public CVideoFrame(byte[] data, int dataOffset, int dataSize, FrameType type, long begin)
		{
			Data = data;
			DataOffset = dataOffset;
			DataSize = dataSize;
			Type = type;
			Begin = begin;
			refCount = 1;
		}

		internal CVideoFrame(CVideoFramePool pool, int capacity)
		{
			this.pool = pool;
			Data = new byte[capacity];
			refCount = 1;
		}

		public byte[] Data { get; set; }
		public int DataOffset { get; set; }
		public int DataSize { get; set; }
		public FrameType Type { get; set; }
		public long Begin { get; set; }
		public bool TimeChanged { get; set; }

		public void AddRef()
		{
			Interlocked.Increment(ref refCount);
		}

		public void Release()
		{
			Interlocked.Decrement(ref refCount);
		}
	}

	public class CVideoFramePool
	{
		public CVideoFramePool(int frameCount, int spareFrames)
		{
		}

		public CVideoFrame GetFrame(int dataSize)
		{
			return new CVideoFrame(this, dataSize);
		}

		public void Close()
		{
		}
	}
}

namespace qualelia.CaptureCAM
{
	using qualelia.CaptureCAM.Data;

	[DataContract]
	public class CCStatus
	{
		[DataMember] public VideoFormat Format { get; set; }
	}

	public enum CCDiagnoseType
	{
		DefaultDisplaySettings
	}

	[DataContract]
	public class DiagnoseRequest
	{
		public DiagnoseRequest(CCDiagnoseType type, int id) { }
		[DataMember] public string CameraId { get; set; }
	}

	[ServiceContract]
	public interface ICCDiagnoseProvider
	{
		[OperationContract] List<byte[]> DoRequest(List<DiagnoseRequest> requests);
	}

	public class CCDiagnoseProviderCached
	{
		public List<byte[]> DoRequest(List<DiagnoseRequest> requests) { throw new NotImplementedException(); }
		public void CloseChannel() { }
	}

	public static class CachedClientFactory
	{
		public static CCDiagnoseProviderCached CreateCachedClient<T>(Guid id, string address) { throw new NotImplementedException(); }
	}

	public class CCCommandClient : IDisposable
	{
		public CCCommandClient(string address) { }
		public int GetServerVersion() { throw new NotImplementedException(); }
		public void Dispose() { }
	}

	public class CCDiagnosticsClient : IDisposable
	{
		public CCDiagnosticsClient(string address) { }
		public List<CCSequence> GetSequences(string cameraId, string nameFilter, long begin, long end) { throw new NotImplementedException(); }
		public bool HasRightV4(LoginData login, string cameraId, uint right) { throw new NotImplementedException(); }
		public bool HasRight(string user, string pwd, string cameraId, uint right) { throw new NotImplementedException(); }
		public void SafeClose() { }
		public void Dispose() { }
	}
}

namespace qualelia.CaptureCAM.Streaming
{
	using qualelia.CaptureCAM.Data;

	[DataContract]
	public class CCStreamingInfo
	{
		[DataMember] public string CameraId { get; set; }
		[DataMember] public int ErrorCode { get; set; }
		[DataMember] public string ErrorMessage { get; set; }
		[DataMember] public CCStatus Status { get; set; }
		[DataMember] public int StreamPortNr { get; set; }
		[DataMember] public int ServerVersion { get; set; }
		[DataMember] public CCLiveStreamData[] LiveStreams { get; set; }
	}

	[DataContract]
	public class CCLiveStreamInfo
	{
		[DataMember] public int ErrorCode { get; set; }
		[DataMember] public string ErrorMessage { get; set; }
		[DataMember] public bool MainstreamAccessDenied { get; set; }
		[DataMember] public int SessionId { get; set; }
		[DataMember] public StreamMode Mode { get; set; }
		[DataMember] public VideoFormat Format { get; set; }
	}

	[ServiceContract]
	public interface ICCStreaming2
	{
		[OperationContract] CCStreamingInfo GetCameraStreamInfo(string cameraId);
		[OperationContract] CCLiveStreamInfo StartLiveSession(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, string username, string password);
		[OperationContract] CCLiveStreamInfo StartLiveSessionV4(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, LoginData logindata);
		[OperationContract] void KeepSessionAlive(string cameraId, int sessionId, bool bKeyFrameOnly);
		[OperationContract] void EndSession(string cameraId, int sessionId);
		[OperationContract] bool IsAlternativeLiveStreamReady(string altStreamId);
	}
}
