/*
 * Turns the text of one RTSP response into fields read through properties. Parse reads header
 * lines up to the first empty one and sends each to a handler chosen by its first letter; each
 * handler checks the full header name itself. The text after the headers is kept as the message
 * body. ParseDescribeMessageBody later feeds that body to a SessionDescription and takes H.264
 * parameter sets and the video clock rate from its video media. Apart from the content length, a
 * field changes only when its header is present, so an instance reused for several responses keeps
 * earlier values, and the Basic challenge handling relies on that.
 */
using System;
using System.IO;
using qualelia.Logging;
using qualelia.OnvifLib;
using qualelia.OnvifLib.Rtsp.Sdes;

namespace qualelia.OnvifLib.Rtsp
{
	class RTSPResponse
	{
		/// <summary>
		/// Authentication scheme
		/// </summary>
		public enum AuthenticationScheme
		{
			Basic = 0,
			Digest, 
		}

		// Methods
		public RTSPResponse()
		{
			// The SSRC starts random and non-negative, since Random.Next returns 0 to int.MaxValue
			// - 1; a Transport header with ssrc= replaces it.
			Random random = new Random(DateTime.Now.Millisecond);
			bResponseOK = false;
			bRequestWithAuthorizationRequired = false;
			sequenceNr = 0;
			timeout = 0f;
			rtpTimestampInitalValue = 0L;
			rtpSequenceNrInitialValue = 0;
			rtpRemotePort = 0;
			rtcpRemotePort = 0;
			ssrc  = (uint)random.Next();
			ssrcProvidedByServer = false;
			httpStatus = 0;
		}

