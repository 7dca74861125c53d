/*
 * Wraps one RtspClient session behind a device object. The constructors build the client from a
 * URI and credentials, send OPTIONS and start it. They then poll for up to about 30 seconds for a
 * GOP measurement and copy GOP size, frame rate, dimensions and encoding into cached fields. The
 * Width, Height, FrameRate, GOPSize and EncodingID getters read those caches, so they keep
 * answering after StopStreaming drops the client. StartStreaming can build a new client after a
 * stop, but it refreshes neither the caches nor Connected.
 */
using System;
using System.Diagnostics;
using System.Threading;
using qualelia.Logging;
using qualelia.OnvifLib.Rtsp;
using qualelia.OnvifLib.OnvifWSDL.Media;

namespace qualelia.OnvifLib.Rtsp
{
	public class RTSPDevice
	{
		public RTSPDevice(Uri uri, AutoResetEvent noVideoEvent, AutoResetEvent onVideoFrame, TransportProtocol transportProtocol, string videoStreamType, bool bSecureConnectedTransport, string username, string password, string loggingPrefix, bool bExtLogging, bool skipKeepAliveTimer)
		{
			int iRtspPort = 554;
			if (!uri.IsDefaultPort) iRtspPort = uri.Port;
			string sURIScheme = uri.Scheme;

			extendedLogging = bExtLogging;

			createRTSPdevice(sURIScheme + Uri.SchemeDelimiter + uri.Authority + uri.PathAndQuery, iRtspPort, noVideoEvent, onVideoFrame, transportProtocol, videoStreamType, username, password, loggingPrefix, skipKeepAliveTimer);
		}

		/// <summary>
		/// Uses fixed defaults: port 554, H264, UDP and two AutoResetEvents created here. No caller
		/// holds a handle to them, so none can wait on this device's no-video or new-frame signals.
		/// </summary>
		public RTSPDevice(string uri, string username, string password, string loggingPrefix, bool bExtLogging, bool skipKeepAliveTimer)
		{
			int iRtspPort = 554;
			string sVideoStreamType = "H264";

			TransportProtocol tpConnectionMode = TransportProtocol.UDP;

			AutoResetEvent noVideoDataEvent = new AutoResetEvent(false);
			AutoResetEvent onNewVideoFrameEvent = new AutoResetEvent(false);
			extendedLogging = bExtLogging;
			
			createRTSPdevice(uri, iRtspPort, noVideoDataEvent, onNewVideoFrameEvent, tpConnectionMode, sVideoStreamType, username, password, loggingPrefix, skipKeepAliveTimer);
		}

		/// <summary>
		/// Caches are zeroed first, so a failed connect leaves the numeric properties at 0,
		/// EncodingID empty and Encoding H264. If creating the client or sending OPTIONS throws,
		/// the exception is logged and Connected stays false. When OPTIONS is the call that threw,
		/// the client stays assigned but unstarted, and a later StartStreaming starts it without
		/// sending OPTIONS again.
		/// </summary>
		private void createRTSPdevice(string uri, int portNr, AutoResetEvent noVideoEvent, AutoResetEvent onVideoFrame, TransportProtocol transportProtocol, string videoStreamType, string username, string password, string loggingPrefix, bool skipKeepAliveTimer)
		{
			// cache these. After stopStreaming the client isn't available anymore, but sometimes these values are requested.
			cachedGOPSize = 0;
			cachedFrameRate = 0;
			cachedHeight = 0;
			cachedWidth = 0;
			cachedEncodingId = String.Empty;

			this.encoding = "H264";

			LoginName = username;
			Password = password;

			LoggingPrefix = loggingPrefix;
			bConnected = false;
			try
			{
				if (rtspClient == null)
				{
					// Inside a constructor ForceTrustNonValidCertificates is still false here,
					// because object initializers run only after the constructor returns.
					rtspClient = new RtspClient(uri, portNr, noVideoEvent, onVideoFrame, transportProtocol, this.LoggingPrefix, videoStreamType, this.ForceTrustNonValidCertificates, this.LoginName, this.Password, extendedLogging, skipKeepAliveTimer);
					rtspClient.Options();
				}
			}
			catch (Exception ex)
			{
				qualeliaLogger.DebugFormat("{0}. Exception at RTSPDevice: {1}", this.LoggingPrefix, ex.Message);
				return;
			}

			if (rtspClient != null)
			{
				rtspClient.Start();

				// measure GOP size. Blocking call, might take some time. Check to prevent endless loop.
				Stopwatch stopWatch = new Stopwatch();
				stopWatch.Start();
				// Polls every 50 ms until MeasureGOPSize reports a non-zero size. After 30 s the
				// loop breaks, the values below are cached anyway and Connected is still set to
				// true.
				while (rtspClient.MeasureGOPSize() == 0)
				{
					Thread.Sleep(50);

					if (stopWatch.ElapsedMilliseconds > 30000)
					{
						break;
					}
				}
				stopWatch.Stop();
	

				cachedGOPSize = rtspClient.GOPSize;
				cachedFrameRate = rtspClient.FrameRate;
				cachedHeight = rtspClient.Height;
				cachedWidth = rtspClient.Width;
				cachedEncodingId = rtspClient.EncodingID;

				qualeliaLogger.DebugFormat("{0}. Measured GOP size: {1}", loggingPrefix, cachedGOPSize);

				// Only an EncodingID of exactly MPEG4 switches Encoding; any other value,
				// including an empty one, reports H264.
				if (rtspClient.EncodingID == "MPEG4")
				{
					this.encoding = "MPEG4";
				}
				else
				{
					this.encoding = "H264";
				}

				bConnected = true;
			}
		}

