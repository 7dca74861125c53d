/*
 * Connects to a camera's RTSP stream, drives the DESCRIBE, SETUP and PLAY exchange, and passes the
 * RTP and RTCP data that follows to RtpClient and RtcpClient. The control connection is a plain
 * TCP socket for UDP and RTSP transport; for HTTP transport it is a GET and POST pair tied
 * together by a session cookie. The constructor opens that connection and starts a worker thread
 * running ProcessResponses. Start only signals that thread, which sends DESCRIBE; each parsed
 * reply then chooses the next request, so the sequence runs on the worker thread. Only one request
 * is in flight at a time: SendRequest sets waitingForResponseOfTheCommand and the response loop
 * clears it. A keep-alive timer sends GET_PARAMETER or OPTIONS while playing, and Close sends
 * TEARDOWN, stops the thread and releases the connections.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Timers;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;

using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.OnvifLib.Rtp;
using qualelia.OnvifLib.Rtsp.Sdes;
using System.Collections.Generic;

namespace qualelia.OnvifLib.Rtsp
{
	/// <summary>
	/// Holds one RTSP session per instance. Two threads touch its fields: the worker thread and the
	/// keep-alive timer thread. The media properties combine values from the SDP description with
	/// what RtpClient measures from the stream.
	/// </summary>
	class RtspClient
	{
        #region ctor and dtor
		/// <summary>
		/// Static cursor shared by all instances: the even RTP port that InitializeRTPPorts tests
		/// first. It moves up by 2 after each allocation and wraps from HighUdpRTPPort back to
		/// LowUdpRTPPort, so clients created one after another get different port pairs.
		/// </summary>
		private static int startUdpRTPPort = LowUdpRTPPort;
        /// <summary>
        /// Lock for startUdpRTPPort, so that clients built on different threads do not both take
        /// the same pair.
        /// </summary>
        private static object rtpPortInit = new object();

        /// <summary>
        /// UDP ports are reserved before the address is parsed, so an exhausted port range throws
        /// before any connection is made. If the address does not parse, the error is only logged,
        /// and none of the connections, events, timer or worker thread below are created. Otherwise
        /// the control connection is opened synchronously, and any connection exception leaves the
        /// constructor.
        /// </summary>
        public RtspClient(string sourceAddress, int port, AutoResetEvent noVideoEvent, AutoResetEvent onVideoFrame, OnvifWSDL.Media.TransportProtocol transportProtocol, string prefixForLogging, string videoStreamType, bool forceTrustNonValidCertificates, string loginName, string password, bool bExtLogging, bool skipKeepAliveTimer)
        {
            // GetCallingAssembly gives the assembly whose code called this constructor. The
            // User-Agent therefore carries that assembly's version, not the version of the
            // assembly holding this class.
            UserAgent = "qualelia ONVIF lib "  + Assembly.GetCallingAssembly().GetName().Version.ToString();

            extendedLogging = bExtLogging;

            //some cameras like brickcom are unable to handle suppesed 100-continue requests without message body
            //workaround is disabling of 100-continue.
            ServicePointManager.Expect100Continue = false;

            this.loginName = loginName;
            this.password = password;

            bGOPMeasurementStarted = false;
            frameCounter = 0;
            gopSizeCached = 0;

            // Only UDP transport needs local ports; the RTSP and HTTP transports carry RTP
            // interleaved on the control connection.
            if (transportProtocol == OnvifWSDL.Media.TransportProtocol.UDP)
            {
                if (!InitializeRTPPorts())
                    throw new Exception("No free UDP ports pair found for new RTP-RTCP connection.");
            }
			
            logPrefix = prefixForLogging;
            this.videoStreamType = videoStreamType;
            Uri uri;
            if (!Uri.TryCreate(sourceAddress, UriKind.Absolute, out uri))
            {
                qualeliaLogger.LogFormat(Level.Exception, Properties.Resources.RTSPClient_URIParseError, logPrefix, sourceAddress);
            }
            else
            {
                if (!uri.IsDefaultPort)
                    port = uri.Port;
                sourceAddress = string.Format("{0}{1}{2}{3}{4}", uri.Scheme, Uri.SchemeDelimiter, uri.DnsSafeHost, transportProtocol == OnvifWSDL.Media.TransportProtocol.HTTP ? ":" + port : string.Empty, uri.PathAndQuery);

                qualeliaLogger.DebugFormat(logRtspClient, logPrefix, string.Format("URI: {0} ; transport protocol: {1}", sourceAddress, transportProtocol));

                noVideoEventLocal = noVideoEvent;
                onVideoFrameLocal = onVideoFrame;
                portLocal = port;
                transportProtocolLocal = transportProtocol;
                rtspResponse = new RTSPResponse();
                
                //the keep-alive interval is later taken from the timeout reported by the RTSP server
                if (!skipKeepAliveTimer)
                {
                    // The timer starts at once with a 5000 ms period and raises Elapsed on a
                    // thread-pool thread. The handler does nothing until the state is Playing, so
                    // early ticks are harmless.
                    keepAliveTimer = new System.Timers.Timer(5000);
                    keepAliveTimer.Elapsed += keepAliveTimer_Elapsed;
                    keepAliveTimer.Enabled = true;
                }

                rnd = new Random();
                // The first CSeq is random: rnd.Next(18000) yields 0 to 17999, so the first
                // request carries 1 to 18000. Each request method then increments sequenceNumber.
                sequenceNumber = (uint)rnd.Next(18000) + 1;
                sequenceNumberToSend = sequenceNumber;

                srcuri = new Uri(sourceAddress);

                if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.HTTP)
                {
                    CreateHTTPGetAndPostConnections(forceTrustNonValidCertificates);

                    tcpRTSPClient = null;
                }
                else
                {
                    // The TCP control connection is opened here, synchronously; a refused or
                    // unreachable host throws from the constructor. DispatchRTSPStream reads it,
                    // and SendRequest writes to it.
                    tcpRTSPClient = new TcpClient(srcuri.Authority, port);
                    rtspStream = tcpRTSPClient.GetStream();

                    webReqHTTPPost = null;
                    webReqHTTPGet = null;
                    httpGetStream = null;
                    httpPostStream = null;
                }

                sdes = new SessionDescription();

                commandStartEvent = new AutoResetEvent(false);
                stopEvent = new AutoResetEvent(false);
                // The worker thread starts at once and polls the connection every 100 ms, but it
                // sends nothing until Start sets commandStartEvent.
                processResponseThread = new Thread(ProcessResponses);
                processResponseThread.Name = string.Format("{0}. Processing RTSP responses", logPrefix);
                processResponseThread.Start();

                // Records the host part in the response object. That object is later handed to
                // RtpClient and RtcpClient when the SETUP reply arrives.
                rtspResponse.RTPUrl = srcuri.Authority;

                waitingForResponseOfTheCommand = RTSPCommand.None;
            }
        }

        /// <summary>
        /// Sets up HTTP tunnelling. A long-lived GET carries server-to-client bytes, which
        /// DispatchRTSPStream reads from httpGetStream. POSTs carry client requests, and
        /// SendRequest replaces the POST for every request. GetResponse on the GET blocks until the
        /// server answers or the 9000 ms timeout expires, and it throws on failure. Once
        /// acceptNonValidCertificates is set, it stays set for all later requests, including those
        /// built on reconnection.
        /// </summary>
        private void CreateHTTPGetAndPostConnections(bool forceTrustNonValidCertificates)
        {
            if (forceTrustNonValidCertificates)
            {
                qualeliaLogger.DebugFormat(logRtspClient, logPrefix, "Forced to trust self-signed and non-valid certificates!");
                acceptNonValidCertificates = true;
            }

            // A GUID without dashes gives a 32-character hex value. It goes into the
            // x-sessioncookie header of both the GET and the POST so the server can pair them.
            HTTPSessionID = Guid.NewGuid().ToString().Replace("-", "");

            //GET method is used to receive RTSP packets from the server
            webReqHTTPGet = (HttpWebRequest)HttpWebRequest.Create(srcuri);
            InitializeWebRequest(webReqHTTPGet, "GET", 0, HTTPSessionID);
            webRespHTTPGet = (HttpWebResponse)webReqHTTPGet.GetResponse();
            httpGetStream = webRespHTTPGet.GetResponseStream();

            //POST method is used to send RTSP packets to the server
            webReqHTTPPost = (HttpWebRequest)HttpWebRequest.Create(srcuri);
            // This POST declares 32767 bytes but writes no body here. Every real request goes
            // through a new POST created in SendRequest with the exact Base64 length.
            InitializeWebRequest(webReqHTTPPost, "POST", Int16.MaxValue, HTTPSessionID);
            webReqHTTPPost.PreAuthenticate = true;
            webReqHTTPPost.KeepAlive = false;
            //authentication needed. We must send at least once with POST,
            //so that challange from RTSP server could be anwsered
            if (!string.IsNullOrEmpty(loginName))
            {
				// With credentials present, the request is switched to HEAD with zero length so it
				// can be sent without a body. The server's authentication challenge is then
				// handled by HttpWebRequest through Credentials and PreAuthenticate. The response
				// is closed at once.
				webReqHTTPPost.Method = "HEAD";
				webReqHTTPPost.ContentLength = 0;

				using (HttpWebResponse webRespHTTPPost = (HttpWebResponse)webReqHTTPPost.GetResponse())
					webRespHTTPPost.Close();
            }
        }

        /// <summary>
        /// Applies the settings shared by the GET and POST tunnel requests. Credentials are added
        /// only when a login name exists. Buffering and chunking are off, so the declared
        /// ContentLength must match the bytes written. Both timeouts are 9000 ms, which also bounds
        /// each blocking read on the GET stream.
        /// </summary>
        void InitializeWebRequest(HttpWebRequest webReq, string method, int contentLength, string sessionId)
        {
            if (!string.IsNullOrEmpty(loginName))
                webReq.Credentials = new NetworkCredential(loginName, password);
            // The callback accepts every server certificate, for this request only.
            if (acceptNonValidCertificates)
                webReq.ServerCertificateValidationCallback = (d, e, n, s) => true;
			webReq.Method = method;
            webReq.ContentLength = contentLength;
            webReq.SendChunked = false;
            webReq.AllowWriteStreamBuffering = false;

            webReq.KeepAlive = true;
            webReq.Timeout = 9000;
            webReq.ReadWriteTimeout = 9000;

            webReq.ContentType = HTTPContentType;
            webReq.Accept = HTTPAccept;
            // Setting Date to DateTime.MinValue makes HttpWebRequest remove the Date header
            // instead of sending one.
            webReq.Date = DateTime.MinValue;
            webReq.UserAgent = UserAgent;

            // The same session value goes in both x-sessioncookie and Cookie. The Cookie header
            // reads the HTTPSessionID field directly rather than the sessionId argument.
            webReq.Headers.Add(HTTPSessionCookie, sessionId);
            webReq.Headers.Add(HttpRequestHeader.Pragma, HTTPPragmaNoCache);
            webReq.Headers.Add(HttpRequestHeader.Cookie, HTTPSessionID);
        }
        #endregion ctor and dtor

        #region public methods
        /// <summary>
        /// Runs on the timer's thread-pool thread. GET_PARAMETER is preferred when the last OK
        /// reply advertised it, and OPTIONS is the fallback. If neither was advertised, nothing is
        /// sent. If another request is still awaiting its reply, SendRequest drops the keep-alive
        /// silently.
        /// </summary>
        private void keepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (state == States.Playing)
            {
                if ((supportedOptions & RTSPCommand.GetParameter) == RTSPCommand.GetParameter)
                    Get_Parameter();
                else if ((supportedOptions & RTSPCommand.Options) == RTSPCommand.Options)
                    Options();
            }
        }
        #endregion public methods

        #region Client lifetime management
        /// <summary>
        /// Order matters here. The timer is disposed first so that no keep-alive races the
        /// TEARDOWN. TEARDOWN is then written, and stopEvent ends the worker loop on its next wait,
        /// which can come before the TEARDOWN reply is read. The worker runs StopClients on exit,
        /// and the join waits at most 5 seconds. Only after that are the sockets and HTTP objects
        /// closed.
        /// </summary>
        public void Close()
        {
            if (keepAliveTimer != null)
            {
                keepAliveTimer.Dispose();
                keepAliveTimer = null;
            }

            Teardown();

            stopEvent.Set();

            processResponseThread.Join(5000);
            processResponseThread = null;

            if (rtspStream != null)
            {
                try
                {
                    rtspStream.Close();
                }
                catch (Exception) { }
            }

            if (tcpRTSPClient != null)
            {
                try
                {
                    tcpRTSPClient.Close();
                }
                catch (Exception)
                {
                }
            }

            CloseHTTPGetAndPostConnections();
        }

        /// <summary>
        /// Each close sits in its own try, so one failing object does not stop the others from
        /// being released. Aborting the GET request also ends a read blocked on its stream. Only
        /// webRespHTTPGet is set to null; the other fields keep references to closed objects until
        /// the next CreateHTTPGetAndPostConnections.
        /// </summary>
        private void CloseHTTPGetAndPostConnections()
        {
            if (httpGetStream != null)
            {
                try
                {
                    httpGetStream.Close();
                    httpGetStream.Dispose();
                }
                catch (Exception)
                {
                }
            }

            if (httpPostStream != null)
            {
                try
                {
                    httpPostStream.Close();
                    httpPostStream.Dispose();
                }
                catch (Exception)
                {
                }
            }

            if (webReqHTTPPost != null)
            {
                try
                {
                    webReqHTTPPost.Abort();
                }
                catch (Exception)
                {
                }
            }

            if (webRespHTTPGet != null)
            {
                try
                {
                    webRespHTTPGet.Close();
                }
                catch (Exception)
                {
                }
                webRespHTTPGet = null;
            }

            if (webReqHTTPGet != null)
            {
                try
                {
                    webReqHTTPGet.Abort();
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion Client lifetime management

        #region SDP Media properties
		/// <summary>
		/// Returns the encoder name from the SDP. When RtpClient reports a bitstream with start
		/// codes, an "AVC1" name, in any case, is reported as "H264". The result is empty before
		/// DESCRIBE has produced a description.
		/// </summary>
		public string EncodingID
		{
			get
			{
				if (sdes == null)
					return string.Empty;

				string result = sdes.EncoderID;
				if (rtpClient != null && rtpClient.BitStreamWithStartCode)
				{
					if (string.Equals("AVC1", result, StringComparison.OrdinalIgnoreCase))
						return "H264";
				}

				return result;
			}
		}

        /// <summary>
        /// The SDP frame rate is used when it is positive; otherwise the rate RtpClient measured
        /// from timestamps is used. The result is 0 while neither is known.
        /// </summary>
        public double FrameRate
        {
            get
            {
                if (sdes != null)
                {
                    double framerate = sdes.FrameRate;
                    if (framerate > 0)
                        return framerate;

                    if (rtpClient != null)
                        return rtpClient.MeasuredFramerate;
                }

                return 0;
            }
        }

        /// <summary>
        /// The value 640 is treated as the placeholder left by SDP parsing, so the width decoded by
        /// RtpClient replaces it when positive. Example: SDP 640 and RTP 1920 gives 1920. A stream
        /// that really is 640 wide returns RtpClient's value, which should also be 640.
        /// </summary>
        public int Width
        {
            get
            {
                if (sdes == null)
                    return 0;

                int width = sdes.Width;
                if (width == 640) // the default one
                {
                    if (rtpClient != null)
                    {
                        int rtpwidth = rtpClient.Width;
                        if (rtpwidth > 0)
                            return rtpwidth;
                    }
                }

                return width;
            }
        }

        /// <summary>
        /// Same rule as Width, with 480 as the placeholder height.
        /// </summary>
        public int Height
        {
            get
            {
                if (sdes == null)
                    return 0;

                int height = sdes.Height;
                if (height == 480) // the default one
                {
                    if (rtpClient != null)
                    {
                        int rtpheight = rtpClient.Height;
                        if (rtpheight > 0)
                            return rtpheight;
                    }
                }

                return height;
            }
        }

        /// <summary>
        /// Drains RtpClient's frame queue to measure the distance between keyframes; the frames it
        /// removes are lost to other readers. It waits for a keyframe, then counts every later
        /// frame up to and including the next keyframe. Frames K P P P K give 4. The closing
        /// keyframe does not start a new count, so the next measurement waits for a further
        /// keyframe. Progress survives across calls in the fields, and the last completed value is
        /// returned, or 0 before the first one completes.
        /// </summary>
        public int MeasureGOPSize()
        {
            if (rtpClient != null)
            {
                bool keyFrame;
                long timestamp;
                int frameSize;
                while (rtpClient.VideoFrameAvailable(out keyFrame, out timestamp, out frameSize))
                {
                    rtpClient.RemoveVideoFrame(timestamp);
                    if (bGOPMeasurementStarted)
                    {
                        ++frameCounter;
                        if (keyFrame)
                        {
                            bGOPMeasurementStarted = false;
                            gopSizeCached = frameCounter;
                            break;
                        }
                    }
                    else
                    {
                        frameCounter = 0;
                        if (keyFrame)
                        {
                            bGOPMeasurementStarted = true;
                        }
                    }
                } // while (rtpClient.VideoFrameAvailable(out keyFrame, out timestamp, out frameSize)
            }

            return gopSizeCached;
        }

        /// <summary>
        /// The last value from MeasureGOPSize, read without touching the frame queue.
        /// </summary>
        public int GOPSize
        {
            get
            {
                return gopSizeCached;
            }
        }

        #endregion SDP Media properties

        #region RTSP request generation and sending
        /// <summary>
        /// Allows one request at a time: while a reply is pending, a new request is dropped, and a
        /// failed send clears the gate again. In TCP and UDP mode the text is written to the
        /// control socket. In HTTP mode each request is Base64 encoded and sent in a new POST whose
        /// HTTP reply is only logged; the RTSP reply arrives on the GET stream. A failure reading
        /// that POST reply is caught inside, so the command stays pending.
        /// </summary>
        private void SendRequest(string requestBody, RTSPCommand command)
        {
            if (waitingForResponseOfTheCommand != RTSPCommand.None)
                return;
            waitingForResponseOfTheCommand = command;

            byte[] bodyInBytes = System.Text.Encoding.Default.GetBytes(requestBody);

            try
            {
                if (rtspStream != null)
                {
                    rtspStream.Write(bodyInBytes, 0, requestBody.Length);
                }
                else
                {
                    string encodeHTTP = Convert.ToBase64String(bodyInBytes, Base64FormattingOptions.None);
                    byte[] b64bytes = System.Text.Encoding.Default.GetBytes(encodeHTTP);

                    webReqHTTPPost = (HttpWebRequest)WebRequest.Create(srcuri);
                    InitializeWebRequest(webReqHTTPPost, "POST", b64bytes.Length, HTTPSessionID);
                    webReqHTTPPost.PreAuthenticate = true;
                    webReqHTTPPost.KeepAlive = false;

                    // The using block disposes the field's stream when it ends; the field keeps
                    // the reference, which CloseHTTPGetAndPostConnections closes again later.
                    using (httpPostStream = webReqHTTPPost.GetRequestStream())
                    {
                        httpPostStream.Write(b64bytes, 0, b64bytes.Length);
                        httpPostStream.Close();

                        try
                        {
                            HttpWebResponse webRespHTTPPost = (HttpWebResponse)webReqHTTPPost.GetResponse();
                            Stream httpPostResponseStream = webRespHTTPPost.GetResponseStream();
                            qualeliaLogger.DebugFormat("Response: {0}", webRespHTTPPost.StatusDescription);
                            httpPostResponseStream.Close();
                            httpPostResponseStream.Dispose();
                            webRespHTTPPost.Close();
                        }
                        catch (Exception e3)
                        {
                            qualeliaLogger.DebugFormat(logRtspClient, logPrefix, string.Format("Error reading response on RTSP request. {0}", e3.Message));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat(logRtspClient, logPrefix, string.Format("Error sending RTSP request. {0}", e.Message));
                waitingForResponseOfTheCommand = RTSPCommand.None;
            }
        }

        /// <summary>
        /// Returns an empty string until a 401 reply has stored a realm, so the first requests go
        /// out without credentials. For Digest, the uri field and the hash both use CreateRTSPURL
        /// and the given method name. For Basic, the helper's encoded value follows the scheme
        /// name. The string ends with a line break, so callers append it as a complete header.
        /// </summary>
        private string CreateAuthorizationString(string command)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(realmForAuthorization))
            {
                sb.Append("Authorization: ");
                if (authSchemeForAuthorization == RTSPResponse.AuthenticationScheme.Digest)
                {
                    string rtspURL = CreateRTSPURL();
                    sb.AppendFormat("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", response=\"{4}\", algorithm=\"MD5\"",
                                    loginName,
                                    realmForAuthorization, nonceForAuthorization, rtspURL,
                                    HTTPAuthorization.ComputeAuthDigestResponse(loginName, password, realmForAuthorization, command, rtspURL, nonceForAuthorization));
                    sb.AppendLine();
                }
                else if (authSchemeForAuthorization == RTSPResponse.AuthenticationScheme.Basic)
                {
                    sb.AppendFormat("Basic {0}", HTTPAuthorization.ComputeAuthBasicResponse(loginName, password));
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// AppendLine ends each header line with Environment.NewLine. The final bare AppendLine
        /// adds the empty line that ends the header block, and nothing follows it, because no body
        /// is sent.
        /// </summary>
        private string CreateOPTIONSRequest(uint seqNr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("OPTIONS {0} RTSP/1.0", CreateRTSPURL());
            sb.AppendLine();
            sb.AppendFormat("CSeq: {0}", seqNr);
            sb.AppendLine();
            sb.AppendFormat("User-Agent: {0}", UserAgent);
            sb.AppendLine();
            
            sb.Append(CreateAuthorizationString("OPTIONS"));

            if (!string.IsNullOrEmpty(rtspResponse.SessionId))
            {
                sb.AppendFormat("Session: {0}", rtspResponse.SessionId);
                sb.AppendLine();
            }
            sb.AppendLine();

            if (extendedLogging)
                qualeliaLogger.DebugFormat("{0}.{2}====={2}Request:{2}{1}{2}====={2}", logPrefix, sb.ToString(), Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// Asks for the SDP description, which ProcessResponses parses into sdes. Without extended
        /// logging, only the Authorization line is logged. Basic credentials are replaced with
        /// asterisks because they are only encoded; a Digest line is logged as is, since it carries
        /// a hash rather than the password.
        /// </summary>
        private string CreateDESCRIBERequest(uint seqNr)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("DESCRIBE {0} RTSP/1.0", CreateRTSPURL());
            sb.AppendLine();
            sb.AppendFormat("CSeq: {0}", seqNr);
            sb.AppendLine();
            sb.AppendFormat("User-Agent: {0}", UserAgent);
            sb.AppendLine();
            string authString = CreateAuthorizationString("DESCRIBE");
            sb.Append(authString);
            if (!string.IsNullOrEmpty(rtspResponse.SessionId))
            {
                sb.AppendFormat("Session: {0}", rtspResponse.SessionId);
                sb.AppendLine();
            }
            sb.AppendLine("Accept: application/sdp");
            sb.AppendLine();

            if (extendedLogging)
                qualeliaLogger.DebugFormat("{0}.{2}====={2}Request:{2}{1}{2}====={2}", logPrefix, sb.ToString(), Environment.NewLine);
            else
            {
                if (!string.IsNullOrWhiteSpace(authString))
                {
                    authString = authString.Remove(authString.Length - 1, 1);
                    //basic credentials are only encoded, never log them
                    if (authSchemeForAuthorization != RTSPResponse.AuthenticationScheme.Digest)
                        authString = "Authorization: Basic *****";
                    qualeliaLogger.DebugFormat(logRtspClient, logPrefix, "[DESCRIBE REQUEST] " + authString);
                }
            }
            return sb.ToString();
        }

        private string CreateRTSPURL()
        {
            return string.Format("rtsp{0}{1}{2}", Uri.SchemeDelimiter, srcuri.DnsSafeHost, srcuri.PathAndQuery);
        }

        private Uri CombineBaseUriWithControl(Uri baseUri, string controlString)
        {
            // In one of TMs we are checking the control and take it as a base address.
            // But this is wrong. Control attribute should serve to construct control URI with
            // the base URI provided somewhere else (ContentBase or Location or at least - given URL).
            if (controlString != "*") //we assume that parser put a * control into each video media if there is no video control
            {
                Uri controlUri;
                if (Uri.TryCreate(controlString, UriKind.Absolute, out controlUri))
                {//abs. path, we do not have BaseURI to combine with
                    return controlUri;
                }
                else if (baseUri != null)
                {//abs. OR rel. URI, we have base URI to combine with
                    if (Uri.TryCreate(controlString, UriKind.Relative, out controlUri))
                    {
                        if (baseUri.AbsoluteUri.EndsWith("/"))
                            return new Uri(baseUri.AbsoluteUri + controlString);
                        else
                            return new Uri(baseUri.AbsoluteUri + "/" + controlString);
                    }
                    else if (Uri.TryCreate(baseUri, controlString, out controlUri))//abs. path on the same host
                    {
                        return controlUri;
                    }
                }
            }

            return baseUri;
        }

        /// <summary>
        /// Picks the SETUP or PLAY target. The base is Content-Base, then Content-Location, then
        /// the stream URL. The session-level control is applied to the base, and with bVideoOnly
        /// the video media control follows. A media control of "video" under a session control
        /// other than "*" leaves the base as it is. If every parse fails, the plain stream URL is
        /// returned.
        /// </summary>
        private string CreateSetupPlayURL(bool bVideoOnly)
        {
            Uri baseURI = null;
            //[RFC 2326] PLAY/SETUP URI can be * (contentBase) or rel. URL (add to content base) or absolute URL overriding contentbase)
            //we can also try contentLocation as baseURI
            if (!Uri.TryCreate(rtspResponse.ContentBase, UriKind.Absolute, out baseURI))
            {
                if (!Uri.TryCreate(rtspResponse.ContentLocation, UriKind.Absolute, out baseURI))
                {
                    Uri.TryCreate(CreateRTSPURL(), UriKind.Absolute, out baseURI);
                }
            }

            MediaDescription videoMediaDescription;
            if (sdes.GetVideoMedia(out videoMediaDescription))
            {
                string globalControl = videoMediaDescription.Parent.Attribute_Control;
                if (!string.IsNullOrEmpty(globalControl))
                    baseURI = CombineBaseUriWithControl(baseURI, globalControl);

                if (bVideoOnly)
                {
                    string controlString = videoMediaDescription.Attribute_Control;
                    Uri controlUri;
                    if (Uri.TryCreate(controlString, UriKind.Absolute, out controlUri))
                    {//abs. path, we do not have BaseURI to combine with
                        baseURI = controlUri;
                    }
                    else if (!string.IsNullOrEmpty(globalControl) && globalControl != "*" && string.Compare("video", controlString, true) == 0)
                    {
                        //we can't combine it with global control
                    }
                    else
                    {
                        baseURI = CombineBaseUriWithControl(baseURI, controlString);
                    }
                }
            }

            if (baseURI != null)
                return baseURI.AbsoluteUri;
            else
                return CreateRTSPURL();
        }

        /// <summary>
        /// SETUP always targets the video track. For UDP, client_port names the pair reserved in
        /// the constructor, such as 16384-16385. For RTSP and HTTP, interleaved names the channels,
        /// 0-1 until a SETUP reply has set rtpChannel and rtcpChannel. Any other transport gets the
        /// client_port form, although ports are reserved only for UDP.
        /// </summary>
        private string CreateSETUPRequest(uint seqNr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SETUP {0} RTSP/1.0", CreateSetupPlayURL(true));
            sb.AppendLine();
            sb.AppendFormat("CSeq: {0}", seqNr);
            sb.AppendLine();
            sb.AppendFormat("User-Agent: {0}", UserAgent);
            sb.AppendLine();
            sb.Append(CreateAuthorizationString("SETUP"));

            if (!string.IsNullOrEmpty(rtspResponse.SessionId))
            {
                sb.AppendFormat("Session: {0}", rtspResponse.SessionId);
                sb.AppendLine();
            }
            sb.Append("Transport: RTP/AVP");
            if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.UDP)
            {
                sb.AppendFormat(";unicast;client_port={0}-{1}", RTPLocalPort, RTCPLocalPort);
            }
            else if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.RTSP)
            {
                sb.AppendFormat("/TCP;unicast;interleaved={0}-{1}", rtpChannel, rtcpChannel);
            }
            else if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.HTTP)
            {
                sb.AppendFormat("/TCP;unicast;interleaved={0}-{1}", rtpChannel, rtcpChannel);
            }
            else
                sb.AppendFormat(";unicast;client_port={0}-{1}", RTPLocalPort, RTCPLocalPort);

            sb.AppendLine();
            sb.AppendLine();


            if (extendedLogging)
                qualeliaLogger.DebugFormat("{0}.{2}====={2}Request:{2}{1}{2}====={2}", logPrefix, sb.ToString(), Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// The Session header is written even when no id is known yet. With bUseSecondaryURI false,
        /// the target includes the video media control; after each failed PLAY the flag flips, and
        /// the session-level URL is tried instead. Range comes from the session-level SDP range
        /// attribute; otherwise npt=0.000- asks for playback from the start, open-ended.
        /// </summary>
        private string CreatePLAYRequest(uint seqNr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("PLAY {0} RTSP/1.0", CreateSetupPlayURL(!bUseSecondaryURI));
            sb.AppendLine();
            sb.AppendFormat("CSeq: {0}", seqNr);
            sb.AppendLine();
            sb.AppendFormat("User-Agent: {0}", UserAgent);
            sb.AppendLine();
            sb.Append(CreateAuthorizationString("PLAY"));

            sb.AppendFormat("Session: {0}", rtspResponse.SessionId);
            sb.AppendLine();

            MediaDescription videoMediaDescription;
            string range = null;
            if (sdes.GetVideoMedia(out videoMediaDescription))
            {
                range = videoMediaDescription.Parent.Attribute_Range;
            }

            if (string.IsNullOrEmpty(range))
                range = "npt=0.000-";

            sb.AppendFormat("Range: {0}", range);
            sb.AppendLine();
            sb.AppendLine();

            if (extendedLogging)
                qualeliaLogger.DebugFormat("{0}.{2}====={2}Request:{2}{1}{2}====={2}", logPrefix, sb.ToString(), Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// Targets the base stream URL, not the control URL used by SETUP and PLAY.
        /// </summary>
        private string CreateTEARDOWNRequest(uint seqNr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TEARDOWN {0} RTSP/1.0", CreateRTSPURL());
            sb.AppendLine();
            sb.AppendFormat("CSeq: {0}", seqNr);
            sb.AppendLine();
            sb.AppendFormat("User-Agent: {0}", UserAgent);
            sb.AppendLine();
            sb.Append(CreateAuthorizationString("TEARDOWN"));
            sb.AppendFormat("Session: {0}", rtspResponse.SessionId);
            sb.AppendLine();
            sb.AppendLine();

            if (extendedLogging)
                qualeliaLogger.DebugFormat("{0}.{2}====={2}Request:{2}{1}{2}====={2}", logPrefix, sb.ToString(), Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// Carries no Authorization header and no body. A non-OK reply makes ProcessResponses
        /// resend it.
        /// </summary>
        private string CreateSETPARAMETERRequest(uint seqNr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SET_PARAMETER {0} RTSP/1.0", CreateRTSPURL());
            sb.AppendLine();
            sb.AppendFormat("CSeq: {0}", seqNr);
            sb.AppendLine();
            sb.AppendFormat("User-Agent: {0}", UserAgent);
            sb.AppendLine();
            sb.AppendFormat("Session: {0}", rtspResponse.SessionId);
            sb.AppendLine();
            sb.AppendLine();

            if (extendedLogging)
                qualeliaLogger.DebugFormat("{0}.{2}====={2}Request:{2}{1}{2}====={2}", logPrefix, sb.ToString(), Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// Used as the keep-alive while playing. The Authorization header, when present, follows
        /// the Session header, and the request has no body.
        /// </summary>
        private string CreateGETPARAMETERRequest(uint seqNr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("GET_PARAMETER {0} RTSP/1.0", CreateRTSPURL());
            sb.AppendLine();
            sb.AppendFormat("CSeq: {0}", seqNr);
            sb.AppendLine();
            sb.AppendFormat("User-Agent: {0}", UserAgent);
            sb.AppendLine();
            sb.AppendFormat("Session: {0}", rtspResponse.SessionId);
            sb.AppendLine();
            sb.Append(CreateAuthorizationString("GET_PARAMETER"));
            sb.AppendLine();

            if (extendedLogging)
                qualeliaLogger.DebugFormat("{0}.{2}====={2}Request:{2}{1}{2}====={2}", logPrefix, sb.ToString(), Environment.NewLine);
            return sb.ToString();
        }
        #endregion RTSP request generation and sending

        #region RTSPClient management routines
        /// <summary>
        /// Worker loop. WaitAny returns 0 for stop, 1 for start, or WaitTimeout after 100 ms.
        /// Because stop is first in the array, it wins when both events are set. Only a timeout
        /// reads the connection, one DispatchRTSPStream call per pass. Each complete reply updates
        /// the state and sends the next request in the DESCRIBE, SETUP, PLAY chain, resending a
        /// failed request at most twice for the chain commands. StopClients runs when the loop
        /// exits.
        /// </summary>
        private void ProcessResponses()
        {
            bool bRTSPResponseReady = false;
            bool reconnectRTSPstream = false;
            StringBuilder sbResponse = new StringBuilder();

            // Because each timeout leads to a single read, the connection is read at most about
            // once per 100 ms, up to the buffer size each time.
            int timeout = 100;

            int readBufferWriteIndex = 0;
            int readBufferReadIndex = 0;
            bool bReadFromHTTPStream = false;

            AutoResetEvent[] commandEvents = { stopEvent, commandStartEvent };
            // nAuthRepeat counts failed replies in a row across passes. bAuthRepeat marks that the
            // current reply failed and is cleared after each reply is handled.
            int nAuthRepeat = 0;
            bool bAuthRepeat = false;
            bool describeQueued = false;
            while (true)
            {
                int eventIndex = WaitHandle.WaitAny(commandEvents, timeout);

                #region Killing thread
                if (0 == eventIndex)
                {
                    // Stop signal
                    break;
                }
                #endregion Killing thread
                #region Generating and sending RTSP commands on the initial step
                else if (1 == eventIndex)
                {
                    // A start request while another reply is pending is remembered in
                    // describeQueued, which is acted on only after an OPTIONS reply. A start while
                    // already Playing is ignored.
                    if (waitingForResponseOfTheCommand == RTSPCommand.None)
                    {
                        // Out of initial start
                        if (state != States.Playing)
                            Describe();
                    }
                    else
                    {
                        describeQueued = true;
                    }
                }
                #endregion Generating and sending RTSP commands on the initial step
                else
                {
                    #region Reconnecting RTSP stream
                    // Set by DispatchRTSPStream after a read error. Everything is closed, then
                    // reopened to the same host and port, with every exception swallowed. If
                    // reopening fails, the next read fails too, and the reconnect is tried again
                    // on the following pass. Only the transport is reopened here; no RTSP request
                    // is sent as part of it.
                    if (reconnectRTSPstream)
                    {
                        try
                        {
                            if (rtspStream != null)
                            {
                                rtspStream.Close();
                                rtspStream.Dispose();
                            }
                            rtspStream = null;

                            if (tcpRTSPClient != null)
                            {
                                try
                                {
                                    tcpRTSPClient.Close();
                                }
                                catch (Exception) { }

                                tcpRTSPClient = null;
                            }
                            CloseHTTPGetAndPostConnections();
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            //there can be exceptions when Describe and Teardown are waiting each other
                            if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.HTTP)
                                CreateHTTPGetAndPostConnections(false);
                            else
                            {
                                tcpRTSPClient = new TcpClient(srcuri.Authority, portLocal);
                                rtspStream = tcpRTSPClient.GetStream();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        reconnectRTSPstream = false;
                    }
                    #endregion Reconnecting RTSP stream

                    #region Reading what is streaming from the server
                    // DispatchRTSPStream returns true only after a read whose bytes were all
                    // processed. Parsing sbResponse is therefore skipped on empty reads, on errors
                    // and while an RTP packet is incomplete.
                    if (DispatchRTSPStream(ref reconnectRTSPstream, ref sbResponse, ref readBufferWriteIndex, ref readBufferReadIndex, ref bReadFromHTTPStream))
                    {
                        if (sbResponse.Length > 0)
                        {
                            int nMessageLength = sbResponse.Length;
                            // Two replies can arrive in one read, so text is cut before the next
                            // status line. Example: "RTSP/1.0 200 OK\r\nCSeq: 5\r\n\r\nRTSP/1.0
                            // ..." finds "\r\nRTSP" at 26. The length becomes 28, which keeps the
                            // empty line in the first message.
                            int nInterleavedPartIndex = sbResponse.ToString().IndexOf("\r\nRTSP", StringComparison.InvariantCultureIgnoreCase);

                            if (nInterleavedPartIndex != -1)
                            {
                                nMessageLength = nInterleavedPartIndex + 2; //+2 to include "\r\n"
                            }

                            var resp = sbResponse.ToString(0, nMessageLength);
                            try
                            {
                                // When Parse returns false, the text stays in sbResponse and later
                                // reads append to it until a complete reply parses. When parsing
                                // throws, that text is discarded so that the next reply is not
                                // blocked behind it.
                                if (rtspResponse.Parse(resp))
                                {
                                    if (extendedLogging)
                                    {
                                        qualeliaLogger.DebugFormat("{0}.{2}===={2}Response:{2}{1}{2}===={2}", logPrefix, resp, Environment.NewLine);
                                    }

                                    if (waitingForResponseOfTheCommand == RTSPCommand.Describe)
                                    {
                                        if (!extendedLogging)
                                        {
                                            qualeliaLogger.DebugFormat("{0}.{2}===={2}DESCRIBE response:{2}{1}{2}===={2}", logPrefix, resp, Environment.NewLine);
                                        }

                                        // The DESCRIBE body is parsed into sdes by reference,
                                        // which later feeds the SETUP and PLAY URLs and the media
                                        // properties.
                                        rtspResponse.ParseDescribeMessageBody(ref sdes);
                                    }

                                    bRTSPResponseReady = true;
                                    sbResponse.Remove(0, nMessageLength);
                                }
                            }
                            catch (Exception ex)
                            {
                                qualeliaLogger.DebugFormat("Error parsing RTSP message body: {0}", ex);
                                bRTSPResponseReady = false;
                                sbResponse.Remove(0, nMessageLength);
                            }
                        }

                        if (bRTSPResponseReady)
                        {
                            bRTSPResponseReady = false;

                            if (rtspResponse.OK)
                            {
                                supportedOptions = rtspResponse.SupportedOptions;

                                // The keep-alive period becomes 90 % of the server's session
                                // timeout, given in seconds. A timeout of 60 gives 54000 ms. This
                                // is applied on every OK reply that carries a timeout.
                                if (rtspResponse.Timeout > 0)
                                {
                                    if (keepAliveTimer != null)
                                        keepAliveTimer.Interval = rtspResponse.Timeout * 1000 * 0.9; //0.9 overlap ratio
                                    else
                                        qualeliaLogger.LogFormat(Level.Warning, logRtspClient, logPrefix, string.Format("Got timeout value ({0}) while keepAliveTimer is not active.", rtspResponse.Timeout));
                                }

                                switch (waitingForResponseOfTheCommand)
                                {
                                    // A SETUP reply stores the interleaved channel numbers that
                                    // DispatchRTSPStream uses to route frames. RtpClient and
                                    // RtcpClient are created only once. The UDP versions get the
                                    // reserved local ports; the interleaved versions are fed bytes
                                    // through AddBytes instead, and RTCP gets the SSRC from the
                                    // reply.
                                    case RTSPCommand.Setup:
                                        if (state != States.Playing)
                                        {
                                            state = States.Ready;
                                        }

                                        rtpChannel = rtspResponse.RTPChannel;
                                        rtcpChannel = rtspResponse.RTCPChannel;

                                        if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.UDP)
                                        {
                                            if (rtpClient == null)
                                            {
                                                rtpClient = new RtpClient(RTPLocalPort, rtspResponse, srcuri.Authority, noVideoEventLocal, onVideoFrameLocal, logPrefix, videoStreamType, extendedLogging);
                                            }

                                            if (rtcpClient == null)
                                            {
                                                rtcpClient = new RtcpClient(srcuri.Authority, RTCPLocalPort, rtspResponse, rtpClient, logPrefix);
                                            }
                                        }
                                        //RTSP can be TCP or HTTP
                                        else
                                        {
                                            if (rtpClient == null)
                                            {
                                                rtpClient = new RtpClient(rtspResponse, srcuri.Authority, noVideoEventLocal, onVideoFrameLocal, logPrefix, videoStreamType);
                                            }

                                            if (rtcpClient == null)
                                            {
                                                rtcpClient = new RtcpClient(srcuri.Authority, rtspResponse.SSRC, rtpClient, logPrefix);
                                            }
                                        }

                                        break;

                                    // PLAY moves the state to Playing only from Ready. An OK PLAY
                                    // reply in any other state leaves the state unchanged.
                                    case RTSPCommand.Play:
                                        if (state != States.Ready) break;
                                        state = States.Playing;
                                        break;

                                    case RTSPCommand.Teardown:
                                        state = States.Ready;
                                        break;

                                    default:
                                        break;
                                }
                            } // if (rtspResponse.OK)
                            else
                            {
                                // A 401 or stale-nonce reply stores the realm, nonce and scheme,
                                // so every later request carries credentials built from them. Each
                                // failed reply raises nAuthRepeat once, even when the PLAY branch
                                // below also applies.
                                if (rtspResponse.AuthorizationRequired)
                                {
                                    if (rtspResponse.AuthorizationStale)
                                    {
                                        qualeliaLogger.DebugFormat("Stale authentication.{0}", nonceForAuthorization != rtspResponse.Nonce ? " Refreshing 'nonce'." : String.Empty);
                                    }
                                    else
                                    {
                                        qualeliaLogger.DebugFormat("Server requires ({0}) authentication.", rtspResponse.AuthScheme);
                                    }

                                    //change when nonce changes or authorisation type AuthScheme changes
                                    realmForAuthorization = rtspResponse.Realm;
                                    nonceForAuthorization = rtspResponse.Nonce;
                                    authSchemeForAuthorization = rtspResponse.AuthScheme;

                                    if (string.IsNullOrEmpty(loginName) && string.IsNullOrEmpty(password))
                                    {
                                        qualeliaLogger.DebugFormat("Login name and password not provided.");
                                    }

                                    //retry attepmt 3 times at the most
                                    if (!bAuthRepeat)
                                    {
                                        bAuthRepeat = true;
                                        nAuthRepeat++;
                                    }
                                }

                                // Any failed PLAY, authentication or not, flips between the URL
                                // with the track control and the session-level URL for the next
                                // attempt.
                                if (waitingForResponseOfTheCommand == RTSPCommand.Play)
                                {
                                    //attempt to pick the right Play URI (primary or secondary) uses alternating ways
                                    bUseSecondaryURI = !bUseSecondaryURI;
                                    qualeliaLogger.DebugFormat("PLAY command failed. Attempting to repeat command on {0} URI", bUseSecondaryURI ? "secondary" : "primary");

                                    //retry attepmt 3 times at the most
                                    if (!bAuthRepeat)
                                    {
                                        bAuthRepeat = true;
                                        nAuthRepeat++;
                                    }
                                }
                            }

                            // waitingForResponseOfTheCommand is cleared before the next request is
                            // sent, because SendRequest drops requests while it is set. Retry
                            // trace: the first failure sets the count to 1 and resends; the second
                            // sets 2 and resends; the third sets 3, which is not below 3, so the
                            // count is reset and the chain stops, after three attempts in total.
                            switch (waitingForResponseOfTheCommand)
                            {
                                case RTSPCommand.Options:
                                    waitingForResponseOfTheCommand = RTSPCommand.None;
                                    if (bAuthRepeat)
                                    {
                                        //retry attepmt 3 times at the most
                                        if (nAuthRepeat < 3)
                                            Options();
                                        else
                                            nAuthRepeat = 0;
                                    }
                                    else if (describeQueued)
                                    {
                                        nAuthRepeat = 0;
                                        Describe();
                                        describeQueued = false;
                                    }
                                    break;

                                // An OK reply moves on to SETUP. When retries are used up, the RTP
                                // and RTCP clients are stopped but not released; StopClients
                                // releases them when the thread ends.
                                case RTSPCommand.Describe:
                                    waitingForResponseOfTheCommand = RTSPCommand.None;
                                    if (rtspResponse.OK)
                                    {
                                        if (bAuthRepeat && nAuthRepeat < 3)
                                            Describe();
                                        else
                                        {
                                            nAuthRepeat = 0;
                                            Setup();
                                        }
                                    }
                                    else
                                    {
                                        if (bAuthRepeat && nAuthRepeat < 3)
                                            Describe();
                                        else
                                        {
                                            nAuthRepeat = 0;

                                            if (rtcpClient != null)
                                                rtcpClient.Stop();
                                            if (rtpClient != null)
                                                rtpClient.Stop();
                                        }
                                    }
                                    break;

                                case RTSPCommand.Setup:
                                    waitingForResponseOfTheCommand = RTSPCommand.None;
                                    if (rtspResponse.OK)
                                    {
                                        if (bAuthRepeat && nAuthRepeat < 3)
                                            Setup();
                                        else
                                        {
                                            nAuthRepeat = 0;
                                            Play();
                                        }
                                    }
                                    else
                                    {
                                        if (bAuthRepeat && nAuthRepeat < 3)
                                            Setup();
                                        else
                                        {
                                            nAuthRepeat = 0;

                                            if (rtcpClient != null)
                                                rtcpClient.Stop();
                                            if (rtpClient != null)
                                                rtpClient.Stop();
                                        }
                                    }
                                    break;

                                // The last step of the chain: after success, nothing further is
                                // sent and the stream stays in Playing.
                                case RTSPCommand.Play:
                                    waitingForResponseOfTheCommand = RTSPCommand.None;
                                    //retry attepmt 3 times at the most
                                    if (bAuthRepeat && nAuthRepeat < 3)
                                        Play();
                                    else
                                        nAuthRepeat = 0;
                                    break;

                                // Used by GET_PARAMETER and SET_PARAMETER: a failed reply is
                                // answered by resending the request with the credentials just
                                // stored, and the count is cleared afterwards.
                                case RTSPCommand.SetParameter:
                                    waitingForResponseOfTheCommand = RTSPCommand.None;
                                    //retry attepmt 3 times at the most
                                    if (bAuthRepeat && nAuthRepeat < 3)
                                        Set_Parameter();
                                    nAuthRepeat = 0;
                                    break;

                                case RTSPCommand.GetParameter:
                                    waitingForResponseOfTheCommand = RTSPCommand.None;
                                    //retry attepmt 3 times at the most
                                    if (bAuthRepeat && nAuthRepeat < 3)
                                        Get_Parameter();
                                    nAuthRepeat = 0;
                                    break;

                                // Ends the session without any retry and stops both RTP and RTCP
                                // reception.
                                case RTSPCommand.Teardown:
                                    nAuthRepeat = 0;
                                    waitingForResponseOfTheCommand = RTSPCommand.None;
                                    if (rtcpClient != null)
                                        rtcpClient.Stop();
                                    if (rtpClient != null)
                                        rtpClient.Stop();
                                    break;

                                default:
                                    break;
                            }

                            bAuthRepeat = false;
                        } // if (bRTSPResponseReady)
                    }
                    #endregion Reading what is streaming from the server
                }
            }

            StopClients();
        }

        /// <summary>
        /// Compares raw bytes with the ASCII letters of "RTSP". It reads startIndex to
        /// startIndex+3, so the buffer must hold those four bytes.
        /// </summary>
        private bool ItsRTSPpacket(byte[] buffer, int startIndex)
        {
            if (buffer[startIndex] == 'R' && buffer[startIndex + 1] == 'T' && buffer[startIndex + 2] == 'S' && buffer[startIndex + 3] == 'P')
                return true;

            return false;
        }

        /// <summary>
        /// With UDP transport, the control socket carries only RTSP text, which is appended to
        /// sbResponse as it comes. With RTSP and HTTP transport, text and interleaved frames share
        /// the stream. Each frame is '$', a channel byte and a two-byte length, and the payload
        /// goes to RtcpClient or RtpClient. The index arguments are the caller's locals, which
        /// carry a partial frame between calls. The return value is false after an error, an empty
        /// read or a partial frame, so ProcessResponses only parses text after a fully processed
        /// read.
        /// </summary>
        private bool DispatchRTSPStream(ref bool reconnectRTSPstream, ref StringBuilder sbResponse, ref int readBufferWriteIndex, ref int readBufferReadIndex, ref bool bReadFromHTTPStream)
        {
            if (readbuffer == null)
            {
                // The buffer is allocated once, on the first call. Its size is 2048 bytes for UDP,
                // where only RTSP text arrives, and 262144 bytes for interleaved transport, enough
                // for a maximal interleaved frame plus surrounding text.
                readBufferSize = (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.UDP) ? 2048 : 262144;//max 254K TCP-RTSP-RTP packet + several kilobytes of something else = 262144
                readbuffer = new byte[readBufferSize];
            }

            int numBytesRead = 0;
            if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.UDP)
            {
                try
                {
                    if (rtspStream.DataAvailable)
                    {
                        numBytesRead = rtspStream.Read(readbuffer, 0, readBufferSize);
                        sbResponse.Append(System.Text.Encoding.Default.GetString(readbuffer, 0, numBytesRead));
                    }
                }
                catch (Exception e)
                {
                    qualeliaLogger.LogFormat(Level.Exception, Properties.Resources.RTSPClient_UDPStreamReadError, logPrefix, e.Message);
                    qualeliaLogger.DebugFormat(e.StackTrace);

                    reconnectRTSPstream = true;
                    return false;
                }
            }
            else
            {
                try
                {
                    // This is the free space after bytes kept from an incomplete frame. Example:
                    // size 262144 with 1000 bytes kept reads at most 261144 new bytes at index
                    // 1000.
                    int offset = readBufferSize - readBufferWriteIndex;

                    if (transportProtocolLocal == OnvifWSDL.Media.TransportProtocol.RTSP)
                    {
                        if (rtspStream.DataAvailable)
                        {
                            numBytesRead = rtspStream.Read(readbuffer, readBufferWriteIndex, offset);
                        }
                    }
                    else
                    {
                        // HaveResponse turns true once the GET response has arrived. Unlike the
                        // RTSP branch, no availability check is made, so Read waits for data up to
                        // the 9000 ms ReadWriteTimeout; a timeout throws and leads to a reconnect.
                        if (webReqHTTPGet.HaveResponse)
                        {
                            bReadFromHTTPStream = true;
                        }

                        if (bReadFromHTTPStream)
                        {
                            numBytesRead = httpGetStream.Read(readbuffer, readBufferWriteIndex, offset);
                        }
                    }

                    //read less bytes then needed means there is no more data
                    if (numBytesRead < offset)
                        bReadFromHTTPStream = false;

                    if (numBytesRead > 0)
                    {
                        int readBufferEnd = readBufferWriteIndex + numBytesRead;

                        do
                        {
                            // Four bytes is the interleaved header size, so the payload of a frame
                            // starts here. For RTSP text, the search for the end starts at the
                            // same point.
                            int packetWriteIndex = readBufferReadIndex + 4;

                            // A block of text starts with "RTSP", or continues a reply already in
                            // sbResponse when the byte is not '$'. The text runs to the first '$'
                            // that follows a CRLF, which marks the next interleaved frame, or to
                            // the end of the read.
                            if (ItsRTSPpacket(readbuffer, readBufferReadIndex) || (sbResponse.Length > 0 && readbuffer[readBufferReadIndex] != '$'))
                            {//RTSP message (interleaved) or continuation of a pending one
                                packetWriteIndex = Math.Min(packetWriteIndex, readBufferEnd);
                                for (; packetWriteIndex < readBufferEnd; packetWriteIndex++)
                                {
                                    if (readbuffer[packetWriteIndex] == '$' && readbuffer[packetWriteIndex - 2] == '\r' && readbuffer[packetWriteIndex - 1] == '\n')
                                        break;
                                }

                                sbResponse.Append(System.Text.Encoding.Default.GetString(readbuffer, readBufferReadIndex, packetWriteIndex - readBufferReadIndex));
                                readBufferReadIndex = packetWriteIndex;
                            }
                            else
                            {
                                // The two header bytes after the channel give the payload length,
                                // which decides whether the whole frame is already in the buffer.
                                if (readbuffer[readBufferReadIndex] == '$')
                                {
                                    //RTP message (interleaved)
                                    int length = Utilities.ConvertBytesToUInt16(readbuffer, (uint)(readBufferReadIndex + 2));

                                    // Example: read index 0 with length 1400 needs end index 1404.
                                    // With only 1000 bytes read, the frame is incomplete and is
                                    // moved down to wait for more bytes.
                                    if (packetWriteIndex + length <= readBufferEnd)
                                    {
                                        // The channel byte is compared only with the RTCP channel
                                        // from the SETUP reply; any other channel counts as RTP.
                                        if (readbuffer[readBufferReadIndex + 1] == rtcpChannel)
                                        {//it's RTCP
                                            rtcpClient.AddBytes(readbuffer, (uint)packetWriteIndex, length);
                                        }
                                        else
                                        {//it's RTP
                                            rtpClient.AddBytes(readbuffer, packetWriteIndex, length);
                                        }

                                        readBufferReadIndex = packetWriteIndex + length;
                                        continue;
                                    }
                                    else//incomplete RTP packet
                                    {
                                        // The incomplete frame's bytes move to the start of the
                                        // buffer, and the next read appends after them. Returning
                                        // false postpones parsing any text collected in this pass.
                                        int unprocessedBegin = readBufferEnd - readBufferReadIndex;
                                        Buffer.BlockCopy(readbuffer, readBufferReadIndex, readbuffer, 0, unprocessedBegin);
                                        readBufferWriteIndex = unprocessedBegin;
                                        readBufferReadIndex = 0;
                                        return false;
                                    }
                                }
                                else// all the remaining bytes are not processed
                                {
                                    // A byte that is neither text nor '$' leaves the framing
                                    // unknown, so everything left in this read is dropped.
                                    readBufferReadIndex = 0;
                                    readBufferWriteIndex = 0;
                                    break;
                                }
                            }
                        }
                        while (readBufferReadIndex != readBufferEnd);
                        // The whole read was consumed, so the next read starts at index 0.
                        readBufferReadIndex = 0;
                        readBufferWriteIndex = 0;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    qualeliaLogger.LogFormat(Level.Exception, Properties.Resources.RTSPClient_RTSPStreamReadError, logPrefix, e.Message);
                    qualeliaLogger.DebugFormat(e.StackTrace);

                    // Any read error, including a null stream after a failed reconnect, asks
                    // ProcessResponses to rebuild the connection on its next pass.
                    reconnectRTSPstream = true;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs on the worker thread as it exits. RtcpClient is stopped before the RtpClient it was
        /// given, and both fields are cleared, so GetStreamStats and the frame methods then return
        /// their empty results.
        /// </summary>
        private void StopClients()
        {
            if (rtcpClient != null)
            {
                rtcpClient.Stop();
                rtcpClient = null;
            }

            if (rtpClient != null)
            {

                rtpClient.Stop();
                rtpClient = null;
            }
        }
        #endregion RTSPClient management routines

        #region Starting and stopping stream
        /// <summary>
        /// Set only by InitializeRTPPorts, so it stays 0 for transports other than UDP.
        /// </summary>
        private int RTPLocalPort
        {
            get;
            set;
        }

        private int RTCPLocalPort
        {
            get;
            set;
        }

        /// <summary>
        /// Only signals the worker thread, which sends DESCRIBE if no reply is pending and the
        /// session is not playing. The call returns before any request goes out.
        /// </summary>
        public void Start()
        {
            commandStartEvent.Set();
        }
        #endregion Starting and stopping stream

        #region interfaces for diff RTSP commands
        /// <summary>
        /// The CSeq is incremented before SendRequest checks for a pending reply, so a dropped
        /// request still uses up a sequence number.
        /// </summary>
        public void Options()
        {
            SendRequest(CreateOPTIONSRequest(sequenceNumber++), RTSPCommand.Options);
        }

        private void Describe()
        {
            SendRequest(CreateDESCRIBERequest(sequenceNumber++), RTSPCommand.Describe);
        }

        private void Setup()
        {
            SendRequest(CreateSETUPRequest(sequenceNumber++), RTSPCommand.Setup);
        }

        private void Play()
        {
            SendRequest(CreatePLAYRequest(sequenceNumber++), RTSPCommand.Play);
        }

        private void Teardown()
        {
            SendRequest(CreateTEARDOWNRequest(sequenceNumber++), RTSPCommand.Teardown);
        }

        private void Set_Parameter()
        {
            SendRequest(CreateSETPARAMETERRequest(sequenceNumber++), RTSPCommand.SetParameter);
        }

        private void Get_Parameter()
        {
            SendRequest(CreateGETPARAMETERRequest(sequenceNumber++), RTSPCommand.GetParameter);
        }
        #endregion interfaces for diff RTSP commands

        #region RTP-RTCP routines
        /// <summary>
        /// Looks for an even and odd UDP pair that no listener holds, starting at the shared cursor
        /// and stepping by 2. Past 65534, it wraps to 16384. Listeners are read once, before the
        /// search. Example: cursor 16384 with 16385 in use tries 16386; if that pair is free, RTP
        /// gets 16386, RTCP gets 16387, and the cursor moves to 16388. It returns false after a
        /// full cycle without a free pair. The ports are not bound here.
        /// </summary>
        private bool InitializeRTPPorts()
        {
            bool bRTPPortsInUse = true;

            lock (rtpPortInit)
            {
                int startPort = startUdpRTPPort;

                // Evaluate all endpoints already connected with our local system
                IPEndPoint[] endPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners();
                while (bRTPPortsInUse)
                {
                    bRTPPortsInUse = false;
                    foreach (IPEndPoint endPoint in endPoints)
                    {
                        //Check whether both port - odd and even are free to use
                        if (endPoint.Port == startUdpRTPPort || endPoint.Port == (startUdpRTPPort + 1))
                        { //in use. go to next pair of ports
                            bRTPPortsInUse = true;
                        }
                    }
                    if (bRTPPortsInUse)//go to next
                    {
                        if (startUdpRTPPort <= (HighUdpRTPPort - 2))
                            startUdpRTPPort += 2;
                        else
                            startUdpRTPPort = LowUdpRTPPort;
                    }

                    //we've checked all possible ports variants
                    if (startPort == startUdpRTPPort)
                        break;
                }

                if (!bRTPPortsInUse)
                {
                    RTPLocalPort = startUdpRTPPort;
                    RTCPLocalPort = startUdpRTPPort + 1;

                    if (startUdpRTPPort <= (HighUdpRTPPort - 2)) //-2 because we update port after each connection
                        startUdpRTPPort += 2;
                    else
                        startUdpRTPPort = LowUdpRTPPort;
                }
            }

            return !bRTPPortsInUse;
        }

        /// <summary>
        /// All four values are zero while no RtpClient exists, that is before the SETUP reply and
        /// after StopClients.
        /// </summary>
        public void GetStreamStats(out uint receivedUDPPackets, out uint lostUDPpackets, out long receivedPayloadBytes, out uint receivedVideoFrames)
        {
            receivedUDPPackets = 0;
            lostUDPpackets = 0;
            receivedPayloadBytes = 0;
            receivedVideoFrames = 0;

            if (rtpClient == null)
                return;

            receivedUDPPackets = rtpClient.TotalPacketsReceived;
            lostUDPpackets = rtpClient.CumulativeNumberPacketsLost;
            receivedPayloadBytes = rtpClient.TotalPayloadBytesReceived;
            receivedVideoFrames = rtpClient.TotalVideoFramesReceived;
        }

        /// <summary>
        /// Frames are identified by timestamp. VideoFrameAvailable reports one, GetVideoFrameData
        /// copies it into the caller's array at the offset, and RemoveVideoFrame drops it.
        /// MeasureGOPSize removes frames without copying them.
        /// </summary>
        public bool VideoFrameAvailable(out bool keyFrame, out long timestamp, out int frameSize)
        {
            keyFrame = false;
            timestamp = 0;
            frameSize = 0;

            if (rtpClient == null)
                return false;

            return rtpClient.VideoFrameAvailable(out keyFrame, out timestamp, out frameSize);
        }

        public void GetVideoFrameData(byte[] data, int dataOffset, long timestamp)
        {
            if (rtpClient == null)
                return;

            rtpClient.GetVideoFrameData(data, dataOffset, timestamp);
        }

        public void RemoveVideoFrame(long timestamp)
        {
            if (rtpClient == null)
                return;

            rtpClient.RemoveVideoFrame(timestamp);
        }
        #endregion RTP-RTCP routines

		/// <summary>
		/// Without a response object, after an address that did not parse, 90000 is returned.
		/// </summary>
		public int GetVideoClockRate()
		{
			if (rtspResponse != null)
				return rtspResponse.VideoClockrate;
			return 90000;
		}

        #region Private Members
        #region values of some essential for the RTSP protocol constants
        //for user agent
        private string UserAgent = string.Empty;

        //specific rtsp http tunnel constants 
        string HTTPContentType = "application/x-rtsp-tunnelled";
        string HTTPAccept = "application/x-rtsp-tunnelled";
        string HTTPSessionID;
        /// <summary>
        /// Header that pairs the tunnel's GET and POST; both carry the same HTTPSessionID value in
        /// it.
        /// </summary>
        const string HTTPSessionCookie = "x-sessioncookie";
        const string HTTPPragmaNoCache = "no-cache";

        // timers
        private System.Timers.Timer keepAliveTimer = null;

        //local log instances
        private const string logRtspClient = "{0}. RTSP client. {1}";

        //ports range. These are rtp-rtcp UDP ports
        private const int LowUdpRTPPort = 16384;
        /// <summary>
        /// The highest RTP port allowed; its RTCP partner is 65535, the top of the UDP port range.
        /// </summary>
        private const int HighUdpRTPPort = 65534;
        #endregion values of some essential for RTSP stuff constants."

        /// <summary>
        /// RTSP connections can be interleaved (TCP and HTTP)
        /// by default, rtp interleaved channel is 0, rtcp - 1
        /// </summary>
        private int rtcpChannel = 1;
        /// <summary>
        /// Interleaved RTP channel, 0 until a SETUP reply sets it. DispatchRTSPStream routes every
        /// channel other than rtcpChannel here.
        /// </summary>
        private int rtpChannel;

        //options
        bool extendedLogging;
        bool acceptNonValidCertificates;

        // RTSP sequence number counter
        private uint sequenceNumber = 1;
        private uint sequenceNumberToSend = 1;

        /// <summary>
        /// Used only to pick the first CSeq.
        /// </summary>
        System.Random rnd;

        // waiting response full?
        private RTSPCommand waitingForResponseOfTheCommand;

        //AuthorizationRequired
        string realmForAuthorization;
        /// <summary>
        /// Set from the latest authentication challenge. While realmForAuthorization is empty,
        /// CreateAuthorizationString adds no header.
        /// </summary>
        string nonceForAuthorization;
        RTSPResponse.AuthenticationScheme authSchemeForAuthorization;

        //logging
        private string logPrefix;
        private string videoStreamType;

        #region connections related members
        //threading
        private AutoResetEvent stopEvent = null;
        private AutoResetEvent commandStartEvent = null;
        private AutoResetEvent noVideoEventLocal;
        private AutoResetEvent onVideoFrameLocal;
        private Thread processResponseThread = null;
        private int readBufferSize;
        /// <summary>
        /// Used only by the worker thread. Its fill and read positions live in ProcessResponses as
        /// locals, passed in by reference.
        /// </summary>
        private byte[] readbuffer = null;
        /// <summary>
        /// The port actually used, kept for reconnecting the TCP control socket.
        /// </summary>
        private int portLocal = 0;
        private OnvifWSDL.Media.TransportProtocol transportProtocolLocal;

        //source of stream
        private Uri srcuri;

        //connections related members
        private TcpClient tcpRTSPClient = null;
        private NetworkStream rtspStream = null;

        private HttpWebRequest webReqHTTPPost = null;
        private HttpWebRequest webReqHTTPGet = null;
        private HttpWebResponse webRespHTTPGet = null;
        private Stream httpGetStream = null;
        private Stream httpPostStream = null;
        #endregion connections related members

        //parsed sdp info
        private RTSPResponse rtspResponse;

        //workers
        private RtpClient rtpClient;
        private RtcpClient rtcpClient;

        //media properties
        SessionDescription sdes;
        /// <summary>
        /// Flags from the last OK reply; the keep-alive timer thread reads them to choose
        /// GET_PARAMETER or OPTIONS.
        /// </summary>
        RTSPCommand supportedOptions;

        //current state
        public enum States
        {
            NotInitialized,
            Init,
            Ready,
            Playing
        }
        /// <summary>
        /// A SETUP reply moves the state to Ready unless it is already Playing. PLAY moves Ready to
        /// Playing, and TEARDOWN returns it to Ready. Only Playing enables keep-alives and blocks a
        /// new DESCRIBE on Start.
        /// </summary>
        protected States state = States.NotInitialized;

        //login info
        private string loginName = string.Empty;
        private string password = string.Empty;

        /// <summary>
        /// GOP - is the number including base frame, (in another words - start code)
        /// </summary>
        bool bGOPMeasurementStarted;
        /// <summary>
        /// Counts frames since the keyframe that opened the current measurement; kept between
        /// MeasureGOPSize calls.
        /// </summary>
        int frameCounter;
        /// <summary>
        /// The last completed GOP length, 0 until the first one completes.
        /// </summary>
        int gopSizeCached;

        //if the PLAY command failed, we will try again another RTSP URI
        bool bUseSecondaryURI;
        #endregion Private Members
    }
}