		/// <summary>
		/// Returns false only when a Content-Length above zero differs from the body length. A
		/// response with no status line or no Content-Length still returns true.
		/// </summary>
		public bool Parse(string responseData)
		{
			StringReader reader = new StringReader(responseData);
			string line = string.Empty;

			this.contentLength = 0;

			// The first pass sees the empty start value and only reads. The loop ends at the first
			// empty line, which separates headers from body, or at end of input, where ReadLine
			// returns null.
			do
			{
				if (!string.IsNullOrEmpty(line))
				{
					switch (char.ToUpper(line[0]))
					{
						// An R line may be the status line or RTP-Info, and each handler ignores
						// lines not starting with its own name, so Range or Require lines fall
						// through both.
						case 'R':
							ProcessRtspLine(line);
							ProcessRTPInfo(line);
							break;

						case 'T':
							ProcessTransport(line);
							break;

						case 'C':
							// The second letter separates CSeq from Content-* headers. Connection
							// also reaches ProcessContentLine and is ignored there, while
							// Cache-Control and other C lines are skipped.
							if (char.ToUpper(line[1]) == 'S')
							{
								ProcessCSeqLine(line);
							}
							else if (char.ToUpper(line[1]) == 'O')
							{
								ProcessContentLine(line);
							}
							break;

						case 'S':
							ProcessSession( line );
							break;

						case 'P':
							ProcessPublic(line);
							break;

						case 'W':
							ProcessWWWAuthenticate(line);
							break;

						default:
							// we do not know this line, but we still process it for a sequence nr
							ProcessCSeqLine( line );
							break;
					}
				}

				line = reader.ReadLine();
			}
			while (!string.IsNullOrEmpty(line));

			// Everything after the blank line, line endings included, is the body. Content-Length
			// is compared with its character count, which equals the byte count for ASCII bodies
			// such as typical SDP.
			messageBody = reader.ReadToEnd();

			if ((contentLength > 0) && (contentLength != messageBody.Length))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Call after Parse on a DESCRIBE reply. With no video media it returns before touching the
		/// clock rate. Otherwise the rate is reset to 90000 and replaced only by an rtpmap whose
		/// payload type equals the first format of the m= line. For example, m=video 0 RTP/AVP 96
		/// with a=rtpmap:96 H264/90000 uses the mapped rate, while an rtpmap for 97 leaves 90000.
		/// </summary>
		public void ParseDescribeMessageBody(ref SessionDescription sdes)
		{
			sdes.Parse(messageBody);
			MediaDescription mediaDescription = null;
			if (!sdes.GetVideoMedia(out mediaDescription))
			{
				return;
			}
			this.videoClockRate = 90000;

			// 256 lies outside the RTP payload type range 0 to 127, so it matches no rtpmap. It
			// survives only when the m= line lists no formats, since a format that fails to parse
			// sets it to 0 through TryParse.
			int defaultPayloadType = 256;
			string[] mediaFormats = mediaDescription.MediaNameAndTransportAddress.MediaFormats;
			if ((mediaFormats != null) && (mediaFormats.Length != 0))
			{
				int.TryParse(mediaFormats[0], out defaultPayloadType);
			}


			FmtpAttribute fmtpAttribute = null;
			RtpmapAttribute rtpmapAttribute = null;

			//	Get attributes
			//
			DescriptionAttribute dAtt = null;
			if (mediaDescription.GetAttribute(AttributeType.fmtp, out dAtt))
			{
				fmtpAttribute = (FmtpAttribute)dAtt;
			}
			dAtt = null;
			if (mediaDescription.GetAttribute(AttributeType.rtpmap, out dAtt))
			{
				rtpmapAttribute = (RtpmapAttribute)dAtt;
			}

			//
			//	Get some values of the attributes.
			//
			if (fmtpAttribute != null)
			{
				// SPS and PPS come only from sprop-parameter-sets. Without them the arrays keep
				// whatever an earlier call on this instance left, or null.
				if (fmtpAttribute.SPropParamSet != null)
				{
					this.ppsBytes = fmtpAttribute.SPropParamSet.PPSBytes;
					this.spsBytes = fmtpAttribute.SPropParamSet.SPSBytes;
				}

				byte[] profileLevelID = fmtpAttribute.ProfileLevelId;
				if (profileLevelID != null && profileLevelID.Length >= 3)
				{
					qualeliaLogger.DebugFormat("Profile_idc: {0}; Profile_iop: {1}; Level_idc: {2}", profileLevelID[0], profileLevelID[1], profileLevelID[2]);
				}
			}

			if (rtpmapAttribute != null)
			{
				if (rtpmapAttribute.PayloadType == defaultPayloadType)
				{
					this.videoClockRate = rtpmapAttribute.ClockRate;
				}
			}
		}

		/// <summary>
		/// The status code is the second space-separated token: RTSP/1.0 401 Unauthorized gives
		/// 401, while a line with fewer than three tokens or a non-numeric token gives 0. OK
		/// instead tests for 200 anywhere in the line, apart from the parsed code. The
		/// authorization flag is set by 401 or the word unauthorized and is never cleared, so it
		/// stays true for later responses on this instance.
		/// </summary>
		private void  ProcessRtspLine(string line)
		{
			if (line.StartsWith("RTSP", StringComparison.InvariantCultureIgnoreCase))
			{
				string[] lines = line.Split(new char[] { ' ' });
				if (lines.Length > 2)
				{
					if (!int.TryParse(lines[1], out this.httpStatus))
					{
						this.httpStatus = 0;
					}
				}
				else
				{
					this.httpStatus = 0;
				}
				if (line.Contains("200"))
				{
					this.bResponseOK = true;
				}
				else
				{
					qualeliaLogger.DebugFormat("Response from server ({0}): {1}", this.rtpUrl, line);
					this.bResponseOK = false;
				}

				if (line.Contains("503"))
				{
					qualeliaLogger.DebugFormat("The server ({0}) is currently unable to handle the request due to a temporary overloading or maintenance of the server.", this.rtpUrl);
				}

				if (line.Contains("401") || line.IndexOf("unauthorized", StringComparison.InvariantCultureIgnoreCase) != -1)
				{
					this.bRequestWithAuthorizationRequired = true;
				}
			}
		}

		public string ContentBase
		{
			get
			{
				return contentBase;
			}
		}

		public string ContentLocation
		{
			get
			{
				return contentLocation;
			}
		}

		public int ContentLength
		{
			get
			{
				return contentLength;
			}
		}

		/// <summary>
		/// 13, 17 and 15 are the lengths of Content-base:, Content-location: and Content-Length:. A
		/// length that does not parse sets contentLength to 0, which turns off the body check in
		/// Parse.
		/// </summary>
		private void ProcessContentLine(string line)
		{
			if (line.StartsWith("Content-base:", StringComparison.InvariantCultureIgnoreCase))
			{
				this.contentBase = line.Substring(13).Trim();
			}
			else if (line.StartsWith("Content-location:", StringComparison.InvariantCultureIgnoreCase))
			{
				this.contentLocation = line.Substring(17).Trim();
			}
			else if (line.StartsWith("Content-Length:", StringComparison.InvariantCultureIgnoreCase))
			{
				int.TryParse(line.Substring(15).Trim(), out this.contentLength);
			}
		}

		/// <summary>
		/// Runs for CSeq lines and for every line no other case handles. The second branch takes
		/// the text after an embedded CSeq: up to the line end, so xyz CSeq: 7 gives 7. A value
		/// that does not parse sets sequenceNr to 0.
		/// </summary>
		private void ProcessCSeqLine(string line)
		{
			if (line.StartsWith("CSeq:", StringComparison.InvariantCultureIgnoreCase))
			{
				//	numbers are often to large for a int, so parse to uint
				uint.TryParse(line.Substring(5).Trim(), out this.sequenceNr);
			}
			else if (line.IndexOf("CSeq:", StringComparison.InvariantCultureIgnoreCase) != -1)
			{
				//	some cameras (like the Denkovi) implicitly don't add a new line for the CSeq property
				uint.TryParse(line.Substring(line.IndexOf("CSeq:", StringComparison.InvariantCultureIgnoreCase)).Trim().Substring(5).Trim(), out this.sequenceNr);
			}
		}

		/// <summary>
		/// For Digest, parameters are split on commas, and realm and nonce are taken with spaces
		/// and quotes trimmed. For example, Digest realm="cam", nonce="abc", stale=TRUE gives realm
		/// cam, nonce abc and stale true, since bool.TryParse ignores case.
		/// </summary>
		private void ProcessWWWAuthenticate(string line)
		{
			if (!line.StartsWith("WWW-Authenticate:", StringComparison.InvariantCultureIgnoreCase))
				return;

			string data = line.Substring(17).Trim();
			if (data.StartsWith("Digest", StringComparison.InvariantCultureIgnoreCase))
			{
				//	we always prefer Digest
				this.authScheme = AuthenticationScheme.Digest;
				data = data.Remove(data.IndexOf("Digest", StringComparison.InvariantCultureIgnoreCase), "Digest".Length).Trim();
				string[] lines = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				// Reset once per challenge, so a stale flag survives wherever "stale=" is listed.
				this.authStale = false;
				foreach (string str2 in lines)
				{
					string d = str2.Trim();
					if (d.StartsWith("realm=", StringComparison.InvariantCultureIgnoreCase))
					{
						this.realm = d.Substring("realm=".Length).Trim(new char[] { ' ', '"' });
					}
					if (d.StartsWith("nonce=", StringComparison.InvariantCultureIgnoreCase))
					{
						this.nonce = d.Substring("nonce=".Length).Trim(new char[] { ' ', '"' });
					}
					if (d.StartsWith("stale=", StringComparison.InvariantCultureIgnoreCase) && !bool.TryParse(d.Substring("stale=".Length).Trim(), out this.authStale))
					{
						this.authStale = false;
					}
				}
				return;
			}
			// Basic takes over only when no usable Digest state exists: the scheme is not Digest,
			// or nonce or realm is empty. Because these fields persist, a Digest line earlier in
			// this response, or in an earlier one on this instance, keeps Digest. Choosing Basic
			// empties the nonce.
			if (data.StartsWith("Basic", StringComparison.InvariantCultureIgnoreCase))
			{
				if ((this.authScheme != AuthenticationScheme.Digest) || string.IsNullOrEmpty(this.nonce) || string.IsNullOrEmpty(this.realm))
				{
					this.authScheme = AuthenticationScheme.Basic;
					data = data.Remove(data.IndexOf("Basic", StringComparison.InvariantCultureIgnoreCase), "Basic".Length).Trim();
					string[] strArray2 = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string str4 in strArray2)
					{
						string str5 = str4.Trim();
						if (str5.StartsWith("realm=", StringComparison.InvariantCultureIgnoreCase))
						{
							this.realm = str5.Substring("realm=".Length).Trim(new char[] { ' ', '"' });
						}
					}
					this.nonce = string.Empty;
				}
			}
		}