		public string Encoding
		{
			get
			{
				return encoding;
			}
		}

		public int Width
		{
			get
			{
				return cachedWidth;
			}
		}

		public int Height
		{
			get
			{
				return cachedHeight;
			}
		}

		public double FrameRate
		{
			get
			{
				return cachedFrameRate;
			}
		}

		public int GOPSize
		{
			get
			{
				return cachedGOPSize;
			}
		}

		public string LoginName { get; set; }

		public string Password { get; set; }

		public bool ForceUdp { get; set; }

		public bool ForceTrustNonValidCertificates { get; set; }

		public string LoggingPrefix { get; set; }

		public string EncodingID
		{
			get
			{
				return cachedEncodingId;
			}
		}

		/// <summary>
		/// Closes and drops the client but keeps the cached stream values, so the getters keep
		/// their last readings. A repeated call, or a call with no client, does nothing.
		/// </summary>
		public void StopStreaming()
		{
			if (rtspClient == null)
				return;

			rtspClient.Close();
			rtspClient = null;
			bConnected = false;
		}

		public void Close()
		{
			StopStreaming();
		}

		public bool Connected
		{
			get
			{
				return bConnected;
			}
		}

		/// <summary>
		/// An existing client is reused and only started, without OPTIONS; otherwise one is built
		/// as in the Uri constructor. Returns false only when creating the client or OPTIONS
		/// throws.
		/// </summary>
		public bool StartStreaming(Uri uri, AutoResetEvent noVideoEvent, AutoResetEvent onVideoFrame, TransportProtocol transportProtocol, string videoStreamType, bool bSecureConnectedTransport, bool skipKeepAliveTimer)
		{
			try
			{
				int iRtspPort = 554;
				if (!uri.IsDefaultPort) iRtspPort = uri.Port;
				string sURIScheme = uri.Scheme;

				if (rtspClient == null)
				{
					rtspClient = new RtspClient(sURIScheme + Uri.SchemeDelimiter + uri.Authority + uri.PathAndQuery, iRtspPort, noVideoEvent, onVideoFrame, transportProtocol, this.LoggingPrefix, videoStreamType, this.ForceTrustNonValidCertificates, this.LoginName, this.Password, extendedLogging, skipKeepAliveTimer);
					rtspClient.Options();
				}
			}
			catch (Exception ex)
			{
				qualeliaLogger.DebugFormat("{0}. Exception at StartStreaming: {1}", this.LoggingPrefix, ex.Message);
				return false;
			}

			if (rtspClient != null)
			{
				rtspClient.Start();
			}

			return true;
		}

		public bool VideoFrameAvailable(out bool keyFrame, out long timestamp, out int frameSize)
		{
			keyFrame = false;
			timestamp = 0;
			frameSize = 0;

			if (rtspClient == null)
				return false;

			return rtspClient.VideoFrameAvailable(out keyFrame, out timestamp, out frameSize);
		}

		public void GetVideoFrameData(byte[] data, int dataOffset, long timestamp)
		{
			if (rtspClient == null)
				return;

			rtspClient.GetVideoFrameData(data, dataOffset, timestamp);
		}

		public void RemoveVideoFrame(long timestamp)
		{
			if (rtspClient == null)
				return;

			rtspClient.RemoveVideoFrame(timestamp);
		}

		/// <summary>
		/// 90000 is the fallback with no client, the same default RTSPResponse uses for video.
		/// </summary>
		public int GetCameraVideoClockRate()
		{
			if (rtspClient == null)
				return 90000;
			
			return rtspClient.GetVideoClockRate();
		}

		private RtspClient rtspClient = null;
		private string encoding;
		private bool extendedLogging;
		private int cachedGOPSize;
		private double cachedFrameRate;
		private int cachedHeight;
		private int cachedWidth;
		private string cachedEncodingId;
		private bool bConnected;
	}
}