		/// <summary>
		/// Options is always included, even when the list omits it, and unknown methods are
		/// ignored. Public: DESCRIBE, SETUP, PLAY yields Options, Describe, Setup and Play combined
		/// as flags.
		/// </summary>
		private void ProcessPublic(string line)
		{
			if (line.StartsWith("Public:", StringComparison.InvariantCultureIgnoreCase))
			{
				string[] strArray = line.Substring("Public:".Length).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				this.supportedOptions = RTSPCommand.Options;
				foreach (string str in strArray)
				{
					switch (str.ToUpperInvariant().Trim())
					{
						case "OPTIONS":
							this.supportedOptions |= RTSPCommand.Options;
							break;

						case "DESCRIBE":
							this.supportedOptions |= RTSPCommand.Describe;
							break;

						case "SETUP":
							this.supportedOptions |= RTSPCommand.Setup;
							break;

						case "PLAY":
							this.supportedOptions |= RTSPCommand.Play;
							break;

						case "TEARDOWN":
							this.supportedOptions |= RTSPCommand.Teardown;
							break;

						case "SET_PARAMETER":
							this.supportedOptions |= RTSPCommand.SetParameter;
							break;

						case "GET_PARAMETER":
							this.supportedOptions |= RTSPCommand.GetParameter;
							break;

						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// A timeout= part sets the timeout, or 0 if it does not parse. Any other part becomes the
		/// session id, and the last such part wins: Session: 12345678;timeout=60 gives id 12345678
		/// and timeout 60.
		/// </summary>
		private void ProcessSession(string line)
		{
			if (line.StartsWith("Session:", StringComparison.InvariantCultureIgnoreCase))
			{
				string[] lines = line.Substring("Session:".Length).Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string d in lines)
				{
					string str2 = d.Trim();
					if (str2.StartsWith("timeout=", StringComparison.InvariantCultureIgnoreCase))
					{
						string str3 = str2.Substring("timeout=".Length).Trim();
						this.timeout = 0;
						double.TryParse(str3, out this.timeout);
					}
					else
					{
						this.sessionId = str2;
					}
				}
			}
		}

		private void ProcessRTPInfo(string line)
		{
			if (line.StartsWith("RTP-Info:", StringComparison.InvariantCultureIgnoreCase))
			{
				string[] strArray = line.Substring("RTP-Info:".Length).Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string str in strArray)
				{
					string d = str.Trim();
					if (d.StartsWith("url=", StringComparison.InvariantCultureIgnoreCase))
					{
						this.rtpUrl = d.Substring("url=".Length).Trim();
					}
					if (d.StartsWith("seq=", StringComparison.InvariantCultureIgnoreCase))
					{
						string str3 = d.Substring("seq=".Length).Trim();
						this.rtpSequenceNrInitialValue = 0;
						if (int.TryParse(str3, out this.rtpSequenceNrInitialValue))
						{
							Uri result;
							if (Uri.TryCreate(this.rtpUrl, UriKind.Absolute, out result))
							{
								//	some encoders return with something like 192.168.1.100/live/ch00_0
								this.rtpUrl = result.ToString();
							}
							else if (Uri.TryCreate(this.contentBase + this.rtpUrl, UriKind.Absolute, out result))
							{
								//	some encoders return only live/ch00_0, so then add the contentbase
								this.rtpUrl = result.ToString();
							}
						}
					}
					if (d.StartsWith("rtptime=", StringComparison.InvariantCultureIgnoreCase))
					{
						string str4 = d.Substring("rtptime=".Length).Trim();
						this.rtpTimestampInitalValue = 0L;
						long.TryParse(str4, out this.rtpTimestampInitalValue);
					}
				}
			}
		}

		/// <summary>
		/// The value is split on spaces and then on semicolons, so parameters from several
		/// space-separated transport specs land in the same fields, and the last one wins.
		/// </summary>
		private void ProcessTransport(string line)
		{
			if (line.StartsWith("Transport:", StringComparison.InvariantCultureIgnoreCase))
			{
				string[] strArray = line.Substring("Transport:".Length).Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string str in strArray)
				{
					string[] strArray2 = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string str2 in strArray2)
					{
						if (str2.StartsWith("server_port=", StringComparison.InvariantCultureIgnoreCase))
						{
							string[] strArray3 = str2.Substring("server_port=".Length).Trim().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							// Expects "server_port=a-b"; a single port sets only the RTP port and
							// non-numeric values are ignored.
							int port = 0;
							if (strArray3.Length > 0 && int.TryParse(strArray3[0], out port))
							{
								this.rtpRemotePort = port;
							}
							if (strArray3.Length > 1 && int.TryParse(strArray3[1], out port))
							{
								this.rtcpRemotePort = port;
							}
							continue;
						}
						else if (str2.StartsWith("ssrc=", StringComparison.InvariantCultureIgnoreCase))
						{
							string d = str2.Substring("ssrc=".Length).Trim();
							//
							//	some Intellisense IP-Cameras return hex, some return normal int.
							//	if we would parse a hex int as normal int, we could get an overflow
							//	16^8 > 2^31 and a cast would fail and the ssrc be zero. (so make two uint attempts)
							if (!uint.TryParse(d, System.Globalization.NumberStyles.HexNumber, null, out this.ssrc))
							{
								// Hex is tried first, so a value made only of decimal digits is
								// read as hex: ssrc=1234 gives 0x1234, which is 4660. This decimal
								// attempt runs only when the hex one fails, for example on a
								// ten-digit number that overflows as hex.
								uint.TryParse(d, System.Globalization.NumberStyles.Integer, null, out this.ssrc);
							}
							// Set even when both parses fail, in which case ssrc is 0 rather than
							// the random default.
							this.ssrcProvidedByServer = true;
							continue;
						}
						else if (str2.StartsWith("interleaved=", StringComparison.InvariantCultureIgnoreCase))
						{
							// interleaved=0-1 sets RTP channel 0 and RTCP channel 1. Anything
							// other than exactly two parts leaves both channels as they were.
							string[] lineInterleaved = str2.Substring("interleaved=".Length).Trim().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							if (lineInterleaved.Length == 2)
							{
								int val = 0;
								if (int.TryParse(lineInterleaved[0], out val))
								{
									this.rtpChannel = val;
								}
								if (int.TryParse(lineInterleaved[1], out val))
								{
									this.rtcpChannel = val;
								}
							}
						}
					}
				}
			}
		}

		// Properties
		public bool OK
		{
			get
			{
				return this.bResponseOK;
			}
		}

		public bool AuthorizationRequired
		{
			get
			{
				return this.bRequestWithAuthorizationRequired;
			}
		}

		public uint SequenceNr
		{
			get
			{
				return this.sequenceNr;
			}
		}

		public string Realm
		{
			get
			{
				return this.realm;
			}
		}

		public string Nonce
		{
			get
			{
				return this.nonce;
			}
		}

		public AuthenticationScheme AuthScheme
		{
			get
			{
				return this.authScheme;
			}
		}

		public bool AuthorizationStale
		{
			get
			{
				return this.authStale;
			}
		}

		public int HTTPStatus
		{
			get
			{
				return this.httpStatus;
			}
		}

		public RTSPCommand SupportedOptions
		{
			get
			{
				return this.supportedOptions;
			}
		}

		public string SessionId
		{
			get
			{
				return this.sessionId;
			}
		}

		public double Timeout
		{
			get
			{
				return this.timeout;
			}
		}

		public string RTPUrl
		{
			get
			{
				return this.rtpUrl;
			}
			set
			{
				this.rtpUrl = value;
			}
		}

		public long RTPTimestampInitalValue
		{
			get
			{
				return this.rtpTimestampInitalValue;
			}
		}

		public int RTPSequenceNrInitialValue
		{
			get
			{
				return this.rtpSequenceNrInitialValue;
			}
		}

		public int RTPRemotePort
		{
			get
			{
				return this.rtpRemotePort;
			}
		}

		public int RTCPRemotePort
		{
			get
			{
				return this.rtcpRemotePort;
			}
		}

		public bool SSRCProvidedByServer
		{
			get
			{
				return this.ssrcProvidedByServer;
			}
		}

		public uint SSRC
		{
			get
			{
				return this.ssrc;
			}
		}

		public byte[] PPSBytes
		{
			get
			{
				return ppsBytes;
			}
		}

		public byte[] SPSBytes
		{
			get
			{
				return spsBytes;
			}
		}

		public int RTPChannel
		{
			get
			{
				return rtpChannel;
			}
		}

		public int RTCPChannel
		{
			get
			{
				return rtcpChannel;
			}
		}

		public int VideoClockrate
		{
			get
			{
				return videoClockRate;
			}
		}

		public int AudioClockrate
		{
			get
			{
				return audioClockRate;
			}
		}


		private string messageBody;
		private int contentLength;
		private string contentBase = string.Empty;
		private string contentLocation = string.Empty;

		private int rtpChannel;
		/// <summary>
		/// 0 and 1 are the channel values reported when no interleaved= pair has been parsed.
		/// </summary>
		private int rtcpChannel = 1;
		
		private bool bResponseOK;
		private bool bRequestWithAuthorizationRequired;
		private uint sequenceNr;

		private string realm;
		private string nonce;
		private AuthenticationScheme authScheme;
		private bool authStale;

		private int httpStatus;

		private RTSPCommand supportedOptions;
		private string sessionId;
		private double timeout;

		private string rtpUrl;
		private long rtpTimestampInitalValue;
		private int rtpSequenceNrInitialValue;
		private int rtpRemotePort;
		private int rtcpRemotePort;
		private bool ssrcProvidedByServer;
		private uint ssrc;

		byte[] ppsBytes;
		byte[] spsBytes;

		/// <summary>
		/// Video stays at 90000 until a matching rtpmap replaces it; nothing here changes the 8000
		/// audio rate.
		/// </summary>
		private int videoClockRate = 90000;
		private int audioClockRate = 8000;
	}
}
